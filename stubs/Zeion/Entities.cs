// Stand-in for the Zeion framework (Zeion.Entities): the base of the entities and their lists read from a reader.
using System;
using System.Collections.Generic;
using System.Data;

namespace Zeion.Entities
{
    /// <summary>
    /// Registro que se lee de una fila de datos.
    /// </summary>
    public abstract class Entity
    {
        public abstract void Extract(IDataRecord registro);

        /// <summary>
        /// Valor de la columna convertido al tipo indicado; el valor por omisión si es NULL.
        /// </summary>
        protected static T Get<T>(IDataRecord registro, string columna)
        {
            object valor = registro[columna];
            return valor is DBNull ? default(T) : (T)Convert.ChangeType(valor, typeof(T));
        }
    }

    /// <summary>
    /// Lista de registros leídos de todas las filas de un lector.
    /// </summary>
    public class EntityCollection<T> : List<T> where T : Entity, new()
    {
        public EntityCollection()
        {
        }

        public EntityCollection(int capacidad) : base(capacidad)
        {
        }

        public EntityCollection(IDataReader lector)
        {
            while (lector.Read())
            {
                T registro = new T();
                registro.Extract(lector);
                Add(registro);
            }
        }
    }
}
