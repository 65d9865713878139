using System;
using System.Collections;
using GARRORIO.Common;
using GARRORIO.Common.Exceptions;
using GARRORIO.Framework.Interface;
using GARRORIO.Interfaces.DataAccess;
using Microsoft.SqlServer.Management.Smo;
using GARRORIO.Domain.InfoClasses;
using GARRORIO.Interfaces.Info;

namespace GARRORIO.DataAccess.Common
{
    public class DataWarehouseSLSPluginConfigDAO : IDataWarehouseTALRENIXPluginConfigDAO, IDataWarehouseConfigDAO
    {
        private string AddSQLParameter(string strSQL, string parameterName, string parameterValue)
        {
            // Doubles single quotes so the value stays inside a quoted SQL literal; a null value
            // throws.
            parameterValue = parameterValue.Replace("'", "''");
            // Every occurrence of the placeholder is replaced, and text inserted earlier can be
            // matched by a later placeholder name.
            strSQL = strSQL.Replace(parameterName, parameterValue);
            return strSQL; 
        }


        /// <summary>
        /// Load et flag værdi fra tabellen GARRORIOFlag.
        /// </summary>
        /// <param name="db">Databasen hvor flag tabllen findes.</param>
        /// <param name="flagName">Navnet på flaget</param>
        /// <returns> Værdien som flaget indeholder.</returns>
        public string LoadFlag(ISQLDatabase db, string flagName)
        {
            try
            {
                string sql = Const.SQL_SELECT_FLAG;
                sql = AddSQLParameter(sql, "#Flag#", flagName);
                Hashtable results = db.ExecuteWithResults(sql);

                // Only the first row is used; an absent flag yields null, not an empty string.
                if (results.Count > 0)
                    return Functions.GetHashTableValueAsString(results[0] as Hashtable, "Vaerdi");
                else
                    return null;
            }
            catch (Exception ex)
            {
                // Kan ikke læse flaget.
                throw new FatalSystemException("Kunne ikke læse flag ved navn '" + flagName + "' i " + db.Name + ".", ex);
            }
        }
        /// <summary>
        /// Gemmer et flag i i tabellen GARRORIOFlag.
        /// </summary>
        /// <param name="db">Databasen hvor flag tabllen findes.</param>
        /// <param name="flagName">Navnet på flaget</param>
        /// <param name="flagValue">Den værdi som flaget skal indeholde.</param>
        public void SaveFlag(ISQLDatabase db, string flagName, string flagValue)
        {
            try
            {
                // Insert-or-update behaviour for a flag that does not yet exist is decided by the
                // shared template.
                string sql = Const.SQL_UPDATE_FLAG;

                sql = AddSQLParameter(sql, "#Flag#", flagName);
                // A null flagValue throws inside the escaping step and is reported as a failed
                // save.
                sql = AddSQLParameter(sql, "#Vaerdi#", flagValue);
                db.ExecuteImmediate(sql);
            }
            catch (Exception ex)
            {
                // Kan ikke gemme flaget.
                throw new FatalSystemException("Kunne ikke gemmme flag ved navn '" + flagName + "' i " + db.Name + ".", ex);
            }
        }
        
        

        /// <summary>
        /// Load specific plugin info.
        /// </summary>
        /// <param name="sqlServer">SQL server instance</param>
        /// <param name="thisPluginInfo">The plug-in info to be loaded into.</param>
        /// <returns>The plugin info that has been loaded.</returns>
        public ILDVPluginInfo LoadSpecificPluginInfo(ISQLServer sqlServer, ILDVPluginInfo thisPluginInfo)
        {
            // Returns the given object unchanged; nothing is read from the database for this
            // plug-in.
            return thisPluginInfo;
        }

        public void SaveSLSTableViews(ISQLServer sqlServer, ILDVPluginInfo thisPluginInfo)
        {
        }

        public void SaveSLSTableViewFunctions(ISQLServer sqlServer, ILDVPluginInfo thisPluginInfo)
        {
        }

        /// <summary>
        /// Saving stores nothing for this plug-in, so only flags persist through this class.
        /// </summary>
        public void SaveSpecificPluginInfo(ISQLServer sqlServer, ILDVPluginInfo thisPluginInfo)
        {
        }

        /// <summary>
        /// Check version af server
        /// </summary>
        /// <param name="server">Serveren, som der skal tjekkes i mod</param>
        /// <returns>strin med version</returns>
        public string VersionTjek(ISQLServer server)
        {
            throw new NotImplementedException();
        }
    }
}
