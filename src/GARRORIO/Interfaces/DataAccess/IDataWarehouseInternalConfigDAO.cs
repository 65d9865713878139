/*
 * Adds server-level calls to the inherited flag access: a version check, the chosen users, and
 * loading or saving all plugin infos. Loading also needs the plugin manager; saving needs only the
 * state controller.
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
    /// Stores the internal plugins' configuration: chosen users and all plugin infos.
    /// </summary>
    public interface IDataWarehouseInternalConfigDAO : IDataWarehouseConfigDAO
    {
        string VersionTjek(ISQLServer server);
        IUsersInfo LoadChosenUsersInfo(ISQLServer server);
        void LoadAllPluginInfos(ISQLServer server, IWizardPluginManager pluginManager, IStateController stateController);
        void SaveAllPluginInfos(ISQLServer sqlServer, IStateController stateController);
    }
}
