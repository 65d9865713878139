/*
 * Holds one cube of a plugin module, read from XML attributes, and turns it into a SQL script that
 * saves it. ToSQL fills the constant template's placeholders with the cube's own values. Plugin
 * name, module name and cube ID go in as SQL variables, which the enclosing PluginCubeList, Plugin
 * and Modul scripts declare and set.
 */
using System;
using System.Xml.Serialization;
using System.Xml;
using GARRORIO.Common;

namespace GARRORIO.Framework.Classes.SSAS
{
    /// <summary>
    /// Represents a cube in a plugin module.
    /// </summary>
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class Cube : ElementObject
    {
        /// <summary>
        /// Excluded from XML. It is set only through SetParent, which Modul.SetParent calls with
        /// the owning module.
        /// </summary>
        [XmlIgnore]
        public Object Parent;

        /// <summary>
        /// Keeps child elements that no member maps.
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] XElements;

        #region Attributes
        [XmlAttribute()]
        public string Name { get; set; }

        [XmlAttribute()]
        public string Choosen { get; set; }

        [XmlAttribute()]
        public string Version { get; set; }

        [XmlAttribute()]
        public string Desc { get; set; }

        [XmlAttribute()]
        public string Perspectives { get; set; }

        [XmlAttribute()]
        public string Measures { get; set; }

        [XmlAttribute()]
        public string Dimensions { get; set; }

        /// <summary>
        /// Never read from XML. Code sets it, and it gives the #ErTilvalgt# flag.
        /// </summary>
        [XmlIgnoreAttribute()]
        public bool ErTilvalgt { get; set; }

        #endregion

        public void SetParent(Object parent)
        {
            Parent = parent;
        }

        /// <summary>
        /// Returns the SQL script that saves the cube.
        /// </summary>
        /// <returns></returns>
        public string ToSQL()
        {
            string cube = Const.SQL_GEM_SSAS_CUBE;
            // These three fill in variable names, not values. Modul.ToSQL and Plugin.ToSQL set
            // @ModulNavn and @PluginNavn before each cube's script.
            cube = Functions.AddSQLParameter(cube, "#PluginNavn#", "@PluginNavn");
            cube = Functions.AddSQLParameter(cube, "#ModulNavn#", "@ModulNavn");
            cube = Functions.AddSQLParameter(cube, "#Navn#", Name);
            cube = Functions.AddSQLParameter(cube, "#Beskrivelse#", Desc);
            cube = Functions.AddSQLParameter(cube, "#Perspectives#", Perspectives);
            cube = Functions.AddSQLParameter(cube, "#Dimensions#", Dimensions);
            cube = Functions.AddSQLParameter(cube, "#Version#", Version);
            cube = Functions.AddSQLParameterBoolean(cube, "#ErTilvalgt#", ErTilvalgt);
            // Only the exact string "Y" counts as chosen by default. "y", null or any other value
            // gives false.
            cube = Functions.AddSQLParameterBoolean(cube, "#ErTilvalgtStandard#", Choosen == "Y");
            cube = Functions.AddSQLParameter(cube, "#SSASCubeID#", "@SSASCubeID");

            return cube;
        }
    }
}
