/*
 * Runs a multi-step installation wizard as a form. It builds an ordered list of plugins: an
 * internal start plugin, TALRENIX plugins, folder plugins and an internal end plugin. Next and
 * Previous walk through the dialogs of each chosen plugin and host each dialog control in
 * pnlDialog. Navigation state lives in _intPluginIndex, _currentWizardPlugin, _currentWizardDialog
 * and _lastWizardDialog, and moving to another plugin raises ChangePlugin with the direction that
 * RenderPlugin takes. Post-processing is an event-driven loop: PostprocessPlugins starts Next,
 * which raises PostProcessNext, and PostprocessNext works on that plugin and returns to Next until
 * PostProcessedPluginsFinished. An optional automation helper, picked through cbxExecutionMode or
 * command-line arguments, acts on each dialog as it is added, and update transactions go through
 * _updateProcessLogic, which is only set when the form loads.
 */
namespace GARRORIO.Wizard
{
	using System;
	using System.IO;
	using GARRORIO.Common;
	using GARRORIO.Framework.Common;
	using GARRORIO.Framework.Classes;
	using GARRORIO.Framework.Interface;
	using GARRORIO.ServiceFacade;
	using GARRORIO.Interface.Common;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using GARRORIO.Common.Exceptions;
	using GARRORIO.Interfaces.Plugin;
	using GARRORIO.Common.Interfaces;
	using GARRORIO.Interfaces.Info.JobSchedule;
	using GARRORIO.Interfaces.BusinessLogic;
	using GARRORIO.Domain.StateController;
	using GARRORIO.Domain.InfoClasses;
	using GARRORIO.Domain.InfoClasses.JobSchedule;
	using GARRORIO.Common.Automation;

	/// <summary>
	/// Summary description for PluginManager.
	/// </summary>
	public class PluginManager : System.Windows.Forms.Form, IWizardPluginManager, GARRORIO.Common.Interfaces.IMessageForm
	{
		private System.Windows.Forms.Panel bottomPanel;
		/// <summary>
		/// Index 0 holds the internal start plugin and the last entry holds the internal end
		/// plugin. Third-party and dummy plugins are inserted at Count - 1 so that the end plugin
		/// stays last.
		/// </summary>
		private ArrayList _plugins = new ArrayList();
		/// <summary>
		/// -1 means no plugin is selected yet. Renderplugins resets it to -1 so the first
		/// GetNextPlugin lands on index 0.
		/// </summary>
		private int _intPluginIndex = -1;
		/// <summary>
		/// Starts very large so GetNextPlugin's reordering runs on the first call. After a reorder
		/// it holds the index of the first non-internal plugin, and reordering stops once
		/// navigation moves past that index.
		/// </summary>
		private int _lastStartIndex = 100000;
		private System.ComponentModel.IContainer components;
		public System.Windows.Forms.Button btnCancel;
		public System.Windows.Forms.Button btnPrevious;
		public System.Windows.Forms.Button btnNext;
		private ILDVPlugin _currentWizardPlugin = null;
		private ILDVDialog _currentWizardDialog = null;
		/// <summary>
		/// The dialog shown before the current one. ShowWizardDialog calls EndDisplay on it and
		/// removes it from pnlDialog when the next dialog is added.
		/// </summary>
		private ILDVDialog _lastWizardDialog = null;
		protected System.Windows.Forms.Panel pnlDialog;
		protected Button btnHelp;
		private IStateController _stateController;
		private IDataWarehouseInfo _transactionDataWarehouseInfo;
		/// <summary>
		/// Null while no update transaction is open. Commit and Rollback in CheckUpdateTransaction
		/// do nothing while it is null.
		/// </summary>
		private ISQLServer _transactionSQLServer;
		private IUpdateProcessLogic _updateProcessLogic;

		/// <summary>
		/// Set when post-processing starts. It keeps Previous disabled in AdjustButtons and stops
		/// PostprocessPlugins from starting the loop a second time.
		/// </summary>
		private bool _postProcessed;
		private AutomationConfig _automationConfig;
		private Panel pnlMessage;
		public Button btnMessageYes;
		private DialogMessage dialogMessage1;
		private Automation _automationHelper;
		private string _version = "";
		private System.Windows.Forms.ComboBox cbxExecutionMode;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Panel panel4;
		private System.Windows.Forms.Panel panel5;
		private System.Windows.Forms.Panel panel6;
		private System.Windows.Forms.RadioButton radioButton1;
		private System.Windows.Forms.RadioButton radioButton2;
		private System.Windows.Forms.RadioButton radioButton3;
		private System.Windows.Forms.Timer timer1;

		/// <summary>
		/// Initialisering forekoldet i PluginManagerFactory.
		/// </summary>
		public PluginManager()
		{
			// Must run first, because the lines below set the texts of the buttons it creates.
			InitializeComponent();

			// Every plugin loader and PluginChosen work on this controller's State object.
			_stateController = new StateController(new Framework.Classes.GARRORIOState());

			btnCancel.Text = Configuration.CancelButtonTitle;
			// CancelButton gave btnCancel DialogResult.Cancel; Mono closes a modal form as soon as a
			// button sets its result, before btnCancel_Click has asked, so it sets none.
			btnCancel.DialogResult = DialogResult.None;
			btnNext.Text = Configuration.NextButtonTitle;
			btnPrevious.Text = Configuration.PreviousButtonTitle;

			// Pressing Enter clicks btnNext, which runs the same path as btnNext_Click.
			AcceptButton = btnNext;

			_transactionSQLServer = null;
			_postProcessed = false;

			// The form starts minimized and hidden from the taskbar, and HideDialog returns it to
			// this state. A failed forward step in NextButtonClick restores it to Normal.
			WindowState = FormWindowState.Minimized;
			ShowInTaskbar = false;
			_version = Configuration.SoftVersion;
		}

		#region Events

		public delegate void ChangePluginEvent(GARRORIODialogDirection direction);

		//Events
		public event PluginMessageEvent PluginMessage;
		public event PluginPostProcessedEvent PluginPostProcessed;
		public event PostProcessedPluginsFinishedEvent PostProcessedPluginsFinished;
		public event ChangePluginEvent ChangePlugin;
		public event EventHandler ShowPluginManager;
		public event PostProcessNextEvent PostProcessNext;

		#endregion

		public bool PluginModeVisible
		{
			get
			{
				_pluginModeVisible = false;
				return _pluginModeVisible;
			}
			// Setting this shows or hides the three mode radio buttons together.
			set
			{
				_pluginModeVisible = value;
				radioButton1.Visible = _pluginModeVisible;
				radioButton2.Visible = _pluginModeVisible;
				radioButton3.Visible = _pluginModeVisible;
			}
		}

		public PluginMode PluginMode
		{
			get { return _pluginMode; }
			set { _pluginMode = value; }
		}

		#region Properties

		public ILDVPlugin CurrentWizardPlugin
		{
			get { return _currentWizardPlugin; }
		}

		public ILDVDialog CurrentWizardDialog
		{
			get { return _currentWizardDialog; }
		}

		#endregion Properties

		#region IAbstractPluginManager Members

		public DialogMessage DialogMessage
		{
			get { return dialogMessage1; }
		}

		public System.Windows.Forms.Control MessagePanel
		{
			get { return pnlMessage; }
		}

		public ArrayList Plugins
		{
			get { return _plugins; }
		}

		public AutomationConfig AutomationConfig
		{
			get { return _automationConfig; }
			// The first set creates the Automation helper, bound to this form and pnlDialog. Later
			// sets only swap the helper's config, so the helper and its global variables survive.
			set
			{
				_automationConfig = value;
				if (_automationHelper == null)
					_automationHelper = new Automation(this, pnlDialog, _automationConfig);
				else
					_automationHelper.AutomationConfig = value;
			}
		}

