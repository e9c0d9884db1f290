/*
 * Data access for transport orders: each method fills a named command, runs the matching stored
 * procedure (dots in the name become underscores) and maps the result onto OrdenTransporte,
 * OrdenesTransporte or EntregaOrigen. Query methods take an optional open connection, and when
 * they need a second query they pass their own connection down, so related reads share one
 * connection. Update methods take an optional connection and transaction; with neither they open
 * and commit their own, while a transaction passed by the caller is left for the caller to commit.
 * Guardar saves through a procedure that hands back the order id, then rereads the order through
 * Obtener before committing.
 */
using Evlatia.DataLibrary.Configuration;
using Evlatia.Entities;
using System;
using System.Data;
using System.Data.Common;
using Zeion.Data;
using Zeion.Data.Commands;
using Zeion.Data.Wrappers;

namespace Evlatia.DataLibrary.Data
{
    public class DAOrdenesTransporte
    {
        //
        // Métodos de consulta
        //
        public static OrdenTransporte Obtener(uint id, DbConnection conexion = null, bool getFullEntregas = false)
        {
            // Seeds an entity with only the id so the bool overload can fill it in place; null
            // means no row matched.
            OrdenTransporte registro = new OrdenTransporte() { Id = id };
            return Obtener(registro, conexion, getFullEntregas) ? registro : null;
        }

        /// <summary>
        /// Fills registro in place from the row matching the id it already carries. It returns
        /// false, before Extract runs, when no row exists. With getFullEntregas it also replaces
        /// Entregas with the order's deliveries.
        /// </summary>
        public static bool Obtener(OrdenTransporte registro, DbConnection conexion = null, bool getFullEntregas = false)
        {
            Command comando = CommandsHelper.GetCommand("OrdenesTransporte.ObtenerPorId");
            comando["P_Id"] = registro.Id;

            using (ConnectionWrapper wrapper = new ConnectionWrapper(Globales.ConnectionString, conexion: conexion))
            {
                // This block closes the reader before the deliveries query reuses the connection,
                // since a MySQL connection can hold only one open reader at a time.
                using (IDataReader lector = SqlHelper.ExecuteReader(wrapper, comando))
                {
                    if (!lector.Read())
                        return false;
                    registro.Extract(lector);
                }

                // Passing wrapper.Connection means the nested call neither opens a second
                // connection nor closes this one.
                if (getFullEntregas)
                    registro.Entregas = ObtenerEntregas(registro.Id, wrapper.Connection);
            }

            return true;
        }

        /// <summary>
        /// Filtered, paged search: every filter is sent as given, and how zeros or default dates
        /// are treated is decided by the stored procedure.
        /// </summary>
        public static OrdenesTransporte Obtener(uint idSucursal, uint idVehiculo, uint idChofer, uint kmInicial, uint kmFinal,
            DateTime fechaSalidaInicial, DateTime fechaSalidaFinal, DateTime fechaRetornoInicial, DateTime fechaRetornoFinal,
            StatusOrdenTransporte status, uint pagina = 0u, uint registros = 0u, DbConnection conexion = null)
        {
            Command comando = CommandsHelper.GetCommand("OrdenesTransporte.Obtener");
            comando["P_IdSucursal"] = idSucursal;
            comando["P_IdVehiculo"] = idVehiculo;
            comando["P_IdChofer"] = idChofer;
            comando["P_KmInicial"] = kmInicial;
            comando["P_KmFinal"] = kmFinal;
            comando["P_FechaSalidaInicial"] = fechaSalidaInicial;
            comando["P_FechaSalidaFinal"] = fechaSalidaFinal;
            comando["P_FechaRetornoInicial"] = fechaRetornoInicial;
            comando["P_FechaRetornoFinal"] = fechaRetornoFinal;
            // The status travels as the key string produced by StatusOrdenTransporteHelper.
            comando["P_CveStatus"] = StatusOrdenTransporteHelper.ToString(status);
            comando["P_Pagina"] = pagina;
            comando["P_Registros"] = registros;

            using (ConnectionWrapper wrapper = new ConnectionWrapper(Globales.ConnectionString, conexion: conexion))
            using (IDataReader lector = SqlHelper.ExecuteReader(wrapper, comando))
                return new OrdenesTransporte(lector);
        }

