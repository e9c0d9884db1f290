using Evlatia.DataLibrary.Data;
using Evlatia.DataLibrary.Properties;
using Zeion.Exceptions;

namespace Evlatia.DataLibrary
{
    /// <summary>
    /// Permisos que el empleado en sesión necesita para las operaciones restringidas.
    /// </summary>
    public class Privilegios
    {
        public const string PERMISO_PETICIONES_PROCESAR = "PETICIONES_PROCESAR";
        public const string PERMISO_PETICIONES_INVENTARIO = "PETICIONES_INVENTARIO";
        public const string PERMISO_DISTRIBUCION_PROCESAR = "DISTRIBUCION_PROCESAR";

        /// <summary>
        /// Valida que el empleado en sesión tenga el permiso indicado.
        /// </summary>
        /// <param name="permiso">Clave del permiso</param>
        /// <returns>Identificador del empleado en sesión</returns>
        /// <exception cref="ZeionException">PERMISO_DENEGADO_CARGAR_FORMULARIO</exception>
        public static uint ValidarPermiso(string permiso)
        {
            uint idEmpleado = BMPersonal.ObtenerIdEmpleadoEnSesion();
            if (!DAPrivilegios.TienePermiso(idEmpleado, permiso))
                throw new ZeionException(Resources.PERMISO_DENEGADO_CARGAR_FORMULARIO);
            return idEmpleado;
        }
    }
}
