-- The tables of the BELTEREL CRM database (Microsoft SQL Server) that the data access layer and the mobile sync use.
-- Columns follow the models' [Table]/[Column] attributes and the SQL of the DAOs.

CREATE TABLE [Version] (
    [Version] int NOT NULL
)
GO

CREATE TABLE [AD] (
    [DSN] uniqueidentifier NOT NULL PRIMARY KEY,
    [AD_DSN] uniqueidentifier NULL,
    [firma] nvarchar(254) NULL,
    [idx_firma] nvarchar(254) NULL,
    [Anredekurz] nvarchar(50) NULL,
    [Briefanrede] nvarchar(200) NULL,
    [idx_name] nvarchar(254) NULL,
    [idx_name2] nvarchar(254) NULL,
    [stichwort] nvarchar(100) NULL,
    [stichwort2] nvarchar(100) NULL,
    [position] nvarchar(40) NULL,
    [email] nvarchar(254) NULL,
    [internet] nvarchar(254) NULL,
    [extra] nvarchar(254) NULL,
    [farchiv] bit NOT NULL DEFAULT 0,
    [achtung] bit NOT NULL DEFAULT 0,
    [suchname] nvarchar(50) NULL,
    [birthday] datetime NULL,
    [blz] nvarchar(8) NULL,
    [kontonr] nvarchar(20) NULL,
    [bank] nvarchar(40) NULL,
    [iban] nvarchar(34) NULL,
    [bic] nvarchar(11) NULL,
    [lcid] int NOT NULL DEFAULT 0,
    [MandateID] nvarchar(max) NULL,
    [Gruppe] nvarchar(max) NULL,
    [Straße] nvarchar(254) NULL,
    [ort] nvarchar(50) NULL,
    [land_plz] nvarchar(50) NULL,
    [land] nvarchar(100) NULL,
    [ortsteil] nvarchar(100) NULL,
    [postfach] nvarchar(30) NULL,
    [PF_PLZ] nvarchar(max) NULL,
    [anrede] nvarchar(40) NULL,
    [name] nvarchar(max) NULL,
    [Telefon] nvarchar(max) NULL,
    [Fax] nvarchar(max) NULL,
    [WeitEmail] nvarchar(max) NULL,
    [CREATOR_DSN] uniqueidentifier NULL,
    [NEU_BEN_DSN] uniqueidentifier NULL,
    [ÄN_Ben_DSN] uniqueidentifier NULL,
    [Touch] datetime NULL,
    [Angelegt] datetime NULL,
    [Kennung] nvarchar(max) NULL,
    [Notiz] nvarchar(max) NULL,
    [Acl] nvarchar(max) NULL
)
GO

CREATE TABLE [AKT] (
    [DSN] uniqueidentifier NOT NULL PRIMARY KEY,
    [AKT_DSN] uniqueidentifier NULL,
    [Subject] nvarchar(256) NULL,
    [Stichwort1] nvarchar(50) NULL,
    [Stichwort2] nvarchar(50) NULL,
    [Abteilung] int NOT NULL DEFAULT 0,
    [Art_Dsn] uniqueidentifier NULL,
    [AD_DSN] uniqueidentifier NULL,
    [AD_B_DSN] uniqueidentifier NULL,
    [Obj_DSN] uniqueidentifier NULL,
    [Projekte_DSN] uniqueidentifier NULL,
    [Verträge_DSN] uniqueidentifier NULL,
    [Akten_DSN] uniqueidentifier NULL,
    [ANF_DSN] uniqueidentifier NULL,
    [EMSK_DSN] uniqueidentifier NULL,
    [erledigt] bit NOT NULL DEFAULT 0,
    [datum] datetime NULL,
    [datum_bis] datetime NULL,
    [loeschdatum] datetime NULL,
    [vorlage] datetime NULL,
    [VOLLE_ADRESSE] bit NOT NULL DEFAULT 0,
    [priorität] int NOT NULL DEFAULT 0,
    [Ort] nvarchar(max) NULL,
    [Betrag] float NOT NULL DEFAULT 0,
    [KM] float NOT NULL DEFAULT 0,
    [FARCHIV] bit NOT NULL DEFAULT 0,
    [KURZEXPOSE] bit NOT NULL DEFAULT 0,
    [LangEXPOSE] bit NOT NULL DEFAULT 0,
    [mailto] nvarchar(max) NULL,
    [mailfrom] nvarchar(max) NULL,
    [from_ben_dsn] uniqueidentifier NULL,
    [cc] nvarchar(max) NULL,
    [bcc] nvarchar(max) NULL,
    [deferred_delivery_time] datetime NULL,
    [delivery_state] int NOT NULL DEFAULT 0,
    [message_id] nvarchar(max) NULL,
    [DATEI] nvarchar(max) NULL,
    [header] nvarchar(max) NULL,
    [blnterminserie] bit NOT NULL DEFAULT 0,
    [periodenintervall] int NOT NULL DEFAULT 0,
    [periodenart] int NOT NULL DEFAULT 0,
    [SUCHNAME] nvarchar(max) NULL,
    [CREATOR_DSN] uniqueidentifier NULL,
    [NEU_BEN_DSN] uniqueidentifier NULL,
    [ÄN_Ben_DSN] uniqueidentifier NULL,
    [Touch] datetime NULL,
    [Angelegt] datetime NULL,
    [Kennung] nvarchar(max) NULL,
    [Notiz] nvarchar(max) NULL,
    [Acl] nvarchar(max) NULL
)
GO