		/// <summary>
		/// Reads from the automation helper, so AutomationConfig must have been set before this is
		/// used.
		/// </summary>
		public Hashtable AutomationGlobalVariables
		{
			get { return _automationHelper.GlobalValue; }
		}

		public Arguments Arguments
		{
			get { return _arguments; }
			set { _arguments = value; }
		}

		/// <summary>
		/// Loads a fresh set of TALRENIX plugins from the setup folder, gives each of them this
		/// manager, removes every TALRENIX plugin already in _plugins and inserts the new ones at
		/// index 1, just after the start plugin.
		/// </summary>
		private void ResetIxraViaToInitState()
		{
			ArrayList newTALRENIXPluginInfos = ServiceLocator.PluginManagerLogic().InitializeTALRENIXFolderPlugins(Configuration.SetupFolderName, Configuration.PluginSchemaFolderName, _stateController.State);

			foreach (ILDVPlugin o in newTALRENIXPluginInfos)
			{
				if (o is IPluginTALRENIX)
				{
					(o as IPluginTALRENIX).SetPluginManager(this);
				}
			}
			// Old TALRENIX plugins are collected first and removed afterwards, since removing from an
			// ArrayList while enumerating it throws.
			ArrayList ixravia = new ArrayList();
			foreach (ILDVPlugin o in _plugins)
			{
				if (o is IPluginTALRENIX)
				{
					ixravia.Add(o);
				}
			}
			foreach (IPluginTALRENIX o in ixravia)
			{
				_plugins.Remove(o);
			}
			// Fresh TALRENIX plugins go in right after the first entry; InsertRange throws if _plugins
			// is empty.
			_plugins.InsertRange(1, newTALRENIXPluginInfos);
		}

		/// <summary>
		/// Finder guidens plugins: den interne startplugin, TALRENIX-plugins (fra setup-mappen),
		/// plugins fra pluginmappen ordnet efter deres afhængigheder og den interne slutplugin.
		/// </summary>
		public void InitializePlugins()
		{
			// Replaces the whole plugin list. Plugins and state from an earlier call are dropped
			// from _plugins.
			IPluginManagerLogic pluginManagerLogic = ServiceLocator.PluginManagerLogic();
			_plugins = new ArrayList();
			_plugins.Add(pluginManagerLogic.InitializeInternalStartPlugin(_stateController.State));
			_plugins.AddRange(pluginManagerLogic.InitializeFolderPlugins(
				pluginManagerLogic.InitializeFolderPluginInfos(Configuration.PluginFolderName, Configuration.PluginSchemaFolderName), _stateController.State));
			_plugins.Add(pluginManagerLogic.InitializeInternalEndPlugin(_stateController.State));
			// TALRENIX-plugins indsættes lige efter startpluginen og får pluginmanageren dér.
			ResetIxraViaToInitState();
			// Internal plugins and state plugins get this manager here. TALRENIX plugins already
			// received it in ResetIxraViaToInitState.
			foreach (ILDVPlugin plugin in _plugins)
			{
				if (plugin is IPluginInternal)
					((IPluginInternal)plugin).SetPluginManager(this);
				else if (plugin is ILDVStatePlugin)
					((ILDVStatePlugin)plugin).SetPluginManager(this);
			}
			// -mode (Full | SSRS | SSAS) eller -auto (Full) vælger automationen i mode-vælgeren; -s, -DM og
			// de øvrige argumenter bliver dér til variablerne [!s!], [!DM!] osv.
			if (Arguments != null && (Arguments["mode"] != null || Arguments["auto"] != null))
			{
				// Parses -mode case-insensitively into PluginMode and uses the enum's integer
				// value as the combo index; -auto alone selects Full. Setting SelectedIndex raises
				// cbxExecutionMode_SelectedIndexChanged, which loads the matching automation
				// config.
				cbxExecutionMode.SelectedIndex = (int)(Arguments["mode"] != null ? (PluginMode)Enum.Parse(typeof(PluginMode), Arguments["mode"], true) : PluginMode.Full);
			}
		}

		/// <summary>
		/// Holds one object for later retrieval; GetPersistObject returns the last value saved, or
		/// null if none.
		/// </summary>
		public void SavePersistObject(object persistObject)
		{
			_persistObject = persistObject;
		}

		public object GetPersistObject()
		{
			return _persistObject;
		}

		/// <summary>
		/// Initaliserer pluginmanageren så den er klar til at vise den første plugin.
		/// </summary>
		public void Renderplugins()
		{
			// Check pluginmanageren indeholder plugins.
			if (_plugins.Count > 0)
			{
				// Resetting to -1 makes GetNextPlugin advance to index 0, the internal start
				// plugin, which is never skipped.
				_intPluginIndex = -1;
				GetNextPlugin();
				AdjustButtons();
				Show();
				ChangePlugin(GARRORIODialogDirection.Forward);
			}
			else
				throw new InvariantException("Pluginmanageren har ingen plugins.");
		}

		/// <summary>
		/// Viser pluginmanager-vinduet på skrivebordet.
		/// </summary>
		public void DisplayDialog()
		{
			EventArgs a = new EventArgs();
			// Only raises ShowPluginManager; the form's own window state is not changed here.
			ShowPluginManager(this, a);
		}

		/// <summary>
		/// Skjuler pluginmanager-vinduet på skrivebordet.
		/// </summary>
		public void HideDialog()
		{
			this.ShowInTaskbar = false;
			this.WindowState = FormWindowState.Minimized;
		}

		/// <summary>
		/// Lancerer postprocentering af de medfølgende pluginsw.
		/// </summary>
		public void PostprocessPlugins()
		{
			// Cancel stays disabled for the rest of post-processing, including when the loop has
			// already run.
			btnCancel.Enabled = false;
			// ChosenPlugins always includes the internal plugins, so this count is zero only when
			// _plugins has none.
			if (ChosenPlugins.Count > 0)
			{
				if (!_postProcessed)
				{
					_postProcessed = true;

					Functions.SetWaitCursor(this, false);

					btnPrevious.Enabled = false;
					btnNext.Enabled = false;

					// This is the post-processing cursor, separate from _intPluginIndex, which
					// tracks dialog navigation.
					pluginIndex = 0;
					Next();
				}
			}
			else
			{
				Functions.SetNormalCursor(this);
				throw new InvariantException("Pluginmanageren har ingen plugins.");
			}
		}

		/// <summary>
		/// Shared by Next and PostprocessNext: pluginIndex is the next position in ChosenPlugins,
		/// and plugin is the one PostprocessNext works on.
		/// </summary>
		int pluginIndex = 0;
		ILDVPlugin plugin;

		/// <summary>
		/// ChosenPlugins is rebuilt on every call, so the cursor indexes a fresh list built from
		/// _plugins and the current state each time.
		/// </summary>
		private void Next()
		{
			// Past the end: a null argument to PostProcessedPluginsFinished marks a run with no
			// failing plugin, and Next becomes clickable again.
			if (pluginIndex >= ChosenPlugins.Count)
			{
				PostProcessedPluginsFinished(null);
				_stateController.RunResult = null;

				// Aktiver knapper.
				btnNext.Enabled = true;

				Functions.SetNormalCursor(this, false);
			}
			else
			{
				// Stores the plugin and advances the cursor before raising PostProcessNext, so
				// PostprocessNext sees this plugin and its call to Next moves on to the following
				// one.
				plugin = ChosenPlugins[pluginIndex] as ILDVPlugin;
				pluginIndex++;
				PostProcessNext(this);
			}

		}

