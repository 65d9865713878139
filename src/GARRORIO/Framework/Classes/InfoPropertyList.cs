using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GARRORIO.Framework.Classes
{
    /// <summary>
    /// Programmets info-fil (&lt;program&gt;_Info.xml): en liste af navngivne værdier.
    /// </summary>
    [XmlRoot("InfoPropertyList", Namespace = "", IsNullable = false)]
    public class InfoPropertyList
    {
        [XmlElement("InfoProperty")]
        public InfoProperty[] InfoProperties { get; set; }

        /// <summary>
        /// Værdierne efter navn; et navn, der står to gange, giver ArgumentException.
        /// </summary>
        public Dictionary<String, String> GetInfo()
        {
            Dictionary<String, String> res = new Dictionary<String, String>();
            if (InfoProperties != null)
            {
                foreach (InfoProperty property in InfoProperties)
                {
                    res.Add(property.Name, property.Value);
                }
            }
            return res;
        }
    }
}
