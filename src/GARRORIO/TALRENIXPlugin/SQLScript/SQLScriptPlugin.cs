/*
 * Runs one SQL script file against the data warehouse as a wizard plugin step with no dialogs. The
 * render phase only reports Validate's result, which is always true, and PostProcess does the
 * work. It opens a server connection from the state controller's data warehouse info, runs the
 * script, and disconnects on both success and failure. Failures are returned in the post-process
 * result rather than thrown.
 */
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Interface;
using GARRORIO.Interface.Common;
using GARRORIO.Interfaces.Plugin;
using GARRORIO.Interfaces;
using GARRORIO.ServiceFacade;

namespace GARRORIO.TALRENIXPlugin.SQLScript
{
    public class SQLScriptPlugin : ILDVPlugin, IPluginTALRENIX, IPlugin
    {
        /// <summary>
        /// Path of the script that PostProcess runs; the constructor stores it without checking it.
        /// </summary>
        private string _sqlScriptFileName;

        private GARRORIOPluginInfo _pluginInfo;
        /// <summary>
        /// Created once in the constructor and reused, so each render call overwrites RunSucceeded
        /// on the same object.
        /// </summary>
        private GARRORIOPluginRenderResult _renderResult;
        /// <summary>
        /// Reused across calls, so exceptions added by one failed PostProcess stay in the list when
        /// PostProcess runs again.
        /// </summary>
        private GARRORIOPluginPostProcessResult _postProcessResult;

        private IStateController _stateController;
        private ISQLServer _server;


        public SQLScriptPlugin(IStateController stateController, string sqlScriptFileName)
        {
            this._sqlScriptFileName = sqlScriptFileName;

            this._stateController = stateController;
            this._renderResult = new GARRORIOPluginRenderResult();
            this._postProcessResult = new GARRORIOPluginPostProcessResult();
        }

        /// <summary>
        /// The plugin has no dialogs and sends no messages, so it keeps no plugin manager.
        /// </summary>
        public void SetPluginManager(IWizardPluginManager pluginManager) { }

        /// <summary>
        /// A SQL script has no saved configuration to load.
        /// </summary>
        public void LoadConfiguration(IWizardPluginManager pluginManager, IStateController stateController) { }

        public GARRORIOPluginInfo PluginInfo { get => _pluginInfo; set => _pluginInfo = value; }

        /// <summary>
        /// Looks up this plugin's entry by IdentityName, so PluginInfo must be set before this is
        /// read.
        /// </summary>
        public GARRORIOPluginInfo PluginInfoCopyFromState =>
            (GARRORIOPluginInfo)_stateController.ChosenPluginInfos.GetSpecificPluginInfo(PluginInfo.IdentityName);

        public virtual ISQLServer SQLServer { get => _server; set => _server = value; }


        public void StartRender() { }

        public GARRORIOPluginRenderResult EndRender()
        {
            // Rendering succeeds exactly when Validate passes, which it always does here.
            _renderResult.RunSucceeded = Validate();
            return _renderResult;
        }

        public GARRORIOPluginRenderResult CancelRender()
        {
            _renderResult.RunSucceeded = false;
            return _renderResult;
        }

        public GARRORIOPluginPostProcessResult PostProcess()
        {
            IDataWarehouseInfo dataWarehouseInfo = _stateController.DataWarehouseInfo;
            // The connection targets the server named in the data warehouse info, using the EDV
            // and DM database names.
            ISQLServer server = ServiceLocator.DatabaseServerHelper().GetSQLServer(
                dataWarehouseInfo.ServerInfo, dataWarehouseInfo.DataWarehouseEDVName, dataWarehouseInfo.DataWarehouseDMName);

            try
            {
                ServiceLocator.DatabaseServerLogicInternal().RunSQLScriptFile(server, _sqlScriptFileName);
                // Disconnecting here, and again in the catch block, closes the connection whether
                // or not the script throws.
                server.Disconnect();

                _postProcessResult.RunSucceeded = true;
            }
            catch (System.Exception ex)
            {
                server.Disconnect();

                // The exception is recorded instead of rethrown, so the caller must check
                // RunSucceeded and Exceptions.
                _postProcessResult.Exceptions.Add(ex);
                _postProcessResult.RunSucceeded = false;
            }

            return _postProcessResult;
        }

        public bool Validate()
        {
            return true;
        }

        /// <summary>
        /// Any server major version is accepted.
        /// </summary>
        public bool CheckServerMajorVersion(int serverMajorVersion)
        {
            return true;
        }

        #region "Nested dialog"
        /// <summary>
        /// Returning null here and false from MoreNextDialogs and MorePreviousDialogs means the
        /// wizard shows no pages for this plugin.
        /// </summary>
        public ILDVDialog GetFirstDialog()
        {
            return null;
        }

        public ILDVDialog GetNextDialog()
        {
            return null;
        }

        public ILDVDialog GetPreviousDialog()
        {
            return null;
        }

        public ILDVDialog GetLastDialog()
        {
            return null;
        }

        public bool ContainsHelp
        {
            get
            {
                return false;
            }
        }
        public bool CanCancel
        {
            get
            {
                return true;
            }
        }

        public void Help()
        {
        }

        public bool MoreNextDialogs()
        {
            return false;
        }

        public bool MorePreviousDialogs()
        {
            return false;
        }
        #endregion
    }
}
