-- Faelles procedurer i EDV og datamart.

IF OBJECT_ID('dbo.System_HentFlag') IS NOT NULL DROP PROCEDURE dbo.System_HentFlag
GO
CREATE PROCEDURE dbo.System_HentFlag
    @Flag nvarchar(128)
AS
BEGIN
    SET NOCOUNT ON
    SELECT FlagNavn, FlagVarcharVaerdi, FlagBitVaerdi FROM dbo.System_Flag WHERE FlagNavn = @Flag
END
GO

-- NULL i @Vaerdi eller @BitVaerdi lader den gemte vaerdi staa.
IF OBJECT_ID('dbo.System_GemFlag') IS NOT NULL DROP PROCEDURE dbo.System_GemFlag
GO
CREATE PROCEDURE dbo.System_GemFlag
    @Flag nvarchar(128),
    @Vaerdi nvarchar(4000) = NULL,
    @BitVaerdi bit = NULL
AS
BEGIN
    SET NOCOUNT ON
    IF EXISTS (SELECT 1 FROM dbo.System_Flag WHERE FlagNavn = @Flag)
        UPDATE dbo.System_Flag
        SET FlagVarcharVaerdi = ISNULL(@Vaerdi, FlagVarcharVaerdi),
            FlagBitVaerdi = ISNULL(@BitVaerdi, FlagBitVaerdi)
        WHERE FlagNavn = @Flag
    ELSE
        INSERT INTO dbo.System_Flag (FlagNavn, FlagVarcharVaerdi, FlagBitVaerdi)
        VALUES (@Flag, ISNULL(@Vaerdi, N''), ISNULL(@BitVaerdi, 0))
END
GO

-- Databasens type; for en datamart ogsaa navnet paa dens EDV.
IF OBJECT_ID('dbo.System_HentDatavarehusType') IS NOT NULL DROP PROCEDURE dbo.System_HentDatavarehusType
GO
CREATE PROCEDURE dbo.System_HentDatavarehusType
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @EDVDatabase nvarchar(128)
    SET @EDVDatabase = N''
    SELECT @EDVDatabase = DatavarehusNavn FROM dbo.System_Datavarehus WHERE DatavarehusTypeID = 1
    SELECT T.DatavarehusTypeNavn, D.DatavarehusNavn, @EDVDatabase AS EDVDatabase
    FROM dbo.System_Datavarehus AS D
    INNER JOIN dbo.System_DatavarehusTyper AS T ON T.DatavarehusTypeID = D.DatavarehusTypeID
    WHERE D.ErAktuelleDB = 1
END
GO

IF OBJECT_ID('dbo.System_HentListDatavarehus') IS NOT NULL DROP PROCEDURE dbo.System_HentListDatavarehus
GO
CREATE PROCEDURE dbo.System_HentListDatavarehus
AS
BEGIN
    SET NOCOUNT ON
    SELECT D.DatavarehusID, D.DatavarehusNavn, D.DatavarehusTypeID, D.ErAktuelleDB, T.DatavarehusTypeNavn, T.DatavarehusTypeBeskrivelse
    FROM dbo.System_Datavarehus AS D
    INNER JOIN dbo.System_DatavarehusTyper AS T ON T.DatavarehusTypeID = D.DatavarehusTypeID
    ORDER BY D.DatavarehusID
END
GO

