-- Datamart-procedurer. Koer efter Faelles\02_Procedurer.sql.

-- Wizardens valg. Pluginets moduler markeres slettet og dets datasaet fjernes;
-- wizarden gemmer de valgte moduler og datasaet igen lige efter.
IF OBJECT_ID('dbo.System_GemPlugin') IS NOT NULL DROP PROCEDURE dbo.System_GemPlugin
GO
CREATE PROCEDURE dbo.System_GemPlugin
    @PluginNavn nvarchar(128),
    @VisningsNavn nvarchar(256),
    @Version nvarchar(50),
    @UdgiverNavn nvarchar(256),
    @ErEksterntPlugin bit
AS
BEGIN
    SET NOCOUNT ON
    IF EXISTS (SELECT 1 FROM dbo.System_Plugins WHERE PluginNavn = @PluginNavn)
        UPDATE dbo.System_Plugins
        SET VisningsNavn = @VisningsNavn, [Version] = @Version, UdgiverNavn = @UdgiverNavn, ErEksterntPlugin = @ErEksterntPlugin, ErSlettet = 0
        WHERE PluginNavn = @PluginNavn
    ELSE
        INSERT INTO dbo.System_Plugins (PluginNavn, VisningsNavn, [Version], UdgiverNavn, ErEksterntPlugin, ErDBInternt, ErSlettet)
        VALUES (@PluginNavn, @VisningsNavn, @Version, @UdgiverNavn, @ErEksterntPlugin, 0, 0)

    DECLARE @PluginID int
    SELECT @PluginID = PluginID FROM dbo.System_Plugins WHERE PluginNavn = @PluginNavn
    UPDATE dbo.System_Moduler SET ErSlettet = 1 WHERE PluginID = @PluginID
    DELETE FROM dbo.System_KildeDatasaets WHERE PluginID = @PluginID
END
GO

-- Modulets roller fjernes; wizarden gemmer de valgte roller igen lige efter.
IF OBJECT_ID('dbo.System_GemPluginModul') IS NOT NULL DROP PROCEDURE dbo.System_GemPluginModul
GO
CREATE PROCEDURE dbo.System_GemPluginModul
    @PluginNavn nvarchar(128),
    @ModulNavn nvarchar(128),
    @ModulVersion nvarchar(50),
    @UdgiverNavn nvarchar(256),
    @VisningsNavn nvarchar(256)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @PluginID int
    DECLARE @ModulID int
    SELECT @PluginID = PluginID FROM dbo.System_Plugins WHERE PluginNavn = @PluginNavn

    IF EXISTS (SELECT 1 FROM dbo.System_Moduler WHERE PluginID = @PluginID AND ModulNavn = @ModulNavn)
        UPDATE dbo.System_Moduler
        SET ModulVersion = @ModulVersion, UdgiverNavn = @UdgiverNavn, VisningsNavn = @VisningsNavn, ErSlettet = 0
        WHERE PluginID = @PluginID AND ModulNavn = @ModulNavn
    ELSE
        INSERT INTO dbo.System_Moduler (PluginID, ModulNavn, VisningsNavn, ModulVersion, UdgiverNavn, ErSlettet)
        VALUES (@PluginID, @ModulNavn, @VisningsNavn, @ModulVersion, @UdgiverNavn, 0)

    SELECT @ModulID = ModulID FROM dbo.System_Moduler WHERE PluginID = @PluginID AND ModulNavn = @ModulNavn
    DELETE FROM dbo.System_RolleModuler WHERE ModulID = @ModulID
END
GO

IF OBJECT_ID('dbo.System_GemPluginModulRolle') IS NOT NULL DROP PROCEDURE dbo.System_GemPluginModulRolle
GO
CREATE PROCEDURE dbo.System_GemPluginModulRolle
    @PluginNavn nvarchar(128),
    @ModulNavn nvarchar(128),
    @RolleNavn nvarchar(128)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @RolleID int
    IF NOT EXISTS (SELECT 1 FROM dbo.System_Roller WHERE RolleNavn = @RolleNavn)
        INSERT INTO dbo.System_Roller (RolleNavn) VALUES (@RolleNavn)
    SELECT @RolleID = RolleID FROM dbo.System_Roller WHERE RolleNavn = @RolleNavn

    INSERT INTO dbo.System_RolleModuler (RolleID, ModulID)
    SELECT @RolleID, M.ModulID
    FROM dbo.System_Moduler AS M
    INNER JOIN dbo.System_Plugins AS P ON P.PluginID = M.PluginID
    WHERE P.PluginNavn = @PluginNavn AND M.ModulNavn = @ModulNavn
      AND NOT EXISTS (SELECT 1 FROM dbo.System_RolleModuler AS RM WHERE RM.RolleID = @RolleID AND RM.ModulID = M.ModulID)