CREATE TABLE [AKTDET] (
    [DSN] uniqueidentifier NOT NULL PRIMARY KEY,
    [AKT_DSN] uniqueidentifier NULL,
    [Fldartop_DSN] uniqueidentifier NULL,
    [Eingabe] nvarchar(254) NULL,
    [von_str] nvarchar(max) NULL,
    [bis_str] nvarchar(max) NULL,
    [von_num] float NOT NULL DEFAULT 0,
    [bis_num] float NOT NULL DEFAULT 0,
    [LINK_DSN] uniqueidentifier NULL,
    [Acl] nvarchar(max) NULL,
    [Fldart_Dsn] uniqueidentifier NULL
)
GO

CREATE TABLE [AKTIVITÄTENARTEN] (
    [DSN] uniqueidentifier NOT NULL PRIMARY KEY,
    [Touch] datetime NULL,
    [Angelegt] datetime NULL,
    [name] nvarchar(50) NULL,
    [notiz] nvarchar(max) NULL,
    [default_views] nvarchar(max) NULL,
    [kurz] nvarchar(max) NULL,
    [aktiv] bit NOT NULL DEFAULT 0,
    [default_emsk_dsn] uniqueidentifier NULL,
    [OBJTRACKINGSTATUS] int NOT NULL DEFAULT 0,
    [PRIORITÄT] int NOT NULL DEFAULT 0,
    [BlnHinweisimKalender] bit NOT NULL DEFAULT 0,
    [PeriodenIntervall] int NOT NULL DEFAULT 0,
    [Periodenart] int NOT NULL DEFAULT 0,
    [kosten] float NOT NULL DEFAULT 0,
    [km] float NOT NULL DEFAULT 0,
    [vorlage] float NOT NULL DEFAULT 0,
    [minuten] float NOT NULL DEFAULT 0,
    [kalender] bit NOT NULL DEFAULT 0,
    [Ohne_Uhrzeit] bit NOT NULL DEFAULT 0,
    [ERLEDIGT] bit NOT NULL DEFAULT 0,
    [QUICKAKT] bit NOT NULL DEFAULT 0,
    [ADLOS] bit NOT NULL DEFAULT 0,
    [Backcolor] int NULL,
    [FontColor] int NULL
)
GO

CREATE TABLE [MKM] (
    [DSN] uniqueidentifier NOT NULL PRIMARY KEY,
    [merkmal] nvarchar(50) NULL,
    [KURZ] nvarchar(5) NULL,
    [AKTIV] bit NOT NULL DEFAULT 0,
    [GRUPPE] nvarchar(254) NULL,
    [Benutzer] nvarchar(50) NULL,
    [SORTIERUNG] nvarchar(10) NULL,
    [Notiz] nvarchar(max) NULL,
    [FontColor] int NULL,
    [BackColor] int NULL,
    [TOUCH] datetime NULL,
    [ANGELEGT] datetime NULL,
    [AD] bit NOT NULL DEFAULT 0,
    [ANF] bit NOT NULL DEFAULT 0,
    [OBJ] bit NOT NULL DEFAULT 0,
    [AKT] bit NOT NULL DEFAULT 0,
    [Details] bit NOT NULL DEFAULT 0,
    [Verträge] bit NOT NULL DEFAULT 0,
    [AKTEN] bit NOT NULL DEFAULT 0,
    [PROJEKTE] bit NOT NULL DEFAULT 0,
    [BUSINESSPROCESS] bit NOT NULL DEFAULT 0,
    [Link_dsn] uniqueidentifier NULL
)
GO

