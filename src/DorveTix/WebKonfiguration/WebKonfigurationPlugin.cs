/*
 * A wizard plugin that registers the web configuration dialog and stores its two values as
 * database flags. LoadConfiguration fills plugin info from the flags when the plugin was chosen in
 * the last wizard run, and otherwise falls back to defaults in Configuration. PostProcess opens
 * one named transaction and writes both flags. It then inserts the scripts listed in an XML file
 * into System_WebScripts and commits, or rolls back on failure. The script file contents are read
 * through GetScriptFileContens.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;

using GARRORIO.Framework.Common;
using GARRORIO.Framework.Classes;
using DallaVel;
using GARRORIO.Common;
using GARRORIO.Common.Exceptions;
using System.Collections.Generic;

namespace DorveTix.WebKonfiguration
{
  /// <summary>
  /// Plugin til registrering af generel web konfigurationsserver
  /// </summary>
  public class WebKonfigurationPlugin : CALDALIA_Plugin
  {
    #region Constants

    private const string c_KonfigurationsServerURL = "WebKonfigurationURL";
    private const string c_KonfigurationsServerPrefix = "WebKonfigurationPrefix";

    private const string c_SQLTransactionName = "ExtWebKonfigurationPlugin";

    #endregion Constants


    #region Construtctors

    public WebKonfigurationPlugin(GARRORIOPluginInfo thisPluginInfo, GARRORIOState state)
      : base(thisPluginInfo, state)
    {
      _dialogs = new ArrayList();
      _dialogs.Add(new WebKonfigurationDialog(_pluginInfo.IdentityName, _stateController));
    }

    #endregion Construtctors


    #region Other stuff

    /// <summary>
    /// Metoden indlæser pluginnets konfiguration fra databasen eller fra standardopsætningen.
    /// </summary>
    public override void LoadConfiguration()
    {
      string URL = string.Empty;
      string Prefix = string.Empty;
      if (_pluginInfo.ChosenInLastWizardRun)
      {
        base.LoadConfiguration();

        // Kun læse fra en eksisterende database, skrivning sker når wizarden gennemføres
        if (SQLServer.DatabaseDM != null)
        {
          bool? _value;
          // The boolean output of GetFlagDM is not used. Only the string value of each flag is
          // kept.
          SQLServer.GetFlagDM(c_KonfigurationsServerURL, out URL, out _value);
          SQLServer.GetFlagDM(c_KonfigurationsServerPrefix, out Prefix, out _value);

          _pluginInfo["tbxWebsiteUrl"] = URL;
          _pluginInfo["tbxWebsitePrefix"] = Prefix;
        }
      }

      // URL is still empty when the plugin was not chosen last time, when there is no database, or
      // when the flag was blank. A blank Configuration default leaves plugin info unchanged.
      if (string.IsNullOrEmpty(URL))
      {
        URL = Configuration.WebKonfigurationWebServerURL;
        if (!string.IsNullOrEmpty(URL))
          _pluginInfo["tbxWebsiteUrl"] = URL;
      }
      if (string.IsNullOrEmpty(Prefix))
      {
        Prefix = Configuration.WebKonfigurationWebServerMappe;
        if (!string.IsNullOrEmpty(Prefix))
          _pluginInfo["tbxWebsitePrefix"] = Prefix;
      }
    }

    /// <summary>
    /// Metoden kaldes når wizarden gennemføres korrekt og brugeren har valgt OK, 
    /// typisk til afsluttende opdatering.
    /// </summary>
    public override GARRORIOPluginPostProcessResult PostProcess()
    {
      base.PluginManager_PluginMessage(1, _pluginInfo.DisplayName + "::Postprocess " + DateTime.Now.ToString());
      
      // The base result object is kept in _postProcessResult and updated below with the success
      // state or the exceptions.
      _postProcessResult = base.PostProcess();

      try
      {
        string URL = _pluginInfo["tbxWebsiteUrl"];
        string Prefix = _pluginInfo["tbxWebsitePrefix"];

        // Opdater aktuelle sted med nye værdier
        SQLServer.BeginTransaction(c_SQLTransactionName);

        base.PluginManager_PluginMessage(2, c_SQLTransactionName);

        // Gem værdier til de aktuelle flag - Base
        string cmdSql = Const.SQL_UPDATE_FLAG;
        // The first placeholder names the flag, and the second carries the value saved from the
        // dialog.
        cmdSql = Functions.AddSQLParameter(cmdSql, "#Flag#", c_KonfigurationsServerURL);
        cmdSql = Functions.AddSQLParameter(cmdSql, "#Vaerdi#", URL);

        base.PluginManager_PluginMessage(3, cmdSql);

        SQLServer.DatabaseDM.ExecuteImmediate(cmdSql);

        cmdSql = Const.SQL_UPDATE_FLAG;
        cmdSql = Functions.AddSQLParameter(cmdSql, "#Flag#", c_KonfigurationsServerPrefix);
        cmdSql = Functions.AddSQLParameter(cmdSql, "#Vaerdi#", Prefix);

        base.PluginManager_PluginMessage(3, cmdSql);

        SQLServer.DatabaseDM.ExecuteImmediate(cmdSql);

        // Gem Generel web konfigurationsscripts
        try
        {
          string wsDLT001ScriptsFile = _pluginInfo["WebKonfigurationPluginScriptsFileName"];
          string WebKonfigurationScriptsFi = Path.Combine(_pluginInfo.PluginFolderName, "bin");
          WebKonfigurationScriptsFi = Path.Combine(WebKonfigurationScriptsFi, wsDLT001ScriptsFile);

          WebKonfigurationPluginScripts WebKonfigurationPluginScripts = new WebKonfigurationPluginScripts();
          List<WebKonfigurationPluginScripts> werr = WebKonfigurationPluginScripts.GetPluginScripts(WebKonfigurationScriptsFi);
          foreach (var wks in werr)
          {
            // Script files are found relative to the current working directory, not the plugin
            // folder.
            string scriptFileFullName = Path.Combine(Path.GetFullPath("."), wks.Sti);
                  scriptFileFullName = Path.Combine(scriptFileFullName, wks.Fil);

            string scriptFileContens = GetScriptFileContens(scriptFileFullName);
            // A missing script file reads as an empty string and is skipped without any message.
            if (!string.IsNullOrEmpty(scriptFileContens))
            {

              // Because of IF NOT EXISTS, a script whose name is already stored is never
              // overwritten, so running this again adds only new names.
              string scriptSql = @"IF NOT EXISTS (SELECT 1 FROM dbo.System_WebScripts WHERE [ScriptNavn]='#ScriptNavn#')
EXEC System_GemWebScripts @ScriptNavn='#ScriptNavn#', @ScriptType='#ScriptType#', @ScriptVaerdi='#ScriptVaerdi#'";
              scriptSql = Functions.AddSQLParameter(scriptSql, "#ScriptNavn#", wks.Navn);
              scriptSql = Functions.AddSQLParameter(scriptSql, "#ScriptType#", wks.Type);
              scriptSql = Functions.AddSQLParameter(scriptSql, "#ScriptVaerdi#", scriptFileContens);

              string stmCut = string.Empty;
              // Only the first 100 characters go to the log. A shorter statement is logged without
              // its last character.
              if (scriptSql.Length > 100) { stmCut = scriptSql.Substring(0, 100); }
              else { stmCut = scriptSql.Substring(0, scriptSql.Length - 1); }
              base.PluginManager_PluginMessage(3, stmCut);

              SQLServer.DatabaseDM.ExecuteImmediate(scriptSql);
            }
          }
        }
        catch (Exception ex)
        {
          ExceptionLogging.Log(ex.Message);
          base.PluginManager_PluginMessage(1, _pluginInfo.DisplayName + "::Fejl : " + ex.Message + DateTime.Now.ToString());
        }

        // The commit runs even after the script block has failed. Only errors from the flag
        // updates or the commit itself lead to the rollback below.
        SQLServer.CommitTransaction(c_SQLTransactionName);

        base.PluginManager_PluginMessage(1, _pluginInfo.DisplayName + "::Postprocess færdig " + DateTime.Now.ToString());

        _postProcessResult.RunSucceeded = true;
      }
      catch (Exception ex)
      {
        ExceptionLogging.Log(ex);
        base.PluginManager_PluginMessage(3, ex.Message);

        // The exception is logged, stored in the result and marked as a failed run instead of
        // being rethrown.
        SQLServer.RollbackTransaction(c_SQLTransactionName);

        _postProcessResult.Exceptions.Add(ex);
        _postProcessResult.RunSucceeded = false;
      }

      return _postProcessResult;
    }

    /// <summary>
    /// Metoden retunerer indhold i scriptfil.
    /// </summary>
    public string GetScriptFileContens(string fileFullName)
    {
      string fileContent = string.Empty;

      // A path that FileInfo rejects raises FatalSystemException. A path that is valid but does
      // not exist returns an empty string.
      FileInfo fileInfo = NewFileInfo(fileFullName);
      if (fileInfo.Exists)
      {
        fileContent = Functions.ReadFileContent(fileInfo);
      }

      return fileContent;
    }

    private FileInfo NewFileInfo(string fileName)
    {
      try
      {
        return new FileInfo(fileName);
      }
      catch (Exception ex)
      {
        throw new FatalSystemException("Kunne ikke læse filen med filnavnet '" + fileName + "'.", ex);
      }
    }


    #endregion Other stuff
  }
}
