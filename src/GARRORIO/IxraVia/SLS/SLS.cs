/*
 * Sets up the SLS wizard plugin. It shows one dialog for choosing data-set sources. On
 * post-processing it sets up linked-server access for the chosen sources, then runs the shared
 * data-warehouse scripts, then saves the configuration. LoadConfiguration switches the plugin over
 * to the plugin info stored in the wizard state when one exists, so later steps work on that copy.
 * PostProcess keeps a fixed order (link setup, base.PostProcess, SaveConfiguration), skips each
 * later step once an earlier one has failed, and collects caught failures in the result's
 * exception list.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using GARRORIO.Common;
using GARRORIO.Common.Exceptions;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Common;
using GARRORIO.Framework.Interface;
using GARRORIO.Interfaces.BusinessLogic;
using GARRORIO.Interfaces.DBHelper;
using GARRORIO.Interface.Common;
using GARRORIO.ServiceFacade;

namespace GARRORIO.IxraVia.SLS
{
    public class SLS : TALRENIXPlugin
    {
        /// <summary>
        /// Plugin-info key checked in PostProcess. When it holds "1", link setup is skipped once
        /// and the flag is reset to empty, so the next post-process runs link setup again.
        /// </summary>
        private const string SourceReplacementLinkSetupCompleteKey = "SLSSourceReplacementLinkSetupComplete";

        public SLS(ILDVPluginInfo thisPluginInfo, GARRORIOState state)
            : base(thisPluginInfo, state)
        {
            // The base class pages through this list. With a single dialog, the first and last
            // dialog are the same one.
            _dialogs = new ArrayList();
            _dialogs.Add(new SLSChooseDataSetSourceDialog(_pluginInfo.IdentityName, _stateController));
        }

        public override void LoadConfiguration(GARRORIO.Framework.Interface.IWizardPluginManager pluginManager, GARRORIO.Interface.Common.IStateController stateController)
        {
            // Nothing is loaded for a plugin that was not chosen in the last wizard run.
            if (_pluginInfo.ChosenInLastWizardRun)
            {
                // The base may run the EDV and datamart upgrade scripts for an existing warehouse
                // before the SLS configuration is loaded.
                base.LoadConfiguration(pluginManager, stateController);

                if (null != this.PluginInfoCopyFromState)
                {
                    // The configuration is loaded into the state's copy, and that copy then
                    // becomes this plugin's info, so later calls on the plugin see the loaded
                    // values.
                    ServiceLocator.DataWarehouseSLSPluginConfigLogic().LoadConfiguration(pluginManager, stateController, this.PluginInfoCopyFromState);
                    _pluginInfo = this.PluginInfoCopyFromState;
                }
                else
                {
                    ServiceLocator.DataWarehouseSLSPluginConfigLogic().LoadConfiguration(pluginManager, stateController, _pluginInfo);
                }
            }
        }

        public override GARRORIOPluginPostProcessResult PostProcess()
        {
            // Sending a message goes through the plugin manager, so SetPluginManager must have run
            // before PostProcess.
            this.PluginManager_PluginMessage(1, _pluginInfo.DisplayName + "::Postprocess " + System.DateTime.Now.ToString());
            IDataWarehouseConfigLogic dwconfiglogic = ServiceLocator.DataWarehouseSLSPluginConfigLogic();
            // Opens the warehouse server with both the EDV and the datamart database names. Link
            // setup below runs against it.
            ISQLServer server = ServiceLocator.DatabaseServerHelper().GetSQLServer(_stateController.DataWarehouseInfo.ServerInfo, _stateController.DataWarehouseInfo.DataWarehouseEDVName, _stateController.DataWarehouseInfo.DataWarehouseDMName);

            // Starts as a success. Each caught exception below sets this to false and is added to
            // the result.
            _postProcessResult.RunSucceeded = true;

            try
            {
                // Reads the state's copy again so the flag check, link setup and saving all act on
                // the info held in state.
                var stateCopy = _stateController.ChosenPluginInfos.GetSpecificPluginInfo(_pluginInfo.IdentityName) as GARRORIOPluginInfo;
                if (stateCopy != null)
                    _pluginInfo = stateCopy;

                if (stateCopy.ConstainsKey(SourceReplacementLinkSetupCompleteKey) && _pluginInfo[SourceReplacementLinkSetupCompleteKey] == "1")
                {
                    _pluginInfo[SourceReplacementLinkSetupCompleteKey] = string.Empty;
                }
                else
                {
                    // Sets up server links for every chosen data-set source, using the plugin info
                    // for any extra settings.
                    server.LinkServerSetup(_pluginInfo.ChosenDataSetSourcesInfos.DataSetSources, _pluginInfo);
                }
            }
            catch (System.Exception exception)
            {
                _postProcessResult.Exceptions.Add(exception);
                _postProcessResult.RunSucceeded = false;
            }

            if (_postProcessResult.RunSucceeded)
            {
                // Scripts run only if link setup succeeded. Exceptions thrown inside
                // base.PostProcess are not caught here and leave this method.
                _postProcessResult = base.PostProcess();
            }

            if (_postProcessResult.RunSucceeded)
            {
                try
                {
                    // Saves only after link setup and the scripts have both succeeded.
                    dwconfiglogic.SaveConfiguration(_pluginInfo, _stateController);
                }
                catch (System.Exception exception)
                {
                    _postProcessResult.Exceptions.Add(exception);
                    _postProcessResult.RunSucceeded = false;
                }
            }

            this.PluginManager_PluginMessage(1, _pluginInfo.DisplayName + "::Postprocess færdig " + System.DateTime.Now.ToString());

            return _postProcessResult;
        }
    }
}
