/*
 * Wraps one SQL Server instance, described by an ISQLServerInfo, in an SMO Server object, and
 * hands out SQL2000Database wrappers for the databases on it. Connection state lives in the SMO
 * ConnectionContext. Most members check IsConnected first and then either connect on demand or
 * throw PostconditionException. Database listing and lookup first ask whether the login can use
 * each database. If a System_HentDatavarehusType procedure exists, they run it and pass its first
 * row to the wrapper as column-name/value pairs. Flag reads and writes and transaction checks go
 * through the EDV and DM database properties. Link-server setup registers remote servers through
 * the EDV database, then creates a login and database users on each remote server through a second
 * instance of this class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;

using System.Windows.Forms;
using System.Configuration;

using GARRORIO.Common;
using GARRORIO.Common.Exceptions;
using GARRORIO.Framework.Interface;

using System.Runtime.InteropServices;

using System.Security.Principal;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;

namespace GARRORIO.Framework.Classes
{
    /// <summary>
    /// Holds one SMO Server plus the credentials and database wrappers. Callers must call Connect,
    /// or use a member that connects on demand, before members that require an open connection.
    /// </summary>
    public class SQL2000Server : ISQLServer
    {
        /// <summary>
        /// Starts as the same SMO Server object as _smoServer. The setter can replace it, but every
        /// server call in this class goes through _smoServer.
        /// </summary>
        private object _objNativeSQLServer;
        private DBType _DBType;

        /// <summary>
        /// Copied from the ISQLServerInfo at construction. Connect reads these fields, so changes
        /// made through the properties take effect on the next Connect.
        /// </summary>
        private bool _integratedSecurity;
        private string _loginName;
        private string _loginPassword;

        /// <summary>
        /// Null until a caller sets them, or until DefaultDatabaseFileInfo points both at master.
        /// IsInTransaction, the flag methods and LinkServerSetup depend on them.
        /// </summary>
        private ISQLDatabase _DatabaseEDV;
        private ISQLDatabase _DatabaseDM;
        /// <summary>
        /// Filled lazily by the DatabaseMaster getter.
        /// </summary>
        private ISQLDatabase _DatabaseMaster;

        private ISQLServerInfo _sqlServerInfo;

        /// <summary>
        /// Recorded by BeginTransaction and handed on by the parameterless CommitTransaction.
        /// </summary>
        private string activeTransactionName;

        private const string cDatawareHouseStoredProcedureName = "System_HentDatavarehusType";

        private Server _smoServer;

        /// <summary>
        /// Empty means the version has not been fetched yet. The first version property that is
        /// read fills it, and all four properties then share the cached text.
        /// </summary>
        private string _serverVersionText="";


        public SQL2000Server(ISQLServerInfo sqlServerInfo)
        {
            // The null check comes first because every later line reads the info object.
            if (sqlServerInfo == null)
            {
                throw new InvariantException("ISQLServerInfo-parameter er null i SQL2000Server(ISQLServerInfo sqlServerInfo).");
            }

            _sqlServerInfo = sqlServerInfo;

            // Only builds the SMO object from the server name. Nothing here opens a connection;
            // that happens in Connect.
            _smoServer = new Server(_sqlServerInfo.ServerName);

            _DBType = DBType.SQLServer;

            _objNativeSQLServer = _smoServer;

            this.LoginName = _sqlServerInfo.LoginName;
            this.LoginPassword = _sqlServerInfo.LoginPassword;
            this.IntegratedSecurity = _sqlServerInfo.IntegratedSecurity;

            activeTransactionName = "";
        }

       
  #region ISQLServer Members

        public object NativeSQLServerObject
        {
            get { return _objNativeSQLServer; }
            set { _objNativeSQLServer = value; }
        }

        public DBType DBType
        {
            get { return _DBType; }
        }

        public string Name
        {
            get { return _smoServer.Name; }
        }

        public IList Databases
        {
            get
            {
                // Listing requires an open connection and does not connect on demand.
                if (!IsConnected())
                {
                    throw new GARRORIO.Common.Exceptions.PostconditionException("Du er ikke logget ind på serveren");
                }

                IList databases = new ArrayList();

                // This first pass finds master, so that every probing query below runs in master's
                // context and uses three-part names to reach the other databases.
                Database masterDB = null;
                foreach (Database database in _smoServer.Databases)
                {
                    if (database.Name == "master")
                    {
                        masterDB = database;
                    }
                }

                foreach (Database database in _smoServer.Databases)
                {
                    // Databases that are not in Normal status or are set to single-user access are
                    // left out of the list entirely.
                    if (database.Status == Microsoft.SqlServer.Management.Smo.DatabaseStatus.Normal)
                    {
                        if (database.DatabaseOptions.UserAccess != DatabaseUserAccess.Single)
                        {
                            string dbName = database.Name;
                            // Closing brackets are doubled so the name stays one identifier inside
                            // brackets. For example, a]b becomes [a]]b].
                            string quotedDbName = "[" + dbName.Replace("]", "]]") + "]";
                            Hashtable hashDWT = new Hashtable();

                            // HAS_DBACCESS returns 1 when the current login may use the database.
                            // Single quotes are doubled for the string literal, so O'Neil becomes
                            // 'O''Neil'. Databases that return anything else are not added.
                            string sqlDBAccess = "select HAS_DBACCESS('" + dbName.Replace("'", "''") + "')";
                            if (masterDB.ExecuteWithResults(sqlDBAccess).Tables[0].Rows[0][0].ToString()=="1")
                            {
                                // OBJECT_ID yields NULL when the procedure is missing. That NULL
                                // comes back as DBNull, whose ToString is empty, so the procedure
                                // call is skipped.
                                string checkDWT = "SELECT OBJECT_ID('" + quotedDbName.Replace("'", "''") + ".[dbo].[System_HentDatavarehusType]')";
                                if (!String.IsNullOrEmpty(masterDB.ExecuteWithResults(checkDWT).Tables[0].Rows[0][0].ToString()))
                                {
                                    DataSet retSet = null;
                                    // The procedure is called through its three-part name while
                                    // master is the connection context.
                                    string sql = "EXEC " + quotedDbName + ".[dbo].[System_HentDatavarehusType]";
                                    try
                                    {
                                        retSet = masterDB.ExecuteWithResults(sql);
                                    }
                                    catch (Exception ex)
                                    {
                                        // A failure here aborts the whole listing. It is not
                                        // limited to this one database.
                                        throw new SQLException("Fejl i eksekvering af SQL scriptet: \"" + sql + "\".", ex);
                                    }

                                    // Only the first row is read, and each column name becomes a
                                    // key. Hashtable.Add throws ArgumentException if the result
                                    // contains two columns with the same name.
                                    if (retSet != null && retSet.Tables[0].Rows.Count > 0)
                                    {
                                        for (int ii = 0; ii < retSet.Tables[0].Columns.Count; ii++)
                                        {
                                            string ColumnName = retSet.Tables[0].Columns[ii].ColumnName.ToString();
                                            object Value = (object)retSet.Tables[0].Rows[0][ii];

                                            if (ColumnName == null)
                                            {
                                                ColumnName = "";
                                            }
                                            hashDWT.Add(ColumnName, Value);
                                        }
                                    }

                                }

                                // A database without the procedure, or whose procedure returned no
                                // rows, still gets a wrapper with an empty table.
                                ISQLDatabase newDatabase = new SQL2000Database(this, database, hashDWT);
                                databases.Add(newDatabase);
                            }

                        }
                    }
                }

                // The list is wrapped read-only, so callers cannot add or remove entries. The
                // wrapped objects themselves are not copied.
                return ArrayList.ReadOnly(databases);
            }
        }

        public IList DBUsers
        {
            get{throw new NotImplementedException();}
        }

        public ISQLDatabase DatabaseMaster
        {
            get 
            {
                // On the first read this looks master up through GetSQLDatabase, which throws
                // PostconditionException when not connected. If GetSQLDatabase returns null, the
                // field stays null and the next read tries again.
                if (_DatabaseMaster == null)
                {
                    _DatabaseMaster = this.GetSQLDatabase("master");
                }
                return _DatabaseMaster; 
            }
            set { _DatabaseMaster = value; }
        }

        public Int32 ServerMajorVersion
        {
            get 
            {
                if (_serverVersionText == "")
                {
                    // Runs the xp_msver query template with the option ProductVersion and keeps
                    // the Character_Value of the first row as dotted text, for example
                    // 10.50.1600.1.
                    Hashtable htResult = DatabaseMaster.ExecuteWithResults(Const.SQL_MASTER_XP_MSVER.Replace("#OptionName#", "ProductVersion"));
                    _serverVersionText = ((Hashtable)htResult[0])["Character_Value"].ToString();
                }
                // Takes the first dotted part, so 10.50.1600.1 gives 10. Int32.Parse throws
                // FormatException if that part is not numeric.
                return Int32.Parse(_serverVersionText.Split('.')[0]); 
            }
        }

        public Int32 ServerMiddleVersion
        {
            get 
            {
                if (_serverVersionText == "")
                {
                    Hashtable htResult = DatabaseMaster.ExecuteWithResults(Const.SQL_MASTER_XP_MSVER.Replace("#OptionName#", "ProductVersion"));
                    _serverVersionText = ((Hashtable)htResult[0])["Character_Value"].ToString();
                }
                // Takes the second dotted part, so 10.50.1600.1 gives 50.
                return Int32.Parse(_serverVersionText.Split('.')[1]); 
            }
        }

        public Int32 ServerMinorVersion
        {
            get
            {
                if (_serverVersionText == "")
                {
                    Hashtable htResult = DatabaseMaster.ExecuteWithResults(Const.SQL_MASTER_XP_MSVER.Replace("#OptionName#", "ProductVersion"));
                    _serverVersionText = ((Hashtable)htResult[0])["Character_Value"].ToString();
                }
                // Takes the third dotted part, so 10.50.1600.1 gives 1600. Text with fewer than
                // three parts throws IndexOutOfRangeException.
                return Int32.Parse(_serverVersionText.Split('.')[2]); 
            }
        }

        public Int32 ServerBuildVersion
        {
            get
            {
                if (_serverVersionText == "")
                {
                    Hashtable htResult = DatabaseMaster.ExecuteWithResults(Const.SQL_MASTER_XP_MSVER.Replace("#OptionName#", "ProductVersion"));
                    _serverVersionText = ((Hashtable)htResult[0])["Character_Value"].ToString();
                }
                string[] versionParts = _serverVersionText.Split('.');
                // Uses the fourth part when there is one, otherwise the third. So 10.50.1600.1
                // gives 1, while 8.00.2039 gives 2039, the same value as ServerMinorVersion.
                return Int32.Parse(versionParts[versionParts.Length > 3 ? 3 : 2]); 
            }
        }

        /// <summary>
        /// Gets or sets the EDV database
        /// </summary>
        public ISQLDatabase DatabaseEDV 
        {
            // No lazy loading here, unlike DatabaseMaster. The value is whatever was last
            // assigned, possibly null.
            get { return _DatabaseEDV; }
            set { _DatabaseEDV = value; }
        }

        /// <summary>
        /// Gets or sets the DM database
        /// </summary>
        public ISQLDatabase DatabaseDM
        {
            get { return _DatabaseDM; }
            set { _DatabaseDM = value; }
        }


        /// <summary>
        /// Sætter en databaseflag vha. stored procedure
        /// </summary>
        /// <param name="database">Databasen der skal bruges</param>
        /// <param name="Flag">Navnet på flaget</param>
        /// <param name="FlagText">Tekst-værdien for flaget</param>
        /// <param name="FlagBit">Boolean-værdien for flaget</param>
        /// <param name="Overwrite">Bestemmer om en eksisterende flag-værdi skal overskrives</param>
        private void SetFlag(ISQLDatabase database, string Flag, string FlagText, bool FlagBit, bool Overwrite)
        {
            // A null database makes the call a silent no-op, so SetFlagEDV and SetFlagDM do
            // nothing until those properties are set.
            if (database != null)
            {
                // With Overwrite the flag is saved unconditionally. Without it, the flag is saved
                // only when the existence query does not report that it is already there.
                if (Overwrite)
                {
                    string sql = GARRORIO.Common.Const.SQL_GEM_FLAG;
                    // Values are substituted through GARRORIO.Common.Functions, not through the
                    // private AddSQLParameter helper in this class.
                    sql = GARRORIO.Common.Functions.AddSQLParameter(sql, "#Flag#", Flag);
                    sql = GARRORIO.Common.Functions.AddSQLParameter(sql, "#Vaerdi#", FlagText);
                    sql = GARRORIO.Common.Functions.AddSQLParameterBoolean(sql, "#BitVaerdi#", FlagBit);
                    database.ExecuteImmediate(sql);
                }
                else
                {
                    string sql = GARRORIO.Common.Const.SQL_EKSISTERER_FLAG;
                    sql = GARRORIO.Common.Functions.AddSQLParameter(sql, "#Flag#", Flag);
                    Hashtable ht = database.ExecuteWithResults(sql);
                    if (ht.Count > 0)
                    {
                         // Boolean.Parse accepts only True or False text, in any case, so the
                         // Eksisterer value must render that way. Any other text throws
                         // FormatException.
                         bool exists = Boolean.Parse((ht[0] as Hashtable)["Eksisterer"].ToString());
                        if (exists)
                        {
                            return;
                        }
                    }

                    {
                        // Reached when the existence query returned no rows or reported false. A
                        // missing row is treated the same as a missing flag.
                        sql = GARRORIO.Common.Const.SQL_GEM_FLAG;
                        sql = GARRORIO.Common.Functions.AddSQLParameter(sql, "#Flag#", Flag);
                        sql = GARRORIO.Common.Functions.AddSQLParameter(sql, "#Vaerdi#", FlagText);
                        sql = GARRORIO.Common.Functions.AddSQLParameterBoolean(sql, "#BitVaerdi#", FlagBit);
                        database.ExecuteImmediate(sql);
                    }
                }

            }
        }

        /// <summary>
        /// Henter en databaseflag vha. stored procedure
        /// </summary>
        /// <param name="database">Databasen der skal bruges</param>
        /// <param name="Flag">Navnet på flaget</param>
        /// <param name="FlagText">Tekst-værdien for flaget</param>
        /// <param name="FlagBit">Boolean-værdien for flaget</param>
        private void GetFlag(ISQLDatabase database, string Flag, out string FlagText, out Nullable<bool> FlagBit)
        {
            // Both outputs start as null. Callers therefore see nulls for a null database, a flag
            // that does not exist, or an empty flag query.
            FlagText = null;
            FlagBit = null;

            if (database != null)
            {                                
                string sql = GARRORIO.Common.Const.SQL_EKSISTERER_FLAG;
                sql = GARRORIO.Common.Functions.AddSQLParameter(sql, "#Flag#", Flag);
                Hashtable ht = database.ExecuteWithResults(sql);
                if (ht.Count > 0)
                {
                     bool exists = Boolean.Parse((ht[0] as Hashtable)["Eksisterer"].ToString());
                     if (exists)
                     {
                        sql = GARRORIO.Common.Const.SQL_HENT_FLAG;
                        sql = GARRORIO.Common.Functions.AddSQLParameter(sql, "#Flag#", Flag);
                        Hashtable htFlag = database.ExecuteWithResults(sql);
                        if(htFlag.Count > 0)
                        {
                            Hashtable htFields = htFlag[0] as Hashtable;
                            FlagText = htFields["FlagVarcharVaerdi"].ToString();
                            // A NULL bit value arrives as DBNull, whose ToString is empty, so
                            // FlagBit stays null. Any other value is unboxed directly and must be
                            // a boxed bool.
                            if (!String.IsNullOrEmpty(htFields["FlagBitVaerdi"].ToString()))
                            {
                                FlagBit = (bool)htFields["FlagBitVaerdi"];
                            }

                        }
                        
                     }
                }
            }
        }

        /// <summary>
        /// Sætter en flag-værdi på EDV-databasen
        /// </summary>
        /// <param name="Flag">Navnet på flaget</param>
        /// <param name="FlagText">Tekst-værdien for flaget</param>
        /// <param name="FlagBit">Boolsk-værdien for flaget</param>
        /// <param name="Overwrite">Bestemmer om en eksisterende flag-værdi skal overskrives</param>
        public void SetFlagEDV(string Flag, string FlagText, bool FlagBit, bool Overwrite)
        {
            // The target database is read from the property at call time. Reassigning DatabaseEDV
            // redirects later flag calls.
            this.SetFlag(this.DatabaseEDV, Flag, FlagText, FlagBit, Overwrite);
        }

        /// <summary>
        /// Sætter en flag-værdi på DM-databasen
        /// </summary>
        /// <param name="Flag">Navnet på flaget</param>
        /// <param name="FlagText">Tekst-værdien for flaget</param>
        /// <param name="FlagBit">Boolsk-værdien for flaget</param>
        /// <param name="Overwrite">Bestemmer om en eksisterende flag-værdi skal overskrives</param>
        public void SetFlagDM(string Flag, string FlagText, bool FlagBit, bool Overwrite)
        {
            SetFlag(this.DatabaseDM, Flag, FlagText, FlagBit, Overwrite);
        }

        /// <summary>
        /// Henter en flag-værdi fra EDV-databasen
        /// </summary>
        /// <param name="Flag">Navnet på flaget</param>
        /// <param name="FlagText">Tekst-værdien for flaget</param>
        /// <param name="FlagBit">Boolsk-værdien for flaget</param>
        public void GetFlagEDV(string Flag, out string FlagText, out Nullable<bool> FlagBit)
        {
            GetFlag(this.DatabaseEDV, Flag, out FlagText, out FlagBit);
        }

        /// <summary>
        /// Henter en flag-værdi fra DM-databasen
        /// </summary>
        /// <param name="Flag">Navnet på flaget</param>
        /// <param name="FlagText">Tekst-værdien for flaget</param>
        /// <param name="FlagBit">Boolsk-værdien for flaget</param>
        public void GetFlagDM(string Flag, out string FlagText, out Nullable<bool> FlagBit)
        {
            GetFlag(this.DatabaseDM, Flag, out FlagText, out FlagBit);
        }

        /// <summary>
        /// Tester in/ud login.
        /// </summary>
        public bool TestDBConnection()
        {
            // Any exception from Connect, including CouldNotConnectException, is reported as false
            // instead of being thrown.
            try
            {
                this.Connect();
                this.Disconnect();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion

  #region Private properties

        /// <summary>
        /// Changing these after Connect does not alter an open connection. The values are applied
        /// on the next Connect.
        /// </summary>
        public bool IntegratedSecurity
        {
            set { _integratedSecurity = value; }
            get { return _integratedSecurity; }
        }

        public string LoginName
        {
            set { _loginName = value; }
            get { return _loginName; }
        }
        public string LoginPassword
        {
            set { _loginPassword = value; }
            get { return _loginPassword; }
        }

        public bool IsConnected()
        {
            try
            {
                // Any exception while reading IsOpen counts as not connected, so callers never see
                // an error from this check.
                return _smoServer.ConnectionContext.IsOpen;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void Connect()
        {
            try
            {
                // SMO measures StatementTimeout in seconds, so 6000 allows statements to run for
                // up to 100 minutes.
                _smoServer.ConnectionContext.StatementTimeout = 6000;
                // Read from the info object on every Connect, so replacing SQLServerInfo changes
                // this setting for later connections.
                _smoServer.ConnectionContext.TrustServerCertificate = _sqlServerInfo.TrustServerCertificate;
                if (_integratedSecurity)
                {
                    // LoginSecure makes SMO authenticate with the Windows identity of the running
                    // process. The stored login name and password are not used on this branch.
                    _smoServer.ConnectionContext.LoginSecure = true;

                    _smoServer.ConnectionContext.Connect();
                }
                else
                {
                    // SQL authentication: the login name and password come from the fields, which
                    // may have been changed through the properties since construction.
                    _smoServer.ConnectionContext.LoginSecure = false;
                    _smoServer.ConnectionContext.Login = _loginName;
                    _smoServer.ConnectionContext.Password = _loginPassword;

                    _smoServer.ConnectionContext.Connect();
                }

            }
            catch (COMException e)
            {
                // Only a COMException is translated. The server and user in the message come from
                // _sqlServerInfo, not from the login fields.
                string message = "Kan ikke connecte til serveren '{0}', med brugeren '{1}'.";

                string userName;
                if (_sqlServerInfo.IntegratedSecurity)
                {
                    // For integrated logins the message names the Windows account the process runs
                    // as.
                    userName = WindowsIdentity.GetCurrent().Name;
                }
                else
                {
                    userName = _sqlServerInfo.LoginName;
                }
                message = String.Format(message, _sqlServerInfo.ServerName, userName);
                throw new CouldNotConnectException(message, e);



            }
            catch (Exception)
            {
                // Every other exception is rethrown unchanged, with its original stack trace.
                throw;
            }
        }

        public void Disconnect()
        {
        }
     
        public IDatabaseFileInfo DefaultDatabaseFileInfo(DatabaseFileType fileType, string databaseName)
        {
            // Connects on demand, unlike Databases and GetSQLDatabase.
            if (!IsConnected())
            {
                this.Connect();
            }

            IDatabaseFileInfo databaseFileInfo = new DatabaseFileInfo(fileType);

            {
                if (fileType == DatabaseFileType.Data)
                {
                    // The logical name is the database name plus a suffix, so Sales becomes
                    // Sales_Data or Sales_Log. Any other file type leaves LogicalName as
                    // DatabaseFileInfo set it.
                    databaseFileInfo.LogicalName = databaseName + "_Data";
                }
                else if (fileType == DatabaseFileType.Log)
                {
                    databaseFileInfo.LogicalName = databaseName + "_Log";
                }
            }

            // Side effect: unless EDV and DM already hold a database named master, both are
            // replaced with master. This also changes what the flag and transaction members act on
            // afterwards.
            if (this.DatabaseEDV == null || this.DatabaseEDV.Name != "master")
            {
                this.DatabaseEDV = GetSQLDatabase("master");
            }

            if (this.DatabaseDM == null || this.DatabaseDM.Name != "master")
            {
                this.DatabaseDM = GetSQLDatabase("master");
            }

            // The wrapper must expose an SMO Database, because the primary file of master is read
            // from it below.
            Database masterDB = this.DatabaseMaster.NativeSQLDatabaseObject as Database;
            if (masterDB == null)
            {
                throw new CouldNotConnectException("Kan ikke finde master-databasen på databaseserveren.");
            }

            string sql = GARRORIO.Common.Const.SQL_HENT_DEFAULT_DB_FIL_INFO;
            // The query template is expected to return one row with DefaultData, DefaultLog,
            // DataResult and LogResult.
            Hashtable htResult = this.DatabaseMaster.ExecuteWithResults(sql);

            string DefaultData = ((Hashtable)htResult[0])["DefaultData"].ToString();
            string DefaultLog = ((Hashtable)htResult[0])["DefaultLog"].ToString();
                        
            int dataResult = int.Parse(((Hashtable)htResult[0])["DataResult"].ToString());
            int logResult = int.Parse(((Hashtable)htResult[0])["LogResult"].ToString());


             // Stops at the first primary file found in master and returns from inside the loop.
             // Later file groups are never examined.
             foreach (FileGroup grp in masterDB.FileGroups)
            {
                foreach (DataFile dataFile in grp.Files)
                {
                    if (dataFile.IsPrimaryFile)
                    {
                        string FileName = "";
                        string filePath = dataFile.FileName.ToString();
                        // Keeps the folder with its trailing backslash. D:\SQL\Data\master.mdf
                        // gives D:\SQL\Data\. A path without a backslash gives an empty folder.
                        string fileOnlyPath = filePath.Substring(0, filePath.LastIndexOf(@"\") + 1);

                        if (fileType == DatabaseFileType.Data)
                        {
                            // Falls back to the folder of master when DataResult is nonzero or the
                            // default data path is blank.
                            if (dataResult != 0 || DefaultData == null || DefaultData.Trim() == "")
                            {
                                FileName = Path.Combine(fileOnlyPath, databaseName);
                            }
                            else
                            {
                                FileName = Path.Combine(DefaultData, databaseName);
                            }

                            // For example, D:\SQL\Data plus Sales gives D:\SQL\Data\Sales, then
                            // _Data and the lowercased data-file extension constant are appended.
                            FileName = FileName + "_Data" + GARRORIO.Common.Const.DATABASE_DATAFILE_EXTENSION.ToLower();
                            // The setting is parsed with int.Parse. A missing key throws
                            // ArgumentNullException and non-numeric text throws FormatException.
                            // Neither is caught here.
                            databaseFileInfo.InitialSize = int.Parse(ConfigurationManager.AppSettings.Get("DBDataInitialSize"));

                            // Values outside 10 to 100000 are replaced with 100. For example, a
                            // setting of 5 becomes 100, while 500 is kept.
                            if (databaseFileInfo.InitialSize > 100000 || databaseFileInfo.InitialSize < 10)
                            {
                                databaseFileInfo.InitialSize = 100;
                            }

                            databaseFileInfo.FileGrowth = int.Parse(ConfigurationManager.AppSettings.Get("DBDataFileGrowth"));
                            // Growth outside 5 to 100 is replaced with 10. For example, 200
                            // becomes 10.
                            if (databaseFileInfo.FileGrowth > 100 || databaseFileInfo.FileGrowth < 5)
                            {
                                databaseFileInfo.FileGrowth = 10;
                            }
                        }
                        if (fileType == DatabaseFileType.Log)
                        {
                            // Same fallback as for data files, using LogResult and DefaultLog.
                            if (logResult != 0 || DefaultLog == null || DefaultLog.Trim() == "")
                            {
                                FileName = Path.Combine(fileOnlyPath, databaseName);
                            }
                            else
                            {
                                FileName = Path.Combine(DefaultLog, databaseName);
                            }
                            
                            FileName = FileName + "_Log" + GARRORIO.Common.Const.DATABASE_LOGFILE_EXTENSION.ToLower();
                            databaseFileInfo.InitialSize = int.Parse(ConfigurationManager.AppSettings.Get("DBLogInitialSize"));
                            // Log sizes outside 1 to 10000 are replaced with 10.
                            if (databaseFileInfo.InitialSize > 10000 || databaseFileInfo.InitialSize < 1)
                            {
                                databaseFileInfo.InitialSize = 10;
                            }

                            databaseFileInfo.FileGrowth = int.Parse(ConfigurationManager.AppSettings.Get("DBLogFileGrowth"));
                            if (databaseFileInfo.FileGrowth > 100 || databaseFileInfo.FileGrowth < 5)
                            {
                                databaseFileInfo.FileGrowth = 10;
                            }
                        }

                        // Both data and log files are given the PRIMARY file group name.
                        databaseFileInfo.FullLocation = FileName;
                        databaseFileInfo.FileGroupName = "PRIMARY";

                        return databaseFileInfo;
                    }
                }
            }

            // Reached only when master has no primary file in any file group.
            throw new FatalSystemException("Kunne ikke generere default databasefiler.");
        }

        /// <summary>
        /// Indikerer om der er en aktiv transaktion.
        /// </summary>
        public bool IsInTransaction
        {
            get
            {
                // The transaction state is taken from DatabaseEDV. A null EDV or a closed
                // connection throws PostconditionException, and that also affects
                // CommitTransaction and RollbackTransaction.
                if (this.DatabaseEDV != null)
                {
                    if (IsConnected())
                    {
                        return this.DatabaseEDV.IsInTransaction();
                    }
                    else
                    {
                        throw new GARRORIO.Common.Exceptions.PostconditionException("Du er ikke logget ind på serveren");
                    }

                }
                else
                {
                    throw new GARRORIO.Common.Exceptions.PostconditionException("Der er ingen aktiv database");
                }
            }

        }

        #endregion

  #region IDM classLibrary

        public ISQLDatabase GetSQLDatabase(string databaseName)
        {
            // Lookup does not connect on demand. It throws PostconditionException when the server
            // is not connected.
            if (IsConnected())
            {
                try
                {
                    foreach (Database database in _smoServer.Databases)
                    {
                        Boolean userDb= false;
                        //Are we allowed to access?
                        if (database.DatabaseOptions.UserAccess == DatabaseUserAccess.Single)
                        {
                            userDb = true;
                        }

                        // Names are compared case-insensitively, so Master matches master. Only a
                        // database in Normal status qualifies.
                        if (database.Status == Microsoft.SqlServer.Management.Smo.DatabaseStatus.Normal && !userDb && database.Name.ToUpper()==databaseName.ToUpper())
                        {
                            ISQLDatabase dbTest = new SQL2000Database(this, database);

                            Hashtable hashDWT = new Hashtable();

                            string quotedDatabaseName = "[" + databaseName.Replace("]", "]]") + "]";
                            // Unlike Databases, the access and procedure probes run in the matched
                            // database itself, and the quoting is built from the requested name.
                            string sqlDBAccess = "select HAS_DBACCESS('" + databaseName.Replace("'", "''") + "')";
                            if (database.ExecuteWithResults(sqlDBAccess).Tables[0].Rows[0][0].ToString()=="1")
                            {
                                string checkDWT = "SELECT OBJECT_ID('" + quotedDatabaseName.Replace("'", "''") + ".[dbo].[System_HentDatavarehusType]')";
                                if (!String.IsNullOrEmpty(database.ExecuteWithResults(checkDWT).Tables[0].Rows[0][0].ToString()))
                                {
                                    DataSet retSet = null;
                                    string sql = "EXEC " + quotedDatabaseName + ".[dbo].[System_HentDatavarehusType]";
                                    try
                                    {
                                        retSet = database.ExecuteWithResults(sql);
                                    }
                                    catch (Exception ex)
                                    {
                                        // This SQLException is raised inside the outer try, so
                                        // callers receive it wrapped in FatalSystemException.
                                        string msg = "Fejl i eksekvering af SQL scriptet: \"" + sql + "\".";
                                        throw new SQLException(msg, ex);
                                    }

                                    if (retSet != null && retSet.Tables[0].Rows.Count > 0)
                                    {
                                        for (int ii = 0; ii < retSet.Tables[0].Columns.Count; ii++)
                                        {
                                            string ColumnName = retSet.Tables[0].Columns[ii].ColumnName.ToString();
                                            object Value = (object)retSet.Tables[0].Rows[0][ii];

                                            if (ColumnName == null)
                                            {
                                                ColumnName = "";
                                            }
                                            hashDWT.Add(ColumnName, Value);
                                        }
                                    }

                                }
                            }

                            // Returns the first match. When the login lacks access or the
                            // procedure is missing, the table passed in is empty.
                            return new SQL2000Database(this, database, hashDWT);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Every failure during the search, including SMO errors, is rethrown as
                    // FatalSystemException carrying the requested name.
                    throw new FatalSystemException("Der opstod en fejl under søgningen efter databasen ved navn \"" + databaseName + "\"", e);
                }
                // Reached when no accessible database matched. Callers such as KillDatabase check
                // for this null.
                return null;
            }
            else
            {
                throw new GARRORIO.Common.Exceptions.PostconditionException("Du er ikke logget ind på serveren");
            }
        }

        public void BeginTransaction()
        {
            // The generated name is only recorded in activeTransactionName. The SMO call below
            // takes no name.
            BeginTransaction("Trans" + DateTime.Now.ToString());
        }

        public void BeginTransaction(string transactionName)
        {
            try
            {
                if (!this.IsConnected())
                {
                    this.Connect();
                }

                // The name is recorded before the SMO call, so it stays set even if
                // BeginTransaction then fails.
                activeTransactionName = transactionName;
                _smoServer.ConnectionContext.BeginTransaction();
            }
            catch (Exception e)
            {
                // Connection failures and SMO errors are both wrapped here.
                throw new FatalSystemException("Kunne ikke lave transaktionen " + transactionName + ".", e);
            }
        }

        public void CommitTransaction()
        {
            CommitTransaction(activeTransactionName);
        }

        public void CommitTransaction(string transactionName)
        {
             // Commits only when IsInTransaction reports an active transaction; otherwise the call
             // does nothing. The transactionName argument is not used to pick a transaction.
             if (IsConnected())
            {
                if (this.IsInTransaction)
                {
                    _smoServer.ConnectionContext.CommitTransaction();
                }

            }
            else
            {
                throw new GARRORIO.Common.Exceptions.PostconditionException("Du er ikke logget ind på serveren");
            }
        }
        
        public void RollbackTransaction()
        {
            // Passes null because rollback goes through the connection context and does not look
            // up a transaction by name.
            RollbackTransaction(null);
        }

        public void RollbackTransaction(string transactionName)
        {
            if (IsConnected())
            {
                // Same rule as commit: rolls back only when the EDV database reports an active
                // transaction, and silently does nothing otherwise.
                if (this.IsInTransaction)
                {
                    _smoServer.ConnectionContext.RollBackTransaction();
                }
            }
            else
            {
                throw new GARRORIO.Common.Exceptions.PostconditionException("Du er ikke logget ind på serveren");
            }
        }



        /// <summary>
        /// Replacing the info does not rebuild _smoServer or reset the login fields. Connect, its
        /// error message and LinkServerSetup read the new object.
        /// </summary>
        public ISQLServerInfo SQLServerInfo
        {
            set { _sqlServerInfo = value; }
            get { return _sqlServerInfo; }
        }

        public bool ValidateUserRolePermissions(string roleName)
        {
            bool returnValue = false;
            bool disconnectOnFinish = false;

            try
            {
                // Connects on demand and remembers that it did, so the finally block can call
                // Disconnect in that case only.
                if (!this.IsConnected())
                {
                    this.Connect();
                    disconnectOnFinish = true;
                }

                // Recognized fixed server role names are checked on the server. Every other name
                // goes to the database-role branch on master, and unknown names end up false.
                if (ConvertRoleNameToFixedServerRolesEnum(roleName) != FixedServerRoles.None)
                {
                    // Checks a fixed server role. Role names not listed in
                    // ConvertRoleNameToFixedServerRolesEnum are checked as database roles on master.
                    returnValue = _smoServer.ConnectionContext.IsInFixedServerRole(ConvertRoleNameToFixedServerRolesEnum(roleName));
                }
                else
                {
                    // A master database in single-user access mode yields false without querying.
                    if ((this.DatabaseMaster.NativeSQLDatabaseObject as Database).DatabaseOptions.UserAccess == DatabaseUserAccess.Single)
                    {
                        return false;
                    }

                    string sqlDBAccess = "select HAS_DBACCESS('" + DatabaseMaster.Name.Replace("'", "''") + "')";
                    // Access is checked through a fresh GetSQLDatabase lookup of master, not
                    // through the cached DatabaseMaster.
                    if ((GetSQLDatabase("master").NativeSQLDatabaseObject as Database).ExecuteWithResults(sqlDBAccess).Tables[0].Rows[0][0].ToString() != "1")
                    {
                        return false;
                    }
                    // Database role names must match exactly, case included, unlike fixed server
                    // roles. For example, DB_OWNER matches nothing here and returns false.
                    if (roleName == "db_accessadmin")
                    {
                        returnValue = (DatabaseMaster.NativeSQLDatabaseObject as Database).IsDbAccessAdmin;
                        
                    }
                    else if (roleName == "db_backupoperator")
                    {
                        returnValue = (DatabaseMaster.NativeSQLDatabaseObject as Database).IsDbBackupOperator;
                    }
                    else if (roleName == "db_datareader")
                    {
                        returnValue = (DatabaseMaster.NativeSQLDatabaseObject as Database).IsDbDatareader;              
                    }
                    else if (roleName == "db_datawriter")
                    {
                        returnValue = (DatabaseMaster.NativeSQLDatabaseObject as Database).IsDbDatawriter;
                    }
                    else if (roleName == "db_ddladmin")
                    {
                        returnValue = (DatabaseMaster.NativeSQLDatabaseObject as Database).IsDbDdlAdmin;
                    }
                    else if (roleName == "db_denydatareader")
                    {
                        returnValue = (DatabaseMaster.NativeSQLDatabaseObject as Database).IsDbDenyDatareader;
                    }
                    else if (roleName == "db_denydatawriter")
                    {
                        returnValue = (DatabaseMaster.NativeSQLDatabaseObject as Database).IsDbDenyDatawriter;
                    }
                    else if (roleName == "db_owner")
                    {
                        returnValue = (DatabaseMaster.NativeSQLDatabaseObject as Database).IsDbOwner;
                    }
                    else if (roleName == "db_securityadmin")
                    {
                        returnValue = (DatabaseMaster.NativeSQLDatabaseObject as Database).IsDbSecurityAdmin;
                    }
                }

                return returnValue;
            }
            catch (Exception e)
            {
                // Every failure, including PostconditionException from the master lookup, is
                // wrapped in FatalSystemException.
                throw new FatalSystemException("Der er sket en fejl, og programmmet kunne ikke validere brugerens SQL Server-rettigheder.", e);
            }
            finally
            {
                // The finally block runs after the early returns as well, so the
                // connect-and-disconnect pairing holds on every path.
                if (disconnectOnFinish)
                {
                    this.Disconnect();
                }
            }
        }

        public void KillDatabase(string databaseName)
        {
            try
            {
                if (!IsConnected())
                {
                    Connect();
                }

                // masterDb here holds the database named by databaseName. When no accessible match
                // exists it is null, and nothing is done.
                ISQLDatabase masterDb = GetSQLDatabase(databaseName);
                if (masterDb != null)
                {
                    string sqlSql = GARRORIO.Common.Const.SQL_SYSTEM_SINGLE_USER;
                    // Uses the private helper, which doubles single quotes in the name before it
                    // goes into the template.
                    sqlSql = this.AddSQLParameter(sqlSql, "#DatabaseNavn#", databaseName);

                    masterDb.ExecuteImmediate(sqlSql);

                    // After the single-user statement runs in that database, SMO's KillDatabase
                    // drops the database on the server.
                    _smoServer.KillDatabase(databaseName);
                }

            }
            catch (Exception e)
            {
                throw new FatalSystemException("Kunne ikke slette databasen.", e);
            }
        }

        /// <summary>
        /// Case-insensitive like GetSQLDatabase, but it counts every database regardless of status,
        /// access mode or login access.
        /// </summary>
        public bool DatabaseNameExists(string databaseName)
        {
            if (IsConnected())
            {
                foreach (Database database in _smoServer.Databases)
                {
                    if (database.Name.ToUpper() == databaseName.ToUpper())
                    {
                        return true;
                    }
                }
                return false;
            }
            else
            {
                throw new GARRORIO.Common.Exceptions.PostconditionException("Du er ikke logget ind på serveren");
            }
        }

        /// <summary>
        /// Connects on demand and returns SMO's VersionString, not the xp_msver text used by the
        /// version properties.
        /// </summary>
        public string DatabaseVersion()
        {
            if (!IsConnected())
            {
                Connect();
            }
            return _smoServer.Information.VersionString;
        }

        public void LinkServerSetup(IList dataSourceSetInfos, ILDVPluginInfo pluginInfo)
        {
            //Først splitter vi dataSourceSetInfos op, så vi kun har de rigtige eksterne servernavne
            //og opretter Linkservere for dem alle. Dernæst retter vi de specifikke forbindelser til 
            //eksterne databaser.
            Hashtable dataSources = new Hashtable();

            // Groups the entries by server name. For example, entries for A, B and A give A with
            // two entries and B with one. Hashtable keys are case-sensitive here, so SRV and srv
            // form separate groups.
            foreach (IDataSourceSetInfo dataSetInfo in dataSourceSetInfos)
            {
                //Eksisterer nøglen ikke i vores eksterne databaser, oprettes en ny
                if (!dataSources.ContainsKey(dataSetInfo.SQLServerName))
                {
                    ArrayList tempArray = new ArrayList();
                    tempArray.Add(dataSetInfo);
                    dataSources.Add(dataSetInfo.SQLServerName, tempArray);
                }
                else
                {
                    //Eksisterer nøglen, skal vi bare tilføje til ArrayList
                    ((ArrayList)dataSources[dataSetInfo.SQLServerName]).Add(dataSetInfo);
                }

            }

            // De enkelte eksterne servere skal kun have oprettet LinkServere en enkelt gang
            foreach (string serverName in dataSources.Keys)
            {
                string linkUserLoginName = "LINKUSER01";
                string linkUserPassword = "PASSWORD_PLACEHOLDER";
                // Local aliases must match exactly, while the own-server comparison ignores case.
                // Matching servers get no link server.
                if (serverName != "localhost" && serverName != "(Local)" && serverName != "." && serverName.ToLower() != _sqlServerInfo.ServerName.ToLower())
                {
                    // The plugin decides per server. True sets AnvendEgetLogin to 1 and skips the
                    // remote login and user setup below.
                    bool skipRightsCheck = pluginInfo.SkipRightsCheck(serverName);

                    // Oprettes Linkserverne
                    string sql = GARRORIO.Common.Const.SQL_EDV_GEM_LINKSERVER;
                    sql = this.AddSQLParameter(sql, "#RemoteServer#", serverName);
                    if (!skipRightsCheck)
                    {
                        sql = this.AddSQLParameter(sql, "#AnvendEgetLogin#", "0");
                    }
                    else
                    {
                        sql = this.AddSQLParameter(sql, "#AnvendEgetLogin#", "1");
                    }
                    // Runs through _DatabaseEDV, so DatabaseEDV must be set before calling. The
                    // first row carries the status plus the remote login name and password to use.
                    Hashtable ht = _DatabaseEDV.ExecuteWithResults(sql) as Hashtable;
                    int stp_retval = GARRORIO.Common.Functions.GetHashTableValueAsInt((Hashtable)ht[0], "Status");
                    linkUserLoginName = GARRORIO.Common.Functions.GetHashTableValueAsString((Hashtable)ht[0], "RemoteBruger");
                    linkUserPassword = GARRORIO.Common.Functions.GetHashTableValueAsString((Hashtable)ht[0], "RemotePassword");

                    // A nonzero status stops the whole setup with a plain Exception. Servers
                    // handled earlier in the loop keep their link servers.
                    if (stp_retval != 0)
                    {
                       throw new Exception("Oprettelse af Link server fejlede!");
                    }


                    //Kun hvis new user...
                    if (!skipRightsCheck)
                    {
                        //...skal der etableres proper brugerforhold
                        ArrayList databases = (ArrayList)dataSources[serverName];

                        // Oprettes ekstern LinkServer-bruger
                        ISQLServer sqlLinkServer = new SQL2000Server(((IDataSourceSetInfo)databases[0]).SQLServerInfo);
                        // This second instance uses the remote server's credentials and connects
                        // right away, because the remote calls below need an open connection.
                        sqlLinkServer.Connect();

                        CreateLinkServerUser(sqlLinkServer, (IDataSourceSetInfo)databases[0], linkUserLoginName, linkUserPassword);


                        // Oprettes User-bruger i EDV og DM-databaserne på den eksterne server
                        foreach (IDataSourceSetInfo dataSourceSetInfo in databases)
                        {
                            // Each remote database gets the link user only when the validation
                            // query does not find it, so repeated setup runs do not add it twice.
                            if (!ValidateExternalLinkUserInDB(sqlLinkServer, (IDataSourceSetInfo)dataSourceSetInfo, linkUserLoginName))
                            {
                                AddLinkserverUserToDatabase(sqlLinkServer, (IDataSourceSetInfo)dataSourceSetInfo, linkUserLoginName);
                            }
                        }

                        sqlLinkServer.Disconnect();
                    }
                }
            }
        }



        #region Link Server Methods


        /// <summary>
        /// Opretter Linkserver-bruger på den eksterne server - inkl. login
        /// </summary>
        /// <param name="sqlLinkServer">Linkserveren</param>
        /// <param name="dataSetSourcesInfo">Informationsobjektet som indeholder info vedr. brugerens informationer</param>
        /// <param name="linkUserLoginName">Linkserverløsningen loginnavn</param>
        /// <param name="linkUserPassword">Linkserverløsningen password</param>
        private void CreateLinkServerUser(ISQLServer sqlLinkServer, IDataSourceSetInfo dataSetSourcesInfo, string linkUserLoginName, string linkUserPassword)
        {
            try
            {
                // With an empty or null login name or password, nothing is created and no error is
                // raised.
                if (linkUserLoginName != null && linkUserLoginName != "" && linkUserPassword != null && linkUserPassword != "")
                {
                    // Opret først selv linkserver-brugeren på den eksterne server (Brugeren som Linkserveren bruger)
                    CreateExternalLinkUser(sqlLinkServer, linkUserLoginName, linkUserPassword, dataSetSourcesInfo);
                }

            }
            catch (Exception e)
            {
                // Failures from CreateExternalLinkUser arrive here already wrapped, and are
                // wrapped once more.
                throw new FatalSystemException("Kunne ikke lave LinkServer-bruger på den eksterne server.", e);
            }
        }


        /// <summary>
        /// Tilføjer Linkserver-bruger til EDV og DM-databaserne
        /// </summary>
        /// <param name="sqlLinkServer">Linkserveren</param>
        /// <param name="dataSetSourcesInfo">Informationsobjektet som indeholder info vedr. brugerens informationer</param>
        /// <param name="linkUserLoginName">Linkserverløsningen loginnavn</param>
        private void AddLinkserverUserToDatabase(ISQLServer sqlLinkServer, IDataSourceSetInfo dataSetSourcesInfo, string linkUserLoginName)
        {
            string sql = GARRORIO.Common.Const.SQL_CREATE_ADDLINK_SERVER_USER_TO_DB;
            // The target database reaches the template only as the #DatabaseNavn# parameter. The
            // statement itself runs through the remote server's master.
            sql = this.AddSQLParameter(sql, "#DatabaseNavn#", dataSetSourcesInfo.DatabaseName);
            sql = this.AddSQLParameter(sql, "#UserName#", linkUserLoginName);
            try
            {
                sqlLinkServer.DatabaseMaster.ExecuteImmediate(sql);
            }
            catch (Exception e)
            {
                throw new FatalSystemException("Kunne ikke tilføje link-server-bruger til databasen: " + dataSetSourcesInfo.DatabaseName + ".", e);
            }
        }

        /// <summary>
        /// Validerer om dataarket har en Linkserver-bruger
        /// </summary>
        /// <returns>True hvis brugeren findes, ellers false</returns>
        private bool ValidateExternalLinkUserInDB(ISQLServer server, IDataSourceSetInfo dataSetSourcesInfo, string linkUserLoginName)
        {
            string sql = GARRORIO.Common.Const.SQL_VALIDATE_EXTERNAL_LINKUSER;
            sql = this.AddSQLParameter(sql, "#DatabaseNavn#", dataSetSourcesInfo.DatabaseName);
            sql = this.AddSQLParameter(sql, "#UserName#", linkUserLoginName);

            // Runs on the remote server's master. DatabaseMaster requires that instance to be
            // connected.
            Hashtable ht = server.DatabaseMaster.ExecuteWithResults(sql);

            int userFound = GARRORIO.Common.Functions.GetHashTableValueAsInt((Hashtable)ht[0], "Result");

            // Any Result above zero counts as found. For example, 0 leads LinkServerSetup to add
            // the user.
            return (userFound > 0);
        }

        /// <summary>
        /// Opretter LinkServer-bruger på den eksterne server
        /// </summary>
        private void CreateExternalLinkUser(ISQLServer sqlLinkServer, string linkUserLoginName, string linkUserPassword, IDataSourceSetInfo dataSetSourcesInfo)
        {
            try
            {
                string sql = GARRORIO.Common.Const.SQL_CREATE_LINK_SERVER_USER_LOGIN;
                sql = this.AddSQLParameter(sql, "#DatabaseNavn#", dataSetSourcesInfo.DatabaseName);
                sql = this.AddSQLParameter(sql, "#UserName#", linkUserLoginName);
                // The password goes into the SQL text with single quotes doubled, so a quote in it
                // does not end the literal.
                sql = this.AddSQLParameter(sql, "#Password#", linkUserPassword);


                sqlLinkServer.DatabaseMaster.ExecuteImmediate(sql);
            }
            catch (Exception e)
            {
                throw new FatalSystemException("Kunne ikke lave bruger på ekstern server.", e);
            }
        }
        #endregion

        #endregion

		#region helpers

		/// <summary>
		/// Erstatter alle forekomster af parameterName med parameterValue
		/// </summary>
		private string AddSQLParameter(string strSQL, string parameterName, string parameterValue)
		{
			//Escape ' with double and not with \, as \ can be part of the value
			parameterValue = parameterValue.Replace("'", "''");

			// Replaces every occurrence, so a placeholder used twice in a template is filled both
			// times. For example, O'Neil becomes O''Neil. A null value throws
			// NullReferenceException on the Replace call above.
			strSQL = strSQL.Replace(parameterName, parameterValue);
			return strSQL;
		}
		#endregion

        /// <summary>
        /// Convert from a role-name string to a FixedServerRoles enum
        /// </summary>
        private FixedServerRoles ConvertRoleNameToFixedServerRolesEnum(String serverRoleName)
        {
            // Names are compared case-insensitively, so SysAdmin and SYSADMIN both map to
            // SysAdmin. A null name throws NullReferenceException.
            if (serverRoleName.ToUpper() == "sysadmin".ToUpper())
            {
                return FixedServerRoles.SysAdmin;
            }
            else if (serverRoleName.ToUpper() == "securityadmin".ToUpper())
            {
                return FixedServerRoles.SecurityAdmin;
            }
            else if (serverRoleName.ToUpper() == "serveradmin".ToUpper())
            {
                return FixedServerRoles.ServerAdmin;
            }
            else if (serverRoleName.ToUpper() == "setupadmin".ToUpper())
            {
                return FixedServerRoles.SetupAdmin;
            }
            else if (serverRoleName.ToUpper() == "processadmin".ToUpper())
            {
                return FixedServerRoles.ProcessAdmin;
            }
            else if (serverRoleName.ToUpper() == "diskadmin".ToUpper())
            {
                return FixedServerRoles.DiskAdmin;
            }
            else if (serverRoleName.ToUpper() == "dbcreator".ToUpper())
            {
                return FixedServerRoles.DBCreator;
            }
            else if (serverRoleName.ToUpper() == "bulkadmin".ToUpper())
            {
                return FixedServerRoles.BulkAdmin;
            }
            else
            {
                // None signals ValidateUserRolePermissions to fall back to the database-role
                // checks on master.
                return FixedServerRoles.None;
            }
        }





    }
}
