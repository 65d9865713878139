/*
 * Base wizard plugin used by the NS and SLS plugins. It holds the state controller, plugin info,
 * dialog list and result objects, and implements dialog paging, render hooks and database
 * preparation. Subclasses fill _dialogs in their constructor; the wizard must then set the plugin
 * manager, because message sending and CancelRender call through it. Dialogs are paged through an
 * index that starts at -1. LoadConfiguration runs the plugin's config XML scripts in update mode
 * against an EDV or datamart that is being kept, while PostProcess runs them for both databases
 * including post-update steps. PrepareDatawarehouse runs all scripts of one call in a single
 * transaction, which is rolled back and the exception rethrown on any failure.
 */
using System;
using System.Collections;
using GARRORIO.Domain.StateController;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Common;
using GARRORIO.Framework.Interface;
using GARRORIO.Common;
using GARRORIO.Interfaces.DBHelper;
using GARRORIO.Interfaces.Plugin;
using GARRORIO.ServiceFacade;
using GARRORIO.Interface.Common;
using GARRORIO.Common.Exceptions;

namespace GARRORIO.IxraVia
{
	/// <summary>
    /// BaseClass for all TALRENIX plugins.
	/// </summary>
	public class TALRENIXPlugin : ILDVPlugin, IPluginTALRENIX
	{
        /// <summary>
        /// Built by the constructor from the state passed in; subclasses and dialogs read the data
        /// warehouse info and plugin lists from it.
        /// </summary>
        protected IStateController _stateController;
        /// <summary>
        /// Subclasses replace this with the copy held in state, so the object it refers to can
        /// change after construction.
        /// </summary>
        protected GARRORIOPluginInfo _pluginInfo;
        /// <summary>
        /// Left null here; subclasses must fill it, since the dialog methods index into it.
        /// </summary>
        protected ArrayList _dialogs;
        private IWizardPluginManager _pluginManager;
        /// <summary>
        /// Current position in _dialogs; it stays -1 until GetFirstDialog, GetLastDialog or
        /// GetNextDialog moves it.
        /// </summary>
        private int _intCurrentDialogIndex;
        private GARRORIOPluginRenderResult _renderResult;
        /// <summary>
        /// One shared result object. The base PostProcess returns it unchanged, so subclasses can
        /// add exceptions to it both before and after calling that method.
        /// </summary>
        protected GARRORIOPluginPostProcessResult _postProcessResult;
        /// <summary>
        /// Only read and written through the SQLServer property; the methods here open their own
        /// server instead.
        /// </summary>
        protected ISQLServer _server;

		/// <summary>
		/// Records this class's name and namespace on the plugin info before casting it, so the
		/// caller's info must be a GARRORIOPluginInfo or the cast throws. The dialog index starts
		/// at -1, so no dialog counts as current until GetFirstDialog or GetLastDialog sets it.
		/// </summary>
		public TALRENIXPlugin(ILDVPluginInfo thisPluginInfo, GARRORIOState state)
		{
			_pluginManager = null;
			thisPluginInfo.ClassName = this.GetType().Name;
			thisPluginInfo.Namespace = this.GetType().Namespace;
			_pluginInfo = (GARRORIOPluginInfo)thisPluginInfo;
			_stateController = new StateController(state);
			_intCurrentDialogIndex = -1;
			_renderResult = new GARRORIOPluginRenderResult();
			_postProcessResult = new GARRORIOPluginPostProcessResult();
		}

        /// <summary>
        /// Set PluginManager and its properties) in all dialog-classes.
        /// </summary>
        /// <param name="pluginManager">A PluginManager, that knows all at the moment chosen plugins.</param>
        public virtual void SetPluginManager(IWizardPluginManager pluginManager)
        {
            _pluginManager = pluginManager;
            // Dialogs that don't implement IDialogInternal are skipped; with a null or empty list
            // only the manager field is set.
            if (_dialogs != null && _dialogs.Count > 0)
            {
                foreach (ILDVDialog d in _dialogs)
                {
                    if (d is IDialogInternal)
                    {
                        (d as IDialogInternal).SetPluginManager(pluginManager);
                    }
                }
            }
        }

		/// <summary>
        /// PluginInfo of this plugin.
		/// </summary>
		public virtual GARRORIOPluginInfo PluginInfo 
		{
			set 
			{
				_pluginInfo = value;
			}
			get{return _pluginInfo;}
		}

        /// <summary>
        /// Gets the plugin info from state.
        /// </summary>
        public virtual GARRORIOPluginInfo PluginInfoCopyFromState
        {
            // Looks the info up again on every get, keyed by the current PluginInfo's identity
            // name, and yields null when the lookup returns null.
            get { return (GARRORIOPluginInfo)_stateController.ChosenPluginInfos.GetSpecificPluginInfo(this.PluginInfo.IdentityName); }
        }

        /// <summary>
        /// SQLServer for Renderer, PostProcessor and PluginManager
        /// </summary>
        public virtual ISQLServer SQLServer
        {
            get { return _server; }
            set { _server = value; }
        }

