/*
 * A delivery address with an Id and a street text. Extract fills both from the "Id" and
 * "Domicilio" columns of a data record.
 */
using System.Data;
using Zeion.Entities;

namespace Evlatia.Entities
{
    /// <summary>
    /// Dirección a la que se hace una entrega.
    /// </summary>
    public class Lugar : Entity
    {
        public Lugar()
        {
        }

        public Lugar(IDataRecord registro)
        {
            Extract(registro);
        }

        public uint Id { get; set; }
        public string Domicilio { get; set; }

        public override void Extract(IDataRecord registro)
        {
            Id = Get<uint>(registro, "Id");
            Domicilio = Get<string>(registro, "Domicilio");
        }
    }
}
