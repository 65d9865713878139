using System;
using System.Collections;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using GARRORIO.Common;
using GARRORIO.Common.Exceptions;
using GARRORIO.Framework.Interface;
using System.Configuration;
using System.Data.SqlClient;
using System.Security.Principal;

namespace GARRORIO.Framework.Classes
{
	/// <summary>
	/// Denne klasse håndterer SQL Server 2000 rammeværket.
	/// </summary>
	public class SQL2000Server: ISQLServer
	{
		#region Private-variable-region

		/// <summary>
		/// Serverens versionstekst, hentet fra master-databasen.
		/// </summary>
		private string _serverVersionText = "";

		/// <summary>
		/// Holds the same SMO Server as _smoServer until NativeSQLServerObject is reassigned.
		/// Connections always go through _smoServer.
		/// </summary>
		object _objNativeSQLServer;
		DBType _DBType;

		private bool _integratedSecurity;
		private string _loginName;
		private string _loginPassword;

		ISQLDatabase _DatabaseEDV;
		ISQLDatabase _DatabaseDM;

		ISQLDatabase _DatabaseMaster;

		ISQLServerInfo _sqlServerInfo;

		/// <summary>
		/// Set by BeginTransaction and passed on by CommitTransaction().
		/// </summary>
		private string activeTransactionName;

		private const string cDatawareHouseStoredProcedureName = "System_HentDatavarehusType";

		private Server _smoServer;

		#endregion

		#region Constructor

		/// <summary>
		/// Constructoren til SQL2000Server, oprettes og sætter den indvendige SMO Server variabel,
		/// og sætter den til at pege på serverens ønskede navn.
		/// </summary>
		public SQL2000Server(ISQLServerInfo sqlServerInfo)
		{

			// A null info object is rejected here, since the server name and login are read from
			// it straight away.
			if (sqlServerInfo == null) {
				throw new InvariantException("ISQLServerInfo-parameter er null i SQL2000Server(ISQLServerInfo sqlServerInfo).");
			}
			_sqlServerInfo = sqlServerInfo;

			_smoServer = new Server(_sqlServerInfo.ServerName);

			_DBType = DBType.SQLServer2000;

			_objNativeSQLServer = _smoServer;

			this.LoginName = _sqlServerInfo.LoginName;
			this.LoginPassword = _sqlServerInfo.LoginPassword;
			this.IntegratedSecurity = _sqlServerInfo.IntegratedSecurity;

			this.activeTransactionName = "";
		}

		#endregion

		#region ISQLServer variabler

		/// <summary>
		/// Vender den indre SMO-server
		/// </summary>
		public object NativeSQLServerObject
		{
			get
			{
				return _objNativeSQLServer;
			}
			set
			{
				_objNativeSQLServer = value;
			}

		}

		/// <summary>
		/// Returnerer databasetypen.
		/// </summary>
		public DBType DBType
		{
			get
			{
				return _DBType;
			}
		}

		/// <summary>
		/// Returnerer den interne SQL Server databases NetBios server-name.
		/// </summary>
		public string Name
		{
			get
			{
				return _smoServer.Name;
			}
		}

		/// <summary>
		/// Returnerer alle databasene på serveren. Alle Databaserne indkapsles i
		/// vores egne SQL Database-objekter, hvorefter de returneres i en liste.
		/// </summary>
		public IList Databases
		{
			get
			{
				if(IsConnected())
				{
					IList smoDatabases = new ArrayList();
					foreach(Microsoft.SqlServer.Management.Smo.Database dbTmp in _smoServer.Databases)
					{
						// Skips databases that are not in Normal status or that are in single-user
						// mode. Querying those could fail or block, so they never appear in the
						// list.
						if(dbTmp.Status == DatabaseStatus.Normal && dbTmp.DatabaseOptions.UserAccess != DatabaseUserAccess.Single)
						{
							string dbTmpName = dbTmp.Name;
							// Brackets the name for use as an identifier by doubling any closing
							// bracket, so a name such as a]b becomes [a]]b]. This keeps the
							// three-part procedure name in one piece.
							string dbTmpQuotedName = "[" + dbTmpName.Replace("]", "]]") + "]";
							Hashtable dWf = new Hashtable();
							// HAS_DBACCESS takes the name as a string literal, so single quotes
							// are doubled instead. The caller is judged to have access only when
							// the first cell reads exactly "1".
							string sqlSearchTmp = "select HAS_DBACCESS('" + dbTmpName.Replace("'", "''") + "')";
							if(dbTmp.ExecuteWithResults(sqlSearchTmp).Tables[0].Rows[0][0].ToString() == "1")
							{
								//Godt, så er brugeren indforstået på databasen.
								//Nu hentes data warehouse property'en.
								string pocedureCheckTmp = "SELECT OBJECT_ID('" + dbTmpQuotedName.Replace("'", "''") + ".[dbo].[" + SQL2000Server.cDatawareHouseStoredProcedureName + "]')";
								// Only databases that contain the procedure get their
								// data-warehouse columns read. The others are still wrapped and
								// listed, but with an empty table of settings.
								if(!string.IsNullOrEmpty(dbTmp.ExecuteWithResults(pocedureCheckTmp).Tables[0].Rows[0][0].ToString()))
								{
									System.Data.DataSet dsDataWareHouseTypes = null;
									string DataWareHouseExecSetTmp = "EXEC " + dbTmpQuotedName + ".[dbo].[" + SQL2000Server.cDatawareHouseStoredProcedureName + "]";
									try{
										dsDataWareHouseTypes = dbTmp.ExecuteWithResults(DataWareHouseExecSetTmp);
									}catch(Exception DataWareHouseException){
										throw new SQLException("Fejl i eksekvering af SQL scriptet: \"" + DataWareHouseExecSetTmp + "\".", DataWareHouseException);
									}
									// Only the first row of the procedure's result is used. Each
									// column name becomes a key and that row's cell becomes the
									// value, so a result with columns A and B gives two entries.
									if(dsDataWareHouseTypes != null && dsDataWareHouseTypes.Tables[0].Rows.Count > 0)
									{
										for(int colct=0; colct < dsDataWareHouseTypes.Tables[0].Columns.Count; colct++)
										{
											string tmpColName = dsDataWareHouseTypes.Tables[0].Columns[colct].ColumnName.ToString();
											object tmpColValue = dsDataWareHouseTypes.Tables[0].Rows[0][colct];
											if(tmpColName == null)
												tmpColName = "";
											// Hashtable.Add throws on a duplicate key, so the
											// procedure must not return two columns with the same
											// name.
											dWf.Add(tmpColName, tmpColValue);
										}
									}
								}
							}
							
							ISQLDatabase dbWrap = new SQL2000Database(this, dbTmp, dWf);
							smoDatabases.Add(dbWrap);
						}
					}

					// The caller receives a read-only view, so it cannot add or remove databases
					// in the returned list.
					return ArrayList.ReadOnly(smoDatabases);
				}
				else
				{
					throw new PostconditionException("Du er ikke logget ind på serveren");//Du skal være logget ind for at hente databaserne
				}
			}
		}

