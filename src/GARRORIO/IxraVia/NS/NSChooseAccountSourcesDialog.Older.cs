/*
 * A WinForms dialog, built on ChooseDataSetSourceDialog, for picking NS account sources filtered
 * by a version group chosen in cbxVersion. StartDisplay detaches the combo handler and fills the
 * combo from the version groups that sort at or after the configured default token. If the plugin
 * was chosen in the last wizard run, it reads the stored version flag and offers only that group.
 * It also records each chosen source's version from its own database, then reattaches the handler,
 * selects an item and rebinds. A selection change relists the sources on the bound server for that
 * group. Unless the plugin was chosen last run, it also drops chosen sources whose version is
 * outside the group or could not be read.
 */
using System;
using System.Windows.Forms;
using System.Configuration;
using System.Collections;

using GARRORIO.Framework.Common;
using GARRORIO.Framework.Interface;
using GARRORIO.Framework.Classes;
using GARRORIO.Common.Errors;
using GARRORIO.Common;
using GARRORIO.Common.Exceptions;
using GARRORIO.Interface.Common;
using GARRORIO.Interfaces.DBHelper;
using GARRORIO.ServiceFacade;
using GARRORIO.Domain;
using Functions = GARRORIO.Common.Functions;
using GARRORIO.Common.Constants;
using GARRORIO.Interfaces.Plugin;

namespace GARRORIO.IxraVia.NS
{
	public class NSChooseAccountSourcesDialog : ChooseDataSetSourceDialog, ILDVDialog
	{
		/// <summary>
		/// True only when the combo text is exactly "5.0".
		/// </summary>
		public bool isNSVersion50
		{
			get
			{
				return cbxVersion.Text == "5.0";
			}
		}

		public string NSVersion
		{
			get
			{
				// Throws if nothing is selected, because groupValue is read from a null item.
				return ((VersionConfig.Group) cbxVersion.SelectedItem).groupValue;
			}
		}

		public NSChooseAccountSourcesDialog(string NSPluginIdentityName, IStateController stateController)
			: base(NSPluginIdentityName, stateController)
		{

			// Only the exact, case-sensitive value "true" presets the combo to the NSDefaultToken
			// setting and shows it.
			if (ConfigurationManager.AppSettings.Get("NSLockTokenEnabled") == "true")
			{
				string strDefaultToken = ConfigurationManager.AppSettings.Get("NSDefaultToken");

				cbxVersion.Text = strDefaultToken;
				cbxVersion.Visible = true;
			}

			// Used by ListAccountsOnChosenServer to open the bound server.
			_databaseServerLogic = ServiceLocator.DatabaseServerLogicNS();

			ShowLogo("Setup/NS_58x58px.png", 58, 58);

			label_Heading.Text = "Vælg regnskaber";
			label_Explanation.Text = "Vælg de regnskaber, der skal med i datavarehuset.";
			
			// Fills the placeholder and then uppercases the first character, e.g. "choose
			// %dataset%" becomes "Choose regnskaber"; an empty label text would make Substring
			// throw.
			lbl_chooseDatasets.Text = lbl_chooseDatasets.Text.Replace("%dataset%", "regnskaber");
			lbl_chooseDatasets.Text = lbl_chooseDatasets.Text.Substring(0, 1).ToUpper() +
			                          lbl_chooseDatasets.Text.Substring(1, lbl_chooseDatasets.Text.Length - 1);

			lbl_choosenDatasets.Text = lbl_choosenDatasets.Text.Replace("%dataset%", "regnskaber");
			lbl_choosenDatasets.Text = lbl_choosenDatasets.Text.Substring(0, 1).ToUpper() +
			                          lbl_choosenDatasets.Text.Substring(1, lbl_choosenDatasets.Text.Length - 1);
		}

