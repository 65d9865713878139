/*
 * Drives a wizard page where the user either picks an existing data mart on the SQL Server or
 * names a new one to create. StartDisplay takes the shared IDataWarehouseInfo from the state
 * controller and fills a list with the server's data marts whose stored version flags mark them as
 * upgradeable. Selecting a row renders that mart's plugin, server, database and dataset tree in a
 * rich text box. ValidateTermination checks the chosen path against the server before the wizard
 * moves forward, and EndDisplay writes the bound choice back to the state controller. The Advanced
 * button swaps this control for an embedded CreateDatabaseForm that edits file locations, and
 * swaps it back when that form closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;

using GARRORIO.Framework.Common;
using GARRORIO.Common;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Interface;
using GARRORIO.Common.Exceptions;
using GARRORIO.Interfaces.Plugin;
using GARRORIO.Interface.Common;
using GARRORIO.Interfaces.Info;
using GARRORIO.InternalPlugins.Common.CreateDatabase;
using GARRORIO.Domain.InfoClasses;
using GARRORIO.Interfaces.BusinessLogic;
using GARRORIO.ServiceFacade;

namespace GARRORIO.InternalPlugins.InternalStartPlugin
{
	/// <summary>
	/// Summary description for ChooseDataWarehouse.
	/// </summary>
	public class ChooseDataWarehouseDialog : GARRORIOBaseDialog, ILDVDialog, IDialogInternal
	{
		/// <summary>
		/// Working copy of the wizard's data warehouse settings. It is the same object that is read
		/// from and written back to stateController, and every handler on this page edits it in
		/// place. It stays null from construction until StartDisplay runs.
		/// </summary>
		private IDataWarehouseInfo dataWarehouseInfo;

		private Label label_Explanation;
		private Label label_Heading;
		private GroupBox groupBox_ChooseDataWarehouse;
		private GroupBox groupBox_CreateDataWarehouse;
		private RadioButton radioButton_ChooseDataWarehouse;
		private RadioButton radioButton_CreateDataWarehouse;
		private TextBox textBox_NewDataWarehouseName;
		private RichTextBox richTextBox_DataWarehouseInfo;
		private Label label_NewDataWarehouseName;
		private Button button_Avanceret;
		/// <summary>
		/// Every database on the server as returned by BindDataWarehouses. It is also handed whole
		/// to CreateDatabaseForm.
		/// </summary>
		private IList datawareHouseServerDatabases;
		/// <summary>
		/// Data marts in server order. The hidden second list column stores each mart's position in
		/// this list, so the list must not be rebuilt between binding and selection.
		/// </summary>
		private IList datamartList;
		/// <summary>
		/// EDV databases found on the server. When there is more than one, validation insists that
		/// the Advanced form is used to pick one.
		/// </summary>
		private IList edvList;
		/// <summary>
		/// Set once the Advanced form closes without Cancel. From then on, name edits no longer
		/// overwrite the EDV database name, and the prompt for choosing among several EDVs is
		/// skipped.
		/// </summary>
		private bool hasSelectedAdvanced;
		private ListView listView_DataWarehouses;
		private Label label_DataWarehouseName;
		private readonly IStateController stateController;
		private IWizardPluginManager pluginManager;
		private Label label_DataWarehouseInformation;
		/// <summary>
		/// When true, the Advanced click confirms the CreateDatabaseForm at once through DoOKClick.
		/// EndDisplay sets it to fill in missing file collections, and StartDisplay clears it.
		/// </summary>
		private bool autoMode;
		private ProgressBar pbxProgress;
		private CreateDatabaseForm createDatabaseForm;
		/// <summary>
		/// The container that held this dialog before the Advanced form replaced it.
		/// createDatabaseForm_Closed puts the dialog back into it.
		/// </summary>
		private Control parentControl;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private readonly System.ComponentModel.Container components;

		#region ILDVDialog Members

		public ChooseDataWarehouseDialog(IStateController stateController)
		{
			InitializeComponent();
			this.stateController = stateController;
			// The settings arrive later from the state controller in StartDisplay.
			dataWarehouseInfo = null;
		}

		public GARRORIODialogInfo GARRORIODialogInfo
		{
			get
			{
				// A new info object is built on each read, carrying the page title.
				return new GARRORIODialogInfo("Vælg datavarehus");
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		public void PreEndDisplay(GARRORIODialogDirection direction)
		{

		}

		/// <summary>
		/// Each AddProgress moves the bar one step while the work runs synchronously on the UI
		/// thread.
		/// </summary>
		public void EndDisplay(GARRORIODialogDirection direction)
		{
			AddProgress();
			dataWarehouseInfo = GetBoundData();
			AddProgress();
			if (direction == GARRORIODialogDirection.Forward)
			{
				// On forward navigation, if the EDV or data mart has no data files, the Advanced
				// form is opened in auto mode so that default file locations get filled in.
				if ((dataWarehouseInfo.CreateEDVInfo.DataFileCollection.Count == 0)
					|| (dataWarehouseInfo.CreateDatamartInfo.DataFileCollection.Count == 0))
				{
					autoMode = true;
					button_Avanceret.PerformClick();
				}
			}
			// Binding is done a second time so the text box and radio choice are applied again to
			// whatever object dataWarehouseInfo now points at, because the Advanced form's Closed
			// handler can replace it.
			dataWarehouseInfo = GetBoundData();
			AddProgress();
			stateController.DataWarehouseInfo = dataWarehouseInfo;
			listView_DataWarehouses.Clear();
			AddProgress();
			if (direction == GARRORIODialogDirection.Forward)
			{
				// Moving forward restores the last run's plugin configuration and resumes any
				// update transaction on the chosen server and warehouse.
				pluginManager.LoadConfigurationFromLastWizardRun();
				pluginManager.CheckUpdateTransaction(dataWarehouseInfo.ServerInfo, dataWarehouseInfo, TransactionAction.Resume);
			}
			AddProgress();
		}

		public void StartDisplay(GARRORIODialogDirection direction)
		{
			// Reuses settings from an earlier visit. A fresh DataWarehouseInfo is created only on
			// the first visit.
			dataWarehouseInfo = stateController.DataWarehouseInfo;
			
			if (direction == GARRORIODialogDirection.Forward)
			{
				radioButton_CreateDataWarehouse.Visible = true;
				groupBox_CreateDataWarehouse.Visible = true;
			}
			
			if (dataWarehouseInfo == null)
			{
				dataWarehouseInfo = new DataWarehouseInfo();
			}
			// The server is always taken from the state controller, so a server changed on an
			// earlier page replaces the stored one.
			dataWarehouseInfo.ServerInfo = stateController.SQLServerInfo;
			autoMode = false;
			pbxProgress.Value = 0;
			BindData(direction);
		}

		/// <summary>
		/// BindDataWarehouses runs first because it can force CreateNewDatamart to true when no
		/// data mart is upgradeable. Setting the name text can raise TextChanged, which runs
		/// CheckDataWarehouseName and writes CreateNewDatamart before the radio button reads it.
		/// </summary>
		private void BindData(GARRORIODialogDirection direction)
		{
			BindDataWarehouses(direction);
			textBox_NewDataWarehouseName.Text = dataWarehouseInfo.CreateDatamartInfo.DatabaseName;
			radioButton_CreateDataWarehouse.Checked = dataWarehouseInfo.CreateNewDatamart;
		}

		/// <summary>
		/// Increments the bar but never past Maximum, so surplus calls leave it full. Refresh
		/// repaints it right away, because the message loop is busy during these steps.
		/// </summary>
		private void AddProgress()
		{
			if (pbxProgress.Value < pbxProgress.Maximum)
				pbxProgress.Value++;
			pbxProgress.Refresh();
		}

		/// <summary>
		/// Forward navigation passes only when every check for the chosen mode succeeds, and
		/// backward navigation always passes. Each check is skipped once resultBool is false, so
		/// the message shown is normally the first failure. On failure the user is warned, and the
		/// Advanced form opens when several EDVs exist and none has been chosen.
		/// </summary>
		public bool ValidateTermination(GARRORIODialogDirection direction)
		{
			bool resultBool = true;
			if (direction == GARRORIODialogDirection.Forward)
			{
				string errorMessage = null;
				IDataWarehouseInfo dataWarehouse = GetBoundData();
				IDatabaseServerLogic databaseServerLogic = ServiceLocator.DatabaseServerLogicInternal();
				
				if (radioButton_ChooseDataWarehouse.Checked)
				{
					if (listView_DataWarehouses.Items.Count > 0)
					{
						if (listView_DataWarehouses.SelectedItems.Count > 0)
						{
							#region Validate selected/new datawarehouse
							pbxProgress.Maximum = 9;
							pbxProgress.Value = 0;

							AddProgress();
							// The third, hidden column holds the "Ja"/"Nej" upgradeability
							// computed in BindDataWarehouses.
							if (resultBool && listView_DataWarehouses.SelectedItems[0].SubItems[2].Text == "Nej")
							{
								resultBool = false;
								errorMessage = "Denne version af wizarden understøtter ikke opdatering af det valgte CALDALIA datamart.";
							}

							AddProgress();
							// Permissions for updating are checked against the master database.
							if (resultBool && !databaseServerLogic.ValidateUserRolePermissions(dataWarehouse.ServerInfo, ValidateUserRoleTasks.UpdateDataWarehouse, "master"))
							{
								resultBool = false;
								errorMessage = "Den angivne SQL Server-bruger har ikke de nødvendige rettigheder på den valgte database. Kontakt din IT-administrator.";
								AddProgress();
							}
							else if (resultBool && !pluginManager.CanProceedHasNoOnGoingUpdateProcess(dataWarehouse))
							{
								resultBool = false;
								errorMessage = "Databasen er i brug af en anden Wizard og kan ikke opdateres nu.";
							}
							AddProgress();

							#endregion
						}
						else
						{
							resultBool = false;
							errorMessage = "Du skal vælge et datavarehus.";
						}
					}
					else
					{
						resultBool = false;
						errorMessage = "Du skal enten vælge et eksisterende datavarehus eller lave en ny database på serveren.";
					}

				}
				else if (dataWarehouse.CreateNewDatamart)
				{
					#region Validate data for new datawarehouse

					// Reads the field, which is the same object GetBoundData returned as
					// dataWarehouse.
					if (resultBool && dataWarehouseInfo.CreateNewEDV && databaseServerLogic.DatabaseNameExists(dataWarehouseInfo.ServerInfo, dataWarehouseInfo.CreateEDVInfo.DatabaseName))
					{
						resultBool = false;
						errorMessage = "Det ønsket EDV database navn benyttes allerede af en database på serveren. Angiv venligst et nyt navn under avanceret.";
					}
					pbxProgress.Maximum = 14;
					pbxProgress.Value = 0;
					AddProgress();
					if (resultBool && edvList.Count > 1 && !hasSelectedAdvanced)
					{
						resultBool = false;
						errorMessage = "Der findes mere end et EDV på serveren. Angiv venligst hvilket der skal benyttes under avanceret.";
					}
					//Validate file paths
					AddProgress();
					if (resultBool && !CheckPathsExists(databaseServerLogic, dataWarehouse, dataWarehouseInfo.CreateDatamartInfo.DataFileCollection))
					{
						resultBool = false;
						errorMessage = "En eller flere angivne Datamart datafile path(s) findes ikke på serveren. Angiv venligst hvilken en der skal benyttes under avanceret eller opret den ønsket path.";
					}

					AddProgress();
					if (resultBool && !CheckPathsExists(databaseServerLogic, dataWarehouse, dataWarehouseInfo.CreateDatamartInfo.LogFileCollection))
					{
						resultBool = false;
						errorMessage = "En eller flere angivne Datamart logfile path(s) findes ikke på serveren. Angiv venligst hvilken en der skal benyttes under avanceret eller opret den ønsket path.";
					}

					AddProgress();
					if (resultBool && !CheckPathsExists(databaseServerLogic, dataWarehouse, dataWarehouseInfo.CreateEDVInfo.DataFileCollection))
					{
						resultBool = false;
						errorMessage = "En eller flere angivne EDV datafile path(s) findes ikke på serveren. Angiv venligst hvilken en der skal benyttes under avanceret eller opret den ønsket path.";
					}

					AddProgress();
					if (resultBool && !CheckPathsExists(databaseServerLogic, dataWarehouse, dataWarehouseInfo.CreateEDVInfo.LogFileCollection))
					{
						resultBool = false;
						errorMessage = "En eller flere angivne EDV logfile path(s) findes ikke på serveren. Angiv venligst hvilken en der skal benyttes under avanceret eller opret den ønsket path.";
					}


					AddProgress();
					if (resultBool && textBox_NewDataWarehouseName.Text == "" || textBox_NewDataWarehouseName.Text == null)
					{
						resultBool = false;
						errorMessage = "Datavarehuset er ikke navngivet. Angiv venligst et navn til datavarehuset.";
					}
					AddProgress();
					//Validate illegal characters in datawarehouse name
					if (!ValidateDataWarehouseName())
					{
						resultBool = false;
						errorMessage = "Datavarehuset indeholder ulovlige tegn.  Angiv venligst et andet navn til datavarehuset.";
					}
					AddProgress();
					if (resultBool && databaseServerLogic.DatabaseNameExists(dataWarehouse.ServerInfo, dataWarehouse.CreateDatamartInfo.DatabaseName))
					{
						resultBool = false;
						errorMessage = "En database med det valgte datavarehusnavn findes allerede på serveren.";
					}
					AddProgress();
					if (resultBool && !databaseServerLogic.ValidateUserRolePermissions(dataWarehouse.ServerInfo, ValidateUserRoleTasks.CreateDataWarehouse))
					{
						resultBool = false;
						errorMessage = "Den angivne SQL Server-bruger har ikke de nødvendige rettigheder på den valgte database. Kontakt din IT-administrator.";
					}
					AddProgress();
					#endregion
				}
				else
				{
					resultBool = false;
					errorMessage = "Du skal enten vælge et eksisterende datavarehus eller lave en ny database på serveren.";
				}
				if (!resultBool)
				{
					Functions.ShowMessageBox(this, errorMessage, "Manglende oplysninger", MessageBoxIcon.Warning);
					if (edvList.Count > 1 && !hasSelectedAdvanced)
					{
						button_Avanceret.PerformClick();
					}
				}
			}
			else if (direction == GARRORIODialogDirection.Backward)
			{
				resultBool = true;
			}
			return resultBool;
		}

		/// <summary>
		/// Reduces each file's full location to its folder, then asks the server whether all those
		/// folders exist. For example "D:\Data\Sales.mdf" becomes "D:\Data". A location without a
		/// backslash makes LastIndexOf return -1, and Substring then throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		private bool CheckPathsExists(IDatabaseServerLogic databaseServerLogic, IDataWarehouseInfo dataWarehouseInfo, IList fileGroups)
		{
			IList dataWarehousePaths = new ArrayList();

			foreach (DatabaseFileInfo fileGroup in fileGroups)
			{
				string fileGroupPath = fileGroup.FullLocation.Substring(0, fileGroup.FullLocation.LastIndexOf("\\"));
				dataWarehousePaths.Add(fileGroupPath);
			}
			return databaseServerLogic.ValidateFilePaths(dataWarehouseInfo.ServerInfo, dataWarehousePaths);
		}


		/// <summary>
		/// Must be called before StartDisplay, because BindDataWarehouses reads PluginMode and the
		/// later steps use the manager.
		/// </summary>
		public void SetPluginManager(IWizardPluginManager pluginManager)
		{
			this.pluginManager = pluginManager;
		}



		#endregion

		private void listView_DataWarehouses_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try
			{
				//This function creates the view of the selected datamart
				if (listView_DataWarehouses.SelectedItems.Count > 0)
				{
					// The hidden second column holds the row's position in datamartList, not its
					// position in the list view. Rows marked "Nej" are never added, so the two can
					// differ.
					int index = int.Parse(listView_DataWarehouses.SelectedItems[0].SubItems[1].Text);
					ISQLDatabase dataMart = datamartList[index] as ISQLDatabase;
					try
					{
						if (dataMart.DataWareHouseType == DataWareHouseType.DataMart)
						{

							// Building the tree also clears the rich text box. Choosing an
							// existing mart switches to its EDV instead of creating a new one.
							IInformationInfo dataWarehouseInfo = GetDataWarehouseInfo(dataMart);

							this.dataWarehouseInfo.CreateNewEDV = false;
							this.dataWarehouseInfo.SelectedEDVName = dataMart.EDVName;

							// Exceptions in this inner block are ignored, so a failed lookup or
							// render leaves the info box as it was.
							SetDataWarehouseInfo(dataWarehouseInfo, 0);
						}
					}
					catch (Exception)
					{
					}
				}
			}
			catch (Exception ex)
			{
				Functions.SetNormalCursor(ParentForm);
				Functions.ShowMessageBox(ex);
			}
		}

		private void radioButton_ChooseDataWarehouse_CheckedChanged(object sender, System.EventArgs e)
		{
			try
			{
				// Existing-mart mode disables the name entry and enables the list; the other mode
				// does the reverse. List rows are coloured to match because disabling the list
				// view does not grey its items.
				if (radioButton_ChooseDataWarehouse.Checked)
				{
					textBox_NewDataWarehouseName.Enabled = false;
					label_NewDataWarehouseName.Enabled = false;

					richTextBox_DataWarehouseInfo.Enabled = true;
					listView_DataWarehouses.Enabled = true;
					label_DataWarehouseName.Enabled = true;
					label_DataWarehouseInformation.Enabled = true;

					foreach (ListViewItem lvItem in listView_DataWarehouses.Items)
					{
						lvItem.BackColor = Color.White;
						lvItem.ForeColor = Color.Black;
					}
				}
				else
				{
					textBox_NewDataWarehouseName.Enabled = true;
					label_NewDataWarehouseName.Enabled = true;

					richTextBox_DataWarehouseInfo.Enabled = false;
					listView_DataWarehouses.Enabled = false;
					label_DataWarehouseName.Enabled = false;
					label_DataWarehouseInformation.Enabled = false;

					foreach (ListViewItem lvItem in listView_DataWarehouses.Items)
					{
						lvItem.BackColor = SystemColors.Control;
						lvItem.ForeColor = Color.Gray;
					}
				}
				// Refreshes the Advanced button state, which depends on the radio choice.
				CheckDataWarehouseName();
			}
			catch (Exception ex)
			{
				Functions.ShowMessageBox(ex);
			}
		}

		private void ChooseDataWarehouse_Load(object sender, System.EventArgs e)
		{
			listView_DataWarehouses.Focus();
		}

		/// <summary>
		/// Rejects an existing or invalid name. Otherwise it computes default data and log file
		/// locations for the data mart and its EDV, then shows CreateDatabaseForm in place of this
		/// dialog. If the connection fails, the error is shown and the form still opens with null
		/// locations.
		/// </summary>
		private void button_Avanceret_Click(object sender, System.EventArgs e)
		{
			#region Try to create paths etc.

			IDatabaseServerLogic logic = ServiceLocator.DatabaseServerLogicInternal();

			if (logic.DatabaseNameExists(dataWarehouseInfo.ServerInfo, textBox_NewDataWarehouseName.Text))
			{
				Functions.ShowMessageBox((Control)pluginManager.DialogMessage, pluginManager.MessagePanel, "En database med det valgte datavarehusnavn findes allerede på serveren.", "En database med det valgte datavarehusnavn findes allerede på serveren.", MessageBoxIcon.Information);
				return;
			}

			//Validate illegal characters in datawarehouse name
			if (!ValidateDataWarehouseName())
			{
				Functions.ShowMessageBox((Control)(object)pluginManager.CurrentWizardDialog, "Datavarehuset indeholder ulovlige tegn.  Angiv venligst et andet navn til datavarehuset.", "Datavarehuset indeholder ulovlige tegn.  Angiv venligst et andet navn til datavarehuset.", MessageBoxIcon.Information);
				return;
			}

			try
			{
				Functions.SetWaitCursor(ParentForm);

				IDatabaseFileInfo dataMartDataFilePath = null, dataMartLogFilePath = null;
				IDatabaseFileInfo edvDataFilePath = null, edvLogFilePath = null;


				//Get default values for paths etc.
				ISQLServer connection = ServiceLocator.DatabaseServerHelper().GetSQLServer(dataWarehouseInfo.ServerInfo, true);

				try
				{
					dataWarehouseInfo.CreateDatamartInfo.DatabaseName = textBox_NewDataWarehouseName.Text;

					dataMartDataFilePath = logic.DefaultDatabaseFileInfo(connection, DatabaseFileType.Data, dataWarehouseInfo.CreateDatamartInfo.DatabaseName);
					dataMartLogFilePath = logic.DefaultDatabaseFileInfo(connection, DatabaseFileType.Log, dataWarehouseInfo.CreateDatamartInfo.DatabaseName);

					if (!hasSelectedAdvanced)
					{
						// The EDV name follows the mart name, e.g. "Sales" gives "Sales_EDV",
						// unless the Advanced form has already set one.
						dataWarehouseInfo.CreateEDVInfo.DatabaseName = textBox_NewDataWarehouseName.Text + "_EDV";
					}

					edvDataFilePath = logic.DefaultDatabaseFileInfo(connection, DatabaseFileType.Data, dataWarehouseInfo.CreateEDVInfo.DatabaseName);
					edvLogFilePath = logic.DefaultDatabaseFileInfo(connection, DatabaseFileType.Log, dataWarehouseInfo.CreateEDVInfo.DatabaseName);
				}
				catch (CouldNotConnectException cce)
				{
					Functions.ShowMessageBox(this, cce.Message, "Fejl", MessageBoxIcon.Error);
				}
				finally
				{
					// The connection is closed whether or not the defaults could be read.
					connection.Disconnect();
				}

				#endregion

				createDatabaseForm = new CreateDatabaseForm(datawareHouseServerDatabases,
					edvDataFilePath,
					edvLogFilePath,
					dataMartDataFilePath,
					dataMartLogFilePath,
					stateController.SQLServerInfo,
					autoMode,
					pluginManager.AutomationConfig != null);

				createDatabaseForm.DataWarehouseInfo = dataWarehouseInfo;
				Functions.SetNormalCursor(ParentForm);
				// Turning TopLevel off lets the form be hosted as a docked child control filling
				// this dialog's area.
				createDatabaseForm.TopLevel = false;
				createDatabaseForm.FormBorderStyle = FormBorderStyle.None;
				createDatabaseForm.Dock = DockStyle.Fill;
				createDatabaseForm.Visible = true;
				createDatabaseForm.Closed += new EventHandler(createDatabaseForm_Closed);

				// Only direct children of ParentForm are searched. The one that holds this dialog
				// is remembered and gets the form in its place.
				foreach (Control c in ParentForm.Controls)
				{
					if (c.Controls.IndexOf(this) > -1)
					{
						parentControl = c;
						c.Controls.Remove(this);
						c.Controls.Add(createDatabaseForm);
					}
				}

				if (autoMode) createDatabaseForm.DoOKClick();
			}
			catch (Exception exception)
			{
				Functions.SetNormalCursor(ParentForm);
				Functions.ShowMessageBox(exception);
			}
		}

		/// <summary>
		/// Any result other than Cancel adopts the form's settings. In every case the form is
		/// removed and this dialog is put back into the remembered container.
		/// </summary>
		private void createDatabaseForm_Closed(object sender, EventArgs e)
		{
			//Changed per request to make it possible to Cancel from Create database form(05-02-08)
			if (createDatabaseForm.DialogResult != DialogResult.Cancel)
			{
				dataWarehouseInfo = createDatabaseForm.DataWarehouseInfo;
				hasSelectedAdvanced = true;
			}

			parentControl.Controls.Remove(createDatabaseForm);
			parentControl.Controls.Add(this);
		}

		private void textBox_NewDataWarehouseName_TextChanged(object sender, System.EventArgs e)
		{
			try
			{
				CheckDataWarehouseName();
			}
			catch (Exception ex)
			{
				Functions.ShowMessageBox(ex);
			}
		}

		/// <summary>
		/// Text is written at the caret through SelectedText, so each SelectionFont set here
		/// applies to the text inserted after it. Indentation comes from the InfoType tabs; level
		/// is only passed down. Children are drawn in SortOrder groups from 0 to SubMaxSortOrder,
		/// and a child whose SortOrder lies outside that range is not drawn.
		/// </summary>
		private void SetDataWarehouseInfo(IInformationInfo info, int level)
		{
			richTextBox_DataWarehouseInfo.SelectionAlignment = HorizontalAlignment.Left;

			// A node with no Content, such as the root, prints nothing itself but still renders
			// its children.
			if (info.Content != null)
			{
				switch (info.Infotype)
				{
					case InfoType.SubHeading1:
						// Skips the blank line before a first heading in an empty box.
						if (richTextBox_DataWarehouseInfo.TextLength > 1)
							richTextBox_DataWarehouseInfo.SelectedText = Environment.NewLine;
						richTextBox_DataWarehouseInfo.SelectionFont = new Font("Tahoma", 8, FontStyle.Bold);
						break;

					case InfoType.SubHeading2:
						richTextBox_DataWarehouseInfo.SelectionFont = new Font("Tahoma", 8, FontStyle.Bold);
						break;

					case InfoType.SubHeading3:
						richTextBox_DataWarehouseInfo.SelectedText = Environment.NewLine;
						richTextBox_DataWarehouseInfo.SelectionFont = new Font("Tahoma", 8, FontStyle.Bold);
						break;

					case InfoType.Info:
						richTextBox_DataWarehouseInfo.SelectedText = "\t";
						richTextBox_DataWarehouseInfo.SelectionFont = new Font("Tahoma", 8, FontStyle.Italic);
						break;

					case InfoType.Info1:
						richTextBox_DataWarehouseInfo.SelectedText = "\t";
						richTextBox_DataWarehouseInfo.SelectionFont = new Font("Tahoma", 8, FontStyle.Bold);
						break;

					case InfoType.Info2:
						richTextBox_DataWarehouseInfo.SelectedText = "\t";
						richTextBox_DataWarehouseInfo.SelectionFont = new Font("Tahoma", 8, FontStyle.Italic);
						break;

					case InfoType.Info3:
						richTextBox_DataWarehouseInfo.SelectedText = "\t\t";
						richTextBox_DataWarehouseInfo.SelectionFont = new Font("Tahoma", 8, FontStyle.Regular);
						break;
				}

				// E.g. "Plugin:" and "Sales" become the line "Plugin: Sales".
				richTextBox_DataWarehouseInfo.SelectedText = info.Titel + " " + info.Content + "\r\n";
			}

			for (int subOrder = 0; subOrder <= info.SubMaxSortOrder; subOrder++)
			{
				foreach (IInformationInfo subInfo in info.SubItemsList)
				{
					if (subInfo.SortOrder == subOrder)
					{
						SetDataWarehouseInfo(subInfo, (level + 1));
					}
				}
			}
		}


		/// <summary>
		/// Copies the name text, the server and the radio choice into the shared object and returns
		/// that same object, not a copy. Creating a new mart clears the selected mart name, so only
		/// one mode's selection remains.
		/// </summary>
		private IDataWarehouseInfo GetBoundData()
		{
			IDataWarehouseInfo returnValue = dataWarehouseInfo;
			returnValue.CreateDatamartInfo.DatabaseName = textBox_NewDataWarehouseName.Text;
			returnValue.ServerInfo = stateController.SQLServerInfo;

			if (radioButton_ChooseDataWarehouse.Checked)
			{
				if (listView_DataWarehouses.SelectedItems.Count > 0)
				{
					string selectedDataWarehouseDMName = listView_DataWarehouses.SelectedItems[0].SubItems[0].Text;
					returnValue.SelectedDatamartName = selectedDataWarehouseDMName;
				}
			}

			if (radioButton_CreateDataWarehouse.Checked)
			{
				returnValue.CreateNewDatamart = true;
				returnValue.SelectedDatamartName = "";
			}
			else
			{
				returnValue.CreateNewDatamart = false;
			}
			return returnValue;
		}

		/// <summary>
		/// Runs the info query on the mart and returns a tree: the date, then plugin → module and
		/// server → database → dataset. If the query returns no rows, a fallback message is written
		/// straight into the box and an empty tree is returned.
		/// </summary>
		private IInformationInfo GetDataWarehouseInfo(ISQLDatabase database)
		{
			richTextBox_DataWarehouseInfo.Text = "";

			IInformationInfo info = new InformationInfo();
			Hashtable aht = database.ExecuteWithResults(Const.SQL_SYSTEM_HENTDATABASEINFO);

			if (aht.Keys.Count < 1)
			{
				richTextBox_DataWarehouseInfo.SelectionFont = new Font("Microsoft Sans Serif", 8f, FontStyle.Regular);
				richTextBox_DataWarehouseInfo.SelectionColor = Color.Black;
				richTextBox_DataWarehouseInfo.SelectionAlignment = HorizontalAlignment.Left;

				richTextBox_DataWarehouseInfo.SelectedText = "EDV : " + database.EDVName;
				richTextBox_DataWarehouseInfo.SelectedText = Environment.NewLine;

				richTextBox_DataWarehouseInfo.SelectionColor = Color.Red;
				richTextBox_DataWarehouseInfo.SelectionAlignment = HorizontalAlignment.Center;
				richTextBox_DataWarehouseInfo.SelectedText = "Datavarehuset indeholder ingen datasets!";
			}
			else
			{
				IInformationInfo tmpInfo = new InformationInfo();
				tmpInfo.Titel = "Dato:";
				// The update date is read from the row stored under key 0. An empty value is shown
				// as never updated.
				if (!string.IsNullOrEmpty(((Hashtable)aht[0])["Opdateringsdato"].ToString()))
				{
					tmpInfo.Content = ((Hashtable)aht[0])["Opdateringsdato"].ToString();
				}
				else
				{
					tmpInfo.Content = "Aldrig opdateret.";
				}
				tmpInfo.Infotype = InfoType.SubHeading1;
				info.SubItemsList.Add(tmpInfo);

				ArrayList pluginInfoList = new ArrayList();

				IInformationInfo pluginInfo = null, serverInfo = null, databaseInfo = null, modulInfo = null;
				foreach (DictionaryEntry entry in aht)
				{
					Hashtable dataRow = (Hashtable)entry.Value;

					string serverName = dataRow["Server"].ToString();
					string databaseName = dataRow["KildeDatabase"].ToString();
					string pluginName = dataRow["Plugin"].ToString();
					string modulName = dataRow["Modul"].ToString();
					string datasaet = dataRow["Datasaet"].ToString();

					// Composite keys dedupe nodes at each level. For example plugin P, server S,
					// database D and dataset X give "P", "P:S", "P:S:D" and "P:S:D:X", so the same
					// server under two plugins makes two nodes.
					string pluginNameRef = pluginName;
					string serverNameRef = pluginNameRef + ":" + serverName;
					string databaseNameRef = serverNameRef + ":" + databaseName;
					string dataSaetRef = databaseNameRef + ":" + datasaet;

					string pluginModulRef = pluginNameRef + ":" + modulName;

					if (!pluginInfoList.Contains(pluginNameRef))
					{
						pluginInfoList.Add(pluginNameRef);
						pluginInfo = new InformationInfo();
						pluginInfo.Titel = "Plugin:";
						pluginInfo.Content = pluginName;
						pluginInfo.Infotype = InfoType.SubHeading3;
						// Modules use SortOrder 1 and servers SortOrder 2, so a plugin renders its
						// modules before its servers.
						pluginInfo.SubMaxSortOrder = 2;

						// The internal plugin's node is still built and filled but never attached
						// to the root, so its subtree is not shown.
						if (pluginName != "GARRORIOInternt")
							info.SubItemsList.Add(pluginInfo);
					}
					if (!pluginInfoList.Contains(pluginModulRef))
					{
						pluginInfoList.Add(pluginModulRef);
						modulInfo = new InformationInfo();
						modulInfo.Titel = "";
						modulInfo.Content = modulName;
						modulInfo.Infotype = InfoType.Info;
						modulInfo.SortOrder = 1;

						// New modules and servers attach to the plugin node created most recently
						// in this loop, and databases and datasets likewise attach to the last
						// server and database nodes created.
						pluginInfo.SubItemsList.Add(modulInfo);
					}
					if (!pluginInfoList.Contains(serverNameRef))
					{
						pluginInfoList.Add(serverNameRef);
						serverInfo = new InformationInfo();
						serverInfo.Titel = "Server:";
						serverInfo.Content = serverName;
						serverInfo.Infotype = InfoType.Info1;
						serverInfo.SortOrder = 2;

						pluginInfo.SubItemsList.Add(serverInfo);
					}
					if (!pluginInfoList.Contains(databaseNameRef))
					{
						pluginInfoList.Add(databaseNameRef);
						databaseInfo = new InformationInfo();
						databaseInfo.Titel = "Database:";
						databaseInfo.Content = databaseName;
						databaseInfo.Infotype = InfoType.Info2;

						serverInfo.SubItemsList.Add(databaseInfo);
					}
					if (!pluginInfoList.Contains(dataSaetRef))
					{
						pluginInfoList.Add(dataSaetRef);
						IInformationInfo dataSaetInfo = new InformationInfo();
						dataSaetInfo.Titel = "";
						dataSaetInfo.Content = datasaet;
						dataSaetInfo.Infotype = InfoType.Info3;

						databaseInfo.SubItemsList.Add(dataSaetInfo);
					}
				}
			}
			return info;
		}

		/// <summary>
		/// Loads the server's databases, splits them into marts and EDVs, and fills the list with
		/// upgradeable marts only. Columns are name, hidden index, hidden "Ja"/"Nej" and version.
		/// On forward navigation it also picks the EDV choice and preselects a mart.
		/// </summary>
		private void BindDataWarehouses(GARRORIODialogDirection direction)
		{
			IDatabaseServerLogic logic = ServiceLocator.DatabaseServerLogicInternal();
			datawareHouseServerDatabases = logic.GetSQLServer(stateController.SQLServerInfo, true).Databases;
			datamartList = new ArrayList();
			edvList = new ArrayList();

			if (direction == GARRORIODialogDirection.Forward)
			{
				dataWarehouseInfo.CreateNewEDV = true;
				dataWarehouseInfo.SelectedEDVName = "";
			}

			foreach (ISQLDatabase database in datawareHouseServerDatabases)
			{
				if (database.DataWareHouseType.Equals(DataWareHouseType.DataMart))
				{
					datamartList.Add(database);
				}
				if (database.DataWareHouseType.Equals(DataWareHouseType.EDV))
				{
					edvList.Add(database);
					// Each EDV found flips the choice: the first is selected, the second switches
					// back to creating a new one, the third is selected, and so on. With one EDV
					// it is used; with two, a new one is planned.
					if (direction == GARRORIODialogDirection.Forward)
					{
						if (dataWarehouseInfo.SelectedEDVName == "")
						{
							dataWarehouseInfo.CreateNewEDV = false;
							dataWarehouseInfo.SelectedEDVName = database.Name;
						}
						else
						{
							dataWarehouseInfo.CreateNewEDV = true;
							dataWarehouseInfo.SelectedEDVName = "";
						}
					}
				}
			}
			listView_DataWarehouses.Clear();
			richTextBox_DataWarehouseInfo.Clear();

			listView_DataWarehouses.Columns.Add("Datavarehus", 72, HorizontalAlignment.Left);
			listView_DataWarehouses.Columns.Add("", 0, HorizontalAlignment.Left);
			listView_DataWarehouses.Columns.Add("Opgraderbart", 0, HorizontalAlignment.Left);
			listView_DataWarehouses.Columns.Add("Version", 60, HorizontalAlignment.Left);

			ListViewItem initialItem = null;
			int i = 0;
			string hardVersion = GARRORIO.Common.Configuration.HardVersion;

			foreach (ISQLDatabase dataMart in datamartList)
			{
				string hardVersionAndHotFixVersion = "";
				string softVersion = "";
				string hotFix = "";
				bool runWizardBlocked = false;

				// The stored SoftVersion and Hotfix flags form the version label.
				Hashtable ahtForSoftVersion = dataMart.ExecuteWithResults(Const.SQL_HENT_FLAG_PARAM.Replace("#Flag#", "SoftVersion"));
				Hashtable ahtForHotfix = dataMart.ExecuteWithResults(Const.SQL_HENT_FLAG_PARAM.Replace("#Flag#", "Hotfix"));

				//Get Software version
				foreach (DictionaryEntry entry in ahtForSoftVersion)
				{
					softVersion = (entry.Value as Hashtable)["FlagVarcharVaerdi"] as string;
					hardVersionAndHotFixVersion = softVersion;
				}

				//get hotfix version
				foreach (DictionaryEntry entry in ahtForHotfix)
				{
					Hashtable hashtable = entry.Value as Hashtable;
					hotFix = "H" + hashtable["FlagVarcharVaerdi"];
					// A hotfix value is appended with an "H" prefix; an empty one leaves "H",
					// which is dropped. For example SoftVersion "5.2" and Hotfix "3" give "5.2H3",
					// shown as "V5.2H3".
					hardVersionAndHotFixVersion = hardVersionAndHotFixVersion + (hotFix.EndsWith("H") ? "" : hotFix);
					hotFix = hashtable["FlagVarcharVaerdi"]?.ToString() ?? "";
				}

				// Only marts whose version starts with the configured hard version have their
				// wizard block flag read.
				if (hardVersionAndHotFixVersion.StartsWith(hardVersion))
				{
					Hashtable ahtForRunWizardBlocked = dataMart.ExecuteWithResults(Const.SQL_HENT_FLAG_PARAM.Replace("#Flag#", "Bloker wizards kørsel"));
					foreach (DictionaryEntry entry in ahtForRunWizardBlocked)
					{
						Hashtable hashtable = entry.Value as Hashtable;
						// An int flag blocks only when it equals 1, a bool flag blocks when true,
						// and a value of any other type blocks. With no rows the mart stays
						// unblocked.
						if (typeof(int).IsAssignableFrom(hashtable["FlagBitVaerdi"].GetType()))
						{
							runWizardBlocked = (int)hashtable["FlagBitVaerdi"] == 1;
						}
						else if (typeof(bool).IsAssignableFrom(hashtable["FlagBitVaerdi"].GetType()))
						{
							runWizardBlocked = (bool)hashtable["FlagBitVaerdi"];
						}
						else
						{
							runWizardBlocked = true;
						}
					}
				}

				ListViewItem item = new ListViewItem(dataMart.Name.ToString());
				item.SubItems.Add(i.ToString());

				// A matching version that is blocked under the Default plugin mode gives "Nej". A
				// matching version otherwise gives "Ja". A mismatched version gives "Nej" when it
				// sorts above the application's SoftVersion or at or below the UnsupportVersion
				// setting, and "Ja" otherwise.
				bool allowNormalUpdates = hardVersionAndHotFixVersion.StartsWith(hardVersion) && (runWizardBlocked && pluginManager.PluginMode == PluginMode.Default);
				bool allowVersionOneUpdates = hardVersionAndHotFixVersion.StartsWith(hardVersion) && (!runWizardBlocked || pluginManager.PluginMode != PluginMode.Default);
				string unsupportVersion = System.Configuration.ConfigurationManager.AppSettings.Get("UnsupportVersion");

				if (allowNormalUpdates)
				{
					item.SubItems.Add("Nej");
				}
				else if (hardVersionAndHotFixVersion.StartsWith(hardVersion) && allowVersionOneUpdates)
				{
					item.SubItems.Add("Ja");
				}
				else if (string.Compare(GARRORIO.Common.Configuration.SoftVersion, softVersion) < 0)
				{
					item.SubItems.Add("Nej");
				}
				else if (string.Compare(softVersion, unsupportVersion) <= 0)
				{
					item.SubItems.Add("Nej");
				}
				else
				{
					item.SubItems.Add("Ja");
				}

				item.SubItems.Add("V" + hardVersionAndHotFixVersion);

				// initialItem may point at a row that is never added (a "Nej" row); selecting it
				// is guarded by its membership in the list.
				if (!dataWarehouseInfo.CreateNewDatamart)
				{
					if (dataMart.Name.ToUpper() == dataWarehouseInfo.DataWarehouseDMName.ToUpper())
					{
						initialItem = item;
					}
				}
				else if (i == 0)
				{
					initialItem = item;
				}

				// Rows marked "Nej" are dropped, but i still counts them so the hidden index keeps
				// matching datamartList.
				if (item.SubItems[2].Text == "Ja")
				{
					listView_DataWarehouses.Items.Add(item);
				}

				i++;
			}
			if (direction == GARRORIODialogDirection.Forward)
			{
				// With at least one upgradeable mart, existing-mart mode is turned on. Otherwise
				// creating a new mart is forced and the choose option is disabled.
				if (listView_DataWarehouses.Items.Count > 0)
				{
					radioButton_ChooseDataWarehouse.Enabled = true;
					radioButton_ChooseDataWarehouse.Checked = true;

					if (initialItem != null && initialItem.ListView == listView_DataWarehouses)
					{
						initialItem.Selected = true;
						initialItem.Focused = true;
						listView_DataWarehouses.EnsureVisible(initialItem.Index);
					}
				}
				else if (direction == GARRORIODialogDirection.Forward)
				{
					dataWarehouseInfo.CreateNewDatamart = true;
					radioButton_ChooseDataWarehouse.Enabled = false;
				}
			}

			// Column 0 takes the width left beside the version column, and the index column stays
			// hidden.
			if (listView_DataWarehouses.Columns.Count > 0)
			{
				listView_DataWarehouses.Columns[1].Width = 0;
				listView_DataWarehouses.Columns[0].Width = (listView_DataWarehouses.Width - 64);
			}
		}

		/// <summary>
		/// Replaces a name that has non-word characters. Trailing ones are removed and the rest
		/// become underscores, e.g. "Sales DW!" becomes "Sales_DW". Clearing and appending raise
		/// TextChanged again, but by then the text matches. Then the Advanced button is enabled
		/// only for a non-empty name in create mode, and the mart (and, unless Advanced was used,
		/// EDV) names are copied into the settings.
		/// </summary>
		private void CheckDataWarehouseName()
		{
			if (textBox_NewDataWarehouseName.Text.Length > 0)
			{
				var regEx = new Regex(@"^(\w)+$");
				if (!regEx.IsMatch(textBox_NewDataWarehouseName.Text))
				{
					string oldString = textBox_NewDataWarehouseName.Text;
					textBox_NewDataWarehouseName.Clear();

					oldString = Regex.Replace(oldString, @"\W+$", "");
					oldString = Regex.Replace(oldString, @"\W", "_");

					textBox_NewDataWarehouseName.AppendText(oldString);
				}
			}

			button_Avanceret.Enabled = (textBox_NewDataWarehouseName.Text != "" && textBox_NewDataWarehouseName.Text != null && !radioButton_ChooseDataWarehouse.Checked);

			if (dataWarehouseInfo.CreateNewEDV && !hasSelectedAdvanced)
			{
				dataWarehouseInfo.CreateEDVInfo.DatabaseName = (textBox_NewDataWarehouseName.Text + "_EDV");
			}
			// The flag is set here on every call; GetBoundData later resets it from the radio
			// choice.
			dataWarehouseInfo.CreateNewDatamart = true;
			dataWarehouseInfo.CreateDatamartInfo.DatabaseName = textBox_NewDataWarehouseName.Text;
		}

		/// <summary>
		/// A name is rejected if it starts with a digit or contains any listed character, e.g.
		/// "2020DW" or "Sales.DW". An empty name passes.
		/// </summary>
		private bool ValidateDataWarehouseName()
		{
			bool resultBool = true;
			char[] c = textBox_NewDataWarehouseName.Text.ToCharArray();

			ArrayList chars1 = new ArrayList();
			foreach (char c1 in new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' })
			{
				chars1.Add(c1.ToString());
			}

			ArrayList chars2 = new ArrayList();
			foreach (char c2 in new char[] { '<', '>', '/', '\\', '*', '[', ']', '(', ')', 
										   '{', '}', '-', '?', '&', '%', '¤', '#', '\'', '!', ',', '.' })
			{
				chars2.Add(c2);
			}

			if (c.Length != 0 && chars1.Contains(c[0].ToString()))
			{
				resultBool = false;
			}
			else
			{
				foreach (char c2 in c)
				{
					if (chars2.Contains(c2))
					{
						resultBool = false;
						break;
					}
				}
			}
			return resultBool;
		}

		#region Windows Form Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label_Explanation = new System.Windows.Forms.Label();
			this.label_Heading = new System.Windows.Forms.Label();
			this.groupBox_ChooseDataWarehouse = new System.Windows.Forms.GroupBox();
			this.label_DataWarehouseInformation = new System.Windows.Forms.Label();
			this.label_DataWarehouseName = new System.Windows.Forms.Label();
			this.listView_DataWarehouses = new System.Windows.Forms.ListView();
			this.richTextBox_DataWarehouseInfo = new System.Windows.Forms.RichTextBox();
			this.pbxProgress = new System.Windows.Forms.ProgressBar();
			this.groupBox_CreateDataWarehouse = new System.Windows.Forms.GroupBox();
			this.button_Avanceret = new System.Windows.Forms.Button();
			this.label_NewDataWarehouseName = new System.Windows.Forms.Label();
			this.textBox_NewDataWarehouseName = new System.Windows.Forms.TextBox();
			this.radioButton_ChooseDataWarehouse = new System.Windows.Forms.RadioButton();
			this.radioButton_CreateDataWarehouse = new System.Windows.Forms.RadioButton();
			this.groupBox_ChooseDataWarehouse.SuspendLayout();
			this.groupBox_CreateDataWarehouse.SuspendLayout();
			this.SuspendLayout();
			// 
			// label_Explanation
			// 
			this.label_Explanation.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label_Explanation.Location = new System.Drawing.Point(16, 48);
			this.label_Explanation.Name = "label_Explanation";
			this.label_Explanation.Size = new System.Drawing.Size(344, 23);
			this.label_Explanation.TabIndex = 10;
			this.label_Explanation.Text = "Vælg et eksisterende datavarehus eller opret et nyt";
			this.label_Explanation.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label_Heading
			// 
			this.label_Heading.Font = new System.Drawing.Font("Microsoft Sans Serif", 17F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label_Heading.ForeColor = System.Drawing.SystemColors.ControlText;
			this.label_Heading.Location = new System.Drawing.Point(16, 16);
			this.label_Heading.Name = "label_Heading";
			this.label_Heading.Size = new System.Drawing.Size(344, 32);
			this.label_Heading.TabIndex = 9;
			this.label_Heading.Text = "Vælg datavarehus";
			// 
			// groupBox_ChooseDataWarehouse
			// 
			this.groupBox_ChooseDataWarehouse.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right);
			this.groupBox_ChooseDataWarehouse.Controls.Add(this.label_DataWarehouseInformation);
			this.groupBox_ChooseDataWarehouse.Controls.Add(this.label_DataWarehouseName);
			this.groupBox_ChooseDataWarehouse.Controls.Add(this.listView_DataWarehouses);
			this.groupBox_ChooseDataWarehouse.Controls.Add(this.richTextBox_DataWarehouseInfo);
			this.groupBox_ChooseDataWarehouse.Location = new System.Drawing.Point(16, 80);
			this.groupBox_ChooseDataWarehouse.Name = "groupBox_ChooseDataWarehouse";
			this.groupBox_ChooseDataWarehouse.Size = new System.Drawing.Size(760, 304);
			this.groupBox_ChooseDataWarehouse.TabIndex = 0;
			this.groupBox_ChooseDataWarehouse.TabStop = false;
			this.groupBox_ChooseDataWarehouse.Text = "\u00A0";
			// 
			// label_DataWarehouseInformation
			// 
			this.label_DataWarehouseInformation.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.label_DataWarehouseInformation.Location = new System.Drawing.Point(392, 16);
			this.label_DataWarehouseInformation.Name = "label_DataWarehouseInformation";
			this.label_DataWarehouseInformation.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.label_DataWarehouseInformation.Size = new System.Drawing.Size(352, 24);
			this.label_DataWarehouseInformation.TabIndex = 2;
			this.label_DataWarehouseInformation.Text = "Datavarehus-&information";
			this.label_DataWarehouseInformation.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label_DataWarehouseName
			// 
			this.label_DataWarehouseName.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.label_DataWarehouseName.Location = new System.Drawing.Point(24, 16);
			this.label_DataWarehouseName.Name = "label_DataWarehouseName";
			this.label_DataWarehouseName.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.label_DataWarehouseName.Size = new System.Drawing.Size(352, 24);
			this.label_DataWarehouseName.TabIndex = 1;
			this.label_DataWarehouseName.Text = "&Datavarehusets navn";
			this.label_DataWarehouseName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// listView_DataWarehouses
			// 
			this.listView_DataWarehouses.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right);
			this.listView_DataWarehouses.FullRowSelect = true;
			this.listView_DataWarehouses.HideSelection = false;
			this.listView_DataWarehouses.Location = new System.Drawing.Point(16, 40);
			this.listView_DataWarehouses.MultiSelect = false;
			this.listView_DataWarehouses.Name = "listView_DataWarehouses";
			this.listView_DataWarehouses.Size = new System.Drawing.Size(360, 256);
			this.listView_DataWarehouses.TabIndex = 1;
			this.listView_DataWarehouses.UseCompatibleStateImageBehavior = false;
			this.listView_DataWarehouses.View = System.Windows.Forms.View.Details;
			this.listView_DataWarehouses.SelectedIndexChanged += new System.EventHandler(this.listView_DataWarehouses_SelectedIndexChanged);
			// 
			// richTextBox_DataWarehouseInfo
			// 
			this.richTextBox_DataWarehouseInfo.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right);
			this.richTextBox_DataWarehouseInfo.Location = new System.Drawing.Point(384, 40);
			this.richTextBox_DataWarehouseInfo.Name = "richTextBox_DataWarehouseInfo";
			this.richTextBox_DataWarehouseInfo.Size = new System.Drawing.Size(360, 256);
			this.richTextBox_DataWarehouseInfo.TabIndex = 3;
			this.richTextBox_DataWarehouseInfo.Text = "";
			// 
			// pbxProgress
			// 
			this.pbxProgress.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.pbxProgress.Location = new System.Drawing.Point(16, 520);
			this.pbxProgress.Maximum = 9;
			this.pbxProgress.Name = "pbxProgress";
			this.pbxProgress.Size = new System.Drawing.Size(762, 8);
			this.pbxProgress.TabIndex = 5;
			// 
			// groupBox_CreateDataWarehouse
			// 
			this.groupBox_CreateDataWarehouse.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right);
			this.groupBox_CreateDataWarehouse.Controls.Add(this.button_Avanceret);
			this.groupBox_CreateDataWarehouse.Controls.Add(this.label_NewDataWarehouseName);
			this.groupBox_CreateDataWarehouse.Controls.Add(this.textBox_NewDataWarehouseName);
			this.groupBox_CreateDataWarehouse.Location = new System.Drawing.Point(16, 392);
			this.groupBox_CreateDataWarehouse.Name = "groupBox_CreateDataWarehouse";
			this.groupBox_CreateDataWarehouse.Size = new System.Drawing.Size(760, 56);
			this.groupBox_CreateDataWarehouse.TabIndex = 1;
			this.groupBox_CreateDataWarehouse.TabStop = false;
			this.groupBox_CreateDataWarehouse.Text = "\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0" +
				"\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0";
			// 
			// button_Avanceret
			// 
			this.button_Avanceret.Enabled = false;
			this.button_Avanceret.Location = new System.Drawing.Point(16, 24);
			this.button_Avanceret.Name = "button_Avanceret";
			this.button_Avanceret.Size = new System.Drawing.Size(176, 23);
			this.button_Avanceret.TabIndex = 2;
			this.button_Avanceret.Text = "Avan&ceret...";
			this.button_Avanceret.Click += new System.EventHandler(this.button_Avanceret_Click);
			// 
			// label_NewDataWarehouseName
			// 
			this.label_NewDataWarehouseName.Enabled = false;
			this.label_NewDataWarehouseName.Location = new System.Drawing.Point(240, 24);
			this.label_NewDataWarehouseName.Name = "label_NewDataWarehouseName";
			this.label_NewDataWarehouseName.Size = new System.Drawing.Size(112, 23);
			this.label_NewDataWarehouseName.TabIndex = 0;
			this.label_NewDataWarehouseName.Text = "&Datavarehusets navn";
			this.label_NewDataWarehouseName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// textBox_NewDataWarehouseName
			// 
			this.textBox_NewDataWarehouseName.Enabled = false;
			this.textBox_NewDataWarehouseName.Location = new System.Drawing.Point(384, 24);
			this.textBox_NewDataWarehouseName.Name = "textBox_NewDataWarehouseName";
			this.textBox_NewDataWarehouseName.Size = new System.Drawing.Size(360, 20);
			this.textBox_NewDataWarehouseName.TabIndex = 1;
			this.textBox_NewDataWarehouseName.TextChanged += new System.EventHandler(this.textBox_NewDataWarehouseName_TextChanged);
			// 
			// radioButton_ChooseDataWarehouse
			// 
			this.radioButton_ChooseDataWarehouse.Checked = true;
			this.radioButton_ChooseDataWarehouse.Location = new System.Drawing.Point(28, 75);
			this.radioButton_ChooseDataWarehouse.Name = "radioButton_ChooseDataWarehouse";
			this.radioButton_ChooseDataWarehouse.Size = new System.Drawing.Size(188, 24);
			this.radioButton_ChooseDataWarehouse.TabIndex = 13;
			this.radioButton_ChooseDataWarehouse.TabStop = true;
			this.radioButton_ChooseDataWarehouse.Text = "&Vælg eksisterende datavarehus";
			this.radioButton_ChooseDataWarehouse.CheckedChanged += new System.EventHandler(this.radioButton_ChooseDataWarehouse_CheckedChanged);
			// 
			// radioButton_CreateDataWarehouse
			// 
			this.radioButton_CreateDataWarehouse.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.radioButton_CreateDataWarehouse.Location = new System.Drawing.Point(24, 388);
			this.radioButton_CreateDataWarehouse.Name = "radioButton_CreateDataWarehouse";
			this.radioButton_CreateDataWarehouse.Size = new System.Drawing.Size(152, 24);
			this.radioButton_CreateDataWarehouse.TabIndex = 14;
			this.radioButton_CreateDataWarehouse.Text = "&Opret et nyt datavarehus";
			// 
			// ChooseDataWarehouseDialog
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.radioButton_ChooseDataWarehouse);
			this.Controls.Add(this.groupBox_ChooseDataWarehouse);
			this.Controls.Add(this.label_Heading);
			this.Controls.Add(this.label_Explanation);
			this.Controls.Add(this.pbxProgress);
			this.Controls.Add(this.radioButton_CreateDataWarehouse);
			this.Controls.Add(this.groupBox_CreateDataWarehouse);
			this.Name = "ChooseDataWarehouseDialog";
			this.Load += new System.EventHandler(this.ChooseDataWarehouse_Load);
			this.groupBox_ChooseDataWarehouse.ResumeLayout(false);
			this.groupBox_CreateDataWarehouse.ResumeLayout(false);
			this.groupBox_CreateDataWarehouse.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