		///<summary>
		/// Server-brugerne kan ikke hentes for denne servertype.
		///</summary>
		public IList DBUsers
		{
			get
			{
				throw new NotSupportedException();
			}
		}
		/// <summary>
		/// Returnerer databasen master
		/// </summary>
		public ISQLDatabase DatabaseMaster
		{
			get
			{
				if(_DatabaseMaster == null) {
					_DatabaseMaster = GetSQLDatabase("master");
				}
				return _DatabaseMaster;
			}
			set
			{
				_DatabaseMaster = value;
			}
		}

		/// <summary>
		/// Returnerer den store version (major) 
		/// 
		///	Version Numbering:
		/// ------------------
		///	The version is retrieved from
		///	EXEC ('master..xp_msver ProductVersion')
		///	----- 
		///	ServerMajorVersion is the first number before the first point.
		///
		///	For example in the version number 7.0.280, then
		///	7 is ServerMajorVersion
		/// </summary>
		public int ServerMajorVersion
		{
			get
			{
				if(_serverVersionText == "")
				{
					// The version text is fetched once and kept in _serverVersionText. All four
					// version properties split that same cached string on '.'.
					Hashtable versionText = DatabaseMaster.ExecuteWithResults(Const.SQL_MASTER_XP_MSVER.Replace("#OptionName#", "ProductVersion"));
					_serverVersionText = (versionText[0] as Hashtable)["Character_Value"].ToString();
				}
				// Takes the part before the first dot, so "8.00.2039" gives 8. int.Parse throws if
				// that part is not numeric.
				return int.Parse(_serverVersionText.Split('.')[0]);
			}
		}

		/// <summary>
		/// Returnerer den mellemste version 
		/// 
		///	Version Numbering:
		/// ------------------
		///	The version is retrieved from
		///	EXEC ('master..xp_msver ProductVersion')
		///	----- 
		///	ServerMiddleVersion is the first number after the first point.
		///
		///	For example in the version number 7.0.280, then
		///	0 is ServerMiddleVersion
		/// </summary>
		public int ServerMiddleVersion
		{
			get
			{
				if(_serverVersionText == "")
				{
					Hashtable versionText = DatabaseMaster.ExecuteWithResults(Const.SQL_MASTER_XP_MSVER.Replace("#OptionName#", "ProductVersion"));
					_serverVersionText = (versionText[0] as Hashtable)["Character_Value"].ToString();
				}
				// The second part, so "8.00.2039" gives 0. A version string with fewer than two
				// parts throws IndexOutOfRangeException.
				return int.Parse(_serverVersionText.Split('.')[1]);
			}
		}


		/// <summary>
		/// Returnerer den mindste version (minor) 
		/// 
		///	Version Numbering:
		/// ------------------
		///	The version is retrieved from
		///	EXEC ('master..xp_msver ProductVersion')
		///	----- 
		///	ServerMinorVersion is the third number, after the second point.
		///
		///	For example in the version number 7.0.280, then
		///	280 is ServerMinorVersion
		/// </summary>
		public int ServerMinorVersion
		{
			get
			{
				if(_serverVersionText == "")
				{
					Hashtable versionText = DatabaseMaster.ExecuteWithResults(Const.SQL_MASTER_XP_MSVER.Replace("#OptionName#", "ProductVersion"));
					_serverVersionText = (versionText[0] as Hashtable)["Character_Value"].ToString();
				}
				// The third part, so "8.00.2039" gives 2039.
				return int.Parse(_serverVersionText.Split('.')[2]);
			}
		}

		/// <summary>
		/// Returnerer byggenummeret 
		/// 
		///	Version Numbering:
		/// ------------------
		///	The version is retrieved from
		///	EXEC master..xp_msver ProductVersion
		///	----- 
		///	ServerBuildVersion is the third number after the second point.
		///
		///	For example in the version number 7.0.200, then
		///	200 is ServerBuildVersion
		/// </summary>
		public int ServerBuildVersion
		{
			get
			{
				if(_serverVersionText == "")
				{
					Hashtable versionText = DatabaseMaster.ExecuteWithResults(Const.SQL_MASTER_XP_MSVER.Replace("#OptionName#", "ProductVersion"));
					_serverVersionText = (versionText[0] as Hashtable)["Character_Value"].ToString();
				}
				// Reads the third part as well, giving the same number as ServerMinorVersion.
				return int.Parse(_serverVersionText.Split('.')[2]);
			}
		}

		/// <summary>
		/// Returns og sætter EDV databasen.
		/// </summary>
		public ISQLDatabase DatabaseEDV
		{
			get
			{
				return _DatabaseEDV;
			}
			set
			{
				_DatabaseEDV = value;
			}
		}

		/// <summary>
		/// Returns og sætter DM databasen.
		/// </summary>
		public ISQLDatabase DatabaseDM
		{
			get
			{
				return _DatabaseDM;
			}
			set
			{
				_DatabaseDM = value;
			}
		}

