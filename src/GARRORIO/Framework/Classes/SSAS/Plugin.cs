using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using GARRORIO.Common;

namespace GARRORIO.Framework.Classes.SSAS
{
    /// <summary>
    /// A class that describes a plugin in the cube database.
    /// </summary>
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class Plugin : ElementObject
    {
        [XmlIgnore]
        public Object Parent;

        [XmlAnyAttribute]
        public XmlAttribute[] XAttributes;

        [XmlAnyElement]
        public XmlElement[] XElements;

        [XmlElement("Modul")]
        public Modul[] Modul { get; set; }
        [XmlIgnore]
        public List<Modul> ModulList
        {
            // Returns an empty list when the plugin has no Modul elements. The setter stores a copy
            // as an array.
            get { return Modul == null ? new List<Modul>() : new List<Modul>(Modul); }
            set { Modul = value.ToArray(); }
        }
        [XmlIgnore]
        public Dictionary<string, Modul> ModulIndex
        {
            // Duplicate module names throw ArgumentException.
            get { return ModulList.ToDictionary(x => x.Name, x => x); }
        }

        #region Attributes

        [XmlAttribute()]
        public string Name { get; set; }
        #endregion

        public void SetParent(Object parent)
        {
            // Called with the PluginCubeList as parent, so the full Parent chain ends at that root
            // object.
            Parent = parent;
            if (Modul != null)
            {
                foreach (Modul m in Modul)
                {
                    m.SetParent(this);
                }
            }
        }

        /// <summary>
        /// Returns the SQL script that saves the plugin's modules and cubes.
        /// </summary>
        /// <returns></returns>
        public string ToSQL()
        {

            // Quotes are doubled as in Modul.ToSQL. The leading space is harmless in T-SQL.
            string query = " SET @PluginNavn = N'" + (Name ?? string.Empty).Replace("'", "''") + "';\r\n";

            foreach (Modul m in ModulList)
            {
                query += m.ToSQL();
            }
            return query;
        }
    }
}
