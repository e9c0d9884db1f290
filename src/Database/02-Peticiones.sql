-- Peticiones de mercancía entre sucursales, sus detalles y las entregas que las surten;
-- sucursales, artículos, existencias, direcciones y clientes que las entregas usan.
-- Claves: peticiones P pendiente, R procesada, A atendida, F finalizada, C cancelada;
-- entregas N disponible, A atendida, R procesada, F finalizada, C cancelada; origen P petición;
-- tipo de entrega C consumo, D domicilio; TieneDistribucion S o N.

CREATE TABLE IF NOT EXISTS Clientes (
    Id INT UNSIGNED NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Nombre VARCHAR(150) NOT NULL
);

CREATE TABLE IF NOT EXISTS Direcciones (
    Id INT UNSIGNED NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Domicilio VARCHAR(250) NOT NULL,
    IdCliente INT UNSIGNED NULL
);

CREATE TABLE IF NOT EXISTS Sucursales (
    Id INT UNSIGNED NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Nombre VARCHAR(100) NOT NULL,
    IdDireccion INT UNSIGNED NULL,
    TieneDistribucion CHAR(1) NOT NULL DEFAULT 'N'
);

CREATE TABLE IF NOT EXISTS Articulos (
    Id INT UNSIGNED NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Descripcion VARCHAR(150) NOT NULL
);

CREATE TABLE IF NOT EXISTS Existencias (
    IdSucursal INT UNSIGNED NOT NULL,
    IdArticulo INT UNSIGNED NOT NULL,
    Cantidad INT UNSIGNED NOT NULL DEFAULT 0,
    PRIMARY KEY (IdSucursal, IdArticulo),
    INDEX (IdArticulo)
);

CREATE TABLE IF NOT EXISTS Peticiones (
    Id INT UNSIGNED NOT NULL AUTO_INCREMENT PRIMARY KEY,
    FechaSolicitud DATETIME NOT NULL,
    FechaRequerida DATETIME NOT NULL,
    IdSucursal INT UNSIGNED NOT NULL,
    Observaciones VARCHAR(500) NULL,
    CveStatus CHAR(1) NOT NULL DEFAULT 'P',
    ModificadoPor INT UNSIGNED NOT NULL DEFAULT 0,
    INDEX (IdSucursal)
);

CREATE TABLE IF NOT EXISTS PeticionesDeta (
    Id INT UNSIGNED NOT NULL AUTO_INCREMENT PRIMARY KEY,
    IdPeticion INT UNSIGNED NOT NULL,
    IdArticulo INT UNSIGNED NOT NULL,
    Solicitados INT UNSIGNED NOT NULL DEFAULT 0,
    Cantidad INT UNSIGNED NOT NULL DEFAULT 0,
    ModificadoPor INT UNSIGNED NOT NULL DEFAULT 0,
    UNIQUE (IdPeticion, IdArticulo)
);

CREATE TABLE IF NOT EXISTS Entregas (
    Id INT UNSIGNED NOT NULL AUTO_INCREMENT PRIMARY KEY,
    CveOrigen CHAR(1) NOT NULL,
    IdOrigen INT UNSIGNED NOT NULL,
    IdArticulo INT UNSIGNED NOT NULL,
    Cantidad INT UNSIGNED NOT NULL,
    CveTipo CHAR(1) NOT NULL,
    IdSucursal INT UNSIGNED NULL,
    IdDireccion INT UNSIGNED NULL,
    FechaProgramada DATETIME NOT NULL,
    Observaciones VARCHAR(500) NULL,
    CveStatus CHAR(1) NOT NULL DEFAULT 'N',
    ModificadoPor INT UNSIGNED NOT NULL DEFAULT 0,
    INDEX (CveOrigen, IdOrigen),
    INDEX (IdSucursal, IdArticulo)
);

-- Las entregas con la descripción de su artículo.
CREATE OR REPLACE VIEW EntregasArticulos AS
    SELECT e.*, a.Descripcion FROM Entregas e LEFT JOIN Articulos a ON a.Id = e.IdArticulo;

DELIMITER //

-- Sucursales, direcciones y existencias

CREATE OR REPLACE PROCEDURE Sucursales_ObtenerPorId(IN P_Id INT UNSIGNED)
BEGIN
    SELECT * FROM Sucursales WHERE Id = P_Id;
END //

