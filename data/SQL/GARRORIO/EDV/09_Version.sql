-- EDV'ens version (CreateDatabaseForm sammenligner den med wizardens HardVersion, fx 1.0.0).
IF EXISTS (SELECT 1 FROM dbo.System_Flag WHERE FlagNavn = N'Version')
    UPDATE dbo.System_Flag SET FlagVarcharVaerdi = N'1.0.0' WHERE FlagNavn = N'Version'
ELSE
    INSERT INTO dbo.System_Flag (FlagNavn, FlagVarcharVaerdi, FlagBitVaerdi) VALUES (N'Version', N'1.0.0', 0)
GO