		/// <summary>
		/// Denne metode sætter en pram. i en given database.
		/// </summary>
		/// <param name="database"></param>
		/// <param name="Flag">Navnet på pram.</param>
		/// <param name="FlagText">Værdien på pram.</param>
		/// <param name="FlagBit">Værdien på pram., hvis det er et boolsk flag.</param>
		/// <param name="Overwrite">Bestemmer om eksisterende param. skal overskrives eller ikke.</param>
		private void SetFlag(ISQLDatabase database, string Flag, string FlagText, bool FlagBit, bool Overwrite) {
			// A null database makes SetFlag do nothing, so setting a flag before DatabaseEDV or
			// DatabaseDM is assigned is silently ignored.
			if(database != null) {
				string strSql;
				// With Overwrite set, the flag is saved without first checking whether it exists.
				if(Overwrite) {
					strSql = Const.SQL_GEM_FLAG;
					strSql = Functions.AddSQLParameter(strSql , "#Flag#", Flag);
					strSql = Functions.AddSQLParameter(strSql , "#Vaerdi#", FlagText);
					strSql = Functions.AddSQLParameterBoolean(strSql , "#BitVaerdi#", FlagBit);
					database.ExecuteImmediate(strSql);
				} else {
					//først skal vi se om flaget eksistere
					strSql = Const.SQL_EKSISTERER_FLAG;
					strSql = Functions.AddSQLParameter(strSql , "#Flag#", Flag);
					Hashtable ht = database.ExecuteWithResults(strSql);
					// The existence query must return a column Eksisterer whose text bool.Parse
					// accepts, such as "True" or "False". Any other text throws FormatException.
					if(ht.Count > 0 && bool.Parse((ht[0] as Hashtable)["Eksisterer"].ToString())) {
						//værdien eksisterer allerede og vi skal ikke overskrive
						return;
					}

					//Godt, nu skal vi så prøve at gemme vores pram.
					strSql = Const.SQL_GEM_FLAG;
					strSql = Functions.AddSQLParameter(strSql, "#Flag#", Flag);
					strSql = Functions.AddSQLParameter(strSql, "#Vaerdi#", FlagText);
					strSql = Functions.AddSQLParameterBoolean(strSql, "#BitVaerdi#", FlagBit);
					database.ExecuteImmediate(strSql);
				}
			}
		}

		/// <summary>
		/// Denne metode henter et pram. fra en given database.
		/// </summary>
		/// <param name="database">Databasen som prammene hentes fra.</param>
		/// <param name="Flag">Navnet på pram.</param>
		/// <param name="FlagText">Output pram. som string.</param>
		/// <param name="FlagBit">Output pram. som bit (bool), kan være null.</param>
		private void GetFlag(ISQLDatabase database, string Flag, out string FlagText, out bool? FlagBit) {
			// Both outputs start as null, so a missing database, a missing flag or an empty result
			// all give FlagText == null and FlagBit == null.
			FlagText = null;
			FlagBit = null;

			if(database != null) {
				//Først tjekker vi om pram. eksisterer.
				string strSql = Const.SQL_EKSISTERER_FLAG;
				strSql = Functions.AddSQLParameter(strSql , "#Flag#", Flag);
				Hashtable ht = database.ExecuteWithResults(strSql);
				if(ht.Count > 0 && bool.Parse((ht[0] as Hashtable)["Eksisterer"].ToString())) {
					//Okay. nu henter vi det fra databasen
					strSql = Const.SQL_HENT_FLAG;
					strSql = Functions.AddSQLParameter(strSql , "#Flag#", Flag);
					Hashtable ht2 = database.ExecuteWithResults(strSql);
					if(ht2.Count > 0) {
						Hashtable r = ht2[0] as Hashtable;
						FlagText = r["FlagVarcharVaerdi"].ToString();
						// A database NULL in the bit column becomes DBNull, whose text is empty.
						// In that case FlagBit stays null instead of failing on the cast to bool.
						if(!string.IsNullOrEmpty(r["FlagBitVaerdi"].ToString())) {
							FlagBit = (bool)r["FlagBitVaerdi"];						
						}
					}
				}
			}
		}

		/// <summary>
		/// Denne metode sætter et nye pram. i en given database.
		/// </summary>
		/// <param name="Flag">Navnet på pram.</param>
		/// <param name="FlagText">Værdien på pram.</param>
		/// <param name="FlagBit">Værdien på pram., hvis det er et boolsk flag.</param>
		/// <param name="Overwrite">Bestemmer om eksisterende param. skal overskrives eller ikke.</param>
		public void SetFlagEDV(string Flag, string FlagText, bool FlagBit, bool Overwrite) {
			SetFlag(DatabaseEDV, Flag, FlagText, FlagBit, Overwrite);
		}

		/// <summary>
		/// Denne metode sætter et nye pram. i en given database.
		/// </summary>
		/// <param name="Flag">Navnet på pram.</param>
		/// <param name="FlagText">Værdien på pram.</param>
		/// <param name="FlagBit">Værdien på pram., hvis det er et boolsk flag.</param>
		/// <param name="Overwrite">Bestemmer om eksisterende param. skal overskrives eller ikke.</param>
		public void SetFlagDM(string Flag, string FlagText, bool FlagBit, bool Overwrite) {
			SetFlag(DatabaseDM, Flag, FlagText, FlagBit, Overwrite);
		}

		/// <summary>
		/// Denne metode henter et pram. fra en given database.
		/// </summary>
		/// <param name="Flag">Navnet på pram.</param>
		/// <param name="FlagText">Output pram. som string.</param>
		/// <param name="FlagBit">Output pram. som bit (bool), kan være null.</param>
		public void GetFlagEDV(string Flag, out string FlagText, out bool? FlagBit) {
			GetFlag(DatabaseEDV, Flag, out FlagText, out FlagBit);
		}

