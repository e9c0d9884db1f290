using System;
using System.Data.Common;
using System.Collections.Generic;
using Evlatia.DataLibrary.Configuration;
using Evlatia.DataLibrary.Data;
using Evlatia.DataLibrary.Properties;
using Evlatia.Entities;
using Zeion.Data.Wrappers;
using Zeion.Exceptions;

namespace Evlatia.DataLibrary
{
    /// <summary>
    /// Clase de 'Business Managers' para el módulo de 'Distribución'.
    /// </summary>
    /// <remarks>
    /// <para>
    /// La clase contiene todos los métodos referentes a las operaciones en el la base de datos que pertenecen al 
    /// área de distribución.
    /// </para>
    /// </remarks>
    public class BMDistribucion
    {
        /// <summary>
        /// Obtiene el código postal y sus datos relacionados con el identificador indicado
        /// </summary>
        /// <param name="id">Identificador único del código postal</param>
        /// <returns>Registro del código postal</returns>
        public static CodigoPostal ObtenerCodigoPostal(uint id)
        {
            return DACodigoPostal.Obtener(id);
        }

        /// <summary>
        /// Obtiene el código postal y sus datos relacionados con el identificador indicado en la propiedad Id
        /// del registro
        /// </summary>
        /// <param name="registro">Referencia a un objeto del tipo CodigoPostal</param>
        /// <returns>Es true si el registro fue encontrado</returns>
        /// <remarks>
        /// El método obtiene el registro del código postal con el identificador tomado de la propiedad Id del 
        /// parámetro registro.
        /// </remarks>
        public static bool ObtenerCodigoPostal(CodigoPostal registro)
        {
            return DACodigoPostal.Obtener(registro);
        }

        /// <summary>
        /// Obtiene el código postal que coincide con el código indicado.
        /// </summary>
        /// <param name="codigo">Código del código postal</param>
        /// <returns>Registro del código postal</returns>
        public static CodigoPostal ObtenerCodigoPostalPorCodigo(uint codigo)
        {
            return DACodigoPostal.ObtenerPorCodigo(codigo);
        }

        /// <summary>
        /// Obtiene los códigos postales correspondientes a la ciudad indicada.
        /// </summary>
        /// <param name="idCiudad">Identificador único de la ciudad</param>
        /// <param name="status">Status del filtro</param>
        /// <returns>La colección de objetos <see cref="CodigosPostales"/> que coinciden con el filtro.</returns>
        public static CodigosPostales ObtenerCodigosPostalesPorCiudad(uint idCiudad, Status status)
        {
            return DACodigoPostal.ObtenerPorCiudad(idCiudad, status);
        }

        /// <summary>
        /// Obtiene los códigos postal filtrados por el status indicado.
        /// </summary>
        /// <param name="status">Status de los códigos postales</param>
        /// <param name="pagina">Indica la página actual del control de paginación</param>
        /// <param name="registros">El número de registros a partir de la página actual del control de paginación</param>
        /// <returns>La colección de objetos <see cref="CodigosPostales"/> que coinciden con el filtro.</returns>
        public static CodigosPostales ObtenerCodigosPostales(Status status, uint pagina = 0, uint registros = 0)
        {
            return DACodigoPostal.Obtener(status, pagina, registros);
        }

        /// <summary>
        /// Guarda los datos del registro indicado de código postal
        /// </summary>
        /// <param name="registro">Registro a guardar</param>
        /// <returns>Es true si el registro fue guardado correctamente</returns>
        /// <remarks>
        /// Si el registro indicado no existe se insertará en la base de datos de lo contrario se actualizará
        /// <para>
        /// Resuelve automáticamente el método a utilizar entre Insertar y Actualizar del modelo
        /// </para>
        /// </remarks>
        public static bool GuardarCodigoPostal(CodigoPostal registro)
        {
            // The session employee is recorded as the modifier before saving.
            registro.ModificadoPor = BMPersonal.ObtenerIdEmpleadoEnSesion();
            return DACodigoPostal.Guardar(registro);
        }

        /// <summary>
        /// Cancela el código postal indicado
        /// </summary>
        /// <param name="id">Identificador del código postal</param>
        /// <returns>Es true si el código postal fue cancelado correctamente</returns>
        public static bool CancelarCodigoPostal(uint id)
        {
            return DACodigoPostal.Cancelar(id, BMPersonal.ObtenerIdEmpleadoEnSesion());
        }

        /// <summary>
        /// Cancela los códigos postales indicados
        /// </summary>
        /// <param name="ids">Colección de identificadores de los códigos postales</param>
        /// <returns>Los resultados de la operación<seealso cref="CodigosPostales"/></returns>
        public static CodigosPostales CancelarCodigosPostales(uint[] ids)
        {
            // All cancellations share one transaction and are committed together. Ids whose
            // cancellation returns false are left out of the result, so its count can be lower
            // than ids.Length. An empty array yields an empty collection.
            uint idPersonal = BMPersonal.ObtenerIdEmpleadoEnSesion();
            CodigosPostales statusReturn = new CodigosPostales(ids.Length);
            using (TransactionWrapper conexion = new TransactionWrapper(Globales.ConnectionString))
            {
                foreach (uint id in ids)
                {
                    if (DACodigoPostal.Cancelar(id, idPersonal, conexion.Connection, conexion.Transaction))
                    {
                        // The record is read back after its cancellation, on the connection of the
                        // open transaction.
                        statusReturn.Add(DACodigoPostal.Obtener(id, conexion.Connection));
                    }
                }

                conexion.Commit();
            }
            return statusReturn;
        }

        #region Zonas

        /// <summary>
        /// Obtiene la zona indicada por sus datos relacionados
        /// </summary>
        /// <param name="id">Identificador único de la zona</param>        
        /// <returns>Registro de la zona encontrado</returns>
        public static Zona ObtenerZona(uint id)
        {
            return DAZonas.Obtener(id);
        }

        /// <summary>
        /// Obtiene la zona y sus datos relacionados con el identificador indicado en la propiedad Id
        /// del registro
        /// </summary>
        /// <param name="registro">Referencia a un objeto del tipo Zona</param>
        /// <returns>Es true si el registro fue encontrado</returns>
        /// <remarks>
        /// El método obtiene el registro de la zona con el identificador tomado de la propiedad Id del 
        /// parámetro registro.
        /// </remarks>
        public static bool ObtenerZona(Zona registro)
        {
            return DAZonas.Obtener(registro);
        }

       /// <summary>
        /// Obtiene las zonas que cumplan con el criterio de búsqueda y el status indicado.
        /// </summary>
        /// <param name="criterio">El criterio de búsqueda de la zona</param>
        /// <param name="status">Status del filtro</param>
        /// <param name="pagina">Indica la página actual del control de paginación</param>
        /// <param name="registros">El número de registros a partir de la página actual del control de paginación</param>
        /// <returns>La colección de objetos <see cref="Zonas"/></returns>
        public static Zonas BuscarZonas(string criterio, Status status, uint pagina = 0, uint registros = 0)
        {
            return DAZonas.Buscar(criterio, status, pagina, registros);
        }

        /// <summary>
        /// Obtiene las zonas filtradas por el status indicado.
        /// </summary>
        /// <param name="status">Status de las zonas</param>
        /// <param name="pagina">Indica la página actual del control de paginación</param>
        /// <param name="registros">El número de registros a partir de la página actual del control de paginación</param>
        /// <returns>La colección de objetos <see cref="Zonas"/> que coinciden con el filtro.</returns>
        public static Zonas ObtenerZonas(Status status, uint pagina = 0, uint registros = 0)
        {
            return DAZonas.Obtener(status, pagina, registros);
        }
        /// <summary>
        /// Guarda los datos del registro indicado de la zona.
        /// </summary>
        /// <param name="registro">Registro a guardar</param>
        /// <returns>Es true si el registro fue guardado correctamente</returns>
        /// <remarks>
        /// Si el registro indicado no existe se insertará en la base de datos de lo contrario se actualizará
        /// <para>
        /// Resuelve automáticamente el método a utilizar entre Insertar y Actualizar del modelo
        /// </para>
        /// </remarks>
        public static bool GuardarZona(Zona registro)
        {
            registro.ModificadoPor = BMPersonal.ObtenerIdEmpleadoEnSesion();
            return DAZonas.Guardar(registro);
        }

        /// <summary>
        /// Cancela la zona indicada
        /// </summary>
        /// <param name="id">Identificador de la zona</param>
        /// <returns>Es true si la zona fue cancelada correctamente</returns>
        public static bool CancelarZona(uint id)
        {
            return DAZonas.Cancelar(id, BMPersonal.ObtenerIdEmpleadoEnSesion());
        }