END
GO

-- Kildedatasaet med serverens wizardlogin.
IF OBJECT_ID('dbo.System_GemPluginDatasaet') IS NOT NULL DROP PROCEDURE dbo.System_GemPluginDatasaet
GO
CREATE PROCEDURE dbo.System_GemPluginDatasaet
    @PluginNavn nvarchar(128),
    @ServerNavn nvarchar(256),
    @DatabaseNavn nvarchar(128),
    @DatasaetNavn nvarchar(256),
    @DatasaetVersion nvarchar(50),
    @ErWizardWindowsLogin bit,
    @WizardLogin nvarchar(128),
    @WizardPassword nvarchar(max)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @PluginID int
    DECLARE @ServerID int
    DECLARE @KildeDatabaseID int
    SELECT @PluginID = PluginID FROM dbo.System_Plugins WHERE PluginNavn = @PluginNavn

    IF EXISTS (SELECT 1 FROM dbo.System_Servere WHERE ServerNavn = @ServerNavn)
        UPDATE dbo.System_Servere
        SET WizardLogin = @WizardLogin, WizardPassword = @WizardPassword, ErWizardWindowsLogin = @ErWizardWindowsLogin
        WHERE ServerNavn = @ServerNavn
    ELSE
        INSERT INTO dbo.System_Servere (ServerNavn, WizardLogin, WizardPassword, ErWizardWindowsLogin)
        VALUES (@ServerNavn, @WizardLogin, @WizardPassword, @ErWizardWindowsLogin)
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
END
GO

-- Brugerens roller fjernes; wizarden gemmer de valgte roller igen lige efter.
IF OBJECT_ID('dbo.System_GemBruger') IS NOT NULL DROP PROCEDURE dbo.System_GemBruger
GO
CREATE PROCEDURE dbo.System_GemBruger
    @Login nvarchar(256),
    @BrugerNavn nvarchar(256),
    @ErWindowsBruger bit,
    @ErWindowsGruppe bit
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @BrugerID int
    IF EXISTS (SELECT 1 FROM dbo.System_Brugere WHERE [Login] = @Login)
        UPDATE dbo.System_Brugere
        SET BrugerNavn = @BrugerNavn, ErWindowsBruger = @ErWindowsBruger, ErWindowsGruppe = @ErWindowsGruppe
        WHERE [Login] = @Login
    ELSE
        INSERT INTO dbo.System_Brugere ([Login], BrugerNavn, ErWindowsBruger, ErWindowsGruppe)
        VALUES (@Login, @BrugerNavn, @ErWindowsBruger, @ErWindowsGruppe)
    SELECT @BrugerID = BrugerID FROM dbo.System_Brugere WHERE [Login] = @Login
    DELETE FROM dbo.System_BrugerRoller WHERE BrugerID = @BrugerID
END
GO

IF OBJECT_ID('dbo.System_GemBrugerRolle') IS NOT NULL DROP PROCEDURE dbo.System_GemBrugerRolle
GO
CREATE PROCEDURE dbo.System_GemBrugerRolle
    @Login nvarchar(256),
    @RolleNavn nvarchar(128)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @RolleID int
    IF NOT EXISTS (SELECT 1 FROM dbo.System_Roller WHERE RolleNavn = @RolleNavn)
        INSERT INTO dbo.System_Roller (RolleNavn) VALUES (@RolleNavn)
    SELECT @RolleID = RolleID FROM dbo.System_Roller WHERE RolleNavn = @RolleNavn

    INSERT INTO dbo.System_BrugerRoller (BrugerID, RolleID)
    SELECT B.BrugerID, @RolleID
    FROM dbo.System_Brugere AS B
    WHERE B.[Login] = @Login
      AND NOT EXISTS (SELECT 1 FROM dbo.System_BrugerRoller AS BR WHERE BR.BrugerID = B.BrugerID AND BR.RolleID = @RolleID)
