/*
 * Declares the update transaction around a wizard run. Begin returns an ISQLServer of the type
 * that Commit and Rollback take. HasOnGoingUpdateProcess asks a data warehouse whether an update
 * is under way.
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
    /// The update transaction around a wizard run.
    /// </summary>
    public interface IUpdateProcessLogic
    {
        /// <summary>
        /// Also takes a server, unlike IUpdateProcessDAO.BeginUpdateTransaction, which takes only
        /// the data warehouse info.
        /// </summary>
        ISQLServer BeginUpdateTransaction(ISQLServer transactionServer, IDataWarehouseInfo transactionDataWarehouseInfo);
        bool SameServer(ISQLServer transactionServer, IDataWarehouseInfo transactionDataWarehouseInfo);
        void CommitUpdateTransaction(ISQLServer transactionServer, IDataWarehouseInfo transactionDataWarehouseInfo);
        void RollbackUpdateTransaction(ISQLServer transactionServer);
        bool HasOnGoingUpdateProcess(IDataWarehouseInfo transactionDataWarehouseInfo);
    }
}
