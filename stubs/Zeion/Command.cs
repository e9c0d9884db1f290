// Stand-in for the Zeion framework (Zeion.Data.Commands.Command): a call to a stored procedure on MySqlConnector.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using MySqlConnector;
using Zeion.Data.Wrappers;

namespace Zeion.Data.Commands
{
    /// <summary>
    /// Llamada a un procedimiento almacenado con sus parámetros por nombre.
    /// </summary>
    public class Command
    {
        private readonly Dictionary<string, object> valores = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        private readonly string procedimiento;

        public Command(string procedimiento)
        {
            this.procedimiento = procedimiento;
        }

        public object this[string parametro]
        {
            set { valores[parametro] = value; }
        }

        /// <summary>
        /// Crea el comando sobre la conexión del contexto con todos los parámetros del procedimiento;
        /// los que no se asignaron van como NULL.
        /// </summary>
        internal MySqlCommand Crear(ConnectionWrapper wrapper)
        {
            MySqlCommand comando = new MySqlCommand(procedimiento, (MySqlConnection)wrapper.Connection)
            {
                CommandType = CommandType.StoredProcedure,
                Transaction = (wrapper as TransactionWrapper)?.Transaction as MySqlTransaction
            };
            MySqlCommandBuilder.DeriveParameters(comando);
            foreach (MySqlParameter parametro in comando.Parameters)
                parametro.Value = valores.TryGetValue(parametro.ParameterName.TrimStart('@'), out object valor) ? valor : DBNull.Value;
            return comando;
        }

        /// <summary>
        /// Ejecuta el procedimiento y devuelve el parámetro de salida indicado.
        /// </summary>
        public uint GetUInt(ConnectionWrapper wrapper, string parametro)
        {
            using (MySqlCommand comando = Crear(wrapper))
            {
                comando.ExecuteNonQuery();
                object valor = comando.Parameters[parametro].Value;
                return valor is DBNull ? 0u : Convert.ToUInt32(valor);
            }
        }

        /// <summary>
        /// Ejecuta el procedimiento en una transacción y la confirma; es true si modificó algún registro.
        /// </summary>
        public bool TryCommit(string connectionString, DbConnection conexion = null, DbTransaction transaccion = null)
        {
            using (TransactionWrapper wrapper = new TransactionWrapper(connectionString, conexion, transaccion))
            {
                bool resultado = SqlHelper.ExecuteNonQuery(wrapper, this) > 0;
                wrapper.Commit();
                return resultado;
            }
        }

        /// <summary>
        /// Ejecuta el procedimiento en una transacción, la confirma y devuelve el parámetro de salida indicado.
        /// </summary>
        public uint GetUIntWithCommit(string connectionString, string parametro, DbConnection conexion = null, DbTransaction transaccion = null)
        {
            using (TransactionWrapper wrapper = new TransactionWrapper(connectionString, conexion, transaccion))
            {
                uint resultado = GetUInt(wrapper, parametro);
                wrapper.Commit();
                return resultado;
            }
        }
    }
}
