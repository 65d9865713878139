/*
 * CreateEntry gives a new entry to fill in and pass to InsertTransactionLog.
 */
using System;
using GARRORIO.Common;

namespace GARRORIO.Interfaces
{
    /// <summary>
    /// The transaction log.
    /// </summary>
    public interface ITransactionLog
    {
        void InsertTransactionLog(ITransactionLogInformation transactionLogEntry);
        ITransactionLogInformation CreateEntry();
    }
}
