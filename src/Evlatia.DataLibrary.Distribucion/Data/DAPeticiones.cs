using Evlatia.Entities;
using System;
using System.Data.Common;
using Zeion.Data;
using Zeion.Data.Commands;
using Zeion.Data.Wrappers;
using Zeion.Entities;

namespace Evlatia.DataLibrary.Data;

/// <summary>
/// Clase de acceso a la base de datos para <see cref="Peticion"/> y
/// <see cref="DetallePeticion"/>.
/// </summary>
public class DAPeticiones
{
	#region Consultas

	/// <summary>
	/// Obtiene la información de la petición.
	/// </summary>
	/// <param name="id">Id de la petición a recuperar.</param>
	/// <param name="conexion">Opcional. La conexión actual.</param>
	/// <returns>
	/// Un objeto <see cref="Peticion"/> con la información solicitada o
	/// null en caso de no encontrarse.
	/// </returns>
	public static Peticion Obtener(uint id, DbConnection conexion = null)
	{
		Command cmd = CommandsHelper.GetCommand("Peticiones.ObtenerPorId");
		cmd["P_Id"] = id;
		Peticion registro = null;
		// The wrapper receives both the global connection string and the optional caller
		// connection. The detail queries below reuse context.Connection instead of the original
		// argument.
		using(ConnectionWrapper context = new ConnectionWrapper(Evlatia.DataLibrary.Configuration.Globales.ConnectionString, conexion))
		{
			using(DbDataReader reader = SqlHelper.ExecuteReader(context, cmd))
			{
				if(reader.Read())
					registro = new Peticion(reader);
			}

			if(registro != null)
			{
				// The reader is disposed before this point because these queries run on the same
				// connection. Many providers allow only one open reader per connection.
				registro.Detalles = ObtenerDetallesPorPeticion(id, context.Connection);
				// Deliveries are fetched with TipoOrigenEntrega.Peticion and the petition Id, on
				// the same connection as the header.
				registro.Entregas = DAEntregas.ObtenerPorOrigen(TipoOrigenEntrega.Peticion, id, context.Connection);
			}
		}

		return registro;
	}

	/// <summary>
	/// Obtiene la información de la petición.
	/// </summary>
	/// <param name="registro">Petición a recuperar.</param>
	/// <param name="conexion">Opcional. La conexión actual.</param>
	/// <param name="obtenerDetalle">
	/// Booleano que indica si se requiere obtener el detalle de las peticiones.
	/// </param>
	/// <returns>
	/// True si se encontró la información solicitada; de lo contrario False.
	/// </returns>
	public static bool Obtener(Peticion registro, DbConnection conexion = null, bool obtenerDetalle = true)
	{
		// The Id is captured before Extract refills registro. The detail and delivery queries then
		// use the Id that was searched, even if Extract changes registro.Id.
		uint id = registro.Id;
		Command cmd = CommandsHelper.GetCommand("Peticiones.ObtenerPorId");
		cmd["P_Id"] = id;
		bool resultado = false;
		using(ConnectionWrapper context = new ConnectionWrapper(Evlatia.DataLibrary.Configuration.Globales.ConnectionString, conexion))
		{
			using(DbDataReader reader = SqlHelper.ExecuteReader(context, cmd))
			{
				if(reader.Read())
				{
					// Extract fills the caller's object in place. When no row is found, registro
					// is left exactly as it was passed in.
					registro.Extract(reader);
					resultado = true;
				}
			}

			// With obtenerDetalle false, Detalles and Entregas keep whatever values the caller's
			// object already had; they are not cleared.
			if(resultado && obtenerDetalle)
			{
				registro.Detalles = ObtenerDetallesPorPeticion(id, context.Connection);
				// Deliveries are read only after the header was found, using the same origin type
				// and Id as in Obtener(uint).
				registro.Entregas = DAEntregas.ObtenerPorOrigen(TipoOrigenEntrega.Peticion, id, context.Connection);
			}
		}

		return resultado;
	}