END
GO

-- Det interne plugin GARRORIOInternt og wizardens login til den lokale server. Status 0 = gemt.
IF OBJECT_ID('dbo.System_OpretInterntPlugin') IS NOT NULL DROP PROCEDURE dbo.System_OpretInterntPlugin
GO
CREATE PROCEDURE dbo.System_OpretInterntPlugin
    @WizardLogin nvarchar(128),
    @WizardPassword nvarchar(max),
    @ErWizardWindowsLogin bit
AS
BEGIN
    SET NOCOUNT ON
    IF NOT EXISTS (SELECT 1 FROM dbo.System_Plugins WHERE PluginNavn = N'GARRORIOInternt')
        INSERT INTO dbo.System_Plugins (PluginNavn, VisningsNavn, [Version], UdgiverNavn, ErEksterntPlugin, ErDBInternt, ErSlettet)
        VALUES (N'GARRORIOInternt', N'GARRORIOInternt', N'', N'', 0, 1, 0)

    IF EXISTS (SELECT 1 FROM dbo.System_Servere WHERE ServerNavn = N'(local)')
        UPDATE dbo.System_Servere
        SET WizardLogin = @WizardLogin, WizardPassword = @WizardPassword, ErWizardWindowsLogin = @ErWizardWindowsLogin
        WHERE ServerNavn = N'(local)'
    ELSE
        INSERT INTO dbo.System_Servere (ServerNavn, WizardLogin, WizardPassword, ErWizardWindowsLogin)
        VALUES (N'(local)', @WizardLogin, @WizardPassword, @ErWizardWindowsLogin)

    SELECT 0 AS Status
END
GO

IF OBJECT_ID('dbo.System_GemHovedart') IS NOT NULL DROP PROCEDURE dbo.System_GemHovedart
GO
CREATE PROCEDURE dbo.System_GemHovedart
    @HovedartNavn nvarchar(256),
    @HovedartNr int,
    @UnderartNr int,
    @UnderartNavn nvarchar(256),
    @FraKonto int,
    @TilKonto int,
    @ErAktiv int,
    @TemplateNavn nvarchar(256),
    @KontoplanVersion nvarchar(10)
AS
BEGIN
    SET NOCOUNT ON
    IF EXISTS (SELECT 1 FROM dbo.System_Hovedarter WHERE HovedartNr = @HovedartNr AND UnderartNr = @UnderartNr AND TemplateNavn = @TemplateNavn)
        UPDATE dbo.System_Hovedarter
        SET HovedartNavn = @HovedartNavn, UnderartNavn = @UnderartNavn, FraKonto = @FraKonto, TilKonto = @TilKonto,
            ErAktiv = @ErAktiv, KontoplanVersion = @KontoplanVersion
        WHERE HovedartNr = @HovedartNr AND UnderartNr = @UnderartNr AND TemplateNavn = @TemplateNavn
    ELSE
        INSERT INTO dbo.System_Hovedarter (HovedartNavn, HovedartNr, UnderartNavn, UnderartNr, FraKonto, TilKonto, ErAktiv, TemplateNavn, KontoplanVersion)
        VALUES (@HovedartNavn, @HovedartNr, @UnderartNavn, @UnderartNr, @FraKonto, @TilKonto, @ErAktiv, @TemplateNavn, @KontoplanVersion)
END
GO

-- Dynamiske dimensioner. Et kendt navn beholder sine til-/fravalg til rapporter og kuber.
IF OBJECT_ID('dbo.System_GemDynamiskDimension') IS NOT NULL DROP PROCEDURE dbo.System_GemDynamiskDimension
GO
CREATE PROCEDURE dbo.System_GemDynamiskDimension
    @NytDimensionsNavn nvarchar(256),
    @ErParentChild bit,
    @DimensionsDatatype nvarchar(50),
    @ID_DimensionTable int
