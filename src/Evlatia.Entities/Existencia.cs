/*
 * Stock of one article at one branch. It has no Id of its own and is identified by the branch and
 * article pair. BMAlmacenes.ObtenerExistenciasDisponiblesParaDistribucion returns the collection
 * of these, one per branch.
 */
using System.Data;
using Zeion.Entities;

namespace Evlatia.Entities
{
    /// <summary>
    /// Existencia de un artículo en una sucursal.
    /// </summary>
    public class Existencia : Entity
    {
        public Existencia()
        {
        }

        public Existencia(IDataRecord registro)
        {
            Extract(registro);
        }

        public uint IdSucursal { get; set; }
        public uint IdArticulo { get; set; }
        /// <summary>
        /// An unsigned count, filled only from the "Cantidad" column.
        /// </summary>
        public uint Cantidad { get; set; }

        public override void Extract(IDataRecord registro)
        {
            IdSucursal = Get<uint>(registro, "IdSucursal");
            IdArticulo = Get<uint>(registro, "IdArticulo");
            Cantidad = Get<uint>(registro, "Cantidad");
        }
    }

    public class Existencias : EntityCollection<Existencia>
    {
        public Existencias()
        {
        }

        public Existencias(IDataReader lector) : base(lector)
        {
        }
    }
}