		#region Render methods

		public virtual void StartRender()
		{
		}

		public virtual bool CheckServerMajorVersion(int serverMajorVersion)
		{
			return true;
		}

		public virtual GARRORIOPluginRenderResult EndRender()
		{
			// Validate returns true unless a subclass overrides it, so by default every render
			// ends as a success.
			_renderResult.RunSucceeded = Validate();

			return _renderResult;
		}

		public virtual GARRORIOPluginRenderResult CancelRender()
		{
			_renderResult.RunSucceeded = false;
			// Rolls back the update transaction on the state's server and data warehouse through
			// the plugin manager, which must already be set.
			_pluginManager.CheckUpdateTransaction(_stateController.SQLServerInfo, _stateController.DataWarehouseInfo, TransactionAction.Rollback);
			return _renderResult;
		}

		public virtual GARRORIOPluginPostProcessResult PostProcess()
		{
			// Prepare Database
			PrepareDatawarehouse(true, true, true);
			// Both databases are prepared with post-update steps; a failure there is thrown, not
			// recorded on _postProcessResult.
			return _postProcessResult;
		}

		public virtual bool Validate()
		{
			return true;
		}

		#endregion

		#region Help methods

		public virtual bool ContainsHelp
		{
			get {return false;}
		}

		public bool CanCancel
		{
			get{return true;}
		}

		public virtual void Help()
		{
		}

		#endregion

		#region Dialog methods

		private ILDVDialog GetDialog()
		{
			// The valid range is 0 to Count-1. With no dialogs even GetFirstDialog fails, because
			// index 0 exceeds Count-1, which is -1.
			if(_intCurrentDialogIndex >= 0 &&
				_intCurrentDialogIndex <= _dialogs.Count-1)
			{
				return _dialogs[_intCurrentDialogIndex] as ILDVDialog;
			}
			else
			{
				throw new InvariantException("Index _intCurrentDialogIndex out of range.");
			}
		}

		public virtual ILDVDialog GetFirstDialog()
		{
			_intCurrentDialogIndex = 0;
			return GetDialog();
		}

		public virtual ILDVDialog GetNextDialog()
		{
			if(MoreNextDialogs() == true) 
			{
				// Before any dialog is chosen the index is -1, and with one dialog MoreNextDialogs
				// returns true, so the first call here moves to index 0.
				_intCurrentDialogIndex = _intCurrentDialogIndex + 1;
				return GetDialog();
			}
			else 
			{
				// At the last dialog the index stays where it is.
				return null;
			}
		}

		public virtual ILDVDialog GetPreviousDialog()
		{
			if(MorePreviousDialogs() == true) 
			{
				_intCurrentDialogIndex = _intCurrentDialogIndex - 1;
				return GetDialog();
			}
			else 
			{
				return null;
			}
		}

		public virtual ILDVDialog GetLastDialog()
		{
			// For three dialogs this sets index 2; for an empty list it sets -1 and GetDialog
			// throws.
			_intCurrentDialogIndex = _dialogs.Count-1;
			return GetDialog();
		}

		public virtual bool MoreNextDialogs()
		{
			// True while the index is below the last position: with three dialogs, indexes -1, 0
			// and 1 report more dialogs and index 2 does not.
			if (_intCurrentDialogIndex >= _dialogs.Count-1) 
			{
				return false;
			} 
			else 
			{
				return true;
			}
		}

		public virtual bool MorePreviousDialogs()
		{
			// Only index 0 returns false. At the starting -1 this returns true, so
			// GetPreviousDialog would move to -2, which GetDialog rejects.
			if (_intCurrentDialogIndex == 0) 
			{
				return false;
			} 
			else 
			{
				return true;
			}
		}

		#endregion

        #region Configuration methods

        public virtual void LoadConfiguration(IWizardPluginManager pluginManager, IStateController stateController)
        {
            if (_pluginInfo.ChosenInLastWizardRun)
            {
                // True when the existing EDV is kept rather than newly created, so only kept
                // databases get their update scripts here.
                bool createEDV = !stateController.DataWarehouseInfo.CreateNewEDV;
                bool createDM = !stateController.DataWarehouseInfo.CreateNewDatamart;

                // doPostUpdate is passed as false, so the PostUpdate steps are left for
                // PostProcess.
                if (createEDV || createDM)
                {
                    // PluginUpdate - Prepare Datawarehouse.
                    PrepareDatawarehouse(createEDV, createDM, false);
                }
            }
        }

		#endregion

		protected void PluginManager_PluginMessage(int level, string message)
		{
			// Also subscribed to the config file handler's Message event in PrepareDatawarehouse;
			// needs SetPluginManager to have been called first.
			_pluginManager.SendMessage(level, message);
		}

		#region Private methods

