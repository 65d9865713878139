using GARRORIO.Framework.Interface;

namespace GARRORIO.Interfaces.BusinessLogic
{
    /// <summary>
    /// The wizard itself, as the service locator hands it out.
    /// </summary>
    public interface IWizardEngine
    {
        IWizardPluginManager PluginManager { get; }
    }
}