	/// <summary>
	/// Obtiene todas las peticiones de una sucursal bajo los parámetros indicados.
	/// </summary>
	/// <param name="fechaSolicitudInicial">La fecha inicial de búsqueda de la petición.</param>
	/// <param name="fechaSolicitudFinal">La fecha final de búsqueda de la petición.</param>
	/// <param name="fechaRequeridaInicial">La fecha inicial de búsqueda de la petición.</param>
	/// <param name="fechaRequeridaFinal">La fecha final de búsqueda de la petición.</param>
	/// <param name="idSucursal">
	/// Id de la sucursal de donde se quieren obtener las peticiones,
	/// 0 para todas las sucursales.
	/// </param>
	/// <param name="status">Status de la petición a filtrar.</param>
	/// <param name="pagina">La página solicitada.</param>
	/// <param name="registros">Opcional. La cantidad de registros por página.</param>
	/// <param name="conexion">Opcional. La conexión actual.</param>
	/// <returns>
	/// Un objeto <see cref="Peticiones"/> con la información solicitada o
	/// null en caso de no encontrarse.
	/// </returns>
	public static Peticiones Obtener(DateTime fechaSolicitudInicial,
		DateTime fechaSolicitudFinal,
		DateTime fechaRequeridaInicial,
		DateTime fechaRequeridaFinal,
		uint idSucursal,
		StatusPeticion status,
		uint pagina = 0,
		uint registros = 0,
		DbConnection conexion = null)
	{
		Command cmd = CommandsHelper.GetCommand("Peticiones.Obtener");
		cmd["P_FechaSolicitudInicial"] = fechaSolicitudInicial;
		cmd["P_FechaSolicitudFinal"] = fechaSolicitudFinal;
		cmd["P_FechaRequeridaInicial"] = fechaRequeridaInicial;
		cmd["P_FechaRequeridaFinal"] = fechaRequeridaFinal;
		cmd["P_IdSucursal"] = idSucursal;
		// The enum is turned into the key string expected by P_CveStatus rather than being sent as
		// its numeric value.
		cmd["P_CveStatus"] = StatusPeticionHelper.ToString(status);
		// pagina and registros are forwarded unchanged, including their default of 0.
		cmd["P_Pagina"] = pagina;
		cmd["P_Registros"] = registros;
		using(ConnectionWrapper context = new ConnectionWrapper(Evlatia.DataLibrary.Configuration.Globales.ConnectionString, conexion))
		{
			using(DbDataReader reader = SqlHelper.ExecuteReader(context, cmd))
			{
				// The reader is disposed as soon as the constructor returns, so Peticiones must
				// consume every row it needs inside the constructor.
				return new Peticiones(reader);
			}
		}
	}

	/// <summary>
	/// Obtiene todas las peticiones de una sucursal bajo los parámetros indicados.
	/// </summary>
	/// <param name="fechaSolicitudInicial">La fecha inicial de búsqueda de la petición.</param>
	/// <param name="fechaSolicitudFinal">La fecha final de búsqueda de la petición.</param>
	/// <param name="fechaRequeridaInicial">La fecha inicial de búsqueda de la petición.</param>
	/// <param name="fechaRequeridaFinal">La fecha final de búsqueda de la petición.</param>
	/// <param name="idSucursal">
	/// Id de la sucursal de donde se quieren obtener las peticiones,
	/// 0 para todas las sucursales.
	/// </param>
	/// <param name="status">Status de la petición a filtrar.</param>
	/// <param name="pagina">La página solicitada.</param>
	/// <param name="registros">Opcional. La cantidad de registros por página.</param>
	/// <param name="conexion">Opcional. La conexión actual.</param>
	/// <returns>
	/// Un objeto <see cref="Peticiones"/> con la información solicitada o
	/// null en caso de no encontrarse.
	/// </returns>
	public static Peticiones ObtenerPorGrupo(DateTime fechaSolicitudInicial,
		DateTime fechaSolicitudFinal,
		DateTime fechaRequeridaInicial,
		DateTime fechaRequeridaFinal,
		uint idSucursal,
		StatusPeticion status,
		uint pagina = 0,
		uint registros = 0,
		DbConnection conexion = null)
	{
		Command cmd = CommandsHelper.GetCommand("Peticiones.ObtenerPorGrupo");
		cmd["P_FechaSolicitudInicial"] = fechaSolicitudInicial;
		cmd["P_FechaSolicitudFinal"] = fechaSolicitudFinal;
		cmd["P_FechaRequeridaInicial"] = fechaRequeridaInicial;
		cmd["P_FechaRequeridaFinal"] = fechaRequeridaFinal;
		cmd["P_IdSucursal"] = idSucursal;
		// The same status-to-key conversion as in Obtener; the filter parameters are identical,
		// and only the command differs.
		cmd["P_CveStatus"] = StatusPeticionHelper.ToString(status);
		cmd["P_Pagina"] = pagina;
		cmd["P_Registros"] = registros;
		using(ConnectionWrapper context = new ConnectionWrapper(Evlatia.DataLibrary.Configuration.Globales.ConnectionString, conexion))
		{
			using(DbDataReader reader = SqlHelper.ExecuteReader(context, cmd))
			{
				return new Peticiones(reader);
			}
		}
	}

