/*
 * Looks up one address by id and builds a Lugar from the first row, or returns null when the
 * procedure returns no rows.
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
    public class DADirecciones
    {
        //
        // Métodos de consulta
        //
        public static Lugar ObtenerLugar(uint id, DbConnection conexion = null)
        {
            Command comando = CommandsHelper.GetCommand("Direcciones.ObtenerPorId");
            comando["P_Id"] = id;

            using (ConnectionWrapper wrapper = new ConnectionWrapper(Globales.ConnectionString, conexion: conexion))
            {
                // Only the first row is read. The early return still disposes the reader and any
                // connection the wrapper opened.
                using (IDataReader lector = SqlHelper.ExecuteReader(wrapper, comando))
                    if (lector.Read())
                        return new Lugar(lector);
            }

            return null;
        }
    }
}