CREATE TABLE [BEN] (
    [DSN] uniqueidentifier NOT NULL PRIMARY KEY,
    [Touch] datetime NULL,
    [Angelegt] datetime NULL,
    [name] nvarchar(50) NULL,
    [titel] nvarchar(250) NULL,
    [Autotext] nvarchar(max) NULL,
    [login_name] nvarchar(50) NULL,
    [aktiv] bit NOT NULL DEFAULT 0,
    [chef] bit NOT NULL DEFAULT 0,
    [AD_DSN] uniqueidentifier NULL,
    [SCANART_DSN] uniqueidentifier NULL,
    [TERMINART_DSN] uniqueidentifier NULL,
    [FAXART_DSN] uniqueidentifier NULL,
    [PROFILE] nvarchar(250) NULL,
    [TelefonBuero] nvarchar(max) NULL,
    [TelefonFunk] nvarchar(250) NULL,
    [Fax] nvarchar(250) NULL,
    [Email] nvarchar(250) NULL,
    [ABTEILUNGS_NR] int NOT NULL DEFAULT 0,
    [Position] nvarchar(250) NULL,
    [Sonderinfo1] nvarchar(250) NULL,
    [Sonderinfo2] nvarchar(250) NULL,
    [Sonderinfo3] nvarchar(250) NULL,
    [SIGNATUR] nvarchar(max) NULL,
    [SIGNATUR_HTML] nvarchar(max) NULL,
    [ID] nvarchar(200) NULL,
    [STD_MKM1] uniqueidentifier NULL,
    [STD_MKM2] uniqueidentifier NULL,
    [STD_MKM3] uniqueidentifier NULL,
    [STD_MKM4] uniqueidentifier NULL,
    [STD_MKM5] uniqueidentifier NULL,
    [VOR_MKM1] uniqueidentifier NULL,
    [VOR_MKM2] uniqueidentifier NULL,
    [VOR_MKM3] uniqueidentifier NULL,
    [VOR_MKM4] uniqueidentifier NULL,
    [VOR_MKM5] uniqueidentifier NULL,
    [PALMPILOT_MKM1] uniqueidentifier NULL,
    [PALMPILOT_MKM2] uniqueidentifier NULL,
    [PALMPILOT_MKM3] uniqueidentifier NULL,
    [PALMPILOT_MKM4] uniqueidentifier NULL,
    [PALMPILOT_MKM5] uniqueidentifier NULL,
    [FVOR] int NOT NULL DEFAULT 0,
    [ZEILEN] int NOT NULL DEFAULT 0,
    [MODUL_I] bit NOT NULL DEFAULT 0,
    [MODUL_V] bit NOT NULL DEFAULT 0,
    [MODUL_G] bit NOT NULL DEFAULT 0,
    [MODUL_A] bit NOT NULL DEFAULT 0,
    [MODUL_H] bit NOT NULL DEFAULT 0,
    [MODUL_X] bit NOT NULL DEFAULT 0,
    [MODUL_O] bit NOT NULL DEFAULT 0,
    [MODUL_D] bit NOT NULL DEFAULT 0,
    [MODUL_R] bit NOT NULL DEFAULT 0,
    [MODUL_F] bit NOT NULL DEFAULT 0,
    [MODUL_N] bit NOT NULL DEFAULT 0,
    [MODUL_B] bit NOT NULL DEFAULT 0,
    [MODUL_S] bit NOT NULL DEFAULT 0,
    [MODUL_K] bit NOT NULL DEFAULT 0,
    [MODUL_E] bit NOT NULL DEFAULT 0,
    [FENSTER_CONNEX] bit NOT NULL DEFAULT 0,
    [aktualisieren] int NOT NULL DEFAULT 0,
    [WATCHOCR] bit NOT NULL DEFAULT 0,
    [DIENSTEADMIN] bit NOT NULL DEFAULT 0,
    [WATCHINDEXSERVER] bit NOT NULL DEFAULT 0,
    [WATCHCONNEX] bit NOT NULL DEFAULT 0,
    [WATCHNETSCAN] bit NOT NULL DEFAULT 0,
    [WATCHDAVID] bit NOT NULL DEFAULT 0,
    [FENSTER_FELDARTEN] bit NOT NULL DEFAULT 0,
    [FENSTER_IMPORT] bit NOT NULL DEFAULT 0,
    [GlobalChange] bit NOT NULL DEFAULT 0,
    [AllowDesignProcess] bit NOT NULL DEFAULT 0,
    [PAßWORT] nvarchar(max) NULL,
    [IsSystemUser] bit NOT NULL DEFAULT 0,
    [RECHTESCHABLONEN] nvarchar(max) NULL,
    [RECHTE_FENSTER] nvarchar(max) NULL
)
GO

CREATE TABLE [Gruppen] (
    [DSN] uniqueidentifier NOT NULL PRIMARY KEY,
    [GruppenName] nvarchar(max) NULL,
    [Notiz] nvarchar(max) NULL,
    [Mitglieder] nvarchar(max) NULL,
    [Touch] datetime NULL,
    [Angelegt] datetime NULL
)
GO

