/*
 * A branch's request for goods, with requested and required dates, notes and a status, plus
 * collections of its detail lines and of the deliveries that serve it. Extract loads only the
 * scalar columns and the status letter, and the collection type can be built empty or from a data
 * reader.
 */
using System;
using System.Data;
using Zeion.Entities;

namespace Evlatia.Entities
{
    /// <summary>
    /// Petición de mercancía de una sucursal, con sus detalles y las entregas que la surten.
    /// </summary>
    public class Peticion : Entity
    {
        public Peticion()
        {
        }

        public Peticion(IDataRecord registro)
        {
            Extract(registro);
        }

        public uint Id { get; set; }
        public DateTime FechaSolicitud { get; set; }
        public DateTime FechaRequerida { get; set; }
        public uint IdSucursal { get; set; }
        public string Observaciones { get; set; }
        /// <summary>
        /// New petitions start as Pendiente, stored as 'P'.
        /// </summary>
        public StatusPeticion Status { get; set; } = StatusPeticion.Pendiente;
        /// <summary>
        /// Extract leaves Detalles and Entregas unset. Callers fill them, as the example program
        /// does when building a petition with two DetallePeticion lines.
        /// </summary>
        public DetallesPeticion Detalles { get; set; }
        public Entregas Entregas { get; set; }
        public uint ModificadoPor { get; set; }

        public override void Extract(IDataRecord registro)
        {
            Id = Get<uint>(registro, "Id");
            FechaSolicitud = Get<DateTime>(registro, "FechaSolicitud");
            FechaRequerida = Get<DateTime>(registro, "FechaRequerida");
            IdSucursal = Get<uint>(registro, "IdSucursal");
            Observaciones = Get<string>(registro, "Observaciones");
            // CveStatus is cast through char. For example, 'R' gives Procesada and 'A' gives
            // Atendida.
            Status = (StatusPeticion)Get<char>(registro, "CveStatus");
        }
    }

    public class Peticiones : EntityCollection<Peticion>
    {
        public Peticiones()
        {
        }

        public Peticiones(IDataReader lector) : base(lector)
        {
        }
    }
}
