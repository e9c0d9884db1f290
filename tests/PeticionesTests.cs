/*
 * Tests the request side of BMDistribucion together with the DAPeticiones and DAEntregas data
 * classes. It covers saving and reading requests, their details and deliveries, filtered lists,
 * picking source branches by stock, replacing deliveries, and moving requests and deliveries
 * through their statuses. Each test makes its own branches and articles through the PruebaBase
 * helpers, writes through one method and reads back through another, so write and read paths are
 * compared. Broken rules surface as ZeionException, and the tests check the exact message text.
 */
using System;
using System.Linq;
using Evlatia.DataLibrary.Data;
using Evlatia.Entities;
using Xunit;
using Zeion.Exceptions;

namespace Evlatia.DataLibrary.Tests
{
    public class PeticionesTests : PruebaBase
    {
        [Fact]
        public void GuardarObtenerAtenderYCancelarPeticion()
        {
            uint destino = Sucursal(), origen = Sucursal(), articulo = Articulo();
            // The request is saved with a delivery of 5, then changed to 7 in both detail and
            // delivery and saved again. The delivery id is kept to show the second save updates
            // the delivery rather than replacing it.
            Peticion peticion = NuevaPeticion(destino, articulo, 5, origen);
            uint entrega = peticion.Entregas[0].Id;
            peticion.Observaciones = "Urgente";
            peticion.Detalles[0].Solicitados = 7;
            peticion.Entregas[0].Cantidad = 7;
            Assert.True(BMDistribucion.GuardarPeticion(peticion));

            Peticion leida = new Peticion { Id = peticion.Id };
            // This overload fills an object that holds only the Id and returns whether it was
            // found; the one used below returns a new Peticion.
            Assert.True(BMDistribucion.ObtenerPeticion(leida));
            Assert.Equal("Urgente", leida.Observaciones);
            Assert.Equal(7u, Assert.Single(leida.Detalles).Solicitados);
            Entrega guardada = Assert.Single(BMDistribucion.ObtenerPeticion(peticion.Id).Entregas);
            // Descripcion comes from the article row, which the Articulo helper inserts with the
            // description Silla.
            Assert.Equal((entrega, 7u, StatusEntrega.Disponible, "Silla"), (guardada.Id, guardada.Cantidad, guardada.Status, guardada.Descripcion));

            Assert.True(BMDistribucion.AtenderPeticion(peticion.Id));
            Assert.Equal(StatusPeticion.Atendida, BMDistribucion.ObtenerPeticion(peticion.Id).Status);
            Assert.True(BMDistribucion.CancelarPeticion(peticion.Id));
            Assert.Equal(StatusPeticion.Cancelada, BMDistribucion.ObtenerPeticion(peticion.Id).Status);
            // Once the request is cancelled, no deliveries are returned for it.
            Assert.Empty(BMDistribucion.ObtenerEntregasPorOrigen(TipoOrigenEntrega.Peticion, peticion.Id));
        }

