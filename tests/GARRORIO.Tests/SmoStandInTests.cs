// Tests of the SQL Server stand-in (stubs/Smo), through the project's own SQL2000Server and SQL2000Database.
using System;
using System.Collections;
using System.IO;
using GARRORIO.Framework.Interface;
using GARRORIO.ServiceFacade;
using Xunit;

namespace GARRORIO.Tests
{
    public class SmoStandInTests
    {
        /// <summary>A server in a stand-in folder of its own, with one new database.</summary>
        private static ISQLDatabase NewDatabase(out ISQLServer server)
        {
            Environment.SetEnvironmentVariable("SQLSERVER_STANDIN_DIR", Path.Combine(Path.GetTempPath(), "smo_" + Guid.NewGuid().ToString("N")));
            server = ServiceLocator.DatabaseServerHelper().GetSQLServer(new SQLServerInfo("(local)"), true);
            server.DatabaseMaster.ExecuteImmediate("CREATE DATABASE [EDV]");
            server.DatabaseEDV = server.GetSQLDatabase("EDV");
            return server.DatabaseEDV;
        }

        [Fact]
        public void ScriptProcedureAndRolledBackTransaction()
        {
            ISQLServer server;
            ISQLDatabase db = NewDatabase(out server);
            db.ExecuteImmediate(
                "CREATE TABLE [dbo].[System_Flag] ([Id] [int] IDENTITY(1,1) NOT NULL, [Flag] [nvarchar](50) NOT NULL, [Vaerdi] [nvarchar](max) NULL,\n" +
                " CONSTRAINT [PK_System_Flag] PRIMARY KEY CLUSTERED ([Id] ASC)) ON [PRIMARY]\nGO\n" +
                "CREATE PROCEDURE [dbo].[System_GemFlag] @Flag nvarchar(50), @Vaerdi nvarchar(max) = N'tom'\nAS\nBEGIN\n" +
                "  IF NOT EXISTS (SELECT * FROM [EDV].[dbo].[System_Flag] WHERE Flag = @Flag)\n" +
                "    INSERT INTO [dbo].[System_Flag] (Flag, Vaerdi) VALUES (@Flag, @Vaerdi)\nEND\nGO\n" +
                "CREATE PROCEDURE System_HentFlag @Flag nvarchar(50) AS SELECT TOP 1 Vaerdi FROM System_Flag WHERE Flag = @Flag\nGO\n");

            db.ExecuteImmediate("EXEC [dbo].[System_GemFlag] @Flag = N'A', @Vaerdi = N'x'\nGO\nEXEC System_GemFlag 'B'");
            Assert.Equal("x", ((Hashtable)db.ExecuteWithResults("EXEC System_HentFlag @Flag = 'A'")[0])["Vaerdi"]);
            Assert.Equal("tom", ((Hashtable)db.ExecuteWithResults("EXEC [EDV].[dbo].[System_HentFlag] 'B'")[0])["Vaerdi"]);

            server.BeginTransaction();
            db.ExecuteImmediate("EXEC System_GemFlag 'C', 'y'");
            Assert.True(server.IsInTransaction);
            Assert.Single(db.ExecuteWithResults("EXEC System_HentFlag 'C'"));
            server.RollbackTransaction();

            Assert.Empty(db.ExecuteWithResults("EXEC System_HentFlag 'C'"));
            Assert.False(server.IsInTransaction);
        }

        [Fact]
        public void ServerQuestionsAndTryCatchAnswerFromTheState()
        {
            ISQLServer server;
            ISQLDatabase db = NewDatabase(out server);
            Assert.Equal(1, ((Hashtable)server.DatabaseMaster.ExecuteWithResults(GARRORIO.Common.Const.SQL_VALIDATE_SA_USER)[0])["Result"]);
            Assert.Equal("Running.", ((Hashtable)server.DatabaseMaster.ExecuteWithResults(
                GARRORIO.Common.Const.SQL_HENT_SERVICE_STATE_SQLSERVERAGENT.Replace("#instanceName#", ""))[0])["state"]);
            Exception error = Assert.Throws<GARRORIO.Common.Exceptions.SQLException>(() => db.ExecuteImmediate(
                "BEGIN TRY\n BEGIN TRANSACTION\n SELECT * FROM NoSuchTable\n COMMIT TRANSACTION\nEND TRY\nBEGIN CATCH\n" +
                " IF @@TRANCOUNT > 0 ROLLBACK TRANSACTION\n DECLARE @Besked nvarchar(4000)\n SET @Besked = ERROR_MESSAGE()\n RAISERROR('Fejl: %s', 16, 1, @Besked)\nEND CATCH"));
            Assert.StartsWith("Fejl: ", error.InnerException.Message);
            Assert.False(server.IsInTransaction);
        }

        [Fact]
        public void RefusedStatementGivesTheProjectsSQLException()
        {
            ISQLServer server;
            ISQLDatabase db = NewDatabase(out server);
            Assert.Throws<GARRORIO.Common.Exceptions.SQLException>(() => db.ExecuteImmediate("SELECT * FROM NoSuchTable"));
            Assert.Throws<GARRORIO.Common.Exceptions.SQLException>(() => db.ExecuteWithResults("EXEC NoSuchProcedure 1"));
        }
    }
}