		protected override void cbxVersion_SelectedIndexChanged(object sender, EventArgs e)
		{
			// StartDisplay sets UsingVersioning to true before it attaches this handler.
			if (UsingVersioning)
			{
				ListAccountsOnChosenServer();

				ArrayList liste = new ArrayList();
				// Collects the chosen sources to drop for the newly selected group.
				foreach (IDataSourceSetInfo companyInfo in _chosenDataSetSourceInfo.DataSetSources)
				{

					// Tjek om virksomheden skal vises eller ej
					if (!string.IsNullOrEmpty(PluginInfo.DataSetDimensionSetSQL))
					{
						try
						{
							ISQLServer server = ServiceLocator.DatabaseServerHelper()
							                                  .GetSQLServer(companyInfo.SQLServerInfo, true);

							// Substitutes the source name for #DataSetName# in the version query.
							string hentVersionInfoForRegnskab = Functions.AddSQLParameter(Const.SQL_NS_HENT_VERSIONSINFO,
							                                                              "#DataSetName#",
							                                                              companyInfo.DataSetSourceName);

							Hashtable hentVersionResult =
								server.GetSQLDatabase(companyInfo.DatabaseName).ExecuteWithResults(hentVersionInfoForRegnskab);

							string versions = _versionConfig.GetVersions((VersionConfig.Group) cbxVersion.SelectedItem);

							// Falls back to "NS3.60" when the first row's Version No_ is empty or
							// GetVersionNoMainParts reduces it to "".
							string version = "NS3.60";
							if (!string.IsNullOrEmpty(((Hashtable) hentVersionResult[0])["Version No_"].ToString()))
							{
								version = Functions.GetVersionNoMainParts(((Hashtable) hentVersionResult[0])["Version No_"].ToString());
							}

							if (version == "")
							{
								version = "NS3.60";
							}

							// Looks for the version wrapped in '#'. For example, with versions
							// "#NS5.00#" and version "NS3.60", IndexOf returns -1 and the source
							// is queued for removal.
							if (versions.IndexOf("#" + version + "#") == -1)
							{
								liste.Add(companyInfo);
							}
						}
						catch (Exception)
						{
							// Any failure, such as no rows, an unreachable server or a bad query,
							// also queues the source.
							liste.Add(companyInfo);
						}
					}

				}

				// Selections carried over from the last run are left untouched.
				if (!PluginInfo.ChosenInLastWizardRun)
				{
					foreach (IDataSourceSetInfo item in liste)
					{
						_chosenDataSetSourceInfo.DataSetSources.Remove(item);
					}

					if (liste.Count > 0)
					{
						BindAccountSources();
					}
				}
			}

		}


		public override void BindAccountSources()
		{
			base.BindAccountSources();
		}

		protected override void ListAccountsOnChosenServer()
		{
			if (cbxVersion.SelectedItem != null)
			{
				var boundServer = GetBoundSQLServerInfo();
				IAccountSourceHelper helper = ServiceLocator.AccountSourceHelper();

				helper.DBServer = _databaseServerLogic.GetSQLServer(boundServer, true);

				// Lists NS sources matching the selected group's version string, skipping the
				// rights check if PluginInfo says so for this server name.
				_lstAccountSourcesOnChosenServer =
					helper.GetNSDataSetSources(_versionConfig.GetVersions(((VersionConfig.Group) cbxVersion.SelectedItem)),
					                           PluginInfo.SkipRightsCheck(helper.DBServer.Name));

				ListAccountsOnChosenServer(boundServer);
			}
		}

