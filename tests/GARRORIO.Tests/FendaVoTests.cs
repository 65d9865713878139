/*
 * Integration tests that run the FendaVo executable against real EDV and datamart databases on the
 * local SQL Server and check what it leaves behind. NewDataWarehouseWithSqlPackages links the two
 * databases to each other and registers the internal plugin. It also saves a temp folder in the
 * GARRORIOAutoOpdateringsMappe flag and registers two Sql program packages whose folders hold a
 * config file and one script per database. Each test disconnects, runs the program with
 * command-line switches, then reconnects to compare rows from the created tables and from
 * System_ProgramPakker. Log files the program writes to OutFolder are deleted afterwards if their
 * text contains the EDV name.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using GARRORIO.Common;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Interface;
using GARRORIO.ServiceFacade;
using Xunit;

namespace GARRORIO.Tests
{
    public class FendaVoTests
    {
        /// <summary>
        /// Taken from Programs; this is the folder searched for the programs' log files.
        /// </summary>
        private static readonly string OutFolder = Programs.OutFolder;

        /// <summary>
        /// Fixes the executable name and returns what Programs.Run returns, which the tests treat
        /// as the exit code. The output parameter receives the printed text that the tests search.
        /// </summary>
        private static int RunFendaVo(string standInDir, out string output, params string[] args)
        {
            return Programs.Run("FendaVo.exe", standInDir, out output, args);
        }

        /// <summary>
        /// EDV og datamart som wizarden efterlader dem (kendt af hinanden, datamarten med det interne
        /// plugin) og to nye Sql-programpakker af det interne plugin, udpakket under opdateringsmappen,
        /// hver med et script til EDV'en og et til datamarten. Pakke B's EDV-script får sqlEfterB til sidst.
        /// </summary>
        private static ISQLServer NewDataWarehouseWithSqlPackages(string edv, string dm, string sqlEfterB)
        {
            // Starts from the plain warehouse built by ProjectSqlTests, then adds mapping rows
            // both ways: the datamart stores the EDV name and the EDV stores the datamart name.
            ISQLServer server = ProjectSqlTests.NewDataWarehouse(edv, dm);
            server.DatabaseDM.ExecuteImmediate(Functions.AddSQLParameter(Const.SQL_DM_GEM_DATAVAREHUS_MAPPING, "#DatavarehusNavn#", edv));
            server.DatabaseEDV.ExecuteImmediate(Functions.AddSQLParameter(Const.SQL_EDV_GEM_DATAVAREHUS_MAPPING, "#DatavarehusNavn#", dm));
            // The internal plugin row gets an empty wizard login and password and the
            // Windows-login flag 1. Each AddSQLParameter call fills one marker and returns a new
            // string, so the result must be reassigned.
            string plugin = Functions.AddSQLParameter(Const.SQL_CREATE_LDVINTERNT_PLUGIN, "#WizardLogin#", "");
            plugin = Functions.AddSQLParameter(plugin, "#WizardPassword#", "");
            server.DatabaseDM.ExecuteWithResults(Functions.AddSQLParameter(plugin, "#ErWizardWindowsLogin#", "1"));

            // The package root is a fresh temp folder, saved on the EDV as the
            // GARRORIOAutoOpdateringsMappe flag.
            string root = Path.Combine(Path.GetTempPath(), "fendavo_" + Guid.NewGuid().ToString("N"));
            server.SetFlagEDV("GARRORIOAutoOpdateringsMappe", root, true, true);
            foreach (string navn in new string[] { "PakkeA", "PakkeB" })
            {
                // Each package gets <root>/<name>/SQL/EDV and SQL/Datamart, plus
                // <name>ConfigFile.xml, which names the script file 01.sql for each database type
                // in its Opdater group.
                Directory.CreateDirectory(Path.Combine(root, navn, "SQL", "EDV"));
                Directory.CreateDirectory(Path.Combine(root, navn, "SQL", "Datamart"));
                File.WriteAllText(Path.Combine(root, navn, navn + "ConfigFile.xml"),
                    "<script><Datavarehus Type=\"EDV\"><GruppeNavn Navn=\"Opdater\"><SQLScript><Sti>\\EDV</Sti><Fil>01.sql</Fil></SQLScript></GruppeNavn></Datavarehus>" +
                    "<Datavarehus Type=\"Datamart\"><GruppeNavn Navn=\"Opdater\"><SQLScript><Sti>\\Datamart</Sti><Fil>01.sql</Fil></SQLScript></GruppeNavn></Datavarehus></script>");
                foreach (string type in new string[] { "EDV", "Datamart" })
                {
                    // Each script creates dbo.<package>_<type> and inserts the package name, so
                    // PakkeA's EDV script leaves dbo.PakkeA_EDV holding the single row "PakkeA".
                    // Only PakkeB's EDV script gets sqlEfterB appended, so a test can make that
                    // one script fail after its table has been created.
                    File.WriteAllText(Path.Combine(root, navn, "SQL", type, "01.sql"),
                        "CREATE TABLE dbo." + navn + "_" + type + " (Navn nvarchar(50));\nINSERT INTO dbo." + navn + "_" + type + " (Navn) VALUES (N'" + navn + "');\n" +
                        (navn == "PakkeB" && type == "EDV" ? sqlEfterB : ""));
                }

                // Registers the package in the EDV as new, downloaded and unpacked but not run
                // (StatusUdfoert 0, DatoUdfoert DateTime.MinValue). These are the rows the tests
                // later read from System_ProgramPakker to see what FendaVo changed.
                string pakke = Const.SQL_EDV_GEM_PROGRAM_PAKKER;
                pakke = Functions.AddSQLParameter(pakke, "#PluginNavn#", "GARRORIOInternt");
                pakke = Functions.AddSQLParameter(pakke, "#ProgramPakkeNavn#", navn);
                pakke = Functions.AddSQLParameter(pakke, "#ProgramPakkeType#", "Sql");
                pakke = Functions.AddSQLParameter(pakke, "#ProgramPakkeVersion#", "1.0.0");
                pakke = Functions.AddSQLParameter(pakke, "#VersionsType#", "Produktion");
                pakke = Functions.AddSQLParameter(pakke, "#OverordnetGARRORIOVersion#", "1.0.0");
                pakke = Functions.AddSQLParameterBoolean(pakke, "#SenesteProduktionsVersion#", true);
                pakke = Functions.AddSQLParameterDatetime(pakke, "#FrigivetDato#", DateTime.Now);
                pakke = Functions.AddSQLParameter(pakke, "#ProgramPakkeVersionFilNavn#", navn + ".zip");
                pakke = Functions.AddSQLParameter(pakke, "#ProgramPakkeMappe#", navn);
                pakke = Functions.AddSQLParameter(pakke, "#UdpakMappe#", navn);
                pakke = Functions.AddSQLParameter(pakke, "#UdpakPrioritet#", "0");
                pakke = Functions.AddSQLParameter(pakke, "#StatusHentet#", "1");
                pakke = Functions.AddSQLParameter(pakke, "#StatusUdpakket#", "1");
                pakke = Functions.AddSQLParameter(pakke, "#ErNyPakke#", "1");
                pakke = Functions.AddSQLParameterDatetime(pakke, "#DatoNyPakke#", DateTime.Now);
                pakke = Functions.AddSQLParameter(pakke, "#StatusUdfoert#", "0");
                pakke = Functions.AddSQLParameterDatetime(pakke, "#DatoUdfoert#", DateTime.MinValue);
                server.DatabaseEDV.ExecuteImmediate(Functions.AddSQLParameter(pakke, "#StatusBeskrivelse#", "Wizard oprettet"));
            }
            // The setup connection is closed, and a new server object is returned for the same two
            // databases.
            server.Disconnect();
            return ServiceLocator.DatabaseServerHelper().GetSQLServer(new SQLServerInfo("(local)"), edv, dm);
        }

        private static string Rows(ISQLDatabase db, string sql)
        {
            // Reads only the first result table. Each row becomes its values joined by | and ended
            // by ;, so rows (PakkeA,1,False) and (PakkeB,1,False) give
            // "PakkeA|1|False;PakkeB|1|False;". No rows give an empty string, and a single NULL
            // gives ";".
            DataTable table = db.ExecuteWithResultsAsDataSet(sql).Tables[0];
            string result = "";
            foreach (DataRow row in table.Rows)
            {
                result += string.Join("|", row.ItemArray) + ";";
            }
            return result;
        }

        /// <summary>Sletter programmets logfiler i out/ fra kørslerne på denne EDV.</summary>
        private static void DeleteLogFiles(string edv)
        {
            // A log is deleted only if its text contains the EDV name, so logs for other databases
            // in the same folder stay.
            foreach (string file in Directory.GetFiles(OutFolder, "FendaVoAppLog_*.txt"))
            {
                if (File.ReadAllText(file).Contains(edv))
                {
                    File.Delete(file);
                }
            }
        }

        [Fact]
        public void FendaVoRunsBothPackagesOnTheEdvAndTheDatamartAndMarksThemRun()
        {
            ISQLServer server = NewDataWarehouseWithSqlPackages("EDVFenda", "DMFenda", "");
            // The setup connection is closed before the program runs against the same databases.
            server.Disconnect();
            string standInDir = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_DIR");
            string output;

            int exitCode = RunFendaVo(standInDir, out output, "/Server:(local)", "/EDVDatabase:EDVFenda", "/ErWindowsLogin:True", "/Debug:True");

            // The output is passed as the assert message, so a failed run shows what the program
            // printed.
            Assert.True(exitCode == 0, output);
            Assert.DoesNotContain("FEJL", output);
            // Takes the text after the first "FendaVo LogBatchNr=" up to the end of the output,
            // trimmed. This only works if the marker is printed last. The 36 characters expected
            // are the length of a hyphenated GUID.
            string logBatchNr = output.Substring(output.IndexOf("FendaVo LogBatchNr=") + "FendaVo LogBatchNr=".Length).Trim();
            Assert.Equal(36, logBatchNr.Length);
            server = ServiceLocator.DatabaseServerHelper().GetSQLServer(new SQLServerInfo("(local)"), "EDVFenda", "DMFenda");
            Assert.Equal("PakkeA;PakkeB;", Rows(server.DatabaseEDV, "SELECT Navn FROM dbo.PakkeA_EDV UNION ALL SELECT Navn FROM dbo.PakkeB_EDV"));
            Assert.Equal("PakkeA;PakkeB;", Rows(server.DatabaseDM, "SELECT Navn FROM dbo.PakkeA_Datamart UNION ALL SELECT Navn FROM dbo.PakkeB_Datamart"));
            // The rows were inserted with StatusUdfoert 0 and ErNyPakke 1. After a successful run
            // both packages read 1 and False.
            Assert.Equal("PakkeA|1|False;PakkeB|1|False;", Rows(server.DatabaseEDV, "SELECT ProgramPakkeNavn, StatusUdfoert, ErNyPakke FROM dbo.System_ProgramPakker ORDER BY ProgramPakkeNavn"));
            // At least one log row must carry the batch number the program printed.
            Assert.NotEqual("", Rows(server.DatabaseEDV, "SELECT LogID FROM dbo.System_ProgramPakkerLog WHERE LogBatchNr = '" + logBatchNr + "'"));
            server.Disconnect();

            // Uden /Server: argumentfejlen og brugen, -2 (254 i skallen), og intet køres.
            exitCode = RunFendaVo(standInDir, out output, "/EDVDatabase:EDVFenda", "/ErWindowsLogin:True");
            // Only the low byte is compared, because -2 & 0xFF is 254, whichever form the exit
            // code arrives in.
            Assert.Equal(254, exitCode & 0xFF);
            Assert.Contains("Mangler værdi for parameter \"/Server:\".", output);
            Assert.Contains("Anvendelse:", output);
            DeleteLogFiles("EDVFenda");
        }

        [Fact]
        public void FendaVoLorroLorAndPriviLinPrintWhySetupCouldNotConnectAndExitWithMinus2()
        {
            // Serveren lukker ikke brugeren ind: Setup får ingen forbindelse til EDV'en, som når den
            // ikke findes (der dog først efter Setup's 25 forsøg, 10 sekunder imellem).
            ISQLServer server = ProjectSqlTests.NewDataWarehouse("EDVLukket", "DMLukket");
            // Drops the login of the account named by Environment.UserDomainName and UserName, so
            // the Windows-login connections requested with /ErWindowsLogin:True are refused.
            server.DatabaseEDV.ExecuteImmediate("DROP LOGIN [" + Environment.UserDomainName + "\\" + Environment.UserName + "]");
            string standInDir = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_DIR");
            // The same switches and expectations apply to all three programs: low byte 254 and the
            // Setup login error in the output.
            foreach (string program in new string[] { "FendaVo", "LorroLor", "PriviLin" })
            {
                string output;
                int exitCode = Programs.Run(program + ".exe", standInDir, out output, "/Server:(local)", "/EDVDatabase:EDVLukket", "/ErWindowsLogin:True");
                Assert.True((exitCode & 0xFF) == 254, program + ": " + output);
                Assert.Contains("FEJL i Setup(): Login failed for user", output);
            }
            // Matches logs from all three programs by the Setup error text instead of the EDV
            // name, so DeleteLogFiles is not used here.
            foreach (string file in Directory.GetFiles(OutFolder, "*AppLog_*.txt"))
            {
                if (File.ReadAllText(file).Contains("FEJL i Setup(): Login failed for user"))
                {
                    File.Delete(file);
                }
            }
        }

        [Fact]
        public void FendaVoRollsBackAFailingPackageAndReportsIt()
        {
            // Appends an insert into dbo.FindesIkke, which no setup here creates, so PakkeB's EDV
            // script fails after creating dbo.PakkeB_EDV.
            ISQLServer server = NewDataWarehouseWithSqlPackages("EDVFendaFejl", "DMFendaFejl", "INSERT INTO dbo.FindesIkke (Navn) VALUES (N'x');");
            server.Disconnect();
            string output;

            int exitCode = RunFendaVo(Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_DIR"), out output, "/Server:(local)", "/EDVDatabase:EDVFendaFejl", "/ErWindowsLogin:True");

            // -1 fra RunMain; skallen og Process.ExitCode ser 255.
            Assert.Equal(255, exitCode & 0xFF);
            // The failure message names the script file. PakkeB appears in the output, and the
            // batch number is printed even though the run failed.
            Assert.Contains("Kunne ikke køre SQL scriptet i filen", output);
            Assert.Contains("PakkeB", output);
            Assert.Contains("FendaVo LogBatchNr=", output);
            server = ServiceLocator.DatabaseServerHelper().GetSQLServer(new SQLServerInfo("(local)"), "EDVFendaFejl", "DMFendaFejl");
            // OBJECT_ID gives NULL for a missing object, which Rows renders as ";". Both PakkeB
            // tables are gone, including the datamart table whose script has no error, while
            // PakkeA's tables keep their row.
            Assert.Equal(";", Rows(server.DatabaseEDV, "SELECT OBJECT_ID('dbo.PakkeB_EDV')"));
            Assert.Equal(";", Rows(server.DatabaseDM, "SELECT OBJECT_ID('dbo.PakkeB_Datamart')"));
            Assert.Equal("PakkeA;", Rows(server.DatabaseEDV, "SELECT Navn FROM dbo.PakkeA_EDV"));
            Assert.Equal("PakkeA;", Rows(server.DatabaseDM, "SELECT Navn FROM dbo.PakkeA_Datamart"));
            // PakkeB is marked StatusUdfoert -1 and stays new (ErNyPakke True). PakkeA is marked
            // run, as in the successful test.
            Assert.Equal("PakkeA|1|False;PakkeB|-1|True;", Rows(server.DatabaseEDV, "SELECT ProgramPakkeNavn, StatusUdfoert, ErNyPakke FROM dbo.System_ProgramPakker ORDER BY ProgramPakkeNavn"));
            // The failed package's status description holds the EDV name followed by FEJL.
            Assert.Contains("EDV=EDVFendaFejl; FEJL", Rows(server.DatabaseEDV, "SELECT StatusBeskrivelse FROM dbo.System_ProgramPakker WHERE ProgramPakkeNavn = 'PakkeB'"));
            server.Disconnect();
            DeleteLogFiles("EDVFendaFejl");
        }
    }
}
