/*
 * Base for these wizard plugins. It holds the plugin info, a state controller built over the
 * wizard state, the plugin's dialog list with a cursor into it, and the render and post-process
 * results. The wizard pages through the dialogs with the first, next, previous and last methods,
 * which move the cursor and return the dialog under it; they throw when the cursor leaves the
 * list. Database work sits in PrepareDatawarehouse, which runs the plugin's EDV and datamart
 * config XML files in one transaction. LoadConfiguration calls it for existing warehouses and
 * PostProcess calls it for both. SetPluginManager must run before messages are sent or a render is
 * cancelled.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Common;
using GARRORIO.Framework.Interface;
using GARRORIO.Interfaces.BusinessLogic;
using GARRORIO.Interfaces.DBHelper;
using GARRORIO.Interfaces.Plugin;
using GARRORIO.Interface.Common;
using GARRORIO.Common;
using GARRORIO.Common.Exceptions;
using GARRORIO.ServiceFacade;

namespace GARRORIO.IxraVia
{
    public class TALRENIXPlugin : ILDVPlugin, IPluginTALRENIX
    {
        protected GARRORIOPluginInfo _pluginInfo;
        protected IStateController _stateController;
        /// <summary>
        /// Subclasses fill this in their constructor. If it is left empty, every dialog request
        /// throws.
        /// </summary>
        protected ArrayList _dialogs;

        IWizardPluginManager _pluginManager;

        /// <summary>
        /// -1 until GetFirstDialog or GetLastDialog positions it. GetDialog throws at -1.
        /// </summary>
        int _intCurrentDialogIndex;

        public TALRENIXPlugin(ILDVPluginInfo thisPluginInfo, GARRORIOState state)
        {
            _pluginManager = null;

            // Records the runtime type's name and namespace, so a subclass such as SLS writes its
            // own name into the plugin info.
            thisPluginInfo.ClassName = this.GetType().Name;
            thisPluginInfo.Namespace = this.GetType().Namespace;

            // The cast requires the passed info to be a GARRORIOPluginInfo.
            _pluginInfo = (GARRORIOPluginInfo)thisPluginInfo;

            // Each plugin gets its own controller over the shared wizard state.
            _stateController = new GARRORIO.Domain.StateController.StateController(state);


            _intCurrentDialogIndex = -1;

            _renderResult = new GARRORIOPluginRenderResult();
            _postProcessResult = new GARRORIOPluginPostProcessResult();
        }

        /// <summary>
        /// Passes the manager on to each dialog that implements IDialogInternal. Other dialogs are
        /// skipped.
        /// </summary>
        public virtual void SetPluginManager(GARRORIO.Framework.Interface.IWizardPluginManager pluginManager)
        {
            _pluginManager = pluginManager;

            if ((_dialogs != null) && (_dialogs.Count > 0))
            {
                foreach (ILDVDialog dialog in _dialogs)
                {
                    if (dialog is GARRORIO.Interfaces.Plugin.IDialogInternal)
                    {
                        (dialog as GARRORIO.Interfaces.Plugin.IDialogInternal).SetPluginManager(pluginManager);
                    }
                }
            }
        }

        public virtual GARRORIOPluginInfo PluginInfo
        {
            get
            {
                return _pluginInfo;
            }
            set
            {
                _pluginInfo = value;
            }
        }

        public virtual GARRORIOPluginInfo PluginInfoCopyFromState
        {
            get
            {
                // Looks the plugin up in the state's chosen plugins by identity name. It is null
                // when the state holds none.
                return (GARRORIOPluginInfo)_stateController.ChosenPluginInfos.GetSpecificPluginInfo(PluginInfo.IdentityName);
            }
        }

        private GARRORIOPluginRenderResult _renderResult;
        protected GARRORIOPluginPostProcessResult _postProcessResult;

        protected ISQLServer _server;

        public virtual ISQLServer SQLServer
        {
            get
            {
                return _server;
            }
            set
            {
                _server = value;
            }
        }

        public virtual void StartRender()
        {
        }

        public virtual bool CheckServerMajorVersion(int serverMajorVersion)
        {
            return true;
        }

        public virtual GARRORIOPluginRenderResult EndRender()
        {
            // The render succeeds only if Validate passes, which the base always does.
            _renderResult.RunSucceeded = Validate();

            return _renderResult;
        }

        public virtual GARRORIOPluginRenderResult CancelRender()
        {
            _renderResult.RunSucceeded = false;
            // Cancelling rolls back the update transaction for the state's server and warehouse.
            _pluginManager.CheckUpdateTransaction(_stateController.SQLServerInfo, _stateController.DataWarehouseInfo, TransactionAction.Rollback);

            return _renderResult;
        }

        public virtual GARRORIOPluginPostProcessResult PostProcess()
        {
            // Post-processing runs both scripts with the post-update pass.
            this.PrepareDatawarehouse(true, true, true);

            return _postProcessResult;
        }

        public virtual bool Validate()
        {
            return true;
        }

        public virtual bool ContainsHelp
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

        public virtual void Help()
        {
        }

        /// <summary>
        /// Returns the dialog at the cursor. It throws InvariantException when the cursor is below
        /// 0 or past the end.
        /// </summary>
        private ILDVDialog GetDialog()
        {
            if ((_intCurrentDialogIndex >= 0) && (_intCurrentDialogIndex <= _dialogs.Count - 1))
            {
                return (_dialogs[_intCurrentDialogIndex] as ILDVDialog);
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
            // The cursor moves only when a later dialog exists. Otherwise null is returned and the
            // cursor is unchanged.
            if (this.MoreNextDialogs())
            {
                _intCurrentDialogIndex += 1;

                return GetDialog();
            }
            else
            {
                return null;
            }
        }

        public virtual ILDVDialog GetPreviousDialog()
        {
            // Uses the same guard in reverse: at index 0, null is returned and the cursor stays.
            if (this.MorePreviousDialogs())
            {
                _intCurrentDialogIndex -= 1;

                return GetDialog();
            }
            else
            {
                return null;
            }
        }

        public virtual ILDVDialog GetLastDialog()
        {
            // With an empty list the cursor becomes -1, and GetDialog throws.
            _intCurrentDialogIndex = _dialogs.Count - 1;

            return GetDialog();
        }

        public virtual bool MoreNextDialogs()
        {
            if (_intCurrentDialogIndex >= _dialogs.Count - 1)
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
            if (_intCurrentDialogIndex == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public virtual void LoadConfiguration(GARRORIO.Framework.Interface.IWizardPluginManager pluginManager, IStateController stateController)
        {
            if (_pluginInfo.ChosenInLastWizardRun)
            {
                // Each flag is true when that database already exists, meaning it is being
                // upgraded rather than created.
                bool createNewEDV = !stateController.DataWarehouseInfo.CreateNewEDV;
                bool createNewDatamart = !stateController.DataWarehouseInfo.CreateNewDatamart;

                if (createNewEDV || createNewDatamart)
                {
                    // Only existing databases get their scripts at load time, and without the
                    // post-update pass.
                    this.PrepareDatawarehouse(createNewEDV, createNewDatamart, false);
                }
            }
        }

        protected void PluginManager_PluginMessage(int level, string message)
        {
            _pluginManager.SendMessage(level, message);
        }

        /// <summary>
        /// Marks newly created databases with their warehouse type. If at least one requested
        /// database exists, it runs the requested scripts in one named transaction, committing on
        /// success or rolling back and rethrowing on failure. If none exists, it disconnects and
        /// throws.
        /// </summary>
        protected virtual void PrepareDatawarehouse(bool executeEDVScript, bool executeDMScript, bool doPostUpdate)
        {
            ISQLServer server = ServiceLocator.DatabaseServerHelper().GetSQLServer(_stateController.DataWarehouseInfo.ServerInfo, _stateController.DataWarehouseInfo.DataWarehouseEDVName, _stateController.DataWarehouseInfo.DataWarehouseDMName);

            if (_stateController.DataWarehouseInfo.CreateNewDatamart && server.DatabaseDM != null)
            {
                server.DatabaseDM.DataWareHouseType = DataWareHouseType.DataMart;
            }

            if (_stateController.DataWarehouseInfo.CreateNewEDV && server.DatabaseEDV != null)
            {
                server.DatabaseEDV.DataWareHouseType = DataWareHouseType.EDV;
            }

            // The non-short-circuit & gives the same result as && here, because every operand is a
            // plain bool.
            if (((server.DatabaseEDV != null) & executeEDVScript) || ((server.DatabaseDM != null) & executeDMScript))
            {
                server.BeginTransaction("ChkPreUpdateCodeExist_SLS");

                try
                {
                    IConfigXMLFileDAO configXmlDAO = new ConfigXMLFileDAO();

                    configXmlDAO.Message += new MessageEvent(this.PluginManager_PluginMessage);

                    if (executeEDVScript)
                    {
                        // A plugin already in the EDV plugin list always upgrades.
                        if (_stateController.EDVPluginList.Contains(this.PluginInfo.IdentityName))
                        {
                            configXmlDAO.ExecutePluginConfigXMLFile(_pluginInfo.PluginConfigEDVXMLFileLocation, ExecutionMode.Upgrade, server.DatabaseEDV);
                        }
                        else
                        {
                            // Create applies when the EDV is new, or in a post-update run for a
                            // plugin not chosen last time. For example, PostProcess on an existing
                            // EDV for a newly chosen plugin runs Create, then PostUpdate.
                            configXmlDAO.ExecutePluginConfigXMLFile(_pluginInfo.PluginConfigEDVXMLFileLocation, _stateController.DataWarehouseInfo.CreateNewEDV || (doPostUpdate && (!_pluginInfo.ChosenInLastWizardRun)) ? ExecutionMode.Create : ExecutionMode.Upgrade, server.DatabaseEDV);
                        }
                        
                        // The PostUpdate pass runs only for an existing EDV, and only when
                        // doPostUpdate is set.
                        if (!_stateController.DataWarehouseInfo.CreateNewEDV & doPostUpdate)
                        {
                            configXmlDAO.ExecutePluginConfigXMLFile(_pluginInfo.PluginConfigEDVXMLFileLocation, ExecutionMode.PostUpdate, server.DatabaseEDV);
                        }
                    }

                    if (executeDMScript)
                    {
                        // The datamart uses the same Create or Upgrade rule without the EDV
                        // plugin-list check, followed by the same PostUpdate rule.
                        configXmlDAO.ExecutePluginConfigXMLFile(_pluginInfo.PluginConfigDMXMLFileLocation, _stateController.DataWarehouseInfo.CreateNewDatamart || (doPostUpdate && (!_pluginInfo.ChosenInLastWizardRun)) ? ExecutionMode.Create : ExecutionMode.Upgrade, server.DatabaseDM);

                        if (!_stateController.DataWarehouseInfo.CreateNewDatamart & doPostUpdate)
                        {
                            configXmlDAO.ExecutePluginConfigXMLFile(_pluginInfo.PluginConfigDMXMLFileLocation, ExecutionMode.PostUpdate, server.DatabaseDM);
                        }
                    }

                    server.CommitTransaction("ChkPreUpdateCodeExist_SLS");
                }
                catch (Exception exception)
                {
                    // Rolls back the shared transaction and rethrows to the caller, so no script's
                    // changes are kept.
                    server.RollbackTransaction("ChkPreUpdateCodeExist_SLS");
                    throw exception;
                }
            }
            else
            {
                server.Disconnect();
                throw new InvariantException("Der er ingen aktiv database");
            }

            // Disconnects after a successful commit.
            server.Disconnect();
        }
    }
}
