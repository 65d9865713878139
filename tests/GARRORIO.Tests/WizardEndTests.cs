/*
 * Drives the pages shown at the end of the wizard (contact details, update schedule and user
 * roles) by setting their private controls as a user would. Each test calls StartDisplay before
 * touching the controls and EndDisplay after, and only then saves through
 * DataWarehouseInternalPluginConfigLogic. The result is checked where it lands: in the plugin info
 * for the contact page, in the SQL Server Agent jobs read through SMO for the schedule page, and
 * in the datamart's user and role tables for the user grid. The database tests start from a fresh
 * warehouse named EDV1 and DM1 on the local server, marked as a first run.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using GARRORIO.Common;
using GARRORIO.Domain.InfoClasses;
using GARRORIO.Domain.StateController;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Common;
using GARRORIO.Framework.Interface;
using GARRORIO.InternalPlugins.Common;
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
            // The page is given the info from InitializeInternalEndPlugin, and it stores its
            // answers in that same info, keyed by control name.
            GARRORIOPluginInfo pluginInfo = ServiceLocator.PluginManagerLogic().InitializeInternalEndPlugin(new GARRORIOState()).PluginInfo;
            ContactInformationDialog page = new ContactInformationDialog(pluginInfo, new StateController(new GARRORIOState()));
            page.StartDisplay(GARRORIODialogDirection.Forward);
            Dialogs.Control<TextBox>(page, "tbxContactPerson").Text = "Anna Jensen";
            Dialogs.Control<TextBox>(page, "tbxContactEmail").Text = "anna@example.dk";
            Dialogs.Control<TextBox>(page, "tbxContactMobile").Text = "12345678";
            // Index 0 of cbxHostingSupplier is the entry Egen drift, which is read back at the
            // end.
            Dialogs.Control<ComboBox>(page, "cbxHostingSupplier").SelectedIndex = 0;
            Dialogs.Control<ComboBox>(page, "cbxPurpose").SelectedIndex = 0;
            bool valid = true;
            // Every field except tbxInstitution is filled, so ValidateTermination shows one modal
            // box titled Kontakt oplysninger mangler and returns false. AnswerMessageBoxes closes
            // that box so the call can return.
            Assert.Equal(new[] { "Kontakt oplysninger mangler" }, Dialogs.AnswerMessageBoxes(() => valid = page.ValidateTermination(GARRORIODialogDirection.Forward)));
            Assert.False(valid);

            Dialogs.Control<TextBox>(page, "tbxInstitution").Text = "Statens Institut";
            // Once the institution is filled, no box appears and the page may be left.
            Assert.Empty(Dialogs.AnswerMessageBoxes(() => valid = page.ValidateTermination(GARRORIODialogDirection.Forward)));
            Assert.True(valid);
            page.EndDisplay(GARRORIODialogDirection.Forward);
            // The combo box is stored as its shown text rather than its index.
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
            // Only the weekly radio button is changed; every other field keeps what StartDisplay
            // put there.
            Dialogs.Control<RadioButton>(page, "radioOccursWeekly").Checked = true;
            page.EndDisplay(GARRORIODialogDirection.Forward);
            // SaveEndConfiguration writes the agent jobs from the state that EndDisplay filled.
            ServiceLocator.DataWarehouseInternalPluginConfigLogic().SaveEndConfiguration(null, stateController);

            foreach (string database in new[] { "EDV1", "DM1" })
            {
                // Each job is found on the local default instance by Const.JOB_NAME_PREFIX
                // followed by the database name, one for EDV1 and one for DM1. Single fails if a
                // job is missing or doubled, and again if the job has more or fewer than one
                // schedule.
                Job job = new Server("(local)").JobServer.Jobs.Single(j => j.Name == Const.JOB_NAME_PREFIX + database);
                Assert.Equal(FrequencyTypes.Weekly, job.JobSchedules.Single().FrequencyTypes);
            }
        }

        [Fact]
        public void AOneTimeRunKeepsItsTimeOfDayWhenItsScheduleIsReadBack()
        {
            ISQLServer server = ProjectSqlTests.NewDataWarehouse("EDV1", "DM1");
            StateController stateController = new StateController(new GARRORIOState());
            DataWarehouseInfo dataWarehouseInfo = ProjectSqlTests.ChosenDataWarehouse(server, true);
            stateController.DataWarehouseInfo = dataWarehouseInfo;

            ScheduleDatawarehouseUpdateDialog page = new ScheduleDatawarehouseUpdateDialog(stateController);
            page.StartDisplay(GARRORIODialogDirection.Forward);
            Dialogs.Control<RadioButton>(page, "radioOccursOnce").Checked = true;
            // _currentOccursDialog is fetched only after radioOccursOnce is checked, because its
            // time picker is the one read below.
            UserControl once = Dialogs.Control<UserControl>(page, "_currentOccursDialog");
            // Today plus 14.5 hours is 14:30, the time of day the schedule must still hold when it
            // is read back.
            Dialogs.Control<DateTimePicker>(once, "dateDurationStartTime").Value = DateTime.Today.AddHours(14.5);
            page.EndDisplay(GARRORIODialogDirection.Forward);
            ServiceLocator.DataWarehouseInternalPluginConfigLogic().SaveEndConfiguration(null, stateController);

            // Som næste kørsel af guiden læser den gemte plan (LoadConfiguration).
            GARRORIO.Interfaces.Info.JobSchedule.IJobScheduleInfo saved = ((GARRORIO.BusinessLogic.Common.DataWarehouseInternalPluginConfigLogic)ServiceLocator.DataWarehouseInternalPluginConfigLogic()).LoadDMJobScheduleInfo(server, dataWarehouseInfo);
            // Only the time of day is compared, so whatever date is stored does not matter.
            Assert.Equal(new TimeSpan(14, 30, 0), saved.UpdateFrequency.ScheduleUccursOnceInfo.UpdateDateTime.TimeOfDay);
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
            // The day-in-month combo is taken from the monthly sub-control, while the
            // frequency-unit combo belongs to the page itself.
            UserControl monthly = Dialogs.Control<UserControl>(page, "_currentOccursDialog");
            ComboBox dayInMonth = Dialogs.Control<ComboBox>(monthly, "cbbEvery");
            ComboBox frequencyUnit = Dialogs.Control<ComboBox>(page, "cbbDayStartEvery");
            // The lists must hold exactly these entries in this order, so index 4 of dayInMonth is
            // Last and index 1 of frequencyUnit is Hour.
            Assert.Equal(new[] { "First", "Second", "Third", "Fourth", "Last" }, dayInMonth.Items.Cast<object>().Select(i => i.ToString()));
            Assert.Equal(new[] { "Minute", "Hour" }, frequencyUnit.Items.Cast<object>().Select(i => i.ToString()));

            // radioEvery selects the relative form, so with Last chosen the job must be
            // MonthlyRelative with interval Last. Every 2 with the unit Hour must give a subday
            // type of Hour and an interval of 2.
            Dialogs.Control<RadioButton>(monthly, "radioEvery").Checked = true;
            dayInMonth.SelectedIndex = 4;
            Dialogs.Control<RadioButton>(page, "radioDayStartInterval").Checked = true;
            Dialogs.Control<NumericUpDown>(page, "nupDayStartEvery").Value = 2;
            frequencyUnit.SelectedIndex = 1;
            page.EndDisplay(GARRORIODialogDirection.Forward);
            ServiceLocator.DataWarehouseInternalPluginConfigLogic().SaveEndConfiguration(null, stateController);

            // Only the DM1 job's schedule is checked here.
            JobSchedule schedule = new Server("(local)").JobServer.Jobs.Single(j => j.Name == Const.JOB_NAME_PREFIX + "DM1").JobSchedules.Single();
            Assert.Equal(FrequencyTypes.MonthlyRelative, schedule.FrequencyTypes);
            Assert.Equal(FrequencyRelativeIntervals.Last, schedule.FrequencyRelativeIntervals);
            Assert.Equal(FrequencySubDayTypes.Hour, schedule.FrequencySubDayTypes);
            Assert.Equal(2, schedule.FrequencySubDayInterval);
        }

        [Fact]
        public void RolesPickedForEachUserInTheUserGridAreSavedInTheDatamart()
        {
            ISQLServer server = ProjectSqlTests.NewDataWarehouse("EDV1", "DM1");
            StateController stateController = new StateController(new GARRORIOState());
            stateController.DataWarehouseInfo = ProjectSqlTests.ChosenDataWarehouse(server, true);
            // The Standard and SSAS cube plug-ins chosen: their modules' default roles are the grid's roles.
            ChosenPluginInfos chosenPluginInfos = new ChosenPluginInfos();
            // Only infos are read, and no plugin is made from them; just Standard and SSAS Cube
            // are kept as chosen.
            foreach (ILDVPluginInfo pluginInfo in ServiceLocator.PluginManagerLogic().InitializeFolderPluginInfos(Configuration.PluginFolderName, Configuration.PluginSchemaFolderName))
            {
                if (pluginInfo.IdentityName == "Standard" || pluginInfo.IdentityName == "SSAS Cube")
                    chosenPluginInfos.ChosenPluginInfosAll.Add(pluginInfo);
            }
            stateController.ChosenPluginInfos = chosenPluginInfos;
            UsersInfo usersInfo = new UsersInfo();
            foreach (string name in new[] { "anna", "bo" })
            {
                // Each user is a Windows user whose login is the user name behind the VM\ prefix.
                usersInfo.Users.Add(new DataWarehouseUserInfo(name, @"VM\" + name, DatawareHouseUserType.WindowsUser));
            }
            stateController.UsersInfo = usersInfo;

            UserSetupDialog_new page = new UserSetupDialog_new(stateController);
            // The page is placed on a shown Form so its DataGrid has a window to edit in; the form
            // is disposed when the using block ends.
            using (Form form = new Form())
            {
                form.Controls.Add(page);
                form.Show();
                page.StartDisplay(GARRORIODialogDirection.Forward);
                DataGrid grid = Dialogs.Control<DataGrid>(page, "dgChosenUsers");
                // The Roller column is a ControlDataGridColumn, and its editing control opens a
                // checked list of the roles.
                ControlDataGridColumn roles = (ControlDataGridColumn)grid.TableStyles[0].GridColumnStyles["Roller"];
                // Each user's Roller cell in turn, its roles ticked in the cell's list; the next cell ends the edit.
                string[][] userRoles = { new[] { "Standardbruger", "Kubebruger" }, new[] { "Kubebruger" } };
                // The first user is given Standardbruger and Kubebruger, and the second only
                // Kubebruger.
                for (int row = 0; row < userRoles.Length; row++)
                {
                    // Column 2 is the Roller cell of the row.
                    grid.CurrentCell = new DataGridCell(row, 2);
                    CheckedListBox list = ((TextBoxCheckedListBoxOpen)roles.Control).GetUserCheckedListBoxForm.GetCheckedListBox;
                    // Every item is set explicitly, checked when its text is among the row's roles
                    // and cleared otherwise, so nothing left ticked in the list can add a role.
                    for (int i = 0; i < list.Items.Count; i++)
                        list.SetItemChecked(i, userRoles[row].Contains(list.Items[i].ToString()));
                }
                // Leaving the last row's Roller cell commits its roles before EndDisplay reads the
                // grid.
                grid.CurrentCell = new DataGridCell(0, 0);
                page.EndDisplay(GARRORIODialogDirection.Forward);
            }
            ServiceLocator.DataWarehouseInternalPluginConfigLogic().SaveConfiguration(null, stateController);

            // The join gives one row per user and role, sorted by login and then role name so the
            // expected list can be compared in order.
            DataTable saved = server.DatabaseDM.ExecuteWithResultsAsDataSet("SELECT B.[Login], R.RolleNavn FROM dbo.System_BrugerRoller AS BR INNER JOIN dbo.System_Brugere AS B ON B.BrugerID = BR.BrugerID INNER JOIN dbo.System_Roller AS R ON R.RolleID = BR.RolleID ORDER BY B.[Login], R.RolleNavn").Tables[0];
            // The saved role names carry a dv_ prefix, so Kubebruger is saved as dv_Kubebruger,
            // giving three rows in all.
            Assert.Equal(new[] { @"VM\anna dv_Kubebruger", @"VM\anna dv_Standardbruger", @"VM\bo dv_Kubebruger" }, saved.Rows.Cast<DataRow>().Select(r => r[0] + " " + r[1]));
        }
    }
}
