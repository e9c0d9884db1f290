/*
 * A petition detail line holding the requested units and the quantity served, plus a collection
 * type that can be built empty or from a data reader.
 */
using System.Data;
using Zeion.Entities;

namespace Evlatia.Entities
{
    /// <summary>
    /// Artículo de una petición: los solicitados y la cantidad que se surte.
    /// </summary>
    public class DetallePeticion : Entity
    {
        public DetallePeticion()
        {
        }

        public DetallePeticion(IDataRecord registro)
        {
            Extract(registro);
        }

        /// <summary>
        /// Each detail has its own Id, and IdPeticion ties it to its petition.
        /// </summary>
        public uint Id { get; set; }
        public uint IdPeticion { get; set; }
        public uint IdArticulo { get; set; }
        public uint Solicitados { get; set; }
        /// <summary>
        /// Solicitados and Cantidad are separate columns, read independently. For example, a line
        /// with 10 requested can hold a different served quantity.
        /// </summary>
        public uint Cantidad { get; set; }
        public uint ModificadoPor { get; set; }

        /// <summary>
        /// Reads five columns. ModificadoPor is left at its default.
        /// </summary>
        public override void Extract(IDataRecord registro)
        {
            Id = Get<uint>(registro, "Id");
            IdPeticion = Get<uint>(registro, "IdPeticion");
            IdArticulo = Get<uint>(registro, "IdArticulo");
            Solicitados = Get<uint>(registro, "Solicitados");
            Cantidad = Get<uint>(registro, "Cantidad");
        }
    }

    public class DetallesPeticion : EntityCollection<DetallePeticion>
    {
        public DetallesPeticion()
        {
        }

        public DetallesPeticion(IDataReader lector) : base(lector)
        {
        }
    }
}
