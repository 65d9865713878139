/*
 * Each instance holds one script entry: its name, folder, file name and type. GetPluginScripts
 * loads all entries from an XML file for PostProcess in the plugin.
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
    public string Fil { get; set; }
    public string Type { get; set; }

    #endregion Properties


    #region Counstructors

    public WebKonfigurationPluginScripts()
    {
    }

    #endregion Counstructors


    #region Stuf

    public List<WebKonfigurationPluginScripts> GetPluginScripts(string scriptConfigFileFullName)
    {
      List<WebKonfigurationPluginScripts> scripts = new List<WebKonfigurationPluginScripts>();

      try
      {
        // Expects the root <scripts> with <script Navn="..."> children holding <Sti>, <Fil> and
        // <Type>. A different root name yields an empty list, and a missing attribute or element
        // yields null.
        scripts = XDocument.Load(scriptConfigFileFullName).Elements("scripts").Elements("script")
             .Select(scs => new WebKonfigurationPluginScripts
             {
               Navn = (string)scs.Attribute("Navn"),
               Sti = (string)scs.Element("Sti"),
               Fil = (string)scs.Element("Fil"),
               Type = (string)scs.Element("Type")
             }).ToList();
      }
      catch (Exception ex)
      {
        // Load and parse errors are rethrown with the file path and message only. The original
        // exception is not attached as an inner exception.
        throw new ApplicationException(string.Format("WebKonfigurationPluginScripts().GetPluginScripts(): {0} {1}", scriptConfigFileFullName, ex.Message));
      }

      return scripts;
    }

    #endregion Stuf
  }
}