CREATE TABLE [STD] (
    [DSN] uniqueidentifier NOT NULL PRIMARY KEY,
    [WÄHRUNG] nvarchar(10) NULL,
    [LAND] nvarchar(10) NULL,
    [KENNUNG_AD] nvarchar(10) NULL,
    [ETEXTSYSTEM] int NOT NULL DEFAULT 0,
    [KENNUNG_ANF] nvarchar(10) NULL,
    [KENNUNG_OBJ] nvarchar(10) NULL,
    [KENNUNG_AKT] nvarchar(10) NULL,
    [KENNUNG_AKTEN] nvarchar(10) NULL,
    [KENNUNG_Verträge] nvarchar(10) NULL,
    [KENNUNG_ARCHIV] nvarchar(10) NULL,
    [KENNUNG_PROJEKTE] nvarchar(10) NULL,
    [MWST] real NOT NULL DEFAULT 0,
    [LANG_AB] real NOT NULL DEFAULT 0,
    [KURZ_AB] real NOT NULL DEFAULT 0,
    [LISTE_AB] real NOT NULL DEFAULT 0,
    [FIRMEN_NR] int NOT NULL DEFAULT 0,
    [ABTEILUNGEN] nvarchar(max) NULL,
    [ZICOM_NR] nvarchar(4) NULL,
    [KURZEXPOSESBUCHEN] bit NOT NULL DEFAULT 0,
    [LIZENZCODE] nvarchar(254) NULL,
    [ANREDE] nvarchar(max) NULL,
    [TITEL] nvarchar(max) NULL,
    [CALLBYCALL] nvarchar(max) NULL,
    [CALLBYCALLFAX] bit NOT NULL DEFAULT 0,
    [FIRMA_NAME] nvarchar(254) NULL,
    [FIRMA_ORT] nvarchar(254) NULL,
    [FIRMENCODE] int NOT NULL DEFAULT 0,
    [STDOLE] nvarchar(max) NULL,
    [IMMONET_BEN_ID] nvarchar(50) NULL,
    [IMMONET_PASSWORT] nvarchar(50) NULL,
    [IMMONET_PZPSERVER] nvarchar(254) NULL,
    [DIB_BEN_ID] nvarchar(50) NULL,
    [DIB_PASSWORT] nvarchar(50) NULL,
    [SCOUT_BEN_ID] nvarchar(50) NULL,
    [SCOUT_PASSWORT] nvarchar(50) NULL,
    [PG_BEN_ID] nvarchar(50) NULL,
    [PG_PASSWORT] nvarchar(50) NULL,
    [HE_BEN_ID] nvarchar(50) NULL,
    [HE_PASSWORT] nvarchar(50) NULL,
    [TIMEVON] nvarchar(50) NULL,
    [PRIORITAET] nvarchar(max) NULL,
    [AUTOTEXT] nvarchar(max) NULL,
    [blnKennungennichteditierbar] bit NOT NULL DEFAULT 0,
    [blnDateifeldNichtEditierbar] bit NOT NULL DEFAULT 0,
    [blnNurAdminDarfLoeschen] bit NOT NULL DEFAULT 0,
    [TOUCH] datetime NULL,
    [Firma1Name] nvarchar(250) NULL,
    [Firma1Zusatz] nvarchar(250) NULL,
    [Firma1Ort] nvarchar(250) NULL,
    [Firma1Strasse] nvarchar(250) NULL,
    [Firma1PLZ] nvarchar(250) NULL,
    [Firma1Postfach] nvarchar(250) NULL,
    [Firma1PFPLZ] nvarchar(250) NULL,
    [Firma1Telefon] nvarchar(250) NULL,
    [Firma1Fax] nvarchar(250) NULL,
    [Firma1Email] nvarchar(250) NULL,
    [Firma1Internet] nvarchar(250) NULL,
    [Firma1Oeffnungszeiten] nvarchar(250) NULL,
    [Firma1Bank] nvarchar(250) NULL,
    [Firma1BLZ] nvarchar(250) NULL,
    [Firma1Kontonummer] nvarchar(250) NULL,
    [Firma1Geschaeftsfuehrer1] nvarchar(250) NULL,
    [Firma1Geschaeftsfuehrer2] nvarchar(250) NULL,
    [Firma1Geschaeftsfuehrer3] nvarchar(250) NULL,
    [Firma1HRAmtsgericht] nvarchar(250) NULL,
    [Firma1HROrt] nvarchar(250) NULL,
    [Firma1HRNummer] nvarchar(250) NULL,
    [Firma1USTIdentNummer] nvarchar(250) NULL,
    [Firma1Logo1] nvarchar(250) NULL,
    [Firma1Logo2] nvarchar(250) NULL,
    [Firma1Logo3] nvarchar(250) NULL,
    [Firma1AbsenderzeileBrief] nvarchar(250) NULL,
    [Firma1AGBHinweis] nvarchar(250) NULL,
    [Firma1Sonderinfo1] nvarchar(250) NULL,
    [Firma1Sonderinfo2] nvarchar(250) NULL,
    [Firma1Sonderinfo3] nvarchar(250) NULL,
    [MMDateiKurz] nvarchar(50) NULL,
    [MMDateiLang] nvarchar(50) NULL,
    [smtp_server] nvarchar(250) NULL,
    [smtp_login] nvarchar(250) NULL,
    [smtp_password] nvarchar(250) NULL,
    [immoxml_anid] nvarchar(50) NULL,
    [WSEMAIL] nvarchar(100) NULL,
    [WSLOGOBANNER] nvarchar(max) NULL,
    [WSLOGOMENUE] nvarchar(max) NULL,
    [WSLOGOWILLKOMMEN] nvarchar(max) NULL,
    [WSWIRUEBERUNS] nvarchar(max) NULL,
    [WSHOME] nvarchar(max) NULL,
    [WSAKTUELL] nvarchar(max) NULL,
    [WSCSSDATEI] nvarchar(max) NULL,
    [WSTEXTBANNER] nvarchar(max) NULL,
    [WSTEXTIMPRESSUM] nvarchar(max) NULL,
    [COPYRIGHT] nvarchar(max) NULL,
    [SIGNATUR_HTML] nvarchar(max) NULL,
    [SIGNATUR] nvarchar(max) NULL,
    [Firma1LogoPortal] nvarchar(max) NULL,
    [PhoneCountryPrefix] nvarchar(5) NULL,
    [smtp_ssl] int NOT NULL DEFAULT 0,
    [Firma1Bic] nvarchar(15) NULL,
    [Firma1IBan] nvarchar(30) NULL
)
GO

CREATE TABLE [DETAILS] (
    [DSN] uniqueidentifier NOT NULL PRIMARY KEY,
    [AD_DSN] uniqueidentifier NULL,
    [Oberbegriff] nvarchar(max) NULL,
    [CREATOR_DSN] uniqueidentifier NULL,
    [NEU_BEN_DSN] uniqueidentifier NULL,
    [ÄN_Ben_DSN] uniqueidentifier NULL,
    [Touch] datetime NULL,
    [Angelegt] datetime NULL,
    [Kennung] nvarchar(max) NULL,
    [Notiz] nvarchar(max) NULL,
    [Acl] nvarchar(max) NULL
)
GO

CREATE TABLE [DETAILSDET] (
    [DSN] uniqueidentifier NOT NULL PRIMARY KEY,
    [DETAILS_DSN] uniqueidentifier NULL,
    [Fldartop_DSN] uniqueidentifier NULL,
    [Eingabe] nvarchar(254) NULL,
    [von_str] nvarchar(max) NULL,
    [bis_str] nvarchar(max) NULL,
    [von_num] float NOT NULL DEFAULT 0,
    [bis_num] float NOT NULL DEFAULT 0,
    [LINK_DSN] uniqueidentifier NULL,
    [Acl] nvarchar(max) NULL,
    [Fldart_Dsn] uniqueidentifier NULL
)
GO

