using GARRORIO.Framework.Interface;
using GARRORIO.Interface.Common;

namespace GARRORIO.Interfaces.Plugin
{
    /// <summary>
    /// A plugin that loads its saved configuration when the wizard reads the last run.
    /// </summary>
    public interface IPlugin
    {
        void LoadConfiguration(IWizardPluginManager pluginManager, IStateController stateController);
    }
}
