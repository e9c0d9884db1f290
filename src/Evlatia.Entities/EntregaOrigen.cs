/*
 * A delivery extended with the number of units actually delivered. Its Extract reads the inherited
 * Entrega columns first and then the Entregados column.
 */
using System.Data;
using Zeion.Entities;

namespace Evlatia.Entities
{
    /// <summary>
    /// Entrega asignada a una orden de transporte, con la cantidad entregada.
    /// </summary>
    public class EntregaOrigen : Entrega
    {
        public EntregaOrigen()
        {
        }

        public EntregaOrigen(IDataRecord registro)
        {
            Extract(registro);
        }

        /// <summary>
        /// Entregados is kept apart from the inherited Cantidad, so a record can show, for example,
        /// 5 planned and 3 delivered.
        /// </summary>
        public uint Entregados { get; set; }

        public override void Extract(IDataRecord registro)
        {
            base.Extract(registro);
            // Runs after base.Extract, so the record must also contain every column that Entrega
            // reads.
            Entregados = Get<uint>(registro, "Entregados");
        }
    }

    public class EntregasOrigen : EntityCollection<EntregaOrigen>
    {
        public EntregasOrigen()
        {
        }

        public EntregasOrigen(IDataReader lector) : base(lector)
        {
        }
    }
}
