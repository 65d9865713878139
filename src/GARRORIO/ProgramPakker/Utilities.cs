using System;
using System.Linq;
using System.IO;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Common;
using GARRORIO.Common;
using GARRORIO.Common.Exceptions;

namespace GARRORIO.ProgramPakker
{
    /// <summary>
    /// Hjælpeklasse med nyttige funktioner.
    /// </summary>
    public class Utilities
    {
        /// <summary>
        /// Returner SQL konfigurationsfilen, som er i samme mappe, som programmet der udføres.
        /// Der skal kun findes en SQL konfigurationsfil.
        /// Konfigurationsfilen skal have endevlsen "ConfigFile.xml". Der er ikke krav til filnavn for øvrigt.
        /// Hvis der findes 0 eller mere end 1 SQL konfigurationsfiler, returneres alle fejl og der returneres null.
        /// </summary>
        /// <param name="extractDirectory">Folder som programmet udføres i</param>
        public static FileInfo GetSQLConfigFile(string extractDirectory, out string errorList)
        {
            FileInfo sqlConfigFile = null;
            FileInfo[] sqlConfigFileList;

            errorList = String.Empty;

            // Find SQL konfigurationsfilen
            DirectoryInfo d = new DirectoryInfo(extractDirectory);
            // GetFiles matches the pattern case-insensitively on Windows, so any file whose name
            // ends in "ConfigFile.xml" counts, including one named exactly "ConfigFile.xml".
            sqlConfigFileList = d.GetFiles("*ConfigFile.xml");

            // Exactly one match is required. With zero or several matches, errorList explains why
            // and the method returns null, so callers must check for null before use.
            if (sqlConfigFileList.Count() == 0)
            {
                // The message ends with two spaces so callers can append further error texts
                // directly after it.
                errorList = "SQL configfil \"(*ConfigFile.xml)\" findes ikke i mappe: \"" + extractDirectory + "\".  ";
            }
            else if (sqlConfigFileList.Count() > 1)
            {
                errorList = "Mere end 1 SQL configfil \"(*ConfigFile.xml)\" findes i mappe: \"" + extractDirectory + "\".  ";
            }
            else if (sqlConfigFileList.Count() == 1)
            {
                sqlConfigFile = sqlConfigFileList[0];
            }

            return sqlConfigFile;
        }


        /// <summary>
        /// Returner Scripts konfigurationsfilen, som er i samme mappe, som programmet der udføres.
        /// Der skal kun findes en Scripts.xml konfigurationsfil.
        /// Konfigurationsfilen skal have endevlsen "*Scripts.xml". Der er ikke krav til filnavn for øvrigt.
        /// Hvis der findes 0 eller mere end 1 SQL konfigurationsfiler, returneres alle fejl og der returneres null.
        /// </summary>
        /// <param name="extractDirectory">Folder som programmet udføres i</param>
        public static FileInfo GetScriptsConfigFile(string extractDirectory, out string errorList)
        {
            FileInfo sqlConfigFile = null;
            FileInfo[] sqlConfigFileList;

            errorList = String.Empty;

            // Find SQL konfigurationsfilen
            DirectoryInfo d = new DirectoryInfo(extractDirectory);
            // The pattern matches any name ending in "Scripts.xml", so a file such as
            // "OldScripts.xml" left in the folder makes the lookup ambiguous.
            sqlConfigFileList = d.GetFiles("*Scripts.xml");

            if (sqlConfigFileList.Count() == 0)
            {
                errorList = "Scripts configfil \"(*Scripts.xml)\" findes ikke i mappe: \"" + extractDirectory + "\".  ";
            }
            else if (sqlConfigFileList.Count() > 1)
            {
                // This message names the "*ConfigFile.xml" pattern even though the search used
                // "*Scripts.xml".
                errorList = "Mere end 1 Scripts configfil \"(*ConfigFile.xml)\" findes i mappe: \"" + extractDirectory + "\".  ";
            }
            else if (sqlConfigFileList.Count() == 1)
            {
                sqlConfigFile = sqlConfigFileList[0];
            }

            return sqlConfigFile;
        }


        #region 2017-02-14

        /// <summary>
        /// Indsæt parameter værdi i en SQL streng, hvor hver " ' " i parameter værdien fordobles.
        /// </summary>
        /// <param name="strSQL"></param>
        /// <param name="parameterName"></param>
        /// <param name="parameterValue"></param>
        static public string AddSQLParameter(String strSQL, String parameterName, String parameterValue)
        {
            // Quotes are doubled so the value stays inside a T-SQL string literal. For example,
            // O'Brien becomes O''Brien.
            parameterValue = parameterValue.Replace("'", "''");
            // Every occurrence of parameterName is replaced, including any name that merely
            // contains it. Replace longer names first when one name is a prefix of another, such
            // as @Id and @IdType.
            strSQL = strSQL.Replace(parameterName, parameterValue);
            return strSQL;
        }

        /// <summary>
        /// Indsæt boolsk parameter værdi i en SQL streng som "1" eller "0".
        /// </summary>
        /// <param name="strSQL"></param>
        /// <param name="parameterName"></param>
        /// <param name="parameterValue"></param>
        static public string AddSQLParameterBoolean(String strSQL, String parameterName, Boolean parameterValue)
        {
            string b = "1";

            if (parameterValue == false) {
                b = "0";
            }

            strSQL = strSQL.Replace(parameterName, b);
            
            return strSQL;
        }

        /// <summary>
        /// Indsæt dato parameter værdi i en SQL streng i formatet "yyyy-MM-dd HH:mm:ss"; DateTime.MinValue indsættes som tom værdi.
        /// </summary>
        /// <param name="strSQL"></param>
        /// <param name="parameterName"></param>
        /// <param name="parameterValue"></param>
        static public string AddSQLParameterDatetime(String strSQL, String parameterName, DateTime parameterValue)
        {
            if (parameterValue == DateTime.MinValue) {
                // DBNull.Value.ToString() is an empty string, so the placeholder is removed rather
                // than replaced by the SQL keyword NULL.
                strSQL = strSQL.Replace(parameterName, System.DBNull.Value.ToString());
            }
            else {
                // Uses the current culture's separators. For example, 14 Feb 2017 at 09:05:00
                // gives "2017-02-14 09:05:00" with the usual ':' time separator.
                string a = String.Format("{0:yyyy-MM-dd HH:mm:ss}", parameterValue);
                strSQL = strSQL.Replace(parameterName, a);
            }
            

            return strSQL;
        }


        #endregion

    }

}
