/*
 * A client entity with an Id and a name. Both are filled from a data record by Extract, which
 * reads the "Id" and "Nombre" columns.
 */
using System.Data;
using Zeion.Entities;

namespace Evlatia.Entities
{
    /// <summary>
    /// Cliente dueño de una dirección de entrega.
    /// </summary>
    public class Cliente : Entity
    {
        public Cliente()
        {
        }

        /// <summary>
        /// Builds the object straight from a reader row by delegating to Extract.
        /// </summary>
        public Cliente(IDataRecord registro)
        {
            Extract(registro);
        }

        public uint Id { get; set; }
        public string Nombre { get; set; }

        public override void Extract(IDataRecord registro)
        {
            Id = Get<uint>(registro, "Id");
            Nombre = Get<string>(registro, "Nombre");
        }
    }
}