        /// <summary>
        /// Cancela las zonas indicadas
        /// </summary>
        /// <param name="ids">Colección de identificadores de las zonas</param>
        /// <returns>Los resultados de la operación<seealso cref="Zonas"/></returns>
        public static Zonas CancelarZonas(uint[] ids)
        {
            // Same rules as the postal code batch: one transaction, and failed ids are omitted
            // from the result.
            uint idPersonal = BMPersonal.ObtenerIdEmpleadoEnSesion();
            Zonas statusReturn = new Zonas(ids.Length);
            using (TransactionWrapper conexion = new TransactionWrapper(Globales.ConnectionString))
            {
                foreach (uint id in ids)
                {
                    if (DAZonas.Cancelar(id, idPersonal, conexion.Connection, conexion.Transaction))
                    {
                        statusReturn.Add(DAZonas.Obtener(id, conexion.Connection));
                    }
                }

                conexion.Commit();
            }
            return statusReturn;
        }
        #endregion Zonas
        #region Vehiculo
        /// <summary>
        /// Obtiene el vehiculo indicado por sus datos relacionados
        /// </summary>
        /// <param name="id">Identificador único del vehiculo</param>        
        /// <returns>Registro del vehiculo encontrado</returns>
        public static Vehiculo ObtenerVehiculo(uint id)
        {
            return DAVehiculos.Obtener(id);
        }

        /// <summary>
        /// Obtiene el vehiculo y sus datos relacionados con el identificador indicado en la propiedad Id
        /// del registro
        /// </summary>
        /// <param name="registro">Referencia a un objeto del tipo Vehiculo</param>
        /// <returns>Es true si el registro fue encontrado</returns>
        /// <remarks>
        /// El método obtiene el registro del vehiculo con el identificador tomado de la propiedad Id del 
        /// parámetro registro.
        /// </remarks>
        public static bool ObtenerVehiculo(Vehiculo registro)
        {
            return DAVehiculos.Obtener(registro);
        }

        /// <summary>
        /// Obtiene los vehiculos filtradas por el status indicado.
        /// </summary>
        /// <param name="status">Status de los vehiculos</param>
        /// <returns>La colección de objetos <see cref="Vehiculos"/> que coinciden con el filtro.</returns>
        /// <param name="pagina">Indica la página actual del control de paginación</param>
        /// <param name="registros">El número de registros a partir de la página actual del control de paginación</param>
        public static Vehiculos ObtenerVehiculos(Status status, uint pagina = 0, uint registros = 0)
        {
            return DAVehiculos.Obtener(status, pagina, registros);
        }
        /// <summary>
        /// Guarda los datos del registro indicado del vehiculo.
        /// </summary>
        /// <param name="registro">Registro a guardar</param>
        /// <returns>Es true si el registro fue guardado correctamente</returns>
        /// <remarks>
        /// Si el registro indicado no existe se insertará en la base de datos de lo contrario se actualizará
        /// <para>
        /// Resuelve automáticamente el método a utilizar entre Insertar y Actualizar del modelo
        /// </para>
        /// </remarks>
        public static bool GuardarVehiculo(Vehiculo registro)
        {
            registro.ModificadoPor = BMPersonal.ObtenerIdEmpleadoEnSesion();
            return DAVehiculos.Guardar(registro);
        }

        /// <summary>
        /// Cancela el vehiculo indicado
        /// </summary>
        /// <param name="id">Identificador del vehiculo</param>
        /// <returns>Es true si el vehiculo fue cancelado correctamente</returns>
        public static bool CancelarVehiculo(uint id)
        {
            return DAVehiculos.Cancelar(id, BMPersonal.ObtenerIdEmpleadoEnSesion());
        }

        /// <summary>
        /// Cancela los vehiculos indicadas
        /// </summary>
        /// <param name="ids">Colección de identificadores de los vehiculos</param>
        /// <returns>Los resultados de la operación<seealso cref="Vehiculos"/></returns>
        public static Vehiculos CancelarVehiculos(uint[] ids)
        {
            // Same rules as the postal code batch: one transaction, and failed ids are omitted
            // from the result.
            uint idPersonal = BMPersonal.ObtenerIdEmpleadoEnSesion();
            Vehiculos statusReturn = new Vehiculos(ids.Length);
            using (TransactionWrapper conexion = new TransactionWrapper(Globales.ConnectionString))
            {
                foreach (uint id in ids)
                {
                    if (DAVehiculos.Cancelar(id, idPersonal, conexion.Connection, conexion.Transaction))
                    {
                        statusReturn.Add(DAVehiculos.Obtener(id, conexion.Connection));
                    }
                }

                conexion.Commit();
            }
            return statusReturn;
        }

        #endregion Vehiculo

        #region Peticiones

        /// <summary>
        /// Obtiene la petición indicada con sus datos relacionados
        /// </summary>
        /// <param name="id">Identificador único de la petición</param>        
        /// <returns>Registro de la petición encontrada</returns>
        public static Peticion ObtenerPeticion(uint id)
        {
            return DAPeticiones.Obtener(id);
        }

        /// <summary>
        /// Obtiene la petición indicada con sus datos relacionados y las entregas disponibles para cada detalle si solicitadas es 0
        /// </summary>
        /// <param name="idPeticion">Identificador único de la petición</param> 
        /// <param name="idSucursalActiva">Identificador de la sucursal actualmente activa para buscar dentro de sus existencias</param> 
        /// <returns>Registro de la petición encontrada</returns>
        /// <exception cref="ZeionException">PERMISO_DENEGADO_CARGAR_FORMULARIO</exception>
        public static Peticion ObtenerPeticionConEntregas(uint idPeticion, uint idSucursalActiva)
        {
            // The permission is checked before anything is read, even when the petition already
            // has deliveries and nothing will be written. Deliveries are generated and saved only
            // when the petition has none, so repeated calls return the stored ones and do not
            // create duplicates.
            uint idPersonal = Privilegios.ValidarPermiso(Privilegios.PERMISO_PETICIONES_PROCESAR);
            Peticion peticion = DAPeticiones.Obtener(idPeticion);
            if(peticion!=null && (peticion.Entregas == null || peticion.Entregas.Count < 1))
            {
                uint idSucursalDestino = peticion.IdSucursal;
                var sucursalDestino = DASucursales.ObtenerSucursal(idSucursalDestino);
                var entregas = new Entregas();
                Existencias disponibles = null;
                uint cantidad;                
                foreach (var detalle in peticion.Detalles)
                {
                    cantidad = 0;
                    // Availability is computed against Solicitados. The amount actually found
                    // becomes the detail's Cantidad, which is lower than Solicitados when stock is
                    // short.
                    disponibles = ObtenerDisponiblesPorSucursalParaDistribucion(idSucursalActiva, idSucursalDestino, detalle.IdArticulo, detalle.Solicitados);
                    foreach (var disponible in disponibles)
                    {
                        entregas.Add(new Entrega()
                        {
                            Id = 0,
                            IdArticulo = disponible.IdArticulo,
                            IdDireccion = sucursalDestino.IdDireccion,
                            IdOrigen = idPeticion,
                            IdSucursal = disponible.IdSucursal,
                            Cantidad = disponible.Cantidad,
                            FechaProgramada = peticion.FechaRequerida,
                            Origen = TipoOrigenEntrega.Peticion,
                            Status = StatusEntrega.Disponible,
                            Tipo = TipoEntrega.Consumo
                        });
                        cantidad += disponible.Cantidad;
                    }
                    detalle.Cantidad = cantidad;
                }
                // Details and deliveries are written in one transaction. A delivery that fails to
                // save throws before Commit, so neither the detail quantities nor earlier
                // deliveries are committed.
                using (TransactionWrapper transaccion = new TransactionWrapper(Globales.ConnectionString))
                {
                    foreach (var detalle in peticion.Detalles)
                    {
                        detalle.ModificadoPor = idPersonal;
                        DAPeticiones.Guardar(detalle, transaccion.Connection, transaccion.Transaction);
                    }
                    foreach (var entrega in entregas)
                    {
                        entrega.ModificadoPor = idPersonal;
                        if (!DAEntregas.Guardar(entrega, transaccion.Connection, transaccion.Transaction))
                            throw new ZeionException(Resources.EntregaNoGuardada);
                    }
                    transaccion.Commit();
                }
                // Deliveries are attached only after the commit, so a thrown save leaves the
                // petition object without them.
                peticion.Entregas = entregas;
            }
            return peticion;
        }

