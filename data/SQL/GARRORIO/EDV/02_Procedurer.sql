-- EDV-procedurer. Koer efter Faelles\02_Procedurer.sql.

-- Gemmer en dimensionsmapning og registrerer plugin, server, kildedatabase og datasaet.
IF OBJECT_ID('dbo.System_GemDimensionsMapning') IS NOT NULL DROP PROCEDURE dbo.System_GemDimensionsMapning
GO
CREATE PROCEDURE dbo.System_GemDimensionsMapning
    @PluginNavn nvarchar(128),
    @ServerNavn nvarchar(256),
    @DatabaseNavn nvarchar(128),
    @DatasaetNavn nvarchar(256),
    @DatasaetVersion nvarchar(50),
    @OriginalDimensionsNavn nvarchar(256),
    @NytDimensionsNavn nvarchar(256),
    @ErKasseret bit,
    @ParentChildAntal nvarchar(20)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @PluginID int
    DECLARE @ServerID int
    DECLARE @KildeDatabaseID int
    DECLARE @KildeDatasaetID int
    DECLARE @Antal int
    SET @Antal = CAST(@ParentChildAntal AS int)

    IF NOT EXISTS (SELECT 1 FROM dbo.System_Plugins WHERE PluginNavn = @PluginNavn)
        INSERT INTO dbo.System_Plugins (PluginNavn, VisningsNavn) VALUES (@PluginNavn, @PluginNavn)
    SELECT @PluginID = PluginID FROM dbo.System_Plugins WHERE PluginNavn = @PluginNavn

    IF NOT EXISTS (SELECT 1 FROM dbo.System_Servere WHERE ServerNavn = @ServerNavn)
        INSERT INTO dbo.System_Servere (ServerNavn, WizardLogin, WizardPassword, ErWizardWindowsLogin) VALUES (@ServerNavn, N'', N'', 1)
    SELECT @ServerID = ServerID FROM dbo.System_Servere WHERE ServerNavn = @ServerNavn

    IF NOT EXISTS (SELECT 1 FROM dbo.System_KildeDatabaser WHERE ServerID = @ServerID AND DatabaseNavn = @DatabaseNavn)
        INSERT INTO dbo.System_KildeDatabaser (ServerID, DatabaseNavn) VALUES (@ServerID, @DatabaseNavn)
    SELECT @KildeDatabaseID = KildeDatabaseID FROM dbo.System_KildeDatabaser WHERE ServerID = @ServerID AND DatabaseNavn = @DatabaseNavn

    IF EXISTS (SELECT 1 FROM dbo.System_KildeDatasaets WHERE PluginID = @PluginID AND KildeDatabaseID = @KildeDatabaseID AND DatasaetNavn = @DatasaetNavn)
        UPDATE dbo.System_KildeDatasaets SET DatasaetVersion = @DatasaetVersion
        WHERE PluginID = @PluginID AND KildeDatabaseID = @KildeDatabaseID AND DatasaetNavn = @DatasaetNavn
    ELSE
        INSERT INTO dbo.System_KildeDatasaets (PluginID, KildeDatabaseID, DatasaetNavn, DatasaetVersion, DatasaetKode)
        VALUES (@PluginID, @KildeDatabaseID, @DatasaetNavn, @DatasaetVersion, N'')
    SELECT @KildeDatasaetID = KildeDatasaetID FROM dbo.System_KildeDatasaets
    WHERE PluginID = @PluginID AND KildeDatabaseID = @KildeDatabaseID AND DatasaetNavn = @DatasaetNavn

    IF EXISTS (SELECT 1 FROM dbo.System_DimensionsMapning WHERE KildeDatasaetID = @KildeDatasaetID AND OriginalDimensionsNavn = @OriginalDimensionsNavn)
        UPDATE dbo.System_DimensionsMapning
        SET NytDimensionsNavn = @NytDimensionsNavn, ErKasseret = @ErKasseret, ParentChildAntal = @Antal
        WHERE KildeDatasaetID = @KildeDatasaetID AND OriginalDimensionsNavn = @OriginalDimensionsNavn
    ELSE
        INSERT INTO dbo.System_DimensionsMapning (KildeDatasaetID, OriginalDimensionsNavn, NytDimensionsNavn, ErKasseret, ParentChildAntal)
        VALUES (@KildeDatasaetID, @OriginalDimensionsNavn, @NytDimensionsNavn, @ErKasseret, @Antal)
END
GO

