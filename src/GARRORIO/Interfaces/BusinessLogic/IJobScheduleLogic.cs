/*
 * Declares the job operations on an ISQLServer: reading the ids of the EDV and datamart jobs of a
 * data warehouse, starting the job run and configuring the job server. Each signature matches the
 * IJobScheduleDAO member of the same name.
 */
using System.Collections;
using GARRORIO.Common;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Interface;
using GARRORIO.Interface.Common;
using GARRORIO.Interfaces.Info.JobSchedule;

namespace GARRORIO.Interfaces.BusinessLogic
{
    /// <summary>
    /// The agent jobs that update the EDV and the datamart.
    /// </summary>
    public interface IJobScheduleLogic
    {
        string GetEDVJobId(ISQLServer sqlServer, IDataWarehouseInfo dataWarehouseInfo);
        string GetDMJobId(ISQLServer sqlServer, IDataWarehouseInfo dataWarehouseInfo);
        void RunJobNow(ISQLServer server, IDataWarehouseInfo dataWarehouseInfo);
        void ConfigJobServer(ISQLServer sqlServer);
    }
}
