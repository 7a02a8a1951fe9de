-- The data access tests' own data: two users, a group, basic settings, a characteristic each and one address.
INSERT INTO [Version] ([Version]) VALUES (400)
GO
INSERT INTO [STD] ([DSN], [LAND], [KENNUNG_AD], [ANREDE], [TITEL]) VALUES ('5d000000-0000-0000-0000-000000000001', 'DEU', 'AD',
  'Herr' + CHAR(9) + 'Herr' + CHAR(9) + 'Sehr geehrter Herr {TITEL}{NACHNAME},' + CHAR(10) + 'Frau' + CHAR(9) + 'Frau' + CHAR(9) + 'Sehr geehrte Frau {TITEL}{NACHNAME},', 'Dr.')
GO
INSERT INTO [MKM] ([DSN], [merkmal], [AKTIV], [Benutzer], [AD]) VALUES ('c0000000-0000-0000-0000-00000000a001', 'Mobil Anna', 1, 'anna', 1)
GO
INSERT INTO [MKM] ([DSN], [merkmal], [AKTIV], [Benutzer], [AD]) VALUES ('c0000000-0000-0000-0000-00000000b001', 'Mobil Ben', 1, 'ben', 1)
GO
INSERT INTO [BEN] ([DSN], [name], [login_name], [aktiv], [PALMPILOT_MKM1]) VALUES ('b0000000-0000-0000-0000-00000000000a', 'Anna Alt', 'anna', 1, 'c0000000-0000-0000-0000-00000000a001')
GO
INSERT INTO [BEN] ([DSN], [name], [login_name], [aktiv], [PALMPILOT_MKM1]) VALUES ('b0000000-0000-0000-0000-00000000000b', 'Ben Berg', 'ben', 1, 'c0000000-0000-0000-0000-00000000b001')
GO
INSERT INTO [Gruppen] ([DSN], [GruppenName], [Mitglieder]) VALUES ('90000000-0000-0000-0000-000000000001', 'Vertrieb', '{B0000000-0000-0000-0000-00000000000A}')
GO
INSERT INTO [AD] ([DSN], [firma], [anrede], [name], [idx_name], [email], [ort], [Kennung], [NEU_BEN_DSN], [Acl])
VALUES ('ad000000-0000-0000-0000-000000000001', 'Bäckerei Korn', 'Herr', 'Karl Korn', 'Korn', 'karl@korn.example', 'Berlin', 'AD 1', 'b0000000-0000-0000-0000-00000000000a',
        'U{B0000000-0000-0000-0000-00000000000A}X')
GO
INSERT INTO [ADMKM] ([DSN], [MKM_DSN], [LINK_DSN]) VALUES ('a1000000-0000-0000-0000-000000000001', 'c0000000-0000-0000-0000-00000000a001', 'ad000000-0000-0000-0000-000000000001')
GO
INSERT INTO [USERPREFERENCE] ([dsn], [item_key], [item_value], [user_dsn], [active])
VALUES ('e0000000-0000-0000-0000-000000000001', 'NETAPI.URL.INTERNAL', 'http://127.0.0.1:5005/api', '00000000-0000-0000-0000-000000000000', 1)
GO
INSERT INTO [AKTIVITÄTENARTEN] ([DSN], [name], [aktiv], [kalender]) VALUES ('10000100-0000-0362-0011-00001B3B30F6', 'Termin extern', 1, 1)
GO
INSERT INTO [AKTIVITÄTENARTEN] ([DSN], [name], [aktiv], [kalender]) VALUES ('10000100-0000-0352-0011-00001B3B30F6', 'Termin intern', 1, 1)
GO
