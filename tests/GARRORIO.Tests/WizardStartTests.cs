/*
 * Checks the start of the wizard. The shipped plugin configuration files must yield the internal
 * start and end plugins, the setup folder's plugins and the plugin folder's plugins in a fixed
 * order. The server and data-warehouse pages must accept or refuse what a user types. The page
 * tests create a warehouse named EDV1 and DM1 on the local server first, set the pages' private
 * controls through Dialogs.Control, and call ValidateTermination while Dialogs.AnswerMessageBoxes
 * closes any box and collects its title for comparison.
 */
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using GARRORIO.Common;
using GARRORIO.Domain.StateController;
using GARRORIO.Framework.Common;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Interface;
using GARRORIO.Interfaces.BusinessLogic;
using GARRORIO.InternalPlugins.InternalStartPlugin;
using GARRORIO.ServiceFacade;
using Xunit;

namespace GARRORIO.Tests
{
    public class WizardStartTests
    {
        [Fact]
        public void TheShippedPluginConfigsGiveTheInternalPluginsAndTheFolderPluginsInTheirOrder()
        {
            GARRORIOState state = new GARRORIOState();
            IPluginManagerLogic logic = ServiceLocator.PluginManagerLogic();

            // The start plugin's info must point at InternalStart.xml as its EDV config file,
            // while the end plugin is checked only by its PluginType.
            ILDVPlugin start = logic.InitializeInternalStartPlugin(state);
            Assert.Equal(Const.INTERNALSTART_PLUGIN_IDENTITYNAME, start.PluginInfo.IdentityName);
            Assert.EndsWith("InternalStart.xml", start.PluginInfo.PluginConfigEDVXMLFileLocation);
            Assert.Equal(PluginType.InternalEnd, logic.InitializeInternalEndPlugin(state).PluginInfo.PluginType);
            // The setup folder's TALRENIX plugins; the internal plugins' config files lie there too but are none.
            Assert.Equal(new[] { "NS", "SLS" }, logic.InitializeTALRENIXFolderPlugins(Configuration.SetupFolderName, Configuration.PluginSchemaFolderName, state)
                .Cast<ILDVPlugin>().Select(p => p.PluginInfo.IdentityName));

            // Each Single below fails unless the plugin folder holds exactly one info with that
            // name.
            ArrayList pluginInfos = logic.InitializeFolderPluginInfos(Configuration.PluginFolderName, Configuration.PluginSchemaFolderName);
            // The SSAS cube plug-in, a data-warehouse plug-in like the other CALDALIA plug-ins (the wizard hands those
            // the server connection), is made only where the wizard runs: it reads SSAS\SSASCubeModules.xml beside the
            // program (Application.StartupPath), here the test host's folder. Its dimensions come from cube sources.
            GARRORIOPluginInfo ssas = pluginInfos.Cast<GARRORIOPluginInfo>().Single(p => p.IdentityName == "SSAS Cube");
            Assert.Equal(PluginType.DataWareHouse, ssas.PluginType);
            Assert.True(pluginInfos.Cast<GARRORIOPluginInfo>().Single(p => p.IdentityName == "Standard").CubeSource);
            // The cube info is removed before plugins are made, so four plugins come back, in the
            // order of their configs.
            pluginInfos.Remove(ssas);
            ArrayList plugins = logic.InitializeFolderPlugins(pluginInfos, state);
            // The Middle plug-in names the dimensions of the data sets chosen before it.
            Assert.Equal(new[] { "Standard", "GARRORIO_MiddlePlugin", "SSRS", "WebKonfiguration" }, plugins.Cast<ILDVPlugin>().Select(p => p.PluginInfo.IdentityName));
            ILDVPlugin standard = (ILDVPlugin)plugins[0];
            Assert.Equal("Standard", standard.PluginInfo.IdentityName);
            Assert.Equal(PluginType.DataWareHouse, standard.PluginInfo.PluginType);
            // Assert.Single fails unless Standard has exactly one module, and it returns that
            // module.
            ILDVPluginModuleInfo module = (ILDVPluginModuleInfo)Assert.Single(standard.PluginInfo.PluginModuleInfos);
            // The module's default role is the one the user pages give each chosen user.
            Assert.Equal("Standardbruger", ((IRoleInfo)Assert.Single(module.DefaultRoles)).Title);
            // The data sets' dimensions (for the Middle page) come from the config's query.
            Assert.Contains("dbo.StandardDimension", standard.PluginInfo.DataSetDimensionSetSQL);
        }

