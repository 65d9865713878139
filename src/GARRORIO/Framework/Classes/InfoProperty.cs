/*
 * Holds one XML element as a "name" attribute plus its text content, for the XmlSerializer.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace GARRORIO.Framework.Classes
{
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class InfoProperty
    {
        [XmlAttribute("name")]
        public String Name { get; set; }

        [XmlText]
        public String Value { get; set; }
    }
}
