/*
 * Tests the account source lists and plugin handling reached through ServiceLocator, built on
 * ProjectSqlTests.NewDataWarehouse. SourceDatabase uses SMO to create extra source databases on
 * the local server, each with a given collation and setup script. The tests check which companies
 * and payroll groups the source lists return, and that loading then saving a new NS plugin's
 * configuration writes default main account types to the datamart. They also check that, of two
 * plugins registered in an existing EDV, only Gammel comes back as a DummyPlugin, and that a
 * third-party SQL file plugin's PostProcess runs its file in both databases.
 */
using System.Collections;
using System.Linq;
using GARRORIO.Domain.InfoClasses;
using GARRORIO.Domain.StateController;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Interface;
using GARRORIO.Interfaces.DBHelper;
using GARRORIO.ServiceFacade;
using Microsoft.SqlServer.Management.Smo;
using Xunit;

namespace GARRORIO.Tests
{
    public class TalrenixPluginTests
    {
        /// <summary>En kildedatabase på stand-in'ens server, som guidens kilder ligger dér.</summary>
        private static void SourceDatabase(string name, string collation, string script)
        {
            Database database = new Database(new Server("(local)"), name);
            // Collation is set before Create, so the database is made with it; the payroll
            // database passes null.
            database.Collation = collation;
            database.Create();
            database.ExecuteNonQuery(script, Microsoft.SqlServer.Management.Common.ExecutionTypes.Default);
        }

        [Fact]
        public void TheSourceListsGiveTheNavisionCompaniesOfTheChosenVersionsAndTheSlsPayrollGroups()
        {
            ISQLServer server = ProjectSqlTests.NewDataWarehouse("EDV1", "DM1");
            // Two companies, each with its own Version table: Kommune A at NS4.00.1 and Kommune B
            // at NS5.00.1.
            string navision = "CREATE TABLE [dbo].[$ndo$tenantproperty] ([tenantid] nvarchar(128))\nGO\nCREATE TABLE [dbo].[Company] ([Name] nvarchar(30))\nGO\n" +
                "INSERT INTO [dbo].[Company] VALUES (N'Kommune A')\nINSERT INTO [dbo].[Company] VALUES (N'Kommune B')\nGO\n" +
                "CREATE TABLE [dbo].[Kommune A$Version] ([Version No_] nvarchar(20))\nCREATE TABLE [dbo].[Kommune B$Version] ([Version No_] nvarchar(20))\nGO\n" +
                "INSERT INTO [dbo].[Kommune A$Version] VALUES (N'NS4.00.1')\nINSERT INTO [dbo].[Kommune B$Version] VALUES (N'NS5.00.1')";
            SourceDatabase("Navision", "Danish_Norwegian_CI_AS", navision);
            // Same tables, but a collation outside NS70SupportedCollations: not a Navision source.
            SourceDatabase("NavisionGl", "Latin1_General_CI_AS", navision);
            SourceDatabase("Loen", null, "CREATE TABLE dbo.LoenStatus (DatabaseType nvarchar(10), LoenGruppeNavn nvarchar(50), CurrentVersion nvarchar(10))\nGO\n" +
                "INSERT INTO dbo.LoenStatus VALUES (N'SLS', N'Timelønnede', N'2.1')\nINSERT INTO dbo.LoenStatus VALUES (N'SLS', N'', N'2.1')");

            IAccountSourceHelper sources = ServiceLocator.AccountSourceHelper();
            sources.DBServer = ServiceLocator.DatabaseServerHelper().GetSQLServer(server.SQLServerInfo, true);
            // Only Kommune A is returned: its NS4.00.1 falls under NS4.00 in the requested list,
            // Kommune B's NS5.00.1 matches neither entry, and the second database is left out for
            // its collation. The version comes back as NS4.00.
            IDataSourceSetInfo company = (IDataSourceSetInfo)Assert.Single(sources.GetNSDataSetSources("#NS3.60#NS4.00#", false));
            Assert.Equal(new[] { "Navision", "Kommune A", "NS4.00" }, new[] { company.DatabaseName, company.DataSetSourceName, company.DataSetSourceVersion });

            // Both SLS rows are at version 2.1; only the one with a non-empty group name is
            // returned for 1.0, and a request for 3.0 returns none.
            IDataSourceSetInfo payrollGroup = (IDataSourceSetInfo)Assert.Single(sources.GetSLSDataSetSources("1.0", false));
            Assert.Equal(new[] { "Loen", "Timelønnede" }, new[] { payrollGroup.DatabaseName, payrollGroup.DataSetSourceName });
            Assert.Empty(sources.GetSLSDataSetSources("3.0", false));
        }

