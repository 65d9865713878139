/*
 * Holds the TransactionLogDAO passed to its constructor and hands out new
 * TransactionLogInformation objects as transaction log entries.
 */
using GARRORIO.Interfaces;
using GARRORIO.DataAccess.Common;

using GARRORIO.Domain;
using GARRORIO.Common;
using GARRORIO.Common.Domain;

namespace GARRORIO.BusinessLogic
{
    public partial class TransactionLog: ITransactionLog
    {
        private TransactionLogDAO _transactionLogDAO;

        public TransactionLog(TransactionLogDAO transactionLogDAO)
        {
            _transactionLogDAO = transactionLogDAO;
        }
        #region ITransactionLog Members

        public void InsertTransactionLog(ITransactionLogInformation transactionLogEntry)
        {
        }

        #endregion

        #region ITransactionLog Members


        /// <summary>
        /// Each call creates a new TransactionLogInformation and returns it typed as the
        /// ITransactionLogInformation interface.
        /// </summary>
        public ITransactionLogInformation CreateEntry()
        {
            return new TransactionLogInformation();
        }

        #endregion
    }
}