		public void PostprocessNext()
		{
			// Send besked om pluginet der bliver startet.
			SendMessage(1, plugin.PluginInfo.DisplayName);
			GARRORIOPluginPostProcessResult result;

			// A failed Validate ends the loop, because this branch never calls Next again.
			if (plugin.Validate())
			{
				// With automation active, the config can skip a plugin by its identity name.
				// Skipped plugins still reach Next.
				if (_automationConfig == null || _automationConfig.PostProcessPlugin(plugin.PluginInfo.IdentityName))
				{
					PluginPostProcessed(plugin);
					// Data warehouse plugins get a connection to the EDV and DM databases only for
					// the length of PostProcess. It is cleared right after.
					if (plugin.PluginInfo.PluginType == PluginType.DataWareHouse)
					{
						plugin.SQLServer = ServiceLocator.DatabaseServerHelper()
							  .GetSQLServer(_stateController.DataWarehouseInfo.ServerInfo,
								_stateController.DataWarehouseInfo.DataWarehouseEDVName,
								_stateController.DataWarehouseInfo.DataWarehouseDMName);
					}
					result = plugin.PostProcess();
					plugin.SQLServer = null;
					// On failure, the finished event gets the failing plugin and the errors are
					// shown. Only internal plugins close the wizard, and Next still runs
					// afterwards in every case.
					if (!result.RunSucceeded)
					{
						PostProcessedPluginsFinished(plugin);
						ShowRunResultErrors("Der er opstået en fejl i postprocesseringen af pluginet " + plugin.PluginInfo.DisplayName + ". Wizarden vil nu lukke ned.", "Fejl i postprocessering", result);
						if (plugin is IPluginInternal)
							ExitPluginManager(DialogResult.Abort);
					}
				}
				Next();
			}
			else
			{
				// The message is shown over the first child of pnlDialog, and an internal plugin
				// then closes the wizard with Abort.
				string strError = "Inputdata til pluginet " + plugin.PluginInfo.DisplayName + " er ikke korrekte.";
				GARRORIORunResult RunResult = new GARRORIORunResult();
				RunResult.RunSucceeded = false;
				RunResult.Exceptions.Add(new FatalSystemException(strError));
				PostProcessedPluginsFinished(plugin);
				Functions.ShowMessageBox(pnlDialog.Controls[0], strError + " Wizarden vil nu lukke ned.", "Plugin fejl", MessageBoxIcon.Warning);
				if (plugin is IPluginInternal)
					ExitPluginManager(DialogResult.Abort);
			}
		}

		/// <summary>
		/// Valideringsmetode der sikre at brugeren ikke går videre hvis der er fejl i de indtastedede data.
		/// </summary>
		public void NextButtonClick()
		{
			// Validation failure leaves the wizard on the current dialog;
			// ValidateCurrentDialogTermination may also switch automation off.
			if (ValidateCurrentDialogTermination(GARRORIODialogDirection.Forward))
			{
				if (_currentWizardPlugin.MoreNextDialogs())
				{
					// Opdater dialoger
					ILDVDialog lastLastDialog = _lastWizardDialog;
					_lastWizardDialog = _currentWizardDialog;
					_currentWizardDialog = _currentWizardPlugin.GetNextDialog();

					// Vis den nye dialog
					try
					{
						ShowWizardDialog(GARRORIODialogDirection.Forward);
					}
					catch (Exception)
					{
						// Rolls back the plugin's dialog cursor with GetPreviousDialog, makes the
						// window visible and re-adjusts the buttons before rethrowing to
						// btnNext_Click.
						_lastWizardDialog = lastLastDialog;
						_currentWizardDialog = _currentWizardPlugin.GetPreviousDialog();
						this.WindowState = FormWindowState.Normal;
						AdjustButtons();
						throw;
					}
				}

				else//Der er ikke flere dialoger
				{
					// The last dialog of the plugin gets PreEndDisplay before the plugin's
					// EndRender decides whether the step succeeds.
					_currentWizardDialog.PreEndDisplay(GARRORIODialogDirection.Forward);
					GARRORIOPluginRenderResult result = _currentWizardPlugin.EndRender();

					if (result.RunSucceeded)
					{
						_lastWizardDialog = _currentWizardDialog;
						_currentWizardDialog = null;

						// Compares against the whole list, so the form closes with OK only after
						// the last entry, the end plugin. With 5 plugins, index 4 closes the form.
						if (_intPluginIndex >= _plugins.Count - 1)
						{
							DialogResult = DialogResult.OK;
							Close();
						}
						else
						{
							GetNextPlugin();
							ChangePlugin(GARRORIODialogDirection.Forward);
						}
					}
					else
						ShowRunResultErrors("Der er opstået en fejl i rendreringen af dialogen '" + _currentWizardDialog.GARRORIODialogInfo.Title + "', i pluginet '" + _currentWizardPlugin.PluginInfo.DisplayName + "'.", "Fejl i plugin rendrering", result);
				}
			}
		}

		/// <summary>
		/// Går tilbage i pluginmanageren.
		/// </summary>
		public void PreviousButtonClick()
		{
			// GetPreviousDialog returns null on the plugin's first dialog, and the wizard then
			// moves back to the previous plugin.
			if (ValidateCurrentDialogTermination(GARRORIODialogDirection.Backward))
			{
				ILDVDialog lastLastDialog = _lastWizardDialog;

				_lastWizardDialog = _currentWizardDialog;
				_currentWizardDialog = _currentWizardPlugin.GetPreviousDialog();

				if (_currentWizardDialog != null)
				{
					try
					{
						ShowWizardDialog(GARRORIODialogDirection.Backward);
					}
					catch (Exception)
					{
						// Moves the plugin's dialog cursor forward again so it matches the
						// restored dialog references.
						_lastWizardDialog = lastLastDialog;
						_currentWizardDialog = _currentWizardPlugin.GetNextDialog();
						throw;
					}
				}
				else//Der er ingen flere dialoger i pluginet
				{
					GetPreviousPlugin();
					ChangePlugin(GARRORIODialogDirection.Backward);
				}
			}
		}

		public void CancelButtonClick()
		{
			// Rolls back any open update transaction first. CheckUpdateTransaction does nothing
			// when the SQL server info in state is null.
			CheckUpdateTransaction(_stateController.SQLServerInfo, _transactionDataWarehouseInfo, TransactionAction.Rollback);
			ExitPluginManager(DialogResult.Cancel);
		}

		public void InitializeThirdPartyPlugins(ILDVPluginInfo pluginInfo)
		{
			// Each loaded plugin whose IdentityName is new goes in just before the end plugin. Its
			// info is added to the chosen list, so PluginChosen and ChosenPlugins count it as
			// chosen.
			ArrayList availablePluginInfos = ServiceLocator.PluginManagerLogic().InitializeThirdPartyPlugin(pluginInfo, Configuration.PluginSchemaFolderName, _stateController.State);
			foreach (ILDVPlugin plugin in availablePluginInfos)
			{
				if (!PluginAlreadyExistsInPluginManager(plugin))
				{
					IChosenPluginInfos thirdPartyPlugins = _stateController.ChosenPluginInfos;
					_plugins.Insert((_plugins.Count - 1), plugin);
					thirdPartyPlugins.ChosenPluginInfosAll.Add(plugin.PluginInfo);
					// Writes the chosen-plugin object back to state after it is changed.
					_stateController.ChosenPluginInfos = thirdPartyPlugins;
				}
			}
		}

		/// <summary>
		/// Every action is ignored when sqlServerInfo is null, including unsupported ones.
		/// </summary>
		public void CheckUpdateTransaction(ISQLServerInfo sqlServerInfo,
		  IDataWarehouseInfo dataWarehouseInfo, TransactionAction transactionAction)
		{
			if (sqlServerInfo != null)
			{
				switch (transactionAction)
				{
					case TransactionAction.Begin:
						// Begin stores the warehouse info and keeps the server returned by
						// BeginUpdateTransaction. Commit later uses this stored info, not its own
						// argument.
						_transactionDataWarehouseInfo = dataWarehouseInfo;
						_transactionSQLServer = _updateProcessLogic.BeginUpdateTransaction(_transactionSQLServer, _transactionDataWarehouseInfo);
						break;

					case TransactionAction.Commit:
						if (_transactionSQLServer != null)
						{
							_updateProcessLogic.CommitUpdateTransaction(_transactionSQLServer, _transactionDataWarehouseInfo);
						}
						break;

					case TransactionAction.Rollback:
						if (_transactionSQLServer != null)
						{
							_updateProcessLogic.RollbackUpdateTransaction(_transactionSQLServer);
						}
						break;

					default:
						throw new InvariantException("TransactionAction " + transactionAction.ToString() + " is not supported.");
				}
			}
		}