		/// <param name="executeEDVScript">Indicates that the data warehouse is a EDV that any scripts exist in plugin.</param>
		/// <param name="executeDMScript">Indicates that the data warehouse is a DM that any scripts exist in plugin.</param>
		/// <param name="doPostUpdate">New code during pluginupdate.</param>
		protected virtual void PrepareDatawarehouse(bool executeEDVScript, bool executeDMScript, bool doPostUpdate)
		{
            // Creating SQLServer
            ISQLServer sqlServer = ServiceLocator.DatabaseServerHelper().GetSQLServer(_stateController.DataWarehouseInfo.ServerInfo, _stateController.DataWarehouseInfo.DataWarehouseEDVName, _stateController.DataWarehouseInfo.DataWarehouseDMName);
			// A newly created database is tagged with its type before any scripts run; an existing
			// one keeps its type.
			if (_stateController.DataWarehouseInfo.CreateNewDatamart && sqlServer.DatabaseDM != null)
			{
				sqlServer.DatabaseDM.DataWareHouseType = DataWareHouseType.DM;
			}
			if (_stateController.DataWarehouseInfo.CreateNewEDV && sqlServer.DatabaseEDV != null)
			{
				sqlServer.DatabaseEDV.DataWareHouseType = DataWareHouseType.EDV;
			}
			// Scripts run only if at least one requested database exists. Otherwise the server is
			// disconnected and an InvariantException is thrown.
			if (((sqlServer.DatabaseEDV != null) && executeEDVScript) || ((sqlServer.DatabaseDM != null) && executeDMScript))
			{
				// Transaction is needed, because of SQL* Functions. Example: [TALRENIX_AddTablenameToListOfTables()].
				const string TRANSACTION_ID = "ChkPreUpdateCodeExist_SLS";
				sqlServer.BeginTransaction(TRANSACTION_ID);
				// Making it
				try
				{
					IConfigXMLFileDAO iConfigXMLFile = new ConfigXMLFileDAO();
					// Forwards the script messages from the config file handler to the plugin
					// manager.
					iConfigXMLFile.Message += new MessageEvent(PluginManager_PluginMessage);
					if (executeEDVScript)
					{
                        // A plugin already listed in the EDV always gets NewUpdate. Otherwise
                        // NewCreate is used for a new EDV, or for a post-update run of a plugin
                        // not chosen last time: an existing EDV with a newly added plugin gets
                        // NewCreate in PostProcess.
                        if (_stateController.EDVPluginList.Contains(this.PluginInfo.IdentityName))
                        {
                            // Plugin already in the data warehouse: execute updates.
                            iConfigXMLFile.ExecutePluginConfigXMLFile(_pluginInfo.PluginConfigEDVXMLFileLocation, ExecutionMode.NewUpdate, sqlServer.DatabaseEDV);
                        }
                        else
                        {
                            // Execute PreCreate, PostCreate, ...
                            iConfigXMLFile.ExecutePluginConfigXMLFile(_pluginInfo.PluginConfigEDVXMLFileLocation, (_stateController.DataWarehouseInfo.CreateNewEDV || (doPostUpdate && !_pluginInfo.ChosenInLastWizardRun)) ? ExecutionMode.NewCreate : ExecutionMode.NewUpdate, sqlServer.DatabaseEDV);
                        }

                        // PostUpdate runs only on an existing EDV and only when doPostUpdate is
                        // true, which PostProcess passes here and LoadConfiguration does not.
                        if (!_stateController.DataWarehouseInfo.CreateNewEDV && doPostUpdate)
						{
							// PluginUpdate: Execute PostUpdates
							iConfigXMLFile.ExecutePluginConfigXMLFile(_pluginInfo.PluginConfigEDVXMLFileLocation, ExecutionMode.Postupdate, sqlServer.DatabaseEDV);
						}
					}
					if (executeDMScript)
					{
						// The datamart uses the same NewCreate rule as the EDV, but without the
						// check against the EDV plugin list.
						iConfigXMLFile.ExecutePluginConfigXMLFile(_pluginInfo.PluginConfigDMXMLFileLocation, (_stateController.DataWarehouseInfo.CreateNewDatamart || (doPostUpdate && !_pluginInfo.ChosenInLastWizardRun)) ? ExecutionMode.NewCreate : ExecutionMode.NewUpdate, sqlServer.DatabaseDM);
						if (!_stateController.DataWarehouseInfo.CreateNewDatamart && doPostUpdate)
						{
							// PluginUpdate: Execute PostUpdates
							iConfigXMLFile.ExecutePluginConfigXMLFile(_pluginInfo.PluginConfigDMXMLFileLocation, ExecutionMode.Postupdate, sqlServer.DatabaseDM);
						}
					}

					// Committed only after every EDV and datamart script has run, so one failure
					// rolls all of them back together.
					sqlServer.CommitTransaction(TRANSACTION_ID);
				}
				catch (Exception ex)
				{
					// Rolls back and rethrows, so the caller receives the same exception object.
					sqlServer.RollbackTransaction(TRANSACTION_ID);
					throw ex;
				}
			}
			else
			{
				sqlServer.Disconnect();
				throw new InvariantException("Der er ingen aktiv database");
			}
			sqlServer.Disconnect();
		}

		#endregion

	}
}
