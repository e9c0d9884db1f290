/*
 * Exercises the transport-order operations of BMDistribucion against the test database. Each test
 * builds its own branches, article and requests through the PruebaBase helpers. Orders are usually
 * made with NuevaOrden, which saves a request and assigns its deliveries to a new order. The tests
 * then move orders through pending, processed, finalized or cancelled, checking stored values,
 * search filters, delivery assignment and reassignment, and the ZeionException messages raised
 * when a rule is broken. Later asserts in a test read back what earlier calls stored, so the order
 * of calls inside each test matters.
 */
using System;
using System.Linq;
using Evlatia.DataLibrary.Data;
using Evlatia.Entities;
using Xunit;
using Zeion.Exceptions;

namespace Evlatia.DataLibrary.Tests
{
    public class OrdenesTransporteTests : PruebaBase
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so every test gets two fresh
        /// branches and a fresh article with no stock rows.
        /// </summary>
        private readonly uint destino = Sucursal(), origen = Sucursal(), articulo = Articulo();

        /// <summary>
        /// Guarda una orden de transporte con entregas nuevas de una petición, una por cantidad.
        /// </summary>
        private OrdenTransporte NuevaOrden(params uint[] cantidades)
        {
            // With no quantities the request still asks for 1 unit and gets one delivery of 1 from
            // origen. Otherwise the first quantity sets both the request and its first delivery:
            // NuevaOrden(2, 3) starts with a delivery of 2.
            Peticion peticion = NuevaPeticion(destino, articulo, cantidades.Length == 0 ? 1 : cantidades[0], origen);
            // Each further quantity becomes another delivery from the same origin branch, so the
            // deliveries can add up to more than the detail requests.
            foreach (uint cantidad in cantidades.Skip(1))
                peticion.Entregas.Add(new Entrega { IdArticulo = articulo, IdSucursal = origen, Cantidad = cantidad });
            // The request is saved again so the added deliveries have ids before they are
            // assigned.
            BMDistribucion.GuardarPeticion(peticion);
            // The order is never saved on its own here; callers rely on the assign call below
            // storing it and filling orden.Id.
            OrdenTransporte orden = new OrdenTransporte { IdSucursal = origen, IdVehiculo = 7, IdChofer = 3, KmInicial = 100, FechaSalida = DateTime.Today };
            // With no quantities an empty list is passed, so the order holds no deliveries and the
            // delivery made by NuevaPeticion stays unassigned.
            Assert.True(BMDistribucion.AsignarEntregasOrdenTransporte(orden, cantidades.Length == 0 ? new Entregas() : peticion.Entregas));
            return orden;
        }

