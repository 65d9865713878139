/*
 * Declares how the EDV and datamart update jobs are stored on a server's agent. Each job has its
 * own save and load of an IJobScheduleInfo and its own id lookup, all keyed by server and data
 * warehouse info.
 */
using System.Collections;
using GARRORIO.Common;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Interface;
using GARRORIO.Interface.Common;
using GARRORIO.Interfaces.Info.JobSchedule;

namespace GARRORIO.Interfaces.DataAccess
{
    /// <summary>
    /// Stores the update jobs and their schedules on the server's agent.
    /// </summary>
    public interface IJobScheduleDAO
    {
        /// <summary>
        /// Returns a string, the same type as GetEDVJobId's result and IJobScheduleInfo.JobId.
        /// </summary>
        string SaveEDVJobScheduleInfo(ISQLServer sqlServer, IJobScheduleInfo jobScheduleInfo, IDataWarehouseInfo dataWarehouseInfo);
        string SaveDMJobScheduleInfo(ISQLServer sqlServer, IJobScheduleInfo jobScheduleInfo, IDataWarehouseInfo dataWarehouseInfo);
        IJobScheduleInfo LoadEDVJobScheduleInfo(ISQLServer sqlServer, IDataWarehouseInfo dataWarehouseInfo);
        IJobScheduleInfo LoadDMJobScheduleInfo(ISQLServer sqlServer, IDataWarehouseInfo dataWarehouseInfo);
        string GetEDVJobId(ISQLServer sqlServer, IDataWarehouseInfo dataWarehouseInfo);
        string GetDMJobId(ISQLServer sqlServer, IDataWarehouseInfo dataWarehouseInfo);
        void RunJobNow(ISQLServer sqlServer, IDataWarehouseInfo dataWarehouseInfo);
        void ConfigJobServer(ISQLServer sqlServer);
    }
}
