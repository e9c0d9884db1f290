/*
 * Looks up one branch by id and builds a Sucursal from the first row, or returns null when the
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
    public class DASucursales
    {
        //
        // Métodos de consulta
        //
        public static Sucursal ObtenerSucursal(uint id, DbConnection conexion = null)
        {
            Command comando = CommandsHelper.GetCommand("Sucursales.ObtenerPorId");
            comando["P_Id"] = id;

            using (ConnectionWrapper wrapper = new ConnectionWrapper(Globales.ConnectionString, conexion: conexion))
            {
                // Sucursal reads the columns Id, Nombre, IdDireccion and TieneDistribucion by
                // name, so the result must carry them; a NULL column becomes the type's default
                // value.
                using (IDataReader lector = SqlHelper.ExecuteReader(wrapper, comando))
                    if (lector.Read())
                        return new Sucursal(lector);
            }

            return null;
        }
    }
}