        [Fact]
        public void GuardarObtenerYCancelarOrdenTransporte()
        {
            // A random vehicle id keeps the vehicle filter used in the searches below down to the
            // two orders made in this test.
            uint vehiculo = (uint)Azar.Next(1, int.MaxValue);
            OrdenTransporte orden = new OrdenTransporte { IdSucursal = origen, IdVehiculo = vehiculo, IdChofer = 1, KmInicial = 100, FechaSalida = new DateTime(2031, 1, 10) };
            Assert.True(BMDistribucion.GuardarOrdenTransporte(orden));
            orden.IdChofer = 2;
            // Saving the same object again is expected to update the stored order, since the
            // driver read back below is 2 and no extra order shows up in the searches.
            Assert.True(BMDistribucion.GuardarOrdenTransporte(orden));
            // Same branch and vehicle but a later month, other driver and other starting
            // kilometres, so each filter below has an order to leave out.
            OrdenTransporte otra = new OrdenTransporte { IdSucursal = origen, IdVehiculo = vehiculo, IdChofer = 3, KmInicial = 500, FechaSalida = new DateTime(2031, 2, 10) };
            BMDistribucion.GuardarOrdenTransporte(otra);
            Assert.Equal(2u, BMDistribucion.ObtenerOrdenTransporte(orden.Id).IdChofer);

            DateTime nunca = DateTime.MinValue, hoy = DateTime.Today;
            // The vehicle and an open return-date range are fixed. Judging by the results below, 0
            // for branch or driver means no filter, and so does a range whose start is later than
            // its end, such as hoy to nunca or 1 to 0 kilometres.
            Func<uint, uint, uint, uint, DateTime, DateTime, StatusOrdenTransporte, uint[]> buscar = (sucursal, chofer, kmInicial, kmFinal, salidaInicial, salidaFinal, status) =>
                BMDistribucion.ObtenerOrdenesTransporte(sucursal, vehiculo, chofer, kmInicial, kmFinal, salidaInicial, salidaFinal, hoy, nunca, status).Select(o => o.Id).ToArray();
            // Both orders match the branch and status and are expected in creation order.
            Assert.Equal(new[] { orden.Id, otra.Id }, buscar(origen, 0, 1, 0, hoy, nunca, StatusOrdenTransporte.Pendiente));
            // Only the driver set by the second save matches.
            Assert.Equal(new[] { orden.Id }, buscar(0, 2, 1, 0, hoy, nunca, StatusOrdenTransporte.Pendiente));
            // Starting kilometres between 200 and 600 keep the order starting at 500 and drop the
            // one at 100.
            Assert.Equal(new[] { otra.Id }, buscar(0, 0, 200, 600, hoy, nunca, StatusOrdenTransporte.Pendiente));
            // A departure range covering only the first order's month keeps that order.
            Assert.Equal(new[] { orden.Id }, buscar(0, 0, 1, 0, new DateTime(2031, 1, 1), new DateTime(2031, 1, 31), StatusOrdenTransporte.Pendiente));
            // destino has no orders, so filtering by it returns nothing.
            Assert.Empty(buscar(destino, 0, 1, 0, hoy, nunca, StatusOrdenTransporte.Pendiente));

            Assert.True(BMDistribucion.CancelarOrdenTransporte(orden.Id));
            // After cancelling, the order is found under the Cancelada status.
            Assert.Equal(new[] { orden.Id }, buscar(0, 0, 1, 0, hoy, nunca, StatusOrdenTransporte.Cancelada));
        }

        [Fact]
        public void AsignarYDesasignarEntregas()
        {
            // Two deliveries, of 2 and 3, are assigned to one order.
            OrdenTransporte orden = NuevaOrden(2, 3);
            EntregasOrigen asignadas = BMDistribucion.ObtenerEntregasPorOrdenTransporte(orden.Id);
            Assert.Equal(new[] { 2u, 3u }, asignadas.Select(e => e.Cantidad));
            // Deliveries are read by order id, through the loaded order and through the in-memory
            // order the assign call filled, and all three must list the same ids in the same
            // order.
            Assert.Equal(asignadas.Select(e => e.Id), BMDistribucion.ObtenerOrdenTransporte(orden.Id).Entregas.Select(e => e.Id));
            Assert.Equal(asignadas.Select(e => e.Id), orden.Entregas.Select(e => e.Id));

            Assert.True(BMDistribucion.DesasignarEntregasOrdenTransporte(orden.Id, new Entregas { asignadas[0] }));
            Assert.Equal(asignadas[1].Id, Assert.Single(BMDistribucion.ObtenerEntregasPorOrdenTransporte(orden.Id)).Id);
            // Unassigning a delivery that is no longer on the order is expected to return false.
            Assert.False(BMDistribucion.DesasignarEntregasOrdenTransporte(orden.Id, new Entregas { asignadas[0] }));

            Assert.True(BMDistribucion.CancelarOrdenTransporte(orden.Id));
            // Cancelling the order is expected to detach the request's deliveries, leaving
            // IdOrdenTransporte at 0 on each.
            Assert.All(BMDistribucion.ObtenerEntregasConOrdenTransporte(TipoOrigenEntrega.Peticion, asignadas[0].IdOrigen),
                e => Assert.Equal(0u, e.IdOrdenTransporte));
        }

