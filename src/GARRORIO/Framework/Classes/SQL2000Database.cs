using System;
using GARRORIO.Common.Exceptions;

using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Common;
using GARRORIO.Common;
using System.Collections;
using System.Windows.Forms;
using System.Data;
using GARRORIO.Framework;
using GARRORIO.Framework.Interface;

namespace GARRORIO.Framework.Classes
{
    /// <summary>
    /// Represents a SQL Database
    /// </summary>
    public class SQL2000Database : ISQLDatabase
    {
        /// <summary>
        /// private member variable - the 'natively typed' SQL Database
        /// </summary>
        private object _objNativeSQLDatabase;

        /// <summary>
        /// private member variable - the type of DB, SQL2000Database 
        /// </summary>
        private DBType _DBType;

        /// <summary>
        /// private member variable - the data warehouse type, i.e. DM or DV
        /// </summary>
        private DataWareHouseType _DataWareHouseType;

        /// <summary>
        /// private member variable - the database's datamart version info
        /// </summary>
        private Hashtable _DatamartVersionInfo;

        /// <summary>
        /// Private member variable - the sql server the database belongs to.
        /// </summary>
        private SQL2000Server _server;

        /// <summary>
        /// private member variable - the SMO database object 
        /// </summary>
        private Database _smoDatabase;


        /// <summary>
        /// initializes a SQL2000 database object
        /// </summary>
        /// <param name="server">the server the database belongs to</param>
        /// <param name="smoDatabase">the SMO object</param>
        public SQL2000Database(SQL2000Server server, Database smoDatabase)
        {
            _server = server;
            _smoDatabase = smoDatabase;

            _DBType = DBType.SQL2000Database;
            // Without version info the database stays DataHarmoniseringsLag, which is also the
            // only state in which the DataWareHouseType setter allows a change.
            _DataWareHouseType = DataWareHouseType.DataHarmoniseringsLag;
            _DatamartVersionInfo = new Hashtable();
            _objNativeSQLDatabase = smoDatabase;
        }


        /// <summary>
        /// initializes a SQL2000 database object, and setting db type
        /// </summary>
        /// <param name="server">the server the database belongs to</param>
        /// <param name="smoDatabase">the SMO object</param>
        /// <param name="datamartVersionInfo">the versioninfo for the datamart. Used to set datawarehouse type (DM or DV)</param>
        public SQL2000Database(SQL2000Server server, Database smoDatabase, Hashtable datamartVersionInfo)
        {
            _server = server;
            _smoDatabase = smoDatabase;

            _DBType = DBType.SQL2000Database;
            _DatamartVersionInfo = datamartVersionInfo;
            _DataWareHouseType = DataWareHouseType.DataHarmoniseringsLag;

            // Only "EDV" marks a warehouse; any other DatavarehusTypeNavn value, including an
            // empty one, counts as a data mart. A null table throws here.
            if (datamartVersionInfo.ContainsKey("DatavarehusTypeNavn"))
            {
                _DatamartVersionInfo = datamartVersionInfo;
                if (datamartVersionInfo["DatavarehusTypeNavn"].ToString() == "EDV")
                {
                    _DataWareHouseType = DataWareHouseType.DataVarehus;
                }
                else
                {
                    _DataWareHouseType = DataWareHouseType.DataMart;
                }
            }
            
            _objNativeSQLDatabase = smoDatabase;
        }

        
        /// <summary>
        /// returns the database name
        /// </summary>
        public string Name
        {
            get { return _smoDatabase.Name; }
        }

        
        /// <summary>
        /// returns the SQL server the database belongs to
        /// </summary>
        public ISQLServer Server
        {
            get { return _server; }
        }


        /// <summary>
        /// runs a SQL statement agains the database
        /// </summary>
        /// <param name="strCommand">the SQl statement</param>
        public void ExecuteImmediate(string strCommand)
        {
            try
            {
                // An empty command is skipped without contacting the server; a null command throws
                // NullReferenceException, which is wrapped in the SQLException below.
                if (strCommand.Length > 0)
                {
                    _smoDatabase.ExecuteNonQuery(strCommand, ExecutionTypes.Default);
                }
            }
            catch (Exception e)
            {
                throw new SQLException("Fejl i eksekvering af SQL scriptet: \"" + strCommand + "\".", e);
            }
        }


        /// <summary>
        /// runs a sql statement against the SQL Server, and returns result sets as a .net dataset
        /// </summary>
        /// <param name="strCommand">the sql string to be run</param>
        /// <returns>the result set as a .net dataset</returns>
        public DataSet ExecuteWithResultsAsDataSet(string strCommand)
        {
            DataSet ds = null;

            try
            {
                if (strCommand.Length > 0)
                {
                    // With an empty command ds stays null and null is returned.
                    ds = _smoDatabase.ExecuteWithResults(strCommand);
                }
            }
            catch (Exception e)
            {
                Functions.Writeline("Database (" + this.Name + "):Fejl i eksekvering af SQL scriptet: \"" + strCommand + "\".");
                throw new SQLException("Database (" + this.Name + "):Fejl i eksekvering af SQL scriptet: \"" + strCommand + "\".", e);
            }

             return ds;
        }

