using System;
using System.Collections.Generic;

using GARRORIO.Common;
using GARRORIO.Framework.Interface;
using System.Windows.Forms;

namespace GARRORIO.Framework.Classes
{
    /// <summary>
    /// Stores data about a "standard" Plugin
    /// </summary>
    [Serializable]
    public class GARRORIOPluginInfo : ILDVPluginInfo
    {
        /// <summary>
        /// Backs the string indexer and AddInfoData; keys are case-sensitive, and the indexer's
        /// getter throws KeyNotFoundException for a missing key.
        /// </summary>
        private Dictionary<string, string> Info { get; set; }

        public List<string> NonPersistableInfo { get; set; }

        public string ClassName { get; set; }
        public string IdentityName { get; set; }
        public string DisplayName { get; set; }
        public string Manufactor { get; set; }
        public string Version { get; set; }
        public string Namespace { get; set; }
        public string Filename { get; set; }
        public string PluginFolderName { get; set; }

        public bool DefaultChosen { get; set; }
       
        public bool AlwaysChosen { get; set; }

        public bool ChosenInLastWizardRun { get; set; }
        
        public List<string> Dependencies { get; set; }

        public List<ILDVPluginModuleInfo> PluginModuleInfos { get; set; }
        public List<ILDVPluginModuleInfo> ChosenPluginModulesInfos { get; set; }

        public PluginType PluginType { get; set; }
        
        public string DataSetDimensionSetSQL { get; set; }
        public string PluginConfigEDVXMLFileLocation { get; set; }
        public string PluginConfigDMXMLFileLocation { get; set; }

        public IChosenDataSetSourcesInfos ChosenDataSetSourcesInfos { get; set; }

        public List<string> PluginToPluginDependencyList { get; set; }

        public bool ReportSource { get; set; }

        public bool CubeSource { get; set; }

        #region Properties

        public string ClassFullName
        {
            // With a null Namespace or ClassName the missing part becomes empty, e.g. null and
            // "Foo" give ".Foo".
            get { return Namespace + "." + ClassName; }
        }

        #endregion

        /// <summary>
        /// default constructor
        /// </summary>
        public GARRORIOPluginInfo()
        {
            this.NonPersistableInfo = new List<string>();
            this.PluginFolderName = null;
            this.ChosenInLastWizardRun = false;
            this.PluginToPluginDependencyList = new List<string>();
            this.ChosenPluginModulesInfos = new List<ILDVPluginModuleInfo>();

            this.ClassName = null;
            this.DisplayName = "";
            this.IdentityName = "";
            this.Namespace = null;
            this.DefaultChosen = false;
            this.AlwaysChosen = false;
            // Manufactor and Version start with display text rather than null, so they can be
            // shown without a null check.
            this.Manufactor = "Ukendt leverandør";
            this.Version = "Ukendt version";
            this.PluginConfigEDVXMLFileLocation = null;
            this.PluginConfigDMXMLFileLocation = null;
            // ReportSource starts true, while CubeSource keeps the bool default false.
            this.ReportSource = true;
            this.DataSetDimensionSetSQL = "";
            this.PluginModuleInfos = new List<ILDVPluginModuleInfo>();
            this.Info = new Dictionary<string, string>();
            this.Filename = null;
            this.Dependencies = new List<string>();
        }

        public ILDVPluginModuleInfo GetPluginModule(string pluginmoduleIdentityName)
        {
            ILDVPluginModuleInfo toReturn = null;
            // The loop does not stop at a match, so with duplicate identity names the last one
            // wins; null is returned when none matches.
            foreach (ILDVPluginModuleInfo info in PluginModuleInfos)
            {
                if (info.IdentityName == pluginmoduleIdentityName)
                {
                    toReturn = info;
                }
            }

            return toReturn;
        }

        #region Additional information

        /// <summary>
        /// Gets or sets additional data
        /// </summary>
        /// <param name="key">the keyname for the data</param>
        /// <returns>the additional data</returns>
        public string this[string key]
        {
            get
            {
                return Info[key];
            }
            set
            {
                // The setter overwrites an existing key instead of throwing, unlike a plain Add.
                if (Info.ContainsKey(key))
                {
                    Info[key] = value;
                }
                else
                {
                    Info.Add(key, value);
                }
            }
        }

