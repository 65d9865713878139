/*
 * SLS counterpart of the NS plugin. It gives the shared TALRENIX base a single data-set-source
 * dialog, loads configuration through the SLS config logic and post-processes in three guarded
 * steps. LoadConfiguration acts only on a plugin chosen in the last wizard run: the base prepares
 * the kept databases first, then configuration is loaded into the state copy of the plugin info
 * when one exists. PostProcess refreshes _pluginInfo from the state controller, sets up the link
 * server for its data set sources, runs the base upgrade and saves the configuration, each step
 * only if the earlier ones succeeded.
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

namespace GARRORIO.IxraVia.SLS
{
	/// <summary>
	/// SLS plugin class for the Data Warehouse Wizard.
	/// </summary>
	public class SLS : TALRENIXPlugin
	{
		/// <summary>
		/// _dialogs must be filled here because the base navigation methods index into it; index 0
		/// holds the data set source dialog.
		/// </summary>
		public SLS(ILDVPluginInfo thisPluginInfo, GARRORIOState state)
			: base(thisPluginInfo, state) 
		{
			_dialogs = new ArrayList();
			_dialogs.Add(new SLSChooseDataSetSourceDialog(this._pluginInfo.IdentityName, _stateController));
		}

        public override void LoadConfiguration(IWizardPluginManager pluginManager, IStateController stateController)
        {
            // Unlike the NS plugin, there is no fallback load for plugins not chosen last run, so
            // their info keeps whatever sources it already has.
            if (this._pluginInfo.ChosenInLastWizardRun)
            {
                // Switch Database.
                base.LoadConfiguration(pluginManager, stateController);
                // Load configuration from previous Data Warehouse Wizard run.
                if (PluginInfoCopyFromState != null)
                {
                    ServiceLocator.DataWarehouseSLSPluginConfigLogic().LoadConfiguration(pluginManager, stateController, PluginInfoCopyFromState);
                    // Later steps then act on the info object held in state.
                    this._pluginInfo = PluginInfoCopyFromState;
                }
                else
                {
                    ServiceLocator.DataWarehouseSLSPluginConfigLogic().LoadConfiguration(pluginManager, stateController, this._pluginInfo);
                }
            }
        }

		public override GARRORIOPluginPostProcessResult PostProcess()
		{
			// SetPluginManager must already have been called, as messages go through
			// _pluginManager.
			PluginManager_PluginMessage(1, _pluginInfo.DisplayName + "::Postprocess " + DateTime.Now.ToString());

            // SLS Configuration logic
			IDataWarehouseConfigLogic sLSConfigLogic = ServiceLocator.DataWarehouseSLSPluginConfigLogic();
            // Create SQl Server
            ISQLServer sqlServer = ServiceLocator.DatabaseServerHelper().GetSQLServer(_stateController.DataWarehouseInfo.ServerInfo, _stateController.DataWarehouseInfo.DataWarehouseEDVName, _stateController.DataWarehouseInfo.DataWarehouseDMName);
            // Ok, if no code exists, because of link server setup or plugin code exists .
            _postProcessResult.RunSucceeded = true;

            // Create/Confirm link server.
            try
            {
                // Takes the current info from the chosen plugins in state by identity name. On
                // failure, the cast, the lookup and the link setup all land in the catch below.
                _pluginInfo = (GARRORIOPluginInfo)_stateController.ChosenPluginInfos.GetSpecificPluginInfo(_pluginInfo.IdentityName);
                sqlServer.LinkServerSetup(_pluginInfo.ChosenDataSetSourcesInfos.DataSetSources, _pluginInfo);
            }
            catch (Exception ex)
            {
                // Setting RunSucceeded to false here skips both the base upgrade and the
                // configuration save.
                _postProcessResult.Exceptions.Add(ex);
                _postProcessResult.RunSucceeded = false;
            }

			// 1. Order to do the Upgrade.
            if (_postProcessResult.RunSucceeded)
            {
                // The code that i called from TALRENIX instance database.
                _postProcessResult = base.PostProcess();
            }
			// 2. SLSConfigLogic.
			if (_postProcessResult.RunSucceeded)
			{
				try
				{
					// Runs only when the base upgrade reported success.
					sLSConfigLogic.SaveConfiguration(_pluginInfo, _stateController);
				}
                catch (Exception ex)
                {
                    _postProcessResult.Exceptions.Add(ex);
                    _postProcessResult.RunSucceeded = false;
                }
			}

            PluginManager_PluginMessage(1, _pluginInfo.DisplayName + "::Postprocess færdig " + DateTime.Now.ToString());

			return _postProcessResult;
		}
	}
}