CREATE TABLE [FLDART] (
    [DSN] uniqueidentifier NOT NULL PRIMARY KEY,
    [Kürzel] nvarchar(max) NULL,
    [NOTIZ] nvarchar(max) NULL,
    [AKTIV] bit NOT NULL DEFAULT 0,
    [Typ] int NOT NULL DEFAULT 0,
    [BEZEXTERN] nvarchar(max) NULL,
    [PLAUSIBILITÄT] nvarchar(max) NULL,
    [FORMATIERUNG] nvarchar(max) NULL,
    [INTERVALL] bit NOT NULL DEFAULT 0,
    [GEWICHTUNG] int NOT NULL DEFAULT 0,
    [GRUPPEN] nvarchar(max) NULL,
    [SELEKTIONSRELEVANT] bit NOT NULL DEFAULT 0,
    [SORTIERUNG] nvarchar(max) NULL,
    [FMUSS] bit NOT NULL DEFAULT 0,
    [OBJ] bit NOT NULL DEFAULT 0,
    [ANF] bit NOT NULL DEFAULT 0,
    [Details] bit NOT NULL DEFAULT 0,
    [Verträge] bit NOT NULL DEFAULT 0,
    [AKTEN] bit NOT NULL DEFAULT 0,
    [SELEKTION] bit NOT NULL DEFAULT 0,
    [AKT] bit NOT NULL DEFAULT 0,
    [PROJEKTE] bit NOT NULL DEFAULT 0,
    [INTERN] nvarchar(max) NULL,
    [EXPOSE] bit NOT NULL DEFAULT 0,
    [BLNKURZEXPOSE] bit NOT NULL DEFAULT 0,
    [BEZKURZEXPOSE] nvarchar(max) NULL,
    [OFFERTENAKT] bit NOT NULL DEFAULT 0,
    [VK] int NOT NULL DEFAULT 0,
    [EK] int NOT NULL DEFAULT 0
)
GO

CREATE TABLE [FLDARTOP] (
    [DSN] uniqueidentifier NOT NULL PRIMARY KEY,
    [FLDART_DSN] uniqueidentifier NULL,
    [BEZEICHNUNG] nvarchar(max) NULL,
    [WERT] nvarchar(max) NULL,
    [KURZ] nvarchar(max) NULL
)
GO

CREATE TABLE [EMSK] (
    [DSN] uniqueidentifier NOT NULL PRIMARY KEY,
    [NAME] nvarchar(max) NULL,
    [EART] int NOT NULL DEFAULT 0,
    [OBJEKT] bit NOT NULL DEFAULT 0,
    [INTERESSENT] bit NOT NULL DEFAULT 0,
    [Details] bit NOT NULL DEFAULT 0,
    [Verträge] bit NOT NULL DEFAULT 0,
    [AKTEN] bit NOT NULL DEFAULT 0,
    [AKT] bit NOT NULL DEFAULT 0,
    [PROJEKTE] bit NOT NULL DEFAULT 0,
    [TOUCH] datetime NULL,
    [ANGELEGT] datetime NULL,
    [lngFirmenNr] int NOT NULL DEFAULT 0,
    [GRUPPEN] nvarchar(max) NULL,
    [AKTIV] bit NOT NULL DEFAULT 0,
    [merge_targets] nvarchar(max) NULL,
    [ActiveState] bit NOT NULL DEFAULT 0,
    [NOTIZ] nvarchar(max) NULL,
    [VORBEL_NOTIZ] nvarchar(max) NULL
)
GO

CREATE TABLE [EMSKDET] (
    [DSN] uniqueidentifier NOT NULL PRIMARY KEY,
    [EMSK_DSN] uniqueidentifier NULL,
    [PFLICHTFELD] bit NOT NULL DEFAULT 0,
    [BACKCOLOR] int NULL,
    [FLDARTOP_FILTER] nvarchar(max) NULL,
    [QUICKSEL_ENABLED] bit NOT NULL DEFAULT 0,
    [DEFAULT_ACL] nvarchar(max) NULL,
    [Fldart_Dsn] uniqueidentifier NULL
)
GO

CREATE TABLE [BLOB] (
    [DSN] uniqueidentifier NOT NULL PRIMARY KEY,
    [strSourceFilename] nvarchar(max) NULL,
    [lngSize] bigint NOT NULL DEFAULT 0,
    [lngTyp] int NOT NULL DEFAULT 0,
    [strFullText] nvarchar(max) NULL,
    [strLinkTable] nvarchar(max) NULL,
    [uidLINK_DSN] uniqueidentifier NULL,
    [CHECKOUT_BEN_DSN] uniqueidentifier NULL,
    [dtmFileDate] datetime NULL,
    [blnFulltextIsUpToDate] bit NOT NULL DEFAULT 0,
    [mail_attachment] bit NOT NULL DEFAULT 0,
    [CID] nvarchar(max) NULL,
    [remoteLocation] nvarchar(1000) NULL,
    [hash] nvarchar(100) NULL,
    [Blob] image NULL
)
GO

CREATE TABLE [ContactType] (
    [DSN] uniqueidentifier NOT NULL PRIMARY KEY,
    [Preferred] int NOT NULL DEFAULT 0,
    [Telephone] bit NOT NULL DEFAULT 0,
    [EMail] bit NOT NULL DEFAULT 0,
    [Letter] bit NOT NULL DEFAULT 0,
    [Fax] bit NOT NULL DEFAULT 0,
    [AD_DSN] uniqueidentifier NULL
)
GO

