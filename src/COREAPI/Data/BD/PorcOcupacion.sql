-- Esquema MariaDB del censo diario de camas: tablas, catálogo de turnos y procedimientos que llama la biblioteca.

CREATE TABLE Turnos (
    Id_Turno INT NOT NULL PRIMARY KEY,
    NomTurno VARCHAR(20) NOT NULL
);

INSERT INTO Turnos (Id_Turno, NomTurno) VALUES (1, 'Día'), (2, 'Tarde'), (3, 'Noche');

CREATE TABLE Ips (
    CodHabilitacion VARCHAR(20) NOT NULL PRIMARY KEY,
    NombreIps VARCHAR(200) NOT NULL,
    Direccion VARCHAR(200) NOT NULL,
    CoordX DECIMAL(12, 8) NOT NULL,
    CoordY DECIMAL(12, 8) NOT NULL,
    CodLocalidad SMALLINT NOT NULL,
    Localidad VARCHAR(100) NOT NULL,
    CodSubred SMALLINT NOT NULL,
    Subred VARCHAR(100) NOT NULL,
    CodTipoEntidad SMALLINT NOT NULL,
    TipoEntidad VARCHAR(100) NOT NULL,
    Activo BOOLEAN NOT NULL DEFAULT TRUE
);

CREATE TABLE TiposGrupoCama (
    TipoGrupo SMALLINT NOT NULL PRIMARY KEY,
    NomTipo VARCHAR(100) NOT NULL,
    EsUci BOOLEAN NOT NULL
);

CREATE TABLE GruposCamas (
    IdGrupoCama INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ModuleID INT NOT NULL DEFAULT 0,
    NomGrupo VARCHAR(100) NOT NULL,
    CodEse VARCHAR(20) NOT NULL DEFAULT '',
    CodEnt VARCHAR(20) NOT NULL DEFAULT '',
    CreatedByUser INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    TipoGrupo SMALLINT NOT NULL REFERENCES TiposGrupoCama (TipoGrupo),
    Activo BOOLEAN NOT NULL DEFAULT TRUE
);

