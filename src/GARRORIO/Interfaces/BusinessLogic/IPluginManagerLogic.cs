/*
 * Declares how the wizard's plugins are found and built: from a plugin folder and its schema
 * folder, as the internal start and end plugins, from a third-party plugin's info, and as dummies
 * for a data warehouse. Folder plugin infos come from one call and can be passed to
 * InitializeFolderPlugins, while InitializeTALRENIXFolderPlugins returns plugins directly.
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
    /// Finds and creates the wizard's plugins.
    /// </summary>
    public interface IPluginManagerLogic
    {
        ArrayList InitializeTALRENIXFolderPlugins(string pluginFolderName, string pluginSchemaFolderName, GARRORIOState state);
        ArrayList InitializeFolderPluginInfos(string pluginFolderName, string pluginSchemaFolderName);
        ArrayList InitializeFolderPlugins(ArrayList pluginInfos, GARRORIOState state);
        ILDVPlugin InitializeInternalStartPlugin(GARRORIOState state);
        ILDVPlugin InitializeInternalEndPlugin(GARRORIOState state);
        ArrayList GetPluginInfos(ILDVPluginInfo pluginfo, string pluginSchemaFolderName);
        ArrayList InitializeThirdPartyPlugin(ILDVPluginInfo pluginfo, string pluginSchemaFolderName, GARRORIOState state);
        /// <summary>
        /// Takes an IDataWarehouseInfo, whereas IPluginManagerDAO.InitializeDummyPlugins takes an
        /// ISQLServer.
        /// </summary>
        ArrayList InitializeDummyPlugins(IList plugins, IDataWarehouseInfo dataWarehouseInfo, GARRORIOState state);
    }
}