CREATE TABLE [OBJ] (
    [DSN] uniqueidentifier NOT NULL PRIMARY KEY,
    [OBJ_DSN] uniqueidentifier NULL,
    [intern] nvarchar(max) NULL,
    [datei] nvarchar(max) NULL,
    [ad_anbieter_dsn] uniqueidentifier NULL,
    [ad_kollege_dsn] uniqueidentifier NULL,
    [emsk_dsn] uniqueidentifier NULL,
    [Aktiv] bit NOT NULL DEFAULT 0,
    [FArchiv] int NOT NULL DEFAULT 0,
    [Stichwort] nvarchar(max) NULL,
    [TEXTAUSSTATTUNG] nvarchar(max) NULL,
    [TEXTERSCHLIESSUNG] nvarchar(max) NULL,
    [TEXTBEBAUBARKEIT] nvarchar(max) NULL,
    [TEXTEXTRA1] nvarchar(max) NULL,
    [TEXTEXTRA2] nvarchar(max) NULL,
    [TEXTEXTRA3] nvarchar(max) NULL,
    [TEXTEXTRA4] nvarchar(max) NULL,
    [ADVERTISEMENT1] nvarchar(max) NULL,
    [ADVERTISEMENT2] nvarchar(max) NULL,
    [ADVERTISEMENT3] nvarchar(max) NULL,
    [ADVERTISEMENT4] nvarchar(max) NULL,
    [TEXTFREI] nvarchar(max) NULL,
    [TEXTLAGE] nvarchar(max) NULL,
    [TEXTOBJEKT] nvarchar(max) NULL,
    [PROVINFO] nvarchar(max) NULL,
    [EART] int NOT NULL DEFAULT 0,
    [PROV_ANB] nvarchar(max) NULL,
    [PROV_INT] nvarchar(max) NULL,
    [COMMISSIONFLAG] bit NOT NULL DEFAULT 0,
    [LATITUDE] float NOT NULL DEFAULT 0,
    [LONGITUDE] float NOT NULL DEFAULT 0,
    [PRIORITÄT] int NOT NULL DEFAULT 0,
    [ABTEILUNG] int NOT NULL DEFAULT 0,
    [CREATOR_DSN] uniqueidentifier NULL,
    [NEU_BEN_DSN] uniqueidentifier NULL,
    [ÄN_Ben_DSN] uniqueidentifier NULL,
    [Touch] datetime NULL,
    [Angelegt] datetime NULL,
    [Kennung] nvarchar(max) NULL,
    [Notiz] nvarchar(max) NULL,
    [Acl] nvarchar(max) NULL
)
GO

CREATE TABLE [OBJDET] (
    [DSN] uniqueidentifier NOT NULL PRIMARY KEY,
    [OBJ_DSN] uniqueidentifier NULL,
    [Fldartop_DSN] uniqueidentifier NULL,
    [Eingabe] nvarchar(254) NULL,
    [von_str] nvarchar(max) NULL,
    [bis_str] nvarchar(max) NULL,
    [von_num] float NOT NULL DEFAULT 0,
    [bis_num] float NOT NULL DEFAULT 0,
    [LINK_DSN] uniqueidentifier NULL,
    [Acl] nvarchar(max) NULL,
    [Fldart_Dsn] uniqueidentifier NULL
)
GO

CREATE TABLE [ANF] (
    [DSN] uniqueidentifier NOT NULL PRIMARY KEY,
    [EART] int NOT NULL DEFAULT 0,
    [ABTEILUNG] int NOT NULL DEFAULT 0,
    [AD_DSN] uniqueidentifier NULL,
    [AKTIV] bit NOT NULL DEFAULT 0,
    [FARCHIV] bit NOT NULL DEFAULT 0,
    [PRIORITÄT] int NOT NULL DEFAULT 0,
    [MANUELL] nvarchar(max) NULL,
    [PROSPECTHEADLINE] nvarchar(max) NULL,
    [SUCHNAME] nvarchar(max) NULL,
    [TRANSFER] bit NOT NULL DEFAULT 0,
    [EMSK_DSN] uniqueidentifier NULL,
    [CREATOR_DSN] uniqueidentifier NULL,
    [NEU_BEN_DSN] uniqueidentifier NULL,
    [ÄN_Ben_DSN] uniqueidentifier NULL,
    [Touch] datetime NULL,
    [Angelegt] datetime NULL,
    [Kennung] nvarchar(max) NULL,
    [Notiz] nvarchar(max) NULL,
    [Acl] nvarchar(max) NULL
)
GO

CREATE TABLE [ANFDET] (
    [DSN] uniqueidentifier NOT NULL PRIMARY KEY,
    [ANF_DSN] uniqueidentifier NULL,
    [FMUSS] bit NOT NULL DEFAULT 0,
    [GEWICHTUNG] int NOT NULL DEFAULT 0,
    [Fldartop_DSN] uniqueidentifier NULL,
    [Eingabe] nvarchar(254) NULL,
    [von_str] nvarchar(max) NULL,
    [bis_str] nvarchar(max) NULL,
    [von_num] float NOT NULL DEFAULT 0,
    [bis_num] float NOT NULL DEFAULT 0,
    [LINK_DSN] uniqueidentifier NULL,
    [Acl] nvarchar(max) NULL,
    [Fldart_Dsn] uniqueidentifier NULL
)
GO

