using System.Xml.Serialization;

namespace GARRORIO.Framework.Classes {
    /// <summary>
    /// En databasetype (f.eks. EDV eller DM) i SQLConfig-filen med dens metoder.
    /// </summary>
    [XmlType(AnonymousType = true)]
    public class DatabaseType {
        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlElement("Method")]
        public DatabaseTypeMethod[] Methods { get; set; }
    }

    /// <summary>
    /// En metode (f.eks. GetList eller Save) med SQL pr. typemapning.
    /// </summary>
    [XmlType(AnonymousType = true)]
    public class DatabaseTypeMethod {
        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlElement("TypeMapping")]
        public DatabaseTypeMethodTypeMapping[] TypeMappings { get; set; }
    }

    /// <summary>
    /// SQL-kommandoen for én type; teksten er SQL'en.
    /// </summary>
    [XmlType(AnonymousType = true)]
    public class DatabaseTypeMethodTypeMapping {
        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlText]
        public string Value { get; set; }
    }
}
