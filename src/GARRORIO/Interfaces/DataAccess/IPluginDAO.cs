using System.IO;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Interface;

namespace GARRORIO.Interfaces.DataAccess
{
    /// <summary>
    /// Creates one plugin from its info and recognises plugin module config files.
    /// </summary>
    public interface IPluginDAO
    {
        ILDVPlugin InstanciatePlugin(GARRORIOPluginInfo pluginInfo, GARRORIOState state);
        bool IsPluginModuleConfigFile(FileInfo fileInfo, string pluginSchemaFolderName);
    }
}
