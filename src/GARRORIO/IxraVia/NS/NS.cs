/*
 * Wizard plugin for NS. It adds one account-source dialog to the shared TALRENIX plugin base and
 * extends how that base loads configuration and post-processes. LoadConfiguration first lets the
 * base prepare databases that are kept. It then has the NS config logic fill the plugin info held
 * in state, or this instance's own, and switches _pluginInfo to the state copy when there is one.
 * PostProcess runs link server setup, a version flag write to the EDV database, the base upgrade
 * and the configuration save, in that order. Each step runs only if the earlier ones succeeded,
 * and failures caught here are recorded as exceptions on _postProcessResult.
 */
using System;
using System.Collections;

using GARRORIO.Domain.StateController;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Common;
using GARRORIO.Framework.Interface;
using GARRORIO.Common;
using GARRORIO.Interfaces.BusinessLogic;
using GARRORIO.Interfaces.DBHelper;
using GARRORIO.Interfaces.Plugin;
using GARRORIO.ServiceFacade;
using GARRORIO.Interface.Common;

namespace GARRORIO.IxraVia.NS
{
	/// <summary>
	/// NS plugin class for the Data Warehouse Wizard.
	/// </summary>
	public class NS : TALRENIXPlugin
	{
		/// <summary>
		/// The base constructor has already created _stateController and _pluginInfo, and the
		/// dialog receives them. The base leaves _dialogs for the subclass to fill, and with this
		/// single entry the first and the last dialog are the same one.
		/// </summary>
		public NS(ILDVPluginInfo thisPluginInfo, GARRORIOState state)
			: base(thisPluginInfo, state) 
		{
			_dialogs = new ArrayList();
			_dialogs.Add(new NSChooseAccountSourcesDialog(this._pluginInfo.IdentityName, _stateController));
		}

		public override void LoadConfiguration(IWizardPluginManager pluginManager, IStateController stateController)
		{
			// Only a plugin chosen in the previous wizard run has configuration and databases to
			// carry over.
			if (this._pluginInfo.ChosenInLastWizardRun)
			{
				// Switch Database.
				base.LoadConfiguration(pluginManager, stateController);
				// Load configuration from previous Data Warehouse Wizard run.
				if (PluginInfoCopyFromState != null)
				{
                    ServiceLocator.DataWarehouseNSPluginConfigLogic().LoadConfiguration(pluginManager, stateController, PluginInfoCopyFromState);
					// From here on, PostProcess and SaveConfiguration work on the same object the
					// state controller holds.
					this._pluginInfo = PluginInfoCopyFromState;
				}
				else
				{
					ServiceLocator.DataWarehouseNSPluginConfigLogic().LoadConfiguration(pluginManager, stateController, this._pluginInfo);
				}
			}
            // Covers plugins not chosen in the last run, and any info that still has no data set
            // sources after the branch above.
            if (_pluginInfo.ChosenDataSetSourcesInfos == null)
            {
                ServiceLocator.DataWarehouseNSPluginConfigLogic().LoadConfiguration(pluginManager, stateController, this._pluginInfo);
            }
		}

		public override GARRORIOPluginPostProcessResult PostProcess()
		{
			// PluginManager_PluginMessage calls through the manager set by SetPluginManager, so
			// that call must have happened before post-processing.
			PluginManager_PluginMessage(1, _pluginInfo.DisplayName + "::Postprocess " + DateTime.Now.ToString());

            // NS Configuration logic
			IDataWarehouseConfigLogic nSConfigLogic = ServiceLocator.DataWarehouseNSPluginConfigLogic();
            // Create SQl Server
            ISQLServer sqlServer = ServiceLocator.DatabaseServerHelper().GetSQLServer(_stateController.DataWarehouseInfo.ServerInfo, _stateController.DataWarehouseInfo.DataWarehouseEDVName, _stateController.DataWarehouseInfo.DataWarehouseDMName);
            // Ok, if no code exists, because of link server setup or plugin code exists .
            _postProcessResult.RunSucceeded = true;

			// Create/Confirm link server.
			try
			{
				// Read once, because each get of PluginInfoCopyFromState looks the info up in
				// state again.
				var stateCopy = PluginInfoCopyFromState;
				if (stateCopy != null)
					_pluginInfo = stateCopy;
				sqlServer.LinkServerSetup(stateCopy.ChosenDataSetSourcesInfos.DataSetSources, PluginInfo);
			}
			catch (Exception ex)
			{
                // Any failure here, in the lookup or the link setup, skips every later step, since
                // each one checks RunSucceeded.
                _postProcessResult.Exceptions.Add(ex);
                _postProcessResult.RunSucceeded = false;
			}
            if (_postProcessResult.RunSucceeded)
            {
                string sqlNSVersion = Const.SQL_UPDATE_FLAG;
                // Relies on the constructor having put the NS dialog at index 0. For version
                // NS3.60 no flag statement is run; for any other value the flag is set to the
                // dialog's NSVersion.
                if (((NSChooseAccountSourcesDialog)_dialogs[0]).NSVersion != "NS3.60")
                {
                    // Fills the #Flag# and #Vaerdi# markers of the flag statement through
                    // Functions.AddSQLParameter before it is run on the EDV database.
                    sqlNSVersion = Functions.AddSQLParameter(sqlNSVersion, "#Flag#", "NSVersion");
                    sqlNSVersion = Functions.AddSQLParameter(sqlNSVersion, "#Vaerdi#", ((NSChooseAccountSourcesDialog)_dialogs[0]).NSVersion);
                    sqlServer.DatabaseEDV.ExecuteImmediate(sqlNSVersion);
                }
            }
			// 1. Order to do the Upgrade.
			if (_postProcessResult.RunSucceeded)
			{
				// The code that i called from TALRENIX instance database.
				_postProcessResult = base.PostProcess();
			}

			// 2. NSConfigLogic.
			if (_postProcessResult.RunSucceeded)
			{
				try
				{
                    // Runs only after link setup, the version flag and the base upgrade have all
                    // succeeded, so a failed run saves nothing.
                    nSConfigLogic.SaveConfiguration(_pluginInfo, _stateController);
				}
				catch (Exception ex)
				{
				    _postProcessResult.Exceptions.Add(ex);
                    _postProcessResult.RunSucceeded = false;
                }
			}

            PluginManager_PluginMessage(1, _pluginInfo.DisplayName + "::Postprocess færdig " + DateTime.Now.ToString());

			// This is the same result object the base PostProcess returned, carrying every
			// exception collected above.
			return _postProcessResult;
		}

	}
}
