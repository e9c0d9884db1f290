// Stand-in for the Zeion framework (Zeion.Data): commands by name and their execution, on MySqlConnector.
using System.Data.Common;
using MySqlConnector;
using Zeion.Data.Commands;
using Zeion.Data.Wrappers;

namespace Zeion.Data
{
    public static class CommandsHelper
    {
        /// <summary>
        /// Comando del procedimiento almacenado cuyo nombre es el del comando con '.' cambiado por '_'.
        /// </summary>
        public static Command GetCommand(string nombre)
        {
            return new Command(nombre.Replace('.', '_'));
        }
    }

    public static class SqlHelper
    {
        public static DbDataReader ExecuteReader(ConnectionWrapper wrapper, Command comando)
        {
            return comando.Crear(wrapper).ExecuteReader();
        }

        public static int ExecuteNonQuery(ConnectionWrapper wrapper, Command comando)
        {
            using (MySqlCommand sql = comando.Crear(wrapper))
                return sql.ExecuteNonQuery();
        }
    }
}
