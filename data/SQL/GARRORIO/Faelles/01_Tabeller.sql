-- Faelles systemtabeller i EDV og datamart. Kan koeres igen: en tabel oprettes kun, naar den mangler.

IF OBJECT_ID('dbo.System_Flag') IS NULL
CREATE TABLE dbo.System_Flag (
    FlagID int IDENTITY(1,1) PRIMARY KEY,
    FlagNavn nvarchar(128) NOT NULL,
    FlagVarcharVaerdi nvarchar(4000) NOT NULL DEFAULT '',
    FlagBitVaerdi bit NOT NULL DEFAULT 0
)
GO
-- Et flag slaas op paa sit navn, saa et opslag kun roerer sin egen raekke (ogsaa i en aeldre database).
IF NOT EXISTS (SELECT 1 FROM sys.indexes WHERE object_id = OBJECT_ID('dbo.System_Flag') AND name = N'UQ_System_Flag_FlagNavn')
    CREATE UNIQUE INDEX UQ_System_Flag_FlagNavn ON dbo.System_Flag (FlagNavn)
GO

IF OBJECT_ID('dbo.System_DatavarehusTyper') IS NULL
CREATE TABLE dbo.System_DatavarehusTyper (
    DatavarehusTypeID int PRIMARY KEY,
    DatavarehusTypeNavn nvarchar(50) NOT NULL,
    DatavarehusTypeBeskrivelse nvarchar(255) NOT NULL
)
GO

IF NOT EXISTS (SELECT 1 FROM dbo.System_DatavarehusTyper WHERE DatavarehusTypeID = 1)
    INSERT INTO dbo.System_DatavarehusTyper (DatavarehusTypeID, DatavarehusTypeNavn, DatavarehusTypeBeskrivelse)
    VALUES (1, N'EDV', N'Enterprise datavarehus')
GO

IF NOT EXISTS (SELECT 1 FROM dbo.System_DatavarehusTyper WHERE DatavarehusTypeID = 2)
    INSERT INTO dbo.System_DatavarehusTyper (DatavarehusTypeID, DatavarehusTypeNavn, DatavarehusTypeBeskrivelse)
    VALUES (2, N'Datamart', N'Datamart')
GO

-- Databasen selv (ErAktuelleDB = 1) og de databaser, den er knyttet til.
IF OBJECT_ID('dbo.System_Datavarehus') IS NULL
CREATE TABLE dbo.System_Datavarehus (
    DatavarehusID int IDENTITY(1,1) PRIMARY KEY,
    DatavarehusNavn nvarchar(128) NOT NULL,
    DatavarehusTypeID int NOT NULL,
    ErAktuelleDB bit NOT NULL DEFAULT 0
)
GO

IF OBJECT_ID('dbo.System_DatavarehusInfo') IS NULL
CREATE TABLE dbo.System_DatavarehusInfo (
    DatavarehusInfoID int IDENTITY(1,1) PRIMARY KEY,
    Institution nvarchar(1000) NOT NULL,
    Kontaktperson nvarchar(1000) NOT NULL,
    DriftAnsvarlig nvarchar(1000) NOT NULL,
    KontaktEmail nvarchar(1000) NOT NULL,
    KontaktMobil nvarchar(1000) NOT NULL,
    Hostingsleverandoer nvarchar(1000) NOT NULL,
    Formaal nvarchar(1000) NOT NULL,
    DatamartGUID nvarchar(50) NOT NULL,
    EdvGUID nvarchar(50) NOT NULL,
    DatavarehusType nvarchar(50) NOT NULL,
    Servernavn nvarchar(256) NOT NULL,
    DatamartDatabaseNavn nvarchar(128) NOT NULL,
    EdvDatabaseNavn nvarchar(128) NOT NULL
)
GO

IF OBJECT_ID('dbo.System_Plugins') IS NULL
CREATE TABLE dbo.System_Plugins (
    PluginID int IDENTITY(1,1) PRIMARY KEY,
    PluginNavn nvarchar(128) NOT NULL,
    VisningsNavn nvarchar(256) NOT NULL DEFAULT '',
    [Version] nvarchar(50) NOT NULL DEFAULT '',
    UdgiverNavn nvarchar(256) NOT NULL DEFAULT '',
    ErEksterntPlugin bit NOT NULL DEFAULT 0,
    ErDBInternt bit NOT NULL DEFAULT 0,
    ErSlettet bit NOT NULL DEFAULT 0
)
GO

IF OBJECT_ID('dbo.System_Moduler') IS NULL
CREATE TABLE dbo.System_Moduler (
    ModulID int IDENTITY(1,1) PRIMARY KEY,
    PluginID int NOT NULL,
    ModulNavn nvarchar(128) NOT NULL,
    VisningsNavn nvarchar(256) NOT NULL DEFAULT '',
    ModulVersion nvarchar(50) NOT NULL DEFAULT '',
    UdgiverNavn nvarchar(256) NOT NULL DEFAULT '',
    ErSlettet bit NOT NULL DEFAULT 0
)
GO

-- Kildeservere, -databaser og -datasaet.
IF OBJECT_ID('dbo.System_Servere') IS NULL
CREATE TABLE dbo.System_Servere (
    ServerID int IDENTITY(1,1) PRIMARY KEY,
    ServerNavn nvarchar(256) NOT NULL,
    WizardLogin nvarchar(128) NOT NULL DEFAULT '',
    WizardPassword nvarchar(max) NOT NULL DEFAULT '',
    ErWizardWindowsLogin bit NOT NULL DEFAULT 1
)
GO

IF OBJECT_ID('dbo.System_KildeDatabaser') IS NULL
CREATE TABLE dbo.System_KildeDatabaser (
    KildeDatabaseID int IDENTITY(1,1) PRIMARY KEY,
    ServerID int NOT NULL,
    DatabaseNavn nvarchar(128) NOT NULL
)
GO

IF OBJECT_ID('dbo.System_KildeDatasaets') IS NULL
CREATE TABLE dbo.System_KildeDatasaets (
    KildeDatasaetID int IDENTITY(1,1) PRIMARY KEY,
    PluginID int NOT NULL,
    KildeDatabaseID int NOT NULL,
    DatasaetNavn nvarchar(256) NOT NULL,
    DatasaetVersion nvarchar(50) NOT NULL DEFAULT '',
    DatasaetKode nvarchar(50) NOT NULL DEFAULT ''
)
GO

-- Navnet paa databasens opdateringsjob i SQL Server Agent.
IF OBJECT_ID('dbo.System_SQLAgentJob') IS NULL
CREATE TABLE dbo.System_SQLAgentJob (
    SQLAgentJobID int IDENTITY(1,1) PRIMARY KEY,
    JobNavn nvarchar(256) NOT NULL
)
GO

IF OBJECT_ID('dbo.System_DynamiskeDimensioner') IS NULL
CREATE TABLE dbo.System_DynamiskeDimensioner (
    DynamiskDimensionID int IDENTITY(1,1) PRIMARY KEY,
    NytDimensionsNavn nvarchar(256) NOT NULL,
    ErParentChild bit NOT NULL DEFAULT 0,
    DimensionsDatatype nvarchar(50) NOT NULL DEFAULT 'INT',
    ID_DimensionTable int NOT NULL DEFAULT 0,
    ErTilValgtRapporter bit NOT NULL DEFAULT 1,
    ErTilValgtKuber bit NOT NULL DEFAULT 1
)
GO
