/*
 * Base class for a wizard plugin. It holds the plugin's dialogs, walked with a cursor index, and
 * its render and post-process results. It also runs the plugin's config XML scripts against the
 * EDV and DM databases inside one transaction. The constructor wraps the given state in a
 * StateController that every later lookup reads from. EndRender reports success from Validate.
 * PostProcess refreshes the plugin info and runs every script pass, while LoadConfiguration runs
 * scripts only for existing databases. SQLServer and SetPluginManager must be set before scripts
 * run, because PrepareDatawarehouse uses the server and forwards DAO messages to the manager.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Common;
using GARRORIO.Framework.Interface;
using GARRORIO.Common.Exceptions;

namespace DallaVel
{
    /// <summary>
    /// Derived plugins fill _dialogs and may override Validate, render hooks and
    /// PrepareDatawarehouse, while the navigation and transaction logic here stays shared.
    /// </summary>
    public abstract class CALDALIA_Plugin : ILDVStatePlugin
    {
        protected GARRORIOPluginInfo _pluginInfo;
        /// <summary>
        /// One instance is reused, so EndRender and CancelRender both return the same object and
        /// only change its RunSucceeded flag.
        /// </summary>
        private readonly GARRORIOPluginRenderResult _renderResult;
        protected GARRORIOPluginPostProcessResult _postProcessResult;
        private GARRORIOState _state;
        protected ArrayList _dialogs;
        /// <summary>
        /// Cursor into _dialogs, starting at 0. The Get*Dialog methods move it, and GetDialog reads
        /// it.
        /// </summary>
        private int _intCurrentDialogIndex = 0;
        protected ISQLServer _SQLserver;
        protected StateController _stateController;
        protected IWizardPluginManager _pluginManager;


        public CALDALIA_Plugin(GARRORIOPluginInfo thisPluginInfo, GARRORIOState state)
        {
            this._pluginInfo = thisPluginInfo;
            this._renderResult = new GARRORIOPluginRenderResult();
            this._postProcessResult = new GARRORIOPluginPostProcessResult();
            this._state = state;
            // The controller wraps the same state object, so changes made through it are visible
            // to anything else holding that state.
            this._stateController = new StateController(state); 
           this._dialogs = new ArrayList();
        }    

        #region Methods

        // The following methods is implementations of the ILDVPlugin and ILDVStatePlugin interface.
        #region SQLServer
        public virtual ISQLServer SQLServer
        {
            get
            {
                return this._SQLserver;
            }
            set
            {
                this._SQLserver = value;
            }
        }

        public virtual bool CheckServerMajorVersion(int serverMajorVersion)
        {
            return true;
        }
        #endregion

        #region Render        
        public virtual void StartRender()
        {
        }

        public virtual GARRORIOPluginRenderResult EndRender()
        {
            // The base Validate returns true, so a render succeeds unless a derived class
            // overrides Validate.
            _renderResult.RunSucceeded = this.Validate();
            return _renderResult;
        }

        public virtual GARRORIOPluginRenderResult CancelRender()
        {
            _renderResult.RunSucceeded = false;
            return this._renderResult;
        }
        #endregion

        #region PostProcess      

        //This is where scripts are added to the database for EDV and DM
        //This code is executed repeatedly and will always run if DM or EDV are new
        public virtual GARRORIOPluginPostProcessResult PostProcess()
        {
			// Re-frehing the pluginInfo from the state controler.
            this._pluginInfo = (GARRORIOPluginInfo)this._stateController.ChosenPluginInfos.GetSpecificPluginInfo(this._pluginInfo.IdentityName);

            // All three flags are true, so both scripts run and an Update pass follows for each
            // database that is not new. The preceding refresh matters because PrepareDatawarehouse
            // reads the config paths and ChosenInLastWizardRun from _pluginInfo.
            PrepareDatawarehouse(true, true, true);

            this._postProcessResult.RunSucceeded = true;
            return _postProcessResult;
        }
        #endregion
       
        public virtual bool Validate()
        {
            return true;
        }

        public ILDVDialog GetDialog()
        {
            // The valid range is 0 to Count-1. With an empty list the upper bound is -1, so every
            // call falls through to the exception.
            if ((_intCurrentDialogIndex >= 0) && (_intCurrentDialogIndex <= _dialogs.Count - 1))
            {
                return _dialogs[_intCurrentDialogIndex] as ILDVDialog;
            }

            throw new Exception("Index _intCurrentDialogIndex out of range.");
        }

        public virtual ILDVDialog GetFirstDialog()
        {
            _intCurrentDialogIndex = 0;
            return GetDialog();
        }

        public virtual ILDVDialog GetNextDialog()
        {

            if (this.MoreNextDialogs())
            {
                _intCurrentDialogIndex++;
                return GetDialog();
            }
            else
            {
                return null;
            }
        }

        public virtual ILDVDialog GetPreviousDialog()
        {
            if (this.MorePreviousDialogs())
            {
                _intCurrentDialogIndex--;
                return GetDialog();
            }
            else
            {
                return null;
            }
        }

        public virtual ILDVDialog GetLastDialog()
        {
            // With 3 dialogs the index becomes 2. With none it becomes -1, and GetDialog then
            // throws.
            _intCurrentDialogIndex = _dialogs.Count-1;
            return GetDialog();
        }

        public virtual bool MoreNextDialogs()
        {
            // With 3 dialogs, an index of 2 returns false and an index of 1 returns true. An empty
            // list gives 0 >= -1, so it returns false.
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
            // Only index 0 counts as the first dialog.
            if (_intCurrentDialogIndex == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        #region PluginMethods
        public virtual GARRORIOPluginInfo PluginInfo
        {
            get
            {
                return this._pluginInfo;
            }
            set
            {
                this._pluginInfo = value;
            }
        }

        public virtual GARRORIOPluginInfo PluginInfoCopyFromState
        {
            get
            {

                // Reads a fresh copy from the state controller on each access, unlike PluginInfo,
                // which returns the cached field.
                return (GARRORIOPluginInfo)this._stateController.ChosenPluginInfos.GetSpecificPluginInfo(this.PluginInfo.IdentityName); ;
            }
        }

        public virtual void Help()
        {
        }

        public virtual bool ContainsHelp
        {
            get
            {
                return false;
            }
        }

        public virtual bool CanCancel
        {
            get
            {
                return true;
            }
        }
        #endregion

        #region PluginManager
        public virtual void SetPluginManager(IWizardPluginManager pluginManager)
        {
            this._pluginManager = pluginManager;
        }

        /// <summary>
        /// Used as the ConfigXMLFileDAO Message handler, so _pluginManager must be set through
        /// SetPluginManager before any script runs.
        /// </summary>
        protected void PluginManager_PluginMessage(int level, string message)
        {
            _pluginManager.SendMessage(level, message);
        }

        /// <summary>
        /// Message levels for PluginManager_PluginMessage, as MessageType's (an error is only
        /// reported; it does not end the wizard as level -1 does).
        /// </summary>
        public enum UserMessageTypeEnum
        {
            /// <summary>
            /// Each member takes the numeric value of the matching MessageType, so it can be cast
            /// and passed as the level argument.
            /// </summary>
            Information = MessageType.Info,
            Error = MessageType.Error
        }
        #endregion
        #endregion

        #region Helper Methods
        public virtual void LoadConfiguration()
        {
            // Plugins not chosen in the last wizard run do nothing here.
            if (_pluginInfo.ChosenInLastWizardRun)
            {
                // A script runs only for a database that already exists. A database being created
                // new gets its scripts from PostProcess instead.
                Boolean doExecuteEDV = !this._stateController.DataWarehouseInfo.CreateNewEDV;
                Boolean doExecuteDM = !this._stateController.DataWarehouseInfo.CreateNewDatamart;

                //always chosen plugin should always run this PostProcess (hack)
                if (_pluginInfo.IdentityName == "SSAS Cube")
                {
                    // Changes the cached _pluginInfo only, and only when the identity name matches
                    // exactly.
                    _pluginInfo.AlwaysChosen = true;
                }

                // doPostUpdate is false here, so this path never runs an Update pass. If both
                // databases are new, nothing runs.
                if (doExecuteEDV || doExecuteDM) // No need to execute if it's all new anyway
                {
                    PrepareDatawarehouse(doExecuteEDV, doExecuteDM, false);
                }
            }
        }

        /// <summary>
        /// Runs only when both config paths end in "xml". Both checks clamp the start index at zero,
        /// so a path shorter than four characters is skipped.
        /// </summary>
        protected virtual void PrepareDatawarehouse(Boolean executeEDVScript, Boolean executeDMScript, Boolean doPostUpdate)
        {
            //only run if a plugin xml file for config.
            if (_pluginInfo.PluginConfigDMXMLFileLocation != null && _pluginInfo.PluginConfigDMXMLFileLocation.IndexOf("xml", Math.Max(0, _pluginInfo.PluginConfigDMXMLFileLocation.Length - 4)) > -1
                && _pluginInfo.PluginConfigEDVXMLFileLocation != null && _pluginInfo.PluginConfigEDVXMLFileLocation.IndexOf("xml", Math.Max(0, _pluginInfo.PluginConfigEDVXMLFileLocation.Length - 4)) > -1)
            {
                // This is the server assigned through the SQLServer property; it is dereferenced
                // without a check.
                ISQLServer dbServer = _SQLserver;

                // Each requested script needs its database to be present. For example,
                // executeEDVScript true with DatabaseEDV null and executeDMScript false goes to
                // the else branch and throws.
                if (((dbServer.DatabaseEDV != null) & executeEDVScript) || ((dbServer.DatabaseDM != null) & executeDMScript))
                {
                    // The same transaction name is used for begin, commit and rollback, so all
                    // script passes in this call succeed or roll back together.
                    dbServer.BeginTransaction("ChkPreUpdateCodeExist_CALDALIA");

                    try
                    {
                        IConfigXMLFileDAO XML = new ConfigXMLFileDAO();
                        // Subscribing forwards every message the DAO raises to the plugin manager
                        // through PluginManager_PluginMessage.
                        XML.Message += new MessageEvent(this.PluginManager_PluginMessage);

                        if (executeEDVScript)
                        {
                            // A plugin already listed for the EDV only reruns the InvariantAlways
                            // section. Otherwise InvariantFirstTime is used when the EDV is new or
                            // when a post-update runs for a plugin not chosen last time.
                            if (_stateController.EDVPluginList.Contains(PluginInfo.IdentityName))
                            {
                                //Existing EDV, don't change settings, just run the script
                                XML.ExecutePluginConfigXMLFile(_pluginInfo.PluginConfigEDVXMLFileLocation, ExecutionMode.InvariantAlways, dbServer.DatabaseEDV);
                            }
                            else
                            {
                                //New EDV, create new settings, do the update if required
                                XML.ExecutePluginConfigXMLFile(_pluginInfo.PluginConfigEDVXMLFileLocation, (_stateController.DataWarehouseInfo.CreateNewEDV || (doPostUpdate && !this._pluginInfo.ChosenInLastWizardRun)) ? ExecutionMode.InvariantFirstTime : ExecutionMode.InvariantAlways, dbServer.DatabaseEDV);
                            }

                            // An Update pass runs only for an existing EDV when doPostUpdate is
                            // set, which means only through PostProcess.
                            if (!_stateController.DataWarehouseInfo.CreateNewEDV && doPostUpdate)
                            {
                                //existing EDV and updates required
                                XML.ExecutePluginConfigXMLFile(_pluginInfo.PluginConfigEDVXMLFileLocation, ExecutionMode.Update, dbServer.DatabaseEDV);
                            }
                        }

                        // The DM has no plugin-list check. For example, PostProcess on an existing
                        // DM for a newly chosen plugin runs InvariantFirstTime and then Update.
                        if (executeDMScript)
                        {
                            //New DM, create new settings, do the update if required
                            XML.ExecutePluginConfigXMLFile(_pluginInfo.PluginConfigDMXMLFileLocation, (_stateController.DataWarehouseInfo.CreateNewDatamart || (doPostUpdate && !this._pluginInfo.ChosenInLastWizardRun)) ? ExecutionMode.InvariantFirstTime : ExecutionMode.InvariantAlways, dbServer.DatabaseDM);

                            // Same rule as for the EDV: the Update pass runs only when the DM
                            // already exists and the call came from PostProcess.
                            if (!_stateController.DataWarehouseInfo.CreateNewDatamart && doPostUpdate)
                            {
                                //existing DM and updates required
                                XML.ExecutePluginConfigXMLFile(_pluginInfo.PluginConfigDMXMLFileLocation, ExecutionMode.Update, dbServer.DatabaseDM);
                            }
                        }

                        //always BEGIN and COMMIT within the same invocation

                        dbServer.CommitTransaction("ChkPreUpdateCodeExist_CALDALIA");
                    }
                    catch (Exception ex)
                    {
                        // Any failure in either database's scripts rolls back the whole
                        // transaction. The original exception becomes the inner exception of the
                        // SQLException.
                        dbServer.RollbackTransaction("ChkPreUpdateCodeExist_CALDALIA");
                        throw new SQLException("Fejl i ChkPreUpdateCodeExist_CALDALIA transaktionen", ex);
                    }
                }
                else
                {
                    // Reached when no requested database is available. The server is disconnected
                    // before the exception is thrown.
                    dbServer.Disconnect();
                    throw new SQLException("Ingen aktiv database");
                }
            }
        }

        #endregion
    }
}
