/*
 * Keeps the PerformanceLogDAO passed to its constructor as this log's data-access dependency.
 */
using GARRORIO.Interfaces;
using GARRORIO.DataAccess.Common;

namespace GARRORIO.BusinessLogic
{
    public partial class PerformanceLog : IPerformanceLog
    {
        private PerformanceLogDAO _performanceLogDAO;
        
        public PerformanceLog (PerformanceLogDAO performanceLogDAO)
        {
            _performanceLogDAO = performanceLogDAO;
        }
    }
}
