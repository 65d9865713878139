/*
 * Root object for deserializing a SysSQLConfig XML document of DatabaseType elements. GetInfo
 * flattens these into the query dictionary that SQLFactory and SQLHelper search by key.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GARRORIO.Framework.Classes {
    /// <remarks/>
    [System.Xml.Serialization.XmlRootAttribute("SysSQLConfig", Namespace = "", IsNullable = false)]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class SysSQLConfig {
        

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("DatabaseType", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        public DatabaseType[] DatabaseTypes {
            get;
            set;
        }
        /// <summary>
        /// Den generiske metode der udstiller SQL kommandoerne i form af en dictionary
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetInfo() {
            Dictionary<string, string> res = new Dictionary<string, string>();

            foreach (var dbtype in this.DatabaseTypes) {
                foreach (var method in dbtype.Methods) {
                    foreach (var map in method.TypeMappings) {
                        // Gives keys such as database type, mapping name and method, joined with
                        // dots. Dictionary.Add throws on a repeated key, so a duplicate mapping
                        // fails the whole call.
                        res.Add(dbtype.Name + "." + map.Name + "." + method.Name, map.Value);
                    }
                }
            }
            return res;
        }
    }
}
