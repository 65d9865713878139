using GARRORIO.Framework.Interface;
using GARRORIO.Interface.Common;

namespace GARRORIO.Interfaces.Plugin
{
    /// <summary>
    /// The wizard's own start and end plugins.
    /// </summary>
    public interface IPluginInternal : IPlugin
    {
        void SetPluginManager(IWizardPluginManager pluginManager);
    }
}
