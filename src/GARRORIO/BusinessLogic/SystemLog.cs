/*
 * Keeps the SystemLogDAO passed to its constructor as the system log's data-access dependency.
 */
using GARRORIO.Interfaces;
using GARRORIO.DataAccess.Common;

namespace GARRORIO.BusinessLogic
{
    public partial class SystemLog: ISystemLog
    {
        private SystemLogDAO _systemlogDAO;

        public SystemLog(SystemLogDAO systemLogDao)
        {
            _systemlogDAO = systemLogDao;
        }
    }
}