CREATE OR REPLACE PROCEDURE Direcciones_ObtenerPorId(IN P_Id INT UNSIGNED)
BEGIN
    SELECT * FROM Direcciones WHERE Id = P_Id;
END //

-- Por sucursal (menos la de destino), la existencia del artículo menos lo que toman sus entregas vigentes.
CREATE OR REPLACE PROCEDURE Existencias_ObtenerDisponiblesParaDistribucion(IN P_IdSucursalDestino INT UNSIGNED, IN P_IdArticulo INT UNSIGNED)
BEGIN
    SELECT x.IdSucursal, x.IdArticulo,
        CAST(GREATEST(CAST(x.Cantidad AS SIGNED) - IFNULL((SELECT SUM(e.Cantidad) FROM Entregas e
            WHERE e.IdSucursal = x.IdSucursal AND e.IdArticulo = x.IdArticulo AND e.CveStatus NOT IN ('C', 'F')), 0), 0) AS UNSIGNED) AS Cantidad
    FROM Existencias x
    WHERE x.IdArticulo = P_IdArticulo AND x.IdSucursal <> P_IdSucursalDestino
    ORDER BY x.IdSucursal;
END //

-- Peticiones

CREATE OR REPLACE PROCEDURE Peticiones_ObtenerPorId(IN P_Id INT UNSIGNED)
BEGIN
    SELECT * FROM Peticiones WHERE Id = P_Id;
END //

-- Filtro común de las listas: un rango de fechas cuyo inicio es mayor que su fin no se aplica, ni la sucursal 0.
-- P_Modo: T todas por Id, G agrupadas por fecha requerida y sucursal, E sólo las que tienen entregas vigentes.
CREATE OR REPLACE PROCEDURE Peticiones_Buscar(IN P_FechaSolicitudInicial DATETIME, IN P_FechaSolicitudFinal DATETIME,
    IN P_FechaRequeridaInicial DATETIME, IN P_FechaRequeridaFinal DATETIME, IN P_IdSucursal INT UNSIGNED, IN P_CveStatus CHAR(1),
    IN P_Pagina INT UNSIGNED, IN P_Registros INT UNSIGNED, IN P_Modo CHAR(1))
BEGIN
    DECLARE v_Desde BIGINT UNSIGNED DEFAULT P_Pagina * P_Registros;
    DECLARE v_Filas BIGINT UNSIGNED DEFAULT IF(P_Registros = 0, 18446744073709551615, P_Registros);
    SELECT p.* FROM Peticiones p
    WHERE (P_FechaSolicitudInicial > P_FechaSolicitudFinal OR p.FechaSolicitud BETWEEN P_FechaSolicitudInicial AND P_FechaSolicitudFinal)
        AND (P_FechaRequeridaInicial > P_FechaRequeridaFinal OR p.FechaRequerida BETWEEN P_FechaRequeridaInicial AND P_FechaRequeridaFinal)
        AND (P_IdSucursal = 0 OR p.IdSucursal = P_IdSucursal)
        AND p.CveStatus = P_CveStatus
        AND (P_Modo <> 'E' OR EXISTS (SELECT 1 FROM Entregas e
            WHERE e.CveOrigen = 'P' AND e.IdOrigen = p.Id AND e.CveStatus NOT IN ('C', 'F')))
    ORDER BY IF(P_Modo = 'G', p.FechaRequerida, NULL), IF(P_Modo = 'G', p.IdSucursal, NULL), p.Id
    LIMIT v_Desde, v_Filas;
END //

CREATE OR REPLACE PROCEDURE Peticiones_Obtener(IN P_FechaSolicitudInicial DATETIME, IN P_FechaSolicitudFinal DATETIME,
    IN P_FechaRequeridaInicial DATETIME, IN P_FechaRequeridaFinal DATETIME, IN P_IdSucursal INT UNSIGNED, IN P_CveStatus CHAR(1),
    IN P_Pagina INT UNSIGNED, IN P_Registros INT UNSIGNED)
BEGIN
    CALL Peticiones_Buscar(P_FechaSolicitudInicial, P_FechaSolicitudFinal, P_FechaRequeridaInicial, P_FechaRequeridaFinal,
        P_IdSucursal, P_CveStatus, P_Pagina, P_Registros, 'T');
END //

