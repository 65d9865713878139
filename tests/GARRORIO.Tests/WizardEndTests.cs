using System.Linq;
using System.Windows.Forms;
using GARRORIO.Common;
using GARRORIO.Domain.StateController;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Common;
using GARRORIO.Framework.Interface;
using GARRORIO.InternalPlugins.InternalEndPlugin;
using GARRORIO.ServiceFacade;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Smo.Agent;
using Xunit;

namespace GARRORIO.Tests
{
    public class WizardEndTests
    {
        [Fact]
        public void TheContactPageRefusesAMissingInstitutionAndKeepsTheAnswersInThePluginInfo()
        {
            GARRORIOPluginInfo pluginInfo = ServiceLocator.PluginManagerLogic().InitializeInternalEndPlugin(new GARRORIOState()).PluginInfo;
            ContactInformationDialog page = new ContactInformationDialog(pluginInfo, new StateController(new GARRORIOState()));
            page.StartDisplay(GARRORIODialogDirection.Forward);
            Dialogs.Control<TextBox>(page, "tbxContactPerson").Text = "Anna Jensen";
            Dialogs.Control<TextBox>(page, "tbxContactEmail").Text = "anna@example.dk";
            Dialogs.Control<TextBox>(page, "tbxContactMobile").Text = "12345678";
            Dialogs.Control<ComboBox>(page, "cbxHostingSupplier").SelectedIndex = 0;
            Dialogs.Control<ComboBox>(page, "cbxPurpose").SelectedIndex = 0;
            bool valid = true;
            Assert.Equal(new[] { "Kontakt oplysninger mangler" }, Dialogs.AnswerMessageBoxes(() => valid = page.ValidateTermination(GARRORIODialogDirection.Forward)));
            Assert.False(valid);

            Dialogs.Control<TextBox>(page, "tbxInstitution").Text = "Statens Institut";
            Assert.Empty(Dialogs.AnswerMessageBoxes(() => valid = page.ValidateTermination(GARRORIODialogDirection.Forward)));
            Assert.True(valid);
            page.EndDisplay(GARRORIODialogDirection.Forward);
            Assert.Equal("Statens Institut", pluginInfo["tbxInstitution"]);
            Assert.Equal("Egen drift", pluginInfo["cbxHostingSupplier"]);
        }

        [Fact]
        public void AWeeklyChoiceOnTheSchedulePageGivesBothJobsAWeeklyScheduleOnTheServer()
        {
            ISQLServer server = ProjectSqlTests.NewDataWarehouse("EDV1", "DM1");
            StateController stateController = new StateController(new GARRORIOState());
            DataWarehouseInfo dataWarehouseInfo = ProjectSqlTests.ChosenDataWarehouse(server, true);
            stateController.DataWarehouseInfo = dataWarehouseInfo;

            ScheduleDatawarehouseUpdateDialog page = new ScheduleDatawarehouseUpdateDialog(stateController);
            page.StartDisplay(GARRORIODialogDirection.Forward);
            Dialogs.Control<RadioButton>(page, "radioOccursWeekly").Checked = true;
            page.EndDisplay(GARRORIODialogDirection.Forward);
            ServiceLocator.DataWarehouseInternalPluginConfigLogic().SaveEndConfiguration(null, stateController);

            foreach (string database in new[] { "EDV1", "DM1" })
            {
                Job job = new Server("(local)").JobServer.Jobs.Single(j => j.Name == Const.JOB_NAME_PREFIX + database);
                Assert.Equal(FrequencyTypes.Weekly, job.JobSchedules.Single().FrequencyTypes);
            }
        }

        [Fact]
        public void TheSchedulePageListsOnlyRealChoicesAndSavesTheLastWeekdayEveryTwoHours()
        {
            ISQLServer server = ProjectSqlTests.NewDataWarehouse("EDV1", "DM1");
            StateController stateController = new StateController(new GARRORIOState());
            stateController.DataWarehouseInfo = ProjectSqlTests.ChosenDataWarehouse(server, true);

            ScheduleDatawarehouseUpdateDialog page = new ScheduleDatawarehouseUpdateDialog(stateController);
            page.StartDisplay(GARRORIODialogDirection.Forward);
            Dialogs.Control<RadioButton>(page, "radioOccursMonthly").Checked = true;
            UserControl monthly = Dialogs.Control<UserControl>(page, "_currentOccursDialog");
            ComboBox dayInMonth = Dialogs.Control<ComboBox>(monthly, "cbbEvery");
            ComboBox frequencyUnit = Dialogs.Control<ComboBox>(page, "cbbDayStartEvery");
            Assert.Equal(new[] { "First", "Second", "Third", "Fourth", "Last" }, dayInMonth.Items.Cast<object>().Select(i => i.ToString()));
            Assert.Equal(new[] { "Minute", "Hour" }, frequencyUnit.Items.Cast<object>().Select(i => i.ToString()));

            Dialogs.Control<RadioButton>(monthly, "radioEvery").Checked = true;
            dayInMonth.SelectedIndex = 4;
            Dialogs.Control<RadioButton>(page, "radioDayStartInterval").Checked = true;
            Dialogs.Control<NumericUpDown>(page, "nupDayStartEvery").Value = 2;
            frequencyUnit.SelectedIndex = 1;
            page.EndDisplay(GARRORIODialogDirection.Forward);
            ServiceLocator.DataWarehouseInternalPluginConfigLogic().SaveEndConfiguration(null, stateController);

            JobSchedule schedule = new Server("(local)").JobServer.Jobs.Single(j => j.Name == Const.JOB_NAME_PREFIX + "DM1").JobSchedules.Single();
            Assert.Equal(FrequencyTypes.MonthlyRelative, schedule.FrequencyTypes);
            Assert.Equal(FrequencyRelativeIntervals.Last, schedule.FrequencyRelativeIntervals);
            Assert.Equal(FrequencySubDayTypes.Hour, schedule.FrequencySubDayTypes);
            Assert.Equal(2, schedule.FrequencySubDayInterval);
        }
    }
}