-- Opretter linkserveren. Linkbrugerens login og password laeses fra flagene
-- LinkServerBruger og LinkServerPassword (tomme, naar de ikke er sat).
IF OBJECT_ID('dbo.System_GemLinkServer') IS NOT NULL DROP PROCEDURE dbo.System_GemLinkServer
GO
CREATE PROCEDURE dbo.System_GemLinkServer
    @RemoteServer nvarchar(128),
    @AnvendEgetLogin nvarchar(10) = N'0'
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @RemoteBruger nvarchar(128)
    DECLARE @RemotePassword nvarchar(128)
    SET @RemoteBruger = N''
    SET @RemotePassword = N''
    SELECT @RemoteBruger = FlagVarcharVaerdi FROM dbo.System_Flag WHERE FlagNavn = N'LinkServerBruger'
    SELECT @RemotePassword = FlagVarcharVaerdi FROM dbo.System_Flag WHERE FlagNavn = N'LinkServerPassword'

    IF NOT EXISTS (SELECT 1 FROM master.dbo.sysservers WHERE srvname = @RemoteServer)
        EXEC master.dbo.sp_addlinkedserver @server = @RemoteServer, @srvproduct = N'SQL Server'

    IF EXISTS (SELECT 1 WHERE @AnvendEgetLogin = N'1')
        EXEC master.dbo.sp_addlinkedsrvlogin @rmtsrvname = @RemoteServer, @useself = N'True'
    ELSE
        EXEC master.dbo.sp_addlinkedsrvlogin @rmtsrvname = @RemoteServer, @useself = N'False', @locallogin = NULL,
            @rmtuser = @RemoteBruger, @rmtpassword = @RemotePassword

    SELECT 0 AS Status, @RemoteBruger AS RemoteBruger, @RemotePassword AS RemotePassword
END
GO

-- Programpakker. Tomme datoer ('') gemmes som NULL.
IF OBJECT_ID('dbo.System_HentListProgramPakker') IS NOT NULL DROP PROCEDURE dbo.System_HentListProgramPakker
GO
CREATE PROCEDURE dbo.System_HentListProgramPakker
    @ProgramPakkeType nvarchar(50) = NULL,
    @ErNyPakke bit = NULL
AS
BEGIN
    SET NOCOUNT ON
    SELECT ProgramPakkeID, PluginNavn, ProgramPakkeNavn, ProgramPakkeType, ProgramPakkeVersion, VersionsType, OverordnetGARRORIOVersion,
        SenesteProduktionsVersion, FrigivetDato, ProgramPakkeVersionFilNavn, ProgramPakkeMappe, UdpakMappe, UdpakPrioritet,
        StatusHentet, StatusUdpakket, ErNyPakke, DatoNyPakke, StatusUdfoert, DatoUdfoert, StatusBeskrivelse
    FROM dbo.System_ProgramPakker
    WHERE (@ProgramPakkeType IS NULL OR ProgramPakkeType = @ProgramPakkeType)
      AND (@ErNyPakke IS NULL OR ErNyPakke = @ErNyPakke)
    ORDER BY UdpakPrioritet, ProgramPakkeID
END
GO

-- En kendt pakke (plugin, navn, type, version) beholder sin status; ellers indsaettes den.
IF OBJECT_ID('dbo.System_GemProgramPakker') IS NOT NULL DROP PROCEDURE dbo.System_GemProgramPakker
GO
CREATE PROCEDURE dbo.System_GemProgramPakker
    @PluginNavn nvarchar(128),
    @ProgramPakkeNavn nvarchar(256),
    @ProgramPakkeType nvarchar(50),
    @ProgramPakkeVersion nvarchar(50),
    @VersionsType nvarchar(50),
    @OverordnetGARRORIOVersion nvarchar(50),
    @SenesteProduktionsVersion bit,
    @FrigivetDato nvarchar(30),
    @ProgramPakkeVersionFilNavn nvarchar(256),
    @ProgramPakkeMappe nvarchar(512),
    @UdpakMappe nvarchar(512),
    @UdpakPrioritet int = 0,
    @StatusHentet int,
    @StatusUdpakket int,
    @ErNyPakke bit,
    @DatoNyPakke nvarchar(30),
    @StatusUdfoert int,
    @DatoUdfoert nvarchar(30),
    @StatusBeskrivelse nvarchar(max)