        /// <summary>
        /// runs a sql statement against the SQL Server, and returns the result set as a .Net hashtable
        /// </summary>
        /// <param name="strCommand">the sql string to be run</param>
        /// <returns>the result set as a .net hashtable</returns>
        public Hashtable ExecuteWithResults(string strCommand)
        {
            return ExecuteWithResults(strCommand, 0);
        }


        /// <summary>
        /// runs a sql statement against the SQL Server, and returns the result set as a .Net hashtable
        /// </summary>
        /// <param name="strCommand">the sql string to be run</param>
        /// <param name="resultSetIndex">the index in the resultset returned that must be converted to a hashtable</param>
        /// <returns>the result set as a .net hashtable</returns>
        public Hashtable ExecuteWithResults(string strCommand, int resultSetIndex)
        {
            DataSet ds = null;

            Hashtable htblResultSet = new Hashtable();

            try
            {
                if (strCommand.Length > 0)
                {
                    ds = _smoDatabase.ExecuteWithResults(strCommand);
                }
            }
            catch (Exception e)
            {
                Functions.Writeline("Database (" + this.Name + "):Fejl i eksekvering af SQL scriptet: \"" + strCommand + "\".");
                throw new SQLException("Database (" + this.Name + "):Fejl i eksekvering af SQL scriptet: \"" + strCommand + "\".", e);
            }

            // An empty command or an empty result gives an empty table rather than null.
            if (ds != null && ds.Tables.Count > 0)
            {
                // Only the table count is checked, so a resultSetIndex beyond the returned tables
                // throws IndexOutOfRangeException.
                if (ds.Tables[resultSetIndex].Rows.Count > 0)
                {
                    DataTable dtbl = ds.Tables[resultSetIndex];

                    int rowIndex = 0;

                    foreach (DataRow dr in dtbl.Rows)
                    {
                        rowIndex++;
                        
                        Hashtable htblInnerResultSet = new Hashtable();

                        foreach (DataColumn dc in dtbl.Columns)
                        {
                            // DBNull values are not null, so they are stored as DBNull.Value; only
                            // C# null is skipped.
                            if (dr[dc] != null)
                            {
                                string xKey = dc.ColumnName;
                                object xValue = dr[dc];

                                if (xKey == null)
                                {
                                    xKey = "";
                                }

                                // Add throws ArgumentException when two columns share a name,
                                // which a SQL result with duplicate column aliases can produce.
                                htblInnerResultSet.Add(xKey, xValue);
                            }
                        }
                        // The outer keys are zero-based row positions, e.g. three rows give keys
                        // 0, 1 and 2, each mapped to a column-name-to-value table.
                        htblResultSet.Add(rowIndex - 1, htblInnerResultSet);
                    }
                }
            }
            return htblResultSet;
        }


        /// <summary>
        /// determines whether or not the current SQL user is transacting
        /// </summary>
        /// <returns>true if the SQl user is transacting, false otherwise</returns>
        public bool IsInTransaction()
        {
            // Unlike the other Execute methods, errors from the query are not wrapped in
            // SQLException.
            DataSet ds = _smoDatabase.ExecuteWithResults(Const.SQL_IS_IN_TRANSACTION);

            if (ds.Tables[0].Rows.Count > 0 && ds.Tables[0].Columns.Count > 0)
            {
                try
                {
                    // Any positive first value means an open transaction; a value that cannot be
                    // converted counts as not in a transaction.
                    return Convert.ToInt32(ds.Tables[0].Rows[0][0]) > 0;
                }
                catch
                {
                    return false;
                }
            }

            return false;
        }


        /// <summary>
        /// returns a reference to the underlying 'natively typed' SQL Database - e.g. an ADOMD.NET Database or SMO database
        /// </summary>
        public object NativeSQLDatabaseObject
        {
            get
            {
                return _objNativeSQLDatabase;
            }
            set
            {
                _objNativeSQLDatabase = value;
            }
        }


        /// <summary>
        /// Sets/returns the underlying database type, e.g. SQL2000Database
        /// </summary>
        public DBType DBType
        {
            get
            {
                return _DBType;
            }
            set
            {
                this._DBType = value;
            }
        }


        /// <summary>
        /// Sets/returns the data warehouse type of the database, e.g. datamart or datavarehus
        /// </summary>
        public DataWareHouseType DataWareHouseType
        {
            get
            {
                return _DataWareHouseType;
            }
            set
            {
                // Once the type is DataVarehus or DataMart, whether from the version info or from
                // an earlier set, later sets are ignored.
                if (_DataWareHouseType == DataWareHouseType.DataHarmoniseringsLag)
                {
                    _DataWareHouseType = value;
                }
            }
        }


        /// <summary>
        /// If this is a datamart, returns the associated EDV database name
        /// </summary>
        public string EDVName
        {
            get
            {
                if (_DatamartVersionInfo.ContainsKey("EDVDatabase"))
                {
                    return _DatamartVersionInfo["EDVDatabase"].ToString();
                }

                return "";
            }
        }


        /// <summary>
        /// Returns the datamart version info - only contaings values when a datamart
        /// </summary>
        public Hashtable DatamartVersionInfo
        {
            get
            {
                // A shallow copy, so callers can add or remove keys without changing this
                // database's info, but the value objects are shared.
                return (Hashtable)_DatamartVersionInfo.Clone();
            }
        }
    }
}
