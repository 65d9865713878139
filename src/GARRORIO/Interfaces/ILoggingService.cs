using System;
using GARRORIO.Common;

namespace GARRORIO.Interfaces
{
    /// <summary>
    /// The transaction, system and performance logs.
    /// </summary>
    public interface ILoggingService
    {
        ITransactionLog TransactionLog { get; }
        ISystemLog SystemLog { get; }
        IPerformanceLog PerformanceLog { get; }
    }
}