        [Fact]
        public void ListasDePeticiones()
        {
            uint destino = Sucursal(), origen = Sucursal(), articulo = Articulo();
            Peticion conEntregas = NuevaPeticion(destino, articulo, 2, origen);
            // One request has a delivery and the other has none; the second is then saved again
            // with a required date one month earlier than the default.
            Peticion sinEntregas = NuevaPeticion(destino, articulo, 2);
            sinEntregas.FechaRequerida = new DateTime(2030, 4, 1);
            BMDistribucion.GuardarPeticion(sinEntregas);
            // hoy to nunca (DateTime.MinValue) acts as an open range, judging by the results
            // below.
            DateTime hoy = DateTime.Today, nunca = DateTime.MinValue;

            // Both requests were made today and are required within ten years, so both match, in
            // creation order.
            Peticiones todas = BMDistribucion.ObtenerPeticiones(hoy, hoy.AddDays(1), hoy.AddYears(10), hoy, destino, StatusPeticion.Pendiente);
            Assert.Equal(new[] { conEntregas.Id, sinEntregas.Id }, todas.Select(p => p.Id));
            // The grouped list returns the two in the opposite order, with the request that has no
            // deliveries first.
            Assert.Equal(new[] { sinEntregas.Id, conEntregas.Id },
                BMDistribucion.ObtenerPeticionesPorGrupo(hoy, nunca, hoy, nunca, destino, StatusPeticion.Pendiente).Select(p => p.Id));
            // Only the request with a delivery comes back here.
            Assert.Equal(conEntregas.Id,
                Assert.Single(BMDistribucion.ObtenerPeticionesConEntregas(hoy, nunca, hoy, nunca, destino, StatusPeticion.Pendiente)).Id);
            // A required-date window around the moved date matches only the request without
            // deliveries.
            Assert.Equal(sinEntregas.Id, Assert.Single(BMDistribucion.ObtenerPeticiones(hoy, nunca,
                new DateTime(2030, 3, 1), new DateTime(2030, 4, 15), destino, StatusPeticion.Pendiente)).Id);
            // A request-date window starting tomorrow leaves out both.
            Assert.Empty(BMDistribucion.ObtenerPeticiones(hoy.AddDays(1), hoy.AddDays(2), hoy, nunca, destino, StatusPeticion.Pendiente));
            Assert.Empty(BMDistribucion.ObtenerPeticiones(hoy, nunca, hoy, nunca, destino, StatusPeticion.Procesada));
            // The branch filter matches the requesting branch, so the branch that only supplies
            // the delivery does not bring this request back.
            Assert.DoesNotContain(BMDistribucion.ObtenerPeticiones(hoy, nunca, hoy, nunca, origen, StatusPeticion.Pendiente),
                p => p.Id == conEntregas.Id);
        }

        [Theory]
        [InlineData(20u, 10u, 0u)]
        [InlineData(4u, 4u, 5u)]
        [InlineData(0u, 0u, 5u)]
        public void ObtenerPeticionConEntregasTomaPrimeroLaSucursalActiva(uint enActiva, uint deActiva, uint deOtra)
        {
            // activa is the only branch created with distribution enabled.
            uint destino = Sucursal(), activa = Sucursal(true), otra = Sucursal();
            // Stock is 50 at destino, 30 at otra and enActiva at activa.
            uint articulo = Articulo(destino, 50, otra, 30, activa, enActiva);
            Peticion peticion = NuevaPeticion(destino, articulo, 10);
            // Another request already takes 25 of otra's 30 units, leaving 5 free there.
            NuevaPeticion(Sucursal(), articulo, 25, otra);

            // The deliveries are expected to be stored by this call, since the request read next
            // lists the same ones.
            Peticion resultado = BMDistribucion.ObtenerPeticionConEntregas(peticion.Id, activa);
            Peticion leida = BMDistribucion.ObtenerPeticion(peticion.Id);
            // The detail's Cantidad becomes what could be supplied, not the 10 requested. With 20
            // at activa it is 10 + 0; with 4 at activa and 5 free at otra it is 4 + 5 = 9; with
            // none at activa it is 0 + 5.
            Assert.Equal(deActiva + deOtra, leida.Detalles[0].Cantidad);
            Assert.Equal(resultado.Entregas.Select(e => e.Id), leida.Entregas.Select(e => e.Id));
            // Ordering by IdSucursal != activa puts activa's delivery first, since false sorts
            // before true. Zero quantities are dropped from the expected list, so a branch that
            // supplies nothing gets no delivery.
            Assert.Equal(new[] { deActiva, deOtra }.Where(c => c > 0),
                leida.Entregas.OrderBy(e => e.IdSucursal != activa).Select(e => e.Cantidad));
            // The destination's own stock of 50 is never used as a source.
            Assert.DoesNotContain(leida.Entregas, e => e.IdSucursal == destino);
        }

