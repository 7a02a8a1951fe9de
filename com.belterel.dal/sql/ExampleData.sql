-- Example data of the README: two users (anna, ben) with their sync characteristics, the administrator ffadmin that
-- the service logs in with when it runs on a BELTEREL path (company number 1), a few addresses and
-- appointments that carry them. Contacts sync by the user's PALMPILOT_MKM1 characteristic, appointments by VOR_MKM1.

INSERT INTO [Version] ([Version]) VALUES (400)
GO
INSERT INTO [STD] ([DSN], [FIRMEN_NR], [LAND], [KENNUNG_AD], [KENNUNG_AKT], [ANREDE], [TITEL], [FIRMA_NAME], [TOUCH])
VALUES ('5d000000-0000-0000-0000-000000000001', 1, 'DEU', 'AD', 'AKT',
        'Herr' + CHAR(9) + 'Herr' + CHAR(9) + 'Sehr geehrter Herr {TITEL}{NACHNAME},' + CHAR(10) +
        'Frau' + CHAR(9) + 'Frau' + CHAR(9) + 'Sehr geehrte Frau {TITEL}{NACHNAME},' + CHAR(10) +
        'Firma' + CHAR(9) + 'Firma' + CHAR(9) + 'Sehr geehrte Damen und Herren',
        'Dr.' + CHAR(10) + 'Prof.', 'Musterfirma GmbH', GETDATE())
GO

INSERT INTO [MKM] ([DSN], [merkmal], [KURZ], [AKTIV], [GRUPPE], [Benutzer], [AD], [AKT], [TOUCH], [ANGELEGT])
VALUES ('c0000000-0000-0000-0000-00000000a001', 'Mobil Anna', 'MA', 1, 'Mobil', NULL, 1, 0, GETDATE(), GETDATE())
GO
INSERT INTO [MKM] ([DSN], [merkmal], [KURZ], [AKTIV], [GRUPPE], [Benutzer], [AD], [AKT], [TOUCH], [ANGELEGT])
VALUES ('c0000000-0000-0000-0000-00000000a002', 'Termine Anna', 'TA', 1, 'Mobil', 'anna', 0, 1, GETDATE(), GETDATE())
GO
INSERT INTO [MKM] ([DSN], [merkmal], [KURZ], [AKTIV], [GRUPPE], [Benutzer], [AD], [AKT], [TOUCH], [ANGELEGT])
VALUES ('c0000000-0000-0000-0000-00000000b001', 'Mobil Ben', 'MB', 1, 'Mobil', NULL, 1, 0, GETDATE(), GETDATE())
GO
INSERT INTO [MKM] ([DSN], [merkmal], [KURZ], [AKTIV], [GRUPPE], [Benutzer], [AD], [AKT], [TOUCH], [ANGELEGT])
VALUES ('c0000000-0000-0000-0000-00000000b002', 'Termine Ben', 'TB', 1, 'Mobil', 'ben', 0, 1, GETDATE(), GETDATE())
GO

INSERT INTO [BEN] ([DSN], [name], [login_name], [aktiv], [Email], [PALMPILOT_MKM1], [VOR_MKM1], [TERMINART_DSN], [Touch], [Angelegt])
VALUES ('b0000000-0000-0000-0000-00000000000a', 'Anna Alt', 'anna', 1, 'anna@example.org',
        'c0000000-0000-0000-0000-00000000a001', 'c0000000-0000-0000-0000-00000000a002', '10000100-0000-0362-0011-00001B3B30F6', GETDATE(), GETDATE())
GO
INSERT INTO [BEN] ([DSN], [name], [login_name], [aktiv], [Email], [PALMPILOT_MKM1], [VOR_MKM1], [TERMINART_DSN], [Touch], [Angelegt])
VALUES ('b0000000-0000-0000-0000-00000000000b', 'Ben Berg', 'ben', 1, 'ben@example.org',
        'c0000000-0000-0000-0000-00000000b001', 'c0000000-0000-0000-0000-00000000b002', '10000100-0000-0362-0011-00001B3B30F6', GETDATE(), GETDATE())
GO
INSERT INTO [BEN] ([DSN], [name], [login_name], [aktiv], [chef], [Touch], [Angelegt])
VALUES ('b0000000-0000-0000-0000-0000000000ff', 'Administrator', 'ffadmin', 1, 1, GETDATE(), GETDATE())
GO
INSERT INTO [Gruppen] ([DSN], [GruppenName], [Mitglieder], [Touch], [Angelegt])
VALUES ('90000000-0000-0000-0000-000000000001', 'Vertrieb', '{B0000000-0000-0000-0000-00000000000A},{B0000000-0000-0000-0000-00000000000B}', GETDATE(), GETDATE())
GO

INSERT INTO [AKTIVITÄTENARTEN] ([DSN], [name], [kurz], [aktiv], [kalender], [Touch], [Angelegt])
VALUES ('10000100-0000-0362-0011-00001B3B30F6', 'Termin extern', 'TE', 1, 1, GETDATE(), GETDATE())
GO
INSERT INTO [AKTIVITÄTENARTEN] ([DSN], [name], [kurz], [aktiv], [kalender], [Touch], [Angelegt])
VALUES ('10000100-0000-0352-0011-00001B3B30F6', 'Termin intern', 'TI', 1, 1, GETDATE(), GETDATE())
GO