        /// <summary>
        /// Returns the orders that carry deliveries from one origin, each with Entregas holding
        /// only the deliveries from that origin.
        /// </summary>
        public static OrdenesTransporte ObtenerPorOrigen(TipoOrigenEntrega origen, uint idOrigen, DbConnection conexion = null)
        {
            Command comando = CommandsHelper.GetCommand("OrdenesTransporte.ObtenerPorOrigen");
            comando["P_CveOrigen"] = TipoOrigenEntregaHelper.ToString(origen);
            comando["P_IdOrigen"] = idOrigen;

            using (ConnectionWrapper wrapper = new ConnectionWrapper(Globales.ConnectionString, conexion: conexion))
            {
                OrdenesTransporte ordenes;
                // The whole list is read and the reader closed before the loop, which runs one
                // more query per order on the same connection.
                using (IDataReader lector = SqlHelper.ExecuteReader(wrapper, comando))
                    ordenes = new OrdenesTransporte(lector);

                foreach (OrdenTransporte orden in ordenes)
                {
                    // Entregas is replaced, not appended to. Example: if an order holds deliveries
                    // from origin type A with id 3 and from type B with id 9, a call for A and 3
                    // keeps only the first.
                    orden.Entregas = new EntregasOrigen();
                    foreach (EntregaOrigen entrega in ObtenerEntregas(orden.Id, wrapper.Connection))
                        if (entrega.Origen == origen && entrega.IdOrigen == idOrigen)
                            orden.Entregas.Add(entrega);
                }

                return ordenes;
            }
        }

        /// <summary>
        /// Loads all deliveries assigned to one order; Obtener and ObtenerPorOrigen call it with
        /// their already open connection.
        /// </summary>
        public static EntregasOrigen ObtenerEntregas(uint idOrdenTransporte, DbConnection conexion = null)
        {
            Command comando = CommandsHelper.GetCommand("OrdenesTransporte.ObtenerEntregas");
            comando["P_IdOrdenTransporte"] = idOrdenTransporte;

            using (ConnectionWrapper wrapper = new ConnectionWrapper(Globales.ConnectionString, conexion: conexion))
            using (IDataReader lector = SqlHelper.ExecuteReader(wrapper, comando))
                return new EntregasOrigen(lector);
        }

        public static EntregaOrigen ObtenerEntrega(uint idOrdenTransporte, uint idEntrega, DbConnection conexion = null)
        {
            Command comando = CommandsHelper.GetCommand("OrdenesTransporte.ObtenerEntrega");
            comando["P_IdOrdenTransporte"] = idOrdenTransporte;
            comando["P_IdEntrega"] = idEntrega;

            using (ConnectionWrapper wrapper = new ConnectionWrapper(Globales.ConnectionString, conexion: conexion))
            {
                // Returns null when the order has no delivery with that id.
                using (IDataReader lector = SqlHelper.ExecuteReader(wrapper, comando))
                    if (lector.Read())
                        return new EntregaOrigen(lector);
            }

            return null;
        }


