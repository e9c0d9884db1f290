/*
 * A delivery that also carries the Id of the transport order taking it. Its Extract reads every
 * Entrega column and then IdOrdenTransporte.
 */
using System.Data;
using Zeion.Entities;

namespace Evlatia.Entities
{
    /// <summary>
    /// Entrega con la orden de transporte que la lleva.
    /// </summary>
    public class EntregaOrden : Entrega
    {
        public EntregaOrden()
        {
        }

        public EntregaOrden(IDataRecord registro)
        {
            // Extract is virtual, so this call runs the override below and fills the inherited
            // fields as well.
            Extract(registro);
        }

        public uint IdOrdenTransporte { get; set; }

        public override void Extract(IDataRecord registro)
        {
            // Fills the inherited Entrega fields first. Dropping this call would leave only
            // IdOrdenTransporte loaded.
            base.Extract(registro);
            IdOrdenTransporte = Get<uint>(registro, "IdOrdenTransporte");
        }
    }

    public class EntregasOrden : EntityCollection<EntregaOrden>
    {
        public EntregasOrden()
        {
        }

        public EntregasOrden(IDataReader lector) : base(lector)
        {
        }
    }
}
