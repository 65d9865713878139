using System;
using System.Xml.Serialization;
using GARRORIO.Common;
using System.Collections.Generic;
using System.Linq;

namespace GARRORIO.Framework.Classes.SSAS
{
    /// <summary>
    /// A class for loading, parsing and serializing objects from the cubedatabase xml file.
    /// </summary>
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class PluginCubeList : ElementObject
    {
        /// <summary>
        /// Null when the XML has no Plugin elements.
        /// </summary>
        [XmlElement("Plugin")]
        public Plugin[] Plugin { get; set; }

        [XmlIgnore]
        public List<Plugin> PluginList
        {
            get
            {
                // A new list on every access, so changes to it never reach the Plugin array.
                if (Plugin != null)
                {
                    return new List<Plugin>(Plugin);
                }
                else
                {
                    return new List<Plugin>();
                }
            }
        }
        [XmlIgnore]
        public Dictionary<string, Plugin> PluginIndex
        {
            // Duplicate plugin names throw ArgumentException.
            get { return PluginList.ToDictionary(x => x.Name, x => x); }
        }

        #region Attributes
        /// <summary>
        /// The current version of the cubedatabase file.
        /// </summary>
        [XmlAttribute()]
        public string CubeDatabaseVersion { get; set; }

        /// <summary>
        /// The version of the EDWWizardApp for which the cube database file is to be used with.
        /// </summary>
        [XmlAttribute()]
        public string WizardSoftVersion { get; set; }
        #endregion

        /// <summary>
        /// Never filled by deserialization. Null (as LorroLor loads it) leaves the dynamic
        /// dimensions' choices out of ToSQL.
        /// </summary>
        [XmlIgnore]
        public Dictionary<string, bool> DimensionList { get; set; }

        public void SetParent()
        {
            if (PluginList != null)
            {
                foreach (Plugin m in PluginList)
                {
                    m.SetParent(this);
                }
            }
        }

        /// <summary>
        /// Returns the SQL script that saves all plugins, modules, cubes and dynamic dimensions.
        /// </summary>
        /// <returns></returns>
        public string ToSQL()
        {
            // The variables are declared once here and assigned by each plugin and module script.
            // The whole result must run as one batch.
            string query = "DECLARE @PluginNavn nvarchar(128),\r\n@ModulNavn nvarchar(128),\r\n@SSASCubeID int\r\n";

            foreach (Plugin p in PluginList)
            {
                query += p.ToSQL();
            }

            foreach (String dimensionsnavn in (DimensionList ?? new Dictionary<string, bool>()).Keys)
            {
                string sql = Const.SQL_OPDATER_SSAS_DYNAMISKE_DIMENSIONER;
                sql = GARRORIO.Common.Functions.AddSQLParameter(sql, "#Dimensionsnavn#", dimensionsnavn);
                sql = GARRORIO.Common.Functions.AddSQLParameterBoolean(sql, "#ErTilValgtKuber#", DimensionList[dimensionsnavn]);
                query += sql;
            }
            return query;
        }
    }
}
