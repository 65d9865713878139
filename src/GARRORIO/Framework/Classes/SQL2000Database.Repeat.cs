/*
 * Wraps an SMO Database for SQL Server 2000 behind the ISQLDatabase interface. Name and all script
 * execution go through the SMO object, and any execution failure is rethrown as a SQLException
 * carrying the database name and script text. A version-info Hashtable, when supplied, decides
 * whether the database counts as the EDV or a datamart. That type can be assigned only once while
 * it is still Undefined. Query results can also come back as a Hashtable of rows, each row being a
 * Hashtable of column name to value.
 */
#region Namespaces

using System;
using System.Data;
using System.Collections;
using Microsoft.SqlServer.Management.Smo;
using GARRORIO.Common;
using GARRORIO.Framework.Interface;

#endregion Namespaces

namespace GARRORIO.Framework.Classes
{
    /// <summary>
    /// ISQLDatabase implementation for SQL 2000.
    /// </summary>
    public class SQL2000Database : ISQLDatabase
    {
        /// <summary>
        /// Both constructors set this to the same SMO Database, but its setter can replace it
        /// without changing _smoDatabase, which Name and every execution method still use.
        /// </summary>
        private Object _objNativeSQLDatabase = null;
        private DBType _DBType;
        private DataWareHouseType _DataWareHouseType;
        private Hashtable _DatamartVersionInfo;
        private SQL2000Server _server;
        Database _smoDatabase;


        #region Constructors
        /// <summary>
        /// Leaves the version info empty and the type Undefined, so EDVName returns "" and
        /// DataWareHouseType can still be assigned once.
        /// </summary>
        public SQL2000Database(SQL2000Server server, Database smoDatabase)
        {
            _server = server;
            _smoDatabase = smoDatabase;
            _DBType = DBType.SQLServer2000;
            _DataWareHouseType = DataWareHouseType.Undefined;
            _DatamartVersionInfo = new Hashtable();
            _objNativeSQLDatabase = smoDatabase;
        }

        /// <summary>
        /// datamartVersionInfo must not be null, because ContainsKey is called on it; the table is
        /// kept by reference, and only the DatamartVersionInfo getter hands out copies.
        /// </summary>
        public SQL2000Database(SQL2000Server server, Database smoDatabase, Hashtable datamartVersionInfo)
        {
            _server = server;
            _smoDatabase = smoDatabase;
            _DBType = DBType.SQLServer2000;
            _DatamartVersionInfo = datamartVersionInfo;

            _DataWareHouseType = DataWareHouseType.Undefined;

            // Without this key the type stays Undefined; with it, "EDV" gives EDV and any other
            // value gives DataMart.
            if (datamartVersionInfo.ContainsKey("DatavarehusTypeNavn"))
            {
                _DatamartVersionInfo = datamartVersionInfo;

                // the datamart type
                if (datamartVersionInfo["DatavarehusTypeNavn"].ToString() == "EDV")
                {
                    _DataWareHouseType = DataWareHouseType.EDV;
                }
                else
                {
                    _DataWareHouseType = DataWareHouseType.DataMart;
                }
            }

            _objNativeSQLDatabase = smoDatabase;
        }
        #endregion Constructors

        #region IDBHandler Members

        public String Name
        {
            get
            {
                return _smoDatabase.Name;
            }
        }

        public ISQLServer Server
        {
            get { return _server; }
        }

        public void ExecuteImmediate(String strCommand)
        {
            try
            {
                // An empty command is skipped without touching the server, and a null command
                // throws inside the try, so it also surfaces as a SQLException.
                if (strCommand.Length > 0)
                {
                    _smoDatabase.ExecuteNonQuery(strCommand, Microsoft.SqlServer.Management.Common.ExecutionTypes.Default);
                }
            }
            catch (Exception ex)
            {
                throw new GARRORIO.Common.Exceptions.SQLException("Fejl i eksekvering af SQL scriptet: \"" + strCommand + "\".", ex);
            }
        }

        public DataSet ExecuteWithResultsAsDataSet(String strCommand)
        {
            DataSet ds = null;
            try
            {
                if (strCommand.Length > 0)
                {
                    // An empty command leaves ds null, and that null is returned.
                    ds = _smoDatabase.ExecuteWithResults(strCommand);
                }
            }
            catch (Exception ex)
            {
                
                Functions.Writeline("Database (" + Name + "):Fejl i eksekvering af SQL scriptet: \"" + strCommand + "\".");
                throw new GARRORIO.Common.Exceptions.SQLException("Database (" + Name + "):Fejl i eksekvering af SQL scriptet: \"" + strCommand + "\".", ex);
            }

            return ds;
        }