-- Registrerer en tilknyttet database (datamartens EDV eller EDV'ens datamart).
IF OBJECT_ID('dbo.System_GemDatavarehusMapning') IS NOT NULL DROP PROCEDURE dbo.System_GemDatavarehusMapning
GO
CREATE PROCEDURE dbo.System_GemDatavarehusMapning
    @DatavarehusNavn nvarchar(128),
    @DatavarehusTypeNavn nvarchar(50)
AS
BEGIN
    SET NOCOUNT ON
    IF NOT EXISTS (SELECT 1 FROM dbo.System_Datavarehus WHERE DatavarehusNavn = @DatavarehusNavn AND ErAktuelleDB = 0)
        INSERT INTO dbo.System_Datavarehus (DatavarehusNavn, DatavarehusTypeID, ErAktuelleDB)
        SELECT @DatavarehusNavn, DatavarehusTypeID, 0 FROM dbo.System_DatavarehusTyper WHERE DatavarehusTypeNavn = @DatavarehusTypeNavn
END
GO

-- Kontaktoplysninger; saetter ogsaa databasens eget navn og den tilknyttede database.
IF OBJECT_ID('dbo.System_GemDatavarehusInfo') IS NOT NULL DROP PROCEDURE dbo.System_GemDatavarehusInfo
GO
CREATE PROCEDURE dbo.System_GemDatavarehusInfo
    @Institution nvarchar(1000),
    @Kontaktperson nvarchar(1000),
    @DriftAnsvarlig nvarchar(1000),
    @KontaktEmail nvarchar(1000),
    @KontaktMobil nvarchar(1000),
    @Hostingsleverandoer nvarchar(1000),
    @Formaal nvarchar(1000),
    @DatamartGUID nvarchar(50),
    @EdvGUID nvarchar(50),
    @DatavarehusType nvarchar(50),
    @Servernavn nvarchar(256),
    @DatamartDatabaseNavn nvarchar(128),
    @EdvDatabaseNavn nvarchar(128)
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM dbo.System_DatavarehusInfo
    INSERT INTO dbo.System_DatavarehusInfo (Institution, Kontaktperson, DriftAnsvarlig, KontaktEmail, KontaktMobil, Hostingsleverandoer,
        Formaal, DatamartGUID, EdvGUID, DatavarehusType, Servernavn, DatamartDatabaseNavn, EdvDatabaseNavn)
    VALUES (@Institution, @Kontaktperson, @DriftAnsvarlig, @KontaktEmail, @KontaktMobil, @Hostingsleverandoer,
        @Formaal, @DatamartGUID, @EdvGUID, @DatavarehusType, @Servernavn, @DatamartDatabaseNavn, @EdvDatabaseNavn)

    DECLARE @EgetNavn nvarchar(128)
    DECLARE @AndetNavn nvarchar(128)
    DECLARE @AndenTypeID int
    SET @EgetNavn = CASE WHEN @DatavarehusType = N'EDV' THEN @EdvDatabaseNavn ELSE @DatamartDatabaseNavn END
    SET @AndetNavn = CASE WHEN @DatavarehusType = N'EDV' THEN @DatamartDatabaseNavn ELSE @EdvDatabaseNavn END
    SET @AndenTypeID = CASE WHEN @DatavarehusType = N'EDV' THEN 2 ELSE 1 END

    UPDATE dbo.System_Datavarehus SET DatavarehusNavn = @EgetNavn WHERE ErAktuelleDB = 1
    IF NOT EXISTS (SELECT 1 FROM dbo.System_Datavarehus WHERE DatavarehusNavn = @AndetNavn AND ErAktuelleDB = 0)
        INSERT INTO dbo.System_Datavarehus (DatavarehusNavn, DatavarehusTypeID, ErAktuelleDB)
        VALUES (@AndetNavn, @AndenTypeID, 0)
END
GO

-- En raekke pr. datasaet og modul: plugins, servere, kildedatabaser og datasaet.
IF OBJECT_ID('dbo.System_HentDatabaseInfo') IS NOT NULL DROP PROCEDURE dbo.System_HentDatabaseInfo
GO
CREATE PROCEDURE dbo.System_HentDatabaseInfo
AS
BEGIN
    SET NOCOUNT ON
    SELECT CAST(NULL AS datetime) AS Opdateringsdato,
        S.ServerNavn AS [Server],
        KD.DatabaseNavn AS KildeDatabase,
        P.PluginNavn AS [Plugin],
        M.ModulNavn AS Modul,
        DS.DatasaetNavn AS Datasaet
    FROM dbo.System_KildeDatasaets AS DS
    INNER JOIN dbo.System_KildeDatabaser AS KD ON KD.KildeDatabaseID = DS.KildeDatabaseID
    INNER JOIN dbo.System_Servere AS S ON S.ServerID = KD.ServerID
    INNER JOIN dbo.System_Plugins AS P ON P.PluginID = DS.PluginID
    LEFT JOIN dbo.System_Moduler AS M ON M.PluginID = P.PluginID AND M.ErSlettet = 0
    WHERE P.ErSlettet = 0
    ORDER BY P.PluginNavn, M.ModulNavn, S.ServerNavn, KD.DatabaseNavn, DS.DatasaetNavn
END
GO

-- Registrerer opdateringsjobbets navn; uden navn er der intet at registrere.
IF OBJECT_ID('dbo.System_DanSQLAgentJob') IS NOT NULL DROP PROCEDURE dbo.System_DanSQLAgentJob
GO
CREATE PROCEDURE dbo.System_DanSQLAgentJob
    @JobNavn nvarchar(256) = NULL
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM dbo.System_SQLAgentJob WHERE @JobNavn IS NOT NULL
    INSERT INTO dbo.System_SQLAgentJob (JobNavn) SELECT @JobNavn WHERE @JobNavn IS NOT NULL
END
GO

-- Resultatsaet 0: antal registrerede job. Resultatsaet 1: jobnavnet (det gemte,
-- ellers "Datavarehus opdateringsjob: " efterfulgt af databasens navn).
IF OBJECT_ID('dbo.System_HentSQLAgentJob') IS NOT NULL DROP PROCEDURE dbo.System_HentSQLAgentJob
GO
CREATE PROCEDURE dbo.System_HentSQLAgentJob
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @JobNavn nvarchar(256)
    SET @JobNavn = REPLACE(N'Datavarehus opdateringsjob: #', N'#', DB_NAME())
    SELECT @JobNavn = JobNavn FROM dbo.System_SQLAgentJob
    SELECT COUNT(*) AS AntalJob FROM dbo.System_SQLAgentJob
    SELECT @JobNavn AS JobNavn
END
GO
