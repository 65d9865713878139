/*
 * Loads and saves the settings of one plugin that uses a plain ChosenDataSetSourcesInfos.
 * LoadConfiguration opens a connection from the state controller's warehouse info up front and
 * releases it in a finally block, whichever branch runs. When both the EDV and the datamart exist,
 * the plugin's stored info is read and added to the chosen plugins if it was chosen in the last
 * run. Otherwise only a missing dataset-sources object is created. Saving hands the plugin info to
 * the DAO, and the end-of-run save does nothing.
 */
using System;
using GARRORIO.Common.Exceptions;
using GARRORIO.Domain;
using GARRORIO.Domain.DBHelper;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Interface;
using GARRORIO.Interface.Common;
using GARRORIO.Interfaces;
using GARRORIO.Interfaces.BusinessLogic;
using GARRORIO.Interfaces.DBHelper;
using GARRORIO.Interfaces.DataAccess;


namespace GARRORIO.BusinessLogic.Common
{
	/// <summary>
	/// Summary description for DataWarehouseSLSPluginConfigLogic.
	/// </summary>
	public class DataWarehouseSLSPluginConfigLogic : IDataWarehouseConfigLogic
	{

		private GARRORIO.Interfaces.DataAccess.IDataWarehouseTALRENIXPluginConfigDAO _dataWarehouseConfigDAO;
		private GARRORIO.Interfaces.DataAccess.IDatabaseServerDAO _databaseServerDAO;
        private GARRORIO.Interfaces.DataAccess.IJobScheduleDAO _jobScheduleDAO;
		

		public DataWarehouseSLSPluginConfigLogic(GARRORIO.Interfaces.DataAccess.IDataWarehouseTALRENIXPluginConfigDAO dataWarehouseConfigDAO, GARRORIO.Interfaces.DataAccess.IDatabaseServerDAO databaseServerDAO, GARRORIO.Interfaces.DataAccess.IJobScheduleDAO jobScheduleDAO)
		{
			_dataWarehouseConfigDAO = dataWarehouseConfigDAO;
			_databaseServerDAO = databaseServerDAO;
            _jobScheduleDAO = jobScheduleDAO;
		}

        public void SetDefaultValues(IWizardPluginManager pluginManager, ILDVPluginInfo plugininfo)
        {
            // Only fills in a missing object. Dataset sources that already exist are kept as they
            // are.
            if (plugininfo.ChosenDataSetSourcesInfos == null)
            {
                plugininfo.ChosenDataSetSourcesInfos = new ChosenDataSetSourcesInfos();
            }
        }


		public void LoadConfiguration(IWizardPluginManager pluginManager, IStateController stateController, ILDVPluginInfo thisPluginInfo)
		{
			IDataWarehouseInfo dataWarehouseInfo = stateController.DataWarehouseInfo;
			IChosenPluginInfos chosenPluginInfos = stateController.ChosenPluginInfos;

			IDatabaseServerHelper _sqlServerHelper = new SQL2000ServerHelper();

			// The connection is opened before the branch is chosen, including for branches that
			// never use it, and the finally block below closes it.
			ISQLServer server = _sqlServerHelper.GetSQLServer(dataWarehouseInfo.ServerInfo, dataWarehouseInfo.DataWarehouseEDVName, dataWarehouseInfo.DataWarehouseDMName);

			try
			{
				if (dataWarehouseInfo.CreateNewEDV && dataWarehouseInfo.CreateNewDatamart)
				{
					SetDefaultValues(pluginManager, thisPluginInfo);
				}
				else if (!dataWarehouseInfo.CreateNewEDV && dataWarehouseInfo.CreateNewDatamart)
				{					
					SetDefaultValues(pluginManager, thisPluginInfo);
				}
				else if (!dataWarehouseInfo.CreateNewEDV && !dataWarehouseInfo.CreateNewDatamart)
				{					
					// The DAO's result replaces only the local reference. The caller's variable
					// still points to the object it passed in.
					thisPluginInfo = this.LoadSpecificPluginInfo(server, thisPluginInfo);

					if (thisPluginInfo.ChosenInLastWizardRun)
					{
						chosenPluginInfos.ChosenPluginInfosAll.Add(thisPluginInfo);
						stateController.ChosenPluginInfos = chosenPluginInfos;
					}
				}
				else
				{
					throw new InvariantException("Der er ingen aktiv database");
				}
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				server.Disconnect();
			}
		}

		public void SaveConfiguration(ILDVPluginInfo pluginInfo, IStateController stateController)
		{
			IDataWarehouseInfo dataWarehouseInfo = stateController.DataWarehouseInfo;
			IDatabaseServerHelper sqlServerHelper = new SQL2000ServerHelper();
			ISQLServer sqlServer = sqlServerHelper.GetSQLServer(dataWarehouseInfo.ServerInfo, dataWarehouseInfo.DataWarehouseEDVName, dataWarehouseInfo.DataWarehouseDMName);

			if (dataWarehouseInfo != null)
			{
				// Only this plugin's info goes to the DAO.
				SaveChosenPluginInfo(sqlServer, pluginInfo);
			}
			else
			{
				throw new InvariantException("Der er ikke valgt et datavarehus.");
			}
			sqlServer.Disconnect();
		}

		public void SaveEndConfiguration(ILDVPluginInfo pluginInfo, IStateController stateController)
		{
		}


        #region Intern funktionalitet

		//SpecificPluginInfo

		private void SaveChosenPluginInfo(ISQLServer sqlServer, ILDVPluginInfo pluginInfo)
		{
			_dataWarehouseConfigDAO.SaveSpecificPluginInfo(sqlServer, pluginInfo);
		}

		private ILDVPluginInfo LoadSpecificPluginInfo(ISQLServer server, ILDVPluginInfo thisPluginInfo)
		{
			return _dataWarehouseConfigDAO.LoadSpecificPluginInfo(server, thisPluginInfo);
		}

		#endregion

		public string VersionTjek(IDataWarehouseInfo DWInfo)
		{
			throw new NotImplementedException();
		}
	}
}