        /// <summary>
        /// Gets the keys for the additional data
        /// </summary>
        public IEnumerable<string> Keys
        {
            get
            {
                return Info.Keys;
            }
        }

        /// <summary>
        /// Handling repeated added keys of the same name: Do not 
        /// overwrite existing values that is non empty/non null.
        /// </summary>
        /// <param name="infoKey"></param>
        /// <param name="infoValue"></param>
        public void AddInfoData(string infoKey, string infoValue)
        {
            if (!Info.ContainsKey(infoKey))
            {
                Info.Add(infoKey, infoValue);
            }
            else
            {
                // A stored null or empty value can be replaced by any non-null value, including an
                // empty one; a non-empty value is never overwritten here.
                if (string.IsNullOrEmpty(Info[infoKey]) && infoValue != null)
                {
                    Info[infoKey] = infoValue;
                }
            }
        }

        /// <summary>
        /// info.xml - Tjekker om nøglen findes
        /// </summary>

        public bool ConstainsKey(string infoKey)
        {
            return Info.ContainsKey(infoKey);
        }

        /// <summary>
        /// info.xml - Tjekker om nøglen er tom
        /// </summary>

        public bool IsNullOrEmpty(string infoKey)
        {
            bool toReturn = true;
            if (ConstainsKey(infoKey))
            {
                // A missing key counts as empty, so this returns true both for an absent key and
                // for a null or empty value.
                toReturn = string.IsNullOrEmpty(Info[infoKey]);
            }

            return toReturn;
        }

        /// <summary>
        /// info.xml - Konvertere en key til en værdi som kan indsættes i SQL [hvis nøglens indhold er tom/null returneres der string.Empty]
        /// </summary>

        public string GetValueForSQL(string infoKey)
        {
            string toReturn = string.Empty;
            if (Info.ContainsKey(infoKey))
            {
                toReturn = Info[infoKey];
                if (!string.IsNullOrEmpty(toReturn))
                {
                    // Quotes are doubled first, so the quotes added by the line-break replacement
                    // below are left unescaped and close and reopen the string literal.
                    toReturn = toReturn.Replace("'", "''");
                    // Only a CRLF followed by exactly four spaces is turned into char(13) +
                    // char(10) concatenation, e.g. "a\r\n    b" becomes "a' + char(13) + char(10)
                    // + 'b".
                    toReturn = toReturn.Replace("\r\n    ", "' + char(13) + char(10) + '");
                    toReturn = toReturn.Replace("\0", "");
                }
            }

            return toReturn;
        }

        /// <summary>
        /// Trims and ToUpperInvariant on "server", to check if ";servername;" is 
        /// contained in info.xml/AnvendEgetLoginServere - and AnvendEgetLogin is true
        /// </summary>
        /// <param name="server"></param>
        /// <returns>true, if the key "AnvendEgetLogin" is true, and the server is contained
        /// in the list of keys in "AnvendEgetLoginServere"</returns>
        public bool SkipRightsCheck(string server)
        {
            bool toReturn = false;
            // Semicolons on both sides make the match whole-name only, e.g. ";SRV1;" is not found
            // in ";SRV10;". A null server throws NullReferenceException.
            string cleanedServername = ";" + server.Trim().ToUpperInvariant() + ";";

            if (ConstainsKey("AnvendEgetLogin") && ConstainsKey("AnvendEgetLoginServere"))
            {
                // Spaces are removed and case is folded so the stored list matches the trimmed,
                // upper-cased server name.
                string cleanedServerList = ";" + Info["AnvendEgetLoginServere"].Replace(" ", "").ToUpperInvariant() + ";";
                // bool.Parse throws FormatException if the stored flag is not "True" or "False" in
                // any case.
                toReturn = (bool.Parse(Info["AnvendEgetLogin"]) == true) && cleanedServerList.Contains(cleanedServername);
            }

            if (toReturn)
            {
                Console.WriteLine("Checkede SkipRightsCheck::true på server:{0}", server);
            }
            else
            {
                Console.WriteLine("Checkede SkipRightsCheck::false på server:{0}", server);
            }

            return toReturn;
        }

        #endregion
    }
}