INSERT INTO [AD] ([DSN], [firma], [anrede], [Anredekurz], [name], [idx_name], [email], [Straße], [land_plz], [ort], [Telefon], [Kennung], [NEU_BEN_DSN], [Touch], [Angelegt])
VALUES ('ad000000-0000-0000-0000-000000000001', 'Bäckerei Korn', 'Herr', 'Herr', 'Karl Korn', 'Korn', 'karl@korn.example', 'Hauptstraße 1', '10115', 'Berlin',
        '+49(30)' + CHAR(9) + '1234567' + CHAR(9) + CHAR(10), 'AD 1', 'b0000000-0000-0000-0000-00000000000a', GETDATE(), GETDATE())
GO
INSERT INTO [AD] ([DSN], [firma], [anrede], [Anredekurz], [name], [idx_name], [email], [Straße], [land_plz], [ort], [Kennung], [NEU_BEN_DSN], [Touch], [Angelegt])
VALUES ('ad000000-0000-0000-0000-000000000002', '', 'Frau', 'Frau', 'Dr. Lena Lind', 'Lind', 'lena@lind.example', 'Seeweg 5', '20095', 'Hamburg',
        'AD 2', 'b0000000-0000-0000-0000-00000000000a', GETDATE(), GETDATE())
GO
INSERT INTO [AD] ([DSN], [firma], [anrede], [Anredekurz], [name], [idx_name], [email], [Straße], [land_plz], [ort], [Kennung], [NEU_BEN_DSN], [Touch], [Angelegt])
VALUES ('ad000000-0000-0000-0000-000000000003', 'Maler Mohn', 'Herr', 'Herr', 'Max Mohn', 'Mohn', 'max@mohn.example', 'Gartenweg 3', '80331', 'München',
        'AD 3', 'b0000000-0000-0000-0000-00000000000b', GETDATE(), GETDATE())
GO
INSERT INTO [ADMKM] ([DSN], [MKM_DSN], [LINK_DSN]) VALUES ('a1000000-0000-0000-0000-000000000001', 'c0000000-0000-0000-0000-00000000a001', 'ad000000-0000-0000-0000-000000000001')
GO
INSERT INTO [ADMKM] ([DSN], [MKM_DSN], [LINK_DSN]) VALUES ('a1000000-0000-0000-0000-000000000002', 'c0000000-0000-0000-0000-00000000a001', 'ad000000-0000-0000-0000-000000000002')
GO
INSERT INTO [ADMKM] ([DSN], [MKM_DSN], [LINK_DSN]) VALUES ('a1000000-0000-0000-0000-000000000003', 'c0000000-0000-0000-0000-00000000b001', 'ad000000-0000-0000-0000-000000000003')
GO

INSERT INTO [AKT] ([DSN], [Subject], [Art_Dsn], [AD_DSN], [datum], [datum_bis], [Ort], [Notiz], [Kennung], [NEU_BEN_DSN], [Touch], [Angelegt])
VALUES ('a0000000-0000-0000-0000-000000000001', 'Besprechung Korn', '10000100-0000-0362-0011-00001B3B30F6', 'ad000000-0000-0000-0000-000000000001',
        DATEADD(day, 2, GETDATE()), DATEADD(hour, 1, DATEADD(day, 2, GETDATE())), 'Berlin', 'Angebot mitbringen', 'AKT 1', 'b0000000-0000-0000-0000-00000000000a', GETDATE(), GETDATE())
GO
INSERT INTO [AKT] ([DSN], [Subject], [Art_Dsn], [AD_DSN], [datum], [datum_bis], [Ort], [Kennung], [NEU_BEN_DSN], [Touch], [Angelegt])
VALUES ('a0000000-0000-0000-0000-000000000002', 'Besichtigung Lind', '10000100-0000-0352-0011-00001B3B30F6', 'ad000000-0000-0000-0000-000000000002',
        DATEADD(day, 5, GETDATE()), DATEADD(hour, 2, DATEADD(day, 5, GETDATE())), 'Hamburg', 'AKT 2', 'b0000000-0000-0000-0000-00000000000a', GETDATE(), GETDATE())
GO
INSERT INTO [AKT] ([DSN], [Subject], [Art_Dsn], [AD_DSN], [datum], [datum_bis], [Ort], [Kennung], [NEU_BEN_DSN], [Touch], [Angelegt])
VALUES ('a0000000-0000-0000-0000-000000000003', 'Farbmuster Mohn', '10000100-0000-0362-0011-00001B3B30F6', 'ad000000-0000-0000-0000-000000000003',
        DATEADD(day, 1, GETDATE()), DATEADD(hour, 1, DATEADD(day, 1, GETDATE())), 'München', 'AKT 3', 'b0000000-0000-0000-0000-00000000000b', GETDATE(), GETDATE())
GO
INSERT INTO [AKTMKM] ([DSN], [MKM_DSN], [LINK_DSN]) VALUES ('a2000000-0000-0000-0000-000000000001', 'c0000000-0000-0000-0000-00000000a002', 'a0000000-0000-0000-0000-000000000001')
GO
INSERT INTO [AKTMKM] ([DSN], [MKM_DSN], [LINK_DSN]) VALUES ('a2000000-0000-0000-0000-000000000002', 'c0000000-0000-0000-0000-00000000a002', 'a0000000-0000-0000-0000-000000000002')
GO
INSERT INTO [AKTMKM] ([DSN], [MKM_DSN], [LINK_DSN]) VALUES ('a2000000-0000-0000-0000-000000000003', 'c0000000-0000-0000-0000-00000000b002', 'a0000000-0000-0000-0000-000000000003')
GO
