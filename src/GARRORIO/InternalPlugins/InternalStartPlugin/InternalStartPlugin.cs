/*
 * Runs a four-page start wizard and then creates and prepares the EDV and datamart databases that
 * the pages chose. All pages share one StateController built from the state passed to the
 * constructor, so the choices made on the pages are what the database steps later read. The host
 * moves through the pages with GetFirstDialog, GetNextDialog, GetPreviousDialog and GetLastDialog,
 * which keep a single index within the page list. SetPluginManager and the PluginInfo setter must
 * both run first, because navigation, CancelRender, PostProcess and LoadConfiguration use the
 * manager and the plugin info without null checks. PostProcess creates any new databases, prepares
 * them through PrepareDatawarehouse, saves the configuration, and drops the new databases again if
 * any step fails.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Interface;
using GARRORIO.Interface.Common;
using GARRORIO.Interfaces.BusinessLogic;
using GARRORIO.Interfaces.Plugin;
using GARRORIO.Common;
using GARRORIO.Common.Exceptions;
using GARRORIO.ServiceFacade;
using GARRORIO.Framework.Common;
using GARRORIO.Domain.StateController;

namespace GARRORIO.InternalPlugins.InternalStartPlugin
{
    //###########################################################################################################
    public class InternalStartPlugin : ILDVPlugin, IPluginInternal
    {
        /// <summary>
        /// Wizard pages in display order: index 0 is the first page and Count-1 is the last. Each
        /// element is cast to ILDVDialog when it is read.
        /// </summary>
        ArrayList _dialogs;
        /// <summary>
        /// One controller is shared by every page and by the database methods, so what a page
        /// writes into it is what PostProcess and PrepareDatawarehouse read.
        /// </summary>
        IStateController _stateController;
        /// <summary>
        /// Current page position. GetDialog throws if this leaves the range 0..Count-1.
        /// </summary>
        int _intCurrentDialogIndex;
        /// <summary>
        /// Null until SetPluginManager runs. Navigation, CancelRender, PostProcess and
        /// LoadConfiguration dereference it directly.
        /// </summary>
        IWizardPluginManager _pluginManager = null;
        /// <summary>
        /// Supplies the display name, identity name and the EDV/DM config XML file locations that
        /// PostProcess and PrepareDatawarehouse read, so it must be set before those run.
        /// </summary>
        GARRORIOPluginInfo _pluginInfo = null;
        /// <summary>
        /// A single result object is reused for every render call, so RunSucceeded always reflects
        /// the most recent EndRender or CancelRender.
        /// </summary>
        private GARRORIOPluginRenderResult _renderResult;
        /// <summary>
        /// A single object is reused across PostProcess calls, so its Exceptions list keeps growing
        /// if PostProcess is called more than once.
        /// </summary>
        private GARRORIOPluginPostProcessResult _postProcessResult;

        ISQLServer _server;
        
        //############################################################################################################
        public InternalStartPlugin(GARRORIOState state)
        {
           // Every page gets this same controller instance, which is how the pages share their
           // selections.
           _stateController = new StateController(state);

            // The order of the Add calls fixes the page order that the navigation methods walk
            // through.
            _dialogs = new System.Collections.ArrayList();
            _dialogs.Add(new WelcomeDialog(_stateController));
            _dialogs.Add(new MainSQLServerDialog(_stateController));
            _dialogs.Add(new ChooseDataWarehouseDialog(_stateController));
            _dialogs.Add(new ChoosePluginsDialog(_stateController));
            _intCurrentDialogIndex = 0;
            _renderResult = new GARRORIOPluginRenderResult();
            _postProcessResult = new GARRORIOPluginPostProcessResult();
        }

        //############################################################################################################
        ILDVDialog GetDialog()
        {
            // This is the same as 0 <= index < Count. With four pages, the valid indexes are 0 to
            // 3.
            if (_intCurrentDialogIndex >= 0 && _intCurrentDialogIndex <= _dialogs.Count-1)
                return _dialogs[_intCurrentDialogIndex] as ILDVDialog;
            else
                throw new InvariantException("Index _intCurrentDialogIndex out of range.");
        }

        //############################################################################################################
        #region ILDVPlugin Members

        //############################################################################################################
        public GARRORIOPluginInfo PluginInfo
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

      
        //############################################################################################################
        public GARRORIOPluginInfo PluginInfoCopyFromState
        {
            get
            {
                throw new System.NotImplementedException();
            }
        }

      
        //############################################################################################################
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

      
        //############################################################################################################
        public void StartRender()
        {
        }

      
        //############################################################################################################
        public GARRORIOPluginRenderResult EndRender()
        {
            // Validate always returns true, so EndRender always reports success.
            _renderResult.RunSucceeded = Validate();
            return _renderResult;
        }

      
        //############################################################################################################
        public GARRORIOPluginRenderResult CancelRender()
        {
            // Cancelling reports failure and asks the plugin manager to roll back its update
            // transaction for the chosen server and data warehouse.
            _renderResult.RunSucceeded = false;
            _pluginManager.CheckUpdateTransaction(_stateController.SQLServerInfo, _stateController.DataWarehouseInfo, GARRORIO.Common.TransactionAction.Rollback);
            return _renderResult;
        }

      
        //############################################################################################################
        public GARRORIOPluginPostProcessResult PostProcess()
        {
            // _pluginInfo and _pluginManager must already be set, otherwise the very first line
            // throws before the try block and no clean-up runs.
            _pluginManager.SendMessage((int)MessageType.Info, _pluginInfo.DisplayName + "::Postprocess " + DateTime.Now.ToString());
            IDatabaseServerLogic Logic = ServiceLocator.DatabaseServerLogicInternal();
            IDataWarehouseConfigLogic pluginLogic = ServiceLocator.DataWarehouseInternalPluginConfigLogic();
            try
            {
                // A new EDV database is created only when the wizard flagged it as new. An
                // existing database is only prepared further down.
                if (_stateController.DataWarehouseInfo.CreateNewEDV)
                {
                    _pluginManager.SendMessage((int)MessageType.Info, "Opretter EDV:" + _stateController.DataWarehouseInfo.DataWarehouseEDVName);
                    try
                    {
                        Logic.CreateDatabase(_stateController.DataWarehouseInfo.CreateEDVInfo, _stateController.SQLServerInfo);
                    }
                    catch (SQLException e)
                    {
                        // Walks down to the innermost exception, because the server's message text
                        // sits at the bottom of the chain. It is matched there, as the inline note
                        // says, to report a disk-full cause to the user.
                        Exception inner = e;
                        while (inner.InnerException != null)
                            inner = inner.InnerException;
                        if (inner.Message.IndexOf("MODIFY FILE encountered operating system error 112") > -1)//disk full
                        {
                            ExceptionLogging.Log(e);
                            _pluginManager.SendMessage((int)MessageType.Error, "Der opstod en fejl under oprettelse af EDV databasen " + _stateController.DataWarehouseInfo.DataWarehouseEDVName + ", dette skyldes manglende diskplads.");
                        }
                        // Rethrown whether or not the disk-full text matched, so the outer catch
                        // still runs the clean-up.
                        throw e;
                    }
                }

                // Runs after the EDV step, so a failure here can leave a freshly created EDV
                // behind, which the catch below handles.
                if (_stateController.DataWarehouseInfo.CreateNewDatamart)
                {
                    _pluginManager.SendMessage((int)MessageType.Info, "Opretter Datamart:" + _stateController.DataWarehouseInfo.DataWarehouseDMName);
                    try
                    {
                        Logic.CreateDatabase(_stateController.DataWarehouseInfo.CreateDatamartInfo, _stateController.SQLServerInfo);
                    }
                    catch (SQLException e)
                    {
                        // When a new EDV was created in this run and now exists, it is dropped
                        // right away before the disk-full check. The outer catch checks existence
                        // again, so it does not drop it a second time.
                        ISQLServer sqlDMExist = ServiceLocator.DatabaseServerHelper().GetSQLServer(_stateController.SQLServerInfo, true);
                        if (_stateController.DataWarehouseInfo.CreateNewEDV && sqlDMExist.DatabaseNameExists(_stateController.DataWarehouseInfo.DataWarehouseEDVName))
                            Logic.KillDatabase(_stateController.SQLServerInfo, _stateController.DataWarehouseInfo.DataWarehouseEDVName);
                        Exception inner = e;
                        while (inner.InnerException != null)
                            inner = inner.InnerException;
                        if (inner.Message.IndexOf("MODIFY FILE encountered operating system error 112") > -1)//disk full
                        {
                            ExceptionLogging.Log(e);
                            _pluginManager.SendMessage((int)MessageType.Error, "Der opstod en fejl under oprettelse af Datamart databasen " + _stateController.DataWarehouseInfo.DataWarehouseDMName + ", dette skyldes manglende diskplads.");		
                        }
                        throw e;
                    }
                }
                // Passes true for both scripts and for post-update. PrepareDatawarehouse then
                // chooses between full-create and structure-only modes from the CreateNew flags.
                PrepareDatawarehouse(true,true, true);
                // gem constanterne hvis de er ændret i wizarden.
                _pluginManager.SendMessage((int)MessageType.Info, "Gemmer plugin opsætningen");
                // Runs only if the databases were prepared without error. Any exception above
                // skips the save and goes straight to the clean-up.
                pluginLogic.SaveConfiguration(_pluginInfo, _stateController);

                _pluginManager.SendMessage((int)MessageType.Info, _pluginInfo.DisplayName + "::Postprocess færdig " + DateTime.Now.ToString());
                _postProcessResult.RunSucceeded = true;
            }
            catch (Exception e)
            {
                //ret tilbage til starten, sletning ded oprettede.
                ISQLServer sqlEDVExist = ServiceLocator.DatabaseServerHelper().GetSQLServer(_stateController.SQLServerInfo, true);
                // Gets a fresh server object and drops each database that was flagged as new and
                // now exists by name. Databases the user picked as existing are never dropped,
                // because only the CreateNew flags allow a drop.
                if (_stateController.DataWarehouseInfo.CreateNewEDV && sqlEDVExist.DatabaseNameExists(_stateController.DataWarehouseInfo.DataWarehouseEDVName))
                    Logic.KillDatabase(_stateController.SQLServerInfo, _stateController.DataWarehouseInfo.DataWarehouseEDVName);
                if (_stateController.DataWarehouseInfo.CreateNewDatamart && sqlEDVExist.DatabaseNameExists(_stateController.DataWarehouseInfo.DataWarehouseDMName))
                    Logic.KillDatabase(_stateController.SQLServerInfo, _stateController.DataWarehouseInfo.DataWarehouseDMName);

                // The failure is recorded in the result rather than thrown, so callers must check
                // RunSucceeded and Exceptions.
                _postProcessResult.Exceptions.Add(e);
                _postProcessResult.RunSucceeded = false;
            }
            return _postProcessResult;
        }
    
        //############################################################################################################
        public bool Validate()
        {
            // No validation is done: the method always returns true.
            return true;
        }

      
        //############################################################################################################
        public bool CheckServerMajorVersion(int serverMajorVersion)
        {
            // Every server major version is accepted.
            return true;
        }

      
        //############################################################################################################
        public ILDVDialog GetFirstDialog()
        {
            // Resets to the first page and hides the plugin mode each time.
            _intCurrentDialogIndex = 0;
            _pluginManager.PluginModeVisible = false;
            return GetDialog();
        }

      
        //############################################################################################################
        public ILDVDialog GetNextDialog()
        {
            // At the last page this returns null and leaves the index unchanged.
            if (MoreNextDialogs())
            {
                _intCurrentDialogIndex++;
                _pluginManager.PluginModeVisible = false;
                return GetDialog();
            }
            else
                return null;
        }

      
        //############################################################################################################
        public ILDVDialog GetPreviousDialog()
        {
            if (MorePreviousDialogs())
            {
                _intCurrentDialogIndex--;
                // PluginModeVisible is cleared only when the wizard steps back onto the first
                // page. Other backward steps leave it unchanged.
                if (_intCurrentDialogIndex == 0)
                    _pluginManager.PluginModeVisible = false;
                return GetDialog();
            }
            else
                return null;

        }

      
        //############################################################################################################
        public ILDVDialog GetLastDialog()
        {
            // Jumps straight to the last page without changing PluginModeVisible.
            _intCurrentDialogIndex = _dialogs.Count - 1 ;
            return GetDialog();
        }

      
        //############################################################################################################
        public bool ContainsHelp
        {
            get
            {
                return false;
            }
        }

      
        //############################################################################################################
        public bool CanCancel
        {
            get
            {
                return true;
            }
        }

      
        //############################################################################################################
        public void Help()
        {
            //Overwrite on plugins form
        }

      
        //############################################################################################################
        public bool MoreNextDialogs()
        {
            // With four pages, index 3 returns false and indexes 0 to 2 return true.
            if (_intCurrentDialogIndex >= _dialogs.Count - 1)
                return false;
            else
                return true;
        }

      
        //############################################################################################################
        public bool MorePreviousDialogs()
        {
            // Only index 0 has no previous page. The index is never negative, because only
            // GetPreviousDialog decrements it and that is guarded by this check.
            if (_intCurrentDialogIndex == 0)
                return false;
            else
                return true;
        }
         
      
        //############################################################################################################
        public void SetPluginManager(IWizardPluginManager pluginManager)
        {
            // The manager is stored for the plugin and passed on only to pages that implement
            // IDialogInternal. Other pages are skipped.
            _pluginManager = pluginManager;
            foreach (ILDVDialog Dialog in _dialogs)
            {
                if (Dialog is IDialogInternal)
                    (Dialog as IDialogInternal).SetPluginManager(pluginManager);
            }
        }

        #endregion

        #region IPlugin Members

        //############################################################################################################
        public void LoadConfiguration(IWizardPluginManager pluginManager, IStateController stateController)
        {
            IDataWarehouseConfigLogic configLogic = ServiceLocator.DataWarehouseInternalPluginConfigLogic();
            // Scripts run here only for databases that already exist; databases flagged as new are
            // prepared in PostProcess instead. For example, CreateNewEDV true and
            // CreateNewDatamart false means only the DM script runs.
            bool executeEDvScript = stateController.DataWarehouseInfo.CreateNewEDV ? false : true;
            bool executeDMScript = stateController.DataWarehouseInfo.CreateNewDatamart ? false : true;
            // When an automation config is present and says this plugin is not post-processed,
            // both scripts are skipped. With no automation config, the two flags above stand.
            if ((_pluginManager.AutomationConfig != null && !_pluginManager.AutomationConfig.PostProcessPlugin(_pluginInfo.IdentityName)))
            {
                executeEDvScript = false;
                executeDMScript = false;
            }

            // The call is skipped when both flags are false, because PrepareDatawarehouse would
            // then fail its active-database check and throw.
            if (executeEDvScript || executeDMScript)
                PrepareDatawarehouse(executeEDvScript, executeDMScript, false);

            // The configuration is loaded whether or not any script ran.
            configLogic.LoadConfiguration(pluginManager, _stateController, _pluginInfo);
        }

        //############################################################################################################
        void PluginManager_PluginMessage(int level, string message)
        {
            // Forwards the config DAO's progress messages to the plugin manager. It is attached to
            // the DAO's Message event in PrepareDatawarehouse.
            _pluginManager.SendMessage(level, message);
        }

        //############################################################################################################
        private static string EscapeIdentifier(string name)
        {
            // Doubles each closing bracket so the name stays inside the [ ] quoting of the
            // owner-change call. For example, a]b becomes a]]b. Null is passed through unchanged.
            return name == null ? null : name.Replace("]", "]]");
        }

        //############################################################################################################
        /// <summary>
        /// Metoden kaldes fra postprocess og loadconfiguration.
        /// Der eksekveres de nødvendige DMstruktur scripts via config filen.
        /// </summary>
        private void PrepareDatawarehouse(bool executeEDVScript, bool executeDMScript, bool doPostUpdate)
        {
            //Databob til den eksekverende server.
            ISQLServer sqlDB = ServiceLocator.DatabaseServerHelper().GetSQLServer(_stateController.DataWarehouseInfo.ServerInfo, executeEDVScript?_stateController.DataWarehouseInfo.DataWarehouseEDVName: _stateController.DataWarehouseInfo.SelectedEDVName,
                                                                                                                                executeDMScript ? _stateController.DataWarehouseInfo.DataWarehouseDMName : _stateController.DataWarehouseInfo.SelectedDatamartName);
            // sqlDB was opened with the new EDV and datamart names when the matching script runs,
            // and with the user-selected names otherwise. Databases flagged as new are tagged here
            // with their warehouse type.
            if (_stateController.DataWarehouseInfo.CreateNewDatamart && sqlDB.DatabaseDM != null)
                sqlDB.DatabaseDM.DataWareHouseType = DataWareHouseType.DataMart;
            if (_stateController.DataWarehouseInfo.CreateNewEDV && sqlDB.DatabaseEDV != null)
                sqlDB.DatabaseEDV.DataWareHouseType = DataWareHouseType.EDV;

            // Throws unless at least one requested script has a database to run against. For
            // example, if EDV is requested but DatabaseEDV is null and DM is not requested, it
            // disconnects and throws. The connection is closed before the throw.
            if (!(sqlDB.DatabaseEDV != null & executeEDVScript || sqlDB.DatabaseDM != null & executeDMScript))
            {
                sqlDB.Disconnect();
                throw new InvariantException("Der er ingen aktiv database");
            }

            //Eksekvering af basics scriptet der sætter opset i newdatawarehouse

            try
            {
                // The owner change and the option script run before the transaction is opened
                // below, so a later rollback does not undo them.
                if (executeEDVScript)
                {
                    //Sæt database ejeren
                    sqlDB.DatabaseEDV.ExecuteImmediate("EXEC [" + EscapeIdentifier(sqlDB.DatabaseEDV.Name) + "].[sys].[sp_changedbowner] 'sa'");
                    sqlDB.DatabaseEDV.ExecuteImmediate(Const.SQL_SET_DATABASE_OPTION_SCRIPT); 
                }
                if (executeDMScript)
                {
                    //sæt database ejeren
                    sqlDB.DatabaseDM.ExecuteImmediate("EXEC [" + EscapeIdentifier(sqlDB.DatabaseDM.Name) + "].[sys].[sp_changedbowner] 'sa'");
                    sqlDB.DatabaseDM.ExecuteImmediate(Const.SQL_SET_DATABASE_OPTION_SCRIPT);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            // The same transaction name must be passed to the commit and rollback calls below.
            sqlDB.BeginTransaction("ChkPreUpdateCodeExist_Internal");
            try
            {
                //Oprettes data vareshus strukturen (hkp edv/hkm)
                IConfigXMLFileDAO pluginDAO = new ConfigXMLFileDAO();

                // The handler is attached before any XML file runs, so all DAO messages reach the
                // plugin manager.
                pluginDAO.Message += new MessageEvent(PluginManager_PluginMessage);
                if (executeEDVScript)
                {
                    // A new EDV runs in full-create mode and an existing one in structure-only
                    // mode. The post-update pass runs only for an existing EDV, and only when
                    // doPostUpdate is true, which PostProcess passes and LoadConfiguration does
                    // not.
                    pluginDAO.ExecutePluginConfigXMLFile(_pluginInfo.PluginConfigEDVXMLFileLocation, _stateController.DataWarehouseInfo.CreateNewEDV? ExecutionMode.CreateNewEDV : ExecutionMode.CreateOnlyEDVStruc, sqlDB.DatabaseEDV);
                    if (!_stateController.DataWarehouseInfo.CreateNewEDV & doPostUpdate)
                        pluginDAO.ExecutePluginConfigXMLFile(_pluginInfo.PluginConfigEDVXMLFileLocation, ExecutionMode.PostUpdateEDV, sqlDB.DatabaseEDV);
                }
                if (executeDMScript)
                {
                    // Same rule as for the EDV: full create for a new datamart, structure only for
                    // an existing one, and the post-update pass only for an existing datamart when
                    // doPostUpdate is true.
                    pluginDAO.ExecutePluginConfigXMLFile(_pluginInfo.PluginConfigDMXMLFileLocation, _stateController.DataWarehouseInfo.CreateNewDatamart? ExecutionMode.CreateNewDatamart : ExecutionMode.CreateOnlyDatamartStruc, sqlDB.DatabaseDM);
                    if (!_stateController.DataWarehouseInfo.CreateNewDatamart & doPostUpdate)
                        pluginDAO.ExecutePluginConfigXMLFile(_pluginInfo.PluginConfigDMXMLFileLocation, ExecutionMode.PostUpdateDatamart, sqlDB.DatabaseDM);
                }

                // Only for a new datamart, each database records the other's name through the
                // #DatavarehusNavn# placeholder. This reads DatabaseEDV.Name, so an EDV database
                // must also be open.
                if (sqlDB.DatabaseDM != null && executeDMScript && _stateController.DataWarehouseInfo.CreateNewDatamart) // addering til PlugIn_Metadata_Specialeller
                {
                    string sqlScript = Const.SQL_DM_GEM_DATAVAREHUS_MAPPING;
                    sqlScript = Functions.AddSQLParameter(sqlScript, "#DatavarehusNavn#", sqlDB.DatabaseEDV.Name);
                    sqlDB.DatabaseDM.ExecuteImmediate(sqlScript);
                    // est. datovarehusmapping i edv
                    sqlScript = Const.SQL_EDV_GEM_DATAVAREHUS_MAPPING;
                    sqlScript = Functions.AddSQLParameter(sqlScript, "#DatavarehusNavn#", sqlDB.DatabaseDM.Name);
                    sqlDB.DatabaseEDV.ExecuteImmediate(sqlScript);
                }

                // The XML scripts and the mapping inserts are committed together only if all of
                // them succeeded.
                sqlDB.CommitTransaction("ChkPreUpdateCodeExist_Internal");
            }
            catch (Exception e)
            {
                // Rolls back the named transaction and rethrows, so PostProcess's catch can drop
                // any newly created databases.
                sqlDB.RollbackTransaction("ChkPreUpdateCodeExist_Internal");
                throw e;
            }
            sqlDB.Disconnect();

        }

        #endregion
    }
}
