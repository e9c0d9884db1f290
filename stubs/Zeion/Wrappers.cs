// Stand-in for the Zeion framework (Zeion.Data.Wrappers): a connection, and a transaction, used or owned.
using System;
using System.Data;
using System.Data.Common;
using MySqlConnector;

namespace Zeion.Data.Wrappers
{
    /// <summary>
    /// Usa la conexión indicada o abre una propia, que cierra al terminar.
    /// </summary>
    public class ConnectionWrapper : IDisposable
    {
        private readonly bool conexionPropia;

        public ConnectionWrapper(string connectionString, DbConnection conexion = null)
        {
            conexionPropia = conexion == null;
            Connection = conexion ?? new MySqlConnection(connectionString);
            if (Connection.State != ConnectionState.Open)
                Connection.Open();
        }

        public DbConnection Connection { get; }

        public virtual void Dispose()
        {
            if (conexionPropia)
                Connection.Dispose();
        }
    }

    /// <summary>
    /// Usa la transacción indicada o inicia una propia; sólo confirma o revierte la propia.
    /// </summary>
    public class TransactionWrapper : ConnectionWrapper
    {
        private readonly bool transaccionPropia;
        private bool terminada;

        public TransactionWrapper(string connectionString, DbConnection conexion = null, DbTransaction transaccion = null)
            : base(connectionString, conexion ?? transaccion?.Connection)
        {
            transaccionPropia = transaccion == null;
            Transaction = transaccion ?? Connection.BeginTransaction();
        }

        public DbTransaction Transaction { get; }

        public void Commit()
        {
            if (transaccionPropia && !terminada)
            {
                Transaction.Commit();
                terminada = true;
            }
        }

        public override void Dispose()
        {
            if (transaccionPropia && !terminada)
                Transaction.Rollback();
            base.Dispose();
        }
    }
}
