/*
 * Declares delegate types for leveled text messages and for plugin post-processing notices, plus
 * the PluginMode enum.
 */
namespace GARRORIO.Framework.Interface
{
	public delegate void MessageEvent(int level, string message);
	public delegate void PluginMessageEvent(int level, string message);
	public delegate void PluginPostProcessedEvent(ILDVPlugin plugin);
	public delegate void PostProcessedPluginsFinishedEvent(ILDVPlugin plugin);

	public enum PluginMode
	{
		Full,
        SSRS,
        SSAS,
        Security,
        Manual,
        Default,
        /// <summary>
        /// Initial shares Default's value, so the two compare equal.
        /// </summary>
        Initial = Default
	}

}