CREATE TABLE [AKTEN] (
    [DSN] uniqueidentifier NOT NULL PRIMARY KEY,
    [RUBRUM] nvarchar(max) NULL,
    [FARCHIV] bit NOT NULL DEFAULT 0,
    [CREATOR_DSN] uniqueidentifier NULL,
    [NEU_BEN_DSN] uniqueidentifier NULL,
    [ÄN_Ben_DSN] uniqueidentifier NULL,
    [Touch] datetime NULL,
    [Angelegt] datetime NULL,
    [Kennung] nvarchar(max) NULL,
    [Notiz] nvarchar(max) NULL,
    [Acl] nvarchar(max) NULL
)
GO

CREATE TABLE [AKTENDET] (
    [DSN] uniqueidentifier NOT NULL PRIMARY KEY,
    [AKTEN_DSN] uniqueidentifier NULL,
    [Fldartop_DSN] uniqueidentifier NULL,
    [Eingabe] nvarchar(254) NULL,
    [von_str] nvarchar(max) NULL,
    [bis_str] nvarchar(max) NULL,
    [von_num] float NOT NULL DEFAULT 0,
    [bis_num] float NOT NULL DEFAULT 0,
    [LINK_DSN] uniqueidentifier NULL,
    [Acl] nvarchar(max) NULL,
    [Fldart_Dsn] uniqueidentifier NULL
)
GO

CREATE TABLE [PROJEKTE] (
    [DSN] uniqueidentifier NOT NULL PRIMARY KEY,
    [PROJEKTE_DSN] uniqueidentifier NULL,
    [Bezeichnung] nvarchar(256) NULL,
    [STICHWORT] nvarchar(max) NULL,
    [STICHWORT2] nvarchar(max) NULL,
    [EMSK_DSN] uniqueidentifier NULL,
    [FARCHIV] bit NOT NULL DEFAULT 0,
    [CREATOR_DSN] uniqueidentifier NULL,
    [NEU_BEN_DSN] uniqueidentifier NULL,
    [ÄN_Ben_DSN] uniqueidentifier NULL,
    [Touch] datetime NULL,
    [Angelegt] datetime NULL,
    [Kennung] nvarchar(max) NULL,
    [Notiz] nvarchar(max) NULL,
    [Acl] nvarchar(max) NULL
)
GO

CREATE TABLE [PROJEKTEDET] (
    [DSN] uniqueidentifier NOT NULL PRIMARY KEY,
    [PROJEKTE_DSN] uniqueidentifier NULL,
    [Fldartop_DSN] uniqueidentifier NULL,
    [Eingabe] nvarchar(254) NULL,
    [von_str] nvarchar(max) NULL,
    [bis_str] nvarchar(max) NULL,
    [von_num] float NOT NULL DEFAULT 0,
    [bis_num] float NOT NULL DEFAULT 0,
    [LINK_DSN] uniqueidentifier NULL,
    [Acl] nvarchar(max) NULL,
    [Fldart_Dsn] uniqueidentifier NULL
)
GO

CREATE TABLE [VERTRÄGE] (
    [DSN] uniqueidentifier NOT NULL PRIMARY KEY,
    [CREATOR_DSN] uniqueidentifier NULL,
    [NEU_BEN_DSN] uniqueidentifier NULL,
    [ÄN_Ben_DSN] uniqueidentifier NULL,
    [Touch] datetime NULL,
    [Angelegt] datetime NULL,
    [Kennung] nvarchar(max) NULL,
    [Notiz] nvarchar(max) NULL,
    [Acl] nvarchar(max) NULL
)
GO

CREATE TABLE [VERTRÄGEDET] (
    [DSN] uniqueidentifier NOT NULL PRIMARY KEY,
    [VERTRÄGE_DSN] uniqueidentifier NULL,
    [Fldartop_DSN] uniqueidentifier NULL,
    [Eingabe] nvarchar(254) NULL,
    [von_str] nvarchar(max) NULL,
    [bis_str] nvarchar(max) NULL,
    [von_num] float NOT NULL DEFAULT 0,
    [bis_num] float NOT NULL DEFAULT 0,
    [LINK_DSN] uniqueidentifier NULL,
    [Acl] nvarchar(max) NULL,
    [Fldart_Dsn] uniqueidentifier NULL
)
GO

CREATE TABLE [ACCOUNTS] (
    [DSN] uniqueidentifier NOT NULL PRIMARY KEY,
    [email] nvarchar(250) NULL,
    [login] nvarchar(max) NULL,
    [MailReplyTo] nvarchar(320) NULL,
    [weiterleitung_aktiv] tinyint NOT NULL DEFAULT 0,
    [autoreply_aktiv] tinyint NOT NULL DEFAULT 0,
    [port_pop] int NOT NULL DEFAULT 0,
    [port_smtp] int NOT NULL DEFAULT 0,
    [port_imap] int NOT NULL DEFAULT 0,
    [delete_after_days] int NOT NULL DEFAULT 0,
    [skip_mailservice] tinyint NOT NULL DEFAULT 0,
    [pop_before_smtp] tinyint NOT NULL DEFAULT 0,
    [enabled] tinyint NOT NULL DEFAULT 0,
    [smtp_ssl] int NOT NULL DEFAULT 0,
    [imap_ssl] int NOT NULL DEFAULT 0,
    [pop_ssl] int NOT NULL DEFAULT 0,
    [keep_popMails] tinyint NOT NULL DEFAULT 0,
    [default_acl] nvarchar(max) NULL,
    [imap_uidvalidity] int NOT NULL DEFAULT 0,
    [autoreply_end_date_enabled] tinyint NOT NULL DEFAULT 0,
    [imap_emails_mark_read] int NOT NULL DEFAULT 0,
    [trustServerCertificates] int NOT NULL DEFAULT 0,
    [IsDefault] tinyint NOT NULL DEFAULT 0,
    [default_mkm_dsnlist] nvarchar(max) NULL,
    [allow_public_use] tinyint NOT NULL DEFAULT 0,
    [default_owner_dsn] uniqueidentifier NULL,
    [default_art_dsn] uniqueidentifier NULL,
    [SignatureType] int NOT NULL DEFAULT 0,
    [failedLogins] int NOT NULL DEFAULT 0
)
GO

