using System.Collections;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Interface;

namespace GARRORIO.Interfaces.DataAccess
{
    /// <summary>
    /// Finds the plugins of the wizard: the plugin config files of a folder, the internal start
    /// and end plugins and the plugins registered in an existing data warehouse.
    /// </summary>
    public interface IPluginManagerDAO
    {
        /// <summary>
        /// The TALRENIX plugins (ILDVPlugin) of the folder's plugin config files.
        /// </summary>
        ArrayList InitializeIxraViaInFolder(string pluginFolderName, string pluginSchemaFolderName, GARRORIOState state);
        /// <summary>
        /// The infos (GARRORIOPluginInfo) of the folder's third-party plugin config files.
        /// </summary>
        ArrayList InitializeThirdPartyPluginsInFolder(string pluginFolderName, string pluginSchemaFolderName);
        ILDVPlugin InitializeInternalStartPlugin(GARRORIOState state);
        ILDVPlugin InitializeInternalEndPlugin(GARRORIOState state);
        /// <summary>
        /// The infos (GARRORIOPluginInfo) of the module config files of one third-party plugin.
        /// </summary>
        ArrayList InitializeThirdPartyPlugin(ILDVPluginInfo pluginInfo, string pluginSchemaFolderName);
        /// <summary>
        /// Dummy plugins for the plugins registered in the data warehouse that are not among
        /// plugins; the list returned holds the infos that could not be carried.
        /// </summary>
        ArrayList InitializeDummyPlugins(IList plugins, ISQLServer sqlServer, GARRORIOState state);
    }
}