CREATE TABLE CensoCamasMaestro (
    Id_CensoMaestro INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Id_Turno INT NOT NULL REFERENCES Turnos (Id_Turno),
    CodHabilitacion VARCHAR(20) NOT NULL REFERENCES Ips (CodHabilitacion),
    FechaCenso DATETIME NOT NULL,
    CamillasRetenidas INT NOT NULL,
    CamillasAislamiento INT NOT NULL,
    AislaPediatria INT NOT NULL,
    AislaAdultos INT NOT NULL,
    VentiHab SMALLINT NOT NULL,
    VentiOcup SMALLINT NOT NULL,
    VentiDisp SMALLINT NOT NULL,
    EquiposFS VARCHAR(500) NOT NULL,
    SalasCirugiaFS VARCHAR(500) NOT NULL,
    QuienReporta VARCHAR(200) NOT NULL,
    ModuleID INT NOT NULL,
    CodEse VARCHAR(20) NOT NULL,
    CodEnt VARCHAR(20) NOT NULL,
    CreatedByUser INT NOT NULL,
    UserApp VARCHAR(100) NOT NULL,
    CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE CensoCamas (
    Id_CensoCamas INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    IdCensoMaestro INT NOT NULL REFERENCES CensoCamasMaestro (Id_CensoMaestro),
    CodHabilitacion VARCHAR(20) NOT NULL,
    Id_Turno INT NOT NULL,
    ModuleID INT NOT NULL,
    IdGrupoCama INT NOT NULL REFERENCES GruposCamas (IdGrupoCama),
    CodEse VARCHAR(20) NOT NULL,
    CodEnt VARCHAR(20) NOT NULL,
    Camasdisponibles DECIMAL(10, 2) NOT NULL,
    CamasExpancion DECIMAL(10, 2) NOT NULL,
    Camasocupadas DECIMAL(10, 2) NOT NULL,
    CamasOcupCovid DECIMAL(10, 2) NOT NULL,
    CamasNoOcupadas DECIMAL(10, 2) NOT NULL,
    Sobrecupo DECIMAL(10, 2) NOT NULL,
    CamasDispCovid DECIMAL(10, 2) NOT NULL,
    Conversion BOOLEAN NOT NULL,
    CamasConvertida DECIMAL(10, 2) NOT NULL,
    CreatedByUser INT NOT NULL,
    CreatedDate DATETIME NOT NULL
);

CREATE TABLE Bitacora (
    IdBitacora INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Fecha DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    NombMetodo VARCHAR(200) NOT NULL,
    MensError TEXT NOT NULL,
    CadParVr TEXT NOT NULL,
    Usuario VARCHAR(100) NOT NULL
);

CREATE TABLE Aplicaciones (
    AplUser VARCHAR(100) NOT NULL PRIMARY KEY,
    AplPwdSha256 CHAR(64) NOT NULL,
    Activo BOOLEAN NOT NULL DEFAULT TRUE
);

CREATE TABLE CredencialesProveedor (
    AplUser VARCHAR(100) NOT NULL REFERENCES Aplicaciones (AplUser),
    CodProveed SMALLINT NOT NULL,
    Usuario VARCHAR(100) NOT NULL,
    Clave VARCHAR(200) NOT NULL,
    Url VARCHAR(500) NOT NULL,
    PRIMARY KEY (AplUser, CodProveed)
);

-- Cada grupo de cama de cada censo, con los datos de la IPS y los totales que dan las consultas de listas.
-- OrdenGrupo = 1: el último censo de la IPS que reporta el grupo; OrdenIps = 1: el último censo de la IPS.
CREATE VIEW vwCensoCamasGrupo AS
SELECT i.CodHabilitacion, i.NombreIps, i.Direccion, i.CoordX, i.CoordY, i.CodLocalidad, i.Localidad,
       t.Id_Turno AS CodTurno, t.NomTurno AS Turno, g.IdGrupoCama AS CodGrupoCama, g.NomGrupo AS GrupoCama,
       d.Camasdisponibles + d.CamasExpancion AS CamasFuncionales, d.Camasocupadas AS CamasOcupadasTotal,
       d.CamasOcupCovid AS CamasOcupadas_C19, d.CamasDispCovid AS CamasAsignadas_C19, d.CamasNoOcupadas AS CamasDisponibles,
       i.CodTipoEntidad, i.TipoEntidad, i.CodSubred, i.Subred, m.FechaCenso, tg.NomTipo AS ClasifCenso, tg.EsUci,
       m.Id_CensoMaestro,
       ROW_NUMBER() OVER (PARTITION BY i.CodHabilitacion, g.IdGrupoCama
                          ORDER BY DATE(m.FechaCenso) DESC, m.Id_Turno DESC, m.Id_CensoMaestro DESC) AS OrdenGrupo,
       DENSE_RANK() OVER (PARTITION BY i.CodHabilitacion
                          ORDER BY DATE(m.FechaCenso) DESC, m.Id_Turno DESC, m.Id_CensoMaestro DESC) AS OrdenIps
FROM CensoCamas d
JOIN CensoCamasMaestro m ON m.Id_CensoMaestro = d.IdCensoMaestro
JOIN Ips i ON i.CodHabilitacion = m.CodHabilitacion
JOIN Turnos t ON t.Id_Turno = m.Id_Turno
JOIN GruposCamas g ON g.IdGrupoCama = d.IdGrupoCama
JOIN TiposGrupoCama tg ON tg.TipoGrupo = g.TipoGrupo;

DELIMITER //

CREATE PROCEDURE spGrl_InsErrorA_Bitacora(IN bitNombMetodo VARCHAR(200), IN bitMensError TEXT, IN bitCadParVr TEXT, IN bitUsuario VARCHAR(100))
BEGIN
    INSERT INTO Bitacora (NombMetodo, MensError, CadParVr, Usuario) VALUES (bitNombMetodo, bitMensError, bitCadParVr, bitUsuario);
    SELECT LAST_INSERT_ID() AS IdBitacora;
END //

CREATE PROCEDURE spInzSMS_InsErrorBitacora(IN bitNombMetodo VARCHAR(200), IN bitMensError TEXT, IN bitCadParVr TEXT, IN bitUsuario VARCHAR(100))
BEGIN
    CALL spGrl_InsErrorA_Bitacora(bitNombMetodo, bitMensError, bitCadParVr, bitUsuario);
END //

CREATE PROCEDURE inzCensoCamas_ValidaCredenciales_X_App(IN aplUser VARCHAR(100), IN aplPwd VARCHAR(200))
BEGIN
    DECLARE valido BOOLEAN;
    SET valido = EXISTS(SELECT 1 FROM Aplicaciones a WHERE a.AplUser = aplUser AND a.AplPwdSha256 = SHA2(aplPwd, 256) AND a.Activo);
    SELECT valido;
END //

CREATE PROCEDURE inzSMS_ConsCredenciales_X_App(IN UserApp VARCHAR(100), IN CodProveed SMALLINT)
BEGIN
    SELECT c.Usuario, c.Clave, c.Url FROM CredencialesProveedor c WHERE c.AplUser = UserApp AND c.CodProveed = CodProveed;
END //

CREATE PROCEDURE inzCensoCamas_ValidaCodHabilitacionIPS(IN codHabilitacion VARCHAR(20))
BEGIN
    DECLARE valido BOOLEAN;
    SET valido = EXISTS(SELECT 1 FROM Ips i WHERE i.CodHabilitacion = codHabilitacion AND i.Activo);
    SELECT valido;
END //

CREATE PROCEDURE inzCensoCamas_ValidaGrupoCamaActivo(IN codGrupoCama INT)
BEGIN
    DECLARE valido BOOLEAN;
    SET valido = EXISTS(SELECT 1 FROM GruposCamas g WHERE g.IdGrupoCama = codGrupoCama AND g.Activo);
    SELECT valido;
END //

CREATE PROCEDURE inzCensoCamas_ValidarInsCensoDetalle(IN CodHabilitacion VARCHAR(20), IN IdGrupoCama INT, IN Camasdisponibles DECIMAL(10, 2),
    IN CamasExpancion DECIMAL(10, 2), IN Camasocupadas DECIMAL(10, 2), IN CamasOcupCovid DECIMAL(10, 2), IN CamasNoOcupadas DECIMAL(10, 2),
    IN Sobrecupo DECIMAL(10, 2), IN CamasDispCovid DECIMAL(10, 2), IN Conversion BOOLEAN, IN CamasConvertida DECIMAL(10, 2))
BEGIN
    DECLARE grupo VARCHAR(200);
    SET grupo = CONCAT('Grupo de cama ', IdGrupoCama, IFNULL(CONCAT(' (', (SELECT g.NomGrupo FROM GruposCamas g WHERE g.IdGrupoCama = IdGrupoCama), ')'), ''), ': ');
    SELECT CONCAT(
        IF(CamasOcupCovid > Camasocupadas, CONCAT(grupo, 'las camas ocupadas COVID superan las camas ocupadas.\n'), ''),
        IF(Camasocupadas + CamasNoOcupadas > Camasdisponibles + CamasExpancion + Sobrecupo,
           CONCAT(grupo, 'las camas ocupadas y no ocupadas superan las disponibles, de expansión y de sobrecupo.\n'), ''),
        IF(CamasDispCovid > Camasdisponibles + CamasExpancion, CONCAT(grupo, 'las camas asignadas COVID superan las disponibles y de expansión.\n'), ''),
        IF(CamasConvertida > 0 AND NOT Conversion, CONCAT(grupo, 'tiene camas convertidas sin conversión.\n'), '')) AS Respuesta;
END //

CREATE PROCEDURE inzCensoCamas_InsCensoMaestro(IN Id_Turno INT, IN CamillasRetenidas INT, IN CamillasAislamiento INT, IN EquiposFS VARCHAR(500),
    IN SalasCirugiaFS VARCHAR(500), IN QuienReporta VARCHAR(200), IN ModuleID INT, IN CodEse VARCHAR(20), IN CodEnt VARCHAR(20),
    IN CreatedByUser INT, IN FechaCenso DATETIME, IN AislaPediatria INT, IN AislaAdultos INT, IN CodHabilitacion VARCHAR(20),
    IN VentiHab SMALLINT, IN VentiOcup SMALLINT, IN VentiDisp SMALLINT, IN UserApp VARCHAR(100))
BEGIN
    DECLARE id INT;
    INSERT INTO CensoCamasMaestro (Id_Turno, CamillasRetenidas, CamillasAislamiento, EquiposFS, SalasCirugiaFS, QuienReporta, ModuleID, CodEse,
        CodEnt, CreatedByUser, FechaCenso, AislaPediatria, AislaAdultos, CodHabilitacion, VentiHab, VentiOcup, VentiDisp, UserApp)
    VALUES (Id_Turno, CamillasRetenidas, CamillasAislamiento, EquiposFS, SalasCirugiaFS, QuienReporta, ModuleID, CodEse,
        CodEnt, CreatedByUser, FechaCenso, AislaPediatria, AislaAdultos, CodHabilitacion, VentiHab, VentiOcup, VentiDisp, UserApp);
    SET id = LAST_INSERT_ID();
    SELECT id;
END //

CREATE PROCEDURE inzCensoCamas_InsCensoDetalle(IN IdCensoMaestro INT, IN CodHabilitacion VARCHAR(20), IN Id_Turno INT, IN ModuleID INT,
    IN IdGrupoCama INT, IN CodEse VARCHAR(20), IN CodEnt VARCHAR(20), IN Camasdisponibles DECIMAL(10, 2), IN CamasExpancion DECIMAL(10, 2),
    IN Camasocupadas DECIMAL(10, 2), IN CamasOcupCovid DECIMAL(10, 2), IN CamasNoOcupadas DECIMAL(10, 2), IN Sobrecupo DECIMAL(10, 2),
    IN CamasDispCovid DECIMAL(10, 2), IN Conversion BOOLEAN, IN CamasConvertida DECIMAL(10, 2), IN CreatedByUser INT, IN CreatedDate DATETIME)
BEGIN
    DECLARE id INT;
    INSERT INTO CensoCamas (IdCensoMaestro, CodHabilitacion, Id_Turno, ModuleID, IdGrupoCama, CodEse, CodEnt, Camasdisponibles, CamasExpancion,
        Camasocupadas, CamasOcupCovid, CamasNoOcupadas, Sobrecupo, CamasDispCovid, Conversion, CamasConvertida, CreatedByUser, CreatedDate)
    VALUES (IdCensoMaestro, CodHabilitacion, Id_Turno, ModuleID, IdGrupoCama, CodEse, CodEnt, Camasdisponibles, CamasExpancion,
        Camasocupadas, CamasOcupCovid, CamasNoOcupadas, Sobrecupo, CamasDispCovid, Conversion, CamasConvertida, CreatedByUser, CreatedDate);
    SET id = LAST_INSERT_ID();
    SELECT id;
END //

CREATE PROCEDURE inzCensoCamas_ConsCensoCamasMaestro(IN CodHabilitacion VARCHAR(20), IN FechaCenso DATETIME, IN CodTurno INT, IN UserApp VARCHAR(100))
BEGIN
    SELECT m.* FROM CensoCamasMaestro m
    WHERE m.CodHabilitacion = CodHabilitacion AND DATE(m.FechaCenso) = DATE(FechaCenso) AND m.Id_Turno = CodTurno
    ORDER BY m.Id_CensoMaestro DESC LIMIT 1;
END //

CREATE PROCEDURE inzCensoCamas_ConsCensoCamas(IN CodCensoMaestro INT)
BEGIN
    SELECT d.*, g.NomGrupo FROM CensoCamas d JOIN GruposCamas g ON g.IdGrupoCama = d.IdGrupoCama
    WHERE d.IdCensoMaestro = CodCensoMaestro ORDER BY d.Id_CensoCamas;
END //

CREATE PROCEDURE inzCensoCamas_ConsIpsMasDispGrpCama(IN CodGrupoCama INT, IN UserApp VARCHAR(100))
BEGIN
    SELECT v.* FROM vwCensoCamasGrupo v WHERE v.CodGrupoCama = CodGrupoCama AND v.OrdenGrupo = 1
    ORDER BY v.CamasDisponibles DESC, v.CodHabilitacion LIMIT 10;
END //

CREATE PROCEDURE inzCensoCamas_ConsIpsMenosDispGrpCama(IN CodGrupoCama INT, IN UserApp VARCHAR(100))
BEGIN
    SELECT v.* FROM vwCensoCamasGrupo v WHERE v.CodGrupoCama = CodGrupoCama AND v.OrdenGrupo = 1
    ORDER BY v.CamasDisponibles, v.CodHabilitacion LIMIT 10;
END //

CREATE PROCEDURE inzCensoCamas_ConsCensoCamasUciCtrl_DUES(IN UserApp VARCHAR(100))
BEGIN
    SELECT v.* FROM vwCensoCamasGrupo v WHERE v.EsUci AND v.OrdenIps = 1 ORDER BY v.CodHabilitacion, v.CodGrupoCama;
END //

CREATE PROCEDURE inzCensoCamas_ConsCensoCamasUciGral_DUES(IN UserApp VARCHAR(100))
BEGIN
    SELECT v.* FROM vwCensoCamasGrupo v WHERE v.EsUci
    ORDER BY v.FechaCenso DESC, v.Id_CensoMaestro DESC, v.CodGrupoCama;
END //

DELIMITER ;
