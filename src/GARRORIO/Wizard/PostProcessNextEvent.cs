/*
 * Callback type that passes the plugin manager on to request its next post-processing step.
 */
namespace GARRORIO.Wizard
{
    public delegate void PostProcessNextEvent(PluginManager pluginManager);
}