        /// <summary>
        /// Obtiene los disponibles totales o parciales de entre las sucursales
        /// </summary>
        /// <param name="idSucursalActiva">Identificador de la sucursal que se está ocupando actualmente</param>
        /// <param name="idSucursalDestino">Identificador la sucursal a la que se debe distribuir</param>
        /// <param name="idArticulo">Identificador del artículo a distribuir</param>
        /// <param name="cantidad">Cantidad disponible requerida</param>
        /// <returns>Los valores de la cantidad total o parcial disponible de entre las sucursales</returns>
        protected static Existencias ObtenerDisponiblesPorSucursalParaDistribucion(uint idSucursalActiva, uint idSucursalDestino, uint idArticulo, uint cantidad)
        {
            // Picks stock to cover 'cantidad'. It takes from the active branch first, if that
            // branch has distribution enabled, and then from the other warehouses in the order
            // they are returned, always skipping the destination branch. The Cantidad of each
            // selected Existencia is overwritten with the amount taken from it, so the returned
            // items are not raw stock levels. Example: 10 requested, the active branch has 4,
            // warehouse A has 3 and warehouse B has 5. The active branch gives 4 (6 left), A gives
            // 3 (3 left), B is cut to 3 and the search stops, for a total of 10. If all warehouses
            // together hold less, the result is the partial total and no error is raised.
            var disponibles = BMAlmacenes.ObtenerExistenciasDisponiblesParaDistribucion(idSucursalDestino, idArticulo);
            Existencias selecionadosPorSucursal = new Existencias();
            var sucursalActiva = idSucursalActiva > 0 ? BMSucursales.ObtenerSucursal(idSucursalActiva) : null;
            bool sucursalActivaTomada = false;
            bool sucursalActivaCubreCantidadDeterminada = false;
            //si hubiera un almacén activo y la sucursal tuviera máximo distribución
            if (sucursalActiva != null && sucursalActiva.TieneDistribucion == Logical.Yes)
            {
                //primero nos traemos del almacén activo los muebles hasta donde alcance
                foreach (var disponible in disponibles)
                {
                    if (disponible.IdSucursal == idSucursalActiva)
                    {
                        //si el actual alcanza para cubrir los requeridos, cubrimos y retornamos listo
                        if (disponible.Cantidad >= cantidad)
                        {
                            // When the active branch covers the whole request, the method returns
                            // right after the loop and no other warehouse is touched.
                            disponible.Cantidad = cantidad;
                            selecionadosPorSucursal.Add(disponible);
                            sucursalActivaTomada = true;
                            sucursalActivaCubreCantidadDeterminada = true;
                        }
                        //de lo contrario, tomamos cuanto haya y procedemos a hacer el ciclo normal
                        else if (disponible.Cantidad > 0)
                        {
                            // Here disponible.Cantidad is below cantidad, so the uint subtraction
                            // cannot wrap. The flag set next keeps the general loop from taking
                            // this branch a second time.
                            cantidad = cantidad - disponible.Cantidad;
                            selecionadosPorSucursal.Add(disponible);
                            sucursalActivaTomada = true;
                        }
                        // Only the first entry for the active branch is considered, whether or not
                        // it had stock.
                        break;
                    }
                }
            }
            if (sucursalActivaCubreCantidadDeterminada) return selecionadosPorSucursal;
            //el comportamiento normal seleccionando en cada almacén y sumar los
            //necesarios hasta que estén en la condición.
            foreach (var almacen in disponibles)
            {
                //! omitiendo la sucursal destino
                if (almacen.Cantidad < 1 || almacen.IdSucursal == idSucursalDestino) continue;
                //si tomamos la sucursal activa, omitimos tomarla otra vez para que no duplique
                if(sucursalActivaTomada && almacen.IdSucursal == idSucursalActiva) continue;
                // This is the last warehouse needed, so its Cantidad is trimmed to what is still
                // pending and the search ends. With cantidad 0, the first warehouse with stock
                // still matches and is added with Cantidad 0.
                if (almacen.Cantidad >= cantidad)
                {
                    almacen.Cantidad = cantidad;
                    selecionadosPorSucursal.Add(almacen);
                    break;
                }
                else
                {
                    // This warehouse holds less than what is pending, so cantidad stays above zero
                    // and the subtraction cannot wrap.
                    cantidad = cantidad - almacen.Cantidad;
                    selecionadosPorSucursal.Add(almacen);
                }
            }
            return selecionadosPorSucursal;
        }

        /// <summary>
        /// Obtiene la petición y sus datos relacionados con el identificador indicado en la propiedad Id
        /// del registro
        /// </summary>
        /// <param name="registro">Referencia a un objeto del tipo Peticion</param>
        /// <returns>Es true si el registro fue encontrado</returns>
        /// <remarks>
        /// El método obtiene el registro de la petición con el identificador tomado de la propiedad Id del 
        /// parámetro registro.
        /// </remarks>
        public static bool ObtenerPeticion(Peticion registro)
        {
            return DAPeticiones.Obtener(registro, null, true);
        }

        /// <summary>
        /// Obtiene las peticiones filtradas por los parámetros indicados.
        /// </summary>
        /// <remarks>
        /// Los rangos de fechas se excluyen o se anulan si los valores 'inicio' son mayores a los finales.
        /// Si el identificador de sucursal es 0 el resultado se filta por todas las sucursales.        
        /// </remarks>
        /// <param name="fechaSolicitudInicial">Fecha de inicio del rango de solicitud</param>
        /// <param name="fechaSolicitudFinal">Fecha de fin del rango de solicitud</param>
        /// <param name="fechaRequeridaInicial">Fecha de inicio del rango de requerida</param>
        /// <param name="fechaRequeridaFinal">Fecha de fin del rango de requerida</param>
        /// <param name="idSucursal">Identificador de la sucursal o 0 para todos</param>        
        /// <param name="status">Status de la petición</param>
        /// <param name="pagina">Indica la página actual del control de paginación</param>
        /// <param name="registros">El número de registros a partir de la página actual del control de paginación</param>
        /// <returns> La colección de objetos <see cref="Peticiones"/> que coincide con los filtros</returns>
        public static Peticiones ObtenerPeticiones(DateTime fechaSolicitudInicial, DateTime fechaSolicitudFinal,
                                                     DateTime fechaRequeridaInicial, DateTime fechaRequeridaFinal,
                                                     uint idSucursal, StatusPeticion status, uint pagina = 0, uint registros = 0)
        {
            return DAPeticiones.Obtener(fechaSolicitudInicial, fechaSolicitudFinal, fechaRequeridaInicial, fechaRequeridaFinal,
                idSucursal, status, pagina, registros);
        }

        /// <summary>
        /// Obtiene las peticiones filtradas por los parámetros indicados.
        /// </summary>
        /// <remarks>
        /// Los rangos de fechas se excluyen o se anulan si los valores 'inicio' son mayores a los finales.
        /// Si el identificador de sucursal es 0 el resultado se filta por todas las sucursales.        
        /// </remarks>
        /// <param name="fechaSolicitudInicial">Fecha de inicio del rango de solicitud</param>
        /// <param name="fechaSolicitudFinal">Fecha de fin del rango de solicitud</param>
        /// <param name="fechaRequeridaInicial">Fecha de inicio del rango de requerida</param>
        /// <param name="fechaRequeridaFinal">Fecha de fin del rango de requerida</param>
        /// <param name="idSucursal">Identificador de la sucursal o 0 para todos</param>        
        /// <param name="status">Status de la petición</param>
        /// <param name="pagina">Indica la página actual del control de paginación</param>
        /// <param name="registros">El número de registros a partir de la página actual del control de paginación</param>
        /// <returns> La colección de objetos <see cref="Peticiones"/>agrupados por fecha y sucursal</returns>
        public static Peticiones ObtenerPeticionesPorGrupo(DateTime fechaSolicitudInicial, DateTime fechaSolicitudFinal,
                                                     DateTime fechaRequeridaInicial, DateTime fechaRequeridaFinal,
                                                     uint idSucursal, StatusPeticion status, uint pagina = 0, uint registros = 0)
        {
            return DAPeticiones.ObtenerPorGrupo(fechaSolicitudInicial, fechaSolicitudFinal, fechaRequeridaInicial, fechaRequeridaFinal,
                idSucursal, status, pagina, registros);
        }

        /// <summary>
        /// Obtiene las peticiones filtradas por los parámetros indicados recuperando sus entregas correspondientes.
        /// </summary>
        /// <remarks>
        /// Los rangos de fechas se excluyen o se anulan si los valores 'inicio' son mayores a los finales.
        /// Si el identificador de sucursal es 0 el resultado se filta por todas las sucursales.        
        /// </remarks>
        /// <param name="fechaSolicitudInicial">Fecha de inicio del rango de solicitud</param>
        /// <param name="fechaSolicitudFinal">Fecha de fin del rango de solicitud</param>
        /// <param name="fechaRequeridaInicial">Fecha de inicio del rango de requerida</param>
        /// <param name="fechaRequeridaFinal">Fecha de fin del rango de requerida</param>
        /// <param name="idSucursal">Identificador de la sucursal o 0 para todos</param>        
        /// <param name="status">Status de la petición</param>
        /// <param name="pagina">Indica la página actual del control de paginación</param>
        /// <param name="registros">El número de registros a partir de la página actual del control de paginación</param>
        /// <returns> La colección de objetos <see cref="Peticiones"/> que coincide con los filtros</returns>
        public static Peticiones ObtenerPeticionesConEntregas(DateTime fechaSolicitudInicial, DateTime fechaSolicitudFinal,
                                                     DateTime fechaRequeridaInicial, DateTime fechaRequeridaFinal,
                                                     uint idSucursal, StatusPeticion status, uint pagina = 0, uint registros = 0)
        {
            return DAPeticiones.ObtenerConEntregas(fechaSolicitudInicial, fechaSolicitudFinal, fechaRequeridaInicial, fechaRequeridaFinal,
                idSucursal, status, pagina, registros);
        }

