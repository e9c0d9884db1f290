using System;
using Evlatia.DataLibrary;
using Evlatia.DataLibrary.Configuration;
using Evlatia.Entities;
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
        /// <summary>
        /// Session employee id. The static constructor grants it the distribution permissions.
        /// </summary>
        protected const uint Empleado = 900;
        protected static readonly Random Azar = new Random();

        /// <summary>
        /// Tests share this database and the static session employee, so parallel runs are disabled
        /// at assembly level.
        /// </summary>
        static PruebaBase()
        {
            Globales.ConnectionString = Environment.GetEnvironmentVariable("EVLATIA_CONNECTION_STRING")
                ?? "Server=localhost;Database=evlatia;User ID=evlatia;Password=evlatia;IgnoreCommandTransaction=true";
            // INSERT IGNORE lets later runs skip permission rows that already exist instead of
            // failing.
            Ejecutar("INSERT IGNORE INTO Permisos VALUES (900, 'PETICIONES_PROCESAR'), (900, 'PETICIONES_INVENTARIO'), (900, 'DISTRIBUCION_PROCESAR')");
        }

        protected PruebaBase()
        {
            // xUnit creates a new instance per test, so the session is set again before every
            // test.
            BMPersonal.IdEmpleadoEnSesion = Empleado;
        }

        /// <summary>
        /// Inserta una sucursal con su dirección.
        /// </summary>
        protected static uint Sucursal(bool distribucion = false)
        {
            uint direccion = Ejecutar("INSERT INTO Direcciones (Domicilio) VALUES ('Av. Juárez 100')");
            // TieneDistribucion is stored as 'S' or 'N'.
            return Ejecutar($"INSERT INTO Sucursales (Nombre, IdDireccion, TieneDistribucion) VALUES ('Sucursal', {direccion}, '{(distribucion ? 'S' : 'N')}')");
        }

        /// <summary>
        /// Inserta un artículo con sus existencias en las sucursales indicadas (sucursal, cantidad, ...).
        /// </summary>
        protected static uint Articulo(params uint[] existencias)
        {
            // Every article is named "Silla". Tests match messages and descriptions on that text.
            uint articulo = Ejecutar("INSERT INTO Articulos (Descripcion) VALUES ('Silla')");
            // Existencias come as (branch, quantity) pairs. An odd count goes out of range on the
            // last branch.
            for (int i = 0; i < existencias.Length; i += 2)
                Ejecutar($"INSERT INTO Existencias VALUES ({existencias[i]}, {articulo}, {existencias[i + 1]})");
            return articulo;
        }

        /// <summary>
        /// Guarda una petición para la sucursal con un detalle del artículo y, si se indica, su entrega desde otra sucursal.
        /// </summary>
        protected static Peticion NuevaPeticion(uint destino, uint articulo, uint solicitados, uint origen = 0)
        {
            Peticion peticion = new Peticion
            {
                IdSucursal = destino,
                FechaRequerida = new DateTime(2030, 5, 1),
                Detalles = new DetallesPeticion { new DetallePeticion { IdArticulo = articulo, Solicitados = solicitados } },
                Entregas = origen == 0 ? null : new Entregas { new Entrega { IdArticulo = articulo, IdSucursal = origen, Cantidad = solicitados } }
            };
            Assert.True(BMDistribucion.GuardarPeticion(peticion));
            return peticion;
        }

        /// <summary>
        /// Ejecuta la instrucción y devuelve el último Id insertado.
        /// </summary>
        protected static uint Ejecutar(string sql)
        {
            // Each call uses its own connection, separate from the one used by the code under
            // test.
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
