/*
 * Handles the warehouse-wide part of wizard configuration: it saves every plugin's settings, saves
 * the EDV and DM job schedules at the end of a run, and loads schedules, chosen users and plugin
 * settings back into the state controller. Each public method builds its own ISQLServer from
 * stateController.DataWarehouseInfo through a SQL2000ServerHelper, hands it to the DAOs and then
 * disconnects it. The injected config and job-schedule DAOs do the reads and writes, and the
 * private methods only pass calls on to them. SaveEndConfiguration stores the job ids that the DAO
 * returns on the schedule objects held by the state controller.
 */
using System;
using System.Threading;
using GARRORIO.Common.Exceptions;
using GARRORIO.Domain;
using GARRORIO.Domain.DBHelper;
using GARRORIO.Framework.Interface;
using GARRORIO.Interfaces;
using GARRORIO.Interfaces.BusinessLogic;
using GARRORIO.Interfaces.DataAccess;
using GARRORIO.Interfaces.DBHelper;
using GARRORIO.Interface.Common;
using GARRORIO.Interfaces.Info.JobSchedule;

namespace GARRORIO.BusinessLogic.Common
{
	/// <summary>
	/// Summary description for DataWarehouseInternalPluginConfigLogic.
	/// </summary>
	/// 
	public class DataWarehouseInternalPluginConfigLogic : IDataWarehouseConfigLogic
	{

		/// <summary>
		/// Reads and writes all plugin infos and the chosen users for the whole warehouse, instead
		/// of a single plugin's settings.
		/// </summary>
		private GARRORIO.Interfaces.DataAccess.IDataWarehouseInternalConfigDAO _dataWarehouseConfigDAO;
		private GARRORIO.Interfaces.DataAccess.IDatabaseServerDAO _databaseServerDAO;
		/// <summary>
		/// Saves and loads the EDV and DM job schedules. Its save calls return the job id that is
		/// stored back on each schedule.
		/// </summary>
		private GARRORIO.Interfaces.DataAccess.IJobScheduleDAO _jobScheduleDAO;

		public DataWarehouseInternalPluginConfigLogic(GARRORIO.Interfaces.DataAccess.IDataWarehouseInternalConfigDAO dataWarehouseConfigDAO, GARRORIO.Interfaces.DataAccess.IDatabaseServerDAO databaseServerDAO, GARRORIO.Interfaces.DataAccess.IJobScheduleDAO jobScheduleDAO)
		{
			_dataWarehouseConfigDAO = dataWarehouseConfigDAO;
			_databaseServerDAO = databaseServerDAO;
			_jobScheduleDAO = jobScheduleDAO;
		}

		public void SaveConfiguration(ILDVPluginInfo pluginInfo, IStateController stateController)
		{
			IDataWarehouseInfo dataWarehouseInfo = stateController.DataWarehouseInfo;
			IDatabaseServerHelper sqlServerHelper = new SQL2000ServerHelper();
			// DatabaseDM can come back null here. The loop below keeps asking for the datamart by
			// name until it appears.
			ISQLServer sqlServer = sqlServerHelper.GetSQLServer(dataWarehouseInfo.ServerInfo, dataWarehouseInfo.DataWarehouseEDVName, dataWarehouseInfo.DataWarehouseDMName);

			int count = 0;
			// Makes at most 25 attempts with a 10-second pause before each one. Waiting for the
			// datamart can therefore take up to 250 seconds, about four minutes, before the
			// exception below is thrown.
			while (count < 25 && sqlServer.DatabaseDM == null)
			{
				count++;
				Thread.Sleep(10000);
				sqlServer.DatabaseDM = sqlServer.GetSQLDatabase(dataWarehouseInfo.DataWarehouseDMName);
			}
			// Still null after every retry, so the method stops instead of saving against a
			// missing datamart.
			if (sqlServer.DatabaseDM == null)
			{
				throw new InvariantException("Ingen aktiv Datamart:" + dataWarehouseInfo.DataWarehouseDMName);
			}
			if (dataWarehouseInfo != null)
			{
				// Hands the whole state controller to the DAO, so all plugin infos are saved in
				// one call. The connection is released only after that call.
				SaveAllPluginInfos(sqlServer, stateController);
				sqlServer.Disconnect();
			}
			else
			{
				// Drops the native database objects and the database references before
				// disconnecting, so the server holds no database handles when the exception is
				// thrown.
				if (sqlServer.DatabaseEDV != null && sqlServer.DatabaseDM != null)
				{
					sqlServer.DatabaseEDV.NativeSQLDatabaseObject = null;
					sqlServer.DatabaseEDV = null;
					sqlServer.DatabaseDM.NativeSQLDatabaseObject = null;
					sqlServer.DatabaseDM = null;
				}
				sqlServer.Disconnect();
				throw new InvariantException("Der er ikke valgt et datavarehus.");
			}
		}

