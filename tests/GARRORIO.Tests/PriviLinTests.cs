/*
 * Builds an EDV and a datamart through the shared SQL test helpers and runs PriviLin.exe as a
 * separate process against them. NewDataWarehouseWithReports links the two databases to each other
 * and stores the report server and folder in the datamart. It also zips two RDL files into a
 * temporary update folder and registers that zip as an SSRS program package in the EDV. One test
 * checks the exit code, the data source and both deployed reports through the report service
 * helper, and another checks the failure for a report server that cannot be reached. A third test
 * calls the RDL helper directly on an edited query.
 */
using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml;
using DorveTix.SSRS;
using GARRORIO.Common;
using GARRORIO.Framework.Interface;
using Xunit;

namespace GARRORIO.Tests
{
    public class PriviLinTests
    {
        /// <summary>
        /// EDV og datamart som wizarden efterlader dem, med SSRS-pluginens opsætning i datamarten
        /// (rapportserver og -mappe i System_FrontEnd 'SSRS' og System_SSRSInfo), og en rapportpakke
        /// (programpakke af typen "SSRS") med to små rapporter, RDL 2008 og 2010, som zip under
        /// opdateringsmappen. Rapportserverens stand-in får sin egen mappe.
        /// </summary>
        private static void NewDataWarehouseWithReports(string edv, string dm, string rapportServer)
        {
            ISQLServer server = ProjectSqlTests.NewDataWarehouse(edv, dm);
            // The mapping is written in both directions: the datamart gets the EDV's name, and the
            // EDV gets the datamart's name.
            server.DatabaseDM.ExecuteImmediate(Functions.AddSQLParameter(Const.SQL_DM_GEM_DATAVAREHUS_MAPPING, "#DatavarehusNavn#", edv));
            server.DatabaseEDV.ExecuteImmediate(Functions.AddSQLParameter(Const.SQL_EDV_GEM_DATAVAREHUS_MAPPING, "#DatavarehusNavn#", dm));
            // A new folder is used for each call. The variable is set on this process, and
            // ProcessStartInfo copies the current environment, so the PriviLin process started
            // later inherits it.
            Environment.SetEnvironmentVariable("SSRS_STANDIN_DIR", Path.Combine(Path.GetTempPath(), "ssrs_" + Guid.NewGuid().ToString("N")));

            // Som SSRSPlugin.PostProcess gemmer dem (SaveFrontEndInfo og PostInfoProcess).
            string sql = Functions.AddSQLParameter(Const.SQL_GEM_SSRS_SERVER, "#Folder#", "/GARRORIO/" + dm);
            // Each AddSQLParameter call fills one placeholder, so the nesting fills
            // #FrontEndServer# and then #FrontEnd#.
            sql = Functions.AddSQLParameter(Functions.AddSQLParameter(sql, "#FrontEndServer#", rapportServer), "#FrontEnd#", "SSRS");
            server.DatabaseDM.ExecuteWithResults(Functions.AddSQLParameter(Functions.AddSQLParameter(sql, "#FrontEndPakke#", "SSRS"), "#FrontEndPakkeVersion#", ""));
            // The folder is stored a second time as the FrontEndFolder key, with the same value,
            // for example "/GARRORIO/DMRapport" for the deploy test.
            server.DatabaseDM.ExecuteImmediate(Functions.AddSQLParameter(Functions.AddSQLParameter(Const.SQL_INSERT_SYSTEM_SSRS_INFO, "#Noegle#", "FrontEndFolder"), "#Vaerdi#", "/GARRORIO/" + dm));

            string root = Path.Combine(Path.GetTempPath(), "privilin_" + Guid.NewGuid().ToString("N"));
            // The EDV flag for the automatic update folder points at the temporary root, and the
            // package zip below is written under it.
            server.SetFlagEDV("GARRORIOAutoOpdateringsMappe", root, true, true);
            // The RDL files are read from the test sources, found relative to the out folder.
            string rapporter = Path.Combine(Programs.OutFolder, "..", "tests", "GARRORIO.Tests", "PriviLin");
            Directory.CreateDirectory(Path.Combine(root, "Rapporter"));
            // The path root/Rapporter/Rapporter.zip matches the #ProgramPakkeMappe# and
            // #ProgramPakkeVersionFilNavn# values given to the package row below.
            using (ZipArchive zip = ZipFile.Open(Path.Combine(root, "Rapporter", "Rapporter.zip"), ZipArchiveMode.Create))
            {
                foreach (string navn in new string[] { "Salg2008.rdl", "Salg2010.rdl" })
                {
                    // Each entry is named by its bare file name, so both reports sit at the
                    // archive's root.
                    zip.CreateEntryFromFile(Path.Combine(rapporter, navn), navn);
                }
            }
            string pakke = Const.SQL_EDV_GEM_PROGRAM_PAKKER;
            // Each pair is a placeholder and its value, filled in turn. The status values mark the
            // package as fetched and new, but not yet unpacked or executed.
            foreach (string[] felt in new[] { new[] { "#PluginNavn#", "GARRORIOInternt" }, new[] { "#ProgramPakkeNavn#", "Rapporter" },
                new[] { "#ProgramPakkeType#", "SSRS" }, new[] { "#ProgramPakkeVersion#", "1.0.0" }, new[] { "#VersionsType#", "Produktion" },
                new[] { "#OverordnetGARRORIOVersion#", "1.0.0" }, new[] { "#ProgramPakkeVersionFilNavn#", "Rapporter.zip" },
                new[] { "#ProgramPakkeMappe#", "Rapporter" }, new[] { "#UdpakMappe#", "Rapporter" }, new[] { "#UdpakPrioritet#", "0" },
                new[] { "#StatusHentet#", "1" }, new[] { "#StatusUdpakket#", "0" }, new[] { "#ErNyPakke#", "1" }, new[] { "#StatusUdfoert#", "0" },
                new[] { "#StatusBeskrivelse#", "Wizard oprettet" } })
            {
                pakke = Functions.AddSQLParameter(pakke, felt[0], felt[1]);
            }
            // Boolean and date placeholders go through their typed helpers. #DatoUdfoert# gets
            // DateTime.MinValue, matching #StatusUdfoert# 0.
            pakke = Functions.AddSQLParameterBoolean(pakke, "#SenesteProduktionsVersion#", true);
            pakke = Functions.AddSQLParameterDatetime(Functions.AddSQLParameterDatetime(pakke, "#FrigivetDato#", DateTime.Now), "#DatoNyPakke#", DateTime.Now);
            server.DatabaseEDV.ExecuteImmediate(Functions.AddSQLParameterDatetime(pakke, "#DatoUdfoert#", DateTime.MinValue));
            // The connection is closed before PriviLin opens the databases from its own process.
            server.Disconnect();
        }