AS
BEGIN
    SET NOCOUNT ON
    IF EXISTS (SELECT 1 FROM dbo.System_DynamiskeDimensioner WHERE NytDimensionsNavn = @NytDimensionsNavn)
        UPDATE dbo.System_DynamiskeDimensioner
        SET ErParentChild = @ErParentChild, DimensionsDatatype = @DimensionsDatatype, ID_DimensionTable = @ID_DimensionTable
        WHERE NytDimensionsNavn = @NytDimensionsNavn
    ELSE
        INSERT INTO dbo.System_DynamiskeDimensioner (NytDimensionsNavn, ErParentChild, DimensionsDatatype, ID_DimensionTable, ErTilValgtRapporter, ErTilValgtKuber)
        VALUES (@NytDimensionsNavn, @ErParentChild, @DimensionsDatatype, @ID_DimensionTable, 1, 1)
END
GO

-- Uden @Plugin: de dimensioner der er valgt til rapporter (@SSRS = 1) og/eller kuber (@SSAS = 1),
-- eller alle naar ingen af dem er sat. Med @Plugin: alle (datamarten kender ikke dimensionens plugin).
IF OBJECT_ID('dbo.System_HentListDynamiskeDimensioner') IS NOT NULL DROP PROCEDURE dbo.System_HentListDynamiskeDimensioner
GO
CREATE PROCEDURE dbo.System_HentListDynamiskeDimensioner
    @Plugin nvarchar(128) = NULL,
    @SSRS bit = 0,
    @SSAS bit = 0
AS
BEGIN
    SET NOCOUNT ON
    SELECT NytDimensionsNavn, ErParentChild, DimensionsDatatype, ID_DimensionTable, ErTilValgtRapporter, ErTilValgtKuber
    FROM dbo.System_DynamiskeDimensioner
    WHERE @Plugin IS NOT NULL
       OR ((@SSRS = 0 OR ErTilValgtRapporter = 1) AND (@SSAS = 0 OR ErTilValgtKuber = 1))
    ORDER BY NytDimensionsNavn
END
GO

IF OBJECT_ID('dbo.System_HentFrontEnd') IS NOT NULL DROP PROCEDURE dbo.System_HentFrontEnd
GO
CREATE PROCEDURE dbo.System_HentFrontEnd
    @FrontEnd nvarchar(50)
AS
BEGIN
    SET NOCOUNT ON
    SELECT FrontEndPakkeID, FrontEnd, FrontEndServer, FrontEndPakke, FrontEndPakkeVersion, FrontEndFolder
    FROM dbo.System_FrontEnd
    WHERE FrontEnd = @FrontEnd AND SSASCube = N''
END
GO

-- En raekke pr. front end og pakke (og pr. kube, naar @SSASCube er sat). Giver FrontEndPakkeID.
IF OBJECT_ID('dbo.System_GemFrontEnd') IS NOT NULL DROP PROCEDURE dbo.System_GemFrontEnd
GO
CREATE PROCEDURE dbo.System_GemFrontEnd
    @FrontEnd nvarchar(50),
    @FrontEndServer nvarchar(256),
    @FrontEndPakke nvarchar(256),
    @FrontEndPakkeVersion nvarchar(50),
    @FrontEndFolder nvarchar(512) = N'',
    @SSASCube nvarchar(256) = N'',
    @SSASCubeVersion nvarchar(50) = N''
AS
BEGIN
    SET NOCOUNT ON
    IF EXISTS (SELECT 1 FROM dbo.System_FrontEnd WHERE FrontEnd = @FrontEnd AND FrontEndPakke = @FrontEndPakke AND SSASCube = @SSASCube)
        UPDATE dbo.System_FrontEnd
        SET FrontEndServer = @FrontEndServer, FrontEndPakkeVersion = @FrontEndPakkeVersion, FrontEndFolder = @FrontEndFolder,
            SSASCubeVersion = @SSASCubeVersion
        WHERE FrontEnd = @FrontEnd AND FrontEndPakke = @FrontEndPakke AND SSASCube = @SSASCube
    ELSE
        INSERT INTO dbo.System_FrontEnd (FrontEnd, FrontEndServer, FrontEndPakke, FrontEndPakkeVersion, FrontEndFolder, SSASCube, SSASCubeVersion)
        VALUES (@FrontEnd, @FrontEndServer, @FrontEndPakke, @FrontEndPakkeVersion, @FrontEndFolder, @SSASCube, @SSASCubeVersion)

    SELECT FrontEndPakkeID FROM dbo.System_FrontEnd
    WHERE FrontEnd = @FrontEnd AND FrontEndPakke = @FrontEndPakke AND SSASCube = @SSASCube
END
GO

