using GARRORIO.Framework.Interface;
using GARRORIO.Interface.Common;

namespace GARRORIO.Interfaces.Plugin
{
    /// <summary>
    /// The TALRENIX plugins that the wizard puts right after the start plugin.
    /// </summary>
    public interface IPluginTALRENIX : IPlugin
    {
        void SetPluginManager(IWizardPluginManager pluginManager);
    }
}
