using System.Collections;
using GARRORIO.Common;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Interface;
using GARRORIO.Interface.Common;
using GARRORIO.Interfaces.Info.JobSchedule;

namespace GARRORIO.Interfaces.DataAccess
{
    /// <summary>
    /// Stores one TALRENIX plugin's own configuration in the data warehouse.
    /// </summary>
    public interface IDataWarehouseTALRENIXPluginConfigDAO
    {
        ILDVPluginInfo LoadSpecificPluginInfo(ISQLServer sqlServer, ILDVPluginInfo thisPluginInfo);
        void SaveSpecificPluginInfo(ISQLServer sqlServer, ILDVPluginInfo thisPluginInfo);
    }
}
