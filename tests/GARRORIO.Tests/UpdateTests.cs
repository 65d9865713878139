/*
 * Runs the wizard's business logic against a data warehouse from ProjectSqlTests, first as a new
 * install and then as a rerun on the same databases. A StateController wraps a GARRORIOState,
 * takes the chosen warehouse and plugin choices, and is passed to the configuration logic from
 * ServiceLocator, which saves to and loads from the databases. The tests cover dataset versions
 * and an SQL login round-tripped through save and load, and the update-in-progress guard used by
 * Begin, Commit and Rollback. They also check that a plugin installed in the first run is shown as
 * chosen on the plugin page, and that the shipped automation files list the plugins and dialogs
 * for each mode.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GARRORIO.Common;
using GARRORIO.Common.Automation;
using GARRORIO.Common.Exceptions;
using GARRORIO.Domain.InfoClasses;
using GARRORIO.Domain.StateController;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Common;
using GARRORIO.Framework.Interface;
using GARRORIO.Interfaces.BusinessLogic;
using GARRORIO.InternalPlugins.InternalStartPlugin;
using GARRORIO.ServiceFacade;
using GARRORIO.Wizard;
using Xunit;

namespace GARRORIO.Tests
{
    /// <summary>Guiden kørt igen på et datavarehus, som den har lavet.</summary>
    public class UpdateTests
    {
        [Fact]
        public void DataSetVersionsAreKeptInTheEdvAndTheDatamartByANewInstallAndAnUpdate()
        {
            ISQLServer server = ProjectSqlTests.NewDataWarehouse("EDV1", "DM1");
            StateController stateController = new StateController(new GARRORIOState());
            // The flag is true for the first run and false for the later run on the same server,
            // which separates a new install from an update.
            stateController.DataWarehouseInfo = ProjectSqlTests.ChosenDataWarehouse(server, true);
            stateController.UsersInfo = new UsersInfo();
            // Et datasæt i version 1.0 med en navngivet dimension, som Standard- og Middle-siderne giver det.
            GARRORIOPluginInfo standard = new GARRORIOPluginInfo();
            // The identity must match the plugin registered in the second run, so
            // LoadConfiguration can put the dataset back into that plugin's info.
            standard.IdentityName = "Standard";
            standard.ChosenDataSetSourcesInfos = new ChosenDataSetSourcesInfos();
            DataSourceSetInfo dataSet = new DataSourceSetInfo();
            // Kilden læses med et SQL-login.
            dataSet.SQLServerInfo = new SQLServerInfo(server.SQLServerInfo.ServerName, "kilde", "hem'melig");
            dataSet.DatabaseName = "Kilde";
            dataSet.DataSetSourceName = "Regnskab";
            dataSet.DataSetSourceVersion = "1.0";
            // The dimension is keyed by its name and carries its code, PC_Count and new name as a
            // hashtable.
            dataSet.DataSetSourceDimensionSet.DimmensionSet.Add("Konto", new Hashtable { { "Code", "Konto" }, { "PC_Count", "0" }, { "NewName", "Konto" } });
            standard.ChosenDataSetSourcesInfos.DataSetSources.Add(dataSet);
            IChosenPluginInfos chosenPluginInfos = new ChosenPluginInfos();
            chosenPluginInfos.ChosenPluginInfosAll.Add(standard);
            stateController.ChosenPluginInfos = chosenPluginInfos;
            ServiceLocator.DataWarehouseInternalPluginConfigLogic().SaveConfiguration(null, stateController);

            // Næste kørsel læser pluginens datasæt fra datamarten og gemmer dem igen.
            StateController update = new StateController(new GARRORIOState());
            update.DataWarehouseInfo = ProjectSqlTests.ChosenDataWarehouse(server, false);
            update.ChosenPluginInfos = new ChosenPluginInfos();
            PluginManager pluginManager = new PluginManager();
            // This info starts empty, and LoadConfiguration fills it. The asserts below read the
            // dataset and password back from it.
            GARRORIOPluginInfo loaded = new GARRORIOPluginInfo { IdentityName = "Standard" };
            pluginManager.Plugins.Add(new TestPlugin(loaded, null));
            ServiceLocator.DataWarehouseInternalPluginConfigLogic().LoadConfiguration(pluginManager, update, null);
            // Saving the loaded state again means the version check below covers both the first
            // save and the save after a load.
            ServiceLocator.DataWarehouseInternalPluginConfigLogic().SaveConfiguration(null, update);

            // Loginets password står krypteret i datamarten og læses tilbage, som det blev skrevet.
            Assert.NotEqual("hem'melig", ((Hashtable)server.DatabaseDM.ExecuteWithResults("SELECT WizardPassword FROM dbo.System_Servere WHERE WizardLogin = N'kilde'")[0])["WizardPassword"]);
            Assert.Equal("hem'melig", ((IDataSourceSetInfo)loaded.ChosenDataSetSourcesInfos.DataSetSources[0]).SQLServerInfo.LoginPassword);

            foreach (ISQLDatabase database in new[] { server.DatabaseEDV, server.DatabaseDM })
            {
                // The first row of each database must hold the version given at install, "1.0", in
                // both the EDV and the datamart.
                Assert.Equal("1.0", ((Hashtable)database.ExecuteWithResults("SELECT DatasaetVersion FROM dbo.System_KildeDatasaets")[0])["DatasaetVersion"]);
            }
        }

        [Fact]
        public void AnUpdateInProgressKeepsASecondWizardOutAndLeavesTheFlagFreeWhenItEnds()
        {
            ISQLServer server = ProjectSqlTests.NewDataWarehouse("EDV1", "DM1");
            IUpdateProcessLogic updates = ServiceLocator.UpdateProcessLogic();
            // Den første guide vælger datavarehuset og begynder sin opdatering (CheckUpdateTransaction Resume).
            ISQLServer first = updates.BeginUpdateTransaction(null, ProjectSqlTests.ChosenDataWarehouse(server, false));

            // En anden guide på samme datavarehus afvises, mens den første kører.
            Assert.Throws<GUIException>(() => updates.BeginUpdateTransaction(null, ProjectSqlTests.ChosenDataWarehouse(server, false)));

            // Den første slutter (Annuller); så kan den næste begynde, og flaget står på 0.
            updates.RollbackUpdateTransaction(first);
            // This Begin succeeds only because the rollback above released the flag.
            ISQLServer next = updates.BeginUpdateTransaction(null, ProjectSqlTests.ChosenDataWarehouse(server, false));
            // Den næste gennemfører sin opdatering (ApplyChanges); så kan endnu en begynde med det samme.
            updates.CommitUpdateTransaction(next, ProjectSqlTests.ChosenDataWarehouse(server, false));
            // A Begin right after the commit, followed at once by Rollback, shows the commit also
            // released the flag.
            updates.RollbackUpdateTransaction(updates.BeginUpdateTransaction(null, ProjectSqlTests.ChosenDataWarehouse(server, false)));
            // The flag is read with a plain string Replace of #Flag#. Its varchar value "0" means
            // no update is in progress.
            Assert.Equal("0", ((Hashtable)server.DatabaseEDV.ExecuteWithResults(Const.SQL_HENT_FLAG.Replace("#Flag#", "opdatering_igang"))[0])["FlagVarcharVaerdi"]);
        }

        /// <summary>Guidens plugins fra plugin-mappen (uden SSAS-kubepluginen, som kun laves, hvor guiden kører).</summary>
        private static PluginManager FolderPlugins(GARRORIOState state)
        {
            // The plugin infos are read from the configured plugin folder and its schema folder.
            ArrayList pluginInfos = ServiceLocator.PluginManagerLogic().InitializeFolderPluginInfos(Configuration.PluginFolderName, Configuration.PluginSchemaFolderName);
            // Single throws unless exactly one "SSAS Cube" info is present, so this helper also
            // requires the folder to ship that plugin once.
            pluginInfos.Remove(pluginInfos.Cast<GARRORIOPluginInfo>().Single(p => p.IdentityName == "SSAS Cube"));
            PluginManager pluginManager = new PluginManager();
            // The plugins are created for the given state, so each run gets plugins bound to its
            // own GARRORIOState.
            pluginManager.Plugins.AddRange(ServiceLocator.PluginManagerLogic().InitializeFolderPlugins(pluginInfos, state));
            return pluginManager;
        }

        [Fact]
        public void TheWebConfigurationPluginInstalledInTheFirstRunIsCheckedOnThePluginPageOfTheNext()
        {
            ISQLServer server = ProjectSqlTests.NewDataWarehouse("EDV1", "DM1");
            GARRORIOState state = new GARRORIOState();
            StateController stateController = new StateController(state);
            stateController.DataWarehouseInfo = ProjectSqlTests.ChosenDataWarehouse(server, true);
            stateController.UsersInfo = new UsersInfo();
            // Første kørsel: pluginen valgt med sit modul, som pluginsiden giver det, og gemt af guidens slutplugin.
            GARRORIOPluginInfo web = (FolderPlugins(state).Plugins.Cast<ILDVPlugin>().Single(p => p.PluginInfo.IdentityName == "WebKonfiguration")).PluginInfo;
            // Assert.Single requires the plugin to have exactly one module, and that module is
            // then marked as chosen.
            web.ChosenPluginModulesInfos.Add(Assert.Single(web.PluginModuleInfos));
            IChosenPluginInfos chosenPluginInfos = new ChosenPluginInfos();
            chosenPluginInfos.ChosenPluginInfosAll.Add(web);
            stateController.ChosenPluginInfos = chosenPluginInfos;
            ServiceLocator.DataWarehouseInternalPluginConfigLogic().SaveConfiguration(null, stateController);

            // Næste kørsel: konfigurationen fra datamarten, så pluginsiden.
            GARRORIOState next = new GARRORIOState();
            StateController update = new StateController(next);
            update.SQLServerInfo = server.SQLServerInfo;
            update.DataWarehouseInfo = ProjectSqlTests.ChosenDataWarehouse(server, false);
            update.ChosenPluginInfos = new ChosenPluginInfos();
            // A new set of plugins for the new state shares no objects with the first run, so the
            // checked node can only come from the configuration saved in the datamart.
            PluginManager pluginManager = FolderPlugins(next);
            ServiceLocator.DataWarehouseInternalPluginConfigLogic().LoadConfiguration(pluginManager, update, null);
            ChoosePluginsDialog page = new ChoosePluginsDialog(update);
            page.SetPluginManager(pluginManager);
            // Showing the page moving forward fills its tree from the plugin manager and the
            // loaded choices.
            page.StartDisplay(GARRORIODialogDirection.Forward);
            // The tree is a private field reached through Dialogs.Control. The node is found by
            // its display text, "Web konfiguration", not by the identity name.
            TreeNode node = Dialogs.Control<TreeView>(page, "treeViewPluginsAndModules").Nodes.Cast<TreeNode>().Single(n => n.Text == "Web konfiguration");
            Assert.True(node.Checked);
        }

        [Fact]
        public void TheShippedAutomationFilesGoThroughTheUpdatePagesAndSsrsAndSsasModesPostProcessOnlyTheirPlugin()
        {
            // Som guiden læser filen for -auto / -mode (Automation-mappen ved siden af programmet).
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Automation");
            // Every mode file must list these plugins in exactly this order.
            string[] plugins = { "Internal Start", "NS", "SLS", "Standard", "GARRORIO_MiddlePlugin", "SSAS Cube", "SSRS", "WebKonfiguration", "Internal End" };
            foreach (PluginMode mode in new[] { PluginMode.Full, PluginMode.SSRS, PluginMode.SSAS })
            {
                // Full efterbehandler alle plugins, SSRS og SSAS kun deres egen; alle gennemløber de samme plugins.
                AutomationConfig config = new AutomationConfigHelper("AutomationConfig" + mode + ".xml", folder, "").AutomationConfig;
                // Assert.Equal on sequences compares both the order and the ids.
                Assert.Equal(plugins, config.pluginList.Select(p => p.id));
                // PostProcessPlugin is used as a filter on the plugin names. Full expects all
                // nine, SSRS expects ["SSRS"], and SSAS expects ["SSAS Cube"].
                Assert.Equal(mode == PluginMode.Full ? plugins : new[] { mode == PluginMode.SSRS ? "SSRS" : "SSAS Cube" }, plugins.Where(config.PostProcessPlugin));
                // Every mode file must hold these four dialog configurations, whichever plugins it
                // post-processes.
                Assert.NotNull(config.GetDialogConfig("GARRORIO_MiddlePlugin", "DimensionMappingDialog"));
                Assert.NotNull(config.GetDialogConfig("WebKonfiguration", "WebKonfigurationDialog"));
                Assert.NotNull(config.GetDialogConfig("SSAS Cube", "SSASDialog"));
                Assert.NotNull(config.GetDialogConfig("SSRS", "SSRSDialog"));
            }
        }
    }
}
