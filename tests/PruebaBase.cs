using System;
using Evlatia.DataLibrary;
using Evlatia.DataLibrary.Configuration;
using MySqlConnector;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Evlatia.DataLibrary.Tests
{
    /// <summary>
    /// Conecta con la base de datos de pruebas e inicia la sesión de un empleado con los permisos de distribución.
    /// </summary>
    public abstract class PruebaBase
    {
        protected const uint Empleado = 900;
        protected static readonly Random Azar = new Random();

        static PruebaBase()
        {
            Globales.ConnectionString = Environment.GetEnvironmentVariable("EVLATIA_CONNECTION_STRING")
                ?? "Server=localhost;Database=evlatia;User ID=evlatia;Password=evlatia;IgnoreCommandTransaction=true";
            Ejecutar("INSERT IGNORE INTO Permisos VALUES (900, 'PETICIONES_PROCESAR'), (900, 'PETICIONES_INVENTARIO'), (900, 'DISTRIBUCION_PROCESAR')");
        }

        protected PruebaBase()
        {
            BMPersonal.IdEmpleadoEnSesion = Empleado;
        }

        /// <summary>
        /// Ejecuta la instrucción y devuelve el último Id insertado.
        /// </summary>
        protected static uint Ejecutar(string sql)
        {
            using (MySqlConnection conexion = new MySqlConnection(Globales.ConnectionString))
            {
                conexion.Open();
                using (MySqlCommand comando = new MySqlCommand(sql, conexion))
                {
                    comando.ExecuteNonQuery();
                    return (uint)comando.LastInsertedId;
                }
            }
        }
    }
}