        [Fact]
        public void AgregarDetallePeticion()
        {
            uint destino = Sucursal(), otra = Sucursal(), articulo = Articulo(otra, 10), segundo = Articulo(otra, 10);
            // The request is not saved beforehand; adding the first detail is expected to save it
            // and give it an Id.
            Peticion peticion = new Peticion { IdSucursal = destino, FechaRequerida = new DateTime(2030, 5, 1) };
            DetallePeticion detalle = new DetallePeticion { IdArticulo = articulo, Solicitados = 3, Cantidad = 3 };
            Entregas nuevas = BMDistribucion.AgregarDetallePeticion(0, peticion, ref detalle);
            Assert.NotEqual(0u, peticion.Id);
            // otra is the only branch with stock, so it supplies all 3 units.
            Assert.Equal((otra, 3u), (nuevas[0].IdSucursal, nuevas[0].Cantidad));

            DetallePeticion repetido = new DetallePeticion { IdArticulo = articulo, Cantidad = 9 };
            // Adding the same article again returns the existing delivery, and the detail passed
            // by ref comes back with the stored 3 instead of the 9 passed in.
            Assert.Equal(nuevas[0].Id, Assert.Single(BMDistribucion.AgregarDetallePeticion(0, peticion, ref repetido)).Id);
            Assert.Equal(3u, repetido.Cantidad);

            DetallePeticion otro = new DetallePeticion { IdArticulo = segundo, Cantidad = 2 };
            BMDistribucion.AgregarDetallePeticion(0, peticion, ref otro);
            Peticion leida = BMDistribucion.ObtenerPeticion(peticion.Id);
            Assert.Equal(2, leida.Detalles.Count);
            // The request date is filled in with today when the request is stored.
            Assert.Equal(DateTime.Today, leida.FechaSolicitud.Date);
            Assert.Equal(new[] { 3u, 2u }, leida.Entregas.Select(e => e.Cantidad));
        }

        [Fact]
        public void CambiarEntregasPeticion()
        {
            uint destino = Sucursal(), s1 = Sucursal(), s2 = Sucursal(), s3 = Sucursal(), articulo = Articulo();
            Peticion peticion = NuevaPeticion(destino, articulo, 3, s1);
            peticion.Entregas.Add(new Entrega { IdArticulo = articulo, IdSucursal = s2, Cantidad = 2 });
            // The request starts with deliveries of 3 from s1 and 2 from s2.
            BMDistribucion.GuardarPeticion(peticion);
            // The request is processed through the data class so the change below starts from a
            // processed request.
            DAPeticiones.Procesar(peticion.Id, Empleado);
            Entregas nuevas = new Entregas
            {
                new Entrega { IdArticulo = articulo, IdSucursal = s1, Cantidad = 3 },
                new Entrega { IdArticulo = articulo, IdSucursal = s2, Cantidad = 4 },
                new Entrega { IdArticulo = articulo, IdSucursal = s3, Cantidad = 1 }
            };

            Entregas resultado = BMDistribucion.CambiarEntregasPeticion(peticion.Id, nuevas);
            Assert.Equal(new[] { (s1, 3u), (s2, 4u), (s3, 1u) }, resultado.Select(e => (e.IdSucursal, e.Cantidad)));
            // The s1 delivery, whose quantity is unchanged, keeps its id.
            Assert.Equal(peticion.Entregas[0].Id, resultado[0].Id);
            // The old s2 delivery is cancelled rather than updated to 4, and a new delivery takes
            // its place.
            Assert.Equal(StatusEntrega.Cancelada, DAEntregas.Obtener(peticion.Entregas[1].Id).Status);
            // Changing the deliveries sends the request back to pending.
            Assert.Equal(StatusPeticion.Pendiente, BMDistribucion.ObtenerPeticion(peticion.Id).Status);
        }

        [Fact]
        public void ProcesarPeticion()
        {
            uint destino = Sucursal(), otra = Sucursal(), articulo = Articulo();
            Peticion peticion = NuevaPeticion(destino, articulo, 2, otra);
            Assert.True(BMDistribucion.ProcesarPeticion(peticion));
            Assert.Equal(StatusPeticion.Procesada, BMDistribucion.ObtenerPeticion(peticion.Id).Status);

            // A request whose delivery comes from its own branch cannot be processed, and the
            // message names the article.
            Peticion local = BMDistribucion.ObtenerPeticion(NuevaPeticion(destino, articulo, 2, destino).Id);
            ZeionException error = Assert.Throws<ZeionException>(() => BMDistribucion.ProcesarPeticion(local));
            Assert.Contains("Silla", error.Message);
        }

