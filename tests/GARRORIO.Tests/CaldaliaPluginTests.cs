/*
 * Integration tests of wizard plugins. ChosenFolderPlugin loads a plugin from the plugin folder,
 * loads its configuration and adds it to the state's chosen plugins. Shown places each page on a
 * PluginManager form, as the wizard does. The tests then step through StartDisplay,
 * ValidateTermination and EndDisplay, set SQLServer on the plugin and call PostProcess. Finally
 * they check rows and flags in the data warehouse that ProjectSqlTests.NewDataWarehouse creates,
 * and the state of the web, Analysis Services and report servers. The SSAS and SSRS tests point
 * their directory environment variables at new temp folders, so each test starts with empty
 * servers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using DorveTix.SSAS;
using DorveTix.SSRS;
using DorveTix.WebKonfiguration;
using GARRORIO.Common;
using GARRORIO.Common.Interfaces;
using GARRORIO.Domain.InfoClasses;
using GARRORIO.Domain.StateController;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Common;
using GARRORIO.Framework.Interface;
using GARRORIO.Interfaces.BusinessLogic;
using GARRORIO.ServiceFacade;
using GARRORIO.Wizard;
using Microsoft.AnalysisServices;
using Xunit;

namespace GARRORIO.Tests
{
    public class CaldaliaPluginTests
    {
        /// <summary>Pluginen fra dens konfigurationsfil i plugin-mappen, valgt i state og knyttet til en guide, hvis beskeder samles.</summary>
        private static ILDVStatePlugin ChosenFolderPlugin(string identity, StateController stateController, List<string> messages)
        {
            IPluginManagerLogic logic = ServiceLocator.PluginManagerLogic();
            // Reads the plugin infos from the configured plugin and schema folders; no plugin
            // objects are made yet.
            ArrayList pluginInfos = logic.InitializeFolderPluginInfos(Configuration.PluginFolderName, Configuration.PluginSchemaFolderName);
            // SSAS-kubepluginen laves kun, hvor guiden kører (se WizardStartTests), eller hvor testen har lagt dens fil.
            if (identity != "SSAS Cube")
            {
                // Single throws unless the folder holds exactly one "SSAS Cube" info, so these
                // tests need that file present even when another plugin is wanted.
                pluginInfos.Remove(pluginInfos.Cast<GARRORIOPluginInfo>().Single(p => p.IdentityName == "SSAS Cube"));
            }
            // Exactly one created plugin must carry the requested identity, otherwise Single
            // throws.
            ILDVPlugin plugin = logic.InitializeFolderPlugins(pluginInfos, stateController.State)
                .Cast<ILDVPlugin>().Single(p => p.PluginInfo.IdentityName == identity);
            PluginManager pluginManager = new PluginManager();
            // Every plugin message is collected; the tests join the messages as the failure text
            // when PostProcess does not succeed.
            pluginManager.PluginMessage += (level, message) => messages.Add(message);
            ((ILDVStatePlugin)plugin).SetPluginManager(pluginManager);
            // Som i guiden: konfigurationen indlæses, før pluginen vælges.
            ((ILDVStatePlugin)plugin).LoadConfiguration();
            // State gemmer kopier: listen hentes, udvides og gemmes igen.
            IChosenPluginInfos chosenPluginInfos = stateController.ChosenPluginInfos ?? new ChosenPluginInfos();
            // When the state already holds chosen plugins, as in the middle-plugin test with its
            // "Standard" source, the new plugin is appended next to them. When it holds none, a
            // new list is started.
            chosenPluginInfos.ChosenPluginInfosAll.Add(plugin.PluginInfo);
            stateController.ChosenPluginInfos = chosenPluginInfos;
            return (ILDVStatePlugin)plugin;
        }

        /// <summary>Siden på guidens formular, som guiden viser den.</summary>
        private static T Shown<T>(ILDVDialog dialog) where T : Control
        {
            // The form is a PluginManager because pages call FindForm and cast it to IMessageForm
            // to show messages, as the middle-plugin and SSRS tests check.
            PluginManager form = new PluginManager();
            form.Controls.Add((Control)dialog);
            // Each call makes a new form. Controls that a page opens on its form, such as the SSRS
            // folder chooser, are therefore found through page.Parent.
            form.Show();
            return (T)dialog;
        }

        [Fact]
        public void TheWebPageRefusesAnEmptyUrlAndPostProcessingSavesTheUrlFlagsAndTheWebScriptsInTheDatamart()
        {
            // Creates the EDV and datamart databases that PostProcess writes into and the flag
            // assertions read from.
            ISQLServer server = ProjectSqlTests.NewDataWarehouse("EDV1", "DM1");
            StateController stateController = new StateController(new GARRORIOState());
            List<string> messages = new List<string>();
            ILDVStatePlugin plugin = ChosenFolderPlugin("WebKonfiguration", stateController, messages);

            // En webserver med mappens index.html, som siden tjekker forbindelsen til.
            TcpListener port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            string url = "http://localhost:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
            port.Stop();
            using (HttpListener webServer = new HttpListener())
            {
                // The prefix keeps its trailing slash, which HttpListener requires.
                webServer.Prefixes.Add(url);
                webServer.Start();
                // Only one request is answered, with status 200. The page's connection check must
                // therefore make a single request while the listener is open.
                webServer.BeginGetContext(result => { HttpListenerContext context = webServer.EndGetContext(result); context.Response.StatusCode = 200; context.Response.Close(); }, null);

                WebKonfigurationDialog page = Shown<WebKonfigurationDialog>(plugin.GetFirstDialog());
                page.StartDisplay(GARRORIODialogDirection.Forward);
                // StartDisplay fills the URL box with the configured default web server URL.
                Assert.Equal(Configuration.WebKonfigurationWebServerURL, Dialogs.Control<TextBox>(page, "tbxWebsiteUrl").Text);
                Dialogs.Control<TextBox>(page, "tbxWebsiteUrl").Text = "";
                bool valid = true;
                // AnswerMessageBoxes returns the texts of the message boxes shown during the call.
                // An empty URL gives exactly this one message and a false result.
                Assert.Equal(new[] { "Webserver oplysninger mangler" }, Dialogs.AnswerMessageBoxes(() => valid = page.ValidateTermination(GARRORIODialogDirection.Forward)));
                Assert.False(valid);

                Dialogs.Control<TextBox>(page, "tbxWebsiteUrl").Text = url.TrimEnd('/');
                Dialogs.Control<TextBox>(page, "tbxWebsitePrefix").Text = "GARRORIO";
                // No message box and a true result mean the check reached the listener.
                Assert.Empty(Dialogs.AnswerMessageBoxes(() => valid = page.ValidateTermination(GARRORIODialogDirection.Forward)));
                Assert.True(valid);
                page.EndDisplay(GARRORIODialogDirection.Forward);
            }

            // Som guiden efterbehandler et datavarehusplugin: med forbindelse til EDV og datamart.
            plugin.SQLServer = server;
            // SQLServer is set first because post-processing writes through it to the EDV and the
            // datamart.
            GARRORIOPluginPostProcessResult postProcess = plugin.PostProcess();
            Assert.True(postProcess.RunSucceeded, string.Join("\n", messages));

            string text;
            bool? bit;
            server.GetFlagDM("WebKonfigurationURL", out text, out bit);
            Assert.Equal(url, text);
            server.GetFlagDM("WebKonfigurationPrefix", out text, out bit);
            Assert.Equal("GARRORIO", text);
            // Single requires exactly one web script row after post-processing.
            DataRow script = server.DatabaseDM.ExecuteWithResultsAsDataSet("SELECT ScriptNavn, ScriptType, ScriptVaerdi FROM dbo.System_WebScripts").Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal("WebKonfiguration|web", script["ScriptNavn"] + "|" + script["ScriptType"]);
            Assert.Contains("WebKonfigurationURL", script["ScriptVaerdi"].ToString());
        }

        [Fact]
        public void ADimensionNamedOnTheMiddlePageIsSavedAsADynamicDimensionInTheDatamart()
        {
            ISQLServer server = ProjectSqlTests.NewDataWarehouse("EDV1", "DM1");
            StateController stateController = new StateController(new GARRORIOState());
            // The chosen warehouse is put into state before the middle plugin loads.
            DataWarehouseInfo dataWarehouseInfo = ProjectSqlTests.ChosenDataWarehouse(server, true);
            stateController.DataWarehouseInfo = dataWarehouseInfo;

            // Et datasæt med to dimensioner, valgt i et datakildeplugin.
            GARRORIOPluginInfo source = new GARRORIOPluginInfo();
            source.IdentityName = "Standard";
            source.ChosenDataSetSourcesInfos = new ChosenDataSetSourcesInfos();
            DataSourceSetInfo dataSet = new DataSourceSetInfo();
            dataSet.SQLServerInfo = server.SQLServerInfo;
            dataSet.DatabaseName = "Kilde";
            dataSet.DataSetSourceName = "Regnskab";
            foreach (string code in new[] { "Konto", "Afdeling" })
            {
                dataSet.DataSetSourceDimensionSet.DimmensionSet.Add(code, new Hashtable { { "Code", code }, { "PC_Count", "0" } });
            }
            source.ChosenDataSetSourcesInfos.DataSetSources.Add(dataSet);
            IChosenPluginInfos chosenPluginInfos = new ChosenPluginInfos();
            chosenPluginInfos.ChosenPluginInfosAll.Add(source);
            stateController.ChosenPluginInfos = chosenPluginInfos;
            List<string> messages = new List<string>();
            ILDVStatePlugin plugin = ChosenFolderPlugin("GARRORIO_MiddlePlugin", stateController, messages);

            UserControl page = Shown<UserControl>(plugin.GetFirstDialog());
            ((ILDVDialog)page).StartDisplay(GARRORIODialogDirection.Forward);
            ListView names = Dialogs.Control<ListView>(page, "lvxDimNames");
            ListView maps = Dialogs.Control<ListView>(page, "lvxMaps");
            // The third column of the mapping list holds the source code. Sorting makes the check
            // independent of the page's order.
            Assert.Equal(new[] { "Afdeling", "Konto" }, maps.Items.Cast<ListViewItem>().Select(i => i.SubItems[2].Text).OrderBy(n => n));
            // Siden beder om navne i guidens beskedfelt.
            Assert.False(((ILDVDialog)page).ValidateTermination(GARRORIODialogDirection.Forward));
            Assert.Equal("Mapning af kildenavne mangler", Dialogs.Control<GroupBox>(((IMessageForm)page.FindForm()).DialogMessage, "gbxHeadLine").Text.Trim());

            // Konto får et nyt navn; Afdeling beholder kildenavnet.
            Dialogs.Control<TextBox>(page, "tbxName").Text = "Kontonummer";
            // Adds "Kontonummer" to the list of new names. The next lines select it with the Konto
            // mapping, and Rename maps Konto to that name.
            Dialogs.Control<Button>(page, "btnAddDimName").PerformClick();
            names.Items.Cast<ListViewItem>().Single(i => i.Text == "Kontonummer").Selected = true;
            maps.Items.Cast<ListViewItem>().Single(i => i.SubItems[2].Text == "Konto").Selected = true;
            Dialogs.Control<Button>(page, "btnRename").PerformClick();
            // The ListView keeps earlier selections, so Konto is deselected before Afdeling gets
            // its own source name through copy.
            maps.SelectedItems.Clear();
            maps.Items.Cast<ListViewItem>().Single(i => i.SubItems[2].Text == "Afdeling").Selected = true;
            Dialogs.Control<Button>(page, "btnCopyName").PerformClick();
            Assert.True(((ILDVDialog)page).ValidateTermination(GARRORIODialogDirection.Forward));
            ((ILDVDialog)page).EndDisplay(GARRORIODialogDirection.Forward);

            // Afdeling fravælges efter at have fået navn; siden kan forlades igen, når den vises på ny, og Afdeling vælges tilbage.
            ((ILDVDialog)page).StartDisplay(GARRORIODialogDirection.Backward);
            // Looks up a mapping row by source code; Single fails if the code is missing or
            // repeated.
            Func<string, ListViewItem> map = code => maps.Items.Cast<ListViewItem>().Single(i => i.SubItems[2].Text == code);
            map("Afdeling").Selected = true;
            // Toggling Afdeling out after it got a name still lets the page be left, as the
            // validation after the next StartDisplay shows.
            Dialogs.Control<Button>(page, "btnJunkToogle").PerformClick();
            ((ILDVDialog)page).EndDisplay(GARRORIODialogDirection.Forward);
            ((ILDVDialog)page).StartDisplay(GARRORIODialogDirection.Forward);
            Assert.True(((ILDVDialog)page).ValidateTermination(GARRORIODialogDirection.Forward));
            // Afdeling is toggled back in and given its source name again, and the page validates
            // once more.
            maps.SelectedItems.Clear();
            map("Afdeling").Selected = true;
            Dialogs.Control<Button>(page, "btnJunkToogle").PerformClick();
            Dialogs.Control<Button>(page, "btnCopyName").PerformClick();
            Assert.True(((ILDVDialog)page).ValidateTermination(GARRORIODialogDirection.Forward));
            ((ILDVDialog)page).EndDisplay(GARRORIODialogDirection.Forward);

            // Guidens slutplugin gemmer de valgte plugins med mapningen (her uden brugere); Middle pluginets efterbehandling følger.
            stateController.UsersInfo = new UsersInfo();
            // Saves the chosen plugins and the mapping. The middle plugin's PostProcess then
            // writes the dynamic dimensions into the datamart.
            ServiceLocator.DataWarehouseInternalPluginConfigLogic().SaveConfiguration(null, stateController);
            Assert.True(plugin.PostProcess().RunSucceeded, string.Join("\n", messages));
            DataTable dimensions = server.DatabaseDM.ExecuteWithResultsAsDataSet("SELECT NytDimensionsNavn FROM dbo.System_DynamiskeDimensioner ORDER BY NytDimensionsNavn").Tables[0];
            // Konto was renamed and Afdeling kept its source name, so the sorted names are
            // Afdeling then Kontonummer.
            Assert.Equal(new[] { "Afdeling", "Kontonummer" }, dimensions.Rows.Cast<DataRow>().Select(r => r[0].ToString()));
        }

        [Fact]
        public void TheCubePageListsTheServersCubeDatabasesAndPostProcessingSavesTheChoiceAndGivesTheServiceUserTheServerRole()
        {
            ISQLServer server = ProjectSqlTests.NewDataWarehouse("EDV1", "DM1");
            StateController stateController = new StateController(new GARRORIOState());
            stateController.DataWarehouseInfo = ProjectSqlTests.ChosenDataWarehouse(server, false);
            stateController.SQLServerInfo = server.SQLServerInfo;
            stateController.SQLServerList = new ArrayList { "(local)" };
            // A new folder per run means the server sees only the database made below.
            Environment.SetEnvironmentVariable("SSAS_STANDIN_DIR", Path.Combine(Path.GetTempPath(), "ssas_" + Guid.NewGuid().ToString("N")));
            using (Server ssas = new Server())
            {
                ssas.Connect("(local)");
                Database kuber = new Database();
                kuber.ID = kuber.Name = "Kuber";
                ssas.Databases.Add(kuber);
                // Update saves the new "Kuber" database on the server, so the page can list it.
                kuber.Update();
            }
            // Pluginen læser SSAS\SSASCubeModules.xml ved siden af programmet, her testværtens mappe.
            string modules = Path.Combine(System.Windows.Forms.Application.StartupPath, "SSAS");
            Directory.CreateDirectory(modules);
            // The modules file is copied next to the application and deleted in the finally block.
            // It is therefore present only while the plugin loads and LoadConfiguration runs.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SSAS", "SSASCubeModules.xml"), Path.Combine(modules, "SSASCubeModules.xml"), true);
            List<string> messages = new List<string>();
            ILDVStatePlugin plugin;
            try
            {
                plugin = ChosenFolderPlugin("SSAS Cube", stateController, messages);
            }
            finally
            {
                Directory.Delete(modules, true);
            }

            // Siden vælger datavarehusets server og viser dens kubedatabaser; en eksisterende skal accepteres overskrevet.
            SSASDialog page = Shown<SSASDialog>(plugin.GetFirstDialog());
            page.StartDisplay(GARRORIODialogDirection.Forward);
            ComboBox databases = Dialogs.Control<ComboBox>(page, "cbxDSODatabases");
            // "Kuber" is the only cube database on the server, so it is the only entry.
            Assert.Equal(new[] { "Kuber" }, databases.Items.Cast<string>());
            databases.SelectedIndex = 0;
            // Choosing an existing database is refused until cbxAccept confirms it may be
            // overwritten.
            Assert.False(page.ValidateTermination(GARRORIODialogDirection.Forward));
            Dialogs.Control<CheckBox>(page, "cbxAccept").Checked = true;
            Assert.True(page.ValidateTermination(GARRORIODialogDirection.Forward));
            page.EndDisplay(GARRORIODialogDirection.Forward);

            plugin.SQLServer = server;
            Assert.True(plugin.PostProcess().RunSucceeded, string.Join("\n", messages));
            DataRow frontEnd = server.DatabaseDM.ExecuteWithResultsAsDataSet("SELECT FrontEndServer, FrontEndPakke FROM dbo.System_FrontEnd WHERE FrontEnd = 'SSAS'").Tables[0].Rows.Cast<DataRow>().Single();
            // The server is saved as "(LOCAL)", the upper-cased form of the chosen "(local)", next
            // to the package name "Kuber".
            Assert.Equal("(LOCAL)|Kuber", frontEnd[0] + "|" + frontEnd[1]);
            DataTable cubes = server.DatabaseDM.ExecuteWithResultsAsDataSet("SELECT Navn FROM dbo.System_SSASCube WHERE ErTilvalgt = 1").Tables[0];
            // Salg is the only cube row marked as chosen after post-processing.
            Assert.Equal(new[] { "Salg" }, cubes.Rows.Cast<DataRow>().Select(r => r[0].ToString()));
            string serviceUser;
            bool? bit;
            server.GetFlagEDV("ServiceBrugerNavn", out serviceUser, out bit);
            using (Server ssas = new Server())
            {
                ssas.Connect("(local)");
                // Post-processing adds the service user from the EDV flag to the server's
                // Administrators role.
                Assert.Contains(serviceUser, ssas.Roles.GetByName("Administrators").Members.Cast<RoleMember>().Select(m => m.Name));
            }
        }

        [Fact]
        public void TheSsrsPagesPickServerAndFolderAndPostProcessingSavesTheFrontEndAndGivesTheServiceAccountItsRoles()
        {
            ISQLServer server = ProjectSqlTests.NewDataWarehouse("EDV1", "DM1");
            // Servicebrugeren er EDV-flaget ServiceBrugerNavn (SQL Server Agents konto).
            string serviceUser;
            bool? bit;
            server.GetFlagEDV("ServiceBrugerNavn", out serviceUser, out bit);
            // A new folder per run gives the report server an empty catalog before "Rapporter" is
            // created.
            Environment.SetEnvironmentVariable("SSRS_STANDIN_DIR", Path.Combine(Path.GetTempPath(), "ssrs_" + Guid.NewGuid().ToString("N")));
            ReportServiceHelper admin = new ReportServiceHelper();
            admin.Connect("http://localhost/ReportServer");
            admin.CreateFolder("Rapporter", "", "False", "/");
            StateController stateController = new StateController(new GARRORIOState());
            stateController.DataWarehouseInfo = ProjectSqlTests.ChosenDataWarehouse(server, true);
            List<string> messages = new List<string>();
            ILDVStatePlugin plugin = ChosenFolderPlugin("SSRS", stateController, messages);

            // Første side: rapportserveren på denne maskine (pluginens standard-URL) testes; foldernavnet er datamartens.
            UserControl page = Shown<UserControl>(plugin.GetFirstDialog());
            ((ILDVDialog)page).StartDisplay(GARRORIODialogDirection.Forward);
            string url = Dialogs.Control<ComboBox>(page, "cbxSSRSServerURL").Text;
            // The default URL is built from the machine name; the final argument makes the
            // comparison ignore case.
            Assert.Equal("http://" + Environment.MachineName + "/ReportServer", url, true);
            Dialogs.Control<Button>(page, "btnUseChosenServer").PerformClick();
            TextBox folderName = Dialogs.Control<TextBox>(page, "tbxRootFolderName");
            // Using the chosen server fills the root folder name with the datamart's name, DM1.
            Assert.Equal("DM1", folderName.Text);
            // Næste med et tomt foldernavn bliver på siden; Tilbage går stadig tilbage.
            folderName.Text = "";
            // An empty folder name stops Forward and sets the error provider text on the box.
            // Backward still passes.
            Assert.False(((ILDVDialog)page).ValidateTermination(GARRORIODialogDirection.Forward));
            Assert.Equal("Der skal angives et foldernavn", Dialogs.Control<ErrorProvider>(page, "errProvider").GetError(folderName));
            Assert.True(((ILDVDialog)page).ValidateTermination(GARRORIODialogDirection.Backward));
            folderName.Text = "DM1";
            Assert.True(((ILDVDialog)page).ValidateTermination(GARRORIODialogDirection.Forward));
            ((ILDVDialog)page).EndDisplay(GARRORIODialogDirection.Forward);

            // Anden side: folderen lægges i /Rapporter, valgt i mappetræet.
            page = Shown<UserControl>(plugin.GetNextDialog());
            ((ILDVDialog)page).StartDisplay(GARRORIODialogDirection.Forward);
            Control wizardForm = page.Parent;
            Dialogs.Control<Button>(page, "btnSSRSChooseFolder").PerformClick();
            // The chooser opens as a control on the same form as the page, so exactly one is
            // expected there.
            SSRSChooseFolder chooser = wizardForm.Controls.OfType<SSRSChooseFolder>().Single();
            TreeView folders = Dialogs.Control<TreeView>(chooser, "tvxFolders");
            // The chosen folder sits among the children of the first tree node.
            folders.SelectedNode = folders.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "Rapporter");
            Dialogs.Control<Button>(chooser, "btnOK").PerformClick();
            // The chosen parent path and the folder name combine: "/Rapporter" plus "DM1" gives
            // "/Rapporter/DM1".
            Assert.Equal("/Rapporter/DM1", Dialogs.Control<TextBox>(page, "tbxRaportFolder").Text);
            ((ILDVDialog)page).PreEndDisplay(GARRORIODialogDirection.Forward);
            ((ILDVDialog)page).EndDisplay(GARRORIODialogDirection.Forward);

            // En gemt adgangskode med anførselstegn og linjeskift.
            IChosenPluginInfos chosen = stateController.ChosenPluginInfos;
            ((GARRORIOPluginInfo)chosen.GetSpecificPluginInfo(plugin.PluginInfo.IdentityName))["StoredEncryptedtbxReportServiceUserPassword"] = "hem'me\r\nlig";
            // The changed info is stored again. The quote and line break in the password check
            // that the value survives the save.
            stateController.ChosenPluginInfos = chosen;

            plugin.SQLServer = server;
            // Logoet gemmes over kodens egen SqlConnection, som ikke har nogen server her: kun det trin fejler, og det meldes.
            GARRORIOPluginPostProcessResult result = plugin.PostProcess();
            // Post-processing reports failure with exactly one exception, from SaveLogoInDB. The
            // assertions that follow show the other steps still ran.
            Assert.False(result.RunSucceeded);
            Assert.Contains("SaveLogoInDB", ((Exception)Assert.Single(result.Exceptions)).StackTrace);
            DataRow frontEnd = server.DatabaseDM.ExecuteWithResultsAsDataSet("SELECT FrontEndServer, FrontEndFolder FROM dbo.System_FrontEnd WHERE FrontEnd = 'SSRS'").Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal(url + "|/Rapporter/DM1", frontEnd[0] + "|" + frontEnd[1]);
            Assert.Equal("/Rapporter/DM1", server.DatabaseDM.ExecuteWithResultsAsDataSet("SELECT Vaerdi FROM dbo.System_SSRSInfo WHERE Noegle = 'FrontEndFolder'").Tables[0].Rows[0][0]);
            string password = (string)server.DatabaseDM.ExecuteWithResultsAsDataSet("SELECT Vaerdi FROM dbo.System_SSRSInfo WHERE Noegle = 'StoredEncryptedtbxReportServiceUserPassword'").Tables[0].Rows[0][0];
            // The stored value starts with "Encrypted:". The rest decrypts back to the password
            // set above, quote and line break intact.
            Assert.Equal("hem'me\r\nlig", GARRORIOCrypt.DecryptString(password.Substring("Encrypted:".Length), "STORED_ACCOUNT_KEY_PLACEHOLDER"));
            bool inherits;
            // The service user gets the System Administrator role on the server and Content
            // Manager on /Rapporter.
            Assert.Contains(admin.ReadSystemPolicies().Single(p => p.GroupUserName == serviceUser).Roles, r => r.Name == "System Administrator");
            Assert.Contains(admin.ReadPolicies("/Rapporter", out inherits).Single(p => p.GroupUserName == serviceUser).Roles, r => r.Name == "Content Manager");
        }

        [Fact]
        public void TheSsrsPageReportsAReportServerThatCannotBeReached()
        {
            ISQLServer server = ProjectSqlTests.NewDataWarehouse("EDV1", "DM1");
            Environment.SetEnvironmentVariable("SSRS_STANDIN_DIR", Path.Combine(Path.GetTempPath(), "ssrs_" + Guid.NewGuid().ToString("N")));
            StateController stateController = new StateController(new GARRORIOState());
            stateController.DataWarehouseInfo = ProjectSqlTests.ChosenDataWarehouse(server, true);
            ILDVStatePlugin plugin = ChosenFolderPlugin("SSRS", stateController, new List<string>());

            UserControl page = Shown<UserControl>(plugin.GetFirstDialog());
            ((ILDVDialog)page).StartDisplay(GARRORIODialogDirection.Forward);
            // A host the test does not serve, so the connection test fails.
            Dialogs.Control<ComboBox>(page, "cbxSSRSServerURL").Text = "http://rapportserver/ReportServer";
            Dialogs.Control<Button>(page, "btnUseChosenServer").PerformClick();
            Assert.Equal("Kunne ikke opnå forbindelse til SSRS URL", Dialogs.Control<GroupBox>(((IMessageForm)page.FindForm()).DialogMessage, "gbxHeadLine").Text.Trim());
            // The progress bar stays at 0 when the server cannot be reached.
            Assert.Equal(0, Dialogs.Control<ProgressBar>(page, "pbxSSRSServer").Value);
        }
    }
}
