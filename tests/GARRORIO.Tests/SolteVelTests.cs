/*
 * Prepares an EDV and a datamart that know each other and registers the web configuration plugin
 * named in SolteVel.exe.config. It also lists a new ps1 program package with two scripts under the
 * auto-update folder, then runs SolteVel.exe as a separate process. The success test checks the
 * exit code, the log batch number in both the output and a log file, the scripts stored in
 * dbo.System_WebScripts, the package's new status and its log rows. It then checks that a bare
 * flag in the middle of the arguments is accepted. The failure test points the program at the
 * datamart and expects its error message, 255 after masking, and a matching log file.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Xml;
using GARRORIO.Common;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Interface;
using GARRORIO.ServiceFacade;
using Xunit;

namespace GARRORIO.Tests
{
    public class SolteVelTests
    {
        /// <summary>
        /// The build output folder, which holds SolteVel.exe.config and the log files that the runs
        /// write.
        /// </summary>
        private static readonly string OutFolder = Programs.OutFolder;

        private static int RunSolteVel(string standInDir, out string output, params string[] args)
        {
            return Programs.Run("SolteVel.exe", standInDir, out output, args);
        }

        /// <summary>
        /// EDV og datamart som wizarden efterlader dem: kendt af hinanden, web-konfigurationspluginet
        /// (navnet fra SolteVel.exe.config) registreret i datamarten og en ny ps1-programpakke med to
        /// scripts under opdateringsmappen.
        /// </summary>
        private static ISQLServer NewDataWarehouseWithPs1Package(string edv, string dm)
        {
            ISQLServer server = ProjectSqlTests.NewDataWarehouse(edv, dm);
            foreach (string key in new string[] { Const.SQL_DM_GEM_DATAVAREHUS_MAPPING, Const.SQL_EDV_GEM_DATAVAREHUS_MAPPING })
            {
                // One loop writes both mappings: the datamart key goes to the datamart with the
                // EDV name, and the other key goes to the EDV with the datamart name.
                bool isDM = key == Const.SQL_DM_GEM_DATAVAREHUS_MAPPING;
                (isDM ? server.DatabaseDM : server.DatabaseEDV).ExecuteImmediate(Functions.AddSQLParameter(key, "#DatavarehusNavn#", isDM ? edv : dm));
            }
            string info = Const.SQL_EDV_GEM_DATAVAREHUSINFO;
            // These nine info fields get empty strings; only the type, the server and the two
            // database names get values.
            foreach (string name in new string[] { "Institution", "Kontaktperson", "DriftAnsvarlig", "KontaktEmail", "KontaktMobil", "Hostingsleverandoer", "Formaal", "DatamartGUID", "EdvGUID" })
            {
                info = Functions.AddSQLParameter(info, "#" + name + "#", "");
            }
            info = Functions.AddSQLParameter(info, "#DatavarehusType#", "EDV");
            info = Functions.AddSQLParameter(info, "#Servernavn#", "(local)");
            info = Functions.AddSQLParameter(info, "#DatamartDatabaseNavn#", dm);
            server.DatabaseEDV.ExecuteImmediate(Functions.AddSQLParameter(info, "#EdvDatabaseNavn#", edv));

            XmlDocument config = new XmlDocument();
            config.Load(Path.Combine(OutFolder, "SolteVel.exe.config"));
            string plugin = Const.SQL_DM_GEM_PLUGIN_KONFIG;
            // The plugin identity is read from the WebKonfig appSetting, so the registered name is
            // the one the program is configured with.
            plugin = Functions.AddSQLParameter(plugin, "#PluginIdentityName#", ((XmlElement)config.SelectSingleNode("//appSettings/add[@key='WebKonfig']")).GetAttribute("value"));
            plugin = Functions.AddSQLParameter(plugin, "#VisningsNavn#", "Web konfiguration");
            plugin = Functions.AddSQLParameter(plugin, "#PluginVersion#", "1.0");
            plugin = Functions.AddSQLParameter(plugin, "#PluginUdgiverNavn#", "Calrador");
            server.DatabaseDM.ExecuteImmediate(Functions.AddSQLParameter(plugin, "#ErEksterntPlugin#", "0"));

            string root = Path.Combine(Path.GetTempPath(), "soltevel_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "WebPakke", "ps1"));
            // The script list names two scripts in the ps1 folder, Opret.ps1 of type ps1 and
            // Side.js of type web; the files written next hold the text the test later expects in
            // the datamart.
            File.WriteAllText(Path.Combine(root, "WebPakke", "WebPakkeScripts.xml"),
                "<scripts><script Navn=\"Opret\"><Sti>ps1</Sti><Fil>Opret.ps1</Fil><Type>ps1</Type></script>" +
                "<script Navn=\"Side\"><Sti>ps1</Sti><Fil>Side.js</Fil><Type>web</Type></script></scripts>");
            File.WriteAllText(Path.Combine(root, "WebPakke", "ps1", "Opret.ps1"), "Write-Host 'Opret'");
            File.WriteAllText(Path.Combine(root, "WebPakke", "ps1", "Side.js"), "var side = 1;");
            // The EDV flag points at the temp root that holds the WebPakke folder.
            server.SetFlagEDV("GARRORIOAutoOpdateringsMappe", root, true, true);

            string pakke = Const.SQL_EDV_GEM_PROGRAM_PAKKER;
            pakke = Functions.AddSQLParameter(pakke, "#PluginNavn#", "WebKonfiguration");
            pakke = Functions.AddSQLParameter(pakke, "#ProgramPakkeNavn#", "WebPakke");
            pakke = Functions.AddSQLParameter(pakke, "#ProgramPakkeType#", "ps1");
            pakke = Functions.AddSQLParameter(pakke, "#ProgramPakkeVersion#", "1.0.0");
            pakke = Functions.AddSQLParameter(pakke, "#VersionsType#", "Produktion");
            pakke = Functions.AddSQLParameter(pakke, "#OverordnetGARRORIOVersion#", "1.0.0");
            pakke = Functions.AddSQLParameterBoolean(pakke, "#SenesteProduktionsVersion#", true);
            pakke = Functions.AddSQLParameterDatetime(pakke, "#FrigivetDato#", DateTime.Now);
            pakke = Functions.AddSQLParameter(pakke, "#ProgramPakkeVersionFilNavn#", "WebPakke.zip");
            pakke = Functions.AddSQLParameter(pakke, "#ProgramPakkeMappe#", "WebPakke");
            pakke = Functions.AddSQLParameter(pakke, "#UdpakMappe#", "WebPakke");
            pakke = Functions.AddSQLParameter(pakke, "#UdpakPrioritet#", "0");
            // StatusHentet, StatusUdpakket and StatusUdfoert start at 0, ErNyPakke at 1, and
            // DatoUdfoert at DateTime.MinValue; the success test checks how the run changes them.
            pakke = Functions.AddSQLParameter(pakke, "#StatusHentet#", "0");
            pakke = Functions.AddSQLParameter(pakke, "#StatusUdpakket#", "0");
            pakke = Functions.AddSQLParameter(pakke, "#ErNyPakke#", "1");
            pakke = Functions.AddSQLParameterDatetime(pakke, "#DatoNyPakke#", DateTime.Now);
            pakke = Functions.AddSQLParameter(pakke, "#StatusUdfoert#", "0");
            pakke = Functions.AddSQLParameterDatetime(pakke, "#DatoUdfoert#", DateTime.MinValue);
            server.DatabaseEDV.ExecuteImmediate(Functions.AddSQLParameter(pakke, "#StatusBeskrivelse#", "Wizard oprettet"));
            server.Disconnect();
            // The caller gets a new server object, opened after the disconnect above.
            return ServiceLocator.DatabaseServerHelper().GetSQLServer(new SQLServerInfo("(local)"), edv, dm);
        }

        [Fact]
        public void SolteVelStoresThePackagesScriptsInTheDatamartAndSavesTheStatus()
        {
            ISQLServer server = NewDataWarehouseWithPs1Package("EDVSolte", "DMSolte");
            // Closed before the child process starts; a new connection is opened after it ends.
            server.Disconnect();
            string output;

            int exitCode = RunSolteVel(Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_DIR"), out output, "/Server:(local)", "/EDVDatabase:EDVSolte", "/ErWindowsLogin:True", "/Debug:True");

            Assert.True(exitCode == 0, output);
            // Everything after the marker, trimmed, is the batch number; 36 characters is the
            // length of a Guid written with hyphens.
            string logBatchNr = output.Substring(output.IndexOf("SolteVel LogBatchNr=") + "SolteVel LogBatchNr=".Length).Trim();
            Assert.Equal(36, logBatchNr.Length);
            string[] logFiles = Directory.GetFiles(OutFolder, "PS1UtilAppLog_EDVSolte_*.txt");
            // Several log files for this EDV may exist; the one whose text holds this batch number
            // is checked and then deleted.
            string logFile = Array.Find(logFiles, f => File.ReadAllText(f).Contains("LogBatchNr=" + logBatchNr));
            Assert.NotNull(logFile);
            File.Delete(logFile);

            server = ServiceLocator.DatabaseServerHelper().GetSQLServer(new SQLServerInfo("(local)"), "EDVSolte", "DMSolte");
            // Ordered by name, so Opret comes before Side; each row joins as name, type and the
            // script file's text.
            DataTable scripts = server.DatabaseDM.ExecuteWithResultsAsDataSet("SELECT ScriptNavn, ScriptType, ScriptVaerdi FROM dbo.System_WebScripts ORDER BY ScriptNavn").Tables[0];
            Assert.Equal(2, scripts.Rows.Count);
            Assert.Equal("Opret|ps1|Write-Host 'Opret'", string.Join("|", scripts.Rows[0].ItemArray));
            Assert.Equal("Side|web|var side = 1;", string.Join("|", scripts.Rows[1].ItemArray));
            DataRow pakke = server.DatabaseEDV.ExecuteWithResultsAsDataSet("SELECT StatusUdfoert, ErNyPakke, StatusBeskrivelse FROM dbo.System_ProgramPakker").Tables[0].Rows[0];
            // After the run the package is marked done and no longer new, and its description
            // names the datamart.
            Assert.Equal("1", pakke["StatusUdfoert"].ToString());
            Assert.False(Convert.ToBoolean(pakke["ErNyPakke"]));
            Assert.Contains("Datamart=DMSolte", pakke["StatusBeskrivelse"].ToString());
            // At least one row in dbo.System_ProgramPakkerLog carries the batch number the run
            // printed.
            Assert.NotEqual(0, server.DatabaseEDV.ExecuteWithResultsAsDataSet("SELECT LogID FROM dbo.System_ProgramPakkerLog WHERE LogBatchNr = '" + logBatchNr + "'").Tables[0].Rows.Count);
            server.Disconnect();

            // Et flag uden værdi midt i argumenterne er sat.
            exitCode = RunSolteVel(Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_DIR"), out output, "/Server:(local)", "/ErWindowsLogin", "/EDVDatabase:EDVSolte");
            Assert.True(exitCode == 0, output);
        }

        [Fact]
        public void SolteVelOnADatabaseWithoutAnEdvEndsWithTheCodesErrorAndANegativeExitCode()
        {
            ISQLServer server = NewDataWarehouseWithPs1Package("EDVFejl", "DMFejl");
            server.Disconnect();
            string output;

            // Here /EDVDatabase names the datamart, not the EDV.
            int exitCode = RunSolteVel(Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_DIR"), out output, "/Server:(local)", "/EDVDatabase:DMFejl", "/ErWindowsLogin:True");

            // -1 from Main; the shell and Process.ExitCode see it as 255.
            Assert.Equal(255, exitCode & 0xFF);
            Assert.Contains("Database \"DMFejl\" er ikke en EDV database.", output);
            // The error path prints the batch number after SolteVel-LogBatchNr=, with a hyphen,
            // where the success path uses SolteVel LogBatchNr=, with a space.
            string logBatchNr = output.Substring(output.IndexOf("SolteVel-LogBatchNr=") + "SolteVel-LogBatchNr=".Length).Trim();
            // The log file name carries the database that was passed in, DMFejl.
            string logFile = Array.Find(Directory.GetFiles(OutFolder, "PS1UtilAppLog_DMFejl_*.txt"), f => File.ReadAllText(f).Contains(logBatchNr));
            Assert.NotNull(logFile);
            File.Delete(logFile);
        }
    }
}
