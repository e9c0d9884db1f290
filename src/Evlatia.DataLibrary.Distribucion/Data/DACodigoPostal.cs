/*
 * Reads and writes postal-code records by filling the P_ parameters of named commands taken from
 * CommandsHelper and turning the rows they return into CodigoPostal objects or CodigosPostales
 * collections. Reads run on a ConnectionWrapper and writes on a TransactionWrapper, and both can
 * be given a caller's connection or transaction. Guardar saves the record and then reloads it in
 * place, on the same connection, through the Obtener overload that fills an existing object.
 * Single-row lookups return null or false when no row comes back.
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
    /// <summary>
    /// All members are static and keep no state of their own; Globales.ConnectionString is the only
    /// value they share.
    /// </summary>
    public class DACodigoPostal
    {
        //
        // Métodos de consulta
        //
        public static CodigoPostal Obtener(uint id, DbConnection conexion = null)
        {
            Command comando = CommandsHelper.GetCommand("CodigosPostales.ObtenerPorId");
            comando["P_Id"] = id;

            using (ConnectionWrapper wrapper = new ConnectionWrapper(Globales.ConnectionString, conexion: conexion))
            {
                // Only the first row is read; any further rows the command returns are ignored.
                using (IDataReader lector = SqlHelper.ExecuteReader(wrapper, comando))
                    if (lector.Read())
                        return new CodigoPostal(lector);
            }

            return null;
        }

        /// <summary>
        /// Fills an existing object instead of creating one: registro.Id selects the row and
        /// Extract overwrites the fields. When no row matches it returns false and does not call
        /// Extract.
        /// </summary>
        public static bool Obtener(CodigoPostal registro, DbConnection conexion = null)
        {
            Command comando = CommandsHelper.GetCommand("CodigosPostales.ObtenerPorId");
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
        /// Looks up the row by its postal code value, not by Id, and returns the first match or
        /// null.
        /// </summary>
        public static CodigoPostal ObtenerPorCodigo(uint codigo, DbConnection conexion = null)
        {
            Command comando = CommandsHelper.GetCommand("CodigosPostales.ObtenerPorCodigo");
            comando["P_CodigoPostal"] = codigo;

            using (ConnectionWrapper wrapper = new ConnectionWrapper(Globales.ConnectionString, conexion: conexion))
            {
                using (IDataReader lector = SqlHelper.ExecuteReader(wrapper, comando))
                    if (lector.Read())
                        return new CodigoPostal(lector);
            }

            return null;
        }

        /// <summary>
        /// The status goes through StatusHelper.ToString to become the key the command expects.
        /// This method never returns null itself: the whole reader is handed to the CodigosPostales
        /// constructor.
        /// </summary>
        public static CodigosPostales ObtenerPorCiudad(uint idCiudad, Status status, DbConnection conexion = null)
        {
            Command comando = CommandsHelper.GetCommand("CodigosPostales.ObtenerPorCiudad");
            comando["P_IdCiudad"] = idCiudad;
            comando["P_CveStatus"] = StatusHelper.ToString(status);

            using (ConnectionWrapper wrapper = new ConnectionWrapper(Globales.ConnectionString, conexion: conexion))
            using (IDataReader lector = SqlHelper.ExecuteReader(wrapper, comando))
                return new CodigosPostales(lector);
        }

        /// <summary>
        /// pagina and registros default to 0 and are passed through unchanged, so the command
        /// decides what 0 means.
        /// </summary>
        public static CodigosPostales Obtener(Status status, uint pagina = 0u, uint registros = 0u, DbConnection conexion = null)
        {
            Command comando = CommandsHelper.GetCommand("CodigosPostales.Obtener");
            comando["P_CveStatus"] = StatusHelper.ToString(status);
            comando["P_Pagina"] = pagina;
            comando["P_Registros"] = registros;

            using (ConnectionWrapper wrapper = new ConnectionWrapper(Globales.ConnectionString, conexion: conexion))
            using (IDataReader lector = SqlHelper.ExecuteReader(wrapper, comando))
                return new CodigosPostales(lector);
        }

        //
        // Métodos de actualización
        //
        public static bool Guardar(CodigoPostal registro, DbConnection conexion = null, DbTransaction transaccion = null)
        {
            Command comando = CommandsHelper.GetCommand("CodigosPostales.Guardar");
            comando["P_Id"] = registro.Id;
            comando["P_IdCiudad"] = registro.IdCiudad;
            comando["P_Colonia"] = registro.Colonia;
            comando["P_CodigoPostal"] = registro.Codigo;
            comando["P_IdZona"] = registro.IdZona;
            comando["P_CveStatus"] = StatusHelper.ToString(registro.Status);
            comando["P_Usuario"] = registro.ModificadoPor;

            // Stays false if the command gives back Id 0 or if the reload finds no row.
            bool resultado = false;

            using (TransactionWrapper wrapper = new TransactionWrapper(Globales.ConnectionString, conexion: conexion, transaccion: transaccion))
            {
                // The uint returned for P_Id by running the command replaces registro.Id. For
                // example, if 42 comes back, registro.Id becomes 42 and the reload below refills
                // the object from row 42.
                registro.Id = comando.GetUInt(wrapper, "P_Id");

                if (registro.Id != 0)
                    resultado = Obtener(registro, wrapper.Connection);

                // Commit runs even when the Id is 0 or the reload fails; only an exception skips
                // it.
                wrapper.Commit();
            }

            return resultado;
        }

        public static bool Cancelar(uint id, uint idUsuario, DbConnection conexion = null, DbTransaction transaccion = null)
        {
            Command comando = CommandsHelper.GetCommand("CodigosPostales.Cancelar");
            comando["P_Id"] = id;
            comando["P_Usuario"] = idUsuario;

            // The result of TryCommit is returned unchanged as the method's success flag.
            return comando.TryCommit(Globales.ConnectionString, conexion: conexion, transaccion: transaccion);
        }
    }
}