	/// <summary>
	/// Obtiene todas las peticiones de una sucursal bajo los parámetros indicados.
	/// </summary>
	/// <param name="fechaSolicitudInicial">La fecha inicial de búsqueda de la petición.</param>
	/// <param name="fechaSolicitudFinal">La fecha final de búsqueda de la petición.</param>
	/// <param name="fechaRequeridaInicial">La fecha inicial de búsqueda de la petición.</param>
	/// <param name="fechaRequeridaFinal">La fecha final de búsqueda de la petición.</param>
	/// <param name="idSucursal">
	/// Id de la sucursal de donde se quieren obtener las peticiones,
	/// 0 para todas las sucursales.
	/// </param>
	/// <param name="status">Status de la petición a filtrar.</param>
	/// <param name="pagina">La página solicitada.</param>
	/// <param name="registros">Opcional. La cantidad de registros por página.</param>
	/// <param name="conexion">Opcional. La conexión actual.</param>
	/// <returns>
	/// Un objeto <see cref="Peticiones"/> con la información solicitada o
	/// null en caso de no encontrarse.
	/// </returns>
	public static Peticiones ObtenerConEntregas(DateTime fechaSolicitudInicial,
		DateTime fechaSolicitudFinal,
		DateTime fechaRequeridaInicial,
		DateTime fechaRequeridaFinal,
		uint idSucursal,
		StatusPeticion status,
		uint pagina = 0,
		uint registros = 0,
		DbConnection conexion = null)
	{
		Command cmd = CommandsHelper.GetCommand("Peticiones.ObtenerConEntregas");
		cmd["P_FechaSolicitudInicial"] = fechaSolicitudInicial;
		cmd["P_FechaSolicitudFinal"] = fechaSolicitudFinal;
		cmd["P_FechaRequeridaInicial"] = fechaRequeridaInicial;
		cmd["P_FechaRequeridaFinal"] = fechaRequeridaFinal;
		cmd["P_IdSucursal"] = idSucursal;
		// The parameter set matches Obtener and ObtenerPorGrupo, so all three searches accept the
		// same filters.
		cmd["P_CveStatus"] = StatusPeticionHelper.ToString(status);
		cmd["P_Pagina"] = pagina;
		cmd["P_Registros"] = registros;
		using(ConnectionWrapper context = new ConnectionWrapper(Evlatia.DataLibrary.Configuration.Globales.ConnectionString, conexion))
		{
			using(DbDataReader reader = SqlHelper.ExecuteReader(context, cmd))
			{
				return new Peticiones(reader);
			}
		}
	}

	#endregion

	#region Métodos CRUD