-- Laegger kubeserver og -database (FrontEndServer, FrontEndPakke) i SSAS-opsaetningen: fra
-- SSAS-front enden, ellers fra de gamle noegler KubeServer og KubeDatabase.
IF OBJECT_ID('dbo.System_OpdaterSSASLegacyInfo') IS NOT NULL DROP PROCEDURE dbo.System_OpdaterSSASLegacyInfo
GO
CREATE PROCEDURE dbo.System_OpdaterSSASLegacyInfo
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @Server nvarchar(256)
    DECLARE @Pakke nvarchar(256)
    SELECT @Server = Vaerdi FROM dbo.System_SSASInfo WHERE Noegle = N'KubeServer'
    SELECT @Pakke = Vaerdi FROM dbo.System_SSASInfo WHERE Noegle = N'KubeDatabase'
    SELECT @Server = FrontEndServer FROM dbo.System_FrontEnd WHERE FrontEnd = N'SSAS' AND SSASCube = N''
    SELECT @Pakke = FrontEndPakke FROM dbo.System_FrontEnd WHERE FrontEnd = N'SSAS' AND SSASCube = N''

    IF EXISTS (SELECT 1 WHERE @Server IS NOT NULL)
    BEGIN
        DELETE FROM dbo.System_SSASInfo WHERE Noegle = N'FrontEndServer'
        INSERT INTO dbo.System_SSASInfo (Noegle, Vaerdi) VALUES (N'FrontEndServer', @Server)
    END
    IF EXISTS (SELECT 1 WHERE @Pakke IS NOT NULL)
    BEGIN
        DELETE FROM dbo.System_SSASInfo WHERE Noegle = N'FrontEndPakke'
        INSERT INTO dbo.System_SSASInfo (Noegle, Vaerdi) VALUES (N'FrontEndPakke', @Pakke)
    END
END
GO

-- Rapporternes System_Info: en raekke for datamarten.
IF OBJECT_ID('dbo.System_OpdaterInfo') IS NOT NULL DROP PROCEDURE dbo.System_OpdaterInfo
GO
CREATE PROCEDURE dbo.System_OpdaterInfo
    @Servernavn nvarchar(256),
    @DatamartNavn nvarchar(128)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @Version nvarchar(50)
    DECLARE @Hotfix nvarchar(50)
    SET @Version = N''
    SET @Hotfix = N''
    SELECT @Version = FlagVarcharVaerdi FROM dbo.System_Flag WHERE FlagNavn = N'SoftVersion'
    SELECT @Hotfix = FlagVarcharVaerdi FROM dbo.System_Flag WHERE FlagNavn = N'Hotfix'
    DELETE FROM dbo.System_Info
    INSERT INTO dbo.System_Info (ServerName, InstansNavn, DatamartNavn, DatamartVersion, DatamartHotfix, DatamartOpdateret)
    VALUES (@Servernavn, N'', @DatamartNavn, @Version, @Hotfix, N'')
END
GO

-- Webscripts. @ScriptID = 0 sletter alle.
IF OBJECT_ID('dbo.System_GemWebScripts') IS NOT NULL DROP PROCEDURE dbo.System_GemWebScripts
GO
CREATE PROCEDURE dbo.System_GemWebScripts
    @ScriptNavn nvarchar(256),
    @ScriptType nvarchar(50),
    @ScriptVaerdi nvarchar(max)
AS
BEGIN
    SET NOCOUNT ON
    IF EXISTS (SELECT 1 FROM dbo.System_WebScripts WHERE ScriptNavn = @ScriptNavn)
        UPDATE dbo.System_WebScripts SET ScriptType = @ScriptType, ScriptVaerdi = @ScriptVaerdi WHERE ScriptNavn = @ScriptNavn
    ELSE
        INSERT INTO dbo.System_WebScripts (ScriptNavn, ScriptType, ScriptVaerdi) VALUES (@ScriptNavn, @ScriptType, @ScriptVaerdi)
END
GO

IF OBJECT_ID('dbo.System_SletWebScripts') IS NOT NULL DROP PROCEDURE dbo.System_SletWebScripts
GO
CREATE PROCEDURE dbo.System_SletWebScripts
    @ScriptID int = 0
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM dbo.System_WebScripts WHERE @ScriptID = 0 OR ScriptID = @ScriptID
END
GO