        [Fact]
        public void DetallesPeticion()
        {
            uint articulo = Articulo(), segundo = Articulo();
            Peticion peticion = NuevaPeticion(Sucursal(), articulo, 4);
            DetallePeticion detalle = BMDistribucion.ObtenerDetallePeticionPorArticulo(peticion.Id, articulo);
            // A detail can be read by article within a request, by its id, or by filling an object
            // that holds only the Id.
            Assert.Equal(4u, BMDistribucion.ObtenerDetallePeticion(detalle.Id).Solicitados);
            DetallePeticion leido = new DetallePeticion { Id = detalle.Id };
            Assert.True(BMDistribucion.ObtenerDetallePeticion(leido));
            Assert.Equal(articulo, leido.IdArticulo);

            Assert.True(BMDistribucion.GuardarDetallePeticion(new DetallePeticion { IdPeticion = peticion.Id, IdArticulo = segundo, Solicitados = 1 }));
            // A second save for the same article replaces the first, leaving only 6 next to the
            // original 4.
            Assert.True(BMDistribucion.GuardarDetallePeticion(new DetallePeticion { IdPeticion = peticion.Id, IdArticulo = segundo, Solicitados = 6 }));
            Assert.Equal(new[] { 4u, 6u }, BMDistribucion.ObtenerDetallesPeticionPorPeticion(peticion.Id).Select(d => d.Solicitados));
            // uint.MaxValue is used as a request id that does not exist.
            Assert.Equal("La petición no existe.", Assert.Throws<ZeionException>(() =>
                BMDistribucion.GuardarDetallePeticion(new DetallePeticion { IdPeticion = uint.MaxValue, IdArticulo = segundo })).Message);

            Assert.True(BMDistribucion.EliminarDetallePeticion(detalle.Id));
            // Deleting an already deleted detail returns false.
            Assert.False(BMDistribucion.EliminarDetallePeticion(detalle.Id));
            Assert.True(BMDistribucion.EliminarDetallePeticionPorArticulo(peticion.Id, segundo));
            Assert.Empty(BMDistribucion.ObtenerDetallesPeticionPorPeticion(peticion.Id));
            BMDistribucion.GuardarDetallePeticion(new DetallePeticion { IdPeticion = peticion.Id, IdArticulo = segundo });
            // All remaining details of the request are removed, so the lookup by article finds
            // none.
            Assert.True(BMDistribucion.EliminarDetallesPeticion(peticion.Id));
            Assert.Null(BMDistribucion.ObtenerDetallePeticionPorArticulo(peticion.Id, segundo));
        }