        [Fact]
        public void PriviLinDeploysTheFolderDataSourceAndBothReportsOfThePackage()
        {
            NewDataWarehouseWithReports("EDVRapport", "DMRapport", "http://localhost/ReportServer");
            string output;

            // The child process gets this process's SQL Server folder variable and runs with the
            // out folder as its working directory.
            int exitCode = Programs.Run("PriviLin.exe", Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_DIR"), out output, "/Server:(local)", "/EDVDatabase:EDVRapport", "/ErWindowsLogin:True");

            // Run giver 1 for udrullede rapporter, som Main melder som 10.
            Assert.True(exitCode == 10, output);
            // The count of 2 matches the two entries in Rapporter.zip.
            Assert.Contains("2 rapport(er) udrullet", output);
            ReportServiceHelper rs = new ReportServiceHelper();
            rs.Connect("localhost/ReportServer");
            // The data source is named "GARRORIO-" plus the datamart and sits in a Datakilder
            // subfolder of the report folder. Its connect string combines the /Server value with
            // the datamart name.
            Assert.Equal("Data Source=(local);Initial Catalog=DMRapport", rs.ReadDataSource("/GARRORIO/DMRapport/Datakilder", "GARRORIO-DMRapport").ConnectString);
            foreach (string rapport in new string[] { "Salg2008", "Salg2010" })
            {
                Assert.True(rs.CheckReportExist("/GARRORIO/DMRapport/" + rapport), rapport);
                string rdl = Encoding.UTF8.GetString(rs.ReadReport("/GARRORIO/DMRapport", rapport));
                // Each deployed report must point at that single shared data source.
                Assert.Contains("<DataSourceReference>/GARRORIO/DMRapport/Datakilder/GARRORIO-DMRapport</DataSourceReference>", rdl);
                // The deployed RDL must contain an element value equal to the report's own name,
                // for example ">Salg2008</Value>".
                Assert.Contains(">" + rapport + "</Value>", rdl);
            }
        }

        [Fact]
        public void TheRdlHelperExpandsADynamicDimensionInEveryBranchOfAUnion()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(Programs.OutFolder, "..", "tests", "GARRORIO.Tests", "PriviLin", "Salg2008.rdl"));
            XmlNamespaceManager xn = new XmlNamespaceManager(doc.NameTable);
            // The RDL's default namespace is bound to the prefix "nm" because XPath needs a prefix
            // to match namespaced elements. Taking the namespace from the document element lets
            // the same lookup work for any RDL schema.
            xn.AddNamespace("nm", doc.DocumentElement.NamespaceURI);
            XmlNode commandText = doc.SelectSingleNode("//nm:CommandText", xn);
            // Changing the node's text changes the loaded document itself, so the helper sees this
            // query and the asserts below see its edits.
            commandText.InnerText = "SELECT a.DynDim FROM dbo.A a UNION SELECT b.DynDim FROM dbo.B b UNION SELECT c.DynDim FROM dbo.C c";
            // The first hashtable maps the plugin "Standard" to its one dynamic dimension,
            // "Afdeling".
            IrdlHelper helper = rdlHelper.GetHelper(doc, new Hashtable { { "Standard", new ArrayList { "Afdeling" } } }, new Hashtable(), "", "\r\n[mainBlock]\r\n", "", "");
            // Progress events are subscribed with handlers that do nothing, because the test
            // ignores progress.
            helper.ReportProgressEvent += delegate (decimal procent) { };
            helper.ReportProgressMessageEvent += delegate (decimal procent, string besked) { };

