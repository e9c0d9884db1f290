/*
 * Defines the status and type enumerations, each backed by the char code of a letter stored in the
 * database, plus small helpers that turn a value back into that letter as a string. Entity Extract
 * methods cast stored letters into these enums, and the helpers produce the one-character strings
 * for the same columns.
 */
namespace Evlatia.Entities
{
    //
    // Cada valor es la clave de una letra que se guarda en la base de datos.
    //
    public enum Status { Activo = 'A', Cancelado = 'C' }

    /// <summary>
    /// Letters must stay distinct within each enum because they are the stored values. Here
    /// Procesada uses 'R', since 'P' belongs to Pendiente.
    /// </summary>
    public enum StatusPeticion { Pendiente = 'P', Procesada = 'R', Atendida = 'A', Finalizada = 'F', Cancelada = 'C' }

    public enum StatusEntrega { Disponible = 'N', Atendida = 'A', Procesada = 'R', Finalizada = 'F', Cancelada = 'C' }

    public enum StatusOrdenTransporte { Pendiente = 'P', Procesada = 'R', Finalizada = 'F', Cancelada = 'C' }

    public enum TipoOrigenEntrega { Peticion = 'P' }

    public enum TipoEntrega { Consumo = 'C', Domicilio = 'D' }

    public enum Logical { Yes = 'S', No = 'N' }

    public static class StatusHelper
    {
        /// <summary>
        /// Casting back to char recovers the stored letter. For example, Status.Cancelado gives
        /// "C".
        /// </summary>
        public static string ToString(Status valor) => ((char)valor).ToString();
    }

    public static class StatusPeticionHelper
    {
        public static string ToString(StatusPeticion valor) => ((char)valor).ToString();
    }

    public static class StatusOrdenTransporteHelper
    {
        public static string ToString(StatusOrdenTransporte valor) => ((char)valor).ToString();
    }

    public static class TipoOrigenEntregaHelper
    {
        public static string ToString(TipoOrigenEntrega valor) => ((char)valor).ToString();
    }

    public static class TipoEntregaHelper
    {
        public static string ToString(TipoEntrega valor) => ((char)valor).ToString();
    }
}
