namespace Evlatia.DataLibrary
{
    /// <summary>
    /// Clase de 'Business Managers' para el módulo de 'Personal'.
    /// </summary>
    public class BMPersonal
    {
        /// <summary>
        /// Identificador del empleado con la sesión iniciada; lo asigna la aplicación al iniciar la sesión.
        /// </summary>
        public static uint IdEmpleadoEnSesion { get; set; }

        /// <summary>
        /// Obtiene el identificador del empleado con la sesión iniciada.
        /// </summary>
        /// <returns>Identificador del empleado en sesión</returns>
        public static uint ObtenerIdEmpleadoEnSesion()
        {
            return IdEmpleadoEnSesion;
        }
    }
}
