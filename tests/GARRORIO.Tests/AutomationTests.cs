/*
 * Tests of the automation engine. Each test writes an XML configuration to a new temp folder and
 * loads it through AutomationConfigHelper. It then applies the configured dialog actions to real
 * Windows Forms pages and checks the control state that results. The first test fills a combo box
 * from a global value and then falls back to manual mode on a control the page lacks. The second
 * sets an integer property from text and selects a grid row by a cell value.
 */
using System.Data;
using System.IO;
using System.Windows.Forms;
using GARRORIO.Common.Automation;
using GARRORIO.Common.Exceptions;
using GARRORIO.Domain.StateController;
using GARRORIO.Framework.Classes;
using GARRORIO.InternalPlugins.InternalStartPlugin;
using GARRORIO.Wizard;
using Xunit;

namespace GARRORIO.Tests
{
    public class AutomationTests
    {
        [Fact]
        public void AnAutomationFileFillsAPageFromTheArgumentsAndFallsBackToManualOnAMissingControl()
        {
            // Samme side to gange: først feltet fra -s, så en kontrol, som siden ikke har.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            // The same dialog name appears twice. The assertions below show that each
            // PerformDialogAction call for the plugin takes the next Dialog entry in order. The
            // value [!s!] is filled from the global value v_s.
            File.WriteAllText(Path.Combine(folder, "AutomationConfigTest.xml"),
                "<AutomationConfig mode=\"Full\"><PluginList><Plugin id=\"Internal Start\" autonext=\"N\"><DialogList>" +
                "<Dialog name=\"MainSQLServerDialog\"><Control type=\"ComboBox\" name=\"cbbSQLServer\" action=\"setProperty\" property=\"Text\" value=\"[!s!]\" /></Dialog>" +
                "<Dialog name=\"MainSQLServerDialog\"><Control type=\"TextBox\" name=\"tbxFindesIkke\" action=\"setProperty\" property=\"Text\" value=\"x\" /></Dialog>" +
                "</DialogList></Plugin></PluginList></AutomationConfig>");
            // The helper is given the file name and its folder separately, so the file must be
            // written there before this line runs.
            Automation automation = new Automation(new PluginManager(), new Panel(), new AutomationConfigHelper("AutomationConfigTest.xml", folder, "").AutomationConfig);
            // Som PluginManager gør med argumentet -s.
            automation.GlobalValue.Add("v_s", "(local)");
            // A fresh StateController is enough here, because the test only checks the page's
            // combo box.
            MainSQLServerDialog page = new MainSQLServerDialog(new StateController(new GARRORIOState()));

            automation.PerformDialogAction("Internal Start", page);
            Assert.Equal("(local)", Dialogs.Control<ComboBox>(page, "cbbSQLServer").Text);
            // The second call reaches the entry for tbxFindesIkke, which the page has no control
            // for. It throws AutomationException, and the engine switches itself off, as the next
            // assertion shows.
            Assert.Throws<AutomationException>(() => automation.PerformDialogAction("Internal Start", page));
            Assert.False(automation.Enabled);
        }

        [Fact]
        public void ControlActionsSetAPlainNumberAndPickTheRowOfAGridBoundToATable()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            // The value "12" is given as text but lands as the integer MaxLength 12.
            // addTextSelection matches the Login column against "b".
            File.WriteAllText(Path.Combine(folder, "AutomationConfigTest.xml"),
                "<AutomationConfig mode=\"Full\"><PluginList><Plugin id=\"Internal End\" autonext=\"N\"><DialogList><Dialog name=\"BrugerSide\">" +
                "<Control type=\"TextBox\" name=\"tbxLogin\" action=\"setProperty\" property=\"MaxLength\" value=\"12\" />" +
                "<Control type=\"DataGrid\" name=\"dgBrugere\" action=\"addTextSelection\" property=\"Login\" value=\"b\" />" +
                "</Dialog></DialogList></Plugin></PluginList></AutomationConfig>");
            Automation automation = new Automation(new PluginManager(), new Panel(), new AutomationConfigHelper("AutomationConfigTest.xml", folder, "").AutomationConfig);
            // En side med en tekstboks og et gitter bundet til en DataTable, som brugersiden har.
            Form form = new Form();
            Panel page = new Panel { Name = "BrugerSide" };
            TextBox login = new TextBox { Name = "tbxLogin" };
            DataGrid grid = new DataGrid { Name = "dgBrugere" };
            DataTable users = new DataTable();
            users.Columns.Add("Login");
            users.Rows.Add("a");
            users.Rows.Add("b");
            page.Controls.Add(login);
            page.Controls.Add(grid);
            form.Controls.Add(page);
            grid.DataSource = users;
            // The page sits on a shown form so the grid's binding to the DataTable is live before
            // the action looks for a row.
            form.Show();

            automation.PerformDialogAction("Internal End", page);
            Assert.Equal(12, login.MaxLength);
            // The rows are "a" at index 0 and "b" at index 1, so a match on "b" makes row 1
            // current.
            Assert.Equal(1, grid.CurrentRowIndex);
            form.Close();
        }
    }
}
