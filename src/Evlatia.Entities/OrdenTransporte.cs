/*
 * A transport order: one vehicle trip with a driver from a branch, holding odometer readings,
 * departure and return dates, a status and the deliveries carried. Extract loads the scalar
 * columns and the status letter from a data record, and the collection type can be built empty or
 * from a data reader.
 */
using System;
using System.Data;
using Zeion.Entities;

namespace Evlatia.Entities
{
    /// <summary>
    /// Orden de transporte: la salida de un vehículo con su chofer y las entregas que lleva.
    /// </summary>
    public class OrdenTransporte : Entity
    {
        public OrdenTransporte()
        {
        }

        public OrdenTransporte(IDataRecord registro)
        {
            Extract(registro);
        }

        public uint Id { get; set; }
        public uint IdSucursal { get; set; }
        public uint IdVehiculo { get; set; }
        public uint IdChofer { get; set; }
        /// <summary>
        /// KmInicial and KmFinal are separate unsigned readings taken from their own columns. For
        /// example, 1200 and 1350 describe a 150 km trip.
        /// </summary>
        public uint KmInicial { get; set; }
        public uint KmFinal { get; set; }
        public DateTime FechaSalida { get; set; }
        public DateTime FechaRetorno { get; set; }
        /// <summary>
        /// New orders start as Pendiente, which is stored as 'P'.
        /// </summary>
        public StatusOrdenTransporte Status { get; set; } = StatusOrdenTransporte.Pendiente;
        /// <summary>
        /// Typed as EntregasOrigen, so each delivery can carry its Entregados count. Extract does
        /// not fill this property.
        /// </summary>
        public EntregasOrigen Entregas { get; set; }
        public uint ModificadoPor { get; set; }

        public override void Extract(IDataRecord registro)
        {
            Id = Get<uint>(registro, "Id");
            IdSucursal = Get<uint>(registro, "IdSucursal");
            IdVehiculo = Get<uint>(registro, "IdVehiculo");
            IdChofer = Get<uint>(registro, "IdChofer");
            KmInicial = Get<uint>(registro, "KmInicial");
            KmFinal = Get<uint>(registro, "KmFinal");
            FechaSalida = Get<DateTime>(registro, "FechaSalida");
            FechaRetorno = Get<DateTime>(registro, "FechaRetorno");
            // ModificadoPor is not read. CveStatus is cast through char into
            // StatusOrdenTransporte.
            Status = (StatusOrdenTransporte)Get<char>(registro, "CveStatus");
        }
    }

    public class OrdenesTransporte : EntityCollection<OrdenTransporte>
    {
        public OrdenesTransporte()
        {
        }

        public OrdenesTransporte(IDataReader lector) : base(lector)
        {
        }
    }
}
