/*
 * A plugin that offers no dialogs and reports success for every check. The constructor casts the
 * supplied info and wraps the given state in a StateController, which PluginInfoCopyFromState and
 * CancelRender read later. EndRender, CancelRender and PostProcess each return a result object
 * created once in the constructor, so a later call overwrites the flags an earlier call set.
 * CancelRender uses the plugin manager, which stays null unless SetPluginManager has been called
 * first.
 */
using System;
using GARRORIO.Common;
using GARRORIO.Common.Logging;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Common;
using GARRORIO.Framework.Interface;
using GARRORIO.Interfaces.Plugin;

namespace GARRORIO.IxraVia.DummyPlugin
{
    public class DummyPlugin : ILDVPlugin, IPluginTALRENIX
    {

        private ISQLServer _server;
        /// <summary>
        /// Built from the state passed to the constructor; it is the source of the chosen plugin
        /// infos and of the server and data warehouse details used when cancelling.
        /// </summary>
        private GARRORIO.Interface.Common.IStateController _stateController;
        /// <summary>
        /// Null until SetPluginManager is called.
        /// </summary>
        private IWizardPluginManager _pluginManager;
        private GARRORIOPluginInfo _pluginInfo;
        /// <summary>
        /// The same instance is returned by every EndRender and CancelRender call, so RunSucceeded
        /// holds whatever the latest of those calls set.
        /// </summary>
        private GARRORIOPluginRenderResult _renderResult;
        private GARRORIOPluginPostProcessResult _postProcessResult;


        #region ILDVPluginExternal Members

        public DummyPlugin(ILDVPluginInfo thisPluginInfo, GARRORIO.Framework.Classes.GARRORIOState state)
        {
            _pluginManager = null;

            // The explicit cast throws InvalidCastException if the info is not a
            // GARRORIOPluginInfo.
            _pluginInfo = (GARRORIOPluginInfo)thisPluginInfo;
            _stateController = new GARRORIO.Domain.StateController.StateController(state);
            _renderResult = new GARRORIOPluginRenderResult();
            _postProcessResult = new GARRORIOPluginPostProcessResult();
        }

        // Special case for when called from PluginManager
        public void SetPluginManager(IWizardPluginManager pluginManager)
        {
            _pluginManager = pluginManager;
        }

        #endregion

        #region IPluginMember Members

        public GARRORIOPluginInfo PluginInfo
        {
            get { return _pluginInfo; }
            set { _pluginInfo = value; }
        }

        public GARRORIOPluginInfo PluginInfoCopyFromState
        {
            // Looks the entry up again on each read, keyed by the IdentityName of PluginInfo.
            get { return (GARRORIOPluginInfo)_stateController.ChosenPluginInfos.GetSpecificPluginInfo(PluginInfo.IdentityName); }
        }

        public virtual ISQLServer SQLServer
        {
            get { return _server; }
            set { _server = value; }
        }

        #endregion

        #region IPlugin Members

        public void StartRender()
        {
        }

        public GARRORIOPluginRenderResult EndRender()
        {
            // Validate always returns true, so EndRender always reports success.
            _renderResult.RunSucceeded = Validate();

            return _renderResult;
        }

		public GARRORIOPluginRenderResult CancelRender()
		{
			_renderResult.RunSucceeded = false;

		    // Asks the manager to cancel the transaction for the state's SQL server and data
		    // warehouse.
		    _pluginManager.CheckUpdateTransaction(_stateController.SQLServerInfo, _stateController.DataWarehouseInfo,
		                                          TransactionAction.Cancel);
		    
		    return _renderResult;
		}

        /// <summary>
        /// All cleanup and PostProcess activities takes place here
        /// </summary>
		public GARRORIOPluginPostProcessResult PostProcess()
		{
		    try
		    {
		        // If anything here threw, the exception would be collected into the result and
		        // marked as failed instead of propagating.
		        _postProcessResult.RunSucceeded = true; // Always succeeds for this plugin
		    }
		    
		    catch (Exception ex)
		    {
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
        /// Accepts every server major version.
        /// </summary>
        public bool CheckServerMajorVersion(int serverMajorVersion)
        {
            return true;
        }

        #endregion

        #region ILDVPlugin Members

        /// <summary>
        /// All four navigation methods return null and both More methods return false, so the
        /// plugin supplies no dialog pages.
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
            get { return false; }
        }

        public bool CanCancel
        {
            get { return true; }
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

        /// <summary>
        /// Both arguments are ignored, so this does not set _pluginManager.
        /// </summary>
        public void LoadConfiguration(GARRORIO.Framework.Interface.IWizardPluginManager pluginManager, GARRORIO.Interface.Common.IStateController stateController)
        {
        }
    }
}
