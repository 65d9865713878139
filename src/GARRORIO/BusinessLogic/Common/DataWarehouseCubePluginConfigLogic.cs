/*
 * Reads and writes this plugin's stored configuration for the data warehouse chosen in the wizard
 * state. SaveConfiguration and LoadConfiguration both take the EDV and datamart names from
 * stateController.DataWarehouseInfo. Each opens a server handle through SQL2000ServerHelper,
 * passes it to the plugin-config DAO and then disconnects it. Loading branches on the CreateNewEDV
 * and CreateNewDatamart flags, and only when an existing warehouse is being edited are the saved
 * settings read back. A plugin that was chosen in the last run is then added to the state's
 * chosen-plugin list.
 */
using System;
using GARRORIO.Interfaces.BusinessLogic;
using GARRORIO.Interfaces.DataAccess;
using GARRORIO.Interfaces.DBHelper;
using GARRORIO.Framework.Interface;
using GARRORIO.Interface.Common;

namespace GARRORIO.BusinessLogic.Common
{
    public partial class DataWarehouseCubePluginConfigLogic : IDataWarehouseConfigLogic
    {
        /// <summary>
        /// Data-access object that every load and save in this class goes through.
        /// </summary>
        private IDataWarehouseTALRENIXPluginConfigDAO _dataWarehouseConfigDAO;
        private IDatabaseServerDAO _databaseServerDAO;
        private IJobScheduleDAO _jobScheduleDAO;


        public DataWarehouseCubePluginConfigLogic(
            IDataWarehouseTALRENIXPluginConfigDAO dataWarehouseConfigDAO, 
            IDatabaseServerDAO databaseServerDAO,
            IJobScheduleDAO jobScheduleDAO)
        {
            _dataWarehouseConfigDAO = dataWarehouseConfigDAO;
            _databaseServerDAO = databaseServerDAO;
            _jobScheduleDAO = jobScheduleDAO;
        }

        #region IDataWarehouseConfigLogic Members

        public void SetDefaultValues(IWizardPluginManager pluginManager, ILDVPluginInfo plugininfo)
        {
        }

        public void SaveConfiguration(ILDVPluginInfo pluginInfo, IStateController stateController)
        {
            IDataWarehouseInfo DWInfo = stateController.DataWarehouseInfo;

            // A missing data warehouse is reported as a broken invariant rather than skipped,
            // since there is no database to save into.
            if (DWInfo != null)
            {
                ISQLServer server = ((IDatabaseServerHelper)new Domain.DBHelper.SQL2000ServerHelper()).GetSQLServer(DWInfo.ServerInfo,DWInfo.DataWarehouseEDVName,DWInfo.DataWarehouseDMName);
                SaveChosenPluginInfo(server,pluginInfo);
                server.Disconnect();
            }
            else
            {
                throw new GARRORIO.Common.Exceptions.InvariantException("Der er ikke valgt et datavarehus.");
            }
        }

        public void LoadConfiguration(IWizardPluginManager pluginManager, IStateController stateController, ILDVPluginInfo thisPluginInfo)
        {
            IDataWarehouseInfo DWInfo = stateController.DataWarehouseInfo;
			IChosenPluginInfos chosenPluginInfos = stateController.ChosenPluginInfos;

            // The handle is obtained outside the try, so if GetSQLServer itself throws there is no
            // handle to disconnect and the finally block does not run.
            ISQLServer server = ((IDatabaseServerHelper)new Domain.DBHelper.SQL2000ServerHelper()).GetSQLServer(DWInfo.ServerInfo, DWInfo.DataWarehouseEDVName, DWInfo.DataWarehouseDMName);
            
            try
            {
                // Flag combinations: true/true (new run) and false/true (new datamart on an
                // existing EDV) keep defaults, and false/false (editing) loads stored settings.
                // True/false, a new EDV with an existing datamart, falls through to the invariant
                // exception below.
                if (DWInfo.CreateNewEDV == true && DWInfo.CreateNewDatamart == true) // in a new wizard run
                {
                    SetDefaultValues(pluginManager, thisPluginInfo);

                }
                else if (DWInfo.CreateNewEDV == false && DWInfo.CreateNewDatamart == true) // adding datamart to existing EDV
                {
                    SetDefaultValues(pluginManager, thisPluginInfo);
                }
                else if (DWInfo.CreateNewEDV == false && DWInfo.CreateNewDatamart == false) // editing existing datawarehouse
                {
                    //Hent alt
                    thisPluginInfo = LoadSpecificPluginInfo(server, thisPluginInfo);
                    // The info returned by the DAO replaces the parameter, so the flag tested here
                    // is the stored one. Plugins that were not chosen last time are loaded but
                    // left out of the chosen list.
                    if (thisPluginInfo.ChosenInLastWizardRun)
                    {
						// Save the list of plugings that were checked in the last wizard run
						chosenPluginInfos.ChosenPluginInfosAll.Add(thisPluginInfo);
                        stateController.ChosenPluginInfos = chosenPluginInfos;
                    }
                }
                else
                {
                    throw new GARRORIO.Common.Exceptions.InvariantException("Der er ingen aktiv database");

                }
            }
            catch (Exception)
            {
                // A bare throw keeps the original stack trace, and the finally block still runs.
                throw;
            }
            finally
            {
                server.Disconnect();
            }
        }

        public void SaveEndConfiguration(ILDVPluginInfo pluginInfo, IStateController stateController)
        {
        }

        #endregion

        #region ChosenLogic Save

        private void SaveChosenPluginInfo(ISQLServer sqlServer, ILDVPluginInfo pluginInfo)
        {
            _dataWarehouseConfigDAO.SaveSpecificPluginInfo(sqlServer, pluginInfo);
        }

        #endregion

        private ILDVPluginInfo LoadSpecificPluginInfo(ISQLServer server, ILDVPluginInfo thisPluginInfo)
        {
            return _dataWarehouseConfigDAO.LoadSpecificPluginInfo(server, thisPluginInfo);
        }
    }
}
