/*
 * Reads, for one article, the stock that branches can still release toward a destination branch.
 * It runs the availability stored procedure and loads the returned rows into an Existencias
 * collection.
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
    public class DAAlmacenes
    {
        //
        // Métodos de consulta
        //
        public static Existencias ObtenerExistenciasDisponiblesParaDistribucion(uint idSucursalDestino, uint idArticulo, DbConnection conexion = null)
        {
            Command comando = CommandsHelper.GetCommand("Existencias.ObtenerDisponiblesParaDistribucion");
            comando["P_IdSucursalDestino"] = idSucursalDestino;
            comando["P_IdArticulo"] = idArticulo;

            // When conexion is null the wrapper opens its own connection and closes it after the
            // reader is disposed. A connection passed by the caller stays open.
            using (ConnectionWrapper wrapper = new ConnectionWrapper(Globales.ConnectionString, conexion: conexion))
            using (IDataReader lector = SqlHelper.ExecuteReader(wrapper, comando))
                return new Existencias(lector);
        }
    }
}
