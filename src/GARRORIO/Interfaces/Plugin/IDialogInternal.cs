using GARRORIO.Framework.Interface;

namespace GARRORIO.Interfaces.Plugin
{
    /// <summary>
    /// A dialog that talks to the plugin manager directly.
    /// </summary>
    public interface IDialogInternal
    {
        void SetPluginManager(IWizardPluginManager pluginManager);
    }
}
