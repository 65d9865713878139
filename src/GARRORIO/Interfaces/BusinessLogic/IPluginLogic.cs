using System.Collections;
using GARRORIO.Common;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Interface;
using GARRORIO.Interface.Common;
using GARRORIO.Interfaces.Info.JobSchedule;

namespace GARRORIO.Interfaces.BusinessLogic
{
    /// <summary>
    /// Creates one plugin and recognises plugin module config files.
    /// </summary>
    public interface IPluginLogic
    {
        ILDVPlugin InstanciatePlugin(GARRORIOPluginInfo pluginInfo, GARRORIOState state);
        bool IsPluginModuleConfigFile(System.IO.FileInfo fileInfo, string strPluginSchemaFolderName);
    }
}
