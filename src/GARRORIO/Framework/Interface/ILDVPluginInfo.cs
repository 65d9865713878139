/*
 * Extends the common info with plugin-specific data: module lists, plugin type, EDV and DM config
 * XML paths, report and cube source flags, chosen data set sources, and a string-keyed store read
 * and written through the indexer, Keys and the helper methods.
 */
using System.Collections.Generic;
using GARRORIO.Common;
using GARRORIO.Framework.Common;


namespace GARRORIO.Framework.Interface
{
    public interface ILDVPluginInfo : ILDVCommonInfo
    {
        List<string> NonPersistableInfo { get; set; }
        List<ILDVPluginModuleInfo> PluginModuleInfos { get; set; }
        List<ILDVPluginModuleInfo> ChosenPluginModulesInfos { get; set; }
        PluginType PluginType { get; set; }

        string DataSetDimensionSetSQL { get; set; }

        ILDVPluginModuleInfo GetPluginModule(string pluginmoduleIdentityName);

        string PluginConfigEDVXMLFileLocation { get; set; }
        string PluginConfigDMXMLFileLocation { get; set; }

        bool ReportSource { get; set; }
        bool CubeSource { get; set; }

        IChosenDataSetSourcesInfos ChosenDataSetSourcesInfos { get; set; }

        string this[string key] { get; set; }

        IEnumerable<string> Keys { get; }

        void AddInfoData(string infoKey, string infoValue);

        /// <summary>
        /// ConstainsKey is spelled as declared, so implementers and callers must use this exact
        /// name.
        /// </summary>
        bool ConstainsKey(string infoKey);

        bool IsNullOrEmpty(string infoKey);

        string GetValueForSQL(string infoKey);

        bool SkipRightsCheck(string server);
    }
}