	/// <summary>
	/// Guarda la información correspondiente a una <see cref="Peticion"/>.
	/// </summary>
	/// <param name="registro">Petición a manipular.</param>
	/// <param name="conexion">Opcional. La conexión a utilizar.</param>
	/// <param name="transaccion">Opcional. La transacción a utilizar.</param>
	/// <param name="obtenerDetalle">
	/// Booleano que indica si se requiere obtener el detalle de las peticiones.
	/// </param>
	/// <returns>True en caso de éxito; de lo contrario false.</returns>
	public static bool Guardar(Peticion registro, DbConnection conexion = null, DbTransaction transaccion = null, bool obtenerDetalle = true)
	{
		Command cmd = CommandsHelper.GetCommand("Peticiones.Guardar");
		cmd["P_Id"] = registro.Id;
		cmd["P_FechaSolicitud"] = registro.FechaSolicitud;
		cmd["P_FechaRequerida"] = registro.FechaRequerida;
		cmd["P_IdSucursal"] = registro.IdSucursal;
		cmd["P_Observaciones"] = registro.Observaciones;
		cmd["P_Usuario"] = registro.ModificadoPor;
		bool resultado = false;
		// The save and its reload share one TransactionWrapper, built from the caller's connection
		// and transaction when they are given.
		using(TransactionWrapper context = new TransactionWrapper(Evlatia.DataLibrary.Configuration.Globales.ConnectionString, conexion, transaccion))
		{
			// The value read back as P_Id overwrites registro.Id, so a new record gets the Id
			// assigned by the save. When it comes back as 0, the record is not reloaded and the
			// method returns false, but the transaction is still committed.
			registro.Id = cmd.GetUInt(context, "P_Id");
			if(registro.Id != 0)
				resultado = Obtener(registro, context.Connection, obtenerDetalle);

			// Commit runs whether or not the reload found the row. A false result therefore does
			// not mean the save was undone.
			context.Commit();
		}

		return resultado;
	}

	/// <summary>
	/// Procesa la petición con el Id especificado.
	/// </summary>
	/// <param name="id">Id de la petición a procesar.</param>
	/// <param name="idUsuario">ID del usuario que ejecuta el proceso.</param>
	/// <param name="conexion">Opcional. La conexión a utilizar.</param>
	/// <param name="transaccion">Opcional. La transacción a utilizar.</param>
	/// <returns>
	/// Un objeto <see cref="Peticion"/> con la petición procesada o
	/// null en caso de no encontrarse.
	/// </returns>
	public static Peticion Procesar(uint id, uint idUsuario, DbConnection conexion = null, DbTransaction transaccion = null)
	{
		Command cmd = CommandsHelper.GetCommand("Peticiones.Procesar");
		cmd["P_IdPeticion"] = id;
		cmd["P_Usuario"] = idUsuario;
		Peticion registro = null;
		using(TransactionWrapper context = new TransactionWrapper(Evlatia.DataLibrary.Configuration.Globales.ConnectionString, conexion, transaccion))
		{
			SqlHelper.ExecuteNonQuery(context, cmd);
			// The reload happens on the transaction's connection before committing. If the
			// petition is not found, null is returned but the command's effects are still
			// committed.
			registro = Obtener(id, context.Connection);

			context.Commit();
		}

		return registro;
	}

	/// <summary>
	/// Procesa la petición con el Id especificado.
	/// </summary>
	/// <param name="registro">Petición a procesar.</param>
	/// <param name="conexion">Opcional. La conexión a utilizar.</param>
	/// <param name="transaccion">Opcional. La transacción a utilizar.</param>
	/// <returns>True en caso de éxito; de lo contrario False.</returns>
	public static bool Procesar(Peticion registro, DbConnection conexion = null, DbTransaction transaccion = null)
	{
		Command cmd = CommandsHelper.GetCommand("Peticiones.Procesar");
		cmd["P_IdPeticion"] = registro.Id;
		cmd["P_Usuario"] = registro.ModificadoPor;
		bool resultado = false;
		using(TransactionWrapper context = new TransactionWrapper(Evlatia.DataLibrary.Configuration.Globales.ConnectionString, conexion, transaccion))
		{
			SqlHelper.ExecuteNonQuery(context, cmd);
			// This uses the default obtenerDetalle, so Detalles and Entregas are reloaded along
			// with the header.
			resultado = Obtener(registro, context.Connection);

			context.Commit();
		}

		return resultado;
	}

