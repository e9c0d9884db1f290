-- Catálogos de distribución (códigos postales, zonas, vehículos) y permisos de los empleados.
-- Listas: P_Registros = 0 devuelve todos los registros; si no, la página P_Pagina (desde 0) de ese tamaño.

CREATE TABLE IF NOT EXISTS Zonas (
    Id INT UNSIGNED NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Nombre VARCHAR(100) NOT NULL,
    CveStatus CHAR(1) NOT NULL DEFAULT 'A',
    ModificadoPor INT UNSIGNED NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS CodigosPostales (
    Id INT UNSIGNED NOT NULL AUTO_INCREMENT PRIMARY KEY,
    IdCiudad INT UNSIGNED NOT NULL,
    Colonia VARCHAR(100) NOT NULL,
    Codigo INT UNSIGNED NOT NULL,
    IdZona INT UNSIGNED NOT NULL,
    CveStatus CHAR(1) NOT NULL DEFAULT 'A',
    ModificadoPor INT UNSIGNED NOT NULL DEFAULT 0,
    INDEX (Codigo),
    INDEX (IdCiudad)
);

CREATE TABLE IF NOT EXISTS Vehiculos (
    Id INT UNSIGNED NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Placas VARCHAR(20) NOT NULL,
    CveStatus CHAR(1) NOT NULL DEFAULT 'A',
    ModificadoPor INT UNSIGNED NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS Permisos (
    IdEmpleado INT UNSIGNED NOT NULL,
    Permiso VARCHAR(50) NOT NULL,
    PRIMARY KEY (IdEmpleado, Permiso)
);

DELIMITER //

-- Códigos postales

CREATE OR REPLACE PROCEDURE CodigosPostales_ObtenerPorId(IN P_Id INT UNSIGNED)
BEGIN
    SELECT * FROM CodigosPostales WHERE Id = P_Id;
END //

CREATE OR REPLACE PROCEDURE CodigosPostales_ObtenerPorCodigo(IN P_CodigoPostal INT UNSIGNED)
BEGIN
    SELECT * FROM CodigosPostales WHERE Codigo = P_CodigoPostal ORDER BY CveStatus, Id;
END //

CREATE OR REPLACE PROCEDURE CodigosPostales_ObtenerPorCiudad(IN P_IdCiudad INT UNSIGNED, IN P_CveStatus CHAR(1))
BEGIN
    SELECT * FROM CodigosPostales WHERE IdCiudad = P_IdCiudad AND CveStatus = P_CveStatus ORDER BY Codigo, Colonia;
END //

CREATE OR REPLACE PROCEDURE CodigosPostales_Obtener(IN P_CveStatus CHAR(1), IN P_Pagina INT UNSIGNED, IN P_Registros INT UNSIGNED)
BEGIN
    DECLARE v_Desde BIGINT UNSIGNED DEFAULT P_Pagina * P_Registros;
    DECLARE v_Filas BIGINT UNSIGNED DEFAULT IF(P_Registros = 0, 18446744073709551615, P_Registros);
    SELECT * FROM CodigosPostales WHERE CveStatus = P_CveStatus ORDER BY Codigo, Colonia LIMIT v_Desde, v_Filas;
END //

CREATE OR REPLACE PROCEDURE CodigosPostales_Guardar(INOUT P_Id INT UNSIGNED, IN P_IdCiudad INT UNSIGNED, IN P_Colonia VARCHAR(100),
    IN P_CodigoPostal INT UNSIGNED, IN P_IdZona INT UNSIGNED, IN P_CveStatus CHAR(1), IN P_Usuario INT UNSIGNED)
BEGIN
    IF P_Id = 0 THEN
        INSERT INTO CodigosPostales (IdCiudad, Colonia, Codigo, IdZona, CveStatus, ModificadoPor)
        VALUES (P_IdCiudad, P_Colonia, P_CodigoPostal, P_IdZona, P_CveStatus, P_Usuario);
        SET P_Id = LAST_INSERT_ID();
    ELSE
        UPDATE CodigosPostales SET IdCiudad = P_IdCiudad, Colonia = P_Colonia, Codigo = P_CodigoPostal, IdZona = P_IdZona,
            CveStatus = P_CveStatus, ModificadoPor = P_Usuario
        WHERE Id = P_Id;
    END IF;
END //

CREATE OR REPLACE PROCEDURE CodigosPostales_Cancelar(IN P_Id INT UNSIGNED, IN P_Usuario INT UNSIGNED)
BEGIN
    UPDATE CodigosPostales SET CveStatus = 'C', ModificadoPor = P_Usuario WHERE Id = P_Id;
END //

-- Zonas

CREATE OR REPLACE PROCEDURE Zonas_ObtenerPorId(IN P_Id INT UNSIGNED)
BEGIN
    SELECT * FROM Zonas WHERE Id = P_Id;
END //

CREATE OR REPLACE PROCEDURE Zonas_ObtenerPorCodigo(IN P_Busqueda VARCHAR(100), IN P_CveStatus CHAR(1), IN P_Pagina INT UNSIGNED, IN P_Registros INT UNSIGNED)
BEGIN
    DECLARE v_Desde BIGINT UNSIGNED DEFAULT P_Pagina * P_Registros;
    DECLARE v_Filas BIGINT UNSIGNED DEFAULT IF(P_Registros = 0, 18446744073709551615, P_Registros);
    SELECT * FROM Zonas WHERE Nombre LIKE CONCAT('%', P_Busqueda, '%') AND CveStatus = P_CveStatus
    ORDER BY Nombre LIMIT v_Desde, v_Filas;
END //

CREATE OR REPLACE PROCEDURE Zonas_Obtener(IN P_CveStatus CHAR(1), IN P_Pagina INT UNSIGNED, IN P_Registros INT UNSIGNED)
BEGIN
    DECLARE v_Desde BIGINT UNSIGNED DEFAULT P_Pagina * P_Registros;
    DECLARE v_Filas BIGINT UNSIGNED DEFAULT IF(P_Registros = 0, 18446744073709551615, P_Registros);
    SELECT * FROM Zonas WHERE CveStatus = P_CveStatus ORDER BY Nombre LIMIT v_Desde, v_Filas;
END //

CREATE OR REPLACE PROCEDURE Zonas_Guardar(INOUT P_Id INT UNSIGNED, IN P_Nombre VARCHAR(100), IN P_CveStatus CHAR(1), IN P_Usuario INT UNSIGNED)
BEGIN
    IF P_Id = 0 THEN
        INSERT INTO Zonas (Nombre, CveStatus, ModificadoPor) VALUES (P_Nombre, P_CveStatus, P_Usuario);
        SET P_Id = LAST_INSERT_ID();
    ELSE
        UPDATE Zonas SET Nombre = P_Nombre, CveStatus = P_CveStatus, ModificadoPor = P_Usuario WHERE Id = P_Id;
    END IF;
END //

CREATE OR REPLACE PROCEDURE Zonas_Cancelar(IN P_Id INT UNSIGNED, IN P_Usuario INT UNSIGNED)
BEGIN
    UPDATE Zonas SET CveStatus = 'C', ModificadoPor = P_Usuario WHERE Id = P_Id;
END //

-- Vehículos

CREATE OR REPLACE PROCEDURE Vehiculos_ObtenerPorId(IN P_Id INT UNSIGNED)
BEGIN
    SELECT * FROM Vehiculos WHERE Id = P_Id;
END //

CREATE OR REPLACE PROCEDURE Vehiculos_Obtener(IN P_CveStatus CHAR(1), IN P_Pagina INT UNSIGNED, IN P_Registros INT UNSIGNED)
BEGIN
    DECLARE v_Desde BIGINT UNSIGNED DEFAULT P_Pagina * P_Registros;
    DECLARE v_Filas BIGINT UNSIGNED DEFAULT IF(P_Registros = 0, 18446744073709551615, P_Registros);
    SELECT * FROM Vehiculos WHERE CveStatus = P_CveStatus ORDER BY Placas LIMIT v_Desde, v_Filas;
END //

CREATE OR REPLACE PROCEDURE Vehiculos_Guardar(INOUT P_Id INT UNSIGNED, IN P_Placas VARCHAR(20), IN P_CveStatus CHAR(1), IN P_Usuario INT UNSIGNED)
BEGIN
    IF P_Id = 0 THEN
        INSERT INTO Vehiculos (Placas, CveStatus, ModificadoPor) VALUES (P_Placas, P_CveStatus, P_Usuario);
        SET P_Id = LAST_INSERT_ID();
    ELSE
        UPDATE Vehiculos SET Placas = P_Placas, CveStatus = P_CveStatus, ModificadoPor = P_Usuario WHERE Id = P_Id;
    END IF;
END //

CREATE OR REPLACE PROCEDURE Vehiculos_Cancelar(IN P_Id INT UNSIGNED, IN P_Usuario INT UNSIGNED)
BEGIN
    UPDATE Vehiculos SET CveStatus = 'C', ModificadoPor = P_Usuario WHERE Id = P_Id;
END //

-- Permisos

CREATE OR REPLACE PROCEDURE Permisos_ObtenerPorEmpleado(IN P_IdEmpleado INT UNSIGNED, IN P_Permiso VARCHAR(50))
BEGIN
    SELECT * FROM Permisos WHERE IdEmpleado = P_IdEmpleado AND Permiso = P_Permiso;
END //

DELIMITER ;
