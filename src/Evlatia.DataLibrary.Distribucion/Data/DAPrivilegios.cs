/*
 * Answers whether an employee holds a named permission: the answer is true as soon as the
 * permission query returns any row, and the row contents are never read.
 */
using Evlatia.DataLibrary.Configuration;
using System.Data;
using System.Data.Common;
using Zeion.Data;
using Zeion.Data.Commands;
using Zeion.Data.Wrappers;

namespace Evlatia.DataLibrary.Data
{
    public class DAPrivilegios
    {
        //
        // Métodos de consulta
        //
        public static bool TienePermiso(uint idEmpleado, string permiso, DbConnection conexion = null)
        {
            Command comando = CommandsHelper.GetCommand("Permisos.ObtenerPorEmpleado");
            comando["P_IdEmpleado"] = idEmpleado;
            comando["P_Permiso"] = permiso;

            // An empty result, such as for an unknown employee or permission, gives false rather
            // than an error.
            using (ConnectionWrapper wrapper = new ConnectionWrapper(Globales.ConnectionString, conexion: conexion))
            using (IDataReader lector = SqlHelper.ExecuteReader(wrapper, comando))
                return lector.Read();
        }
    }
}
