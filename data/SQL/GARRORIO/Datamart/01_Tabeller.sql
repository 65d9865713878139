-- Datamart-tabeller og datamartens startdata. Koer efter Faelles\01_Tabeller.sql.

IF NOT EXISTS (SELECT 1 FROM dbo.System_Datavarehus WHERE ErAktuelleDB = 1)
    INSERT INTO dbo.System_Datavarehus (DatavarehusNavn, DatavarehusTypeID, ErAktuelleDB) VALUES (N'', 2, 1)
GO

-- Roller, brugere og deres tilknytning til pluginmoduler.
IF OBJECT_ID('dbo.System_Roller') IS NULL
CREATE TABLE dbo.System_Roller (
    RolleID int IDENTITY(1,1) PRIMARY KEY,
    RolleNavn nvarchar(128) NOT NULL
)
GO

IF OBJECT_ID('dbo.System_RolleModuler') IS NULL
CREATE TABLE dbo.System_RolleModuler (
    RolleModulID int IDENTITY(1,1) PRIMARY KEY,
    RolleID int NOT NULL,
    ModulID int NOT NULL
)
GO

IF OBJECT_ID('dbo.System_Brugere') IS NULL
CREATE TABLE dbo.System_Brugere (
    BrugerID int IDENTITY(1,1) PRIMARY KEY,
    [Login] nvarchar(256) NOT NULL,
    BrugerNavn nvarchar(256) NOT NULL DEFAULT '',
    ErWindowsBruger bit NOT NULL DEFAULT 0,
    ErWindowsGruppe bit NOT NULL DEFAULT 0
)
GO

IF OBJECT_ID('dbo.System_BrugerRoller') IS NULL
CREATE TABLE dbo.System_BrugerRoller (
    BrugerRolleID int IDENTITY(1,1) PRIMARY KEY,
    BrugerID int NOT NULL,
    RolleID int NOT NULL
)
GO

-- Hovedartsindeling (NS-kontoplan).
IF OBJECT_ID('dbo.System_Hovedarter') IS NULL
CREATE TABLE dbo.System_Hovedarter (
    HovedartID int IDENTITY(1,1) PRIMARY KEY,
    HovedartNavn nvarchar(256) NOT NULL,
    HovedartNr int NOT NULL,
    UnderartNavn nvarchar(256) NOT NULL DEFAULT '',
    UnderartNr int NOT NULL DEFAULT 0,
    FraKonto int NOT NULL DEFAULT 0,
    TilKonto int NOT NULL DEFAULT 0,
    ErAktiv int NOT NULL DEFAULT 1,
    TemplateNavn nvarchar(256) NOT NULL DEFAULT '',
    KontoplanVersion nvarchar(10) NOT NULL DEFAULT ''
)
GO

-- Front end (SSAS/SSRS) og deres opsaetning som noegle/vaerdi.
IF OBJECT_ID('dbo.System_FrontEnd') IS NULL
CREATE TABLE dbo.System_FrontEnd (
    FrontEndPakkeID int IDENTITY(1,1) PRIMARY KEY,
    FrontEnd nvarchar(50) NOT NULL,
    FrontEndServer nvarchar(256) NOT NULL DEFAULT '',
    FrontEndPakke nvarchar(256) NOT NULL DEFAULT '',
    FrontEndPakkeVersion nvarchar(50) NOT NULL DEFAULT '',
    FrontEndFolder nvarchar(512) NOT NULL DEFAULT '',
    SSASCube nvarchar(256) NOT NULL DEFAULT '',
    SSASCubeVersion nvarchar(50) NOT NULL DEFAULT ''
)
GO

IF OBJECT_ID('dbo.System_SSASInfo') IS NULL
CREATE TABLE dbo.System_SSASInfo (
    SSASInfoID int IDENTITY(1,1) PRIMARY KEY,
    Noegle nvarchar(256) NOT NULL,
    Vaerdi nvarchar(max) NOT NULL DEFAULT ''
)
GO

