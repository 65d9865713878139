/*
 * Declares how one plugin's configuration is loaded from and saved to the data warehouse. Loading
 * also takes the plugin manager and the plugin's own info. Both saves take only the plugin info
 * and the state controller.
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
    /// Loads and saves one plugin's configuration in the data warehouse.
    /// </summary>
    public interface IDataWarehouseConfigLogic
    {
        void LoadConfiguration(IWizardPluginManager pluginManager, IStateController stateController, ILDVPluginInfo thisPluginInfo);
        void SaveConfiguration(ILDVPluginInfo pluginInfo, IStateController stateController);
        void SaveEndConfiguration(ILDVPluginInfo pluginInfo, IStateController stateController);
    }
}
