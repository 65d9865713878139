using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using GARRORIO.Common;
using GARRORIO.Framework.Common;

namespace GARRORIO.Framework.Interface
{
    // Repeats of the interface files beside this one (GARRORIO.Framework.Interface), moved here from IUtility.cs;
    // those copies are the ones built, so this file stays out of the build.

	/// <summary>
	/// A delegate which takes two parameters, giving sinle integer severity or message types and then a textual message itself
	/// </summary>
	public delegate void MessageEvent(int level, string message);

	/// <summary>
	/// An interface which describes a datasource setup which may refer to a server and or one or many dataset of a plugin or other namespace.
    /// A datasource setup refers to properties needed when configuring a datawarehouse build, with
    /// 1. server info - login settings and target server
    /// 2. datasource dataset dimension info - hash of dimensions - being part of dataset with from-to range
	/// </summary>
	public interface IDataSourceSetInfo
	{
		ISQLServerInfo SQLServerInfo { get; set; }
        string SQLServerName { get; }
		string DatabaseName { get; set; }
		string DataSetSourceName { get; set; }
		string DataSetSourceVersion { get; set; }
        IDataSourceSetDimensionInfo DataSetSourceDimensionSet { get; set; }
	}

    /// <summary>
    /// An interface which is used for setting up a sql server database with filegrouping and filespecification
    /// </summary>
	public interface IDatabaseFileInfo
	{
		string LogicalName { get; set; }
		string FileName { get; }
		string FileExtension { get; }
		string FullLocation { get; set; }
		int InitialSize { get; set; }
		int FileGrowth { get; set; }
		string FileGroupName { get; set; }
		DatabaseFileType FileType { get; set; }

	}

    /// <summary>
    /// An interface representing a real sql databse
    /// </summary>
	public interface ISQLDatabase
	{
		/// <summary>
		/// Holds the underlying library object untyped so the interface does not depend on one
		/// client library; callers cast it for the DBType in use.
		/// </summary>
		object NativeSQLDatabaseObject { get; set; }
		DBType DBType { get; }
		DataWareHouseType DataWareHouseType { get; set; }
		string Name { get; }
		ISQLServer Server { get; }

		// Get EDVName
		string EDVName { get; }

		void ExecuteImmediate(string strCommand);
		DataSet ExecuteWithResultsAsDataSet(string strCommand);
		/// <summary>
		/// The overload with resultSetIndex picks one result set when a command returns several.
		/// </summary>
		Hashtable ExecuteWithResults(string strCommand);
        Hashtable ExecuteWithResults(string strCommand, int resultSetIndex);
		bool IsInTransaction();

	}

    /// <summary>
    /// An interface represeenting a real connected to a database sql server with
    /// enough system data to provide a runnining DW setup.
    /// </summary>
	public interface ISQLServer
	{
        // Setup - Target - Ext - DM
		void LinkServerSetup(IList dataSourceSetInfos);

		/// <summary>
		/// Untyped for the same reason as the database native object; its real type follows DBType.
		/// </summary>
		object NativeSQLServerObject { get; set; }
		DBType DBType { get; }
		string Name { get; }
		IList Databases { get; }						// list of SQLDatabases
		IList DBUsers { get; }							// list of SQLUsers
		ISQLDatabase DatabaseMaster { get; set; }

        /// <summary>
        /// The four parts split the server version number, so a version such as 13.0.5026.0 gives
        /// major 13, middle 0, minor 5026 and build 0.
        /// </summary>
        int ServerMajorVersion { get; }
        int ServerMiddleVersion { get; }
        int ServerMinorVersion { get; }
        int ServerBuildVersion { get; }

        ISQLDatabase DatabaseEDV { get; set; }

        /// <summary>
        /// Master database of the datamart
        /// </summary>
        ISQLDatabase DatabaseDM { get; set; }

        /// <summary>
        /// Set a flag in the flag table of the EDV database
        /// </summary>
        /// <param name="Flag"></param>
        /// <param name="FlagText"></param>
        /// <param name="FlagBit"></param>
        void SetFlagEDV(string Flag, string FlagText, bool FlagBit, bool Overwrite);

        /// <summary>
        /// Set a flag in the flag table of the DM database
        /// </summary>
        /// <param name="Flag"></param>
        /// <param name="FlagText"></param>
        /// <param name="FlagBit"></param>
        void SetFlagDM(string Flag, string FlagText, bool FlagBit, bool Overwrite);


        /// <summary>
        /// Retrieve information from the flag table of the EDV database
        /// </summary>
        /// <param name="Flag"></param>
        /// <param name="FlagText"></param>
        /// <param name="FlagBit"></param>
        void GetFlagEDV(string Flag, out string FlagText, out System.Nullable<bool> FlagBit);

        /// <summary>
        /// Retrieve information from the flag table of the DM database
        /// </summary>
        /// <param name="Flag"></param>
        /// <param name="FlagText"></param>
        /// <param name="FlagBit"></param>
        void GetFlagDM(string Flag, out string FlagText, out System.Nullable<bool> FlagBit);

		// Test DB Connection
		bool TestDBConnection();

		// Login information
		bool IntegratedSecurity { get; set; }
		/// <summary>
		/// Used only when IntegratedSecurity is false.
		/// </summary>
		string LoginName { get; set; }
		string LoginPassword { get; set; }

		// Generic
		bool IsConnected();
		void Connect();
		void Disconnect();
		IDatabaseFileInfo DefaultDatabaseFileInfo(DatabaseFileType fileType, string databaseName);

		// Transaction methods
        bool IsInTransaction { get; }
		ISQLDatabase GetSQLDatabase(string databaseName);
		/// <summary>
		/// Each Begin call needs a matching Commit or Rollback; the named overloads must use the
		/// same name in both calls.
		/// </summary>
		void BeginTransaction();
		void BeginTransaction(string transactionName);
		void CommitTransaction();
		void CommitTransaction(string transactionName);
		void RollbackTransaction();
		void RollbackTransaction(string transactionName);

		// SQLServer Configuration
		ISQLServerInfo SQLServerInfo { get; set; }
		bool ValidateUserRolePermissions(string roleName);
        /// <summary>
        /// Drops the named database, so call DatabaseNameExists first when the name may be wrong.
        /// </summary>
        void KillDatabase(string databaseName);
        bool DatabaseNameExists(string databaseName);
        string DatabaseVersion();
	}



    /// <summary>
    /// An interface which is used for setting up the database server and is communicable in between
    /// the lightDW dialogs and modules etc.
    /// </summary>
	public interface ISQLServerInfo
	{
		/// <summary>
		/// The same settings passed between wizard dialogs and to GetSQLServer, so changes here
		/// reach every later connection.
		/// </summary>
		string ServerName { get; set; } 
		bool IntegratedSecurity { get; set; }
		string LoginName { get; set;}
		string LoginPassword { get; set; }
	}
}