CREATE TABLE [AccountDeputies] (
    [DSN] uniqueidentifier NOT NULL PRIMARY KEY,
    [Account_DSN] uniqueidentifier NULL,
    [User_DSN] uniqueidentifier NULL
)
GO

CREATE TABLE [Signature] (
    [DSN] uniqueidentifier NOT NULL PRIMARY KEY,
    [Plain] nvarchar(max) NULL,
    [HTML] nvarchar(max) NULL,
    [LINK_DSN] uniqueidentifier NULL
)
GO

CREATE TABLE [ADMKM] (
    [DSN] uniqueidentifier NOT NULL PRIMARY KEY,
    [MKM_DSN] uniqueidentifier NULL,
    [LINK_DSN] uniqueidentifier NULL
)
GO

CREATE TABLE [AKTMKM] (
    [DSN] uniqueidentifier NOT NULL PRIMARY KEY,
    [MKM_DSN] uniqueidentifier NULL,
    [LINK_DSN] uniqueidentifier NULL,
    [erledigt] bit NOT NULL DEFAULT 0,
    [DATUM] datetime NULL,
    [DATUM_BIS] datetime NULL,
    [VORLAGE] datetime NULL,
    [LastReadTime] datetime NULL
)
GO

CREATE TABLE [DETAILSMKM] (
    [DSN] uniqueidentifier NOT NULL PRIMARY KEY,
    [MKM_DSN] uniqueidentifier NULL,
    [LINK_DSN] uniqueidentifier NULL
)
GO

CREATE TABLE [OBJMKM] (
    [DSN] uniqueidentifier NOT NULL PRIMARY KEY,
    [MKM_DSN] uniqueidentifier NULL,
    [LINK_DSN] uniqueidentifier NULL
)
GO

CREATE TABLE [ANFMKM] (
    [DSN] uniqueidentifier NOT NULL PRIMARY KEY,
    [MKM_DSN] uniqueidentifier NULL,
    [LINK_DSN] uniqueidentifier NULL
)
GO

CREATE TABLE [AKTENMKM] (
    [DSN] uniqueidentifier NOT NULL PRIMARY KEY,
    [MKM_DSN] uniqueidentifier NULL,
    [LINK_DSN] uniqueidentifier NULL
)
GO

CREATE TABLE [PROJEKTEMKM] (
    [DSN] uniqueidentifier NOT NULL PRIMARY KEY,
    [MKM_DSN] uniqueidentifier NULL,
    [LINK_DSN] uniqueidentifier NULL
)
GO

CREATE TABLE [VERTRÄGEMKM] (
    [DSN] uniqueidentifier NOT NULL PRIMARY KEY,
    [MKM_DSN] uniqueidentifier NULL,
    [LINK_DSN] uniqueidentifier NULL
)
GO

CREATE TABLE [INI] (
    [DSN] uniqueidentifier NULL,
    [Type] int NOT NULL DEFAULT 0,
    [Section] nvarchar(50) NULL,
    [Key] nvarchar(50) NULL,
    [Value] nvarchar(max) NULL,
    [BEN_DSN] uniqueidentifier NULL,
    [TOUCH] datetime NULL
)
GO

CREATE TABLE [PREFERENCE] (
    [dsn] uniqueidentifier NULL,
    [name] nvarchar(255) NULL,
    [value] nvarchar(max) NULL,
    [active] bit NOT NULL DEFAULT 1
)
GO

CREATE TABLE [USERPREFERENCE] (
    [dsn] uniqueidentifier NOT NULL PRIMARY KEY,
    [item_key] nvarchar(100) NULL,
    [item_value] ntext NULL,
    [user_dsn] uniqueidentifier NULL,
    [active] bit NOT NULL DEFAULT 1
)
GO

CREATE TABLE [DELLOG] (
    [DSN] uniqueidentifier NOT NULL PRIMARY KEY,
    [DEL_DSN] uniqueidentifier NULL,
    [TOUCH] datetime NULL,
    [TABELLE] nvarchar(50) NULL,
    [BEN_DSN] uniqueidentifier NULL
)
GO

CREATE TABLE [iCalEvent] (
    [DSN] uniqueidentifier NOT NULL PRIMARY KEY,
    [activityDsn] uniqueidentifier NULL,
    [BEN_DSN] uniqueidentifier NULL,
    [myParticipationStatus] int NOT NULL DEFAULT 2
)
GO

CREATE TABLE [iCalAttendee] (
    [DSN] uniqueidentifier NOT NULL PRIMARY KEY,
    [iCalEventDsn] uniqueidentifier NULL,
    [name] nvarchar(254) NULL,
    [email] nvarchar(254) NULL,
    [participationStatus] int NOT NULL DEFAULT 2,
    [isOrganizer] bit NOT NULL DEFAULT 0
)
GO

CREATE TABLE [TAPI] (
    [DSN] uniqueidentifier NOT NULL PRIMARY KEY,
    [AD_DSN] uniqueidentifier NULL,
    [NUMMER] nvarchar(100) NULL,
    [BEMERKUNG] nvarchar(200) NULL,
    [contactTypeDsn] uniqueidentifier NULL
)
GO
