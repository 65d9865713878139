/*
 * Bundles the transaction, system and performance logs passed to the constructor and exposes each
 * one through a read-only property, so callers reach all three logs through one object.
 */
using GARRORIO.Interfaces;
using GARRORIO.Domain;
using GARRORIO.Common;
using GARRORIO.DataAccess.Common;


namespace GARRORIO.BusinessLogic
{
    public class LoggingService : ILoggingService
    {
        private ITransactionLog _transactionLog;
        private ISystemLog _systemLog;
        private IPerformanceLog _performanceLog;

        /// <summary>
        /// Stores the three logs exactly as given. There is no null check, so a property returns
        /// null if null was passed in.
        /// </summary>
        public LoggingService (ITransactionLog tlog
            , ISystemLog slog
            , IPerformanceLog plog)
        {
            _transactionLog = tlog;
            _systemLog = slog;
            _performanceLog = plog;
        }

        #region ILoggingService Members

        public ITransactionLog TransactionLog
        {
            get { return _transactionLog; }
        }

        public GARRORIO.Interfaces.ISystemLog SystemLog
        {
            get { return _systemLog; }
        }

        public IPerformanceLog PerformanceLog
        {
            get { return _performanceLog; }
        }

        #endregion
    }
}
