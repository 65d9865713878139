/*
 * Exposes all chosen plugin infos and a lookup that takes a plugin identity name.
 */
using GARRORIO.Framework.Common;

namespace GARRORIO.Framework.Interface
{
    public interface IChosenPluginInfos
    {
        PluginInfoList ChosenPluginInfosAll { get; set; }

        ILDVPluginInfo GetSpecificPluginInfo(string pluginIdentityName);
    }
}
