/*
 * Tests the distribution catalogs (postal codes, zones and vehicles) through BMDistribucion
 * against the configured database. Each catalog test saves a record, reads it back through every
 * lookup, cancels it, and then cancels a batch that also holds an id with no record. Random or
 * GUID-based values keep searches by city or name narrowed to the records each test creates, which
 * the single-result asserts depend on.
 */
using System;
using System.Linq;
using Evlatia.Entities;
using Xunit;
using Zeion.Exceptions;

namespace Evlatia.DataLibrary.Tests
{
    public class CatalogosTests : PruebaBase
    {
        [Fact]
        public void CodigosPostales()
        {
            uint ciudad = (uint)Azar.Next(1, int.MaxValue), codigo = (uint)Azar.Next(1, int.MaxValue);
            CodigoPostal registro = new CodigoPostal { IdCiudad = ciudad, Colonia = "Centro", Codigo = codigo, IdZona = 1 };
            Assert.True(BMDistribucion.GuardarCodigoPostal(registro));
            uint id = registro.Id;
            registro.Colonia = "Obrera";
            // A second save of the same entity must keep its id, so a nonzero Id is expected to
            // update rather than insert.
            Assert.True(BMDistribucion.GuardarCodigoPostal(registro));
            Assert.Equal(id, registro.Id);

            Assert.Equal("Obrera", BMDistribucion.ObtenerCodigoPostal(id).Colonia);
            CodigoPostal leido = new CodigoPostal { Id = id };
            Assert.True(BMDistribucion.ObtenerCodigoPostal(leido));
            Assert.Equal(id, BMDistribucion.ObtenerCodigoPostalPorCodigo(codigo).Id);
            Assert.Equal(id, Assert.Single(BMDistribucion.ObtenerCodigosPostalesPorCiudad(ciudad, Status.Activo)).Id);
            Assert.Contains(BMDistribucion.ObtenerCodigosPostales(Status.Activo), c => c.Id == id);

            Assert.True(BMDistribucion.CancelarCodigoPostal(id));
            // After cancelling, lookup by id still returns the record, now Cancelado, while the
            // active list for the city no longer holds it.
            Assert.Equal(Status.Cancelado, BMDistribucion.ObtenerCodigoPostal(id).Status);
            Assert.Empty(BMDistribucion.ObtenerCodigosPostalesPorCiudad(ciudad, Status.Activo));

            CodigoPostal otro = new CodigoPostal { IdCiudad = ciudad, Colonia = "Norte", Codigo = codigo, IdZona = 1 };
            BMDistribucion.GuardarCodigoPostal(otro);
            // The batch includes uint.MaxValue, which the test expects to match no record, so
            // exactly one cancelled entry comes back.
            CodigosPostales cancelados = BMDistribucion.CancelarCodigosPostales(new[] { otro.Id, uint.MaxValue });
            Assert.Equal(Status.Cancelado, Assert.Single(cancelados).Status);
        }

        [Fact]
        public void Zonas()
        {
            string marca = Guid.NewGuid().ToString("N");
            Zona zona = new Zona { Nombre = "Zona " + marca };
            Assert.True(BMDistribucion.GuardarZona(zona));
            Assert.Equal(zona.Nombre, BMDistribucion.ObtenerZona(zona.Id).Nombre);
            Zona leida = new Zona { Id = zona.Id };
            Assert.True(BMDistribucion.ObtenerZona(leida));
            // The "N" format gives 32 hex digits and Substring(4, 20) takes a fragment of them, so
            // BuscarZonas is expected to match part of a name.
            Assert.Equal(zona.Id, Assert.Single(BMDistribucion.BuscarZonas(marca.Substring(4, 20), Status.Activo)).Id);
            Assert.Contains(BMDistribucion.ObtenerZonas(Status.Activo), z => z.Id == zona.Id);

            Assert.True(BMDistribucion.CancelarZona(zona.Id));
            Assert.Empty(BMDistribucion.BuscarZonas(marca, Status.Activo));
            Zona otra = new Zona { Nombre = "Otra " + marca };
            BMDistribucion.GuardarZona(otra);
            Assert.Equal(otra.Id, Assert.Single(BMDistribucion.CancelarZonas(new[] { otra.Id, uint.MaxValue })).Id);
            // Both zones carry marca in their names and both are now cancelled, so the cancelled
            // search must find exactly two.
            Assert.Equal(2, BMDistribucion.BuscarZonas(marca, Status.Cancelado).Count);
        }

        [Fact]
        public void Vehiculos()
        {
            Vehiculo vehiculo = new Vehiculo { Placas = "ABC-" + Azar.Next(1000, 9999) };
            Assert.True(BMDistribucion.GuardarVehiculo(vehiculo));
            Assert.Equal(vehiculo.Placas, BMDistribucion.ObtenerVehiculo(vehiculo.Id).Placas);
            Vehiculo leido = new Vehiculo { Id = vehiculo.Id };
            Assert.True(BMDistribucion.ObtenerVehiculo(leido));
            Assert.Contains(BMDistribucion.ObtenerVehiculos(Status.Activo), v => v.Id == vehiculo.Id);

            Assert.True(BMDistribucion.CancelarVehiculo(vehiculo.Id));
            Assert.DoesNotContain(BMDistribucion.ObtenerVehiculos(Status.Activo), v => v.Id == vehiculo.Id);
            Vehiculo otro = new Vehiculo { Placas = "XYZ-1" };
            BMDistribucion.GuardarVehiculo(otro);
            Assert.Equal(otro.Id, Assert.Single(BMDistribucion.CancelarVehiculos(new[] { otro.Id, uint.MaxValue })).Id);
            Assert.Contains(BMDistribucion.ObtenerVehiculos(Status.Cancelado), v => v.Id == otro.Id);
        }

        [Fact]
        public void ListasPaginadas()
        {
            Zonas todas = BMDistribucion.ObtenerZonas(Status.Activo);
            // Ensures at least three active zones so the page requested next has at least one
            // record.
            while (todas.Count < 3)
            {
                BMDistribucion.GuardarZona(new Zona { Nombre = "Zona " + Guid.NewGuid().ToString("N") });
                todas = BMDistribucion.ObtenerZonas(Status.Activo);
            }
            // Page 1 of size 2 must equal Skip(2).Take(2), so pages count from zero. Five zones
            // give the third and fourth; three give only the third.
            Zonas segunda = BMDistribucion.ObtenerZonas(Status.Activo, 1, 2);
            Assert.Equal(todas.Skip(2).Take(2).Select(z => z.Id), segunda.Select(z => z.Id));
        }

        [Fact]
        public void SinPermisoNoGuardaPeticion()
        {
            // IdEmpleadoEnSesion is static, so this id stays in session for later code in the same
            // process; with it set, the save must throw ZeionException.
            BMPersonal.IdEmpleadoEnSesion = 901;
            Assert.Throws<ZeionException>(() => BMDistribucion.GuardarPeticion(new Peticion { IdSucursal = 1 }));
        }
    }
}
