using Evlatia.DataLibrary.Data;
using Evlatia.Entities;

namespace Evlatia.DataLibrary
{
    /// <summary>
    /// Clase de 'Business Managers' para el módulo de 'Almacenes'.
    /// </summary>
    public class BMAlmacenes
    {
        /// <summary>
        /// Obtiene por sucursal las existencias del artículo que quedan libres para distribuir, es decir,
        /// las existencias menos lo que ya toman sus entregas vigentes.
        /// </summary>
        /// <param name="idSucursalDestino">Identificador de la sucursal a la que se distribuye (no se incluye)</param>
        /// <param name="idArticulo">Identificador del artículo</param>
        /// <returns>La colección de objetos <see cref="Existencias"/> por sucursal</returns>
        public static Existencias ObtenerExistenciasDisponiblesParaDistribucion(uint idSucursalDestino, uint idArticulo)
        {
            return DAAlmacenes.ObtenerExistenciasDisponiblesParaDistribucion(idSucursalDestino, idArticulo);
        }
    }
}