CREATE OR REPLACE PROCEDURE Peticiones_ObtenerPorGrupo(IN P_FechaSolicitudInicial DATETIME, IN P_FechaSolicitudFinal DATETIME,
    IN P_FechaRequeridaInicial DATETIME, IN P_FechaRequeridaFinal DATETIME, IN P_IdSucursal INT UNSIGNED, IN P_CveStatus CHAR(1),
    IN P_Pagina INT UNSIGNED, IN P_Registros INT UNSIGNED)
BEGIN
    CALL Peticiones_Buscar(P_FechaSolicitudInicial, P_FechaSolicitudFinal, P_FechaRequeridaInicial, P_FechaRequeridaFinal,
        P_IdSucursal, P_CveStatus, P_Pagina, P_Registros, 'G');
END //

CREATE OR REPLACE PROCEDURE Peticiones_ObtenerConEntregas(IN P_FechaSolicitudInicial DATETIME, IN P_FechaSolicitudFinal DATETIME,
    IN P_FechaRequeridaInicial DATETIME, IN P_FechaRequeridaFinal DATETIME, IN P_IdSucursal INT UNSIGNED, IN P_CveStatus CHAR(1),
    IN P_Pagina INT UNSIGNED, IN P_Registros INT UNSIGNED)
BEGIN
    CALL Peticiones_Buscar(P_FechaSolicitudInicial, P_FechaSolicitudFinal, P_FechaRequeridaInicial, P_FechaRequeridaFinal,
        P_IdSucursal, P_CveStatus, P_Pagina, P_Registros, 'E');
END //

-- Guardar deja la petición pendiente: una petición modificada se procesa de nuevo.
CREATE OR REPLACE PROCEDURE Peticiones_Guardar(INOUT P_Id INT UNSIGNED, IN P_FechaSolicitud DATETIME, IN P_FechaRequerida DATETIME,
    IN P_IdSucursal INT UNSIGNED, IN P_Observaciones VARCHAR(500), IN P_Usuario INT UNSIGNED)
BEGIN
    IF P_Id = 0 THEN
        INSERT INTO Peticiones (FechaSolicitud, FechaRequerida, IdSucursal, Observaciones, CveStatus, ModificadoPor)
        VALUES (P_FechaSolicitud, P_FechaRequerida, P_IdSucursal, P_Observaciones, 'P', P_Usuario);
        SET P_Id = LAST_INSERT_ID();
    ELSE
        UPDATE Peticiones SET FechaSolicitud = P_FechaSolicitud, FechaRequerida = P_FechaRequerida, IdSucursal = P_IdSucursal,
            Observaciones = P_Observaciones, CveStatus = 'P', ModificadoPor = P_Usuario
        WHERE Id = P_Id;
    END IF;
END //

CREATE OR REPLACE PROCEDURE Peticiones_Procesar(IN P_IdPeticion INT UNSIGNED, IN P_Usuario INT UNSIGNED)
BEGIN
    UPDATE Peticiones SET CveStatus = 'R', ModificadoPor = P_Usuario WHERE Id = P_IdPeticion;
END //

CREATE OR REPLACE PROCEDURE Peticiones_Atender(IN P_Id INT UNSIGNED, IN P_Usuario INT UNSIGNED)
BEGIN
    UPDATE Peticiones SET CveStatus = 'A', ModificadoPor = P_Usuario WHERE Id = P_Id;
END //

CREATE OR REPLACE PROCEDURE Peticiones_Cancelar(IN P_Id INT UNSIGNED, IN P_Usuario INT UNSIGNED)
BEGIN
    CALL Entregas_CancelarPorOrigen('P', P_Id, NULL, P_Usuario);
    UPDATE Peticiones SET CveStatus = 'C', ModificadoPor = P_Usuario WHERE Id = P_Id;
END //

-- Detalles de las peticiones

CREATE OR REPLACE PROCEDURE PeticionesDeta_ObtenerPorId(IN P_Id INT UNSIGNED)
BEGIN
    SELECT * FROM PeticionesDeta WHERE Id = P_Id;
END //

CREATE OR REPLACE PROCEDURE PeticionesDeta_ObtenerPorArticulo(IN P_IdPeticion INT UNSIGNED, IN P_IdArticulo INT UNSIGNED)
BEGIN
    SELECT * FROM PeticionesDeta WHERE IdPeticion = P_IdPeticion AND IdArticulo = P_IdArticulo;
END //

