/*
 * Reads a single flag value through the System_HentFlag procedure. The flag name is put into the
 * command's #Flag# placeholder with Utilities.AddSQLParameter, and the command runs on the
 * supplied ISQLDatabase. Any failure is rethrown as SQLException with the command text.
 */
using System;
using System.Data;
using GARRORIO.Framework.Interface;
using GARRORIO.Common.Exceptions;

namespace GARRORIO.ProgramPakker
{
    public class FlagDB
    {
        #region Constants (1) 

        private const string cSystemHentFlagProcedureName = "EXEC System_HentFlag @Flag = '#Flag#'";

        #endregion Constants 

        #region Constructors (1) 

        public FlagDB()
        {
        }

        #endregion Constructors 

        #region Methods (1) 

        // Public Methods (1) 

        public string GetFlagValueFromSystem_Flag(ISQLDatabase edvDatabase, string flagValue)
        {
            string resultValue = string.Empty;
            DataSet ds = null;
            string executeString = string.Empty;

            try
            {
                executeString = FlagDB.cSystemHentFlagProcedureName;
                executeString = Utilities.AddSQLParameter(executeString, "#Flag#", flagValue);

                ds = edvDatabase.ExecuteWithResultsAsDataSet(executeString);
                const int tableIndex = 0;
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[tableIndex].Rows.Count > 0)
                {
                    foreach (DataRow dr in ds.Tables[tableIndex].Rows)
                    {
                        // Each row overwrites resultValue, so the last row's FlagVarcharVaerdi
                        // wins. A DBNull cell gives an empty string, and no rows leave the initial
                        // empty string.
                        resultValue = dr["FlagVarcharVaerdi"].ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new SQLException("Fejl i eksekvering af SQL scriptet (Flag): \"" + executeString + "\".", ex);
            }

            return resultValue;
        }

        #endregion Methods 
    }
}
