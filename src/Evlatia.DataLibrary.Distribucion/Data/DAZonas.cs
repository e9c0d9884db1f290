/*
 * Reads, searches and writes zone records (Zona) through named commands from CommandsHelper. Each
 * method binds P_ parameters and runs them on a ConnectionWrapper or TransactionWrapper that can
 * reuse a caller's connection or transaction. Single lookups fill or create one Zona, and list and
 * search calls wrap the whole reader in a Zonas collection. Guardar writes a zone, takes the id
 * reported back and reloads the object from that row before committing.
 */
using Evlatia.DataLibrary.Configuration;
using Evlatia.Entities;
using System.Data;
using System.Data.Common;
using Zeion.Data;
using Zeion.Data.Commands;
using Zeion.Data.Wrappers;

namespace Evlatia.DataLibrary.Data
{
    public class DAZonas
    {
        //
        // Métodos de consulta
        //
        public static Zona Obtener(uint id, DbConnection conexion = null)
        {
            Command comando = CommandsHelper.GetCommand("Zonas.ObtenerPorId");
            comando["P_Id"] = id;

            using (ConnectionWrapper wrapper = new ConnectionWrapper(Globales.ConnectionString, conexion: conexion))
            {
                using (IDataReader lector = SqlHelper.ExecuteReader(wrapper, comando))
                    if (lector.Read())
                        return new Zona(lector);
            }

            return null;
        }

        /// <summary>
        /// Refreshes the fields of an existing Zona from the row with its Id; returns false and
        /// leaves registro unchanged when there is no match.
        /// </summary>
        public static bool Obtener(Zona registro, DbConnection conexion = null)
        {
            Command comando = CommandsHelper.GetCommand("Zonas.ObtenerPorId");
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
        /// Free-text search: criterio is bound as P_Busqueda together with the status filter and
        /// paging values, and the result is never null.
        /// </summary>
        public static Zonas Buscar(string criterio, Status status, uint pagina = 0u, uint registros = 0u, DbConnection conexion = null)
        {
            // The search runs the Zonas.ObtenerPorCodigo command, so any change to how criterio is
            // matched belongs in that command, not here.
            Command comando = CommandsHelper.GetCommand("Zonas.ObtenerPorCodigo");
            comando["P_Busqueda"] = criterio;
            comando["P_CveStatus"] = StatusHelper.ToString(status);
            comando["P_Pagina"] = pagina;
            comando["P_Registros"] = registros;

            using (ConnectionWrapper wrapper = new ConnectionWrapper(Globales.ConnectionString, conexion: conexion))
            using (IDataReader lector = SqlHelper.ExecuteReader(wrapper, comando))
                return new Zonas(lector);
        }

        /// <summary>
        /// Same status and paging parameters as Buscar but no search text, using the Zonas.Obtener
        /// command.
        /// </summary>
        public static Zonas Obtener(Status status, uint pagina = 0u, uint registros = 0u, DbConnection conexion = null)
        {
            Command comando = CommandsHelper.GetCommand("Zonas.Obtener");
            comando["P_CveStatus"] = StatusHelper.ToString(status);
            comando["P_Pagina"] = pagina;
            comando["P_Registros"] = registros;

            using (ConnectionWrapper wrapper = new ConnectionWrapper(Globales.ConnectionString, conexion: conexion))
            using (IDataReader lector = SqlHelper.ExecuteReader(wrapper, comando))
                return new Zonas(lector);
        }


        //
        // Métodos de actualización
        //
        public static bool Guardar(Zona registro, DbConnection conexion = null, DbTransaction transaccion = null)
        {
            Command comando = CommandsHelper.GetCommand("Zonas.Guardar");
            comando["P_Id"] = registro.Id;
            comando["P_Nombre"] = registro.Nombre;
            comando["P_CveStatus"] = StatusHelper.ToString(registro.Status);
            comando["P_Usuario"] = registro.ModificadoPor;

            bool resultado = false;

            using (TransactionWrapper wrapper = new TransactionWrapper(Globales.ConnectionString, conexion: conexion, transaccion: transaccion))
            {
                // The command's P_Id result replaces registro.Id. For example, if 7 comes back,
                // the object is reloaded from zone 7. A 0 skips the reload, and the method returns
                // false.
                registro.Id = comando.GetUInt(wrapper, "P_Id");

                if (registro.Id != 0)
                    resultado = Obtener(registro, wrapper.Connection);

                // The commit runs regardless of the reload's outcome; only an exception inside the
                // block prevents it.
                wrapper.Commit();
            }

            return resultado;
        }

        public static bool Cancelar(uint id, uint idUsuario, DbConnection conexion = null, DbTransaction transaccion = null)
        {
            Command comando = CommandsHelper.GetCommand("Zonas.Cancelar");
            comando["P_Id"] = id;
            comando["P_Usuario"] = idUsuario;

            // Cancels the zone with the given id; success is whatever TryCommit reports.
            return comando.TryCommit(Globales.ConnectionString, conexion: conexion, transaccion: transaccion);
        }
    }
}
