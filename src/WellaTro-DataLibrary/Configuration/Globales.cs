namespace Evlatia.DataLibrary.Configuration
{
    /// <summary>
    /// Configuración global de la biblioteca de datos.
    /// </summary>
    public static class Globales
    {
        /// <summary>
        /// Cadena de conexión a la base de datos; la asigna la aplicación que usa la biblioteca.
        /// </summary>
        public static string ConnectionString { get; set; }
    }
}
