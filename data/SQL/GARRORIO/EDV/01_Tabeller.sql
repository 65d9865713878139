-- EDV-tabeller og EDV'ens startdata. Koer efter Faelles\01_Tabeller.sql.

IF NOT EXISTS (SELECT 1 FROM dbo.System_Datavarehus WHERE ErAktuelleDB = 1)
    INSERT INTO dbo.System_Datavarehus (DatavarehusNavn, DatavarehusTypeID, ErAktuelleDB) VALUES (N'', 1, 1)
GO

-- Dimensionsmapning pr. kildedatasaet; tomt NytDimensionsNavn = fravalgt dimension.
IF OBJECT_ID('dbo.System_DimensionsMapning') IS NULL
CREATE TABLE dbo.System_DimensionsMapning (
    DimensionsMapningID int IDENTITY(1,1) PRIMARY KEY,
    KildeDatasaetID int NOT NULL,
    OriginalDimensionsNavn nvarchar(256) NOT NULL,
    NytDimensionsNavn nvarchar(256) NOT NULL DEFAULT '',
    ErKasseret bit NOT NULL DEFAULT 0,
    ParentChildAntal int NOT NULL DEFAULT 0
)
GO

IF OBJECT_ID('dbo.System_ProgramPakker') IS NULL
CREATE TABLE dbo.System_ProgramPakker (
    ProgramPakkeID int IDENTITY(1,1) PRIMARY KEY,
    PluginNavn nvarchar(128) NOT NULL,
    ProgramPakkeNavn nvarchar(256) NOT NULL,
    ProgramPakkeType nvarchar(50) NOT NULL,
    ProgramPakkeVersion nvarchar(50) NOT NULL,
    VersionsType nvarchar(50) NOT NULL DEFAULT '',
    OverordnetGARRORIOVersion nvarchar(50) NOT NULL DEFAULT '',
    SenesteProduktionsVersion bit NOT NULL DEFAULT 0,
    FrigivetDato datetime NULL,
    ProgramPakkeVersionFilNavn nvarchar(256) NOT NULL DEFAULT '',
    ProgramPakkeMappe nvarchar(512) NOT NULL DEFAULT '',
    UdpakMappe nvarchar(512) NOT NULL DEFAULT '',
    UdpakPrioritet int NOT NULL DEFAULT 0,
    StatusHentet int NOT NULL DEFAULT 0,
    StatusUdpakket int NOT NULL DEFAULT 0,
    ErNyPakke bit NOT NULL DEFAULT 1,
    DatoNyPakke datetime NULL,
    StatusUdfoert int NOT NULL DEFAULT 0,
    DatoUdfoert datetime NULL,
    StatusBeskrivelse nvarchar(max) NOT NULL DEFAULT ''
)
GO

IF OBJECT_ID('dbo.System_ProgramPakkerLog') IS NULL
CREATE TABLE dbo.System_ProgramPakkerLog (
    LogID int IDENTITY(1,1) PRIMARY KEY,
    LogProgram nvarchar(128) NOT NULL,
    LogBatchNr nvarchar(128) NOT NULL DEFAULT '',
    LogTilstand nvarchar(50) NOT NULL DEFAULT '',
    PluginNavn nvarchar(128) NOT NULL DEFAULT '',
    ProgramPakkeNavn nvarchar(256) NOT NULL DEFAULT '',
    ProgramPakkeType nvarchar(50) NOT NULL DEFAULT '',
    ProgramPakkeVersion nvarchar(50) NOT NULL DEFAULT '',
    Beskrivelse nvarchar(max) NOT NULL DEFAULT '',
    LogDatoTid datetime NULL
)
GO

-- Flag som wizarden laeser, foer nogen har skrevet dem. 'opdatering_igang' laeses uden at vente paa den
-- opdatering, der holder raekken til sin transaktion slutter (den, som koerer dette script).
SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED
GO
IF NOT EXISTS (SELECT 1 FROM dbo.System_Flag WHERE FlagNavn = N'opdatering_igang')
    INSERT INTO dbo.System_Flag (FlagNavn, FlagVarcharVaerdi, FlagBitVaerdi) VALUES (N'opdatering_igang', N'0', 0)
GO
SET TRANSACTION ISOLATION LEVEL READ COMMITTED
GO
IF NOT EXISTS (SELECT 1 FROM dbo.System_Flag WHERE FlagNavn = N'NSVersion')
    INSERT INTO dbo.System_Flag (FlagNavn, FlagVarcharVaerdi, FlagBitVaerdi) VALUES (N'NSVersion', N'', 0)
GO
IF NOT EXISTS (SELECT 1 FROM dbo.System_Flag WHERE FlagNavn = N'Dimensionsdatatype')
    INSERT INTO dbo.System_Flag (FlagNavn, FlagVarcharVaerdi, FlagBitVaerdi) VALUES (N'Dimensionsdatatype', N'INT', 0)
GO
-- Servicebrugeren er kontoen, som SQL Server Agent (og dermed opdateringsjobbene) koerer under.
IF NOT EXISTS (SELECT 1 FROM dbo.System_Flag WHERE FlagNavn = N'ServiceBrugerNavn')
    INSERT INTO dbo.System_Flag (FlagNavn, FlagVarcharVaerdi, FlagBitVaerdi)
    SELECT N'ServiceBrugerNavn', service_account, 0 FROM sys.dm_server_services WHERE servicename LIKE N'SQL Server Agent%'
GO

-- Wizardens eget plugin (datamarten faar det via SQL_CREATE_LDVINTERNT_PLUGIN).
IF NOT EXISTS (SELECT 1 FROM dbo.System_Plugins WHERE PluginNavn = N'GARRORIOInternt')
    INSERT INTO dbo.System_Plugins (PluginNavn, VisningsNavn, [Version], UdgiverNavn, ErEksterntPlugin, ErDBInternt, ErSlettet)
    VALUES (N'GARRORIOInternt', N'GARRORIOInternt', N'', N'', 0, 1, 0)
GO