		/// <summary>
		/// True when no update process is running for the warehouse, or when the running one is on
		/// the same server as this manager's own transaction.
		/// </summary>
		public bool CanProceedHasNoOnGoingUpdateProcess(IDataWarehouseInfo dataWarehouseInfo)
		{
			return (!_updateProcessLogic.HasOnGoingUpdateProcess(dataWarehouseInfo)) ||
									_updateProcessLogic.SameServer(_transactionSQLServer, dataWarehouseInfo);
		}

		/// <summary>
		/// A new list on every read, in _plugins order. It holds every internal plugin plus each
		/// plugin whose IdentityName is among the chosen infos.
		/// </summary>
		public ArrayList ChosenPlugins
		{
			get
			{
				ArrayList chosenPlugins = new ArrayList();
				foreach (ILDVPlugin plugin in _plugins)
				{
					if (plugin is IPluginInternal || PluginChosen(plugin))
						chosenPlugins.Add(plugin);
				}
				return chosenPlugins;
			}
		}

		/// <summary>
		/// Quotes a SQL Server identifier by wrapping it in brackets and doubling any closing
		/// bracket: a]b becomes [a]]b], and null becomes [].
		/// </summary>
		private static string QuoteDatabaseName(string databaseName)
		{
			return "[" + (databaseName ?? string.Empty).Replace("]", "]]") + "]";
		}

		/// <summary>
		/// GARRORIOPlugin se default db configuration fra sidste gang, hvis der er installeret en EDV og/eller DM i basen.
		/// </summary>
		public void LoadConfigurationFromLastWizardRun()
		{
			// Registrerer transaktionsdatabasen
			IDataWarehouseInfo warehouseInfo = _stateController.DataWarehouseInfo;
			// Hvis brugeren gennemfører wizarden
			if (warehouseInfo != null && !warehouseInfo.CreateNewDatamart)
			{
				// The open transaction is rolled back before CleanState, which also drops every
				// plugin's connection.
				if (_transactionSQLServer != null)
				{
					_updateProcessLogic.RollbackUpdateTransaction(_transactionSQLServer);
					_transactionSQLServer = null;
				}
				CleanState();
				// Find de valgte plugins i state'en
				ISQLServer master = ServiceLocator.DatabaseServerHelper()
					.GetSQLServer(_stateController.DataWarehouseInfo.ServerInfo, true);
				// Switches the master connection to the EDV database and runs the database-info
				// query there. Each result value is a row Hashtable with a "Plugin" column.
				Hashtable plugins = master.DatabaseMaster.ExecuteWithResults("use " + QuoteDatabaseName(_stateController.DataWarehouseInfo.DataWarehouseEDVName) + ";" + Const.SQL_SYSTEM_HENTDATABASEINFO);

				// Liste over alle benyttede plugins i EDV.
				ArrayList alreadyUsedPlugins = new ArrayList();
				// Collects each distinct Plugin value once, in the order the rows are enumerated.
				foreach (DictionaryEntry plugin in plugins)
				{
					if (!alreadyUsedPlugins.Contains(((Hashtable)plugin.Value)["Plugin"]))
						alreadyUsedPlugins.Add(((Hashtable)plugin.Value)["Plugin"]);
				}
				// Sætter de allerede i EDV'en brugte plugins.
				_stateController.EDVPluginList = alreadyUsedPlugins;

				// Læs dummy plugins
				ArrayList savedDummyPlugins = ServiceLocator.PluginManagerLogic()
					.InitializeDummyPlugins(_plugins, _stateController.DataWarehouseInfo, _stateController.State);
				// Dummy plugins go in before the end plugin, so the end plugin stays last.
				_plugins.InsertRange((_plugins.Count - 1), savedDummyPlugins);

				// Læs default værdier
				foreach (ILDVPlugin plugin in _plugins)
				{
					// IPlugin instances load their configuration before connections are assigned.
					// State plugins load theirs in the next loop, after their connection is set.
					if (plugin is IPlugin)
						((IPlugin)plugin).LoadConfiguration(this, _stateController);
				}

				// Initialiserer alle plugins med deres SQLServer.
				foreach (ILDVPlugin plugin in _plugins)
				{
					if (plugin.PluginInfo.PluginType == PluginType.DataWareHouse)
					{
						plugin.SQLServer =
							ServiceLocator.DatabaseServerHelper().GetSQLServer(_stateController.DataWarehouseInfo.ServerInfo,
																																 _stateController.DataWarehouseInfo.DataWarehouseEDVName,
																																 _stateController.DataWarehouseInfo.DataWarehouseDMName);
					}
					if (typeof(ILDVStatePlugin).IsAssignableFrom(plugin.GetType()))
					{
						((ILDVStatePlugin)plugin).LoadConfiguration();
					}
				}
			}
			// Ellers cleares alt
			else
			{
				ArrayList alreadyUsedPlugins = new ArrayList();
				// A new datamart on an existing EDV still reads the EDV's used plugins; otherwise
				// the list stays empty.
				if (warehouseInfo != null && !warehouseInfo.CreateNewEDV)
				{
					ISQLServer master = ServiceLocator.DatabaseServerHelper()
						.GetSQLServer(_stateController.DataWarehouseInfo.ServerInfo, true);
					Hashtable plugins = master.DatabaseMaster.ExecuteWithResults("use " + QuoteDatabaseName(_stateController.DataWarehouseInfo.DataWarehouseEDVName) + ";" + Const.SQL_SYSTEM_HENTDATABASEINFO);

					// Liste over alle benyttede plugins i EDV.

					foreach (DictionaryEntry plugin in plugins)
					{
						if (!alreadyUsedPlugins.Contains(((Hashtable)plugin.Value)["Plugin"]))
							alreadyUsedPlugins.Add(((Hashtable)plugin.Value)["Plugin"]);
					}
				}
				// Sætter de allerede i EDV'en brugte plugins.
				_stateController.EDVPluginList = alreadyUsedPlugins;

				// Rullet en evt. igangværende trasaktion tilbage
				if (_transactionSQLServer != null)
				{
					_updateProcessLogic.RollbackUpdateTransaction(_transactionSQLServer);
					_transactionSQLServer = null;
				}
				CleanState();
				// Læs default værdier
				foreach (ILDVPlugin plugin in _plugins)
				{
					if (plugin is IPlugin)
						((IPlugin)plugin).LoadConfiguration(this, _stateController);
				}

				// Initialiserer alle plugins med deres SQLServer.
				foreach (ILDVPlugin plugin in _plugins)
				{
					if (plugin.PluginInfo.PluginType == PluginType.DataWareHouse)
					{
						// This branch connects to the selected EDV and datamart names, not the
						// DataWarehouse names used above.
						plugin.SQLServer =
							ServiceLocator.DatabaseServerHelper()
							.GetSQLServer(_stateController.DataWarehouseInfo.ServerInfo, _stateController.DataWarehouseInfo.SelectedEDVName,
												 _stateController.DataWarehouseInfo.SelectedDatamartName);
					}
					if (typeof(ILDVStatePlugin).IsAssignableFrom(plugin.GetType()))
					{
						((ILDVStatePlugin)plugin).LoadConfiguration();
					}
				}
			}
		}