CREATE OR REPLACE PROCEDURE PeticionesDeta_ObtenerPorPeticion(IN P_IdPeticion INT UNSIGNED)
BEGIN
    SELECT * FROM PeticionesDeta WHERE IdPeticion = P_IdPeticion ORDER BY Id;
END //

CREATE OR REPLACE PROCEDURE PeticionesDeta_Guardar(IN P_IdPeticion INT UNSIGNED, IN P_IdArticulo INT UNSIGNED,
    IN P_Solicitados INT UNSIGNED, IN P_Cantidad INT UNSIGNED, IN P_Usuario INT UNSIGNED)
BEGIN
    INSERT INTO PeticionesDeta (IdPeticion, IdArticulo, Solicitados, Cantidad, ModificadoPor)
    VALUES (P_IdPeticion, P_IdArticulo, P_Solicitados, P_Cantidad, P_Usuario)
    ON DUPLICATE KEY UPDATE Solicitados = P_Solicitados, Cantidad = P_Cantidad, ModificadoPor = P_Usuario;
END //

CREATE OR REPLACE PROCEDURE PeticionesDeta_EliminarPorId(IN P_Id INT UNSIGNED, OUT P_RowCount INT UNSIGNED)
BEGIN
    DELETE FROM PeticionesDeta WHERE Id = P_Id;
    SET P_RowCount = ROW_COUNT();
END //

CREATE OR REPLACE PROCEDURE PeticionesDeta_EliminarPorPeticion(IN P_IdPeticion INT UNSIGNED, OUT P_RowCount INT UNSIGNED)
BEGIN
    DELETE FROM PeticionesDeta WHERE IdPeticion = P_IdPeticion;
    SET P_RowCount = ROW_COUNT();
END //

CREATE OR REPLACE PROCEDURE PeticionesDeta_EliminarPorArticulo(IN P_IdPeticion INT UNSIGNED, IN P_IdArticulo INT UNSIGNED, OUT P_RowCount INT UNSIGNED)
BEGIN
    DELETE FROM PeticionesDeta WHERE IdPeticion = P_IdPeticion AND IdArticulo = P_IdArticulo;
    SET P_RowCount = ROW_COUNT();
END //

-- Entregas; las listas por origen no incluyen las canceladas.

CREATE OR REPLACE PROCEDURE Entregas_ObtenerPorId(IN P_Id INT UNSIGNED)
BEGIN
    SELECT * FROM EntregasArticulos WHERE Id = P_Id;
END //

CREATE OR REPLACE PROCEDURE Entregas_ObtenerPorOrigen(IN P_CveOrigen CHAR(1), IN P_IdOrigen INT UNSIGNED)
BEGIN
    SELECT * FROM EntregasArticulos WHERE CveOrigen = P_CveOrigen AND IdOrigen = P_IdOrigen AND CveStatus <> 'C' ORDER BY Id;
END //

CREATE OR REPLACE PROCEDURE Entregas_ObtenerPorArticulo(IN P_CveOrigen CHAR(1), IN P_IdOrigen INT UNSIGNED, IN P_IdArticulo INT UNSIGNED)
BEGIN
    SELECT * FROM EntregasArticulos
    WHERE CveOrigen = P_CveOrigen AND IdOrigen = P_IdOrigen AND IdArticulo = P_IdArticulo AND CveStatus <> 'C' ORDER BY Id;
END //

CREATE OR REPLACE PROCEDURE Entregas_ObtenerCliente(IN P_IdEntrega INT UNSIGNED)
BEGIN
    SELECT c.* FROM Entregas e
    JOIN Direcciones d ON d.Id = e.IdDireccion
    JOIN Clientes c ON c.Id = d.IdCliente
    WHERE e.Id = P_IdEntrega;
END //

-- Guardar deja la entrega disponible, salvo la finalizada.
CREATE OR REPLACE PROCEDURE Entregas_Guardar(INOUT P_Id INT UNSIGNED, IN P_CveOrigen CHAR(1), IN P_IdOrigen INT UNSIGNED,
    IN P_IdArticulo INT UNSIGNED, IN P_Cantidad INT UNSIGNED, IN P_CveTipo CHAR(1), IN P_IdSucursal INT UNSIGNED,
    IN P_IdDireccion INT UNSIGNED, IN P_FechaProgramada DATETIME, IN P_Observaciones VARCHAR(500), IN P_Usuario INT UNSIGNED)
