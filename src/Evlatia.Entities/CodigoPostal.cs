/*
 * A postal code entity that links a neighbourhood and city to a distribution zone, plus a
 * collection type for it. Extract copies the columns of one data record into the properties, and
 * the collection can be built empty, with a capacity, or from a data reader.
 */
using System.Data;
using Zeion.Entities;

namespace Evlatia.Entities
{
    /// <summary>
    /// Código postal de una colonia de la ciudad, con la zona de distribución a la que pertenece.
    /// </summary>
    public class CodigoPostal : Entity
    {
        public CodigoPostal()
        {
        }

        public CodigoPostal(IDataRecord registro)
        {
            Extract(registro);
        }

        public uint Id { get; set; }
        public uint IdCiudad { get; set; }
        public string Colonia { get; set; }
        public uint Codigo { get; set; }
        public uint IdZona { get; set; }
        /// <summary>
        /// New objects start as Activo, so an unsaved instance already carries the 'A' code.
        /// </summary>
        public Status Status { get; set; } = Status.Activo;
        /// <summary>
        /// Extract does not read ModificadoPor, so it keeps its default of 0 on objects loaded from
        /// a record.
        /// </summary>
        public uint ModificadoPor { get; set; }

        public override void Extract(IDataRecord registro)
        {
            Id = Get<uint>(registro, "Id");
            IdCiudad = Get<uint>(registro, "IdCiudad");
            Colonia = Get<string>(registro, "Colonia");
            Codigo = Get<uint>(registro, "Codigo");
            IdZona = Get<uint>(registro, "IdZona");
            // The CveStatus column holds one letter, whose char code is cast to Status. 'C' gives
            // Cancelado, and a letter that matches no member gives an unnamed enum value, because
            // the cast does not validate.
            Status = (Status)Get<char>(registro, "CveStatus");
        }
    }

    public class CodigosPostales : EntityCollection<CodigoPostal>
    {
        public CodigosPostales()
        {
        }

        /// <summary>
        /// Presizes the collection, for callers that know how many items they will add.
        /// </summary>
        public CodigosPostales(int capacidad) : base(capacidad)
        {
        }

        public CodigosPostales(IDataReader lector) : base(lector)
        {
        }
    }
}