        /// <summary>
        /// Guarda los datos de la petición indicada
        /// </summary>
        /// <param name="pedido">Registro del pedido</param>
        /// <returns>Es true si el registro de cotización fue guardado correctamente</returns>
        /// <remarks>
        /// Si el registro indicado no existe se insertará en la base de datos de lo contrario se actualizará
        /// <para>
        /// Resuelve automáticamente el método a utilizar entre Insertar y Actualizar del modelo
        /// </para>
        /// </remarks>
        public static bool GuardarPeticion(Peticion pedido)
        {
            // Commit happens only on a true result. On false, the wrapper is disposed without
            // committing.
            using (TransactionWrapper transaccion = new TransactionWrapper(Globales.ConnectionString))
            {
                if (GuardarPeticion(pedido, transaccion.Transaction))
                {
                    transaccion.Commit();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Runs inside the caller's transaction and never commits itself; the caller commits only
        /// when this returns true. Requires PERMISO_PETICIONES_INVENTARIO.
        /// </summary>
        protected static bool GuardarPeticion(Peticion pedido, DbTransaction transaction)
        {
            uint idPersonal = Privilegios.ValidarPermiso(Privilegios.PERMISO_PETICIONES_INVENTARIO);
            DbConnection conexion = transaction.Connection;
            if (pedido.IdSucursal < 1) throw new ZeionException(Resources.PeticionFaltaSucursal);
            Peticion lectura = null;
            // An id that is no longer stored is reset to 0, so the petition is inserted as new. An
            // existing petition must still be editable, otherwise the validation throws.
            if (pedido.Id != 0)
            {
                lectura = ValidarPedidoEditable(pedido.Id);
                //si la petición no existía, cancelamos para guardarla nueva
                if (lectura == null) pedido.Id = 0;
            }
            // Only new petitions get the current date. Updates keep whatever FechaSolicitud the
            // caller supplied.
            if (pedido.Id < 1) pedido.FechaSolicitud = DateTime.Now;
            var detalles = pedido.Detalles;
            var entregas = pedido.Entregas;
            // entregasSet decides both whether the old deliveries are cancelled and whether the
            // supplied ones are saved.
            bool entregasSet = entregas != null && entregas.Count > 0;
            pedido.ModificadoPor = idPersonal;
            if (DAPeticiones.Guardar(pedido, conexion, transaction, true))
            {
                // Details, and with them deliveries, are rewritten only when the petition carries
                // details. A petition with deliveries but no details saves just the header.
                if (detalles != null && detalles.Count > 0)
                {
                    uint idPedido = pedido.Id;
                    // Previous deliveries are cancelled only when a replacement set is supplied.
                    // Otherwise they stay while the details are replaced.
                    if(entregasSet) DAEntregas.Cancelar(TipoOrigenEntrega.Peticion, idPedido, idPersonal, conexion, transaction);
                    // Stored details are deleted before the current list is saved, so details not
                    // in the list disappear.
                    DAPeticiones.EliminarDetalles(idPedido, conexion, transaction);
                    foreach (var item in detalles)
                    {
                        item.IdPeticion = idPedido;
                        item.ModificadoPor = idPersonal;
                        DAPeticiones.Guardar(item, conexion, transaction);
                    }
                    pedido.Detalles = detalles; //reasignamos los detalles donde se modificó el Id
                    if (entregasSet)
                    {
                        foreach (var item in entregas)
                        {
                            item.Origen = TipoOrigenEntrega.Peticion;
                            item.IdOrigen = idPedido;
                            item.ModificadoPor = idPersonal;
                            DAEntregas.Guardar(item, conexion, transaction);
                        }
                        pedido.Entregas = entregas; //reasignamos las entregas donde se modificó el Id
                    }
                }
                return true;
            }
            else return false;
        }
        /// <summary>
        /// Valida si la petición existe y si está en estado editable
        /// </summary>
        /// <param name="id">Identificador de la petición</param>
        /// <param name="requerida">Si es true significa que se necesita que exista la petición, de lo contrario lanza excepción</param>
        /// <returns>La petición si existe</returns>
        protected static Peticion ValidarPedidoEditable(uint id, bool requerida = false)
        {
            // Editable means any status other than Cancelada, Atendida or Finalizada. A missing
            // petition returns null unless 'requerida' is true.
            Peticion peticion = DAPeticiones.Obtener(id);
            if (peticion != null)
            {
                if (peticion.Status == StatusPeticion.Cancelada)
                    throw new ZeionException(Resources.PeticionCancelada);
                if (peticion.Status == StatusPeticion.Atendida)
                    throw new ZeionException(Resources.PeticionAtendida);
                if (peticion.Status == StatusPeticion.Finalizada)
                    throw new ZeionException(Resources.PeticionFinalizada);
            }
            else if (requerida) throw new ZeionException(Resources.PeticionNoExiste);
            return peticion;
        }
        /// <summary>
        /// Procesa los pedidos distribuyendo y enlazando las entregas
        /// </summary>
        /// <param name="peticion">Registro de la petición</param>
        /// <returns>Es true si la pedición fue procesada correctamente</returns>
        public static bool ProcesarPeticion(Peticion peticion)
        {
            // The save below also checks PERMISO_PETICIONES_INVENTARIO, so both permissions are
            // needed.
            uint idPersonal = Privilegios.ValidarPermiso(Privilegios.PERMISO_PETICIONES_PROCESAR);
            uint idSucursal = peticion.IdSucursal;            
            Entregas entregas = peticion.Entregas;
            // Without deliveries on the object, the stored ones are used for the check. The save
            // below then leaves deliveries alone, because peticion.Entregas is still null.
            if(entregas == null) entregas = DAEntregas.ObtenerPorOrigen(TipoOrigenEntrega.Peticion, peticion.Id);
            // No active delivery may take stock from the petition's own branch; cancelled ones are
            // ignored. This check runs before any transaction is opened.
            foreach (var entrega in entregas)
            {
                if (entrega.Status == StatusEntrega.Cancelada) continue;
                if(entrega.IdSucursal == idSucursal)
                    throw new ZeionException(String.Format(Resources.NoTomarDisponiblesEnSucursalDestino, entrega.Descripcion));
            }
            using (TransactionWrapper transaccion = new TransactionWrapper(Globales.ConnectionString))
            {
                peticion.ModificadoPor = idPersonal;
                // The save and Procesar share one transaction and commit only if both report
                // success.
                if (GuardarPeticion(peticion, transaccion.Transaction))
                {
                    if (DAPeticiones.Procesar(peticion, transaccion.Connection, transaccion.Transaction))
                    {
                        transaccion.Commit();
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Cambia las entregas de la petición indicada por las nuevas ajustando las que ya existen
        /// </summary>
        /// <param name="idPeticion">Identificador de la petición (debe existir)</param>
        /// <param name="nuevas">Colección de entregas nuevas a procesar</param>
        /// <returns>La colección de entregas resultante</returns>
        /// <remarks>
        /// Las entregas se derivan de la petición y no se van a cambiar a las que ya existan.
        /// Las existentes se cancelan y se integran las nuevas
        /// </remarks>
        public static Entregas CambiarEntregasPeticion(uint idPeticion, Entregas nuevas)
        {
            // Requires an existing, editable petition; ValidarPedidoEditable with requerida true
            // throws otherwise.
            uint idPersonal = Privilegios.ValidarPermiso(Privilegios.PERMISO_PETICIONES_PROCESAR);
            Peticion peticion = ValidarPedidoEditable(idPeticion, true);
            Entregas cancelables = new Entregas();
            Entregas resultado = new Entregas();
            // Each stored delivery is compared with the new ones by article and branch. Same
            // quantity: it is kept and dropped from 'nuevas'. Different quantity: the stored one
            // is cancelled and the new one is inserted. If 'nuevas' has the article but not that
            // branch, the stored one is cancelled. Stored deliveries for articles absent from
            // 'nuevas' are left untouched. Example: stored A@1=5 and A@2=3, new A@1=5 and A@3=3.
            // Result: A@1 kept, A@2 cancelled, A@3 inserted.
            if (peticion.Entregas != null && peticion.Entregas.Count > 0)
            {
                //buscar todos los que cambiaron o se cancelaron
                foreach (var existente in peticion.Entregas)
                {
                    bool hayEntregasParaEsteArticulo = false;
                    bool entregaHallada = false;
                    foreach (var nueva in nuevas)
                    {
                        if (existente.IdArticulo == nueva.IdArticulo)
                        {
                            hayEntregasParaEsteArticulo = true;
                            if (existente.IdSucursal == nueva.IdSucursal)
                            {
                                if (existente.Cantidad == nueva.Cantidad)
                                {
                                    // This removes the item from the caller's own collection. The
                                    // break that follows ends the inner foreach, so it never steps
                                    // on over the modified collection.
                                    nuevas.Remove(nueva);
                                    resultado.Add(existente);
                                }
                                else cancelables.Add(existente);
                                entregaHallada = true;
                                break;
                            }
                        }
                    }
                    if (!entregaHallada && hayEntregasParaEsteArticulo) cancelables.Add(existente);
                }
            }
            using (TransactionWrapper transaccion = new TransactionWrapper(Globales.ConnectionString))
            {
                var sucursalDestino = DASucursales.ObtenerSucursal(peticion.IdSucursal, transaccion.Connection);
                //cancelamos las de la lista cancelables
                foreach (var cancelable in cancelables)
                {
                    if (!DAEntregas.Cancelar(cancelable.Id, idPersonal, transaccion.Connection, transaccion.Transaction))
                        throw new ZeionException(Resources.EntregaNoCancelada);
                }
                //guardar no existentes
                foreach (var nuevo in nuevas)
                {
                    // Zero quantities are not saved. They stay in 'nuevas' and still count toward
                    // the status change below.
                    if (nuevo.Cantidad < 1) continue;
                    nuevo.Id = 0; //! si se guardara una entrega, esto crearía nuevos ids evitando remplazar
                    nuevo.IdOrigen = idPeticion;
                    nuevo.IdDireccion = sucursalDestino.IdDireccion;
                    nuevo.Origen = TipoOrigenEntrega.Peticion;
                    nuevo.Status = StatusEntrega.Disponible;
                    nuevo.Tipo = TipoEntrega.Consumo;
                    nuevo.ModificadoPor = idPersonal;
                    nuevo.FechaProgramada = peticion.FechaRequerida;
                    if (!DAEntregas.Guardar(nuevo, transaccion.Connection, transaccion.Transaction))
                        throw new ZeionException(Resources.EntregaNoGuardada);
                    resultado.Add(nuevo);
                }
                // Any cancellation or new delivery puts the petition back to Pendiente.
                if (cancelables.Count + nuevas.Count > 0)
                {
                    peticion.Status = StatusPeticion.Pendiente;
                    peticion.ModificadoPor = idPersonal;
                    DAPeticiones.Guardar(peticion, transaccion.Connection, transaccion.Transaction, false);
                }
                transaccion.Commit();
                // The result is read back from storage, so it also includes deliveries of articles
                // that were not mentioned in 'nuevas'.
                return DAEntregas.ObtenerPorOrigen(TipoOrigenEntrega.Peticion, idPeticion, transaccion.Connection);
            }
        }

        /// <summary>
        /// Agrega un detalle de una petición existente o nueva (idPeticion = 0) y le asigna los disponibles entre sucursales (si su destino es la indicada)
        /// </summary>
        /// <param name="idSucursalActiva">Identificador de la sucursal que actualmente está ocupando el sistema</param>
        /// <param name="peticion">Petición existente o nueva</param>
        /// <param name="articulo">Detalle a guardar con todo y disponibles</param>
        /// <returns>los elementos guardados de las entregas</returns>
        public static Entregas AgregarDetallePeticion(uint idSucursalActiva, Peticion peticion, ref DetallePeticion articulo)
        {
            uint idPersonal = Privilegios.ValidarPermiso(Privilegios.PERMISO_PETICIONES_PROCESAR);
            Peticion lectura = null;
            if (peticion.Id != 0)
            {
                lectura = ValidarPedidoEditable(peticion.Id);
                //si la petición no existía, cancelamos para guardarla nueva
                if (lectura == null) peticion.Id = 0;
            }
            Entregas guardadas = new Entregas();
            DetallePeticion existente = null;
            //primero buscamos si el artículo ya existe en la petición
            if (lectura != null)
            {
                foreach (var item in lectura.Detalles)
                {
                    if (item.IdArticulo == articulo.IdArticulo)
                    {
                        existente = item;
                        //agregamos los que ya estaban en la existencia a la colección a devolver
                        foreach (var entrega in lectura.Entregas)
                        {
                            if (entrega.IdArticulo == item.IdArticulo) guardadas.Add(entrega);
                        }
                        articulo = existente; //actualizamos el detalle                            
                        return guardadas;
                    }
                }
            }
            // Availability here is computed against articulo.Cantidad.
            uint idSucursalDestino = peticion.IdSucursal;
            var sucursalDestino = DASucursales.ObtenerSucursal(idSucursalDestino);
            //primero buscamos los disponibles            
            var disponibles = ObtenerDisponiblesPorSucursalParaDistribucion(idSucursalActiva, idSucursalDestino, articulo.IdArticulo, articulo.Cantidad);            
            // Deliveries are built with IdOrigen 0. They get the petition id only after the
            // petition is saved, because a new petition has no id before that.
            foreach (var disponible in disponibles)
            {
                guardadas.Add(new Entrega()
                {
                    Id = 0,
                    IdArticulo = disponible.IdArticulo,
                    IdDireccion = sucursalDestino.IdDireccion,
                    IdOrigen = 0,
                    IdSucursal = disponible.IdSucursal,
                    Cantidad = disponible.Cantidad,
                    FechaProgramada = peticion.FechaRequerida,
                    Origen = TipoOrigenEntrega.Peticion,
                    Status = StatusEntrega.Disponible,
                    Tipo = TipoEntrega.Consumo
                });                
            }
            if (peticion.Id < 1) peticion.FechaSolicitud = DateTime.Now;
            using (TransactionWrapper transaccion = new TransactionWrapper(Globales.ConnectionString))
            {
                peticion.ModificadoPor = idPersonal;
                // The petition is saved first so that peticion.Id is set for the detail and the
                // deliveries.
                DAPeticiones.Guardar(peticion, transaccion.Connection, transaccion.Transaction, false);
                uint idPeticion = peticion.Id;
                articulo.IdPeticion = idPeticion;
                articulo.ModificadoPor = idPersonal;
                DAPeticiones.Guardar(articulo, transaccion.Connection, transaccion.Transaction);
                //guardamos los disponibles
                foreach (var item in guardadas)
                {
                    item.IdOrigen = idPeticion;
                    item.ModificadoPor = idPersonal;
                    // A failed delivery throws before Commit, so the petition, the detail and
                    // earlier deliveries are not committed.
                    if (!DAEntregas.Guardar(item, transaccion.Connection, transaccion.Transaction))
                        throw new ZeionException(Resources.EntregaNoGuardada);
                }
                transaccion.Commit();
            }
            return guardadas;
        }

        /// <summary>
        /// Atiende la peticion indicada
        /// </summary>
        /// <param name="id">Identificador de la peticion</param>
        /// <returns>Es true si la peticion fue atendida correctamente</returns>
        public static bool AtenderPeticion(uint id)
        {
            return DAPeticiones.Atender(id, BMPersonal.ObtenerIdEmpleadoEnSesion());
        }

        /// <summary>
        /// Cancela la peticion indicada
        /// </summary>
        /// <param name="id">Identificador de la peticion</param>
        /// <returns>Es true si la peticion fue cancelada correctamente</returns>
        public static bool CancelarPeticion(uint id)
        {
            return DAPeticiones.Cancelar(id, BMPersonal.ObtenerIdEmpleadoEnSesion());
        }

        #region Detalle Peticion

        /// <summary>
        /// Obtiene el detalle de la petición indicada por sus datos relacionados
        /// </summary>
        /// <param name="id">Identificador único del detalle de la petición</param>
        /// <returns>Registro del detalle de la petición encontrada</returns>
        public static DetallePeticion ObtenerDetallePeticion(uint id)
        {
            return DAPeticiones.ObtenerDetalle(id);
        }

        /// <summary>
        /// Obtiene el detalle de la petición y sus datos relacionados con el identificador indicado en la propiedad Id
        /// del registro
        /// </summary>
        /// <param name="registro">Referencia a un objeto del tipo DetallePeticion</param>
        /// <returns>Es true si el registro fue encontrado</returns>
        /// <remarks>
        /// El método obtiene el registro del detalle con el identificador tomado de la propiedad Id del 
        /// parámetro registro.
        /// </remarks>
        public static bool ObtenerDetallePeticion(DetallePeticion registro)
        {
            return DAPeticiones.ObtenerDetalle(registro);
        }

        /// <summary>
        /// Obtiene el detalle de una petición por artículo
        /// </summary>
        /// <param name="idPeticion">Identificador de la petición</param>
        /// <param name="idArticulo">Identificador del artículo</param>
        /// <returns>Objeto con los datos del detalle de la petición solicitada</returns>
        /// <returns>Registro del detalle de la petición encontrada</returns>
        public static DetallePeticion ObtenerDetallePeticionPorArticulo(uint idPeticion, uint idArticulo)
        {
            return DAPeticiones.ObtenerDetallePorArticulo(idPeticion, idArticulo);
        }

        /// <summary>
        /// Obtiene los detalles de la petición por el identificador único, filtrando por el nombre
        /// </summary>
        /// <param name="idPeticion">Identificador de la petición</param>
        /// <returns>Objeto con los detalles de la petición solicitada</returns>
        public static DetallesPeticion ObtenerDetallesPeticionPorPeticion(uint idPeticion)
        {
            return DAPeticiones.ObtenerDetallesPorPeticion(idPeticion, null);
        }

        /// <summary>
        /// Guarda los datos del registro indicado de la petición.
        /// </summary>
        /// <param name="detalle">Registro a guardar</param>
        /// <returns>Es true si el registro fue guardado correctamente</returns>
        /// <remarks>
        /// Si el registro indicado no existe se insertará en la base de datos de lo contrario se actualizará
        /// <para>
        /// Resuelve automáticamente el método a utilizar entre Insertar y Actualizar del modelo
        /// </para>
        /// </remarks>
        public static bool GuardarDetallePeticion(DetallePeticion detalle)
        {
            // Without 'requerida', a missing petition comes back as null, hence the explicit
            // throw. A non-editable one already throws inside the validation.
            Peticion peticion = ValidarPedidoEditable(detalle.IdPeticion);
            if(peticion == null) throw new ZeionException(Resources.PeticionNoExiste);
            return DAPeticiones.Guardar(detalle);
        }

        /// <summary>
        /// Elimina los datos del los detalles de la peticion por su identificador
        /// </summary>
        /// <param name="id">Identificador del detalle de la petición</param>
        /// <returns>Es true si el registro fue eliminado correctamente</returns>
        public static bool EliminarDetallePeticion(uint id)
        {
            return DAPeticiones.EliminarDetalle(id);
        }

        /// <summary>
        /// Elimina los datos del los detalles de la peticion por su identificador.
        /// </summary>
        /// <param name="idPeticion">Identificador del detalle de la petición</param>
        /// <returns>Es true si el registro fue eliminado correctamente</returns>
        public static bool EliminarDetallesPeticion(uint idPeticion)
        {
            return DAPeticiones.EliminarDetalles(idPeticion);
        }

        /// <summary>
        /// Elimina los datos del detalle de la petición por el identificador de la petición y el identificador del producto
        /// </summary>
        /// <param name="idPeticion">Identificador del detalle de la petición</param>
        /// <param name="idArticulo">Identificador del artículo</param>
        /// <returns>Es true si el registro fue eliminado correctamente</returns>
        public static bool EliminarDetallePeticionPorArticulo(uint idPeticion, uint idArticulo)
        {
            return DAPeticiones.EliminarDetallePorArticulo(idPeticion, idArticulo);
        }
        #endregion Detalle Peticion

        #endregion Pedidos
        #region Entregas
        /// <summary>
        /// Obtiene las entregas correspondientes a los identificadores de la petición indicada.
        /// Si no existen regresa elementos en blanco
        /// </summary>
        /// <param name="ids">Identificadores de las peticiones de origen</param>
        /// <returns>La colección de objetos <see cref="Entregas"/> </returns>
        public static Entregas ObtenerEntregasPorPeticiones(uint[] ids)
        {
            Entregas resultado = new Entregas();
            // One connection serves all reads. Duplicate ids add the same deliveries twice, and an
            // empty array returns an empty collection.
            using (ConnectionWrapper conexion = new ConnectionWrapper(Globales.ConnectionString))
            {
                Entregas temporal;
                //obtenemos las entregas para cada petición
                foreach (uint idPeticion in ids)
                {
                    temporal = DAEntregas.ObtenerPorOrigen(TipoOrigenEntrega.Peticion, idPeticion, conexion.Connection);
                    if (temporal.Count > 0) resultado.AddRange(temporal);
                }
                //agregamos las direcciones a las entregas donde su tipo sea domicilio
                foreach (Entrega entrega in resultado)
                {
                    // Only home deliveries need an address, and an address already loaded is not
                    // fetched again.
                    if (entrega.Tipo == TipoEntrega.Domicilio && entrega.Direccion == null)
                        entrega.Direccion = DADirecciones.ObtenerLugar(entrega.IdDireccion, conexion.Connection);
                }
            }
            return resultado;
        }
        #endregion Entregas
        #region Ordenes de Transporte
        /// <summary>
        /// Obtiene la ordene de transporte indicada con sus datos relacionados
        /// </summary>
        /// <param name="id">Identificador único de la ordene de transporte</param>        
        /// <returns>Registro de la orden de transporte encontrada</returns>
        public static OrdenTransporte ObtenerOrdenTransporte(uint id)
        {
            return DAOrdenesTransporte.Obtener(id, getFullEntregas: true);
        }

        /// <summary>
        /// Obtiene las ordenes de transporte filtradas por los parámetros indicados.
        /// </summary>
        /// <remarks>
        /// Los rangos de fechas se excluyen o se anulan si los valores 'inicio' son mayores a los finales.
        /// 
        /// </remarks>
        /// <param name="idSucursal">Identificador de la sucursal o 0 para todos</param>        
        /// <param name="idVehiculo">Identificador del vehículo</param>
        /// <param name="idChofer">Identificador del chofer</param>
        /// <param name="kmInicial">Km de inicio del rango</param>
        /// <param name="kmFinal">Km de fin del rango</param>        
        /// <param name="fechaSalidaInicial">Fecha de inicio del rango de salida</param>
        /// <param name="fechaSalidaFinal">Fecha de fin del rango de salida</param>
        /// <param name="fechaRetornoInicial">Fecha de inicio del rango de retorno</param>
        /// <param name="fechaRetornoFinal">Fecha de fin del rango de retorno</param>
        /// <param name="status">Status de la orden de transporte</param>
        /// <param name="pagina">Indica la página actual del control de paginación</param>
        /// <param name="registros">El número de registros a partir de la página actual del control de paginación</param>
        /// <returns> La colección de objetos <see cref="OrdenesTransporte"/> que coincide con los filtros</returns>
        public static OrdenesTransporte ObtenerOrdenesTransporte(uint idSucursal, uint idVehiculo, uint idChofer,
            uint kmInicial, uint kmFinal,
            DateTime fechaSalidaInicial, DateTime fechaSalidaFinal, DateTime fechaRetornoInicial, DateTime fechaRetornoFinal,
            StatusOrdenTransporte status, uint pagina = 0, uint registros = 0)
        {
            return DAOrdenesTransporte.Obtener(idSucursal, idVehiculo, idChofer, kmInicial, kmFinal,
                fechaSalidaInicial, fechaSalidaFinal, fechaRetornoInicial, fechaRetornoFinal, status, pagina, registros);
        }
        /// <summary>
        /// Obtiene las ordenes de transporte de origen compartido.
        /// </summary>
        /// <remarks>
        /// Este método no regresa todas las entregas, sino solo las que coinciden con el origen indicado.
        /// </remarks>
        /// <param name="origen">De donde se requiere compartir datos generales para las ordenes de transporte</param>
        /// <param name="idOrigen">Identificador origen de donde proviene</param>
        /// <returns> La colección de objetos <see cref="OrdenesTransporte"/> que coincide con los filtros</returns>
        public static OrdenesTransporte ObtenerOrdenesTransportePorOrigen(TipoOrigenEntrega origen, uint idOrigen)
        {
            return DAOrdenesTransporte.ObtenerPorOrigen(origen, idOrigen);
        }

        /// <summary>
        /// Guarda los datos de la orden de transporte indicada
        /// </summary>
        /// <param name="orden">Registro de la orden de transporte</param>
        /// <returns>Es true si el registro de la orden de transporte fue guardado correctamente</returns>
        /// <remarks>
        /// Si el registro indicado no existe se insertará en la base de datos de lo contrario se actualizará
        /// <para>
        /// Resuelve automáticamente el método a utilizar entre Insertar y Actualizar del modelo
        /// </para>
        /// </remarks>
        public static bool GuardarOrdenTransporte(OrdenTransporte orden)
        {
            using (TransactionWrapper transaccion = new TransactionWrapper(Globales.ConnectionString))
            {
                if (GuardarOrdenTransporte(orden, transaccion.Transaction))
                {                    
                    // The order is reloaded with all its deliveries inside the transaction before
                    // the commit, so the caller gets the stored state.
                    DAOrdenesTransporte.Obtener(orden, transaccion.Connection, getFullEntregas: true);
                    transaccion.Commit();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Runs in the caller's transaction and does not commit. Requires
        /// PERMISO_DISTRIBUCION_PROCESAR.
        /// </summary>
        protected static bool GuardarOrdenTransporte(OrdenTransporte orden, DbTransaction transaction)
        {
            uint idPersonal = Privilegios.ValidarPermiso(Privilegios.PERMISO_DISTRIBUCION_PROCESAR);
            // A branch is required; the message reused here is the one for petitions.
            if (orden.IdSucursal < 1) throw new ZeionException(Resources.PeticionFaltaSucursal);
            OrdenTransporte lectura = null;
            // An id that is no longer stored is reset to 0, so the order is inserted. An existing
            // order must still be editable.
            if (orden.Id != 0)
            {
                lectura = ValidarOrdenTransporteEditable(orden.Id);
                //si la orden no existía, la guardamos nueva
                if (lectura == null) orden.Id = 0;
            }
            orden.ModificadoPor = BMPersonal.ObtenerIdEmpleadoEnSesion();
            return DAOrdenesTransporte.Guardar(orden, transaction.Connection, transaction, false);
        }

        /// <summary>
        /// Valida si la orden de transporte existe y si está en estado editable
        /// </summary>
        /// <param name="id">Identificador de la orden de transporte</param>
        /// <param name="requerida">Si es true significa que se necesita que exista la orden de transporte, de lo contrario lanza excepción</param>
        /// <returns>La orden de transporte si existe</returns>
        protected static OrdenTransporte ValidarOrdenTransporteEditable(uint id, bool requerida = false)
        {
            // Editable means any status other than Cancelada, Procesada or Finalizada. A missing
            // order returns null unless 'requerida' is true.
            OrdenTransporte orden = DAOrdenesTransporte.Obtener(id, getFullEntregas: true);
            if (orden != null)
            {
                if (orden.Status == StatusOrdenTransporte.Cancelada)
                    throw new ZeionException(Resources.OrdenTansporteCancelada);
                if (orden.Status == StatusOrdenTransporte.Procesada)
                    throw new ZeionException(Resources.OrdenTransporteProcesada);
                if (orden.Status == StatusOrdenTransporte.Finalizada)
                    throw new ZeionException(Resources.OrdenTransporteFinalizada);
            }
            else if (requerida) throw new ZeionException(Resources.OrdenTransporteNoExiste);
            return orden;
        }

        public static void ProcesarDisponiblesEntrega(uint idEntrega)
        {
        }
        /// <summary>
        /// Procesa las órdenes de transporte con las entregas indicadas.
        /// Cambia de 'Pendiente' a 'Procesada'
        /// </summary>
        /// <param name="orden">Registro de la orden de transporte</param>
        /// <returns>Es true si la pedición fue procesada correctamente</returns>
        public static bool ProcesarOrdenTransporte(OrdenTransporte orden)
        {
            Privilegios.ValidarPermiso(Privilegios.PERMISO_DISTRIBUCION_PROCESAR);
            // The save must come first: once the order is Procesada,
            // ValidarOrdenTransporteEditable rejects any further save. The save commits in its own
            // transaction, separate from Procesar.
            if (GuardarOrdenTransporte(orden))
                if (DAOrdenesTransporte.Procesar(orden.Id, BMPersonal.ObtenerIdEmpleadoEnSesion()))
                {
                    // The in-memory status is set to match, because the order is not reloaded.
                    orden.Status = StatusOrdenTransporte.Procesada;
                    return true;
                }
            return false;
        }

        /// <summary>
        /// Finaliza la orden de transporte indicada.
        /// </summary>        
        /// <param name="orden">Registro de la orden de transporte que tiene las entregas asignadas</param>
        /// <returns>Es true si la ordend de transporte fue finalizada</returns>
        /// <remarks>
        /// Sólo aplica si la orden está especificada como 'Procesada'
        /// </remarks>
        /// <exception cref="ZeionException">OrdenTransporteNoProcesadaNoFinalizar</exception>
        public static bool FinalizarOrdenTransporte(OrdenTransporte orden)
        {
            // Reconciles the stored deliveries of the order with the submitted copy before
            // finalizing. Each stored delivery is either kept (fully delivered), split (partly
            // delivered) or removed from the order (nothing delivered, or missing from the copy).
            uint idOrden = orden.Id;
            uint idPersonal = BMPersonal.ObtenerIdEmpleadoEnSesion();
            bool resultado = false;
            var actual = DAOrdenesTransporte.Obtener(idOrden, getFullEntregas: true);
            if (actual == null) throw new ZeionException(Resources.OrdenTransporteNoExiste);
            // Only Procesada orders can be finalized.
            if (actual.Status != StatusOrdenTransporte.Procesada) throw new ZeionException(Resources.OrdenTransporteNoProcesadaNoFinalizar);

            using (var transaccion = new TransactionWrapper(Globales.ConnectionString))
            {
                bool esta;                
                EntregasOrigen nosEstan = new EntregasOrigen();
                //los que no se encuentran los desasignaamos de los orginales
                foreach (var entregaOriginal in actual.Entregas)
                {
                    esta = false;
                    foreach (var entrega in orden.Entregas)
                    {
                        if (entregaOriginal.Id == entrega.Id)
                        {
                            // When nothing was delivered, the delivery leaves the order. It first
                            // moves to the branch chosen on the submitted copy if that branch
                            // differs.
                            if (entrega.Entregados < 1)
                            {
                                //primero vemos si la sucursal es la misma para dividir o no
                                //sino cambio de sucursal la entrega original
                                if (entregaOriginal.IdSucursal != entrega.IdSucursal)
                                    DAEntregas.CambiarSucursal(entregaOriginal.Id, entrega.IdSucursal, idPersonal, transaccion.Connection, transaccion.Transaction);
                                nosEstan.Add(entregaOriginal);
                            }
                            else
                            {
                                //dividimos la entrega original en la cantidad de entregados para mantener la integridad de la cantidad original
                                if(entregaOriginal.Cantidad < entrega.Entregados) throw new ZeionException(Resources.EntregaDividirMayorRequeridos);
                                // For a partial delivery, the undelivered rest is split off on the
                                // original branch. Example: Cantidad 10 with 7 delivered splits
                                // off 3. Equal amounts need no split. More delivered than planned
                                // throws, and nothing is committed.
                                if (entregaOriginal.Cantidad > entrega.Entregados)
                                    DAEntregas.Dividir(entregaOriginal.Id, entregaOriginal.IdSucursal, entregaOriginal.Cantidad - entrega.Entregados, idPersonal,
                                        transaccion.Connection, transaccion.Transaction);
                            }
                            esta = true;
                            break;
                        }
                    }
                    // Stored deliveries that are missing from the submitted order are removed from
                    // it as well.
                    if (!esta) nosEstan.Add(entregaOriginal);
                }            
            
                foreach (var item in nosEstan)
                {
                    DAOrdenesTransporte.DesasignarEntrega(idOrden, item.Id, idPersonal, transaccion.Connection, transaccion.Transaction);
                }
                // KmFinal and FechaRetorno are taken from the submitted order, not from the stored
                // one.
                if(DAOrdenesTransporte.Finalizar(idOrden, orden.KmFinal, orden.FechaRetorno, BMPersonal.ObtenerIdEmpleadoEnSesion(),
                    transaccion.Connection, transaccion.Transaction))
                {
                    DAOrdenesTransporte.Obtener(orden, transaccion.Connection, getFullEntregas: true);
                    resultado = true;
                }
                // Commit runs even when Finalizar returns false. In that case splits, branch
                // changes and unassignments are kept, and false is returned.
                transaccion.Commit();
            }
            return resultado;
        }

        /// <summary>
        /// Cancela la orden de transporte indicada
        /// </summary>
        /// <param name="idOrden">Identificador de la orden de transporte</param>
        /// <returns>Es true si la orden de transporte fue cancelada correctamente</returns>
        public static bool CancelarOrdenTransporte(uint idOrden)
        {
            uint idPersonal = BMPersonal.ObtenerIdEmpleadoEnSesion();
            OrdenTransporte actual = DAOrdenesTransporte.Obtener(idOrden, getFullEntregas: true);
            if (actual == null) throw new ZeionException(Resources.OrdenTransporteNoExiste);
            // A Procesada order can be cancelled only while it has no deliveries, and a Finalizada
            // one never. An order that is already cancelled reports success without writing.
            if (actual.Status == StatusOrdenTransporte.Procesada && actual.Entregas.Count>0)
                throw new ZeionException(Resources.OrdenTransporteProcesada);
            if (actual.Status == StatusOrdenTransporte.Finalizada)
                throw new ZeionException(Resources.OrdenTransporteFinalizada);
            if (actual.Status == StatusOrdenTransporte.Cancelada) return true;
            return DAOrdenesTransporte.Cancelar(idOrden, idPersonal);
        }

        /// <summary>
        /// Obtiene las ordenes de transporte filtradas por los parámetros indicados.
        /// </summary>
        /// <param name="idOrdenTransporte">Identifiador de la orden de transporte</param>
        /// <returns> La colección de objetos <see cref="EntregasOrigen"/> que coincide con los filtros</returns>
        public static EntregasOrigen ObtenerEntregasPorOrdenTransporte(uint idOrdenTransporte)
        {
            return DAOrdenesTransporte.ObtenerEntregas(idOrdenTransporte);
        }

        /// <summary>
        /// Obtiene las entregas que cumplan con los filtros indicados
        /// </summary>
        /// <param name="origen">Tipo de origen de la entrega</param>
        /// <param name="idOrigen">Identificador de origén de la entrega</param>
        /// <returns>Los resultados del filtro</returns>
        public static Entregas ObtenerEntregasPorOrigen(TipoOrigenEntrega origen, uint idOrigen)
        {
            return DAEntregas.ObtenerPorOrigen(origen, idOrigen);
        }
        /// <summary>
        /// Obtiene las entregas correspondientes a los identificadores de origen indicada.
        /// Si no existen regresa elementos en blanco
        /// </summary>
        /// <param name="ids">Identificadores de los de origen</param>
        /// <param name="origen">Tipo de origen desde donde se estan solicitando las entregas</param>
        /// <returns>La colección de objetos <see cref="Entregas"/> </returns>
        public static Entregas ObtenerEntregasPorOrigenes(TipoOrigenEntrega origen, uint[] ids)
        {
            Entregas resultado = new Entregas();
            // One connection serves all reads. Duplicate ids add the same deliveries twice.
            using (ConnectionWrapper conexion = new ConnectionWrapper(Globales.ConnectionString))
            {
                Entregas temporal;
                //obtenemos las entregas para cada petición
                foreach (uint idOrigen in ids)
                {
                    temporal = DAEntregas.ObtenerPorOrigen(origen, idOrigen,conexion.Connection);
                    if (temporal.Count > 0) resultado.AddRange(temporal);
                }
                //agregamos las direcciones a las entregas donde su tipo sea domicilio
                foreach (Entrega entrega in resultado)
                {
                    if (entrega.Tipo == TipoEntrega.Domicilio && entrega.Direccion == null)
                        entrega.Direccion = DADirecciones.ObtenerLugar(entrega.IdDireccion, conexion.Connection);
                }
            }
            return resultado;
        }

        /// <summary>
        /// Obtiene las entregas que cumplan con los filtros indicados y viene requerida la orden de transporte
        /// </summary>
        /// <param name="origen">Tipo de origen de la entrega</param>
        /// <param name="idOrigen">Identificador de origén de la entrega</param>
        /// <returns>Los resultados del filtro</returns>
        public static EntregasOrden ObtenerEntregasConOrdenTransporte(TipoOrigenEntrega origen, uint idOrigen)
        {
            return DAEntregas.ObtenerConOrdenTransporte(origen, idOrigen);
        }
        /// <summary>
        /// Cambia el origen de las entregas proveidas para agruparlas con la nueva colección
        /// </summary>
        /// <param name="idOrdenTransporte">Identifiador de la orden de transporte</param>
        /// <param name="idEntregaOriginal">Identificador de la entrga para buscar datos pertinentes</param>
        /// <param name="solicitadas">Entregas solicitadas (nuevas ordenes de entrega a generar)</param>
        /// <returns>Las entregas de la orden de transporte resultantes de la división</returns>
        /// <remarks>
        /// En este caso un artículo se divide en entregas en distintas sucursales.
        /// Se valida primero que sean las entregas correspondientes y que la cantidad solicitada no sea mayor que la original.
        /// Las entregas divididas se asignan a la orden de transporte.
        /// </remarks>
        public static EntregasOrigen CambiarOrigenEntregasPorOrdenTransporte(uint idOrdenTransporte, uint idEntregaOriginal, Entregas solicitadas)
        {            
            var orden = ValidarOrdenTransporteEditable(idOrdenTransporte, true);
            var original = DAEntregas.Obtener(idEntregaOriginal);
            if (original == null) throw new ZeionException(Resources.EntregaNoExiste);
            // Only deliveries not yet Finalizada, Cancelada or Procesada may be split.
            if (original.Status == StatusEntrega.Finalizada ||
                original.Status == StatusEntrega.Cancelada ||
                original.Status == StatusEntrega.Procesada)
                throw new ZeionException(Resources.EntregaNoEditable);
            uint cantidad = 0;
            uint idArticulo = original.IdArticulo;
            Entregas peticiones = new Entregas();
            Entregas creadas;
            EntregasOrigen asignadas;
            Entrega dividida;

            foreach (var item in solicitadas)
            {
                // Only requested items for the same article, excluding the original itself, count
                // toward the split. Their total may not exceed the original quantity. Example:
                // original 10 with requests 4 and 3 gives 7 and is accepted; 4 and 7 gives 11 and
                // throws.
                if (item.IdArticulo == idArticulo && item.Id !=  idEntregaOriginal)
                {
                    cantidad += item.Cantidad;
                    peticiones.Add(item);
                }
            }
            //validamos que la cantidad no sea mayor que la que ya tenemos
            if (cantidad > original.Cantidad)
                throw new ZeionException(String.Format(Resources.CambiarOrigenEntregaDiferenteCantidad, cantidad, original.Cantidad));

            creadas = new Entregas();
            asignadas = new EntregasOrigen();
            uint idPersonal = BMPersonal.ObtenerIdEmpleadoEnSesion();
            //en este caso solo dividimos las entregas normales y el mismo original modifica su IdOrigen para mantener la dependencia (peticiones)
            uint cambios = 0;
            using (TransactionWrapper transaccion = new TransactionWrapper(Globales.ConnectionString))
            {
                foreach (var item in peticiones)
                {
                    if (item.Cantidad == 0) continue; //hay que omitir los que tienen 0
                    // Each request is split off the original with its own branch and quantity. A
                    // null result counts as no change.
                    dividida = DAEntregas.Dividir(idEntregaOriginal, item.IdSucursal, item.Cantidad, idPersonal, transaccion.Connection, transaccion.Transaction);
                    if (dividida != null)
                    {
                        creadas.Add(dividida);
                        cambios++;
                    }
                }
                // With no successful split, nothing is committed and an empty collection is
                // returned.
                if(cambios != 0)
                {
                    foreach (var item in creadas)
                    {
                        // New deliveries are assigned to the order. The original is skipped here
                        // because it is added once, last, below.
                        if (DAOrdenesTransporte.AsignarEntrega(idOrdenTransporte, item.Id, idPersonal, transaccion.Connection, transaccion.Transaction))
                            if(idEntregaOriginal != item.Id)
                                asignadas.Add(DAOrdenesTransporte.ObtenerEntrega(idOrdenTransporte, item.Id, transaccion.Connection));
                    }
                    asignadas.Add(DAOrdenesTransporte.ObtenerEntrega(idOrdenTransporte, idEntregaOriginal, transaccion.Connection));
                    transaccion.Commit();
                }
            }
            return asignadas;
        }

        /// <summary>
        /// Agrega o vincula entregas existentes a una orden de transporte existente
        /// </summary>
        /// <param name="orden">Registro de la orden de transporte existente</param>
        /// <param name="entregas">Colección de entregas existentes a vincular</param>
        /// <returns>Es true si el proceso fue completado</returns>
        public static bool AsignarEntregasOrdenTransporte(OrdenTransporte orden, Entregas entregas)
        {
            using (TransactionWrapper transaccion = new TransactionWrapper(Globales.ConnectionString))
            {
                // The order is saved first, which inserts it when its id is 0 or no longer stored,
                // so orden.Id is valid for the assignments. Individual assignment results are not
                // checked; the refreshed list shows which ones took effect.
                if (GuardarOrdenTransporte(orden, transaccion.Transaction))
                {
                    uint idOrden = orden.Id;
                    uint idPersonal = BMPersonal.ObtenerIdEmpleadoEnSesion();
                    foreach (var entrega in entregas)
                    {
                        DAOrdenesTransporte.AsignarEntrega(idOrden, entrega.Id, idPersonal, transaccion.Connection, transaccion.Transaction);
                    }
                    orden.Entregas = DAOrdenesTransporte.ObtenerEntregas(idOrden, transaccion.Connection);
                    transaccion.Commit();
                    return true;
                }            
            }
            return false;
        }

        /// <summary>
        /// desasigna entregas de las relaciones de la orden de transporte indicada
        /// </summary>
        /// <param name="idOrden">Identifiador de la orden de transporte</param>
        /// <param name="entregas">Colección de las entregas a desasignar</param>
        /// <returns>Es true si las entregas fueron desasignadas</returns>
        public static bool DesasignarEntregasOrdenTransporte(uint idOrden, Entregas entregas)
        {
            using (TransactionWrapper transaccion = new TransactionWrapper(Globales.ConnectionString))
            {
                uint idPersonal = BMPersonal.ObtenerIdEmpleadoEnSesion();
                int cambios = 0;
                foreach (var item in entregas)
                {
                    if (DAOrdenesTransporte.DesasignarEntrega(idOrden, item.Id, idPersonal, transaccion.Connection, transaccion.Transaction))
                        cambios++;
                }
                // The transaction commits even when nothing was unassigned. True means at least
                // one delivery was removed.
                transaccion.Commit();
                return cambios > 0;
            }
        }
        #endregion Ordenes de Transporte

        #region Clientes
        /// <summary>
        /// Obtiene al cliente del lugar indicado por originen y el identificador de la entrega.
        /// </summary>
        /// <param name="idEntrega">Identificador de la entrega</param>
        /// <returns>El cliente del origen seleccionado si lo hubiera</returns>
        public static Cliente ObtenerClientePorEntrega(uint idEntrega)
        {
            return DAEntregas.ObtenerCliente(idEntrega);
        }
        #endregion Clientes
    }
}