		/// <summary>
		/// Order matters: the chosen infos are emptied first, TALRENIX plugins are then replaced
		/// and folder plugin infos reloaded, and only after that are users, job schedules, run
		/// result and all connections cleared.
		/// </summary>
		private void CleanState()
		{
			_stateController.ChosenPluginInfos = new ChosenPluginInfos();
			ResetIxraViaToInitState();
			ResetFolderPlugins();
			_stateController.UsersInfo = null;
			_stateController.JobEDVScheduleInfo = null;
			_stateController.JobDMScheduleInfo = null;
			_stateController.RunResult = null;
			foreach (ILDVPlugin plugin in Plugins)
			{
				plugin.SQLServer = null;
			}
		}

		public void ResetFolderPlugins()
		{
			//Reset plugin directorys
			ArrayList availableFolderInfos =
				ServiceLocator.PluginManagerLogic().InitializeFolderPluginInfos(Configuration.PluginFolderName, Configuration.PluginSchemaFolderName);

			// Each freshly loaded folder info replaces the info of the first plugin with the same
			// IdentityName. Plugins that are not in the folder keep their current info.
			foreach (GARRORIOPluginInfo folderInfo in availableFolderInfos)
			{
				foreach (ILDVPlugin plugin in Plugins)
				{
					if (plugin.PluginInfo.IdentityName == folderInfo.IdentityName)
					{
						//Set FolderPluginInfo to the info just loaded from PluginDir.
						plugin.PluginInfo = folderInfo;
						break;
					}
				}
			}
		}

		private void ExitPluginManager(DialogResult dialogResult)
		{
			DialogResult = dialogResult;
			Close();
			// The standard output writer is closed as the wizard ends.
			Console.Out.Close();
			// As in WizardEngine.PluginManager_Closed: under Mono ShowDialog ends by itself.
			if (Type.GetType("Mono.Runtime") == null)
				Application.Exit();
		}

		private void ShowRunResultErrors(string strError, string strCaption, GARRORIORunResult runResult)
		{
			// Does nothing on success. On failure, the run result is kept in state, and the
			// message with the run's error messages appended is shown and written to the log.
			if (!runResult.RunSucceeded)
			{
				strError += runResult.ErrorMessages;
				_stateController.RunResult = runResult;
				Functions.ShowMessageBox(pnlDialog, pnlMessage,
																 strError, strCaption, MessageBoxIcon.Warning);
				Functions.Writeline(strError);
			}
		}

		private bool ValidateCurrentDialogTermination(GARRORIODialogDirection direction)
		{
			bool retValue = _currentWizardDialog.ValidateTermination(direction);
			// A validation failure during an automated run, before its last dialog, turns
			// automation off for the rest of the wizard. The validation result itself is returned
			// unchanged.
			if (!retValue && _automationHelper != null && !_automationHelper.IsLastDialogDisplayed)
			{
				_automationHelper = null;
				_automationConfig = null;
				PluginMode = PluginMode.Manual;
				string errorMessage = string.Empty;
				if (DialogMessage != null && !string.IsNullOrEmpty(DialogMessage.Message)) errorMessage = DialogMessage.Message;
				Functions.ShowMessageBox(pnlDialog.Controls[0],
																 errorMessage + Environment.NewLine + Environment.NewLine +
																 "Pga. valideringsfejl udføres ALLE skærmbilleder i resten af wizarden.",
																 "Valideringsfejl",
																 MessageBoxIcon.Warning);
			}
			return retValue;
		}

		private bool PluginAlreadyExistsInPluginManager(ILDVPlugin thirdPartyPlugin)
		{
			foreach (ILDVPlugin plugin in _plugins)
			{
				// Plugins are the same when their IdentityName matches.
				if (plugin.PluginInfo.IdentityName == thirdPartyPlugin.PluginInfo.IdentityName)
					return true;
			}
			return false;
		}

		#endregion IAbstractPluginManager Members

		#region IWizardPluginManager Members
		public void SendMessage(int level, string message)
		{
			// Raises PluginMessage; PostprocessNext uses level 1 for the plugin it is starting.
			PluginMessage(level, message);
		}

		#endregion IWizardPluginManager Members

		/// <summary>
		/// Does nothing when there is no current dialog. The previous dialog ends its display
		/// before the new one starts, and it is removed before the new one is added. Adding the new
		/// dialog raises pnlDialog_ControlAdded.
		/// </summary>
		private void ShowWizardDialog(GARRORIODialogDirection direction)
		{
			if (_currentWizardDialog != null)
			{
				//Undersøg om dialogen videre er en DLLC
				if (_currentWizardDialog is Control)
				{
					// Skjul dialogen der ligger bagved når brugeren går frem i wizarden.
					if (_lastWizardDialog != null)
					{
						// Frigiv plads i schemaløsningen
						_lastWizardDialog.EndDisplay(direction);
					}

					// Tildel plads i schemaløsningen
					_currentWizardDialog.StartDisplay(direction);

					if (_lastWizardDialog != null) 
						pnlDialog.Controls.Remove(_lastWizardDialog as Control);					
					pnlDialog.Controls.Add((Control)_currentWizardDialog);
				}
				else
					throw new GARRORIO.Common.Exceptions.FormatException("The dialog " + _currentWizardDialog.GARRORIODialogInfo.Title + " does not inherited from Control.");
			}
		}

		/// <summary>
		/// With no current plugin, every button is disabled. Otherwise Previous works only before
		/// post-processing, and Next reads Finish only on the last dialog of the last list entry.
		/// </summary>
		public void AdjustButtons()
		{
			if (_currentWizardPlugin != null)
			{
				btnPrevious.Enabled = (_currentWizardPlugin.MorePreviousDialogs() || _intPluginIndex > 0) && !_postProcessed;
				btnNext.Enabled = true;
				if (_currentWizardPlugin.MoreNextDialogs() || _intPluginIndex < (_plugins.Count - 1))
				{
					btnNext.Text = Configuration.NextButtonTitle;
				}
				else
				{
					btnNext.Text = Configuration.FinishButtonTitle;
				}
				btnCancel.Enabled = _currentWizardPlugin.CanCancel;
				btnHelp.Enabled = _currentWizardPlugin.ContainsHelp;
			}
			else
			{
				btnNext.Enabled = false;
				btnPrevious.Enabled = false;
				btnCancel.Enabled = false;
				btnHelp.Enabled = false;
			}
		}

		/// <summary>
		/// Before stepping, it may reorder the non-internal plugins so that those with chosen data
		/// set sources come first. Unchosen non-internal plugins are then skipped by recursion.
		/// </summary>
		private void GetNextPlugin()
		{
			_intPluginIndex++;


			// Der er kun brug for at justere plugin rækkefølgen hvis der er valgt minimum et datakilde-plugin.
			if (_stateController.ChosenPluginInfos != null && _stateController.ChosenPluginInfos.ChosenPluginInfosAll != null
				  && _stateController.ChosenPluginInfos.ChosenPluginInfosAll.Count > 0
				&& _intPluginIndex <= _lastStartIndex
				)
			{
				// Justere rækkefølgen af plugins. De plugins der har en DataSetSource skal udføres først.
				ArrayList plugins = new ArrayList();
				for (int p = 0; p < _plugins.Count; p++)
				{
					// Two passes keep the original relative order inside each group, first the
					// plugins with chosen data set sources and then the rest.
					if (!(_plugins[p] as ILDVPlugin is IPluginInternal) && (_plugins[p] as ILDVPlugin).PluginInfo.ChosenDataSetSourcesInfos != null)
						plugins.Add(_plugins[p]);
				}
				for (int p = 0; p < _plugins.Count; p++)
				{
					if (!(_plugins[p] as ILDVPlugin is IPluginInternal) && (_plugins[p] as ILDVPlugin).PluginInfo.ChosenDataSetSourcesInfos == null)
						plugins.Add(_plugins[p]);
				}

				// Finder index på først properte plugin, i _plugins Collectionen.
				int firstProperPluginIndex = -1;
				// Takes the lowest index of any non-internal plugin. Example: [Start, A, B(src),
				// C, End] gives 1, and the write-back makes [Start, B, A, C, End].
				foreach (ILDVPlugin plugin in plugins)
					firstProperPluginIndex = Math.Min(((firstProperPluginIndex == -1) ? _plugins.IndexOf(plugin) : firstProperPluginIndex), _plugins.IndexOf(plugin));
				_lastStartIndex = firstProperPluginIndex;
				// Insætter de valgte plugins i _plugins Collectionen.
				foreach (ILDVPlugin plugin in plugins)
				{
					// Writes the reordered group into consecutive slots starting at that index,
					// which assumes the non-internal plugins sit together.
					_plugins[firstProperPluginIndex + plugins.IndexOf(plugin)] = plugin;
				}
			}



			while (_intPluginIndex < _plugins.Count && _intPluginIndex >= 0)
			{
				ILDVPlugin plugin = _plugins[_intPluginIndex] as ILDVPlugin;
				if ((!(plugin is IPluginInternal)) && !PluginChosen(plugin))
				{
					GetNextPlugin();
					return;
				}
				else
				{
					_currentWizardPlugin = plugin;
					break;
				}
			}
			// Stepping past either end leaves no current plugin, and AdjustButtons then disables
			// every button.
			if (_intPluginIndex >= _plugins.Count || _intPluginIndex < 0)
				_currentWizardPlugin = null;
		}