            // Tre SELECT-blokke med UNION imellem: hver blok får dimensionen, og udskiftningen slutter.
            Assert.True(Task.Run(() => helper.DynamicReplace(new ArrayList { "Standard" }, "Salg2008", "Salg2008", "1.0.0", "/GARRORIO")).Wait(20000));
            Assert.DoesNotContain("DynDim", commandText.InnerText);
            // Exactly three SELECTs remain, so no UNION branch was dropped or duplicated while the
            // dimension was inserted.
            Assert.Equal(3, Regex.Matches(commandText.InnerText, "SELECT").Count);

            // Uden dynamiske dimensioner falder en GROUP BY, der kun holder dimensionen, bort.
            commandText.InnerText = "SELECT a.Navn, a.DynDim FROM dbo.A a GROUP BY a.DynDim";
            // An empty dimension table means "Standard" has no dynamic dimensions, even though
            // "Standard" is still passed to DynamicReplace.
            helper = rdlHelper.GetHelper(doc, new Hashtable(), new Hashtable(), "", "\r\n[mainBlock]\r\n", "", "");
            helper.ReportProgressEvent += delegate (decimal procent) { };
            helper.ReportProgressMessageEvent += delegate (decimal procent, string besked) { };
            Assert.True(Task.Run(() => helper.DynamicReplace(new ArrayList { "Standard" }, "Salg2008", "Salg2008", "1.0.0", "/GARRORIO")).Wait(20000));
            Assert.DoesNotContain("DynDim", commandText.InnerText);
            Assert.DoesNotContain("GROUP BY", commandText.InnerText);
        }

        [Fact]
        public void PriviLinEndsWithTheConnectErrorForAnUnreachableReportServer()
        {
            NewDataWarehouseWithReports("EDVRapportFejl", "DMRapportFejl", "http://rapportserver.example/ReportServer");
            string output;

            int exitCode = Programs.Run("PriviLin.exe", Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_DIR"), out output, "/Server:(local)", "/EDVDatabase:EDVRapportFejl", "/ErWindowsLogin:True");

            // -1 fra SetupDatamart; skallen og Process.ExitCode ser 255.
            Assert.Equal(255, exitCode & 0xFF);
            Assert.Contains("Ugyldig URL eller manglende rettigheder.", output);
            // The output must still end with the batch log line after the connect error.
            Assert.Contains("PriviLin LogBatchNr=", output);
            // The run leaves log files named after the EDV database in the out folder, and they
            // are removed here.
            foreach (string file in Directory.GetFiles(Programs.OutFolder, "SSRSUtilAppLog_EDVRapportFejl_*.txt"))
            {
                File.Delete(file);
            }
        }
    }
}
