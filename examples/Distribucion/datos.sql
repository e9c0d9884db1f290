-- Registros que el ejemplo necesita: la sucursal 1, los artículos 1 y 2 y el permiso del empleado 1.
INSERT IGNORE INTO Sucursales (Id, Nombre, TieneDistribucion) VALUES (1, 'Matriz', 'S');
INSERT IGNORE INTO Articulos (Id, Descripcion) VALUES (1, 'Silla'), (2, 'Mesa');
INSERT IGNORE INTO Permisos (IdEmpleado, Permiso) VALUES (1, 'PETICIONES_INVENTARIO');
