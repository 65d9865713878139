/*
 * Saves and deletes web scripts in a database by running stored procedures, building their text by
 * replacing placeholders in fixed EXEC strings. DeployPS1 calls Delete once per datamart and then
 * Save for each script, passing the datamart database.
 */
using System;
using GARRORIO.Framework.Interface;
using GARRORIO.Common.Exceptions;
using GARRORIO.Common;
using GARRORIO.ProgramPakker;

namespace RensaRix
{
    public class WebScriptsDB
    {
        #region SQL
        private const string cSystem_GemWebScripts = "EXEC System_GemWebScripts @ScriptNavn='#ScriptNavn#', @ScriptType='#ScriptType#', @ScriptVaerdi='#ScriptVaerdi#'";
        private const string cSystem_SletWebScripts = "EXEC System_SletWebScripts @ScriptID='#ScriptID#'";
        #endregion

        #region Pulic methods
        public WebScriptsDB()
        {
        }

        /// <summary>
        /// Does nothing when the name, type or content is null or empty. Failures are rethrown with
        /// the full SQL text, which includes the script content.
        /// </summary>
        public void Save(ISQLDatabase edvDatabase, string scriptNavn, string scriptType, string scriptVaerdi)
        {
            if (!string.IsNullOrEmpty(scriptNavn) && !string.IsNullOrEmpty(scriptType) && !string.IsNullOrEmpty(scriptVaerdi))
            {
                string SQL = string.Empty;
                try
                {
                    SQL = cSystem_GemWebScripts;
                    SQL = Utilities.AddSQLParameter(SQL, "#ScriptNavn#", scriptNavn);
                    SQL = Utilities.AddSQLParameter(SQL, "#ScriptType#", scriptType);
                    SQL = Utilities.AddSQLParameter(SQL, "#ScriptVaerdi#", scriptVaerdi);
                    edvDatabase.ExecuteImmediate(SQL);
                }
                catch (Exception ex)
                {
                    throw new SQLException("Fejl i eksekvering af SQL scriptet (WebScripts 1): \"" + SQL + "\".", ex);
                }
            }
        }
        /// <summary>
        /// Always sends ScriptID 0 and takes no other input besides the database.
        /// </summary>
        public void Delete(ISQLDatabase edvDatabase)
        {
            string SQL = string.Empty;
            try
            {
                SQL = cSystem_SletWebScripts;
                SQL = Utilities.AddSQLParameter(SQL, "#ScriptID#", "0");
                edvDatabase.ExecuteImmediate(SQL);
            }
            catch (Exception ex)
            {
                throw new SQLException("Fejl i eksekvering af SQL scriptet (WebScripts 2): \"" + SQL + "\".", ex);
            }
        }
        #endregion
    }
}
