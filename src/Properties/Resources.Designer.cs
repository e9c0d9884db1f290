using System.Globalization;
using System.Resources;

namespace Evlatia.DataLibrary.Properties
{
    /// <summary>
    /// Clase de recursos fuertemente tipada para buscar las cadenas de Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("Evlatia.DataLibrary.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        /// <summary>
        /// Busca una cadena similar a La cantidad solicitada ({0}) es mayor que la cantidad de la entrega original ({1}).
        /// </summary>
        internal static string CambiarOrigenEntregaDiferenteCantidad => ResourceManager.GetString("CambiarOrigenEntregaDiferenteCantidad", Culture);

        /// <summary>
        /// Busca una cadena similar a La cantidad entregada es mayor que la cantidad de la entrega.
        /// </summary>
        internal static string EntregaDividirMayorRequeridos => ResourceManager.GetString("EntregaDividirMayorRequeridos", Culture);

        /// <summary>
        /// Busca una cadena similar a No fue posible cancelar la entrega.
        /// </summary>
        internal static string EntregaNoCancelada => ResourceManager.GetString("EntregaNoCancelada", Culture);

        /// <summary>
        /// Busca una cadena similar a La entrega ya no puede modificarse.
        /// </summary>
        internal static string EntregaNoEditable => ResourceManager.GetString("EntregaNoEditable", Culture);

        /// <summary>
        /// Busca una cadena similar a La entrega no existe.
        /// </summary>
        internal static string EntregaNoExiste => ResourceManager.GetString("EntregaNoExiste", Culture);

        /// <summary>
        /// Busca una cadena similar a No fue posible guardar la entrega.
        /// </summary>
        internal static string EntregaNoGuardada => ResourceManager.GetString("EntregaNoGuardada", Culture);

        /// <summary>
        /// Busca una cadena similar a No se pueden tomar disponibles de la sucursal destino para el artículo {0}.
        /// </summary>
        internal static string NoTomarDisponiblesEnSucursalDestino => ResourceManager.GetString("NoTomarDisponiblesEnSucursalDestino", Culture);

        /// <summary>
        /// Busca una cadena similar a La orden de transporte está cancelada.
        /// </summary>
        internal static string OrdenTansporteCancelada => ResourceManager.GetString("OrdenTansporteCancelada", Culture);

        /// <summary>
        /// Busca una cadena similar a La orden de transporte está finalizada.
        /// </summary>
        internal static string OrdenTransporteFinalizada => ResourceManager.GetString("OrdenTransporteFinalizada", Culture);

        /// <summary>
        /// Busca una cadena similar a La orden de transporte no existe.
        /// </summary>
        internal static string OrdenTransporteNoExiste => ResourceManager.GetString("OrdenTransporteNoExiste", Culture);

        /// <summary>
        /// Busca una cadena similar a La orden de transporte no está procesada y no puede finalizarse.
        /// </summary>
        internal static string OrdenTransporteNoProcesadaNoFinalizar => ResourceManager.GetString("OrdenTransporteNoProcesadaNoFinalizar", Culture);

        /// <summary>
        /// Busca una cadena similar a La orden de transporte está procesada.
        /// </summary>
        internal static string OrdenTransporteProcesada => ResourceManager.GetString("OrdenTransporteProcesada", Culture);

        /// <summary>
        /// Busca una cadena similar a No tiene permiso para realizar esta operación.
        /// </summary>
        internal static string PERMISO_DENEGADO_CARGAR_FORMULARIO => ResourceManager.GetString("PERMISO_DENEGADO_CARGAR_FORMULARIO", Culture);

        /// <summary>
        /// Busca una cadena similar a La petición ya fue atendida.
        /// </summary>
        internal static string PeticionAtendida => ResourceManager.GetString("PeticionAtendida", Culture);

        /// <summary>
        /// Busca una cadena similar a La petición está cancelada.
        /// </summary>
        internal static string PeticionCancelada => ResourceManager.GetString("PeticionCancelada", Culture);

        /// <summary>
        /// Busca una cadena similar a Falta indicar la sucursal.
        /// </summary>
        internal static string PeticionFaltaSucursal => ResourceManager.GetString("PeticionFaltaSucursal", Culture);

        /// <summary>
        /// Busca una cadena similar a La petición está finalizada.
        /// </summary>
        internal static string PeticionFinalizada => ResourceManager.GetString("PeticionFinalizada", Culture);

        /// <summary>
        /// Busca una cadena similar a La petición no existe.
        /// </summary>
        internal static string PeticionNoExiste => ResourceManager.GetString("PeticionNoExiste", Culture);
    }
}