        [Fact]
        public void ObtenerOrdenesTransportePorOrigen()
        {
            OrdenTransporte orden = NuevaOrden(2);
            Peticion otra = NuevaPeticion(destino, articulo, 4, origen);
            // A second request's delivery of 4 is added to the existing order, so the order now
            // holds deliveries from two requests.
            BMDistribucion.AsignarEntregasOrdenTransporte(orden, otra.Entregas);

            // Searching by the second request finds the one order, and its Entregas list only that
            // request's delivery, not the delivery of 2 from the first request.
            OrdenTransporte encontrada = Assert.Single(BMDistribucion.ObtenerOrdenesTransportePorOrigen(TipoOrigenEntrega.Peticion, otra.Id));
            Assert.Equal(orden.Id, encontrada.Id);
            Assert.Equal(otra.Entregas[0].Id, Assert.Single(encontrada.Entregas).Id);
        }

        [Fact]
        public void ProcesarOrdenTransporte()
        {
            OrdenTransporte orden = NuevaOrden(1);
            // The newly made order starts pending, and processing it sets the stored status to
            // Procesada.
            Assert.True(BMDistribucion.ProcesarOrdenTransporte(orden));
            Assert.Equal(StatusOrdenTransporte.Procesada, BMDistribucion.ObtenerOrdenTransporte(orden.Id).Status);
        }

        [Fact]
        public void FinalizarOrdenTransporte()
        {
            // A branch outside the order, to which the third delivery is moved.
            uint nueva = Sucursal();
            OrdenTransporte orden = NuevaOrden(5, 4, 3);
            // Finalizing requires a processed order, so this step must come first.
            BMDistribucion.ProcesarOrdenTransporte(orden);
            EntregasOrigen entregas = orden.Entregas;
            // The first delivery is delivered in full, the second only 1 of 4, and the third is
            // not delivered but gets a new branch.
            entregas[0].Entregados = 5;
            entregas[1].Entregados = 1;
            entregas[2].IdSucursal = nueva;
            orden.KmFinal = 180;
            orden.FechaRetorno = new DateTime(2031, 3, 1, 18, 0, 0);

            Assert.True(BMDistribucion.FinalizarOrdenTransporte(orden));
            Assert.Equal((StatusOrdenTransporte.Finalizada, 180u, new DateTime(2031, 3, 1, 18, 0, 0)), (orden.Status, orden.KmFinal, orden.FechaRetorno));
            // After finalizing, the order is expected to keep only the deliveries that had units
            // delivered, with Cantidad cut to Entregados: 5 of 5 stays 5 and 1 of 4 becomes 1,
            // while the third, with 0 delivered, leaves the order.
            Assert.Equal(new[] { (entregas[0].Id, 5u, 5u), (entregas[1].Id, 1u, 1u) }, orden.Entregas.Select(e => (e.Id, e.Cantidad, e.Entregados)));
            Assert.All(orden.Entregas, e => Assert.Equal(StatusEntrega.Finalizada, e.Status));
            Entregas pendientes = BMDistribucion.ObtenerEntregasPorOrigen(TipoOrigenEntrega.Peticion, entregas[0].IdOrigen);
            // The undelivered units come back to the request as available deliveries: 3 from
            // nueva, the moved third delivery, and 3 from origen, the 4 − 1 left from the second.
            Assert.Equal(new[] { (nueva, 3u), (origen, 3u) }, pendientes.Where(e => e.Status == StatusEntrega.Disponible).Select(e => (e.IdSucursal, e.Cantidad)));

            Assert.True(BMDistribucion.GuardarPeticion(BMDistribucion.ObtenerPeticion(entregas[0].IdOrigen)));
            Assert.True(BMDistribucion.CancelarPeticion(entregas[0].IdOrigen));
            // Saving and then cancelling the request afterwards must leave the finalized
            // deliveries unchanged, still at 5 and 1 delivered.
            Assert.Equal(new[] { 5u, 1u }, BMDistribucion.ObtenerEntregasPorOrdenTransporte(orden.Id).Select(e => e.Entregados));
        }

