/*
 * A distribution zone with a name and an active or cancelled status. Postal codes refer to it
 * through IdZona. Extract loads it from a data record, and the collection type can be built empty,
 * presized or from a data reader.
 */
using System.Data;
using Zeion.Entities;

namespace Evlatia.Entities
{
    /// <summary>
    /// Zona de distribución.
    /// </summary>
    public class Zona : Entity
    {
        public Zona()
        {
        }

        public Zona(IDataRecord registro)
        {
            Extract(registro);
        }

        public uint Id { get; set; }
        public string Nombre { get; set; }
        /// <summary>
        /// New zones start as Activo, which matters when listing with ObtenerZonas(Status.Activo).
        /// </summary>
        public Status Status { get; set; } = Status.Activo;
        public uint ModificadoPor { get; set; }

        public override void Extract(IDataRecord registro)
        {
            Id = Get<uint>(registro, "Id");
            Nombre = Get<string>(registro, "Nombre");
            // CveStatus holds one letter, cast through char into Status.
            Status = (Status)Get<char>(registro, "CveStatus");
        }
    }

    public class Zonas : EntityCollection<Zona>
    {
        public Zonas()
        {
        }

        public Zonas(int capacidad) : base(capacidad)
        {
        }

        public Zonas(IDataReader lector) : base(lector)
        {
        }
    }
}