        /// <summary>
        /// Returnerer kun resultSetIndex 0
        /// </summary>
        /// <param name="strCommand"></param>
        /// <returns></returns>
        public Hashtable ExecuteWithResults(String strCommand)
        {
            // Only the first result set (index 0) is converted.
            return ExecuteWithResults(strCommand, 0);
        }

        /// <summary>
        /// Returnerer hver række i det valgte resultatsæt som en Hashtable (kolonnenavn -> værdi), med rækkens index som nøgle.
        /// </summary>
        /// <param name="strCommand"></param>
        /// <param name="resultSetIndex"></param>
        /// <returns></returns>
        public Hashtable ExecuteWithResults(String strCommand, Int32 resultSetIndex)
        {
            DataSet ds = null;
            Hashtable result = new Hashtable();

            try
            {
                if (strCommand.Length > 0)
                {
                    ds = _smoDatabase.ExecuteWithResults(strCommand);
                }
            }
            catch (Exception ex)
            {
                Functions.Writeline("Database (" + Name + "):Fejl i eksekvering af SQL scriptet: \"" + strCommand + "\".");
                throw new GARRORIO.Common.Exceptions.SQLException("Database (" + Name + "):Fejl i eksekvering af SQL scriptet: \"" + strCommand + "\".", ex);
            }

            // An empty command, a DataSet with no tables or a chosen table without rows all yield
            // an empty Hashtable, never null.
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[resultSetIndex].Rows.Count > 0)
            {
                DataTable dt = ds.Tables[resultSetIndex];

                // i is incremented before use, so the keys are zero-based: three rows give keys 0,
                // 1 and 2, in row order.
                Int32 i = 0;
                foreach (DataRow dr in dt.Rows)
                {
                    i += 1;
                    Hashtable record = new Hashtable();

                    foreach (DataColumn colheader in dt.Columns)
                    {
                        // Database NULLs arrive as DBNull.Value rather than null, so such columns
                        // are still stored, with DBNull.Value as their value.
                        if (dr[colheader] != null)
                        {
                            String columnName = colheader.ColumnName;
                            Object v = dr[colheader];

                            if (columnName == null) { columnName = ""; }
                            record.Add(columnName, v);
                        }
                    }

                    // We use the index as key
                    result.Add(i - 1, record);
                }
            }

            return result;
        }

        public Boolean IsInTransaction()
        {
            // Only the first cell of the first row is read: a number above 0 means a transaction
            // is open, a value that cannot convert counts as false, and an empty result returns
            // false.
            DataSet transactionCountDs = _smoDatabase.ExecuteWithResults(Const.SQL_IS_IN_TRANSACTION);
            Boolean retVal;

            if (transactionCountDs.Tables[0].Rows.Count > 0 &&
                transactionCountDs.Tables[0].Columns.Count > 0)
            {
                try
                {
                    retVal = (Convert.ToInt32(transactionCountDs.Tables[0].Rows[0][0]) > 0);
                }
                catch
                {
                    retVal = false;
                }
            }
            else
            {
                return false;
            }
            return retVal;
        }

        /// <summary>
        /// Native SQL Database object
        /// </summary>
        public Object NativeSQLDatabaseObject
        {
            get { return _objNativeSQLDatabase; }
            set { _objNativeSQLDatabase = value; }
        }

        /// <summary>
        /// The database type
        /// </summary>
        public DBType DBType
        {
            get { return _DBType; }
            set { _DBType = value; }
        }

        /// <summary>
        /// The datawarehouse type
        /// </summary>
        public DataWareHouseType DataWareHouseType
        {
            get { return _DataWareHouseType; }
            set
            {
                // Once the type leaves Undefined, later assignments are ignored; for example, a
                // database classified as EDV by the constructor stays EDV even if DataMart is
                // assigned.
                if (_DataWareHouseType == DataWareHouseType.Undefined)
                {
                    _DataWareHouseType = value;
                }
            }

        }

        /// <summary>
        /// The EDV database name if it exists
        /// </summary>
        public String EDVName
        {
            get
            {
                // Returns "" when the key is absent, which always happens for instances built with
                // the first constructor.
                if (_DatamartVersionInfo.ContainsKey("EDVDatabase"))
                    return _DatamartVersionInfo["EDVDatabase"].ToString();
                else
                    return "";
            }
        }


        public Hashtable DatamartVersionInfo
        {
            get
            {
                // Shallow copy: callers can add or remove keys without changing this instance, but
                // the value objects themselves are shared.
                return (Hashtable)_DatamartVersionInfo.Clone();
            }
        }
        #endregion
    }
}