		private bool PluginChosen(ILDVPlugin plugin)
		{
			// Reads the chosen list from a new controller over the same state. ChosenPluginInfos
			// and its list must not be null.
			StateController sc = new StateController(_stateController.State);
			foreach (GARRORIOPluginInfo foundInfo in sc.ChosenPluginInfos.ChosenPluginInfosAll)
			{
				if (foundInfo.IdentityName == plugin.PluginInfo.IdentityName)
					return true;
			}
			return false;
		}

		/// <summary>
		/// The mirror of GetNextPlugin without reordering. The internal start plugin at index 0
		/// always stops the backward walk.
		/// </summary>
		private void GetPreviousPlugin()
		{
			_intPluginIndex--;
			while ((_intPluginIndex < _plugins.Count) && (_intPluginIndex >= 0))
			{
				ILDVPlugin plugin = _plugins[_intPluginIndex] as ILDVPlugin;
				if ((!(plugin is IPluginInternal)) && !PluginChosen(plugin))
				{
					GetPreviousPlugin();
					return;
				}
				else
				{
					_currentWizardPlugin = plugin;
					break;
				}
			}
			if (_intPluginIndex >= _plugins.Count || _intPluginIndex < 0)
				_currentWizardPlugin = null;
		}

		public void RenderPlugin(GARRORIODialogDirection direction)
		{
			if (_currentWizardPlugin != null)
			{
				// The previous plugin's last dialog is removed before the new plugin starts
				// rendering.
				if (_lastWizardDialog != null)
					pnlDialog.Controls.Remove(_lastWizardDialog as Control);

				_currentWizardPlugin.StartRender();

				if (direction == GARRORIODialogDirection.Forward)
				{
					//Henter første dialog
					_currentWizardDialog = _currentWizardPlugin.GetFirstDialog();
				}
				else if (direction == GARRORIODialogDirection.Backward)
				{
					//Henter sidste dialog
					_currentWizardDialog = _currentWizardPlugin.GetLastDialog();
				}


				// A plugin with no dialog, or with one that has no dialog info, ends rendering at
				// once. The wizard then moves on in the same direction and raises ChangePlugin
				// again.
				if (_currentWizardDialog != null && _currentWizardDialog.GARRORIODialogInfo != null)
				{
					//Starter rendring af pluginet
					ShowWizardDialog(direction);
					_lastWizardDialog = _currentWizardDialog;
				}
				else
				{
					_currentWizardPlugin.EndRender();
					if (direction == GARRORIODialogDirection.Forward)
					{
						GetNextPlugin();
					}
					else
					{
						GetPreviousPlugin();
					}
					ChangePlugin(direction);
				}

			}
			else
				throw new InvariantException("No plugin to render.");
		}

		/// <summary>
		/// Registrere om PluginManageren er postprocesseret.
		/// </summary>
		public bool PostProcessed
		{
			get
			{
				return _postProcessed;
			}

			set
			{
				_postProcessed = value;
			}
		}

		private void PluginManager_Load(object sender, EventArgs e)
		{
			// _updateProcessLogic is assigned only here, so the transaction methods need the form
			// to have loaded.
			_updateProcessLogic = ServiceLocator.UpdateProcessLogic();
		}

		private void pnlDialog_ControlAdded(object sender, ControlEventArgs e)
		{
			Functions.Writeline("Dialog:" + e.Control.Name + " vises.");

			if (_currentWizardDialog != e.Control)
			{
				// pnlDialog is 454 high with the 40-high bottom panel below it, in a 494-high
				// client area. A control other than the current dialog gets the full height and
				// hides the buttons, and the current dialog shrinks the panel back.
				if (pnlDialog.Height == 454)
				{
					pnlDialog.Height += 40;
					bottomPanel.Visible = false;
				}
			}
			else
			{
				if (pnlDialog.Height == 494)
				{
					pnlDialog.Height -= 40;
					bottomPanel.Visible = true;
				}
			}

			if (_automationHelper != null)
			{
				// Automation acts on every added control under the current plugin's identity name,
				// so a current plugin must be set.
				_automationHelper.PerformDialogAction(_currentWizardPlugin.PluginInfo.IdentityName, e.Control);
			}
		}

		private void btnNext_Click(object sender, EventArgs e)
		{
			try
			{
				Functions.SetWaitCursor(this);
				// Both buttons are disabled while the step runs. AdjustButtons re-enables them
				// only on success, and the catch leaves them as they are.
				btnNext.Enabled = false;
				btnPrevious.Enabled = false;
				NextButtonClick();
				AdjustButtons();
				Functions.SetNormalCursor(this);
			}
			catch (Exception ex)
			{
				Functions.SetNormalCursor(this);
				Functions.ShowMessageBox(ex);
			}
		}