		public void SaveEndConfiguration(ILDVPluginInfo pluginInfo, IStateController stateController)
		{
			IDataWarehouseInfo dataWarehouseInfo = stateController.DataWarehouseInfo;
			IDatabaseServerHelper sqlServerHelper = new SQL2000ServerHelper();
			ISQLServer sqlServer = sqlServerHelper.GetSQLServer(dataWarehouseInfo.ServerInfo, dataWarehouseInfo.DataWarehouseEDVName, dataWarehouseInfo.DataWarehouseDMName);

			IJobScheduleInfo jobDMScheduleInfo = stateController.JobDMScheduleInfo;
			IJobScheduleInfo jobEDVScheduleInfo = stateController.JobEDVScheduleInfo;

			// Saves the EDV schedule before the DM schedule. Each DAO call returns the job id,
			// which is set on the schedule object, and both objects are then written back to the
			// state controller.
			jobEDVScheduleInfo.JobId = this.SaveEDVJobScheduleInfo(sqlServer, jobEDVScheduleInfo, dataWarehouseInfo);
			jobDMScheduleInfo.JobId = this.SaveDMJobScheduleInfo(sqlServer, jobDMScheduleInfo, dataWarehouseInfo);

			stateController.JobEDVScheduleInfo = jobEDVScheduleInfo;
			stateController.JobDMScheduleInfo = jobDMScheduleInfo;

			sqlServer.Disconnect();
		}

		public void LoadConfiguration(IWizardPluginManager pluginManager, IStateController stateController, ILDVPluginInfo thisPluginInfo)
		{
			IDataWarehouseInfo dataWarehouseInfo = stateController.DataWarehouseInfo;
			IDatabaseServerHelper sqlServerHelper = new SQL2000ServerHelper();
			// When the wizard creates a new EDV or a new datamart, null is passed in place of that
			// database's name, because there is no existing database to open.
			ISQLServer sqlServer = sqlServerHelper.GetSQLServer(dataWarehouseInfo.ServerInfo, dataWarehouseInfo.CreateNewEDV ? null : dataWarehouseInfo.DataWarehouseEDVName, dataWarehouseInfo.CreateNewDatamart ? null : dataWarehouseInfo.DataWarehouseDMName);

			try
			{
				// When both databases are new, nothing is loaded and the state controller is left
				// unchanged.
				if (dataWarehouseInfo.CreateNewEDV && dataWarehouseInfo.CreateNewDatamart)
				{

				}
				else if (!dataWarehouseInfo.CreateNewEDV && dataWarehouseInfo.CreateNewDatamart)
				{
					stateController.JobEDVScheduleInfo = this.LoadEDVJobScheduleInfo(sqlServer, dataWarehouseInfo);
				}
				else if (!dataWarehouseInfo.CreateNewEDV && !dataWarehouseInfo.CreateNewDatamart)
				{
					stateController.JobEDVScheduleInfo = this.LoadEDVJobScheduleInfo(sqlServer, dataWarehouseInfo);
					stateController.JobDMScheduleInfo = this.LoadDMJobScheduleInfo(sqlServer, dataWarehouseInfo);
					stateController.UsersInfo = this.LoadChosenUsersInfo(sqlServer);
					this.LoadAllPluginInfo(sqlServer, pluginManager, stateController);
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
				// Runs on success and on failure alike, so the connection opened above is released
				// whichever branch ran.
				sqlServer.Disconnect();
			}
		}

		public string VersionTjek(IDataWarehouseInfo DWInfo)
		{
			throw new NotImplementedException();
		}

		#region Intern funktionalitet

		//DataWarehouse

		private void SaveAllPluginInfos(ISQLServer sqlServer, IStateController stateController)
		{
			_dataWarehouseConfigDAO.SaveAllPluginInfos(sqlServer, stateController);
		}

		//JobSchedule
		private string SaveEDVJobScheduleInfo(ISQLServer sqlServer, IJobScheduleInfo jobScheduleInfo, IDataWarehouseInfo dataWarehouseInfo)
		{
			return _jobScheduleDAO.SaveEDVJobScheduleInfo(sqlServer, jobScheduleInfo, dataWarehouseInfo);
		}

		private string SaveDMJobScheduleInfo(ISQLServer sqlServer, IJobScheduleInfo jobScheduleInfo, IDataWarehouseInfo dataWarehouseInfo)
		{
			return _jobScheduleDAO.SaveDMJobScheduleInfo(sqlServer, jobScheduleInfo, dataWarehouseInfo);
		}

		//UsersInfo
		private IUsersInfo LoadChosenUsersInfo(ISQLServer server)
		{
			return _dataWarehouseConfigDAO.LoadChosenUsersInfo(server);
		}

		//JobSchedule
		public IJobScheduleInfo LoadDMJobScheduleInfo(ISQLServer sqlServer, IDataWarehouseInfo dataWarehouseInfo)
		{
			return _jobScheduleDAO.LoadDMJobScheduleInfo(sqlServer, dataWarehouseInfo);
		}

		public IJobScheduleInfo LoadEDVJobScheduleInfo(ISQLServer sqlServer, IDataWarehouseInfo dataWarehouseInfo)
		{
			return _jobScheduleDAO.LoadEDVJobScheduleInfo(sqlServer, dataWarehouseInfo);
		}

		//Sammenbinding
		private void LoadAllPluginInfo(ISQLServer server, IWizardPluginManager pluginManager, IStateController stateController)
		{
			_dataWarehouseConfigDAO.LoadAllPluginInfos(server, pluginManager, stateController);
		}

		#endregion

	}
}
