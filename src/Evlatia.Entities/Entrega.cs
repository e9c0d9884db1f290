/*
 * A delivery entity: an article, a quantity, a type and a status, coming from an origin and
 * scheduled for a date at a branch and address. It is also the base that EntregaOrden and
 * EntregaOrigen extend. Extract reads the plain columns and turns the one-letter code columns into
 * enums, and the collection type can be built empty or from a data reader.
 */
using System;
using System.Data;
using Zeion.Entities;

namespace Evlatia.Entities
{
    /// <summary>
    /// Entrega de un artículo desde una sucursal para un origen (una petición).
    /// </summary>
    public class Entrega : Entity
    {
        public Entrega()
        {
        }

        public Entrega(IDataRecord registro)
        {
            Extract(registro);
        }

        public uint Id { get; set; }
        /// <summary>
        /// Origen and IdOrigen form a pair. With Origen set to Peticion, IdOrigen is read as a
        /// petition Id.
        /// </summary>
        public TipoOrigenEntrega Origen { get; set; } = TipoOrigenEntrega.Peticion;
        public uint IdOrigen { get; set; }
        public uint IdArticulo { get; set; }
        public string Descripcion { get; set; }
        public uint Cantidad { get; set; }
        public TipoEntrega Tipo { get; set; } = TipoEntrega.Consumo;
        public uint IdSucursal { get; set; }
        public uint IdDireccion { get; set; }
        /// <summary>
        /// Extract fills only IdDireccion, so Direccion stays unset on loaded objects unless other
        /// code assigns it.
        /// </summary>
        public Lugar Direccion { get; set; }
        public DateTime FechaProgramada { get; set; }
        public string Observaciones { get; set; }
        /// <summary>
        /// New deliveries start as Disponible, whose stored letter is 'N'.
        /// </summary>
        public StatusEntrega Status { get; set; } = StatusEntrega.Disponible;
        public uint ModificadoPor { get; set; }

        public override void Extract(IDataRecord registro)
        {
            Id = Get<uint>(registro, "Id");
            // CveOrigen, CveTipo and CveStatus each hold one letter, cast through char into their
            // enum. For example, 'D' in CveTipo gives TipoEntrega.Domicilio.
            Origen = (TipoOrigenEntrega)Get<char>(registro, "CveOrigen");
            IdOrigen = Get<uint>(registro, "IdOrigen");
            IdArticulo = Get<uint>(registro, "IdArticulo");
            Descripcion = Get<string>(registro, "Descripcion");
            Cantidad = Get<uint>(registro, "Cantidad");
            Tipo = (TipoEntrega)Get<char>(registro, "CveTipo");
            IdSucursal = Get<uint>(registro, "IdSucursal");
            IdDireccion = Get<uint>(registro, "IdDireccion");
            FechaProgramada = Get<DateTime>(registro, "FechaProgramada");
            Observaciones = Get<string>(registro, "Observaciones");
            Status = (StatusEntrega)Get<char>(registro, "CveStatus");
        }
    }

    public class Entregas : EntityCollection<Entrega>
    {
        public Entregas()
        {
        }

        public Entregas(IDataReader lector) : base(lector)
        {
        }
    }
}
