/*
 * Passes job-schedule operations on to the injected IJobScheduleDAO: reading the EDV and DM job
 * ids, starting a job at once, and configuring the job server on a given ISQLServer. The class
 * holds no state besides the DAO, so callers supply the open server on every call.
 */
using GARRORIO.Framework.Interface;
using GARRORIO.Interfaces.BusinessLogic;
using GARRORIO.Interfaces.DataAccess;
using GARRORIO.Interfaces.Info.JobSchedule;

namespace GARRORIO.BusinessLogic.Common
{
	public class JobScheduleLogic : IJobScheduleLogic
	{
		private IJobScheduleDAO _jobScheduleDAO;

		#region Constructors

		public JobScheduleLogic(IJobScheduleDAO jobScheduleDAO)
		{
			_jobScheduleDAO = jobScheduleDAO;
		}

		#endregion


		#region IJobScheduleLogic Members

		public string GetEDVJobId(ISQLServer sqlServer, IDataWarehouseInfo dataWarehouseInfo)
		{

			return _jobScheduleDAO.GetEDVJobId(sqlServer, dataWarehouseInfo);
		}

		public string GetDMJobId(ISQLServer sqlServer, IDataWarehouseInfo dataWarehouseInfo)
		{
			return _jobScheduleDAO.GetDMJobId(sqlServer, dataWarehouseInfo);
		}

		public void RunJobNow(ISQLServer server, IDataWarehouseInfo dataWarehouseInfo)
		{
			_jobScheduleDAO.RunJobNow(server, dataWarehouseInfo);
		}

		public void ConfigJobServer(ISQLServer sqlServer)
		{
			_jobScheduleDAO.ConfigJobServer(sqlServer);
		}

		#endregion
	}
}