		public override void StartDisplay(GARRORIODialogDirection direction)
		{
			// Detached so that clearing and refilling Items does not run the handler midway; it is
			// reattached once the items are set.
			cbxVersion.SelectedIndexChanged -= cbxVersion_SelectedIndexChanged;
			cbxVersion.Enabled = true;
			UsingVersioning = true;
			cbxVersion.Items.Clear();

			base.StartDisplay(direction);
			string defaultNoTokenFilter = ConfigurationManager.AppSettings.Get("NSDefaultToken");

			if (UsingVersioning)
			{
				cbxVersion.DisplayMember = "label";
				cbxVersion.ValueMember = "groupid";
				foreach (VersionConfig.Group group in _versionConfig.VersionGroup)
				{
					// String.CompareTo is culture-sensitive; a null setting compares lower than
					// every string, so all groups are added.
					if (group.groupid.CompareTo(defaultNoTokenFilter) >= 0)
					{
						cbxVersion.Items.Add(group);
					}
				}
			}

			string chosenVersion = defaultNoTokenFilter;
			// Reads the NSVersion flag from the EDV database; an empty value means "NS3.60".
			if (PluginInfo.ChosenInLastWizardRun)
			{
				var server = ServiceLocator.DatabaseServerHelper()
				                           .GetSQLServer(_stateController.SQLServerInfo,
				                                         _stateController.DataWarehouseInfo.DataWarehouseEDVName,
				                                         _stateController.DataWarehouseInfo.DataWarehouseDMName);
				String sql = Const.SQL_SELECT_FLAG;
				sql = Functions.AddSQLParameter(sql, "#Flag#", "NSVersion");

				Hashtable results = server.DatabaseEDV.ExecuteWithResults(sql);
				if (!string.IsNullOrEmpty(((Hashtable) results[0])["FlagVarcharVaerdi"].ToString()))
				{
					chosenVersion = ((Hashtable) results[0])["FlagVarcharVaerdi"].ToString();
				}
				else
				{
					chosenVersion = "NS3.60";
				}

			}

			// Gathers the distinct versions of the chosen sources, and stores each version on its
			// source.
			ArrayList lst = new ArrayList();
			foreach (IDataSourceSetInfo companyInfo in _chosenDataSetSourceInfo.DataSetSources)
			{
				if ((PluginInfo.DataSetDimensionSetSQL != null) && (PluginInfo.DataSetDimensionSetSQL.Length > 0))
				{
					try
					{
						ISQLServer server = ServiceLocator.DatabaseServerHelper()
						                                  .GetSQLServer(companyInfo.SQLServerInfo, true);

						string hentVersionInfoForRegnskab = Functions.AddSQLParameter(Const.SQL_NS_HENT_VERSIONSINFO,
						                                                              "#DataSetName#",
						                                                              companyInfo.DataSetSourceName);
						ISQLDatabase db = server.GetSQLDatabase(companyInfo.DatabaseName);

						if (db != null)
						{
							Hashtable hentVersionResult = db.ExecuteWithResults(hentVersionInfoForRegnskab);

							if (!string.IsNullOrEmpty(((Hashtable) hentVersionResult[0])["Version No_"].ToString()))
							{
								// Keeps the raw Version No_, unlike the handler, which reduces it
								// with GetVersionNoMainParts.
								companyInfo.DataSetSourceVersion = ((Hashtable) hentVersionResult[0])["Version No_"].ToString();
							}
							else if (string.IsNullOrEmpty(((Hashtable) hentVersionResult[0])["Version No_"].ToString()))
							{
								companyInfo.DataSetSourceVersion = "NS3.60";
							}

							if (!lst.Contains(companyInfo.DataSetSourceVersion))
							{
								lst.Add(companyInfo.DataSetSourceVersion);
							}
						}
					}
					catch (Exception)
					{
					}
				}
			}

			// Limits the combo to the single stored group.
			if (PluginInfo.ChosenInLastWizardRun)
			{
				cbxVersion.Items.Clear();
				cbxVersion.Items.Add(_versionConfig.GetGroupByValue(chosenVersion));
			}

			cbxVersion.SelectedIndexChanged += cbxVersion_SelectedIndexChanged;

			if (!PluginInfo.ChosenInLastWizardRun)
			{
				// Preselects the default group only when no sources have been chosen yet.
				if (_chosenDataSetSourceInfo.DataSetSources == null ||
					_chosenDataSetSourceInfo.DataSetSources.Count == 0)
				{
					cbxVersion.SelectedItem = _versionConfig.GetGroupByValue(chosenVersion);
				}
			}
				// Picks index 0 when there is one item, otherwise index 1, which needs at least
				// two items; the handler is attached again by now, so this selection runs it.
				if (cbxVersion.SelectedIndex == -1)
				{
					cbxVersion.SelectedIndex = cbxVersion.Items.Count == 1 ? 0 : 1;
				}

			// Clears any earlier error and pending removals before the final rebind.
			errMessage.SetError(dgChosenAccountSources, "");
			removeDataSetSources.Clear();
			BindAccountSources();
		}

		/// <summary>
		/// Brackets setting the control name with BeginInit/EndInit and SuspendLayout/ResumeLayout.
		/// </summary>
		private void InitializeComponent()
		{
			((System.ComponentModel.ISupportInitialize) (this.dgChosenAccountSources)).BeginInit();
			((System.ComponentModel.ISupportInitialize) (this.pbxLogo)).BeginInit();
			((System.ComponentModel.ISupportInitialize) (this.errMessage)).BeginInit();
			this.SuspendLayout();
			//
			// NSChooseAccountSourcesDialog
			//
			this.Name = "NSChooseAccountSourcesDialog";
			((System.ComponentModel.ISupportInitialize) (this.dgChosenAccountSources)).EndInit();
			((System.ComponentModel.ISupportInitialize) (this.pbxLogo)).EndInit();
			((System.ComponentModel.ISupportInitialize) (this.errMessage)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