BEGIN
    IF P_Id = 0 THEN
        INSERT INTO Entregas (CveOrigen, IdOrigen, IdArticulo, Cantidad, CveTipo, IdSucursal, IdDireccion, FechaProgramada,
            Observaciones, CveStatus, ModificadoPor)
        VALUES (P_CveOrigen, P_IdOrigen, P_IdArticulo, P_Cantidad, P_CveTipo, P_IdSucursal, P_IdDireccion, P_FechaProgramada,
            P_Observaciones, 'N', P_Usuario);
        SET P_Id = LAST_INSERT_ID();
    ELSE
        UPDATE Entregas SET CveOrigen = P_CveOrigen, IdOrigen = P_IdOrigen, IdArticulo = P_IdArticulo, Cantidad = P_Cantidad,
            CveTipo = P_CveTipo, IdSucursal = P_IdSucursal, IdDireccion = P_IdDireccion, FechaProgramada = P_FechaProgramada,
            Observaciones = P_Observaciones, CveStatus = IF(CveStatus = 'F', 'F', 'N'), ModificadoPor = P_Usuario
        WHERE Id = P_Id;
    END IF;
END //

-- Pasa P_Cantidad de la entrega a una nueva, disponible, en P_IdSucursal; devuelve su Id, o 0 si la entrega no alcanza.
CREATE OR REPLACE PROCEDURE Entregas_Dividir(INOUT P_IdEntrega INT UNSIGNED, IN P_IdSucursal INT UNSIGNED, IN P_Cantidad INT UNSIGNED,
    IN P_Usuario INT UNSIGNED)
BEGIN
    DECLARE v_Id INT UNSIGNED DEFAULT 0;
    IF P_Cantidad > 0 AND EXISTS (SELECT 1 FROM Entregas WHERE Id = P_IdEntrega AND Cantidad >= P_Cantidad) THEN
        INSERT INTO Entregas (CveOrigen, IdOrigen, IdArticulo, Cantidad, CveTipo, IdSucursal, IdDireccion, FechaProgramada,
            Observaciones, CveStatus, ModificadoPor)
        SELECT CveOrigen, IdOrigen, IdArticulo, P_Cantidad, CveTipo, P_IdSucursal, IdDireccion, FechaProgramada,
            Observaciones, 'N', P_Usuario
        FROM Entregas WHERE Id = P_IdEntrega;
        SET v_Id = LAST_INSERT_ID();
        UPDATE Entregas SET Cantidad = Cantidad - P_Cantidad, ModificadoPor = P_Usuario WHERE Id = P_IdEntrega;
    END IF;
    SET P_IdEntrega = v_Id;
END //

CREATE OR REPLACE PROCEDURE Entregas_CambiarSucursal(IN P_IdEntrega INT UNSIGNED, IN P_IdSucursal INT UNSIGNED, IN P_Usuario INT UNSIGNED)
BEGIN
    UPDATE Entregas SET IdSucursal = P_IdSucursal, ModificadoPor = P_Usuario WHERE Id = P_IdEntrega;
END //

CREATE OR REPLACE PROCEDURE Entregas_Status(IN P_Id INT UNSIGNED, IN P_CveStatus CHAR(1), IN P_Usuario INT UNSIGNED)
BEGIN
    UPDATE Entregas SET CveStatus = P_CveStatus, ModificadoPor = P_Usuario WHERE Id = P_Id;
END //

CREATE OR REPLACE PROCEDURE Entregas_CancelarPorId(IN P_Id INT UNSIGNED, IN P_Usuario INT UNSIGNED)
BEGIN
    UPDATE Entregas SET CveStatus = 'C', ModificadoPor = P_Usuario WHERE Id = P_Id;
END //

-- Sin artículo (NULL) cancela todas las entregas del origen; las finalizadas no se cancelan.
CREATE OR REPLACE PROCEDURE Entregas_CancelarPorOrigen(IN P_CveOrigen CHAR(1), IN P_IdOrigen INT UNSIGNED, IN P_IdArticulo INT UNSIGNED,
    IN P_Usuario INT UNSIGNED)
BEGIN
    UPDATE Entregas SET CveStatus = 'C', ModificadoPor = P_Usuario
    WHERE CveOrigen = P_CveOrigen AND IdOrigen = P_IdOrigen AND (P_IdArticulo IS NULL OR IdArticulo = P_IdArticulo) AND CveStatus <> 'F';
END //

DELIMITER ;
