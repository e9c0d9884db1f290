/*
 * A delivery vehicle identified by its plates, with an active or cancelled status. Extract loads
 * it from a data record, and the collection type can be built empty, presized or from a data
 * reader.
 */
using System.Data;
using Zeion.Entities;

namespace Evlatia.Entities
{
    /// <summary>
    /// Vehículo de reparto.
    /// </summary>
    public class Vehiculo : Entity
    {
        public Vehiculo()
        {
        }

        public Vehiculo(IDataRecord registro)
        {
            Extract(registro);
        }

        public uint Id { get; set; }
        public string Placas { get; set; }
        /// <summary>
        /// Starts as Activo, so new vehicles are saved as active unless changed.
        /// </summary>
        public Status Status { get; set; } = Status.Activo;
        public uint ModificadoPor { get; set; }

        public override void Extract(IDataRecord registro)
        {
            Id = Get<uint>(registro, "Id");
            Placas = Get<string>(registro, "Placas");
            // CveStatus is cast through char into Status. ModificadoPor is not read and stays 0.
            Status = (Status)Get<char>(registro, "CveStatus");
        }
    }

    public class Vehiculos : EntityCollection<Vehiculo>
    {
        public Vehiculos()
        {
        }

        public Vehiculos(int capacidad) : base(capacidad)
        {
        }

        public Vehiculos(IDataReader lector) : base(lector)
        {
        }
    }
}
