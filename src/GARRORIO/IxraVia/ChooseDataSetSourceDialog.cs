/*
 * Hosts one wizard page where the user picks an SQL server and login method, lists the datasets
 * found there and moves them into a chosen list stored on the plugin's info. The wizard calls
 * StartDisplay first, which loads state from the state controller and binds the server combo and
 * both grids. ValidateTermination gates forward moves on database existence and user rights.
 * EndDisplay fills missing dimension sets and writes the choices back. Subclasses fill the
 * server-side list through the virtual ListAccountsOnChosenServer, and can hook adding and the
 * version combo.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data;
using GARRORIO;
using GARRORIO.ServiceFacade;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Common;
using GARRORIO.Framework.Interface;
using GARRORIO.Interface.Common;
using GARRORIO.Common;
using GARRORIO.Interfaces.BusinessLogic;
using GARRORIO.IxraVia.VersionConfig;
using System.Windows.Forms.Design;

namespace GARRORIO.IxraVia
{
	public class ChooseDataSetSourceDialog : GARRORIOBaseDialog, ILDVDialog
	{
		private enum AccountSourceColumns : int
		{
			SQLServer,
			Database,
			AccountSource,
		}

		#region Controls

		protected System.Windows.Forms.Label label_Heading;
		protected System.Windows.Forms.Label label_Explanation;
		private System.Windows.Forms.GroupBox groupBox_SQLServer;
		private System.Windows.Forms.ComboBox cbbSQLServer;
		private System.Windows.Forms.Label label_PassWord;
		private System.Windows.Forms.Label label_SQLUserName;
		private System.Windows.Forms.TextBox txtLoginPassword;
		private System.Windows.Forms.RadioButton radioSQLServerLogin;
		private System.Windows.Forms.RadioButton radioWindowsLogin;
		private System.Windows.Forms.TextBox txtLoginName;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button btnRemoveAccountSource;
		private System.Windows.Forms.Button btnAddAccountRessource;
		private System.Windows.Forms.DataGrid dgAccountSourcesOnChosenServer;
		private System.Windows.Forms.Button btnUseChosenServer;

		protected System.Windows.Forms.DataGrid dgChosenAccountSources;
		protected PictureBox pbxLogo;
		#endregion

		#region Variables

		private System.ComponentModel.IContainer components;
		protected IChosenPluginInfos _chosenPluginInfos;
		protected IChosenDataSetSourcesInfos _chosenDataSetSourceInfo;
		protected IStateController _stateController;
		/// <summary>
		/// Datasets found on the chosen server, shown in the left grid; subclasses fill it and then
		/// rebind. Only the two-argument constructor creates it.
		/// </summary>
		protected System.Collections.IList _lstAccountSourcesOnChosenServer;
		protected const string ACCOUNT_SOURCES_TABLE_NAME = "AccountSourcesOnChosenServer";
		protected string _PluginIdentityName;
		protected IDatabaseServerLogic _databaseServerLogic;
		protected System.Windows.Forms.Label lbl_choosenDatasets;
		protected System.Windows.Forms.Label lbl_chooseDatasets;
		protected System.Windows.Forms.ErrorProvider errMessage;
		Bitmap _logo;
		protected System.Windows.Forms.ComboBox cbxVersion;
		#endregion

		/// <summary>
		/// Created at most once, by StartDisplay, and only when the plugin info has a
		/// "SupportedVersionsFilename" entry.
		/// </summary>
		protected DatasourceVersionConfigHelper _datasourceVersionConfigHelper;
		protected VersionConfig.VersionConfig _versionConfig;
		bool _isUsingVersioning;
		/// <summary>
		/// Controls whether the version column and cbxVersion are shown. When on, BindData does not
		/// list the server's datasets at once.
		/// </summary>
		protected bool UsingVersioning
		{
			get { return _isUsingVersioning; }
			set { _isUsingVersioning = value; }
		}

		/// <summary>
		/// Any earlier bitmap is disposed before a new one is loaded, so repeated calls do not hold
		/// open image handles. If the file cannot be loaded, the picture box is hidden instead of
		/// raising an error.
		/// </summary>
		public void ShowLogo(string fileToDisplay, int xSize, int ySize)
		{
			if (_logo != null)
				_logo.Dispose();
			try
			{
				pbxLogo.Visible = true;
				pbxLogo.SizeMode = PictureBoxSizeMode.StretchImage;
				_logo = new Bitmap(fileToDisplay);
				pbxLogo.ClientSize = new Size(xSize, ySize);
				pbxLogo.Image = (Image)_logo;
			}
			catch (Exception)
			{
				pbxLogo.Visible = false;
			}
		}


		/// <summary>
		/// Datasets put here block a forward move in ValidateTermination, which also removes each
		/// of them from the chosen list.
		/// </summary>
		protected ArrayList removeDataSetSources = new ArrayList();

		/// <summary>
		/// Builds the controls only and leaves the state controller, plugin name and server-side
		/// list unset, so StartDisplay and the buttons need the two-argument constructor.
		/// </summary>
		public ChooseDataSetSourceDialog()
		{
			InitializeComponent();
		}

		public ChooseDataSetSourceDialog(String PluginIdentityName, IStateController stateController)
		{
			InitializeComponent();
			_stateController = stateController;
			_lstAccountSourcesOnChosenServer = new ArrayList();
			_PluginIdentityName = PluginIdentityName;
		}

		#region Implements ILDVDialog

		public virtual GARRORIODialogInfo GARRORIODialogInfo
		{
			get { return new GARRORIODialogInfo("Vælg datakilde"); }
		}

		public virtual void PreEndDisplay(GARRORIO.Framework.Common.GARRORIODialogDirection direction)
		{
		}

		/// <summary>
		/// Runs when the page is left. Each chosen dataset whose dimension set is still empty gets
		/// one filled from the plugin's SQL, if such SQL is configured.
		/// </summary>
		public virtual void EndDisplay(GARRORIODialogDirection direction)
		{
			foreach (IDataSourceSetInfo dataSourceSetInfo in _chosenDataSetSourceInfo.DataSetSources)
			{
				if (dataSourceSetInfo.DataSetSourceDimensionSet.DimmensionSet.Count == 0 && !string.IsNullOrEmpty(PluginInfo.DataSetDimensionSetSQL))
				{
					// Opens the database with the dataset's own server info. If the database
					// cannot be found, the dataset is left with an empty dimension set.
					ISQLDatabase DB = ServiceLocator.DatabaseServerHelper().GetSQLServer(dataSourceSetInfo.SQLServerInfo, true).GetSQLDatabase(dataSourceSetInfo.DatabaseName);
					if (DB != null)
					{
						string sql = PluginInfo.DataSetDimensionSetSQL;
						// Dots become underscores before substitution, e.g. database "Sales.EU"
						// fills #DATABASE# with "Sales_EU".
						sql = Functions.AddSQLParameter(sql, "#DATABASE#", dataSourceSetInfo.DatabaseName.Replace(".", "_"));
						sql = Functions.AddSQLParameter(sql, "#DATASET#", dataSourceSetInfo.DataSetSourceName.Replace(".", "_"));

						// Each key/value pair of the result becomes one dimension entry. A key
						// that is already present would make the Add call fail.
						foreach (DictionaryEntry dict in DB.ExecuteWithResults(sql))
						{
							dataSourceSetInfo.DataSetSourceDimensionSet.DimmensionSet.Add(dict.Key, dict.Value);
						}
					}
				}
			}

			// Writes the plugin info and chosen datasets back to the state controller after the
			// dimension sets are filled.
			GetBoundData();
		}

		public virtual void StartDisplay(GARRORIODialogDirection direction)
		{
			// Resets the group height on each display, overriding the designer's 232.
			groupBox1.Height = 264;
			cbxVersion.Visible = UsingVersioning;

			_chosenPluginInfos = _stateController.ChosenPluginInfos;
			// Creates an empty chosen-sources holder on first visit so later code can count and
			// add without null checks.
			PluginInfo = _chosenPluginInfos.GetSpecificPluginInfo(_PluginIdentityName);
			if (PluginInfo.ChosenDataSetSourcesInfos == null)
				PluginInfo.ChosenDataSetSourcesInfos = new ChosenDataSetSourcesInfos();

			if (_datasourceVersionConfigHelper == null &&
					ExistsInfoData("SupportedVersionsFilename"))
			{
				LoadVersionConfig(GetInfoData("SupportedVersionsFilename"), Application.StartupPath, "");
			}

			// The config load above must come before BindData, because binding and subclass
			// listing may rely on _versionConfig.
			_chosenDataSetSourceInfo = PluginInfo.ChosenDataSetSourcesInfos;

			BindData();
		}

		/// <summary>
		/// Validates only forward moves. Backward moves always pass. The checks run in order:
		/// pending removals, at least one dataset, each database exists, then rights per dataset.
		/// </summary>
		public virtual bool ValidateTermination(GARRORIODialogDirection direction)
		{
			bool CheckOK = true;
			string ErrorMsg = "Valgte regnskaber ikke godkendt";

			if (direction == GARRORIODialogDirection.Forward)
			{
				// Only the last pending dataset's text survives in ErrorMsg, since each pass of
				// the loop overwrites it.
				if (removeDataSetSources.Count > 0)
				{
					CheckOK = false;

					foreach (IDataSourceSetInfo dataSource in removeDataSetSources)
					{
						ErrorMsg = "Et valgt datasæt: " + dataSource.DataSetSourceName + " på " + dataSource.DatabaseName
							+ " er ikke længere gyldigt.\r\n\r\nDette betyder desværre at wizarden ikke kan afvikles.\r\n\r\nProblemet kan afhjælpes ved at fejlsøge " 
							+ dataSource.DatabaseName + " på server: " + dataSource.SQLServerName + " og genstarte wizarden.";
						_chosenDataSetSourceInfo.DataSetSources.Remove(dataSource);
					}
				}
				else if (_chosenDataSetSourceInfo.DataSetSources.Count < 1)
				{
					CheckOK = false;
					ErrorMsg = "Du skal vælge mindst ét datasæt";
				}
				else
				{
					// Check that each chosen database exists on its server
					foreach (IDataSourceSetInfo dsi in _chosenDataSetSourceInfo.DataSetSources)
					{
						// Stops at the first missing database, so only that one is reported.
						ISQLDatabase Db = ServiceLocator.DatabaseServerHelper().GetSQLServer(dsi.SQLServerInfo, true).GetSQLDatabase(dsi.DatabaseName);
						if (Db == null)
						{
							CheckOK = false;
							ErrorMsg = string.Format("Database \"{0}\" på server \"{1}\" findes ikke.", dsi.DatabaseName, dsi.SQLServerName);
							break;
						}
					}

					if (CheckOK)
					{
						bool UserRoleFromSelectedAccount = true;
						foreach (IDataSourceSetInfo dsi in _chosenDataSetSourceInfo.DataSetSources)
						{
							// A dataset saved with SQL login but no user name borrows the data
							// warehouse's credentials. It is changed in place, so the stored
							// dataset keeps them after validation.
							if (!dsi.SQLServerInfo.IntegratedSecurity && dsi.SQLServerInfo.LoginName == "")
							{
								dsi.SQLServerInfo.IntegratedSecurity = _stateController.DataWarehouseInfo.ServerInfo.IntegratedSecurity;
								dsi.SQLServerInfo.LoginName = _stateController.DataWarehouseInfo.ServerInfo.LoginName;
								dsi.SQLServerInfo.LoginPassword = _stateController.DataWarehouseInfo.ServerInfo.LoginPassword;
							}

							// The loop does not stop on failure, so every dataset still gets its
							// credential fallback, and the message reflects a failed dataset.
							if (!PluginInfo.SkipRightsCheck(dsi.SQLServerInfo.ServerName) && 
								!_databaseServerLogic.ValidateUserRolePermissions(dsi.SQLServerInfo, GARRORIO.Common.ValidateUserRoleTasks.H4dAccess, dsi.DatabaseName))
							{
								UserRoleFromSelectedAccount = false;
								ErrorMsg = "Den angivne SQL Server-bruger har ikke de nødvendige rettigheder på den valgte database. Kontakt din IT-administrator.";
							}
						}

						//Han kan godt have rettigheden fordi han ER admin eller administrator, men vi vælger at være stremme og kræve at man vælger en admin
						//ud i fra hvis account man har valgt at arbejde på
						if (!UserRoleFromSelectedAccount)
							CheckOK = false;
						else
							CheckOK = true;
					}
				}
			}
			else //direction == GARRORIODialogDirection.Backward har vi ingen validering
				CheckOK = true;

			if (CheckOK)
				ErrorMsg = "";
			else
				Functions.ShowMessageBox(this, ErrorMsg, "Valideringsfejl", MessageBoxIcon.Exclamation);

			return CheckOK;
		}

		protected void LoadVersionConfig(string fileName, string filePath, string rootPath)
		{
			_datasourceVersionConfigHelper = new DatasourceVersionConfigHelper(fileName, filePath, rootPath);
			_datasourceVersionConfigHelper.LoadConfig();
			_versionConfig = _datasourceVersionConfigHelper.DatasourceVersionConfig;
		}
		/// <summary>
		/// Reuses the server list cached on the state controller, and queries the network only when
		/// that cache is null or empty or when forceRefresh is set. The fetched list is cached for
		/// later pages.
		/// </summary>
		private void BindServers(bool forceRefresh)
		{
			//Tjek på om vi allerede har været inde og vælge servere og så ikke
			//trække dem ind igen
			System.Collections.IList lstSQLServerList = _stateController.SQLServerList;
			if ((lstSQLServerList == null || lstSQLServerList.Count == 0) || forceRefresh)
			{
				lstSQLServerList = _databaseServerLogic.GetAvailableDBServerNames();
				_stateController.SQLServerList = lstSQLServerList;
			}

			cbbSQLServer.Items.Clear();

			if (lstSQLServerList.Count > 0)
			{
				foreach (string SQLServer in lstSQLServerList)
				{
					cbbSQLServer.Items.Add(SQLServer);
				}
				// Selecting index 0 fires the combo's selection handling at once. BindData later
				// overrides the selection with the saved server.
				cbbSQLServer.SelectedIndex = 0; //Ved at vælge den i index, sker den efterfølgende kode selvom man ikke kan se den i comboboxen !!!!
			}
			else
			{
				// With no servers the combo text shows a placeholder. SetDropdownToSelectedServer
				// later adds the saved server name as an item.
				cbbSQLServer.Text = "<Ingen tilgængelige SQL-servere>";
			}
		}

		/// <summary>
		/// Copies the dialog's working references back onto the state controller and the plugin
		/// info.
		/// </summary>
		private void GetBoundData()
		{
			_stateController.ChosenPluginInfos = _chosenPluginInfos;
			PluginInfo.ChosenDataSetSourcesInfos = _chosenDataSetSourceInfo;
		}

		/// <summary>
		/// Servers are bound before the saved server name is set, because
		/// SetDropdownToSelectedServer adds the name to the list if it is missing and then selects
		/// it.
		/// </summary>
		private void BindData()
		{
			BindServers(false);
			BindAccountSources();

			// Login fields are filled only for SQL logins; with Windows login the text boxes keep
			// their current contents.
			ISQLServerInfo SQLServerInfo = _stateController.SQLServerInfo;
			//Server og valg af security vises altid som state (dvs. sidste anvendte indstilling)
			if (SQLServerInfo.IntegratedSecurity)
			{
				radioWindowsLogin.Checked = true;
			}
			else
			{
				radioSQLServerLogin.Checked = true;
				txtLoginPassword.Text = SQLServerInfo.LoginPassword;
				txtLoginName.Text = SQLServerInfo.LoginName;
			}

			cbbSQLServer.Text = SQLServerInfo.ServerName;

			SetDropdownToSelectedServer();


			if (!UsingVersioning)
				ListAccountsOnChosenServer();
		}

		public virtual void BindAccountSources()
		{
			BindAccountSourcesOnChosenServer();

			BindChosenAccountSources();
		}

		#endregion

		/// <summary>
		/// Builds server info from the current controls. The server name is upper-cased, and
		/// "(local)" in any case becomes the machine name, e.g. "(local)" -&gt; "(LOCAL)" -&gt;
		/// Environment.MachineName.
		/// </summary>
		protected ISQLServerInfo GetBoundSQLServerInfo()
		{
			ISQLServerInfo result = new SQLServerInfo();
			result.ServerName = cbbSQLServer.Text.ToUpper();
			result.LoginName = txtLoginName.Text;
			result.LoginPassword = txtLoginPassword.Text;
			if (radioWindowsLogin.Checked)
			{ result.IntegratedSecurity = true; }
			else { result.IntegratedSecurity = false; }
			if (result.ServerName.ToUpper() == "(LOCAL)")
			{ result.ServerName = System.Environment.MachineName; }
			return result;
		}

		#region Private functions
		private void BindAccountSourcesOnChosenServer()
		{
			BindAccountSources(_lstAccountSourcesOnChosenServer, dgAccountSourcesOnChosenServer, false, UsingVersioning);
		}

		/// <summary>
		/// Converts the list into a one-table DataSet and rebinds the grid with a fresh table
		/// style. Columns bind by MappingName to the DataSet column names. Widths are chosen so
		/// each grid's columns always total the same.
		/// </summary>
		private void BindAccountSources(System.Collections.IList lstAccountSources, System.Windows.Forms.DataGrid dataGrid, bool showSQLServerName, bool showVersion)
		{
			DataSet dataSet = Functions.ConvertIListToDataSet(lstAccountSources, null, ACCOUNT_SOURCES_TABLE_NAME);

			DataGrid dg = dataGrid;

			// Sorting stays off so grid row indexes match list positions, which GetAccountSource
			// relies on.
			dg.AllowSorting = false;

			dg.DataSource = dataSet;
			dg.DataMember = ACCOUNT_SOURCES_TABLE_NAME;

			CurrencyManager cm = (CurrencyManager)BindingContext[(dataSet.Tables[0])];

			DataGridTableStyle ts = new DataGridTableStyle();
			ts.MappingName = ACCOUNT_SOURCES_TABLE_NAME;
			ts.RowHeadersVisible = false;
			ts.RowHeaderWidth = 0;

			DataGridTextBoxColumn col;

			if (showSQLServerName)
			{
				col = new DataGridTextBoxColumn(cm.GetItemProperties()["SQL-server"]);
				col.MappingName = "SQLServerName";
				col.HeaderText = "SQL-server";
				col.Width = 88;
				ts.GridColumnStyles.Add(col);
			}
			col = new DataGridTextBoxColumn(cm.GetItemProperties()["Database"]);
			col.MappingName = "DatabaseName";
			col.HeaderText = "Database";
			// Worked widths for the chosen grid with server shown and no version: 88 + 123 +
			// (110+46-12=144) = 355. With version: 88 + 123 + 98 + 46 = 355. Without server name
			// the left grid totals 291 either way.
			col.Width = 135 - (showSQLServerName ? 12 : 0);
			ts.GridColumnStyles.Add(col);

			col = new DataGridTextBoxColumn(cm.GetItemProperties()["Datasæt"]);
			col.MappingName = "DataSetSourceName";
			col.HeaderText = "Datasæt";
			col.Width = 110 + (showVersion ? 0 : 46) - (showSQLServerName ? 12 : 0);
			ts.GridColumnStyles.Add(col);

			if (showVersion)
			{
				col = new DataGridTextBoxColumn(cm.GetItemProperties()["Version"]);
				col.MappingName = "DataSetSourceVersion";
				col.HeaderText = "Version";
				col.Width = 46;
				ts.GridColumnStyles.Add(col);
			}

			// Existing styles are cleared so repeated binding never leaves two styles with the
			// same mapping name.
			dg.TableStyles.Clear();
			dg.TableStyles.Add(ts);
		}

		public void BindChosenAccountSources()
		{
			System.Collections.IList lstAccountSources = _chosenDataSetSourceInfo.DataSetSources;

			BindAccountSources(lstAccountSources, dgChosenAccountSources, true, UsingVersioning);
		}


		/// <summary>
		/// Maps a grid row straight to a list index. A grid with no current row gives -1, which the
		/// add and remove buttons avoid by being disabled on empty lists.
		/// </summary>
		private IDataSourceSetInfo GetAccountSource(System.Collections.IList lstAccountSources, int rowIndex)
		{
			return lstAccountSources[rowIndex] as IDataSourceSetInfo;
		}

		/// <summary>
		/// Removes the chosen grid's current dataset and rebinds both grids. The rebind raises
		/// DataSourceChanged, which refreshes the button states.
		/// </summary>
		private void RemoveAccountRessource()
		{
			IDataSourceSetInfo dataSetSourceInfo = GetAccountSource(_chosenDataSetSourceInfo.DataSetSources, dgChosenAccountSources.CurrentRowIndex);
			_chosenDataSetSourceInfo.DataSetSources.Remove(dataSetSourceInfo);
			BindAccountSources();
		}

		/// <summary>
		/// Adding needs the rights check to pass unless the plugin skips it for that server. Then
		/// the dataset must not already be chosen, and the ConfirmAddAccountRessource hook must
		/// agree.
		/// </summary>
		private void AddAccountRessource()
		{
			//Tjek at ikke er allerede er i chosen datasources
			IDataSourceSetInfo dataSource = GetAccountSource(_lstAccountSourcesOnChosenServer, dgAccountSourcesOnChosenServer.CurrentRowIndex);

			if (PluginInfo.SkipRightsCheck(dataSource.SQLServerName) ||
				_databaseServerLogic.ValidateUserRolePermissions(dataSource.SQLServerInfo, GARRORIO.Common.ValidateUserRoleTasks.H4dAccess, dataSource.DatabaseName))
			{
				if (!AccountSourceExists(_chosenDataSetSourceInfo.DataSetSources, dataSource))
				{
					// The plugin's dialog may ask before a dataset is added (e.g. to replace one of the same name).
					if (ConfirmAddAccountRessource(dataSource))
					{
						_chosenDataSetSourceInfo.DataSetSources.Add(dataSource);
						BindAccountSources();
					}
				}
				else
				{
					// The plugin name is compared case-insensitively, and "sls" gets its own
					// wording for the duplicate message.
					if (_PluginIdentityName.ToLower() == "sls")
						Functions.ShowMessageBox(this, "Denne løngruppe er allerede tilføjet.", "Løngruppe  tilføjet", MessageBoxIcon.Exclamation);
					else
						Functions.ShowMessageBox(this, "Dette regnskab er allerede tilføjet.", "Regnskab tilføjet", MessageBoxIcon.Exclamation);
				}
			}
			else
			{
				Functions.ShowMessageBox(this, "Den angivne SQL Server-bruger har ikke de nødvendige rettigheder på den valgte database. Kontakt din IT-administrator.", "Utilstrækkelige rettigheder", MessageBoxIcon.Exclamation);
			}
		}

		/// <summary>
		/// Asks whether the dataset may be added; the base adds every dataset that is not already chosen.
		/// </summary>
		protected virtual bool ConfirmAddAccountRessource(IDataSourceSetInfo dataSetSourceInfo)
		{
			return true;
		}

		/// <summary>
		/// Duplicates are judged by IDataSourceSetInfo.Equals. Every element is cast, so a list
		/// with another element type would throw.
		/// </summary>
		protected virtual bool AccountSourceExists(System.Collections.IList accountSources, IDataSourceSetInfo dataSetSourceInfo)
		{
			foreach (object dataSource in accountSources)
			{
				if (((IDataSourceSetInfo)dataSource).Equals(dataSetSourceInfo))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Remove needs at least one chosen dataset, and Add needs at least one dataset on the
		/// server list. A missing chosen-sources holder counts as empty.
		/// </summary>
		private void ValidateAddRemoveButtons()
		{
			if (_chosenDataSetSourceInfo == null || _chosenDataSetSourceInfo.DataSetSources.Count < 1)
				btnRemoveAccountSource.Enabled = false;
			else
				btnRemoveAccountSource.Enabled = true;

			if (_lstAccountSourcesOnChosenServer.Count < 1)
				btnAddAccountRessource.Enabled = false;
			else
				btnAddAccountRessource.Enabled = true;
		}

		/// <summary>
		/// The cursor is restored on both paths. The buttons are revalidated even when listing
		/// failed, since the server list may have changed.
		/// </summary>
		private void btnUseChosenServer_Click(object sender, EventArgs e)
		{
			try
			{
				Functions.SetWaitCursor(ParentForm);
				ListAccountsOnChosenServer();
				Functions.SetNormalCursor(ParentForm);
			}
			catch (Exception ex)
			{
				Functions.SetNormalCursor(ParentForm);
				Functions.ShowMessageBox(ex);
			}
			ValidateAddRemoveButtons();
		}

		/// <summary>
		/// Hook for subclasses that fill _lstAccountSourcesOnChosenServer. The base version lists
		/// nothing.
		/// </summary>
		protected virtual void ListAccountsOnChosenServer()
		{
		}


		/// <summary>
		/// Helper for subclasses after they have filled the list. It rebinds the left grid,
		/// reselects the server in the combo and focuses the grid.
		/// </summary>
		protected void ListAccountsOnChosenServer(ISQLServerInfo sqlServerInfo)
		{
			BindAccountSourcesOnChosenServer();
			SetDropdownToSelectedServer(sqlServerInfo.ServerName);
			dgAccountSourcesOnChosenServer.Focus();
		}


		#endregion

		#region Control handlers

		private void radioWindowsLogin_CheckedChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Both radio buttons sit in one group, so this single handler covers both states: the text
		/// boxes are enabled only for SQL login.
		/// </summary>
		private void radioSQLServerLogin_CheckedChanged(object sender, EventArgs e)
		{
			txtLoginName.Enabled = radioSQLServerLogin.Checked;
			txtLoginPassword.Enabled = radioSQLServerLogin.Checked;
		}

		/// <summary>
		/// The selected row is remembered because rebinding after an add resets the left grid's
		/// position. It is then reselected.
		/// </summary>
		private void btnAddAccountRessource_Click(object sender, EventArgs e)
		{
			try
			{
				Functions.SetWaitCursor(ParentForm);
				int currentRow = dgAccountSourcesOnChosenServer.CurrentRowIndex;
				AddAccountRessource();
				if (currentRow > -1)
					dgAccountSourcesOnChosenServer.Select(currentRow);
				Functions.SetNormalCursor(ParentForm);
			}
			catch (Exception ex)
			{
				Functions.SetNormalCursor(ParentForm);
				Functions.ShowMessageBox(ex);
			}
		}

		private void btnRemoveAccountSource_Click(object sender, EventArgs e)
		{
			try
			{
				Functions.SetWaitCursor(ParentForm);
				RemoveAccountRessource();
				Functions.SetNormalCursor(ParentForm);
			}
			catch (Exception ex)
			{
				Functions.SetNormalCursor(ParentForm);
				Functions.ShowMessageBox(ex);
			}
		}

		#endregion

		#region default form code
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Wires both grids' DataSourceChanged to ValidateAddRemoveButtons, so every rebind
		/// refreshes the add and remove buttons.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.label_Heading = new System.Windows.Forms.Label();
			this.label_Explanation = new System.Windows.Forms.Label();
			this.groupBox_SQLServer = new System.Windows.Forms.GroupBox();
			this.label_PassWord = new System.Windows.Forms.Label();
			this.label_SQLUserName = new System.Windows.Forms.Label();
			this.txtLoginPassword = new System.Windows.Forms.TextBox();
			this.radioSQLServerLogin = new System.Windows.Forms.RadioButton();
			this.radioWindowsLogin = new System.Windows.Forms.RadioButton();
			this.txtLoginName = new System.Windows.Forms.TextBox();
			this.btnUseChosenServer = new System.Windows.Forms.Button();
			this.cbbSQLServer = new System.Windows.Forms.ComboBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.cbxVersion = new System.Windows.Forms.ComboBox();
			this.lbl_chooseDatasets = new System.Windows.Forms.Label();
			this.lbl_choosenDatasets = new System.Windows.Forms.Label();
			this.btnRemoveAccountSource = new System.Windows.Forms.Button();
			this.btnAddAccountRessource = new System.Windows.Forms.Button();
			this.dgChosenAccountSources = new System.Windows.Forms.DataGrid();
			this.dgAccountSourcesOnChosenServer = new System.Windows.Forms.DataGrid();
			this.pbxLogo = new System.Windows.Forms.PictureBox();
			this.errMessage = new System.Windows.Forms.ErrorProvider(this.components);
			this.groupBox_SQLServer.SuspendLayout();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgChosenAccountSources)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dgAccountSourcesOnChosenServer)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbxLogo)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.errMessage)).BeginInit();
			this.SuspendLayout();
			// 
			// label_Heading
			// 
			this.label_Heading.Font = new System.Drawing.Font("Microsoft Sans Serif", 17F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label_Heading.ForeColor = System.Drawing.SystemColors.ControlText;
			this.label_Heading.Location = new System.Drawing.Point(16, 16);
			this.label_Heading.Name = "label_Heading";
			this.label_Heading.Size = new System.Drawing.Size(344, 32);
			this.label_Heading.TabIndex = 11;
			this.label_Heading.Text = "Vælg dataset";
			// 
			// label_Explanation
			// 
			this.label_Explanation.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label_Explanation.Location = new System.Drawing.Point(16, 48);
			this.label_Explanation.Name = "label_Explanation";
			this.label_Explanation.Size = new System.Drawing.Size(512, 23);
			this.label_Explanation.TabIndex = 12;
			this.label_Explanation.Text = "Vælg de dataset på SQL-serveren, som datavarehuset skal hente data fra. ";
			this.label_Explanation.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// groupBox_SQLServer
			// 
			this.groupBox_SQLServer.Controls.Add(this.label_PassWord);
			this.groupBox_SQLServer.Controls.Add(this.label_SQLUserName);
			this.groupBox_SQLServer.Controls.Add(this.txtLoginPassword);
			this.groupBox_SQLServer.Controls.Add(this.radioSQLServerLogin);
			this.groupBox_SQLServer.Controls.Add(this.radioWindowsLogin);
			this.groupBox_SQLServer.Controls.Add(this.txtLoginName);
			this.groupBox_SQLServer.Controls.Add(this.btnUseChosenServer);
			this.groupBox_SQLServer.Controls.Add(this.cbbSQLServer);
			this.groupBox_SQLServer.Location = new System.Drawing.Point(16, 80);
			this.groupBox_SQLServer.Name = "groupBox_SQLServer";
			this.groupBox_SQLServer.Size = new System.Drawing.Size(760, 90);
			this.groupBox_SQLServer.TabIndex = 13;
			this.groupBox_SQLServer.TabStop = false;
			this.groupBox_SQLServer.Text = "Vælg SQL-server og login-metode";
			// 
			// label_PassWord
			// 
			this.label_PassWord.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.label_PassWord.Location = new System.Drawing.Point(416, 48);
			this.label_PassWord.Name = "label_PassWord";
			this.label_PassWord.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.label_PassWord.Size = new System.Drawing.Size(96, 16);
			this.label_PassWord.TabIndex = 6;
			this.label_PassWord.Text = ":Adgangs&kode";
			this.label_PassWord.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label_SQLUserName
			// 
			this.label_SQLUserName.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.label_SQLUserName.Location = new System.Drawing.Point(416, 26);
			this.label_SQLUserName.Name = "label_SQLUserName";
			this.label_SQLUserName.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.label_SQLUserName.Size = new System.Drawing.Size(96, 16);
			this.label_SQLUserName.TabIndex = 4;
			this.label_SQLUserName.Text = ":SQL-&brugernavn";
			this.label_SQLUserName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtLoginPassword
			// 
			this.txtLoginPassword.Location = new System.Drawing.Point(520, 48);
			this.txtLoginPassword.Name = "txtLoginPassword";
			this.txtLoginPassword.PasswordChar = '*';
			this.txtLoginPassword.Size = new System.Drawing.Size(224, 20);
			this.txtLoginPassword.TabIndex = 7;
			// 
			// radioSQLServerLogin
			// 
			this.radioSQLServerLogin.Checked = true;
			this.radioSQLServerLogin.Location = new System.Drawing.Point(256, 44);
			this.radioSQLServerLogin.Name = "radioSQLServerLogin";
			this.radioSQLServerLogin.Size = new System.Drawing.Size(144, 24);
			this.radioSQLServerLogin.TabIndex = 3;
			this.radioSQLServerLogin.TabStop = true;
			this.radioSQLServerLogin.Text = "Brug S&QL-server Login";
			this.radioSQLServerLogin.CheckedChanged += new System.EventHandler(this.radioSQLServerLogin_CheckedChanged);
			// 
			// radioWindowsLogin
			// 
			this.radioWindowsLogin.Location = new System.Drawing.Point(256, 22);
			this.radioWindowsLogin.Name = "radioWindowsLogin";
			this.radioWindowsLogin.Size = new System.Drawing.Size(144, 24);
			this.radioWindowsLogin.TabIndex = 2;
			this.radioWindowsLogin.Text = "Brug &Windows Login";
			this.radioWindowsLogin.CheckedChanged += new System.EventHandler(this.radioWindowsLogin_CheckedChanged);
			// 
			// txtLoginName
			// 
			this.txtLoginName.Location = new System.Drawing.Point(520, 24);
			this.txtLoginName.Name = "txtLoginName";
			this.txtLoginName.Size = new System.Drawing.Size(224, 20);
			this.txtLoginName.TabIndex = 5;
			// 
			// btnUseChosenServer
			// 
			this.btnUseChosenServer.Location = new System.Drawing.Point(16, 56);
			this.btnUseChosenServer.Name = "btnUseChosenServer";
			this.btnUseChosenServer.Size = new System.Drawing.Size(216, 23);
			this.btnUseChosenServer.TabIndex = 1;
			this.btnUseChosenServer.Text = "Brug valgte server";
			this.btnUseChosenServer.Click += new System.EventHandler(this.btnUseChosenServer_Click);
			// 
			// cbbSQLServer
			// 
			this.cbbSQLServer.Location = new System.Drawing.Point(16, 24);
			this.cbbSQLServer.Name = "cbbSQLServer";
			this.cbbSQLServer.Size = new System.Drawing.Size(216, 21);
			this.cbbSQLServer.TabIndex = 0;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.cbxVersion);
			this.groupBox1.Controls.Add(this.lbl_chooseDatasets);
			this.groupBox1.Controls.Add(this.lbl_choosenDatasets);
			this.groupBox1.Controls.Add(this.btnRemoveAccountSource);
			this.groupBox1.Controls.Add(this.btnAddAccountRessource);
			this.groupBox1.Controls.Add(this.dgChosenAccountSources);
			this.groupBox1.Controls.Add(this.dgAccountSourcesOnChosenServer);
			this.groupBox1.Location = new System.Drawing.Point(16, 184);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(760, 232);
			this.groupBox1.TabIndex = 14;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Vælg datakilder";
			// 
			// cbxVersion
			// 
			this.cbxVersion.ItemHeight = 13;
			this.cbxVersion.Location = new System.Drawing.Point(248, 8);
			this.cbxVersion.Name = "cbxVersion";
			this.cbxVersion.Size = new System.Drawing.Size(64, 21);
			this.cbxVersion.TabIndex = 0;
			this.cbxVersion.Visible = false;
			this.cbxVersion.SelectedIndexChanged += new System.EventHandler(this.cbxVersion_SelectedIndexChanged);
			// 
			// lbl_chooseDatasets
			// 
			this.lbl_chooseDatasets.Location = new System.Drawing.Point(16, 16);
			this.lbl_chooseDatasets.Name = "lbl_chooseDatasets";
			this.lbl_chooseDatasets.Size = new System.Drawing.Size(176, 16);
			this.lbl_chooseDatasets.TabIndex = 1;
			this.lbl_chooseDatasets.Text = "%dataset% på den valgte server";
			// 
			// lbl_choosenDatasets
			// 
			this.lbl_choosenDatasets.Location = new System.Drawing.Point(384, 16);
			this.lbl_choosenDatasets.Name = "lbl_choosenDatasets";
			this.lbl_choosenDatasets.Size = new System.Drawing.Size(360, 16);
			this.lbl_choosenDatasets.TabIndex = 4;
			this.lbl_choosenDatasets.Text = "Valgte %dataset%";
			// 
			// btnRemoveAccountSource
			// 
			this.btnRemoveAccountSource.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnRemoveAccountSource.Location = new System.Drawing.Point(320, 184);
			this.btnRemoveAccountSource.Name = "btnRemoveAccountSource";
			this.btnRemoveAccountSource.Size = new System.Drawing.Size(56, 23);
			this.btnRemoveAccountSource.TabIndex = 6;
			this.btnRemoveAccountSource.Text = "&Slet";
			this.btnRemoveAccountSource.Click += new System.EventHandler(this.btnRemoveAccountSource_Click);
			// 
			// btnAddAccountRessource
			// 
			this.btnAddAccountRessource.Location = new System.Drawing.Point(320, 56);
			this.btnAddAccountRessource.Name = "btnAddAccountRessource";
			this.btnAddAccountRessource.Size = new System.Drawing.Size(56, 23);
			this.btnAddAccountRessource.TabIndex = 3;
			this.btnAddAccountRessource.Text = "&Tilføj >>";
			this.btnAddAccountRessource.Click += new System.EventHandler(this.btnAddAccountRessource_Click);
			// 
			// dgChosenAccountSources
			// 
			this.dgChosenAccountSources.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.dgChosenAccountSources.CaptionVisible = false;
			this.dgChosenAccountSources.DataMember = "";
			this.dgChosenAccountSources.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dgChosenAccountSources.Location = new System.Drawing.Point(384, 32);
			this.dgChosenAccountSources.Name = "dgChosenAccountSources";
			this.dgChosenAccountSources.ReadOnly = true;
			this.dgChosenAccountSources.RowHeadersVisible = false;
			this.dgChosenAccountSources.Size = new System.Drawing.Size(360, 192);
			this.dgChosenAccountSources.TabIndex = 5;
			this.dgChosenAccountSources.DataSourceChanged += new System.EventHandler(this.dgChosenAccountSources_DataSourceChanged);
			// 
			// dgAccountSourcesOnChosenServer
			// 
			this.dgAccountSourcesOnChosenServer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)));
			this.dgAccountSourcesOnChosenServer.CaptionVisible = false;
			this.dgAccountSourcesOnChosenServer.DataMember = "";
			this.dgAccountSourcesOnChosenServer.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dgAccountSourcesOnChosenServer.Location = new System.Drawing.Point(16, 32);
			this.dgAccountSourcesOnChosenServer.Name = "dgAccountSourcesOnChosenServer";
			this.dgAccountSourcesOnChosenServer.ReadOnly = true;
			this.dgAccountSourcesOnChosenServer.RowHeadersVisible = false;
			this.dgAccountSourcesOnChosenServer.Size = new System.Drawing.Size(296, 192);
			this.dgAccountSourcesOnChosenServer.TabIndex = 2;
			this.dgAccountSourcesOnChosenServer.DataSourceChanged += new System.EventHandler(this.dgAccountSourcesOnChosenServer_DataSourceChanged);
			// 
			// pbxLogo
			// 
			this.pbxLogo.Location = new System.Drawing.Point(672, 16);
			this.pbxLogo.Name = "pbxLogo";
			this.pbxLogo.Size = new System.Drawing.Size(100, 50);
			this.pbxLogo.TabIndex = 17;
			this.pbxLogo.TabStop = false;
			// 
			// errMessage
			// 
			this.errMessage.ContainerControl = this;
			// 
			// ChooseDataSetSourceDialog
			// 
			this.Controls.Add(this.pbxLogo);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBox_SQLServer);
			this.Controls.Add(this.label_Heading);
			this.Controls.Add(this.label_Explanation);
			this.Name = "ChooseDataSetSourceDialog";
			this.Load += new System.EventHandler(this.ChooseAccountSourcesDialog_Load);
			this.groupBox_SQLServer.ResumeLayout(false);
			this.groupBox_SQLServer.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dgChosenAccountSources)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dgAccountSourcesOnChosenServer)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbxLogo)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.errMessage)).EndInit();
			this.ResumeLayout(false);

		}
		private void dgChosenAccountSources_DataSourceChanged(object sender, EventArgs e)
		{
			this.ValidateAddRemoveButtons();
		}

		private void dgAccountSourcesOnChosenServer_DataSourceChanged(object sender, EventArgs e)
		{
			this.ValidateAddRemoveButtons();
		}
		#endregion

		private void ChooseAccountSourcesDialog_Load(object sender, EventArgs e)
		{

		}

		// Find the SelectedITem on the comboBox that has this name.
		public virtual void SetDropdownToSelectedServer()
		{
			SetDropdownToSelectedServer(_stateController.SQLServerInfo.ServerName);
		}

		protected virtual void cbxVersion_CheckedChanged(object sender, EventArgs e)
		{
		}

		protected virtual void btnAdvanced_Click(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Names are compared in upper case against the items as stored. An item held in another
		/// case does not match, so an upper-case copy is added and that copy is selected.
		/// </summary>
		public virtual void SetDropdownToSelectedServer(string serverName)
		{
			// Serveren skal med i listen
			if (!cbbSQLServer.Items.Contains(serverName.ToUpper()))
				cbbSQLServer.Items.Add(serverName.ToUpper());

			foreach (object itm in cbbSQLServer.Items)
			{
				if (itm.ToString() == serverName.ToUpper())
					cbbSQLServer.SelectedItem = itm.ToString().ToUpper();
			}
		}

		//--- Debug til Automation scriptgenerator ---
		private string ListControlNames(System.Windows.Forms.Control.ControlCollection CC, string indent)
		{
			// Builds an indented tree of control names. A control with children is wrapped in
			// braces, and a leaf ends with ";", e.g. "    groupBox1\r\n{\r\n
			// cbxVersion;\r\n    }\r\n".
			string s = "";
			foreach(System.Windows.Forms.Control ctrl in CC)
			{
				s += indent + ctrl.Name;
				if(ctrl.Controls != null && ctrl.Controls.Count > 0)
				{
					s += indent + "\r\n" + "{" + "\r\n";
					// Each nesting level adds four spaces to the indent.
					s += ListControlNames(ctrl.Controls, "    " + indent);
					s += indent + "}" + "\r\n";
				}
				else
					s += ";" + "\r\n";
			}
			return s;
		}

		private void UserDialog_DoubleClick(object sender, EventArgs e)
		{
			//Den her funktion eksisterer kun til Automatisk Scriptgenerering
			Functions.ShowMessageBox(this, this.Name + "\r\n{\r\n" + ListControlNames(this.Controls, "    ") + "}\r\n", "Info til Automation scripting", MessageBoxIcon.Information);
		}

		/// <summary>
		/// Hook for subclasses using versioning. The base dialog ignores version changes.
		/// </summary>
		protected virtual void cbxVersion_SelectedIndexChanged(object sender, System.EventArgs e)
		{
		}

	}
}