IF OBJECT_ID('dbo.System_SSRSInfo') IS NULL
CREATE TABLE dbo.System_SSRSInfo (
    SSRSInfoID int IDENTITY(1,1) PRIMARY KEY,
    Noegle nvarchar(256) NOT NULL,
    Vaerdi nvarchar(max) NOT NULL DEFAULT ''
)
GO

IF OBJECT_ID('dbo.System_SSRS_Logo') IS NULL
CREATE TABLE dbo.System_SSRS_Logo (
    LogoID int IDENTITY(1,1) PRIMARY KEY,
    LogoFilnavn varchar(256) NOT NULL,
    Logo varbinary(max) NULL
)
GO

IF OBJECT_ID('dbo.System_SSASCube') IS NULL
CREATE TABLE dbo.System_SSASCube (
    SSASCubeID int IDENTITY(1,1) PRIMARY KEY,
    PluginNavn nvarchar(128) NOT NULL,
    ModulNavn nvarchar(128) NOT NULL,
    Navn nvarchar(256) NOT NULL,
    Beskrivelse nvarchar(max) NOT NULL DEFAULT '',
    Perspectives nvarchar(max) NOT NULL DEFAULT '',
    Dimensions nvarchar(max) NOT NULL DEFAULT '',
    [Version] nvarchar(50) NOT NULL DEFAULT '',
    ErTilvalgt bit NOT NULL DEFAULT 0,
    ErTilvalgtStandard bit NOT NULL DEFAULT 0
)
GO

-- Installerede rapportversioner (laeses af rapportudrulningen).
IF OBJECT_ID('dbo.System_RapportVersioner') IS NULL
CREATE TABLE dbo.System_RapportVersioner (
    RapportVersionID int IDENTITY(1,1) PRIMARY KEY,
    RapportID nvarchar(128) NOT NULL,
    RapportVersion nvarchar(50) NOT NULL
)
GO

-- Rapporternes hovedoplysninger (rapporternes egen SQL laeser System_Info).
IF OBJECT_ID('dbo.System_Info') IS NULL
CREATE TABLE dbo.System_Info (
    ServerName nvarchar(256) NOT NULL DEFAULT '',
    InstansNavn nvarchar(128) NOT NULL DEFAULT '',
    DatamartNavn nvarchar(128) NOT NULL DEFAULT '',
    DatamartVersion nvarchar(50) NOT NULL DEFAULT '',
    DatamartHotfix nvarchar(50) NOT NULL DEFAULT '',
    DatamartOpdateret nvarchar(50) NOT NULL DEFAULT ''
)
GO

IF OBJECT_ID('dbo.System_WebScripts') IS NULL
CREATE TABLE dbo.System_WebScripts (
    ScriptID int IDENTITY(1,1) PRIMARY KEY,
    ScriptNavn nvarchar(256) NOT NULL,
    ScriptType nvarchar(50) NOT NULL,
    ScriptVaerdi nvarchar(max) NOT NULL
)
GO

-- Kubedatabasens measure groups pr. kube (DSVID: tabellen i data source view'et; Factless 'Y' faar ingen
-- dynamiske dimensioner). Udfyldes af kubepakkens SQL sammen med dens noegler i System_SSASInfo
-- (DataSourceModelName, BackupFilSti, BackupFilNavn); LorroLor laeser dem.
IF OBJECT_ID('dbo.System_SSASMeasureGroups') IS NULL
CREATE TABLE dbo.System_SSASMeasureGroups (
    SSASMeasureGroupID int IDENTITY(1,1) PRIMARY KEY,
    Navn nvarchar(256) NOT NULL,
    MeasureGroupID nvarchar(256) NOT NULL,
    DSVID nvarchar(256) NOT NULL,
    Drillthrough nvarchar(max) NOT NULL DEFAULT '',
    Factless nvarchar(1) NOT NULL DEFAULT 'N',
    PluginNavn nvarchar(128) NOT NULL
)
GO
