/*
 * Manages delivery records (Entrega), each tied to an origin given by a TipoOrigenEntrega code and
 * an origin id, and optionally to an article. Queries read rows by id, by origin, by origin plus
 * article, or together with transport-order data, and build Entrega, Entregas, EntregasOrden or
 * Cliente objects from them. Writes follow two patterns. Guardar and Dividir run the command on a
 * TransactionWrapper, read back an id and reload the record on the same connection before
 * committing. The status changes, branch change and cancellations simply return TryCommit's
 * result. Enums are converted to their string keys through the helper classes before they are
 * bound.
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
    /// <summary>
    /// All members are static; callers can chain several operations in one transaction by passing
    /// the same conexion and transaccion to each.
    /// </summary>
    public class DAEntregas
    {
        //
        // Métodos de consulta
        //
        public static Entrega Obtener(uint id, DbConnection conexion = null)
        {
            Command comando = CommandsHelper.GetCommand("Entregas.ObtenerPorId");
            comando["P_Id"] = id;

            using (ConnectionWrapper wrapper = new ConnectionWrapper(Globales.ConnectionString, conexion: conexion))
            {
                using (IDataReader lector = SqlHelper.ExecuteReader(wrapper, comando))
                    if (lector.Read())
                        return new Entrega(lector);
            }

            return null;
        }

        /// <summary>
        /// Refreshes an existing Entrega from the row selected by registro.Id. It returns false
        /// without calling Extract when no row is found, and Guardar relies on that result.
        /// </summary>
        public static bool Obtener(Entrega registro, DbConnection conexion = null)
        {
            Command comando = CommandsHelper.GetCommand("Entregas.ObtenerPorId");
            comando["P_Id"] = registro.Id;

            using (ConnectionWrapper wrapper = new ConnectionWrapper(Globales.ConnectionString, conexion: conexion))
            {
                using (IDataReader lector = SqlHelper.ExecuteReader(wrapper, comando))
                    if (lector.Read())
                    {
                        registro.Extract(lector);
                        return true;
                    }
            }

            return false;
        }

        /// <summary>
        /// Narrows the origin lookup to one article; the origin enum is turned into its string key
        /// by TipoOrigenEntregaHelper.
        /// </summary>
        public static Entregas ObtenerPorArticulo(TipoOrigenEntrega origen, uint idOrigen, uint idArticulo, DbConnection conexion = null)
        {
            Command comando = CommandsHelper.GetCommand("Entregas.ObtenerPorArticulo");
            comando["P_CveOrigen"] = TipoOrigenEntregaHelper.ToString(origen);
            comando["P_IdOrigen"] = idOrigen;
            comando["P_IdArticulo"] = idArticulo;

            using (ConnectionWrapper wrapper = new ConnectionWrapper(Globales.ConnectionString, conexion: conexion))
            using (IDataReader lector = SqlHelper.ExecuteReader(wrapper, comando))
                return new Entregas(lector);
        }

        /// <summary>
        /// Returns every delivery for the given origin as one Entregas collection built from the
        /// whole reader.
        /// </summary>
        public static Entregas ObtenerPorOrigen(TipoOrigenEntrega origen, uint idOrigen, DbConnection conexion = null)
        {
            Command comando = CommandsHelper.GetCommand("Entregas.ObtenerPorOrigen");
            comando["P_CveOrigen"] = TipoOrigenEntregaHelper.ToString(origen);
            comando["P_IdOrigen"] = idOrigen;

            using (ConnectionWrapper wrapper = new ConnectionWrapper(Globales.ConnectionString, conexion: conexion))
            using (IDataReader lector = SqlHelper.ExecuteReader(wrapper, comando))
                return new Entregas(lector);
        }

        /// <summary>
        /// Uses a different command and result type (EntregasOrden) from ObtenerPorOrigen, so that
        /// the rows come back joined with transport-order data.
        /// </summary>
        public static EntregasOrden ObtenerConOrdenTransporte(TipoOrigenEntrega origen, uint idOrigen, DbConnection conexion = null)
        {
            Command comando = CommandsHelper.GetCommand("Entregas.ObtenerConOrdenTransporte");
            comando["P_CveOrigen"] = TipoOrigenEntregaHelper.ToString(origen);
            comando["P_IdOrigen"] = idOrigen;

            using (ConnectionWrapper wrapper = new ConnectionWrapper(Globales.ConnectionString, conexion: conexion))
            using (IDataReader lector = SqlHelper.ExecuteReader(wrapper, comando))
                return new EntregasOrden(lector);
        }

        //
        // Métodos de actualización
        //
        public static bool Guardar(Entrega registro, DbConnection conexion = null, DbTransaction transaccion = null)
        {
            Command comando = CommandsHelper.GetCommand("Entregas.Guardar");
            comando["P_Id"] = registro.Id;
            comando["P_CveOrigen"] = TipoOrigenEntregaHelper.ToString(registro.Origen);
            comando["P_IdOrigen"] = registro.IdOrigen;
            comando["P_IdArticulo"] = registro.IdArticulo;
            comando["P_Cantidad"] = registro.Cantidad;
            comando["P_CveTipo"] = TipoEntregaHelper.ToString(registro.Tipo);
            // A branch id of 0 is stored as NULL: an IdSucursal of 5 is sent as 5, and 0 is sent
            // as DBNull.Value. The cast to object lets both branches of the conditional share one
            // type.
            comando["P_IdSucursal"] = registro.IdSucursal > 0 ? (object)registro.IdSucursal : DBNull.Value;
            // IdDireccion follows the same rule: 0 becomes NULL and any positive id is sent as is.
            comando["P_IdDireccion"] = registro.IdDireccion > 0 ? (object)registro.IdDireccion : DBNull.Value;
            comando["P_FechaProgramada"] = registro.FechaProgramada;
            comando["P_Observaciones"] = registro.Observaciones;
            comando["P_Usuario"] = registro.ModificadoPor;

            bool resultado = false;

            using (TransactionWrapper wrapper = new TransactionWrapper(Globales.ConnectionString, conexion: conexion, transaccion: transaccion))
            {
                // The P_Id value obtained by running the command overwrites registro.Id, so the
                // object carries the stored row's id afterwards.
                registro.Id = comando.GetUInt(wrapper, "P_Id");

                // A returned Id of 0 skips the reload and leaves resultado false, but the
                // transaction is still committed below.
                if (registro.Id != 0)
                    resultado = Obtener(registro, wrapper.Connection);

                // Commit runs whether or not the reload succeeded; only an exception prevents it.
                wrapper.Commit();
            }

            return resultado;
        }

        /// <summary>
        /// Splits cantidad units of a delivery off to the branch idSucursal and returns the Entrega
        /// whose id the command reports back, or null if that id is 0.
        /// </summary>
        public static Entrega Dividir(uint idEntrega, uint idSucursal, uint cantidad, uint idUsuario, DbConnection conexion = null, DbTransaction transaccion = null)
        {
            Command comando = CommandsHelper.GetCommand("Entregas.Dividir");
            comando["P_IdEntrega"] = idEntrega;
            comando["P_IdSucursal"] = idSucursal;
            comando["P_Cantidad"] = cantidad;
            comando["P_Usuario"] = idUsuario;
            
            Entrega registro = null;
            
            using (TransactionWrapper wrapper = new TransactionWrapper(Globales.ConnectionString, conexion: conexion, transaccion: transaccion))
            {
                // The parameter idEntrega is reused to hold the id returned in P_IdEntrega, so the
                // record loaded below is the one the command reports, which need not be the one
                // passed in.
                idEntrega = comando.GetUInt(wrapper, "P_IdEntrega");

                if (idEntrega != 0)
                {
                    // Loaded on wrapper.Connection so the read happens on the same connection as
                    // the split.
                    registro = DAEntregas.Obtener(idEntrega, wrapper.Connection);
                }

                // Committed even when no record was loaded, in which case the method returns null.
                wrapper.Commit();
            }

            return registro;
        }

        /// <summary>
        /// Reassigns a delivery to another branch; the bool from TryCommit is the only result.
        /// </summary>
        public static bool CambiarSucursal(uint idEntrega, uint idSucursal, uint idUsuario, DbConnection conexion = null, DbTransaction transaccion = null)
        {
            Command comando = CommandsHelper.GetCommand("Entregas.CambiarSucursal");
            comando["P_IdEntrega"] = idEntrega;
            comando["P_IdSucursal"] = idSucursal;
            comando["P_Usuario"] = idUsuario;

            return comando.TryCommit(Globales.ConnectionString, conexion: conexion, transaccion: transaccion);
        }

        public static bool Liberar(uint id, uint idUsuario, DbConnection conexion = null, DbTransaction transaccion = null)
        {
            // Liberar, Atender and Finalizar all share the Entregas.Status command and differ only
            // in the literal status key they send: N, A and F respectively.
            Command comando = CommandsHelper.GetCommand("Entregas.Status");
            comando["P_Id"] = id;
            comando["P_CveStatus"] = "N";
            comando["P_Usuario"] = idUsuario;

            return comando.TryCommit(Globales.ConnectionString, conexion: conexion, transaccion: transaccion);
        }

        public static bool Atender(uint id, uint idUsuario, DbConnection conexion = null, DbTransaction transaccion = null)
        {
            Command comando = CommandsHelper.GetCommand("Entregas.Status");
            comando["P_Id"] = id;
            comando["P_CveStatus"] = "A";
            comando["P_Usuario"] = idUsuario;

            return comando.TryCommit(Globales.ConnectionString, conexion: conexion, transaccion: transaccion);
        }

        public static bool Finalizar(uint id, uint idUsuario, DbConnection conexion = null, DbTransaction transaccion = null)
        {
            Command comando = CommandsHelper.GetCommand("Entregas.Status");
            comando["P_Id"] = id;
            comando["P_CveStatus"] = "F";
            comando["P_Usuario"] = idUsuario;

            return comando.TryCommit(Globales.ConnectionString, conexion: conexion, transaccion: transaccion);
        }

        /// <summary>
        /// Cancels one delivery by id, using a different command from the two cancellation
        /// overloads below, which work by origin.
        /// </summary>
        public static bool Cancelar(uint id, uint idUsuario, DbConnection conexion = null, DbTransaction transaccion = null)
        {
            Command comando = CommandsHelper.GetCommand("Entregas.CancelarPorId");
            comando["P_Id"] = id;
            comando["P_Usuario"] = idUsuario;

            return comando.TryCommit(Globales.ConnectionString, conexion: conexion, transaccion: transaccion);
        }

        /// <summary>
        /// Cancels by origin through Entregas.CancelarPorOrigen without setting P_IdArticulo.
        /// </summary>
        public static bool Cancelar(TipoOrigenEntrega origen, uint idOrigen, uint idUsuario, DbConnection conexion = null, DbTransaction transaccion = null)
        {
            Command comando = CommandsHelper.GetCommand("Entregas.CancelarPorOrigen");
            comando["P_CveOrigen"] = TipoOrigenEntregaHelper.ToString(origen);
            comando["P_IdOrigen"] = idOrigen;
            comando["P_Usuario"] = idUsuario;

            return comando.TryCommit(Globales.ConnectionString, conexion: conexion, transaccion: transaccion);
        }

        /// <summary>
        /// Uses the same command as the overload above but also binds P_IdArticulo, so the
        /// cancellation covers only that article within the origin.
        /// </summary>
        public static bool Cancelar(TipoOrigenEntrega origen, uint idOrigen, uint idArticulo, uint idUsuario, DbConnection conexion = null, DbTransaction transaccion = null)
        {
            Command comando = CommandsHelper.GetCommand("Entregas.CancelarPorOrigen");
            comando["P_CveOrigen"] = TipoOrigenEntregaHelper.ToString(origen);
            comando["P_IdOrigen"] = idOrigen;
            comando["P_IdArticulo"] = idArticulo;
            comando["P_Usuario"] = idUsuario;

            return comando.TryCommit(Globales.ConnectionString, conexion: conexion, transaccion: transaccion);
        }


        //
        // Métodos especiales
        //
        public static Cliente ObtenerCliente(uint idEntrega, DbConnection conexion = null)
        {
            // Reads the client linked to a delivery; only the first row is used and null comes
            // back when there is none.
            Command comando = CommandsHelper.GetCommand("Entregas.ObtenerCliente");
            comando["P_IdEntrega"] = idEntrega;

            using (ConnectionWrapper wrapper = new ConnectionWrapper(Globales.ConnectionString, conexion: conexion))
            {
                using (IDataReader lector = SqlHelper.ExecuteReader(wrapper, comando))
                    if (lector.Read())
                        return new Cliente(lector);
            }

            return null;
        }
    }
}
