/*
 * Declares a contract for working with a database server: reporting its type and server list,
 * testing connections, creating ISQLServer objects from an ISQLServerInfo, and acting on databases
 * by name.
 */
using System.Collections;
using System.Data.SqlClient;
using GARRORIO.Framework.Interface;
using GARRORIO.Common;

namespace GARRORIO.Interfaces.DBHelper
{
    public interface IDatabaseServerHelper
	{
		DBType DBType { get; }
		IList DBServers { get; }
		/// <summary>
		/// Overload that takes explicit credentials; the overload after it takes only the server
		/// name.
		/// </summary>
		bool TestDBConnection(string strServerName, string strUsername, string strPassword);
		bool TestDBConnection(string strServerName);
		ISQLServer GetSQLServer(ISQLServerInfo sqlServerInfo);
		ISQLServer GetSQLServer(ISQLServerInfo sqlServerInfo, bool connectNow);
		ISQLServer GetSQLServer(ISQLServerInfo sqlServerInfo, string databaseName);
		ISQLServer GetSQLServer(ISQLServerInfo sqlServerInfo, string DatabaseNameEDV, string DatabaseNameDM);
        void KillDatabase(ISQLServerInfo serverInfo, string databaseName);
        bool DatabaseNameExists(ISQLServerInfo serverInfo, string databaseName);
	}
}