	/// <summary>
	/// Atiende la petición con el Id especificado.
	/// </summary>
	/// <param name="id">Id de la petición a atender.</param>
	/// <param name="idUsuario">ID del usuario que ejecuta el proceso.</param>
	/// <param name="conexion">Opcional. La conexión a utilizar.</param>
	/// <param name="transaccion">Opcional. La transacción a utilizar.</param>
	/// <returns>True en caso de éxito; de lo contrario False.</returns>
	public static bool Atender(uint id, uint idUsuario, DbConnection conexion = null, DbTransaction transaccion = null)
	{
		Command cmd = CommandsHelper.GetCommand("Peticiones.Atender");
		cmd["P_Id"] = id;
		cmd["P_Usuario"] = idUsuario;

		// Unlike Procesar, this does not reload the petition; the caller only learns whether the
		// commit succeeded.
		return cmd.TryCommit(Evlatia.DataLibrary.Configuration.Globales.ConnectionString, conexion, transaccion);
	}

	/// <summary>
	/// Cancela la petición con el Id especificado.
	/// </summary>
	/// <param name="id">Id de la petición a cancelar.</param>
	/// <param name="idUsuario">ID del usuario que ejecuta el proceso.</param>
	/// <param name="conexion">Opcional. La conexión a utilizar.</param>
	/// <param name="transaccion">Opcional. La transacción a utilizar.</param>
	/// <returns>True en caso de éxito; de lo contrario False.</returns>
	public static bool Cancelar(uint id, uint idUsuario, DbConnection conexion = null, DbTransaction transaccion = null)
	{
		Command cmd = CommandsHelper.GetCommand("Peticiones.Cancelar");
		cmd["P_Id"] = id;
		cmd["P_Usuario"] = idUsuario;

		// No reload follows; the caller gets only the boolean from TryCommit.
		return cmd.TryCommit(Evlatia.DataLibrary.Configuration.Globales.ConnectionString, conexion, transaccion);
	}
	#endregion

	#region Detalles

	/// <summary>
	/// Obtiene la información del detalle de la petición.
	/// </summary>
	/// <param name="id">Id del detalle de la petición a recuperar.</param>
	/// <param name="conexion">Opcional. La conexión actual.</param>
	/// <returns>
	/// Un objeto <see cref="DetallePeticion"/> con la información solicitada o
	/// null en caso de no encontrarse.
	/// </returns>
	public static DetallePeticion ObtenerDetalle(uint id, DbConnection conexion = null)
	{
		Command cmd = CommandsHelper.GetCommand("PeticionesDeta.ObtenerPorId");
		cmd["P_Id"] = id;
		using(ConnectionWrapper context = new ConnectionWrapper(Evlatia.DataLibrary.Configuration.Globales.ConnectionString, conexion))
		{
			using(DbDataReader reader = SqlHelper.ExecuteReader(context, cmd))
			{
				// Returning inside the using blocks still disposes both the reader and the
				// wrapper.
				if(reader.Read())
					return new DetallePeticion(reader);
			}
		}

		return null;
	}

