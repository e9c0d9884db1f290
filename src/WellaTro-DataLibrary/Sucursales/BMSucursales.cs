using Evlatia.DataLibrary.Data;
using Evlatia.Entities;

namespace Evlatia.DataLibrary
{
    /// <summary>
    /// Clase de 'Business Managers' para el módulo de 'Sucursales'.
    /// </summary>
    public class BMSucursales
    {
        /// <summary>
        /// Obtiene la sucursal indicada
        /// </summary>
        /// <param name="id">Identificador único de la sucursal</param>
        /// <returns>Registro de la sucursal o null si no existe</returns>
        public static Sucursal ObtenerSucursal(uint id)
        {
            return DASucursales.ObtenerSucursal(id);
        }
    }
}