		/// <summary>
		/// Denne metode henter et pram. fra en given database.
		/// </summary>
		/// <param name="Flag">Navnet på pram.</param>
		/// <param name="FlagText">Output pram. som string.</param>
		/// <param name="FlagBit">Output pram. som bit (bool), kan være null.</param>
		public void GetFlagDM(string Flag, out string FlagText, out bool? FlagBit) {
			GetFlag(DatabaseDM, Flag, out FlagText, out FlagBit);
		}

		/// <summary>
		/// Denne metode tester forbindelsen til serveren, og returnerer resultatet som
		/// et sandt/falsk-svar.
		/// </summary>
		/// <returns>True hvis forbindelsen lykkedes, ellers false</returns>
		public bool TestDBConnection()
		{
			try
			{
				// Any exception counts as a failed connection and is reported as false, so the
				// cause is lost. Disconnect does nothing, so a successful test leaves the
				// connection open.
				Connect();
				Disconnect();
				return true;
			}
			catch(Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Angiver om der bruges Windows-godkendelse.
		/// </summary>
		public bool IntegratedSecurity {
			get {
				return _integratedSecurity;
			}
			set {
				_integratedSecurity = value;
			}
		}

		/// <summary>
		/// Henter og sætter login brugernavn.
		/// </summary>
		public string LoginName
		{
			get
			{
				return _loginName;
			}
			set
			{
				_loginName = value;
			}
		}

		/// <summary>
		/// Henter og sætter login brugerens password.
		/// </summary>
		public string LoginPassword
		{
			get
			{
				return _loginPassword;
			}
			set
			{
				_loginPassword = value;
			}
		}

		/// <summary>
		/// Check the current database status
		/// </summary>
		/// <returns>Bool value to specify true for connected database, false otherwise</returns>
		public bool IsConnected()
		{
			try
			{
				return _smoServer.ConnectionContext.IsOpen;
			}
			catch(Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Her connectes til databasen, hvis den findes.
		/// </summary>
		public void Connect()
		{
			try
			{
				// Both timeouts are set to 60000, in the units the SMO ConnectionContext expects.
				_smoServer.ConnectionContext.ConnectTimeout = 60000;
				_smoServer.ConnectionContext.StatementTimeout = 60000;
				if (_integratedSecurity)
				{
					_smoServer.ConnectionContext.LoginSecure = true;
					_smoServer.ConnectionContext.Connect();
				}
				else
				{
					_smoServer.ConnectionContext.LoginSecure = false;
					_smoServer.ConnectionContext.Login = _loginName;
					_smoServer.ConnectionContext.Password = _loginPassword;
					_smoServer.ConnectionContext.Connect();
				}

			}
			catch(System.Runtime.InteropServices.COMException exp) {
				string msg = "Kan ikke connecte til serveren '{0}', med brugeren '{1}'.";
				string user;
				if(_sqlServerInfo.IntegratedSecurity) {
					user = WindowsIdentity.GetCurrent().Name;
				} else {
					user = _sqlServerInfo.LoginName;
				}
				throw new CouldNotConnectException(string.Format(msg, _sqlServerInfo.ServerName, user), exp);
			}
			catch(Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Forbindelsen til serveren holdes åben; der afbrydes ikke.
		/// </summary>
		public void Disconnect()
		{
		}

		/// <summary>
		/// Gets the database file informations neccesary, to put into the IDatabaseFileInfo.
		/// </summary>
		/// <param name="fileType"></param>
		/// <param name="databaseName"></param>
		/// <returns>IDatabaseFileInfo</returns>
		public IDatabaseFileInfo DefaultDatabaseFileInfo(DatabaseFileType fileType, string databaseName)
		{
			if(!IsConnected()) {
				Connect();
			}
			IDatabaseFileInfo info = new DatabaseFileInfo(fileType);
			if(fileType == DatabaseFileType.DataFile) {
				info.LogicalName = databaseName + "_Data";
			} else if(fileType == DatabaseFileType.LogFile) {
				info.LogicalName = databaseName + "_Log";
			}

			// Points both DatabaseEDV and DatabaseDM at master as a side effect. Any other
			// database assigned to them before this call is replaced.
			if(DatabaseEDV == null || DatabaseEDV.Name != "master") {
				DatabaseEDV = GetSQLDatabase("master");
			}

			if(DatabaseDM == null || DatabaseDM.Name != "master") {
				DatabaseDM = GetSQLDatabase("master");
			}

			// The file settings are read from master's own files, so master must be reachable as
			// an SMO Database.
			Microsoft.SqlServer.Management.Smo.Database master = DatabaseMaster.NativeSQLDatabaseObject as Microsoft.SqlServer.Management.Smo.Database;
			if(master == null) {
				throw new CouldNotConnectException("Kan ikke finde master-databasen på databaseserveren.");
			}

			string defaultDBPathFetch = Const.SQL_HENT_DEFAULT_DB_FIL_INFO;
			Hashtable result = DatabaseMaster.ExecuteWithResults(defaultDBPathFetch);
			string DefaultData = (result[0] as Hashtable)["DefaultData"].ToString();
			string DefaultLog = (result[0] as Hashtable)["DefaultLog"].ToString();
			// DataResult and LogResult must be integer text. A value of 0 means the matching
			// server default path was found, and it is used only when it is also non-blank.
			int DataResult = int.Parse((result[0] as Hashtable)["DataResult"].ToString());
			int LogResult = int.Parse((result[0] as Hashtable)["LogResult"].ToString());

			foreach(object grp in master.FileGroups) {
				foreach(Microsoft.SqlServer.Management.Smo.DataFile file in (grp as Microsoft.SqlServer.Management.Smo.FileGroup).Files) {
					// Only the primary file of master is used. Its folder becomes the fallback
					// location, so C:\Data\master.mdf gives C:\Data\ as the fallback.
					if(file.IsPrimaryFile) {
						string fullName = "";
						string currentDB = file.FileName.ToString();
						string currentFilePath = currentDB.Substring(0, currentDB.LastIndexOf("\\")+1);
						if(fileType == DatabaseFileType.DataFile) {


							if(DataResult == 0 &&
								DefaultData != null &&
								DefaultData.Trim() != "") {
								fullName = System.IO.Path.Combine(DefaultData, databaseName);
							} else {
								fullName = System.IO.Path.Combine(currentFilePath, databaseName);
							}
							// The name becomes <path>\<databaseName>_Data.mdf. For the name Sales
							// with default path D:\SQL it becomes D:\SQL\Sales_Data.mdf.
							fullName = fullName + "_Data" + ".mdf".ToLower();

							// The app setting must exist and be an integer, otherwise int.Parse
							// throws. Values outside 10..100000 fall back to 100.
							info.InitialSize = int.Parse(ConfigurationManager.AppSettings.Get("DBDataInitialSize"));
							if(info.InitialSize > 100000 || info.InitialSize < 10) {
								info.InitialSize = 100;
							}

							// Growth values outside 5..100 fall back to 10. The same bounds apply
							// to the log file.
							info.FileGrowth = int.Parse(ConfigurationManager.AppSettings.Get("DBDataFileGrowth"));
							if(info.FileGrowth > 100 || info.FileGrowth < 5) {
								info.FileGrowth = 10;
							}

						} else if(fileType == DatabaseFileType.LogFile) {

							if(LogResult == 0 &&
								DefaultLog != null &&
								DefaultLog.Trim() != "") {
								fullName = System.IO.Path.Combine(DefaultLog, databaseName);
							} else {
								fullName = System.IO.Path.Combine(currentFilePath, databaseName);
							}
							fullName = fullName + "_Log" + ".ldf".ToLower();

							// For the log file, initial sizes outside 1..10000 fall back to 10.
							info.InitialSize = int.Parse(ConfigurationManager.AppSettings.Get("DBLogInitialSize"));
							if(info.InitialSize > 10000 || info.InitialSize < 1) {
								info.InitialSize = 10;
							}

							info.FileGrowth = int.Parse(ConfigurationManager.AppSettings.Get("DBLogFileGrowth"));
							if(info.FileGrowth > 100 || info.FileGrowth < 5) {
								info.FileGrowth = 10;
							}
						
						}

						info.FullLocation = fullName;
						info.FileGroupName = "PRIMARY";

						return info;

					}
				}
			}

			// This is reached only if master has no primary file in any filegroup.
			throw new FatalSystemException("Kunne ikke generere default databasefiler.");

		}

		/// <summary>
		/// Tjekker om vi er i en transaktion.
		/// </summary>
		public bool IsInTransaction
		{
			get
			{
				// Transaction state is read from the EDV database wrapper. It throws if no EDV
				// database is set or if there is no connection.
				if(_DatabaseEDV != null)
				{
					if(IsConnected())
						return _DatabaseEDV.IsInTransaction();
					else
						throw new PostconditionException("Du er ikke logget ind på serveren");
				}
				else
				{
					throw new PostconditionException("Der er ingen aktiv database");
				}

			}
		}

		/// <summary>
		/// Denne metode returnerer den ønskede databasens objektet, som
		/// derefter kan benyttes af brugerens metoder til at gøre det
		/// nødvendige i databasen.
		/// </summary>
		/// <param name="databaseName">Navnet på den ønskede database.</param>
		/// <returns>Databasen, eller null hvis den ikke findes.</returns>
		public ISQLDatabase GetSQLDatabase(string databaseName)
		{
			if(IsConnected())
			{
				try
				{
					// The name match ignores case, and single-user or not-Normal databases are
					// skipped. A database that exists in one of those states therefore returns
					// null, not a wrapper.
					foreach(Microsoft.SqlServer.Management.Smo.Database myDb in _smoServer.Databases)
					{
						bool userInAccess = false;
						if(myDb.DatabaseOptions.UserAccess == DatabaseUserAccess.Single)
							userInAccess = true;

						if((myDb.Status == DatabaseStatus.Normal) &&
							!userInAccess && myDb.Name.ToUpper() == databaseName.ToUpper())
						{
							// This first wrapper is never returned. The wrapper returned further
							// down also carries the data-warehouse settings.
							ISQLDatabase newDatabase = new SQL2000Database(this, myDb);

							string quotedDatabaseName = "[" + databaseName.Replace("]", "]]") + "]";
							Hashtable dictionary = new Hashtable();
							string sqlSearchTmp = "select HAS_DBACCESS('" + databaseName.Replace("'", "''") + "')";
							if(myDb.ExecuteWithResults(sqlSearchTmp).Tables[0].Rows[0][0].ToString() == "1")
							{
								//Godt, så er brugeren indforstået på databasen.
								//Nu hentes data warehouse property'en.
								string pocedureCheckTmp = "SELECT OBJECT_ID('" + quotedDatabaseName.Replace("'", "''") + ".[dbo].[" + SQL2000Server.cDatawareHouseStoredProcedureName + "]')";
								if(!string.IsNullOrEmpty(myDb.ExecuteWithResults(pocedureCheckTmp).Tables[0].Rows[0][0].ToString()))
								{
									System.Data.DataSet dsDataWareHouseTypes = null;
									string DataWareHouseExecSetTmp = "EXEC " + quotedDatabaseName + ".[dbo].[" + SQL2000Server.cDatawareHouseStoredProcedureName + "]";
									try{
										dsDataWareHouseTypes = myDb.ExecuteWithResults(DataWareHouseExecSetTmp);
									}catch(Exception DataWareHouseException){
										throw new SQLException("Fejl i eksekvering af SQL scriptet: \"" + DataWareHouseExecSetTmp + "\".", DataWareHouseException);
									}
									if(dsDataWareHouseTypes != null && dsDataWareHouseTypes.Tables[0].Rows.Count > 0)
									{
										for(int colct=0; colct < dsDataWareHouseTypes.Tables[0].Columns.Count; colct++)
										{
											string tmpColName = dsDataWareHouseTypes.Tables[0].Columns[colct].ColumnName.ToString();
											object tmpColValue = dsDataWareHouseTypes.Tables[0].Rows[0][colct];
											if(tmpColName == null)
												tmpColName = "";
											dictionary.Add(tmpColName, tmpColValue);
										}
									}
								}
							}
							
							ISQLDatabase dbWrap = new SQL2000Database(this, myDb, dictionary);

							return dbWrap;
						}
					}
				}
				catch(Exception exp)
				{
					throw new FatalSystemException("Der opstod en fejl under søgningen efter databasen ved navn \"" + databaseName + "\"", exp);
				}
				return null;
			}
			else
			{
				throw new PostconditionException("Du er ikke logget ind på serveren");
			}

		}

		/// <summary>
		/// Laver en transaction på serveren.
		/// </summary>
		public void BeginTransaction()
		{
			// Transaktionen navngives med det aktuelle tidspunkt.
			BeginTransaction("Trans" + DateTime.Now.ToString());
		}

		/// <summary>
		/// Maker transaction
		/// </summary>
		/// <param name="transactionName">Navnet på transactionen.</param>
		public void BeginTransaction(string transactionName)
		{
			try
			{
				if(!IsConnected()) {
					Connect();
				}
				// The name is recorded before BeginTransaction, so it is kept even when starting
				// the transaction fails.
				this.activeTransactionName = transactionName;
				_smoServer.ConnectionContext.BeginTransaction();
			}
			catch(Exception exp)
			{
				throw new FatalSystemException("Kunne ikke lave transaktionen " + transactionName + ".", exp);
			}
		}

		/// <summary>
		/// Committer transaktionen.
		/// </summary>
		public void CommitTransaction()
		{
			// Bruger navnet på den senest startede transaktion.
			CommitTransaction(this.activeTransactionName);
		}

		/// <summary>
		/// Committer transaktionen.
		/// </summary>
		/// <param name="transactionName">Navnet på transactionen.</param>
		public void CommitTransaction(string transactionName)
		{
			if(IsConnected())
			{
				// Committing and rolling back do nothing when IsInTransaction is false.
				// IsInTransaction itself throws when DatabaseEDV is null.
				if(IsInTransaction)
					_smoServer.ConnectionContext.CommitTransaction();
			}
			else
			{
				throw new PostconditionException("Du er ikke logget ind på serveren");
			}
		}

		/// <summary>
		/// Sletter transaction.
		/// </summary>
		public void RollbackTransaction()
		{
			RollbackTransaction(null);
		}

		/// <summary>
		/// Sletter transaction.
		/// </summary>
		/// <param name="transactionName">Navnet på transactionen.</param>
		public void RollbackTransaction(string transactionName)
		{
			if(IsConnected())
			{
				if(IsInTransaction)
					_smoServer.ConnectionContext.RollBackTransaction();
			}
			else
			{
				throw new PostconditionException("Du er ikke logget ind på serveren");
			}
		}

		#endregion

		#region ISQLServer variabler

		/// <summary>
		/// Returnerer og sætter interne SQLServerInfo objektet
		/// </summary>
		public ISQLServerInfo SQLServerInfo
		{
			get
			{
				return _sqlServerInfo;
			}
			set
			{
				_sqlServerInfo = value;
			}
		}

		/// <summary>
		/// Validerer den angivne bruger rolles beføjelser ud fra den valgte role navn.
		/// </summary>
		/// <param name="roleName">Den role som skal valideres med brugeres rolle</param>
		/// <returns>True når den angivne bruger i den ønskede role, ellers false.</returns>
		public bool ValidateUserRolePermissions(string roleName)
		{
			bool isInRole = false;
			// Only a connection opened by this call is passed to Disconnect at the end.
			bool closeWhenDone = false;
			try {
				//Open Connection
				if(!IsConnected()) {
					Connect();
					closeWhenDone = true;
				}

				if(ConvertRoleNameToFixedServerRolesEnum(roleName) != FixedServerRoles.None) {

					// A fixed server role name is checked as a fixed server role; any other name
					// as a database role on master.
					isInRole = _smoServer.ConnectionContext.IsInFixedServerRole(ConvertRoleNameToFixedServerRolesEnum(roleName));

				} else {

					if((DatabaseMaster.NativeSQLDatabaseObject as Database).DatabaseOptions.UserAccess == DatabaseUserAccess.Single) {
						// Denne database virker ikke pga. henholdsvis OFFLINE "user=single"-mode. Vi registrerer denne som værende "forkert".
						return false;
					}

					//Godt, så er brugeren indforstået på databasen.
					string sqlSearchTmp = "select HAS_DBACCESS('" + DatabaseMaster.Name + "')";
					if((GetSQLDatabase("master").NativeSQLDatabaseObject as Database).ExecuteWithResults(sqlSearchTmp).Tables[0].Rows[0][0].ToString() == "1")
					{

						if(roleName == "db_accessadmin") {
							isInRole = (DatabaseMaster.NativeSQLDatabaseObject as Database).IsDbAccessAdmin;
						} else if(roleName == "db_backupoperator") {
							isInRole = (DatabaseMaster.NativeSQLDatabaseObject as Database).IsDbBackupOperator;
						} else if(roleName == "db_datareader") {
							isInRole = (DatabaseMaster.NativeSQLDatabaseObject as Database).IsDbDatareader;
						} else if(roleName == "db_datawriter") {
							isInRole = (DatabaseMaster.NativeSQLDatabaseObject as Database).IsDbDatawriter;
						} else if(roleName == "db_ddladmin") {
							isInRole = (DatabaseMaster.NativeSQLDatabaseObject as Database).IsDbDdlAdmin;
						} else if(roleName == "db_denydatareader") {
							isInRole = (DatabaseMaster.NativeSQLDatabaseObject as Database).IsDbDenyDatareader;
						} else if(roleName == "db_denydatawriter") {
							isInRole = (DatabaseMaster.NativeSQLDatabaseObject as Database).IsDbDenyDatawriter;
						} else if(roleName == "db_owner") {
							isInRole = (DatabaseMaster.NativeSQLDatabaseObject as Database).IsDbOwner;
						} else if(roleName == "db_securityadmin") {
							isInRole = (DatabaseMaster.NativeSQLDatabaseObject as Database).IsDbSecurityAdmin;
						}

						return isInRole;

					}
				}

			} catch(Exception exp) {

				throw new FatalSystemException("Der er sket en fejl, og programmmet kunne ikke validere brugerens SQL Server-rettigheder.", exp);

			} finally {

				//Close open connection
				if(closeWhenDone) {
					Disconnect();
				}
			}

			return isInRole;
		}

		/// <summary>
		/// Denne metode fjerner al åbningerne til databasen og sletter derefter databasen.
		/// </summary>
		/// <param name="databaseName">Navnet på databasen der skal slettes.</param>
		public void KillDatabase(string databaseName)
		{
			try
			{
				if(!IsConnected()) {
					Connect();
				}

				ISQLDatabase dbTmp = GetSQLDatabase(databaseName);
				if(dbTmp != null) {
					// Vi sletter alle åbninger til databasen først.
					string setSingle = Const.SQL_SYSTEM_SINGLE_USER;
					setSingle = this.AddSQLParameter(setSingle, "#DatabaseNavn#", databaseName);
					dbTmp.ExecuteImmediate(setSingle);

					//Så kan database killes.
					_smoServer.KillDatabase(databaseName);
				}
			}
			catch(Exception exp)
			{
				throw new FatalSystemException("Kunne ikke slette databasen.", exp);
			}
		}

		/// <summary>
		/// Denne metode checker om en specifik database eksisterer.
		/// </summary>
		/// <param name="databaseName">Navnet på den ønskede database</param>
		/// <returns>True hvis databasen eksisterer, ellers false</returns>
		public bool DatabaseNameExists(string databaseName)
		{
			if(IsConnected())
			{
				foreach(Microsoft.SqlServer.Management.Smo.Database myDb in _smoServer.Databases)
				{
					string dbname = myDb.Name;
					if(myDb.Name.ToUpper() == databaseName.ToUpper())
					{
						return true;
					}
				}
				return false;
			}
			else
			{
				throw new PostconditionException("Du er ikke logget ind på serveren");
			}
		}

		/// <summary>
		/// Denne metode returnerer databasens informationer som en string.
		/// </summary>
		/// <returns>Databaseversions string</returns>
		public string DatabaseVersion()
		{
			if(!IsConnected()) {
				Connect();
			}
			return _smoServer.Information.VersionString;
		}
		#endregion

		#region ISQLServer LinkServer

		/// <summary>
		/// Opretter LinkServer for de databaser som er angivet i dataSourceSetInfos.
		/// </summary>
		/// <param name="dataSourceSetInfos">De datakilder som der skal oprettes LinkServere til.</param>
		public void LinkServerSetup(IList dataSourceSetInfos)
		{
			// Vi samler først alle kilderne i nogle arrays som er nemmere at komme til.
			Hashtable linkServers = new Hashtable();
			// Groups the sources by SQLServerName, so each remote server is set up once with all
			// its databases. The key comparison is case-sensitive.
			foreach(IDataSourceSetInfo datasetSourceInfo in dataSourceSetInfos)
			{
				if(!linkServers.ContainsKey(datasetSourceInfo.SQLServerName))
				{
					ArrayList datasetSources = new ArrayList();
					datasetSources.Add(datasetSourceInfo);
					linkServers.Add(datasetSourceInfo.SQLServerName, datasetSources);
				}
				else
				{
					((ArrayList)linkServers[datasetSourceInfo.SQLServerName]).Add(datasetSourceInfo);
				}
			}

			// Så løber vi den igennem.
			foreach(string remoteServerKey in linkServers.Keys)
			{
				string linkUserLoginName = "LINKUSER01";
				string linkUserPassword = "PASSWORD_PLACEHOLDER";

				// Først laver vi et link directory i server hvis der ikke eksisterer et i forvejen
				// Det skal kun laves hvis servernavn er anderledes end det man allerede er connected til eller local...
				// Hvis server == local virker LinkServeren af en eller anden grund ikke.
				if(remoteServerKey != "localhost" &&
					remoteServerKey != "(Local)" &&
					remoteServerKey != "." &&
					remoteServerKey.ToLower() != this._sqlServerInfo.ServerName.ToLower())
				{
					string setLink = Const.SQL_EDV_GEM_LINKSERVER;
					setLink = this.AddSQLParameter(setLink, "#RemoteServer#", remoteServerKey);
					Hashtable rt = _DatabaseEDV.ExecuteWithResults(setLink);
					// The save script returns the status together with the remote login and
					// password to use. Any nonzero status aborts the whole setup.
					int Status = Functions.GetHashTableValueAsInt(rt[0] as Hashtable, "Status");
					linkUserLoginName = Functions.GetHashTableValueAsString(rt[0] as Hashtable, "RemoteBruger");
					linkUserPassword = Functions.GetHashTableValueAsString(rt[0] as Hashtable, "RemotePassword");

					if(Status != 0)
					{
						throw new Exception("Oprettelse af Link server fejlede!");
					}

					ArrayList datasetSources = (ArrayList)linkServers[remoteServerKey];

					// The connection details for the remote server are taken from the first source
					// in the group.
					ISQLServer remoteSqlServer = new SQL2000Server(((IDataSourceSetInfo)datasetSources[0]).SQLServerInfo);
					remoteSqlServer.Connect();

					CreateLinkServerUser(remoteSqlServer, ((IDataSourceSetInfo)datasetSources[0]), linkUserLoginName, linkUserPassword);

					// Vi laver en sql-bruger i de enkelte databaser.
					foreach(IDataSourceSetInfo LinkServerInfo in datasetSources)
					{
						// A database user is added only where the validation query reports none,
						// so running the setup again does not add duplicates.
						if(!ValidateExternalLinkUserInDB(remoteSqlServer, LinkServerInfo, linkUserLoginName))
						{
							AddLinkserverUserToDatabase(remoteSqlServer, LinkServerInfo, linkUserLoginName);
						}
					}

					remoteSqlServer.Disconnect();
				}

				

			}
		}

		/// <summary>
		/// Opretter derne bruger på den angivne LinkServer.
		/// </summary>
		private void CreateLinkServerUser(ISQLServer sqlLinkServer, IDataSourceSetInfo dataSetSourceData, string linkUserLoginName, string linkUserPassword)
		{
			try
			{
				//Vi laver kun en sql-bruger på den eksterne server hvis brugernavn og password er
				//angivet første gang.
				if(linkUserLoginName != null && linkUserLoginName != "" &&
					linkUserPassword != null && linkUserPassword != "")
				{
					CreateExternalLinkUser(sqlLinkServer, linkUserLoginName, linkUserPassword, dataSetSourceData);
				}

			}
			catch(Exception exp)
			{
				throw new FatalSystemException("Kunne ikke lave LinkServer-bruger på den eksterne server.", exp);
			}
		}

		/// <summary>
		/// Tilføj en LinkServer-bruger til en database.
		/// </summary>
		private void AddLinkserverUserToDatabase(ISQLServer sqlLinkServer, IDataSourceSetInfo dataSetSourceData, string linkUserLoginName)
		{
			string close = Const.SQL_CREATE_ADDLINK_SERVER_USER_TO_DB;
			close = this.AddSQLParameter(close, "#DatabaseNavn#", dataSetSourceData.DatabaseName);
			close = this.AddSQLParameter(close, "#UserName#", linkUserLoginName);
			try
			{
				sqlLinkServer.DatabaseMaster.ExecuteImmediate(close);
			}
			catch(Exception exp)
			{
				throw new FatalSystemException("Kunne ikke tilføje link-server-bruger til databasen: " + dataSetSourceData.DatabaseName + ".", exp);
			}

		}

		/// <summary>
		/// Validerer om LinkServerBrugeren eksisterer i databasen.
		/// </summary>
		/// <returns>True hvis brugeren eksisterer i databasen, given befalingen.</returns>
		private bool ValidateExternalLinkUserInDB(ISQLServer server, IDataSourceSetInfo dataSetSourceData, string linkUserLoginName)
		{
			string validate = Const.SQL_VALIDATE_EXTERNAL_LINKUSER;
			validate = this.AddSQLParameter(validate, "#DatabaseNavn#", dataSetSourceData.DatabaseName);
			validate = this.AddSQLParameter(validate, "#UserName#", linkUserLoginName);
			// The count is read from the Result column of the validation query's result.
			return (Functions.GetHashTableValueAsInt(server.DatabaseMaster.ExecuteWithResults(validate)[0] as Hashtable, "Result") > 0);
		}

		/// <summary>
		/// Denne metode opretter en LinkServer-bruger på den angivne server, til en bestemt database.
		/// </summary>
		private void CreateExternalLinkUser(ISQLServer sqlLinkServer, string linkUserLoginName, string linkUserPassword, IDataSourceSetInfo dataSetSourcesInfo)
		{
			try
			{

				string create = Const.SQL_CREATE_LINK_SERVER_USER_LOGIN;
				create = this.AddSQLParameter(create, "#DatabaseNavn#", dataSetSourcesInfo.DatabaseName);
				create = this.AddSQLParameter(create, "#UserName#", linkUserLoginName);
				create = this.AddSQLParameter(create, "#Password#", linkUserPassword);
				sqlLinkServer.DatabaseMaster.ExecuteImmediate(create);

			}
			catch(Exception exp)
			{
				throw new FatalSystemException("Kunne ikke lave bruger på ekstern server.", exp);
			}
		}

		#endregion

		#region Extras

		/// <summary>
		/// Denne metode tilføjer parameteren til SQL strengen.
		/// </summary>
		/// <param name="strSQL">SQL-strengen som parameteren skal tilføjes til.</param>
		/// <param name="parameterName">Navnet på parameteren.</param>
		/// <param name="parameterValue">Værdien på parameteren.</param>
		/// <returns>SQL-strengen med parameteren tilføjet.</returns>
		private string AddSQLParameter(string strSQL , string parameterName , string parameterValue)
		{
			// Single quotes are doubled before the value is placed into the SQL text, so values
			// must be used inside string literals in the templates. A null value throws
			// NullReferenceException.
			parameterValue = parameterValue.Replace("'", "''");
			// Replaces every occurrence of the placeholder, not just the first.
			strSQL = strSQL.Replace(parameterName , parameterValue);
			return strSQL;
		}

		/// <summary>
		/// Konvertere rollenavn (string) til rolleenum (FixedServerRoles).
		/// </summary>
		/// <param name="serverRoleName">Den string som skal konverteres til enum.</param>
		/// <returns></returns>
		private FixedServerRoles ConvertRoleNameToFixedServerRolesEnum(string serverRoleName) {

			if(serverRoleName.ToUpper() == "sysadmin".ToUpper())
				return FixedServerRoles.SysAdmin;

			if(serverRoleName.ToUpper() == "securityadmin".ToUpper())
				return FixedServerRoles.SecurityAdmin;

			if(serverRoleName.ToUpper() == "serveradmin".ToUpper())
				return FixedServerRoles.ServerAdmin;

			if(serverRoleName.ToUpper() == "setupadmin".ToUpper())
				return FixedServerRoles.SetupAdmin;

			if(serverRoleName.ToUpper() == "processadmin".ToUpper())
				return FixedServerRoles.ProcessAdmin;

			if(serverRoleName.ToUpper() == "diskadmin".ToUpper())
				return FixedServerRoles.DiskAdmin;

			if(serverRoleName.ToUpper() == "dbcreator".ToUpper())
				return FixedServerRoles.DBCreator;

			if(serverRoleName.ToUpper() == "bulkadmin".ToUpper())
				return FixedServerRoles.BulkAdmin;


			// Matching ignores case. Any name that is not listed gives None.
			return FixedServerRoles.None;


		}
		#endregion

	}
}
