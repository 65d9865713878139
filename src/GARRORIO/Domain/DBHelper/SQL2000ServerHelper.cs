/*
 * Enumerates SQL Server instances visible on the network through SMO and turns each distinct name
 * into an unconnected SQL2000Server. The result is cached after the first non-empty discovery.
 * Other members build a fresh SQL2000Server per call, either to test a login or to get a server
 * object. The private GetSQLServer overload optionally connects and then polls until the requested
 * EDV and DM databases become visible, throwing CouldNotConnectException when they never appear.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;
using System.Threading;
using GARRORIO.Common;
using GARRORIO.Common.Exceptions;
using GARRORIO.Framework.Interface;
using GARRORIO.Framework.Classes;
using GARRORIO.Interfaces.DBHelper;
using Microsoft.SqlServer.Management.Smo;

namespace GARRORIO.Domain.DBHelper
{
    public class SQL2000ServerHelper : GARRORIO.Interfaces.DBHelper.IDatabaseServerHelper
	{
        private DBType _DBType;
        /// <summary>
        /// Holds discovered servers. It stays null until a discovery finds at least one name.
        /// </summary>
        private IList _DBServers;
        private SmoApplication _sqlApp;

        public IList DBServers
        {
            get
            {
                // Empty or failed discoveries return a new empty list without caching, so the next
                // read enumerates the network again.
                if (_DBServers != null)
                    return _DBServers;

                List<string> serverNames = new List<string>();
                try
                {
                    //query to find the sql servers
                    string name = string.Empty;
                    string instanceName = string.Empty;
                    bool localInstanceExists = false;
                    bool localExists = false;
                    // Passing false to EnumAvailableSqlServers asks SMO for network instances as
                    // well as local ones.
                    foreach (DataRow row in SmoApplication.EnumAvailableSqlServers(false).Rows) //gets all SQL servers
                    {
                        if (row["Instance"] != null && row["Instance"].ToString().Length > 0)
                            instanceName = row["Instance"].ToString();
                        else
                            instanceName = string.Empty;

                        if (!instanceName.ToUpper().Contains("SQLEXPRESS"))
                        {
                            //don't support sql express instances

                            if (row["IsLocal"].ToString().ToLower().Contains("true"))
                                localInstanceExists = true;

                            //for each row, set the name so we can do a distinct on it afterwards
                            name = row["Name"].ToString();
                            //if this is local db - we don't want to include the entire name, as if this is a named instance it will include (local)\mynamedinstance
                            if (row["IsLocal"].ToString().ToLower().Contains("true") && string.IsNullOrEmpty(instanceName))
                            {
                                name = "(local)";
                                localExists = true;
                            }
                            // Keeps names distinct. Several local rows can all collapse to
                            // "(local)".
                            if (!serverNames.Contains(name))
                                serverNames.Add(name);
                        }
                    }

                    // If only a local named instance was seen, "(local)" is still added. Local
                    // rows MYPC\INST only give "MYPC\INST" and "(local)".
                    if (localInstanceExists && !localExists)
                    {
                        name = "(local)";

                        if (!serverNames.Contains(name))
                            serverNames.Add(name);
                    }
                    if (serverNames == null || serverNames.Count <= 0)
                        return new ArrayList();
                }
                catch (Exception)
                {
                    //We don't want to throw an error and have the Installationwizard fail or be so slow it times out.
                    //If no servernames are found the user will have to specify the servername themselves.
                    return new ArrayList();
                }
                // Each wrapper holds only a server name. No connection is made here.
                _DBServers = new ArrayList();
                foreach (string sqlName in serverNames)
                {
                    ISQLServerInfo sqlServerInfo = new SQLServerInfo();
                    sqlServerInfo.ServerName = sqlName;
                    ISQLServer sqlServer = new SQL2000Server(sqlServerInfo);
                    _DBServers.Add(sqlServer);
                }

                return _DBServers;

            }
        }

        public bool TestDBConnection(string strServerName)
        {
            // Uses Windows authentication for the test.
            ISQLServerInfo sqlServerInfo = new SQLServerInfo();
            sqlServerInfo.IntegratedSecurity = true;
            sqlServerInfo.ServerName = strServerName;

            ISQLServer sqlServer = new SQL2000Server(sqlServerInfo);
            return sqlServer.TestDBConnection();

        }

        public bool TestDBConnection(string strServerName, string strUsername, string strPassword)
		{
		    ISQLServerInfo sqlServerInfo = new SQLServerInfo();
  		    sqlServerInfo.IntegratedSecurity = true;
	        sqlServerInfo.ServerName = strServerName;
   		    // The earlier true is overwritten, so this test uses SQL authentication with the given
   		    // login and password.
   		    sqlServerInfo.IntegratedSecurity = false;
   		    sqlServerInfo.LoginName = strUsername;
   		    sqlServerInfo.LoginPassword = strPassword;

		    ISQLServer sqlServer = new SQL2000Server(sqlServerInfo);
		    return sqlServer.TestDBConnection();
		}

        #region IDatabaseServerHelper

        public ISQLServer GetSQLServer(ISQLServerInfo sqlServerInfo)
        {
            // Returns an unconnected server object.
            return this.GetSQLServer(sqlServerInfo, false);
        }

        public ISQLServer GetSQLServer(ISQLServerInfo sqlServerInfo, bool connectNow)
        {
            return this.GetSQLServer(sqlServerInfo, null, null, connectNow);
        }

        public ISQLServer GetSQLServer(ISQLServerInfo sqlServerInfo, string DatabaseName)
        {
            // The DatabaseName argument is ignored. This connects immediately, exactly like
            // GetSQLServer(info, true).
            return this.GetSQLServer(sqlServerInfo, true);
        }

        public ISQLServer GetSQLServer(ISQLServerInfo sqlServerInfo, string DatabaseNameEDV, string DatabaseNameDM)
        {
            return this.GetSQLServer(sqlServerInfo, DatabaseNameEDV, DatabaseNameDM, true);
        }

        public void KillDatabase(ISQLServerInfo serverInfo, string databaseName)
        {
            // Each call builds and connects its own server object.
            ISQLServer sqlServer = GetSQLServer(serverInfo, true);
            sqlServer.KillDatabase(databaseName);

        }

        public bool DatabaseNameExists(ISQLServerInfo serverInfo, string databaseName)
        {
            ISQLServer sqlServer = GetSQLServer(serverInfo, true);
            return sqlServer.DatabaseNameExists(databaseName);
        }

        #endregion
        
        private ISQLServer GetSQLServer(ISQLServerInfo sqlServerInfo, string EDVDatabaseName, string DMDatabaseName, bool connectNow)
        {
            string key = sqlServerInfo.ServerName.ToLower() + "#" + sqlServerInfo.LoginName + "#" + sqlServerInfo.LoginPassword + "#" + EDVDatabaseName + "#" + EDVDatabaseName + "#" + DMDatabaseName;
            // No key lookup happens. A new server object is created on every call.
            ISQLServer sqlServer = new SQL2000Server(sqlServerInfo);
            if (connectNow)
                sqlServer.Connect();
            
            int i = 0;
            // Some times SMO can not connect to new databases installed after the connect
            if (connectNow && EDVDatabaseName != null && EDVDatabaseName != "")
            {
                sqlServer.DatabaseEDV = sqlServer.GetSQLDatabase(EDVDatabaseName);
                // Polls up to 25 more times at 10 second intervals, so it can block about 250
                // seconds per database. The message reports the retry count, for example 25.
                while (sqlServer.DatabaseEDV == null && i < 25)
                {
                    Thread.Sleep(10000);
                    sqlServer.DatabaseEDV = sqlServer.GetSQLDatabase(EDVDatabaseName);
                    i++;
                }
                if (sqlServer.DatabaseEDV == null)
                    throw new CouldNotConnectException("Kunne ikke tilgå EDV database:" + EDVDatabaseName + " efter " + i.ToString() + " forsøg.");
            }

            if (connectNow && DMDatabaseName != null && DMDatabaseName != "")
            {
                // Resets the counter so the DM database gets its own 25 retries.
                i = 0;
                sqlServer.DatabaseDM = sqlServer.GetSQLDatabase(DMDatabaseName);
                while (sqlServer.DatabaseDM == null && i < 25)
                {
                    Thread.Sleep(10000);
                    sqlServer.DatabaseDM = sqlServer.GetSQLDatabase(DMDatabaseName);
                    i++;
                }
                if (sqlServer.DatabaseDM == null)
                    throw new CouldNotConnectException("Kunne ikke tilgå DM database:" + DMDatabaseName + " efter " + i.ToString() + " forsøg.");
            }

            return sqlServer;

        }
        
        public SQL2000ServerHelper()
		{
            // The type is fixed to SQLServer2000 for every instance.
            _DBType = DBType.SQLServer2000;
            _sqlApp = new SmoApplication();
		}

        public DBType DBType
        {
            get { return _DBType; }
        }

    }
}