        [Fact]
        public void ANewNavisionPluginGetsTheDefaultMainAccountTypesAndSavesThemInTheDatamart()
        {
            ISQLServer server = ProjectSqlTests.NewDataWarehouse("EDV1", "DM1");
            StateController stateController = new StateController(new GARRORIOState());
            // An existing data warehouse (createNew false), set on the controller before loading.
            DataWarehouseInfo dataWarehouseInfo = ProjectSqlTests.ChosenDataWarehouse(server, false);
            stateController.DataWarehouseInfo = dataWarehouseInfo;
            ILDVPluginInfo ns = new GARRORIOPluginInfo();

            // Load runs first, so the info holds the defaults that Save then writes.
            ServiceLocator.DataWarehouseNSPluginConfigLogic().LoadConfiguration(null, stateController, ns);
            ServiceLocator.DataWarehouseNSPluginConfigLogic().SaveConfiguration(ns, stateController);

            Hashtable rows = server.DatabaseDM.ExecuteWithResults("SELECT HovedartNavn, KontoplanVersion FROM dbo.System_Hovedarter ORDER BY HovedartNr");
            // Hashtable values have no defined order, so the SQL ORDER BY cannot be relied on;
            // OrderBy on n == "Anlæg" puts false first, giving Drift, then Anlæg.
            Assert.Equal(new[] { "Drift", "Anlæg" }, rows.Values.Cast<Hashtable>().Select(r => r["HovedartNavn"].ToString()).OrderBy(n => n == "Anlæg"));
            Assert.All(rows.Values.Cast<Hashtable>(), r => Assert.Equal("2", r["KontoplanVersion"].ToString()));
        }

        [Fact]
        public void APluginRegisteredInAnExistingEdvWithNoAssemblyHereIsCarriedAsADummyPlugin()
        {
            ISQLServer server = ProjectSqlTests.NewDataWarehouse("EDV1", "DM1");
            // Two registered plug-ins with a data set each: NS, which is here, and one that is not.
            server.DatabaseEDV.ExecuteImmediate("INSERT INTO dbo.System_Servere (ServerNavn) VALUES (N'KILDE')\nINSERT INTO dbo.System_KildeDatabaser (ServerID, DatabaseNavn) VALUES (1, N'Kilde')\n" +
                "INSERT INTO dbo.System_Plugins (PluginNavn, VisningsNavn) VALUES (N'Gammel', N'Gammelt plugin')\nINSERT INTO dbo.System_Plugins (PluginNavn, VisningsNavn) VALUES (N'NS', N'Navision')\n" +
                "INSERT INTO dbo.System_KildeDatasaets (PluginID, KildeDatabaseID, DatasaetNavn) SELECT PluginID, 1, N'A' FROM dbo.System_Plugins WHERE PluginNavn IN (N'Gammel', N'NS')");
            DataWarehouseInfo dataWarehouseInfo = ProjectSqlTests.ChosenDataWarehouse(server, false);
            GARRORIOState state = new GARRORIOState();
            // The plugins found in the setup and schema folders, passed to the dummy lookup below.
            ArrayList plugins = ServiceLocator.PluginManagerLogic().InitializeTALRENIXFolderPlugins(GARRORIO.Common.Configuration.SetupFolderName, GARRORIO.Common.Configuration.PluginSchemaFolderName, state);

            // Of Gammel and NS, only Gammel comes back, as a DummyPlugin.
            ILDVPlugin dummy = (ILDVPlugin)Assert.Single(ServiceLocator.PluginManagerLogic().InitializeDummyPlugins(plugins, dataWarehouseInfo, state));
            Assert.Equal("Gammel", dummy.PluginInfo.IdentityName);
            Assert.IsType<GARRORIO.IxraVia.DummyPlugin.DummyPlugin>(dummy);
        }

        [Fact]
        public void AnAddedSqlFileRunsInBothDatabasesWhenItsPluginIsPostProcessed()
        {
            ISQLServer server = ProjectSqlTests.NewDataWarehouse("EDV1", "DM1");
            string file = System.IO.Path.GetTempFileName();
            // The file creates dbo.Egen and inserts one row, which the checks below read from each
            // database.
            System.IO.File.WriteAllText(file, "CREATE TABLE dbo.Egen (Navn nvarchar(20))\nGO\nINSERT INTO dbo.Egen VALUES (N'fra fil')");
            // As ChoosePluginsDialog's advanced form gives it.
            GARRORIOPluginInfo pluginInfo = new GARRORIOPluginInfo();
            pluginInfo.PluginType = GARRORIO.Common.PluginType.SQLSingleModulePlugin;
            pluginInfo.IdentityName = pluginInfo.DisplayName = "Egen";
            pluginInfo.Filename = file;
            GARRORIOState state = new GARRORIOState();
            DataWarehouseInfo dataWarehouseInfo = ProjectSqlTests.ChosenDataWarehouse(server, false);
            // The controller is not kept; only state is passed on.
            new StateController(state).DataWarehouseInfo = dataWarehouseInfo;

            ILDVPlugin plugin = (ILDVPlugin)Assert.Single(ServiceLocator.PluginManagerLogic().InitializeThirdPartyPlugin(pluginInfo, GARRORIO.Common.Configuration.PluginSchemaFolderName, state));
            Assert.True(plugin.PostProcess().RunSucceeded);
            foreach (ISQLDatabase database in new[] { server.DatabaseEDV, server.DatabaseDM })
            {
                // [0] takes the first row of the result, whose Navn must be the value the file
                // inserted.
                Assert.Equal("fra fil", ((Hashtable)database.ExecuteWithResults("SELECT Navn FROM dbo.Egen")[0])["Navn"]);
            }
        }
    }
}
