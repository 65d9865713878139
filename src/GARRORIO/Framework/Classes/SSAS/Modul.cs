/*
 * Holds one module of a plugin, with its cubes read from repeated Cube elements, and builds the
 * SQL that saves them. SetParent links each cube back to this module. ToSQL sets @ModulNavn first
 * and then appends each cube's script, which reads that variable, so the SET must come before the
 * cubes.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using GARRORIO.Common;

namespace GARRORIO.Framework.Classes.SSAS
{
    /// <summary>
    /// Represents a module in a plugin.
    /// </summary>
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class Modul : ElementObject
    {

        [XmlIgnore]
        public Object Parent;

        /// <summary>
        /// Keeps attributes and elements that no member maps.
        /// </summary>
        [XmlAnyAttribute]
        public XmlAttribute[] XAttributes;

        [XmlAnyElement]
        public XmlElement[] XElements;


        [XmlElement("Cube")]
        public Cube[] Cube { get; set; }

        /// <summary>
        /// Builds a new list on each get, so changes to it do not reach the Cube array. A null
        /// array gives an empty list.
        /// </summary>
        [XmlIgnore]
        public List<Cube> CubeList
        {
            get
            {
                if (Cube != null)
                {
                    return new List<Cube>(Cube);
                }
                else
                {
                    return new List<Cube>();
                }
            }
        }
        /// <summary>
        /// Rebuilt on each get. ToDictionary throws if two cubes share a name or a name is null.
        /// </summary>
        [XmlIgnore]
        public Dictionary<string, Cube> CubeIndex
        {
            get { return CubeList.ToDictionary(x => x.Name, x => x); }
        }

        #region Attributes
        [XmlAttribute()]
        public String Name { get; set; }
        #endregion

        [XmlIgnore]
        public String ModulName { get { return Name; } }

        /// <summary>
        /// Cubes get their Parent only through this call.
        /// </summary>
        public void SetParent(Object parent)
        {
            Parent = parent;
            if (Cube != null)
            {
                foreach (Cube p in Cube)
                {
                    p.SetParent(this);
                }
            }
        }

        /// <summary>
        /// Returns the SQL script that saves the module's cubes.
        /// </summary>
        /// <returns></returns>
        public string ToSQL()
        {
            // A null name becomes empty, and single quotes are doubled, so Kunde's becomes
            // N'Kunde''s'.
            string query = "SET  @ModulNavn = N'" + (Name ?? string.Empty).Replace("'", "''") + "';\r\n";
            foreach (Cube c in CubeList)
            {
                query += c.ToSQL();
            }
            return query;
        }
    }
}