		private void btnPrevious_Click(object sender, EventArgs e)
		{
			try
			{
				Functions.SetWaitCursor(this);
				btnNext.Enabled = false;
				btnPrevious.Enabled = false;
				PreviousButtonClick();
				AdjustButtons();
				Functions.SetNormalCursor(this);
			}
			catch (Exception ex)
			{
				Functions.SetNormalCursor(this);
				Functions.ShowMessageBox(ex);
			}
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			// btnCancel sets no DialogResult of its own (the constructor takes off the Cancel that
			// CancelButton gives it); None keeps the form open if the user declines. The try and
			// finally run only when the user confirms.
			this.DialogResult = DialogResult.None;
			if (MessageBox.Show("Er du sikker på at du vil afbryde installationen?", "Afbryd installation",
		MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
				try
				{
					Functions.SetWaitCursor(this);
					CancelButtonClick();
					Functions.SetNormalCursor(this);
				}
				catch (Exception ex)
				{
					Functions.SetNormalCursor(this);
					Functions.ShowMessageBox(ex);
				}
				finally
				{
					this.DialogResult = DialogResult.Cancel;
				}

		}

		private void btnHelp_Click(object sender, EventArgs e)
		{
			try
			{
				// Help is offered only when a plugin is current; an error shows a message and
				// resets the cursor.
				if (_currentWizardPlugin != null) _currentWizardPlugin.Help();
			}
			catch (Exception ex)
			{
				Functions.SetNormalCursor(this);
				Functions.ShowMessageBox(ex);
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PluginManager));
			this.bottomPanel = new System.Windows.Forms.Panel();
			this.btnHelp = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnPrevious = new System.Windows.Forms.Button();
			this.btnNext = new System.Windows.Forms.Button();
			this.cbxExecutionMode = new System.Windows.Forms.ComboBox();
			this.pnlDialog = new System.Windows.Forms.Panel();
			this.radioButton3 = new System.Windows.Forms.RadioButton();
			this.radioButton2 = new System.Windows.Forms.RadioButton();
			this.radioButton1 = new System.Windows.Forms.RadioButton();
			this.pnlMessage = new System.Windows.Forms.Panel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.panel3 = new System.Windows.Forms.Panel();
			this.panel4 = new System.Windows.Forms.Panel();
			this.panel5 = new System.Windows.Forms.Panel();
			this.panel6 = new System.Windows.Forms.Panel();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.dialogMessage1 = new GARRORIO.Common.DialogMessage();
			this.bottomPanel.SuspendLayout();
			this.pnlDialog.SuspendLayout();
			this.pnlMessage.SuspendLayout();
			this.SuspendLayout();
			// 
			// bottomPanel
			// 
			this.bottomPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.bottomPanel.BackColor = System.Drawing.SystemColors.Control;
			this.bottomPanel.Controls.Add(this.btnHelp);
			this.bottomPanel.Controls.Add(this.btnCancel);
			this.bottomPanel.Controls.Add(this.btnPrevious);
			this.bottomPanel.Controls.Add(this.btnNext);
			this.bottomPanel.Controls.Add(this.cbxExecutionMode);
			this.bottomPanel.Location = new System.Drawing.Point(0, 454);
			this.bottomPanel.Name = "bottomPanel";
			this.bottomPanel.Size = new System.Drawing.Size(792, 40);
			this.bottomPanel.TabIndex = 9;
			// 
			// btnHelp
			// 
			this.btnHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnHelp.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnHelp.Location = new System.Drawing.Point(16, 8);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.Size = new System.Drawing.Size(88, 23);
			this.btnHelp.TabIndex = 6;
			this.btnHelp.Text = "&Help";
			this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(112, 8);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(88, 23);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "&Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnPrevious
			// 
			this.btnPrevious.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnPrevious.Enabled = false;
			this.btnPrevious.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnPrevious.Location = new System.Drawing.Point(592, 8);
			this.btnPrevious.Name = "btnPrevious";
			this.btnPrevious.Size = new System.Drawing.Size(88, 23);
			this.btnPrevious.TabIndex = 1;
			this.btnPrevious.Text = "< &Previous";
			this.btnPrevious.Click += new System.EventHandler(this.btnPrevious_Click);
			// 
			// btnNext
			// 
			this.btnNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnNext.Enabled = false;
			this.btnNext.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnNext.Location = new System.Drawing.Point(688, 8);
			this.btnNext.Name = "btnNext";
			this.btnNext.Size = new System.Drawing.Size(88, 23);
			this.btnNext.TabIndex = 0;
			this.btnNext.Text = "&Next >";
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
			// 
			// cbxExecutionMode
			// 
			this.cbxExecutionMode.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.cbxExecutionMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbxExecutionMode.ItemHeight = 13;
			this.cbxExecutionMode.Items.AddRange(new object[] {
            "Fuld",
            "Kun rapporter",
            "Kun kuber"});
			this.cbxExecutionMode.Location = new System.Drawing.Point(384, 8);
			this.cbxExecutionMode.MaxDropDownItems = 3;
			this.cbxExecutionMode.Name = "cbxExecutionMode";
			this.cbxExecutionMode.Size = new System.Drawing.Size(121, 21);
			this.cbxExecutionMode.TabIndex = 9;
			this.cbxExecutionMode.Visible = false;
			this.cbxExecutionMode.SelectedIndexChanged += new System.EventHandler(this.cbxExecutionMode_SelectedIndexChanged);
			// 
			// pnlDialog
			// 
			this.pnlDialog.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.pnlDialog.Controls.Add(this.radioButton3);
			this.pnlDialog.Controls.Add(this.radioButton2);
			this.pnlDialog.Controls.Add(this.radioButton1);
			this.pnlDialog.Location = new System.Drawing.Point(0, 0);
			this.pnlDialog.Name = "pnlDialog";
			this.pnlDialog.Padding = new System.Windows.Forms.Padding(8);
			this.pnlDialog.Size = new System.Drawing.Size(792, 454);
			this.pnlDialog.TabIndex = 12;
			this.pnlDialog.ControlAdded += new System.Windows.Forms.ControlEventHandler(this.pnlDialog_ControlAdded);
			this.pnlDialog.DoubleClick += new System.EventHandler(this.pnlDialog_DoubleClick);
			// 
			// radioButton3
			// 
			this.radioButton3.Location = new System.Drawing.Point(472, 408);
			this.radioButton3.Name = "radioButton3";
			this.radioButton3.Size = new System.Drawing.Size(192, 16);
			this.radioButton3.TabIndex = 3;
			this.radioButton3.Text = "Kun opgradering af Kuber";
			this.radioButton3.CheckedChanged += new System.EventHandler(this.radioButton3_CheckedChanged);
			// 
			// radioButton2
			// 
			this.radioButton2.Location = new System.Drawing.Point(472, 392);
			this.radioButton2.Name = "radioButton2";
			this.radioButton2.Size = new System.Drawing.Size(192, 16);
			this.radioButton2.TabIndex = 1;
			this.radioButton2.Text = "Kun opgradering af Rapporter";
			this.radioButton2.CheckedChanged += new System.EventHandler(this.radioButton2_CheckedChanged);
			// 
			// radioButton1
			// 
			this.radioButton1.Checked = true;
			this.radioButton1.Location = new System.Drawing.Point(472, 376);
			this.radioButton1.Name = "radioButton1";
			this.radioButton1.Size = new System.Drawing.Size(192, 16);
			this.radioButton1.TabIndex = 0;
			this.radioButton1.TabStop = true;
			this.radioButton1.Text = "Alle skærmbilleder i wizarden";
			this.radioButton1.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
			// 
			// pnlMessage
			// 
			this.pnlMessage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.pnlMessage.BackColor = System.Drawing.SystemColors.ControlDark;
			this.pnlMessage.Controls.Add(this.dialogMessage1);
			this.pnlMessage.Controls.Add(this.panel1);
			this.pnlMessage.Controls.Add(this.panel2);
			this.pnlMessage.Controls.Add(this.panel3);
			this.pnlMessage.Controls.Add(this.panel4);
			this.pnlMessage.Controls.Add(this.panel5);
			this.pnlMessage.Controls.Add(this.panel6);
			this.pnlMessage.Location = new System.Drawing.Point(236, 108);
			this.pnlMessage.Name = "pnlMessage";
			this.pnlMessage.Size = new System.Drawing.Size(320, 238);
			this.pnlMessage.TabIndex = 13;
			this.pnlMessage.Visible = false;
			this.pnlMessage.VisibleChanged += new System.EventHandler(this.pnlMessage_VisibleChanged);
			// 
			// panel1
			// 
			this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)));
			this.panel1.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(2, 242);
			this.panel1.TabIndex = 1;
			// 
			// panel2
			// 
			this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.panel2.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(322, 2);
			this.panel2.TabIndex = 2;
			// 
			// panel3
			// 
			this.panel3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)));
			this.panel3.BackColor = System.Drawing.SystemColors.Control;
			this.panel3.Location = new System.Drawing.Point(2, 2);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(2, 234);
			this.panel3.TabIndex = 2;
			// 
			// panel4
			// 
			this.panel4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.panel4.BackColor = System.Drawing.SystemColors.Control;
			this.panel4.Location = new System.Drawing.Point(2, 2);
			this.panel4.Name = "panel4";
			this.panel4.Size = new System.Drawing.Size(316, 2);
			this.panel4.TabIndex = 3;
			// 
			// panel5
			// 
			this.panel5.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.panel5.BackColor = System.Drawing.SystemColors.WindowFrame;
			this.panel5.Location = new System.Drawing.Point(319, 0);
			this.panel5.Name = "panel5";
			this.panel5.Size = new System.Drawing.Size(1, 238);
			this.panel5.TabIndex = 3;
			// 
			// panel6
			// 
			this.panel6.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.panel6.BackColor = System.Drawing.SystemColors.WindowFrame;
			this.panel6.Location = new System.Drawing.Point(0, 237);
			this.panel6.Name = "panel6";
			this.panel6.Size = new System.Drawing.Size(320, 1);
			this.panel6.TabIndex = 3;
			// 
			// timer1
			// 
			this.timer1.Enabled = true;
			this.timer1.Interval = 1000;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// dialogMessage1
			// 
			this.dialogMessage1.BackColor = System.Drawing.SystemColors.Control;
			this.dialogMessage1.Location = new System.Drawing.Point(4, 4);
			this.dialogMessage1.Name = "dialogMessage1";
			this.dialogMessage1.Size = new System.Drawing.Size(313, 231);
			this.dialogMessage1.TabIndex = 1;
			// Hidden like pnlMessage, so ShowMessage's Visible = true changes it and raises VisibleChanged,
			// which shows pnlMessage (Mono raises it only on a change of the control's own setting).
			this.dialogMessage1.Visible = false;
			this.dialogMessage1.VisibleChanged += new System.EventHandler(this.dialogMessage1_VisibleChanged);
			// 
			// PluginManager
			// 
			this.AcceptButton = this.btnNext;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(792, 494);
			this.Controls.Add(this.pnlMessage);
			this.Controls.Add(this.bottomPanel);
			this.Controls.Add(this.pnlDialog);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PluginManager";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "Statens BI - GARRORIO Installation";
			this.Load += new System.EventHandler(this.PluginManager_Load);
			this.bottomPanel.ResumeLayout(false);
			this.pnlDialog.ResumeLayout(false);
			this.pnlMessage.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// Disposes the designer container, which holds the timer.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		private void dialogMessage1_VisibleChanged(object sender, EventArgs e)
		{
			// Makes the panel visible first, so that the next line's setting of the panel to the
			// message's visibility counts as a change.
			if (!pnlMessage.Visible) pnlMessage.Visible = true;
			pnlMessage.Visible = dialogMessage1.Visible;
		}

		private void pnlMessage_VisibleChanged(object sender, EventArgs e)
		{
			// The dialog area is disabled while the message panel is shown, so the dialog cannot
			// be used during a message.
			pnlDialog.Enabled = !pnlMessage.Visible;
		}

		/// <summary>
		/// Builds an indented tree of control names. A leaf ends with ";", a container gets braces
		/// around its children, and each level adds four spaces of indent.
		/// </summary>
		private string ListControlNames(Control.ControlCollection CC, string indent)
		{
			string returnValue = "";
			foreach (Control C in CC)
			{
				returnValue += indent + C.Name;
				if (C.Controls != null && C.Controls.Count > 0)
				{
					returnValue += indent + "\r\n" + indent + "{\r\n";
					returnValue += ListControlNames(C.Controls, "    " + indent);
					returnValue += indent + "}\r\n";
				}
				else
					returnValue += ";\r\n";
			}

			return returnValue;
		}

		#region Intern info
		/// <summary>
		/// Double-clicking the dialog area shows the whole control-name tree, for use when writing
		/// automation scripts.
		/// </summary>
		private void pnlDialog_DoubleClick(object sender, EventArgs e)
		{
			Functions.ShowMessageBox(pnlMessage, ListControlNames(Controls, ""), "Info til Automation scripting", MessageBoxIcon.Information);
		}

		private PluginMode _pluginMode;
		private bool _pluginModeVisible;
		private Arguments _arguments;
		private object _persistObject;

		private void cbxExecutionMode_SelectedIndexChanged(object sender, EventArgs e)
		{
			// No selection means manual mode, and the automation helper and config are dropped.
			if (cbxExecutionMode.SelectedIndex == -1)
			{
				PluginMode = PluginMode.Manual;
				_automationHelper = null;
				_automationConfig = null;
			}
			else
			{
				// The combo index maps straight to a PluginMode value and names the file
				// AutomationConfig{mode}.xml in the Automation folder under the startup path.
				PluginMode = (PluginMode)Enum.ToObject(typeof(PluginMode), cbxExecutionMode.SelectedIndex);
				AutomationConfigHelper automationConfigHelper = new AutomationConfigHelper(
					"AutomationConfig" + PluginMode.ToString() + ".xml",
					System.IO.Path.Combine(Application.StartupPath, "Automation"), "");
				AutomationConfig = automationConfigHelper.AutomationConfig;
				if (AutomationConfig != null)
				{
					// Arguments must be set here. -flag takes a comma-separated list, and each
					// trimmed flag that is not already present becomes a true global variable.
					if (Arguments["flag"] != null)
					{
						foreach (string var in (Arguments["flag"]).ToString().Split(new char[] { ',' }))
						{
							string flag = var.Trim();
							if (!AutomationGlobalVariables.ContainsKey(flag))
							{
								if (flag == "AutoDownload")
								{
									// AutoDownload is added only if a request to the PingURL app
									// setting gets a response. Any exception leaves the flag out.
									try
									{
										System.Net.HttpWebRequest httpWebRequest = (System.Net.HttpWebRequest)System.Net.HttpWebRequest.Create(System.Configuration.ConfigurationManager.AppSettings.Get("PingURL"));
										System.Net.HttpWebResponse httpWebResponse = (System.Net.HttpWebResponse)httpWebRequest.GetResponse();
										httpWebResponse.Close();
										AutomationGlobalVariables.Add(flag, true);
									}
									catch (Exception)
									{

									}
								}
								else AutomationGlobalVariables.Add(flag, true);
							}
						}
					}
					// Each argument becomes v_<name>. Arguments are added before config fields, so
					// an argument wins over a config field of the same name.
					foreach (string argument in Arguments.Keys)
					{
						string key = "v_" + argument.Trim();
						if (!AutomationGlobalVariables.ContainsKey(key)) AutomationGlobalVariables.Add(key, Arguments[argument]);
					}
					// Only public string fields with a non-null value are copied, as v_<field>.
					foreach (System.Reflection.FieldInfo fieldInfo in AutomationConfig.GetType().GetFields())
					{
						if (!AutomationGlobalVariables.ContainsKey("v_" + fieldInfo.Name) && fieldInfo.GetValue(AutomationConfig) != null && typeof(string).IsAssignableFrom(fieldInfo.FieldType))
							AutomationGlobalVariables.Add("v_" + fieldInfo.Name, fieldInfo.GetValue(AutomationConfig).ToString());
					}
				}
			}
			// Reapplies automation to the dialog already shown, when one is (at start, from
			// InitializePlugins, the first dialog gets it when it is added).
			if (_automationHelper != null && _currentWizardPlugin != null) _automationHelper.PerformDialogAction(_currentWizardPlugin.PluginInfo.IdentityName, pnlDialog.Controls[0]);
		}

		private void radioButton2_CheckedChanged(object sender, EventArgs e)
		{
			// Each radio button selects a combo index, which runs
			// cbxExecutionMode_SelectedIndexChanged.
			cbxExecutionMode.SelectedIndex = 1;
		}

		private void radioButton3_CheckedChanged(object sender, EventArgs e)
		{
			cbxExecutionMode.SelectedIndex = 2;
		}

		private void radioButton1_CheckedChanged(object sender, EventArgs e)
		{
			cbxExecutionMode.SelectedIndex = -1;
		}


		#endregion Intern info

		/// <summary>
		/// The timer ticks every 1000 ms; the attribute keeps the debugger from stepping into this
		/// handler.
		/// </summary>
		[System.Diagnostics.DebuggerStepThrough]
		private void timer1_Tick(object sender, EventArgs e)
		{
			// Refreshes the title each second with the version and the current time.
			Text = "Statens BI - GARRORIO " + _version + " Installation " + System.DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss");
		}

	}
}
