-- Datos de ejemplo: IPS de dos localidades y subredes, grupos de camas, una aplicación y su proveedor.

INSERT INTO Ips (CodHabilitacion, NombreIps, Direccion, CoordX, CoordY, CodLocalidad, Localidad, CodSubred, Subred, CodTipoEntidad, TipoEntidad, Activo) VALUES
    ('110010001001', 'Hospital Santa Clara', 'Carrera 14 B # 1-45 Sur', 4.58500000, -74.09800000, 14, 'Los Mártires', 2, 'Subred Centro Oriente', 1, 'Pública', TRUE),
    ('110010002002', 'Hospital La Victoria', 'Diagonal 39 Sur # 3-20 Este', 4.55400000, -74.08400000, 4, 'San Cristóbal', 2, 'Subred Centro Oriente', 1, 'Pública', TRUE),
    ('110010003003', 'Clínica del Norte', 'Calle 127 # 19-50', 4.70300000, -74.04900000, 1, 'Usaquén', 1, 'Subred Norte', 2, 'Privada', TRUE),
    ('110010004004', 'Clínica Cerrada', 'Calle 100 # 10-10', 4.68600000, -74.04500000, 1, 'Usaquén', 1, 'Subred Norte', 2, 'Privada', FALSE);

INSERT INTO TiposGrupoCama (TipoGrupo, NomTipo, EsUci) VALUES
    (1, 'Cuidado Intensivo', TRUE),
    (2, 'Hospitalización', FALSE);

INSERT INTO GruposCamas (IdGrupoCama, NomGrupo, TipoGrupo, Activo) VALUES
    (1, 'UCI Adultos', 1, TRUE),
    (2, 'UCI Pediátrica', 1, TRUE),
    (3, 'Hospitalización Adultos', 2, TRUE),
    (4, 'Cuidado Intermedio Neonatal', 1, FALSE);

INSERT INTO Aplicaciones (AplUser, AplPwdSha256, Activo) VALUES
    ('app_censo', SHA2('Clave*Censo2026', 256), TRUE);

INSERT INTO CredencialesProveedor (AplUser, CodProveed, Usuario, Clave, Url) VALUES
    ('app_censo', 1, 'censo_sms', 'Sms*Censo2026', 'https://sms.proveedor.example/api');