        [Fact]
        public void Entregas()
        {
            uint destino = Sucursal(), otra = Sucursal(), articulo = Articulo(), segundo = Articulo();
            uint cliente = Ejecutar("INSERT INTO Clientes (Nombre) VALUES ('Ana López')");
            // A customer and an address linked to it are inserted directly to back a home
            // delivery.
            uint direccion = Ejecutar($"INSERT INTO Direcciones (Domicilio, IdCliente) VALUES ('Calle 5 de Mayo 12', {cliente})");
            Peticion primera = NuevaPeticion(destino, articulo, 2, otra);
            Peticion segunda = NuevaPeticion(destino, articulo, 1);
            segunda.Detalles.Add(new DetallePeticion { IdArticulo = segundo, Solicitados = 1 });
            // segunda's deliveries are replaced before saving: a home delivery of the first
            // article using the address, and one delivery of the second article.
            segunda.Entregas = new Entregas
            {
                new Entrega { IdArticulo = articulo, IdSucursal = otra, Cantidad = 1, Tipo = TipoEntrega.Domicilio, IdDireccion = direccion },
                new Entrega { IdArticulo = segundo, IdSucursal = otra, Cantidad = 1 }
            };
            BMDistribucion.GuardarPeticion(segunda);
            uint domicilio = segunda.Entregas[0].Id;

            // Three deliveries across both requests; only the home delivery has its Direccion
            // loaded, and the first one, from primera, has none.
            Entregas todas = BMDistribucion.ObtenerEntregasPorPeticiones(new[] { primera.Id, segunda.Id });
            Assert.Equal(3, todas.Count);
            Assert.Equal("Calle 5 de Mayo 12", todas.Single(e => e.Id == domicilio).Direccion.Domicilio);
            Assert.Null(todas[0].Direccion);
            // The lookup by origin type and request ids returns the same deliveries in the same
            // order.
            Assert.Equal(todas.Select(e => e.Id), BMDistribucion.ObtenerEntregasPorOrigenes(TipoOrigenEntrega.Peticion, new[] { primera.Id, segunda.Id }).Select(e => e.Id));
            // The customer is found through the delivery's address, and a delivery without an
            // address gives null.
            Assert.Equal("Ana López", BMDistribucion.ObtenerClientePorEntrega(domicilio).Nombre);
            Assert.Null(BMDistribucion.ObtenerClientePorEntrega(todas[0].Id));
            // Filtering segunda's deliveries by the first article finds only the home delivery.
            Assert.Equal(domicilio, Assert.Single(DAEntregas.ObtenerPorArticulo(TipoOrigenEntrega.Peticion, segunda.Id, articulo)).Id);

            OrdenTransporte orden = new OrdenTransporte { IdSucursal = otra, IdVehiculo = 1, IdChofer = 1, FechaSalida = DateTime.Today };
            // The assign call saves the order, and primera's delivery then carries that order's
            // id.
            BMDistribucion.AsignarEntregasOrdenTransporte(orden, new Entregas { todas[0] });
            Assert.Equal(orden.Id, Assert.Single(BMDistribucion.ObtenerEntregasConOrdenTransporte(TipoOrigenEntrega.Peticion, primera.Id)).IdOrdenTransporte);

            // The status path checked is Atender to Atendida, Finalizar to Finalizada, and Liberar
            // back to Disponible.
            Assert.True(DAEntregas.Atender(domicilio, Empleado));
            Assert.Equal(StatusEntrega.Atendida, DAEntregas.Obtener(domicilio).Status);
            Assert.True(DAEntregas.Finalizar(domicilio, Empleado));
            Assert.Equal(StatusEntrega.Finalizada, DAEntregas.Obtener(domicilio).Status);
            Assert.True(DAEntregas.Liberar(domicilio, Empleado));
            Assert.Equal(StatusEntrega.Disponible, DAEntregas.Obtener(domicilio).Status);
            // Deliveries are cancelled three ways: by delivery id, by request and article, and by
            // whole request. Cancelled deliveries no longer show up in ObtenerEntregasPorOrigen.
            Assert.True(DAEntregas.Cancelar(domicilio, Empleado));
            Assert.True(DAEntregas.Cancelar(TipoOrigenEntrega.Peticion, segunda.Id, segundo, Empleado));
            Assert.Empty(BMDistribucion.ObtenerEntregasPorOrigen(TipoOrigenEntrega.Peticion, segunda.Id));
            Assert.True(DAEntregas.Cancelar(TipoOrigenEntrega.Peticion, primera.Id, Empleado));
            Assert.Empty(BMDistribucion.ObtenerEntregasPorOrigen(TipoOrigenEntrega.Peticion, primera.Id));
            // Processing primera through the data class returns the request as Procesada even
            // after all its deliveries were cancelled.
            Assert.Equal(StatusPeticion.Procesada, DAPeticiones.Procesar(primera.Id, Empleado).Status);
        }

        [Theory]
        [InlineData('C', "La petición está cancelada.")]
        [InlineData('A', "La petición ya fue atendida.")]
        [InlineData('F', "La petición está finalizada.")]
        public void PeticionNoEditable(char status, string mensaje)
        {
            Peticion peticion = NuevaPeticion(Sucursal(), Articulo(), 1);
            // The status code is written straight to the table, and saving must then fail with the
            // message for that status.
            Ejecutar($"UPDATE Peticiones SET CveStatus = '{status}' WHERE Id = {peticion.Id}");
            Assert.Equal(mensaje, Assert.Throws<ZeionException>(() => BMDistribucion.GuardarPeticion(peticion)).Message);
        }

        [Fact]
        public void PeticionSinSucursal()
        {
            // A request without a branch is rejected with the same branch message used for
            // transport orders.
            Assert.Equal("Falta indicar la sucursal.",
                Assert.Throws<ZeionException>(() => BMDistribucion.GuardarPeticion(new Peticion())).Message);
        }
    }
}