        [Fact]
        public void TheServerPageRefusesAWrongPasswordAndALoginWithoutSysadminAndChecksTheServer()
        {
            ISQLServer server = ProjectSqlTests.NewDataWarehouse("EDV1", "DM1");
            // Two logins with the same password are created, and only wizard is made sysadmin.
            server.DatabaseMaster.ExecuteImmediate("EXEC sp_addlogin 'wizard', 'rigtig'\nEXEC sp_addsrvrolemember 'wizard', 'sysadmin'\nEXEC sp_addlogin 'laeser', 'rigtig'");
            MainSQLServerDialog page = new MainSQLServerDialog(new StateController(new GARRORIOState()));
            page.StartDisplay(GARRORIODialogDirection.Forward);
            // The server list must already offer (local) after StartDisplay.
            Assert.Contains("(local)", Dialogs.Control<ComboBox>(page, "cbbSQLServer").Items.Cast<string>());
            Dialogs.Control<ComboBox>(page, "cbbSQLServer").Text = "(local)";
            // SQL Server authentication is chosen, so the user name and password boxes are what
            // the check uses.
            Dialogs.Control<RadioButton>(page, "radioButton_SQLServerLogin").Checked = true;
            Label message = Dialogs.Control<Label>(page, "lblTestMessage");

            // Both attempts must fail with one box titled Fejl ved login: first a right login with
            // a wrong password, then a right password on a login without sysadmin.
            foreach (string[] login in new[] { new[] { "wizard", "forkert" }, new[] { "laeser", "rigtig" } })
            {
                Dialogs.Control<TextBox>(page, "textBox_UserName").Text = login[0];
                Dialogs.Control<TextBox>(page, "textBox_PassWord").Text = login[1];
                bool valid = true;
                Assert.Equal(new[] { "Fejl ved login" }, Dialogs.AnswerMessageBoxes(() => valid = page.ValidateTermination(GARRORIODialogDirection.Initated)));
                Assert.False(valid);
            }
            // The label keeps the reason for the second, last failure.
            Assert.Equal("Den anvendte login har ikke administrative rettigheder til SQL serveren.", message.Text);

            // The password box still holds rigtig from the second attempt, so only the user name
            // is switched back to the sysadmin login.
            Dialogs.Control<TextBox>(page, "textBox_UserName").Text = "wizard";
            Assert.True(page.ValidateTermination(GARRORIODialogDirection.Initated));
            Assert.Equal("Serverforbindelse ok!", message.Text);
            // The collation label shows the server's collation, so this line expects a server set
            // to Danish_Greenlandic_100_CS_AS.
            Assert.Equal("Danish_Greenlandic_100_CS_AS", Dialogs.Control<Label>(page, "lblCollationInfo").Text);

            // En gemt server vælges på listen, uanset store og små bogstaver.
            StateController saved = new StateController(new GARRORIOState());
            // The saved name is (LOCAL), while the list shows (local).
            saved.SQLServerInfo = new SQLServerInfo("(LOCAL)");
            MainSQLServerDialog again = new MainSQLServerDialog(saved);
            again.StartDisplay(GARRORIODialogDirection.Forward);
            Assert.Equal("(local)", Dialogs.Control<ComboBox>(again, "cbbSQLServer").Text);
        }

        [Fact]
        public void TheDataWarehousePageListsTheDatamartAndRefusesItsNameForANewOne()
        {
            // The return value is not kept, because the page lists the local server by itself.
            ProjectSqlTests.NewDataWarehouse("EDV1", "DM1");
            GARRORIOState state = new GARRORIOState();
            StateController stateController = new StateController(state);
            stateController.SQLServerInfo = new SQLServerInfo("(local)");
            ChooseDataWarehouseDialog page = new ChooseDataWarehouseDialog(stateController);
            page.StartDisplay(GARRORIODialogDirection.Forward);
            // Exactly one item, DM1, must be listed, so EDV1 is not offered as a data warehouse.
            Assert.Equal("DM1", Assert.Single(Dialogs.Control<ListView>(page, "listView_DataWarehouses").Items.Cast<ListViewItem>()).Text);

            Dialogs.Control<RadioButton>(page, "radioButton_CreateDataWarehouse").Checked = true;
            TextBox name = Dialogs.Control<TextBox>(page, "textBox_NewDataWarehouseName");
            bool valid = true;
            // An existing datamart name and an empty name are each refused with a box titled
            // Manglende oplysninger.
            foreach (string refused in new[] { "DM1", "" })
            {
                name.Text = refused;
                Assert.Equal(new[] { "Manglende oplysninger" }, Dialogs.AnswerMessageBoxes(() => valid = page.ValidateTermination(GARRORIODialogDirection.Forward)));
                Assert.False(valid);
            }
            // A name not yet on the server passes with no box.
            name.Text = "DM2";
            Assert.Empty(Dialogs.AnswerMessageBoxes(() => valid = page.ValidateTermination(GARRORIODialogDirection.Forward)));
            Assert.True(valid);
        }
    }
}
