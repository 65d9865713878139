-- Datamartens version (ChooseDataWarehouseDialog kraever, at den begynder med wizardens HardVersion).
IF EXISTS (SELECT 1 FROM dbo.System_Flag WHERE FlagNavn = N'SoftVersion')
    UPDATE dbo.System_Flag SET FlagVarcharVaerdi = N'1.0.0' WHERE FlagNavn = N'SoftVersion'
ELSE
    INSERT INTO dbo.System_Flag (FlagNavn, FlagVarcharVaerdi, FlagBitVaerdi) VALUES (N'SoftVersion', N'1.0.0', 0)
GO
