/*
 * Server-level contract: it wraps a native server object, holds connection credentials and
 * settings, connects, disconnects and tests the connection, exposes databases, users and the
 * master, EDV and DM databases, reads and writes flags in the EDV and DM, and runs named or
 * unnamed transactions. The server version comes as four separate integer parts.
 */
using System.Collections.Generic;
using GARRORIO.Framework.Common;
using GARRORIO.Common;
using GARRORIO.Common.Automation;

namespace GARRORIO.Framework.Interface
{
	public interface ISQLServer
	{
		void LinkServerSetup(System.Collections.IList dataSourceSetInfos, ILDVPluginInfo pluginInfo);

		object NativeSQLServerObject { get; set; }
		GARRORIO.Common.DBType DBType { get; }

		string Name { get; }

        System.Collections.IList Databases { get; }

		System.Collections.IList DBUsers { get; }

		ISQLDatabase DatabaseMaster { get; set; }


		int ServerMajorVersion { get; }
		int ServerMiddleVersion { get; }
		int ServerMinorVersion { get; }
		int ServerBuildVersion { get; }

		ISQLDatabase DatabaseEDV { get; set; }

        ISQLDatabase DatabaseDM { get; set; }

		void SetFlagEDV(string Flag, string FlagText, bool FlagBit, bool Overwrite);
		void SetFlagDM(string Flag, string FlagText, bool FlagBit, bool Overwrite);

		/// <summary>
		/// FlagBit is a nullable out value, so a reader can get null as well as true or false.
		/// </summary>
		void GetFlagEDV(string Flag, out string FlagText, out bool? FlagBit);
		void GetFlagDM(string Flag, out string FlagText, out bool? FlagBit);
		bool TestDBConnection();
		bool IntegratedSecurity { get; set; }
		string LoginName { get; set; }
		string LoginPassword { get; set; }

		bool IsConnected();

		void Connect();
		void Disconnect();

		IDatabaseFileInfo DefaultDatabaseFileInfo(DatabaseFileType fileType, string databaseName);

		/// <summary>
		/// A property here, while ISQLDatabase exposes IsInTransaction as a method.
		/// </summary>
		bool IsInTransaction { get; }

		ISQLDatabase GetSQLDatabase(string databaseName);

		void BeginTransaction();
		void BeginTransaction(string transactionName);

		void CommitTransaction();
		void CommitTransaction(string transactionName);

		void RollbackTransaction();
		void RollbackTransaction(string transactionName);

        ISQLServerInfo SQLServerInfo { get; set; }

		bool ValidateUserRolePermissions(string roleName);

		void KillDatabase(string databaseName);

		bool DatabaseNameExists(string databaseName);

		string DatabaseVersion();
	}
}
