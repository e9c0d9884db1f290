-- Órdenes de transporte y las entregas que llevan.
-- Claves: P pendiente, R procesada, F finalizada, C cancelada.

CREATE TABLE IF NOT EXISTS OrdenesTransporte (
    Id INT UNSIGNED NOT NULL AUTO_INCREMENT PRIMARY KEY,
    IdSucursal INT UNSIGNED NOT NULL,
    IdVehiculo INT UNSIGNED NOT NULL,
    IdChofer INT UNSIGNED NOT NULL,
    KmInicial INT UNSIGNED NOT NULL DEFAULT 0,
    KmFinal INT UNSIGNED NOT NULL DEFAULT 0,
    FechaSalida DATETIME NOT NULL,
    FechaRetorno DATETIME NOT NULL,
    CveStatus CHAR(1) NOT NULL DEFAULT 'P',
    ModificadoPor INT UNSIGNED NOT NULL DEFAULT 0,
    INDEX (IdSucursal)
);

CREATE TABLE IF NOT EXISTS OrdenesTransporteEntregas (
    IdOrdenTransporte INT UNSIGNED NOT NULL,
    IdEntrega INT UNSIGNED NOT NULL,
    ModificadoPor INT UNSIGNED NOT NULL DEFAULT 0,
    PRIMARY KEY (IdOrdenTransporte, IdEntrega),
    INDEX (IdEntrega)
);

-- Las entregas de cada orden de transporte; una entrega finalizada se entregó completa.
CREATE OR REPLACE VIEW EntregasOrdenesTransporte AS
    SELECT e.*, oe.IdOrdenTransporte, IF(e.CveStatus = 'F', e.Cantidad, 0) AS Entregados FROM EntregasArticulos e
    JOIN OrdenesTransporteEntregas oe ON oe.IdEntrega = e.Id;

DELIMITER //

CREATE OR REPLACE PROCEDURE OrdenesTransporte_ObtenerPorId(IN P_Id INT UNSIGNED)
BEGIN
    SELECT * FROM OrdenesTransporte WHERE Id = P_Id;
END //

-- Los Id 0 no filtran; un rango cuyo inicio es mayor que su fin no se aplica.
CREATE OR REPLACE PROCEDURE OrdenesTransporte_Obtener(IN P_IdSucursal INT UNSIGNED, IN P_IdVehiculo INT UNSIGNED, IN P_IdChofer INT UNSIGNED,
    IN P_KmInicial INT UNSIGNED, IN P_KmFinal INT UNSIGNED, IN P_FechaSalidaInicial DATETIME, IN P_FechaSalidaFinal DATETIME,
    IN P_FechaRetornoInicial DATETIME, IN P_FechaRetornoFinal DATETIME, IN P_CveStatus CHAR(1), IN P_Pagina INT UNSIGNED,
    IN P_Registros INT UNSIGNED)
BEGIN
    DECLARE v_Desde BIGINT UNSIGNED DEFAULT P_Pagina * P_Registros;
    DECLARE v_Filas BIGINT UNSIGNED DEFAULT IF(P_Registros = 0, 18446744073709551615, P_Registros);
    SELECT * FROM OrdenesTransporte
    WHERE (P_IdSucursal = 0 OR IdSucursal = P_IdSucursal)
        AND (P_IdVehiculo = 0 OR IdVehiculo = P_IdVehiculo)
        AND (P_IdChofer = 0 OR IdChofer = P_IdChofer)
        AND (P_KmInicial > P_KmFinal OR KmInicial BETWEEN P_KmInicial AND P_KmFinal)
        AND (P_FechaSalidaInicial > P_FechaSalidaFinal OR FechaSalida BETWEEN P_FechaSalidaInicial AND P_FechaSalidaFinal)
        AND (P_FechaRetornoInicial > P_FechaRetornoFinal OR FechaRetorno BETWEEN P_FechaRetornoInicial AND P_FechaRetornoFinal)
        AND CveStatus = P_CveStatus
    ORDER BY Id
    LIMIT v_Desde, v_Filas;
END //

CREATE OR REPLACE PROCEDURE OrdenesTransporte_ObtenerPorOrigen(IN P_CveOrigen CHAR(1), IN P_IdOrigen INT UNSIGNED)
BEGIN
    SELECT * FROM OrdenesTransporte WHERE Id IN (SELECT oe.IdOrdenTransporte FROM OrdenesTransporteEntregas oe
        JOIN Entregas e ON e.Id = oe.IdEntrega WHERE e.CveOrigen = P_CveOrigen AND e.IdOrigen = P_IdOrigen)
    ORDER BY Id;
END //

CREATE OR REPLACE PROCEDURE OrdenesTransporte_ObtenerEntregas(IN P_IdOrdenTransporte INT UNSIGNED)
BEGIN
    SELECT * FROM EntregasOrdenesTransporte WHERE IdOrdenTransporte = P_IdOrdenTransporte ORDER BY Id;