AS
BEGIN
    SET NOCOUNT ON
    IF EXISTS (SELECT 1 FROM dbo.System_ProgramPakker WHERE PluginNavn = @PluginNavn AND ProgramPakkeNavn = @ProgramPakkeNavn
               AND ProgramPakkeType = @ProgramPakkeType AND ProgramPakkeVersion = @ProgramPakkeVersion)
        UPDATE dbo.System_ProgramPakker
        SET VersionsType = @VersionsType, OverordnetGARRORIOVersion = @OverordnetGARRORIOVersion,
            SenesteProduktionsVersion = @SenesteProduktionsVersion, FrigivetDato = NULLIF(@FrigivetDato, N''),
            ProgramPakkeVersionFilNavn = @ProgramPakkeVersionFilNavn, ProgramPakkeMappe = @ProgramPakkeMappe,
            UdpakMappe = @UdpakMappe, UdpakPrioritet = @UdpakPrioritet
        WHERE PluginNavn = @PluginNavn AND ProgramPakkeNavn = @ProgramPakkeNavn
          AND ProgramPakkeType = @ProgramPakkeType AND ProgramPakkeVersion = @ProgramPakkeVersion
    ELSE
        INSERT INTO dbo.System_ProgramPakker (PluginNavn, ProgramPakkeNavn, ProgramPakkeType, ProgramPakkeVersion, VersionsType,
            OverordnetGARRORIOVersion, SenesteProduktionsVersion, FrigivetDato, ProgramPakkeVersionFilNavn, ProgramPakkeMappe, UdpakMappe,
            UdpakPrioritet, StatusHentet, StatusUdpakket, ErNyPakke, DatoNyPakke, StatusUdfoert, DatoUdfoert, StatusBeskrivelse)
        VALUES (@PluginNavn, @ProgramPakkeNavn, @ProgramPakkeType, @ProgramPakkeVersion, @VersionsType,
            @OverordnetGARRORIOVersion, @SenesteProduktionsVersion, NULLIF(@FrigivetDato, N''), @ProgramPakkeVersionFilNavn, @ProgramPakkeMappe, @UdpakMappe,
            @UdpakPrioritet, @StatusHentet, @StatusUdpakket, @ErNyPakke, NULLIF(@DatoNyPakke, N''), @StatusUdfoert, NULLIF(@DatoUdfoert, N''), @StatusBeskrivelse)
END
GO

IF OBJECT_ID('dbo.System_GemProgramPakkerStatus') IS NOT NULL DROP PROCEDURE dbo.System_GemProgramPakkerStatus
GO
CREATE PROCEDURE dbo.System_GemProgramPakkerStatus
    @ProgramPakkeID int,
    @StatusHentet int,
    @StatusUdpakket int,
    @ErNyPakke bit,
    @DatoNyPakke nvarchar(30),
    @StatusUdfoert int,
    @DatoUdfoert nvarchar(30),
    @StatusBeskrivelse nvarchar(max)
AS
BEGIN
    SET NOCOUNT ON
    UPDATE dbo.System_ProgramPakker
    SET StatusHentet = @StatusHentet, StatusUdpakket = @StatusUdpakket, ErNyPakke = @ErNyPakke, DatoNyPakke = NULLIF(@DatoNyPakke, N''),
        StatusUdfoert = @StatusUdfoert, DatoUdfoert = NULLIF(@DatoUdfoert, N''), StatusBeskrivelse = @StatusBeskrivelse
    WHERE ProgramPakkeID = @ProgramPakkeID
END
GO

IF OBJECT_ID('dbo.System_GemProgramPakkerLog') IS NOT NULL DROP PROCEDURE dbo.System_GemProgramPakkerLog
GO
CREATE PROCEDURE dbo.System_GemProgramPakkerLog
    @LogProgram nvarchar(128),
    @LogBatchNr nvarchar(128) = N'',
    @LogTilstand nvarchar(50) = N'',
    @PluginNavn nvarchar(128) = N'',
    @ProgramPakkeNavn nvarchar(256) = N'',
    @ProgramPakkeType nvarchar(50) = N'',
    @ProgramPakkeVersion nvarchar(50) = N'',
    @Beskrivelse nvarchar(max) = N'',
    @LogDatoTid nvarchar(30) = N''
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO dbo.System_ProgramPakkerLog (LogProgram, LogBatchNr, LogTilstand, PluginNavn, ProgramPakkeNavn, ProgramPakkeType,
        ProgramPakkeVersion, Beskrivelse, LogDatoTid)
    VALUES (@LogProgram, @LogBatchNr, @LogTilstand, @PluginNavn, @ProgramPakkeNavn, @ProgramPakkeType,
        @ProgramPakkeVersion, @Beskrivelse, NULLIF(@LogDatoTid, N''))
END
GO
