/*
 * Stores and reads named flag values in a database by filling placeholders in SQL templates from
 * Const and running them through the given ISQLDatabase. LoadFlag and SaveFlag both pass their
 * values through AddSQLParameter, which escapes quotes before substituting. The plugin-info
 * methods keep no state and touch no server.
 */
using System;
using System.Collections;

using GARRORIO.Common;
using GARRORIO.Common.Exceptions;
using GARRORIO.Framework.Interface;
using GARRORIO.Interfaces.DataAccess;

namespace GARRORIO.DataAccess.Common 
{
	/// <summary>
	/// Klassen indeholder diverse data både til ETL og single-pakken
	/// </summary>
	public class DataWarehouseCubePluginConfigDAO : IDataWarehouseTALRENIXPluginConfigDAO, IDataWarehouseConfigDAO
	{
		#region Constructors

		public DataWarehouseCubePluginConfigDAO() { }

		#endregion

		#region Interface methods
        /// <summary>
        /// Saves nothing. LoadSpecificPluginInfo hands back the same object it was given, with no
        /// database access.
        /// </summary>
        public void SaveSpecificPluginInfo(ISQLServer sqlServer, ILDVPluginInfo thisPluginInfo) { }
        public ILDVPluginInfo LoadSpecificPluginInfo(ISQLServer sqlServer, ILDVPluginInfo thisPluginInfo)
        {
            return thisPluginInfo;
        }

        public string LoadFlag(ISQLDatabase db, string flagName)
        {
            try
            {
                string strSQL = Const.SQL_SELECT_FLAG;
                strSQL = AddSQLParameter(strSQL, "#Flag#", flagName);
                Hashtable ht = db.ExecuteWithResults(strSQL);
                // Only the first returned row is read, and from it only the "Vaerdi" column. When
                // no row matches, the result is null.
                if (ht.Count > 0)
                {
                    return Functions.GetHashTableValueAsString(ht[0] as Hashtable, "Vaerdi");
                }

                return null;
            }
            catch (Exception ex)
            {
                // Every failure, including one from AddSQLParameter on a null flag name, is
                // rethrown as FatalSystemException naming the flag and the database.
                throw new FatalSystemException("Kunne ikke læse flag ved navn '" + flagName + "' i " + db.Name + ".", ex);
            }
        }

        public void SaveFlag(ISQLDatabase db, string flagName, string flagValue)
        {
            try
            {
                string strSQL = Const.SQL_UPDATE_FLAG;
                strSQL = AddSQLParameter(strSQL, "#Flag#", flagName);
                // The flag name is substituted before the value, and each placeholder is replaced
                // wherever it occurs in the template.
                strSQL = AddSQLParameter(strSQL, "#Vaerdi#", flagValue);
                db.ExecuteImmediate(strSQL);
            }
            catch (Exception ex)
            {
                throw new FatalSystemException("Kunne ikke gemmme flag ved navn '" + flagName + "' i " + db.Name + ".", ex);
            }
        }
        #endregion

        /// <summary>
        /// Doubles every single quote and then replaces every occurrence of the placeholder. For
        /// example, O'Brien becomes O''Brien. A null value throws NullReferenceException, which the
        /// callers wrap.
        /// </summary>
        private string AddSQLParameter(string strSQL, string parameterName, string parameterValue)
        {
            // hvis værdien har et ' i sig, skal denne matches med et ekstra ' for at SQL virker
            parameterValue = parameterValue.Replace("'", "''");

            strSQL = strSQL.Replace(parameterName, parameterValue);
            return strSQL;
        }
    }
}
