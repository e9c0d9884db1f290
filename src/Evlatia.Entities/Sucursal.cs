using System.Data;
using Zeion.Entities;

namespace Evlatia.Entities
{
    /// <summary>
    /// Sucursal de la empresa; las que tienen distribución surten primero las peticiones que se atienden desde ellas.
    /// </summary>
    public class Sucursal : Entity
    {
        public Sucursal()
        {
        }

        public Sucursal(IDataRecord registro)
        {
            Extract(registro);
        }

        public uint Id { get; set; }
        public string Nombre { get; set; }
        public uint IdDireccion { get; set; }
        public Logical TieneDistribucion { get; set; }

        public override void Extract(IDataRecord registro)
        {
            Id = Get<uint>(registro, "Id");
            Nombre = Get<string>(registro, "Nombre");
            IdDireccion = Get<uint>(registro, "IdDireccion");
            TieneDistribucion = (Logical)Get<char>(registro, "TieneDistribucion");
        }
    }
}
