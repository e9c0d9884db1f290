/*
 * Runs an end-to-end example of the distribution module: it sets the connection string and the
 * session employee, saves a zone, a vehicle and a postal code linked to that zone, and lists the
 * active records of each kind. It then saves a petition for a branch with two detail lines, reads
 * it back by its Id, and prints the petition and its details. Configuration comes first, and each
 * save comes before the reads that depend on it.
 */
using System;
using Evlatia.DataLibrary;
using Evlatia.DataLibrary.Configuration;
using Evlatia.Entities;

// Ejemplo de uso de BMDistribucion: guarda una zona, un vehículo y un código postal, los lista,
// y guarda y lee una petición con dos detalles.
Globales.ConnectionString = Environment.GetEnvironmentVariable("EVLATIA_CONNECTION_STRING")
    ?? "Server=localhost;Database=evlatia;User ID=evlatia;Password=evlatia;IgnoreCommandTransaction=true";
// Sets the value that BMPersonal.ObtenerIdEmpleadoEnSesion returns, which is the employee that
// Privilegios.ValidarPermiso checks. It is set before any save so that code reading it sees 1
// rather than the default 0.
BMPersonal.IdEmpleadoEnSesion = 1;

Zona zona = new Zona { Nombre = "Centro" };
BMDistribucion.GuardarZona(zona);
Vehiculo vehiculo = new Vehiculo { Placas = "JAL-1234" };
BMDistribucion.GuardarVehiculo(vehiculo);
// zona.Id is read only after GuardarZona has run, so this postal code carries whatever Id the zone
// has after saving. Moving this line above the save would link it to a different value.
CodigoPostal codigo = new CodigoPostal { IdCiudad = 1, Colonia = "Americana", Codigo = 44160, IdZona = zona.Id };
BMDistribucion.GuardarCodigoPostal(codigo);

foreach (Zona z in BMDistribucion.ObtenerZonas(Status.Activo))
    Console.WriteLine($"Zona {z.Id}: {z.Nombre}");
foreach (Vehiculo v in BMDistribucion.ObtenerVehiculos(Status.Activo))
    Console.WriteLine($"Vehículo {v.Id}: {v.Placas}");
foreach (CodigoPostal c in BMDistribucion.ObtenerCodigosPostales(Status.Activo))
    Console.WriteLine($"Código postal {c.Id}: {c.Codigo} {c.Colonia}, zona {c.IdZona}");

Peticion peticion = new Peticion
{
    IdSucursal = 1,
    FechaRequerida = DateTime.Today.AddDays(7),
    Observaciones = "Surtir antes del lunes",
    Detalles = new DetallesPeticion
    {
        new DetallePeticion { IdArticulo = 1, Solicitados = 10 },
        new DetallePeticion { IdArticulo = 2, Solicitados = 2 }
    }
};
BMDistribucion.GuardarPeticion(peticion);

// Looks the petition up again by peticion.Id, read after GuardarPeticion, so the printed data
// comes from ObtenerPeticion and not from the object built above.
Peticion leida = BMDistribucion.ObtenerPeticion(peticion.Id);
// The :d format writes FechaRequerida as a short date in the current culture. Status prints as the
// enum member name, not as its stored letter.
Console.WriteLine($"Petición {leida.Id} de la sucursal {leida.IdSucursal}, {leida.Status}, requerida el {leida.FechaRequerida:d}: {leida.Observaciones}");
foreach (DetallePeticion detalle in leida.Detalles)
    Console.WriteLine($"  Artículo {detalle.IdArticulo}: {detalle.Solicitados} solicitados");