	/// <summary>
	/// Obtiene si se encontró información del detalle de la petición.
	/// </summary>
	/// <param name="registro">Detalle de la petición a recuperar.</param>
	/// <param name="conexion">Opcional. La conexión actual.</param>
	/// <returns>
	/// True si se encontró la información solicitada; de lo contrario False.
	/// </returns>
	public static bool ObtenerDetalle(DetallePeticion registro, DbConnection conexion = null)
	{
		Command cmd = CommandsHelper.GetCommand("PeticionesDeta.ObtenerPorId");
		cmd["P_Id"] = registro.Id;
		using(ConnectionWrapper context = new ConnectionWrapper(Evlatia.DataLibrary.Configuration.Globales.ConnectionString, conexion))
		{
			using(DbDataReader reader = SqlHelper.ExecuteReader(context, cmd))
			{
				if(reader.Read())
				{
					// registro is filled in place. On no match it keeps the values it had,
					// including Id.
					registro.Extract(reader);
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Obtiene la información del detalle de la petición.
	/// </summary>
	/// <param name="idPeticion">Id de la petición que contiene el artículo.</param>
	/// <param name="idArticulo">Id del artículo a recuperar.</param>
	/// <param name="conexion">Opcional. La conexión actual.</param>
	/// <returns>
	/// Un objeto <see cref="DetallePeticion"/> con la información solicitada o
	/// null en caso de no encontrarse.
	/// </returns>
	public static DetallePeticion ObtenerDetallePorArticulo(uint idPeticion, uint idArticulo, DbConnection conexion = null)
	{
		Command cmd = CommandsHelper.GetCommand("PeticionesDeta.ObtenerPorArticulo");
		cmd["P_IdPeticion"] = idPeticion;
		cmd["P_IdArticulo"] = idArticulo;
		using(ConnectionWrapper context = new ConnectionWrapper(Evlatia.DataLibrary.Configuration.Globales.ConnectionString, conexion))
		{
			using(DbDataReader reader = SqlHelper.ExecuteReader(context, cmd))
			{
				if(reader.Read())
					return new DetallePeticion(reader);
			}
		}

		return null;
	}

	/// <summary>
	/// Obtiene si se encontró información del detalle de la petición.
	/// </summary>
	/// <param name="registro">Detalle de la petición a recuperar.</param>
	/// <param name="conexion">Opcional. La conexión actual.</param>
	/// <returns>
	/// True si se encontró la información solicitada; de lo contrario False.
	/// </returns>
	public static bool ObtenerDetallePorArticulo(DetallePeticion registro, DbConnection conexion = null)
	{
		Command cmd = CommandsHelper.GetCommand("PeticionesDeta.ObtenerPorArticulo");
		cmd["P_IdPeticion"] = registro.IdPeticion;
		cmd["P_IdArticulo"] = registro.IdArticulo;
		using(ConnectionWrapper context = new ConnectionWrapper(Evlatia.DataLibrary.Configuration.Globales.ConnectionString, conexion))
		{
			using(DbDataReader reader = SqlHelper.ExecuteReader(context, cmd))
			{
				if(reader.Read())
				{
					// The search key is IdPeticion plus IdArticulo, so Extract may also set
					// registro.Id from the stored row.
					registro.Extract(reader);
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Obtiene el detalle correspondiente a una petición.
	/// </summary>
	/// <param name="idPeticion">Id de la petición que contiene los detalles.</param>
	/// <param name="conexion">Opcional. La conexión actual.</param>
	/// <returns>
	/// Un objeto <see cref="DetallesPeticion"/> con la información solicitada o
	/// null en caso de no encontrarse.
	/// </returns>
	public static DetallesPeticion ObtenerDetallesPorPeticion(uint idPeticion, DbConnection conexion = null)
	{
		Command cmd = CommandsHelper.GetCommand("PeticionesDeta.ObtenerPorPeticion");
		cmd["P_IdPeticion"] = idPeticion;
		using(ConnectionWrapper context = new ConnectionWrapper(Evlatia.DataLibrary.Configuration.Globales.ConnectionString, conexion))
		{
			using(DbDataReader reader = SqlHelper.ExecuteReader(context, cmd))
			{
				// The reader is disposed right after construction, so DetallesPeticion must read
				// all rows here. A petition with no details yields whatever the constructor builds
				// from an empty reader, not null.
				return new DetallesPeticion(reader);
			}
		}
	}

	/// <summary>
	/// Guarda la información correspondiente a un <see cref="DetallePeticion"/>.
	/// </summary>
	/// <param name="registro">Detalle de la petición a manipular.</param>
	/// <param name="conexion">Opcional. La conexión a utilizar.</param>
	/// <param name="transaccion">Opcional. La transacción a utilizar.</param>
	/// <returns>True en caso de éxito; de lo contrario False.</returns>
	public static bool Guardar(DetallePeticion registro, DbConnection conexion = null, DbTransaction transaccion = null)
	{
		Command cmd = CommandsHelper.GetCommand("PeticionesDeta.Guardar");
		cmd["P_IdPeticion"] = registro.IdPeticion;
		cmd["P_IdArticulo"] = registro.IdArticulo;
		cmd["P_Solicitados"] = registro.Solicitados;
		cmd["P_Cantidad"] = registro.Cantidad;
		cmd["P_Usuario"] = registro.ModificadoPor;
		bool resultado = false;
		using(TransactionWrapper context = new TransactionWrapper(Evlatia.DataLibrary.Configuration.Globales.ConnectionString, conexion, transaccion))
		{
			SqlHelper.ExecuteNonQuery(context, cmd);
			// The saved detail is looked up again by IdPeticion and IdArticulo, not by Id, since
			// only those two keys were sent. This call also fills registro with the stored values.
			resultado = ObtenerDetallePorArticulo(registro, context.Connection);

			context.Commit();
		}

		return resultado;
	}

	/// <summary>
	/// Elimina la información correspondiente a un <see cref="DetallePeticion"/>.
	/// </summary>
	/// <param name="id">Id del detalle de la petición a eliminar.</param>
	/// <param name="conexion">Opcional. La conexión a utilizar.</param>
	/// <param name="transaccion">Opcional. La transacción a utilizar.</param>
	/// <returns>True en caso de éxito; de lo contrario False.</returns>
	public static bool EliminarDetalle(uint id, DbConnection conexion = null, DbTransaction transaccion = null)
	{
		Command cmd = CommandsHelper.GetCommand("PeticionesDeta.EliminarPorId");
		cmd["P_Id"] = id;
		// P_RowCount starts at 0 and is read back as the number of rows removed. Deleting an Id
		// that does not exist returns 0, so the result is false.
		cmd["P_RowCount"] = 0;

		return cmd.GetUIntWithCommit(Evlatia.DataLibrary.Configuration.Globales.ConnectionString, "P_RowCount", conexion, transaccion) != 0;
	}

	/// <summary>
	/// Elimina todos los <see cref="DetallePeticion"/> de una petición.
	/// </summary>
	/// <param name="idPeticion">Id de la petición cuyos detalles se eliminan.</param>
	/// <param name="conexion">Opcional. La conexión a utilizar.</param>
	/// <param name="transaccion">Opcional. La transacción a utilizar.</param>
	/// <returns>True en caso de éxito; de lo contrario False.</returns>
	public static bool EliminarDetalles(uint idPeticion, DbConnection conexion = null, DbTransaction transaccion = null)
	{
		Command cmd = CommandsHelper.GetCommand("PeticionesDeta.EliminarPorPeticion");
		cmd["P_IdPeticion"] = idPeticion;
		// A petition that has no details deletes 0 rows and returns false, even though nothing
		// failed.
		cmd["P_RowCount"] = 0;

		return cmd.GetUIntWithCommit(Evlatia.DataLibrary.Configuration.Globales.ConnectionString, "P_RowCount", conexion, transaccion) != 0;
	}

	/// <summary>
	/// Elimina la información correspondiente a un <see cref="DetallePeticion"/>.
	/// </summary>
	/// <param name="idPeticion">Id de la petición.</param>
	/// <param name="idArticulo">Id del artículo en el detalle de la petición a eliminar.</param>
	/// <param name="conexion">Opcional. La conexión a utilizar.</param>
	/// <param name="transaccion">Opcional. La transacción a utilizar.</param>
	/// <returns>True en caso de éxito; de lo contrario False.</returns>
	public static bool EliminarDetallePorArticulo(uint idPeticion, uint idArticulo, DbConnection conexion = null, DbTransaction transaccion = null)
	{
		Command cmd = CommandsHelper.GetCommand("PeticionesDeta.EliminarPorArticulo");
		cmd["P_IdPeticion"] = idPeticion;
		cmd["P_IdArticulo"] = idArticulo;
		// The result is true only when at least one row with this petition and article pair was
		// removed. A second call for the same pair returns false.
		cmd["P_RowCount"] = 0;

		return cmd.GetUIntWithCommit(Evlatia.DataLibrary.Configuration.Globales.ConnectionString, "P_RowCount", conexion, transaccion) != 0;
	}
	#endregion
}
