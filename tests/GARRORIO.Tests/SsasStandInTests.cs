// Test of the SSAS / AMO stand-in (stubs/AnalysisServices): a database kept, backed up and restored.
using System;
using System.IO;
using Microsoft.AnalysisServices;
using Xunit;

namespace GARRORIO.Tests
{
    public class SsasStandInTests
    {
        /// <summary>A database written, backed up, restored under another name and found by a new server object.</summary>
        [Fact]
        public void BackupRestoredUnderAnotherNameIsSeenByANewConnection()
        {
            string dir = Path.Combine(Path.GetTempPath(), "ssas_" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("SSAS_STANDIN_DIR", dir);
            string backupFile = Path.Combine(dir, "Model.abf");

            using (Server server = new Server())
            {
                server.Connect("Data Source=localhost");
                Database db = new Database();
                db.ID = "Model";
                db.Name = "Model";
                server.Databases.Add(db);
                db.Dimensions.Add("Dim_Kunde");
                db.Cubes.Add("Salg");
                db.Update();
                db.Backup(backupFile, false);
                server.Restore(backupFile, "Kopi", false);
                server.Disconnect();
            }

            using (Server server = new Server())
            {
                server.Connect("(local)");
                Database copy = server.Databases.FindByName("Kopi");
                Assert.NotNull(copy);
                Assert.NotNull(copy.Cubes.FindByName("Salg"));
                Assert.NotNull(copy.Dimensions.Find("Dim_Kunde"));
                Assert.NotNull(server.Databases.FindByName("Model"));
            }
        }
    }
}
