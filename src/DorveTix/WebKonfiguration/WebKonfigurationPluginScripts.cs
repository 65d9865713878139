/*
 * Reads a package's script list from an XML file into objects, one per script element, each
 * holding a name, a folder, a file name and a type. DeployPS1 joins the folder and file to the
 * package's unpack folder and saves each script.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DorveTix.WebKonfiguration
{
    public class WebKonfigurationPluginScripts
    {
        #region Properties
        public string Navn { get; set; }
        public string Sti { get; set; }
        public String Fil { get; set; }
        public String Type { get; set; }
        #endregion Properties

        #region "Constructors"
        public WebKonfigurationPluginScripts()
        {
        }
        #endregion "Constructors"

        #region Load config file
        /// <summary>
        /// Uses no state of its own instance, so callers create an empty instance just to call it.
        /// Returns an empty list when the document root is not named scripts.
        /// </summary>
        public List<DorveTix.WebKonfiguration.WebKonfigurationPluginScripts> GetPluginScripts(String scriptConfigFileFullName)
        {
            List<DorveTix.WebKonfiguration.WebKonfigurationPluginScripts> result = new List<DorveTix.WebKonfiguration.WebKonfigurationPluginScripts>();
            try
            {
                // Navn comes from an attribute, while Sti, Fil and Type come from child elements.
                // A missing attribute or element gives null through the explicit string
                // conversion.
                result = XDocument.Load(scriptConfigFileFullName).Elements("scripts").Elements("script")
                .Select(scs => new DorveTix.WebKonfiguration.WebKonfigurationPluginScripts()
                {
                    Navn = (String)scs.Attribute("Navn")
                ,
                    Sti = (String)scs.Element("Sti")
                ,
                    Fil = (String)scs.Element("Fil")
                ,
                    Type = (String)scs.Element("Type")
                }).ToList();
            }
            catch (Exception ex)
            {
                // Any load or parse failure becomes an ApplicationException holding only the path
                // and the message. The original exception is not attached as inner.
                throw new ApplicationException(String.Format("WebKonfigurationPluginScripts().GetPluginScripts(): {0} {1}",
                    scriptConfigFileFullName,
                    ex.Message));
            }
            return result;
        }
        #endregion
    }
}
