/*
 * Integration test of the LorroLor program and GARRORIO_SSASUtils against the local Analysis
 * Services and SQL Server. The Microsoft.AnalysisServices object model is used both to build input
 * and to inspect results. BackupModel builds a cube model database and writes it to a backup file.
 * The test then fills the datamart with the SSAS plugin configuration, a dynamic dimension, a role
 * member, measure groups and a cube selection, runs LorroLor, and checks the GARRORIOKube database
 * it leaves. VaelgKuber writes the cube selection and ValgteKuber reads it back. Calling
 * VaelgKuber again and rerunning shows the cube database following the new choice.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using GARRORIO.Common;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Interface;
using Microsoft.AnalysisServices;
using Xunit;

namespace GARRORIO.Tests
{
    public class LorroLorTests
    {
        /// <summary>
        /// Kubepakkens model på SSAS-stand-in'en, som backup: tre kuber (Salg, Lager, Budget) over data
        /// source og view "Model", hver med sin faktatabel, measure group og tidsdimension; Salg har
        /// perspektivet Salgsoversigt og en ekstra measure group (SalgPrognose).
        /// </summary>
        private static void BackupModel(string backupFile)
        {
            // Server is disposable, so the using block releases the connection even if building
            // the model throws.
            using (Server server = new Server())
            {
                server.Connect("(local)");
                // Adding the database to server.Databases only attaches it to the local object
                // tree. The server gets the whole tree when db.Update runs below.
                Database db = new Database();
                db.ID = "GARRORIOModel";
                db.Name = "GARRORIOModel";
                server.Databases.Add(db);
                db.DataSources.Add("Model");
                DataSourceView dsv = db.DataSourceViews.Add("Model");
                // SalgPrognose is in this loop too, so it gets a fact table and a time dimension
                // but no cube of its own. Each fact table has one decimal column, Beloeb, and a
                // QueryDefinition selecting it, which the test later expects LorroLor to extend.
                foreach (string navn in new string[] { "Salg", "Lager", "Budget", "SalgPrognose" })
                {
                    DataTable fakta = dsv.Schema.Tables.Add("Fakta_" + navn);
                    fakta.Columns.Add("Beloeb", typeof(decimal));
                    fakta.ExtendedProperties.Add("QueryDefinition", "SELECT Beloeb from dbo.Fakta_" + navn);
                    db.Dimensions.Add("Dim_Tid" + navn);
                }
                foreach (string navn in new string[] { "Salg", "Lager", "Budget" })
                {
                    Cube cube = db.Cubes.Add(navn);
                    // Salg gets two measure groups, Salg and SalgPrognose, each with its own time
                    // cube dimension Tid<group>. Lager and Budget get one each.
                    foreach (string gruppe in navn == "Salg" ? new string[] { "Salg", "SalgPrognose" } : new string[] { navn })
                    {
                        cube.Dimensions.Add(new CubeDimension("Dim_Tid" + gruppe, "Tid" + gruppe, "Tid" + gruppe));
                        cube.MeasureGroups.Add(gruppe).Dimensions.Add(new RegularMeasureGroupDimension("Tid" + gruppe));
                    }
                    if (navn == "Salg")
                    {
                        // The Salgsoversigt perspective covers only the Salg measure group.
                        cube.Perspectives.Add("Salgsoversigt").MeasureGroups.Add("Salg");
                    }
                }
                db.Update();
                // The second argument lets the backup overwrite an existing file with the same
                // name.
                db.Backup(backupFile, true);
                server.Disconnect();
            }
        }

        /// <summary>
        /// Casts each item to T, maps it to a name, sorts the names and joins them with commas, so
        /// cubes Salg and Lager give "Lager,Salg" whatever order the collection has.
        /// </summary>
        private static string Names<T>(System.Collections.IEnumerable items, Func<T, string> name)
        {
            return string.Join(",", items.Cast<T>().Select(name).OrderBy(x => x));
        }

        /// <summary>Kubevalget som SSAS-pluginens efterbehandling gemmer det: modulfilens kuber i System_SSASCube, de valgte med ErTilvalgt.</summary>
        private static void VaelgKuber(ISQLServer server, params string[] valgte)
        {
            GARRORIO.Framework.Classes.SSAS.SSASConfigHelper moduler = new GARRORIO.Framework.Classes.SSAS.SSASConfigHelper("SSASCubeModules.xml", AppDomain.CurrentDomain.BaseDirectory, "SSAS");
            // Every cube across all plugins and modules is marked as chosen exactly when its name
            // is in valgte. Unlisted cubes are set to false, so a later call replaces an earlier
            // choice instead of adding to it.
            foreach (GARRORIO.Framework.Classes.SSAS.Cube cube in moduler.Config.PluginList.SelectMany(p => p.ModulList).SelectMany(m => m.CubeList))
            {
                cube.ErTilvalgt = valgte.Contains(cube.Name);
            }
            // The whole configuration, including the unchosen cubes, is written to the datamart as
            // the SQL that ToSQL produces.
            server.DatabaseDM.ExecuteImmediate(moduler.Config.ToSQL());
        }

        private static string ValgteKuber(ISQLServer server)
        {
            // Gives the chosen cube names sorted and comma-joined, or an empty string when none
            // are chosen.
            DataTable kuber = server.DatabaseDM.ExecuteWithResultsAsDataSet("SELECT Navn FROM dbo.System_SSASCube WHERE ErTilvalgt = 1 ORDER BY Navn").Tables[0];
            return string.Join(",", kuber.Rows.Cast<DataRow>().Select(r => (string)r[0]));
        }

        [Fact]
        public void LorroLorRestoresTheCubeDatabaseWithTheSetupsCubesDynamicDimensionsAndRoles()
        {
            // As in the FendaVo tests, each database records the other's name.
            ISQLServer server = ProjectSqlTests.NewDataWarehouse("EDVKube", "DMKube");
            server.DatabaseDM.ExecuteImmediate(Functions.AddSQLParameter(Const.SQL_DM_GEM_DATAVAREHUS_MAPPING, "#DatavarehusNavn#", "EDVKube"));
            server.DatabaseEDV.ExecuteImmediate(Functions.AddSQLParameter(Const.SQL_EDV_GEM_DATAVAREHUS_MAPPING, "#DatavarehusNavn#", "DMKube"));
            string sqlDir = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_DIR");
            // Set for this process before the backup is made and before the programs run. The
            // backup written later is expected somewhere under this folder.
            Environment.SetEnvironmentVariable("SSAS_STANDIN_DIR", Path.Combine(Path.GetTempPath(), "ssas_" + Guid.NewGuid().ToString("N")));
            BackupModel("GARRORIOModel.abf");

            // Datamarten uden SSAS-pluginen springes over: ingen kubedatabase.
            string output;
            int exitCode = Programs.Run("LorroLor.exe", sqlDir, out output, "/Server:(local)", "/EDVDatabase:EDVKube", "/ErWindowsLogin:True");
            Assert.True(exitCode == 0, output);
            using (Server ssas = new Server())
            {
                ssas.Connect("(local)");
                // FindByName returns null when no database of that name exists, which is what this
                // first run must leave.
                Assert.Null(ssas.Databases.FindByName("GARRORIOKube"));
            }

            // Som wizarden efterlader datamarten: SSAS-pluginen med kubeserver og -database og dens
            // værdier fra SSAS.plugin.config (modellens navn, backupfilen), en dynamisk dimension valgt
            // til kuber, en bruger i en rolle, kuberne valgt på SSAS-siden; og kubepakkens measure groups.
            string sql = Functions.AddSQLParameter(Const.SQL_DM_GEM_PLUGIN_KONFIG, "#PluginIdentityName#", "SSAS Cube");
            sql = Functions.AddSQLParameter(Functions.AddSQLParameter(sql, "#VisningsNavn#", "SSAS Kuber"), "#PluginVersion#", "1.0.0");
            // Registers the SSAS Cube plugin in the datamart as an external plugin, version 1.0.0.
            server.DatabaseDM.ExecuteImmediate(Functions.AddSQLParameterBoolean(Functions.AddSQLParameter(sql, "#PluginUdgiverNavn#", ""), "#ErEksterntPlugin#", true));
            // The front-end row names the server (local) and the cube database GARRORIOKube, which
            // is the name the later asserts look up.
            sql = Functions.AddSQLParameter(Const.SQL_GEM_FRONT_END_SERVER, "#FrontEndServer#", "(local)");
            sql = Functions.AddSQLParameter(Functions.AddSQLParameter(sql, "#FrontEnd#", "SSAS"), "#FrontEndPakke#", "GARRORIOKube");
            server.DatabaseDM.ExecuteWithResults(Functions.AddSQLParameter(sql, "#FrontEndPakkeVersion#", "1.0.0"));
            // The dynamic dimension Omraade is INT and not parent-child, with ID_DimensionTable 1.
            // The asserts expect it as Dim_Omraade and Dim_OmraadeIDKode and as an [OmraadeID]
            // column in the fact query.
            sql = Functions.AddSQLParameter(Const.SQL_DM_GEM_DYNAMISKE_DIMENSIONER, "#NytDimensionsNavn#", "Omraade");
            sql = Functions.AddSQLParameterBoolean(Functions.AddSQLParameter(sql, "#DimensionsDatatype#", "INT"), "#ErParentChild#", false);
            server.DatabaseDM.ExecuteImmediate(Functions.AddSQLParameter(sql, "#ID_DimensionTable#", "1"));
            // DOMAENE\Kube is stored as a Windows user, not a group, and placed in role
            // dv_Kubebruger. LorroLor is expected to build that role with this single member.
            sql = Functions.AddSQLParameter(Functions.AddSQLParameter(Const.SQL_DM_GEM_BRUGER_KONFIG, "#Login#", @"DOMAENE\Kube"), "#BrugerNavn#", "Kube");
            server.DatabaseDM.ExecuteImmediate(Functions.AddSQLParameterBoolean(Functions.AddSQLParameterBoolean(sql, "#ErWindowsBruger#", true), "#ErWindowsGruppe#", false));
            server.DatabaseDM.ExecuteImmediate(Functions.AddSQLParameter(Functions.AddSQLParameter(Const.SQL_DM_GEM_BRUGER_ROLLE_KONFIG, "#Login#", @"DOMAENE\Kube"), "#RolleNavn#", "dv_Kubebruger"));
            // These info values name the model's data source and view, "Model" as BackupModel
            // built them, and the backup file written above.
            foreach (string[] info in new[] { new[] { "DataSourceModelName", "Model" }, new[] { "BackupFilNavn", "GARRORIOModel.abf" } })
            {
                server.DatabaseDM.ExecuteImmediate(Functions.AddSQLParameter(Functions.AddSQLParameter(Const.SQL_INSERT_SYSTEM_SSAS_INFO, "#Noegle#", info[0]), "#Vaerdi#", info[1]));
            }
            // Only Salg and Lager are registered as measure groups. SalgPrognose is left out, and
            // the Salg cube is then expected to keep only the Salg measure group.
            server.DatabaseDM.ExecuteImmediate(
                "INSERT INTO dbo.System_SSASMeasureGroups (Navn, MeasureGroupID, DSVID, PluginNavn) VALUES (N'Salg', N'Salg', N'Fakta_Salg', N'Standard');\n" +
                "INSERT INTO dbo.System_SSASMeasureGroups (Navn, MeasureGroupID, DSVID, PluginNavn) VALUES (N'Lager', N'Lager', N'Fakta_Lager', N'Standard');");
            // Budget exists in the model but is not chosen.
            VaelgKuber(server, "Salg", "Lager");
            server.Disconnect();

            exitCode = Programs.Run("LorroLor.exe", sqlDir, out output, "/Server:(local)", "/EDVDatabase:EDVKube", "/ErWindowsLogin:True");

            Assert.True(exitCode == 0, output);
            using (Server ssas = new Server())
            {
                ssas.Connect("(local)");
                Database kube = ssas.Databases.FindByName("GARRORIOKube");
                Assert.NotNull(kube);
                // Only the chosen cubes remain; Budget is gone.
                Assert.Equal("Lager,Salg", Names<Cube>(kube.Cubes, c => c.Name));
                Assert.Equal("Salg", Names<MeasureGroup>(kube.Cubes.FindByName("Salg").MeasureGroups, m => m.ID));
                Assert.Equal("Salgsoversigt", Names<Perspective>(kube.Cubes.FindByName("Salg").Perspectives, p => p.Name));
                // The kept dimensions are the time dimensions of the remaining measure groups plus
                // two from the dynamic dimension. Dim_TidBudget and Dim_TidSalgPrognose are gone.
                Assert.Equal("Dim_Omraade,Dim_OmraadeIDKode,Dim_TidLager,Dim_TidSalg", Names<Dimension>(kube.Dimensions, d => d.ID));
                Assert.NotNull(kube.Cubes.FindByName("Salg").Dimensions.FindByName("Dim_Omraade"));
                // The dynamic dimension's key column is appended to the fact query after Beloeb.
                Assert.Equal("SELECT Beloeb , [OmraadeID] from dbo.Fakta_Salg", kube.DataSourceViews[0].Schema.Tables["Fakta_Salg"].ExtendedProperties["QueryDefinition"]);
                // The data source carries the datamart's database name.
                Assert.Equal("DMKube", kube.DataSources[0].Name);
                Role rolle = kube.Roles.FindByName("dv_Kubebruger");
                Assert.Equal(@"DOMAENE\Kube", rolle.Members.Cast<RoleMember>().Single().Name);
                // The role's read access on Salg is the only permission that cube holds.
                Assert.Equal(ReadAccess.Allowed, kube.Cubes.FindByName("Salg").CubePermissions.Cast<CubePermission>().Single().Read);
            }
            // A new connection is opened, because the earlier one was closed before the program
            // ran.
            server = GARRORIO.ServiceFacade.ServiceLocator.DatabaseServerHelper().GetSQLServer(new SQLServerInfo("(local)"), "EDVKube", "DMKube");
            // Rows with an empty SSASCube are filtered out, leaving one row per restored cube.
            DataTable kuber = server.DatabaseDM.ExecuteWithResultsAsDataSet("SELECT SSASCube FROM dbo.System_FrontEnd WHERE FrontEnd = N'SSAS' AND SSASCube <> N'' ORDER BY SSASCube").Tables[0];
            Assert.Equal("Lager,Salg", string.Join(",", kuber.Rows.Cast<DataRow>().Select(r => (string)r[0])));
            // The run leaves the stored choice as it was.
            Assert.Equal("Lager,Salg", ValgteKuber(server));

            // Guiden køres igen med kun Salg valgt: kubedatabasen får kun Salg, og valget står stadig i datamarten.
            VaelgKuber(server, "Salg");
            // Closed before LorroLor runs again against the same databases.
            server.Disconnect();
            exitCode = Programs.Run("LorroLor.exe", sqlDir, out output, "/Server:(local)", "/EDVDatabase:EDVKube", "/ErWindowsLogin:True");
            Assert.True(exitCode == 0, output);
            using (Server ssas = new Server())
            {
                ssas.Connect("(local)");
                Assert.Equal("Salg", Names<Cube>(ssas.Databases.FindByName("GARRORIOKube").Cubes, c => c.Name));
            }
            server = GARRORIO.ServiceFacade.ServiceLocator.DatabaseServerHelper().GetSQLServer(new SQLServerInfo("(local)"), "EDVKube", "DMKube");
            // The datamart keeps the narrower choice after the rerun.
            Assert.Equal("Salg", ValgteKuber(server));
            server.Disconnect();

            // GARRORIO_SSASUtils: backup, og en kubedatabase fra LorroLors setupfil (den sidste kørsels kube).
            Assert.Equal(0, Programs.Run("GARRORIO_SSASUtils.exe", sqlDir, out output, "/server:(local)", "/cubedatabasename:GARRORIOKube", "/backup"));
            // Exactly one backup_GARRORIOKube.abf must exist anywhere under the SSAS_STANDIN_DIR
            // folder.
            Assert.Single(Directory.GetFiles(Environment.GetEnvironmentVariable("SSAS_STANDIN_DIR"), "backup_GARRORIOKube.abf", SearchOption.AllDirectories));
            // Builds GARRORIOKopi from SSAS/GARRORIOKube.xml. The last LorroLor run kept only
            // Salg, so the copy holds only Salg.
            Assert.Equal(0, Programs.Run("GARRORIO_SSASUtils.exe", sqlDir, out output, "/server:(local)", "/xmlfile:SSAS/GARRORIOKube.xml", "/cubedatabasename:GARRORIOKopi"));
            using (Server ssas = new Server())
            {
                ssas.Connect("(local)");
                Assert.Equal("Salg", Names<Cube>(ssas.Databases.FindByName("GARRORIOKopi").Cubes, c => c.Name));
            }
        }
    }
}
