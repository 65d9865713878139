using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;
using GARRORIO.Common;

namespace GARRORIO.Framework.Classes.SSAS
{
    /// <summary>
    /// A class for reading the plugins, modules and cubes of the cube database config file.
    /// </summary>
    public class SSASConfigHelper : GenConfigXMLHelper<PluginCubeList>
    {
        /// <summary>
        /// Returns a list of a list of plugins..
        /// </summary>
        /// <returns></returns>
        public List<Plugin> GetPluginList()
        {
            // Returns a copy, so adding to it does not change Config.
            return Config.PluginList.ToList();
        }

        public List<Modul> GetModuleList(Plugin p)
        {
            // A plugin without Modul elements gives an empty list, as Plugin.ModulList does.
            return p.ModulList;
        }

        /// <summary>
        /// Return a specific plugin.
        /// </summary>
        /// <returns></returns>
        public Plugin GetPlugin(string name)
        {
            // Names match exactly and case-sensitively. The first match wins, and null is returned
            // when none match.
            Plugin result = null;
            List<Plugin> temp = GetPluginList().Where(p => p.Name == name).ToList();
            if (temp.Count > 0)
            {
                result = temp[0];
            }
            return result;
        }

        /// <summary>
        /// Returns a list of cubes in all plugins.
        /// </summary>
        /// <returns></returns>
        public List<Cube> GetCubeList()
        {
            List<Cube> result = new List<Cube>();
            foreach (Plugin p in GetPluginList())
            {
                result.AddRange(GetCubeList(p.Name));
            }
            return result;
        }

        /// <summary>
        /// Returns an index of cubes in all plugins, with the name as the key.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, Cube> GetCubeIndex()
        {
            // Cube names must be unique across all plugins, otherwise ToDictionary throws
            // ArgumentException.
            return GetCubeList().ToDictionary(x => x.Name, x => x);
        }

        /// <summary>
        /// Compares this configfile with <paramref name="anotherConfig"/> to find out, if there are cubes, that are newer in anotherconfig. If newer cubes are found, the <paramref name="anotherConfig"/> is returned, otherwise the original this.Config is returned.
        /// </summary>
        /// <param name="anotherConfig"></param>
        /// <returns></returns>
        public PluginCubeList ReturnNewestConfig(SSASConfigHelper anotherConfig)
        {
            // The first cube present in both configs with a different Version decides the result;
            // equal versions are skipped. Versions are compared part by part, numerically where both
            // parts are numbers, so "2.0" beats "1.5" and "1.10" beats "1.9".
            // If no common cube differs, this Config is returned.
            PluginCubeList result = Config;

            Dictionary<string, Cube> thisCubeIndex = GetCubeIndex();
            Dictionary<string, Cube> anothercubeIndex = anotherConfig.GetCubeIndex();

            foreach (KeyValuePair<string, Cube> kv in thisCubeIndex)
            {
                if ((anothercubeIndex.ContainsKey(kv.Key)) && (CompareVersions(kv.Value.Version, anothercubeIndex[kv.Key].Version) < 0))
                {
                    result = anotherConfig.Config;
                    break;
                }
                else if ((anothercubeIndex.ContainsKey(kv.Key)) && (CompareVersions(kv.Value.Version, anothercubeIndex[kv.Key].Version) > 0))
                {
                    break;
                }
            }
            return result;
        }

        public static int CompareVersions(string a, string b)
        {
            string[] pa = (a ?? "").Split('.');
            string[] pb = (b ?? "").Split('.');
            for (int i = 0; i < System.Math.Max(pa.Length, pb.Length); i++)
            {
                string x = i < pa.Length ? pa[i] : "0";
                string y = i < pb.Length ? pb[i] : "0";
                long nx, ny;
                int c = (long.TryParse(x, out nx) && long.TryParse(y, out ny)) ? nx.CompareTo(ny) : string.Compare(x, y);
                if (c != 0)
                {
                    return c;
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns a list of all cubes for a plugin. 
        /// </summary>
        /// <param name="pluginName"></param>
        /// <returns></returns>
        public List<Cube> GetCubeList(string pluginName)
        {
            List<Cube> result = new List<Cube>();
            // pluginName must exist. GetPlugin returns null for an unknown name, and this line
            // then throws NullReferenceException.
            foreach (Modul m in GetPlugin(pluginName).ModulList)
            {
                result.AddRange(m.CubeList);
            }
            return result;
        }

        /// <summary>
        /// Returns all the cubes, that is chosen by default.
        /// </summary>
        /// <param name="pluginName"></param>
        /// <returns></returns>
        public List<Cube> GetDefaultChosenCubeList(string pluginName)
        {
            List<Cube> result = new List<Cube>();
            foreach (Modul m in GetPlugin(pluginName).ModulList)
            {
                // Only an exact "Y" counts; "y" and "Yes" are not chosen.
                result.AddRange(m.CubeList.Where(c => c.Choosen == "Y"));
            }
            return result;
        }

        /// <summary>
        /// Is the name of a plugin present in the cube database config file?
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool ExistsPlugin(string name)
        {
            return GetPluginList().Any(p => p.Name == name);
        }

        public List<Plugin> GetPluginScripts()
        {
            return Config.PluginList.ToList();
        }

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="filePath"></param>
        /// <param name="rootPath"></param>
        public SSASConfigHelper(string fileName, string filePath, string rootPath)
            : base(fileName, filePath, rootPath)
        {
            // SetParent must follow LoadConfig. The Parent fields it sets are what
            // CalcTypeMappingName and CalcQuery walk.
            LoadConfig();
            Config.SetParent();
        }
    }
}
