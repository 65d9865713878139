/*
 * Declares the stored update transaction. Beginning takes only the data warehouse info and yields
 * the ISQLServer that commit and rollback take. HasOnGoingUpdateProcess reports an update already
 * under way.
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
    /// Stores the update transaction of a wizard run.
    /// </summary>
    public interface IUpdateProcessDAO
    {
        ISQLServer BeginUpdateTransaction(IDataWarehouseInfo transactionDataWarehouseInfo);
        void CommitUpdateTransaction(ISQLServer transactionServer, IDataWarehouseInfo transactionDataWarehouseInfo);
        void RollbackUpdateTransaction(ISQLServer transactionServer);
        bool HasOnGoingUpdateProcess(IDataWarehouseInfo dataWarehouseInfo);
    }
}