        //
        // Métodos de actualización
        //
        public static bool Guardar(OrdenTransporte registro, DbConnection conexion = null, DbTransaction transaccion = null, bool getFullEntregas = true)
        {
            Command comando = CommandsHelper.GetCommand("OrdenesTransporte.Guardar");
            comando["P_Id"] = registro.Id;
            comando["P_IdSucursal"] = registro.IdSucursal;
            comando["P_IdVehiculo"] = registro.IdVehiculo;
            comando["P_IdChofer"] = registro.IdChofer;
            comando["P_KmInicial"] = registro.KmInicial;
            comando["P_KmFinal"] = registro.KmFinal;
            comando["P_FechaSalida"] = registro.FechaSalida;
            comando["P_FechaRetorno"] = registro.FechaRetorno;
            comando["P_Usuario"] = registro.ModificadoPor;

            bool resultado = false;

            using (TransactionWrapper wrapper = new TransactionWrapper(Globales.ConnectionString, conexion: conexion, transaccion: transaccion))
            {
                // GetUInt runs the procedure and reads P_Id back from the command, so registro.Id
                // becomes the id the database reports; a NULL there gives 0.
                registro.Id = comando.GetUInt(wrapper, "P_Id");

                // With an id of 0 nothing is reread and Guardar returns false, yet the transaction
                // is still committed below.
                if (registro.Id != 0)
                    resultado = Obtener(registro, wrapper.Connection, getFullEntregas);

                // Commit only commits a transaction the wrapper began itself; if anything throws
                // first, Dispose rolls that transaction back.
                wrapper.Commit();
            }

            return resultado;
        }

        public static bool Procesar(uint id, uint idUsuario, DbConnection conexion = null, DbTransaction transaccion = null)
        {
            // Procesar and Cancelar share one status procedure and differ only in the status key
            // they send.
            Command comando = CommandsHelper.GetCommand("OrdenesTransporte.Status");
            comando["P_Id"] = id;
            comando["P_CveStatus"] = StatusOrdenTransporteHelper.ToString(StatusOrdenTransporte.Procesada);
            comando["P_Usuario"] = idUsuario;

            // TryCommit is true only when the procedure reports at least one affected row, so an
            // id that matches nothing gives false instead of an exception.
            return comando.TryCommit(Globales.ConnectionString, conexion: conexion, transaccion: transaccion);
        }

        public static bool Finalizar(uint id, uint kmFinal, DateTime fechaRetorno, uint idUsuario, DbConnection conexion = null, DbTransaction transaccion = null)
        {
            // Records the return mileage and date through its own procedure; no status key is sent
            // from here.
            Command comando = CommandsHelper.GetCommand("OrdenesTransporte.Finalizar");
            comando["P_Id"] = id;
            comando["P_KmFinal"] = kmFinal;
            comando["P_FechaRetorno"] = fechaRetorno;
            comando["P_Usuario"] = idUsuario;

            return comando.TryCommit(Globales.ConnectionString, conexion: conexion, transaccion: transaccion);
        }

        public static bool Cancelar(uint id, uint idUsuario, DbConnection conexion = null, DbTransaction transaccion = null)
        {
            Command comando = CommandsHelper.GetCommand("OrdenesTransporte.Status");
            comando["P_Id"] = id;
            comando["P_CveStatus"] = StatusOrdenTransporteHelper.ToString(StatusOrdenTransporte.Cancelada);
            comando["P_Usuario"] = idUsuario;

            return comando.TryCommit(Globales.ConnectionString, conexion: conexion, transaccion: transaccion);
        }

        public static bool AsignarEntrega(uint idOrdenTransporte, uint idEntrega, uint idUsuario, DbConnection conexion = null, DbTransaction transaccion = null)
        {
            // Assigning and unassigning send the same three values to separate procedures and
            // report success the same way as TryCommit above.
            Command comando = CommandsHelper.GetCommand("OrdenesTransporte.AsignarEntrega");
            comando["P_IdOrdenTransporte"] = idOrdenTransporte;
            comando["P_IdEntrega"] = idEntrega;
            comando["P_Usuario"] = idUsuario;

            return comando.TryCommit(Globales.ConnectionString, conexion: conexion, transaccion: transaccion);
        }

        public static bool DesasignarEntrega(uint idOrdenTransporte, uint idEntrega, uint idUsuario, DbConnection conexion = null, DbTransaction transaccion = null)
        {
            Command comando = CommandsHelper.GetCommand("OrdenesTransporte.DesasignarEntrega");
            comando["P_IdOrdenTransporte"] = idOrdenTransporte;
            comando["P_IdEntrega"] = idEntrega;
            comando["P_Usuario"] = idUsuario;

            return comando.TryCommit(Globales.ConnectionString, conexion: conexion, transaccion: transaccion);
        }
    }
}