END //

CREATE OR REPLACE PROCEDURE OrdenesTransporte_ObtenerEntrega(IN P_IdOrdenTransporte INT UNSIGNED, IN P_IdEntrega INT UNSIGNED)
BEGIN
    SELECT * FROM EntregasOrdenesTransporte WHERE IdOrdenTransporte = P_IdOrdenTransporte AND Id = P_IdEntrega;
END //

-- Las entregas vigentes del origen con la orden de transporte no cancelada que las lleva (0 si ninguna).
CREATE OR REPLACE PROCEDURE Entregas_ObtenerConOrdenTransporte(IN P_CveOrigen CHAR(1), IN P_IdOrigen INT UNSIGNED)
BEGIN
    SELECT e.*, IFNULL(oe.IdOrdenTransporte, 0) AS IdOrdenTransporte FROM EntregasArticulos e
    LEFT JOIN OrdenesTransporteEntregas oe ON oe.IdEntrega = e.Id
        AND oe.IdOrdenTransporte IN (SELECT Id FROM OrdenesTransporte WHERE CveStatus <> 'C')
    WHERE e.CveOrigen = P_CveOrigen AND e.IdOrigen = P_IdOrigen AND e.CveStatus <> 'C' ORDER BY e.Id;
END //

CREATE OR REPLACE PROCEDURE OrdenesTransporte_Guardar(INOUT P_Id INT UNSIGNED, IN P_IdSucursal INT UNSIGNED, IN P_IdVehiculo INT UNSIGNED,
    IN P_IdChofer INT UNSIGNED, IN P_KmInicial INT UNSIGNED, IN P_KmFinal INT UNSIGNED, IN P_FechaSalida DATETIME,
    IN P_FechaRetorno DATETIME, IN P_Usuario INT UNSIGNED)
BEGIN
    IF P_Id = 0 THEN
        INSERT INTO OrdenesTransporte (IdSucursal, IdVehiculo, IdChofer, KmInicial, KmFinal, FechaSalida, FechaRetorno, CveStatus, ModificadoPor)
        VALUES (P_IdSucursal, P_IdVehiculo, P_IdChofer, P_KmInicial, P_KmFinal, P_FechaSalida, P_FechaRetorno, 'P', P_Usuario);
        SET P_Id = LAST_INSERT_ID();
    ELSE
        UPDATE OrdenesTransporte SET IdSucursal = P_IdSucursal, IdVehiculo = P_IdVehiculo, IdChofer = P_IdChofer,
            KmInicial = P_KmInicial, KmFinal = P_KmFinal, FechaSalida = P_FechaSalida, FechaRetorno = P_FechaRetorno,
            ModificadoPor = P_Usuario
        WHERE Id = P_Id;
    END IF;
END //

CREATE OR REPLACE PROCEDURE OrdenesTransporte_Status(IN P_Id INT UNSIGNED, IN P_CveStatus CHAR(1), IN P_Usuario INT UNSIGNED)
BEGIN
    UPDATE OrdenesTransporte SET CveStatus = P_CveStatus, ModificadoPor = P_Usuario WHERE Id = P_Id;
END //

CREATE OR REPLACE PROCEDURE OrdenesTransporte_Finalizar(IN P_Id INT UNSIGNED, IN P_KmFinal INT UNSIGNED, IN P_FechaRetorno DATETIME,
    IN P_Usuario INT UNSIGNED)
BEGIN
    UPDATE Entregas SET CveStatus = 'F', ModificadoPor = P_Usuario
    WHERE Id IN (SELECT IdEntrega FROM OrdenesTransporteEntregas WHERE IdOrdenTransporte = P_Id);
    UPDATE OrdenesTransporte SET CveStatus = 'F', KmFinal = P_KmFinal, FechaRetorno = P_FechaRetorno, ModificadoPor = P_Usuario
    WHERE Id = P_Id;
END //

CREATE OR REPLACE PROCEDURE OrdenesTransporte_AsignarEntrega(IN P_IdOrdenTransporte INT UNSIGNED, IN P_IdEntrega INT UNSIGNED,
    IN P_Usuario INT UNSIGNED)
BEGIN
    INSERT IGNORE INTO OrdenesTransporteEntregas (IdOrdenTransporte, IdEntrega, ModificadoPor)
    VALUES (P_IdOrdenTransporte, P_IdEntrega, P_Usuario);
END //

CREATE OR REPLACE PROCEDURE OrdenesTransporte_DesasignarEntrega(IN P_IdOrdenTransporte INT UNSIGNED, IN P_IdEntrega INT UNSIGNED,
    IN P_Usuario INT UNSIGNED)
BEGIN
    DELETE FROM OrdenesTransporteEntregas WHERE IdOrdenTransporte = P_IdOrdenTransporte AND IdEntrega = P_IdEntrega;
END //

DELIMITER ;