        [Fact]
        public void CambiarOrigenEntregasPorOrdenTransporte()
        {
            uint s2 = Sucursal(), s3 = Sucursal();
            // One delivery of 6 from origen, to be split across other branches.
            OrdenTransporte orden = NuevaOrden(6);
            uint original = orden.Entregas[0].Id;
            Entregas solicitadas = new Entregas
            {
                new Entrega { IdArticulo = articulo, IdSucursal = s2, Cantidad = 2 },
                new Entrega { IdArticulo = articulo, IdSucursal = s3, Cantidad = 1 }
            };

            EntregasOrigen asignadas = BMDistribucion.CambiarOrigenEntregasPorOrdenTransporte(orden.Id, original, solicitadas);
            // Asking for 2 from s2 and 1 from s3 returns those new deliveries followed by the
            // remainder 6 − 2 − 1 = 3, which stays at origen.
            Assert.Equal(new[] { (s2, 2u), (s3, 1u), (origen, 3u) }, asignadas.Select(e => (e.IdSucursal, e.Cantidad)));
            // The returned ids are sorted before comparing, so the order's stored deliveries are
            // expected in ascending Id order.
            Assert.Equal(asignadas.Select(e => e.Id).OrderBy(id => id), BMDistribucion.ObtenerEntregasPorOrdenTransporte(orden.Id).Select(e => e.Id));
        }

        [Theory]
        [InlineData('C', "La orden de transporte está cancelada.")]
        [InlineData('R', "La orden de transporte está procesada.")]
        [InlineData('F', "La orden de transporte está finalizada.")]
        public void OrdenTransporteNoEditable(char status, string mensaje)
        {
            OrdenTransporte orden = NuevaOrden();
            // The status code is written straight to the table, and saving must then fail with the
            // message for that status.
            Ejecutar($"UPDATE OrdenesTransporte SET CveStatus = '{status}' WHERE Id = {orden.Id}");
            Assert.Equal(mensaje, Assert.Throws<ZeionException>(() => BMDistribucion.GuardarOrdenTransporte(orden)).Message);
        }

        [Fact]
        public void ReglasDeOrdenesTransporte()
        {
            // An order without a branch is rejected with the branch message.
            Assert.Equal("Falta indicar la sucursal.", Assert.Throws<ZeionException>(() => BMDistribucion.GuardarOrdenTransporte(new OrdenTransporte())).Message);

            OrdenTransporte pendiente = NuevaOrden(2);
            // A pending order cannot be finalized.
            Assert.Equal("La orden de transporte no está procesada y no puede finalizarse.",
                Assert.Throws<ZeionException>(() => BMDistribucion.FinalizarOrdenTransporte(pendiente)).Message);
            // Moving 3 units out of a delivery of 2 is rejected, and the message quotes both
            // quantities.
            Assert.Equal("La cantidad solicitada (3) es mayor que la cantidad de la entrega original (2).",
                Assert.Throws<ZeionException>(() => BMDistribucion.CambiarOrigenEntregasPorOrdenTransporte(pendiente.Id, pendiente.Entregas[0].Id,
                    new Entregas { new Entrega { IdArticulo = articulo, IdSucursal = destino, Cantidad = 3 } })).Message);

            BMDistribucion.ProcesarOrdenTransporte(pendiente);
            // A processed order can no longer be cancelled.
            Assert.Equal("La orden de transporte está procesada.", Assert.Throws<ZeionException>(() => BMDistribucion.CancelarOrdenTransporte(pendiente.Id)).Message);
            // Delivering more than the delivery's quantity blocks finalizing; the value is then
            // set back to 2 so the finalize below succeeds.
            pendiente.Entregas[0].Entregados = 3;
            Assert.Equal("La cantidad entregada es mayor que la cantidad de la entrega.",
                Assert.Throws<ZeionException>(() => BMDistribucion.FinalizarOrdenTransporte(pendiente)).Message);
            pendiente.Entregas[0].Entregados = 2;
            BMDistribucion.FinalizarOrdenTransporte(pendiente);
            // A finalized order cannot be cancelled either.
            Assert.Equal("La orden de transporte está finalizada.", Assert.Throws<ZeionException>(() => BMDistribucion.CancelarOrdenTransporte(pendiente.Id)).Message);

            OrdenTransporte cancelada = NuevaOrden();
            Assert.True(BMDistribucion.CancelarOrdenTransporte(cancelada.Id));
            // Cancelling an already cancelled order is expected to succeed again, unlike the
            // processed and finalized cases above.
            Assert.True(BMDistribucion.CancelarOrdenTransporte(cancelada.Id));
        }
    }
}
