/*
 * Business-level entry point for SQL Server work in the wizard: connection tests, server and
 * database listings, database creation and removal, permission and path checks, version checks and
 * post-update job setup. Many members forward to the injected database-server DAO. The others
 * obtain a server handle from ServiceLocator.DatabaseServerHelper() and run their check or job
 * step on it. The permission checks, the path check and PostUpdateDataWarehouse disconnect that
 * handle in a finally block. Path checks build SQL by text substitution through AddSQLParameter,
 * and PostUpdateDataWarehouse calls the job-schedule logic in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using GARRORIO.Interfaces.BusinessLogic;
using GARRORIO.Interfaces.DataAccess;
using GARRORIO.Framework.Interface;
using GARRORIO.Framework.Classes;

using GARRORIO.ServiceFacade;
using GARRORIO.Common.Exceptions;
using GARRORIO.Interfaces;
using GARRORIO.Framework;
using GARRORIO.DataAccess.Common;
using GARRORIO.Common;

namespace GARRORIO.BusinessLogic.Common
{
    public class DatabaseServerLogic : IDatabaseServerLogic
    {
        private IDatabaseServerDAO _databaseServerDAO;
        private IDataWarehouseConfigDAO _dataWarehouseConfigDAO;

        /// <summary>
        /// Doubles single quotes and then substitutes the value for every occurrence of the
        /// placeholder, so a path O'Data becomes O''Data inside the SQL string literal. A null
        /// value throws at Replace.
        /// </summary>
        private string AddSQLParameter(string strSQL, string parameterName, string parameterValue)
        {
            //Escape single quotes by doubling them.
            parameterValue = parameterValue.Replace("'", "''");
            strSQL = strSQL.Replace(parameterName, parameterValue);
            return strSQL;
        }

        public DatabaseServerLogic(IDatabaseServerDAO databaseServerDAO, IDataWarehouseConfigDAO dataWarehouseConfigDAO)
        {
            _databaseServerDAO = databaseServerDAO;
            _dataWarehouseConfigDAO = dataWarehouseConfigDAO;
        }

        #region IDatabaseServerLogic Members

        /// <summary>
        /// The same script runs against the EDV database first and then the datamart database. If
        /// the first run throws, the second is not attempted.
        /// </summary>
        public void RunSQLScriptFile(ISQLServer server, string fileName)
        {
            _databaseServerDAO.RunSQLScriptFile(server.DatabaseEDV, fileName);
            _databaseServerDAO.RunSQLScriptFile(server.DatabaseDM, fileName);
        }

        public bool TestDBConnection(string serverName)
        {
            return _databaseServerDAO.TestDBConnection(serverName);
        }

        public bool TestDBConnection(string serverName, string loginName, string loginPassword)
        {
            return _databaseServerDAO.TestDBConnection(serverName, loginName, loginPassword);
        }

        public System.Collections.IList GetAvailableDBServers()
        {
            return _databaseServerDAO.GetAvailableDBServers();
        }

        /// <summary>
        /// Keeps the DAO's server order. Each element must be an ISQLServer, or the foreach cast
        /// throws InvalidCastException.
        /// </summary>
        public System.Collections.IList GetAvailableDBServerNames()
        {
            IList result = _databaseServerDAO.GetAvailableDBServers();
            IList serverNames = new System.Collections.ArrayList();
            foreach(ISQLServer server in result)
            {
                serverNames.Add(server.Name);
            }
            return serverNames;
        }
       
        public System.Collections.IList DatawareHouses(ISQLServerInfo sqlServerInfo)
        {
            return _databaseServerDAO.DatawareHouses(sqlServerInfo);
        }

        public IDatabaseFileInfo DefaultDatabaseFileInfo(ISQLServer server, DatabaseFileType databaseFileType, string dataWarehouseName)
        {
            return _databaseServerDAO.DefaultDatabaseFileInfo(server,databaseFileType, dataWarehouseName);
        }

        public void CheckInitializeCodeExistence(IDataWarehouseInfo dataWarehouse, string sqlScriptFolderName)
        {
            _databaseServerDAO.CheckInitializeCodeExistence(dataWarehouse,sqlScriptFolderName);               
        }

        public void CreateDatabase(ICreateDatabaseInfo createDatabaseInfo, ISQLServerInfo SQLServerInfo)
        {
            _databaseServerDAO.CreateDatabase(createDatabaseInfo, SQLServerInfo);
        }


        /// <summary>
        /// Connects to the named database, delegates to the ISQLServer overload and disconnects in
        /// finally, so the connection is closed even if the check throws.
        /// </summary>
        public bool ValidateUserRolePermissions(ISQLServerInfo SQLServerInfo, ValidateUserRoleTasks userRoleTask, string databaseName)
        {
            bool permitted = true;
            ISQLServer server = null;
            server = ServiceLocator.DatabaseServerHelper().GetSQLServer(SQLServerInfo, databaseName);
            try
            {
                permitted = ValidateUserRolePermissions(server, userRoleTask);
            }
            finally
            {
                server.Disconnect();
            }
            return permitted;
        }

        /// <summary>
        /// Returns true only if the master database reports every path in pathList as a directory,
        /// and an empty list returns true. Example: paths A (a directory) and B (not one) give true
        /// and then false, so the result is false. Every path is still queried after a failure,
        /// because the query runs before the &amp;&amp; test.
        /// </summary>
        public bool ValidateFilePaths(GARRORIO.Framework.Interface.ISQLServerInfo SQLServerInfo, IList pathList)
        {
            bool permitted = true;
            GARRORIO.Framework.Interface.ISQLServer tmpServer = ServiceLocator.DatabaseServerHelper().GetSQLServer(SQLServerInfo, "master");
            try
            {
                Hashtable tmpHashTable = new Hashtable();
                foreach (string strPath in pathList)
                {
                    string strSQL = GARRORIO.Common.Const.SQL_SYSTEM_PATH_EXITS;
                    strSQL = AddSQLParameter(strSQL, "#Path#", strPath);
                    tmpHashTable = tmpServer.DatabaseMaster.ExecuteWithResults(strSQL);                    
                    // The result table maps a row index to a Hashtable of column values. Only the
                    // "File is a Directory" column of row 0 is read, and it is compared as the
                    // string "1".
                    permitted = permitted && (((Hashtable)tmpHashTable[0])["File is a Directory"].ToString() == "1");
                }
            }
            finally
            {
                tmpServer.Disconnect();
            }
            return permitted;
         }

        /// <summary>
        /// Same check as above, but on a handle created with connectNow true and no particular
        /// database.
        /// </summary>
        public bool ValidateUserRolePermissions(ISQLServerInfo SQLServerInfo, ValidateUserRoleTasks userRoleTask) 
        {
            bool permitted = true;
            ISQLServer server = null;
            server = ServiceLocator.DatabaseServerHelper().GetSQLServer(SQLServerInfo, true);          
            try
            {
                permitted = ValidateUserRolePermissions(server, userRoleTask);
            }
            finally
            {
                server.Disconnect();            
            }
            return permitted;
        }

        /// <summary>
        /// Permission holds only when the DAO confirms the sysadmin role on this server.
        /// </summary>
        public bool ValidateUserRolePermissions(GARRORIO.Framework.Interface.ISQLServer server, ValidateUserRoleTasks userRoleTask)
        {
            bool permitted = true;
            ISQLDatabase databaseMaster = server.DatabaseMaster;
            if (ValidateUserRolePermissions(server, "sysadmin") == false)
                permitted = false;

            return permitted;

        }

        public void KillDatabase(ISQLServerInfo serverInfo, string databaseName)
        {
             _databaseServerDAO.KillDatabase(serverInfo,databaseName);                    
        }

        /// <summary>
        /// Steps run in order: verify the EDV job id, verify the datamart job id, then call
        /// ConfigJobServer, which is reached only if both ids are non-null. When either database
        /// handle is null, none of these steps run and the method returns normally.
        /// </summary>
        public void PostUpdateDataWarehouse(GARRORIO.Interface.Common.IStateController stateController, string scriptMainFolderName)
        {
            IDataWarehouseInfo dataWarehouseInfo = stateController.DataWarehouseInfo;

            // The handle comes from stateController.SQLServerInfo, whereas RunJobNow uses
            // DataWarehouseInfo.ServerInfo.
            ISQLServer server = this.GetSQLServer(stateController.SQLServerInfo, dataWarehouseInfo.DataWarehouseEDVName, dataWarehouseInfo.DataWarehouseDMName);
            try
            {
                if (server.DatabaseEDV != null && server.DatabaseDM != null)
                {
                    try
                    {
                        IJobScheduleLogic logic = ServiceLocator.JobScheduleLogic();

                        if (logic.GetEDVJobId(server, stateController.DataWarehouseInfo) == null)
                        {
                            throw new FatalSystemException("Kunne ikke hente Job Id, jobbet er ikke oprettet.");
                        }

                        if (logic.GetDMJobId(server, stateController.DataWarehouseInfo) == null)
                        {
                            throw new FatalSystemException("Kunne ikke hente Job Id, jobbet er ikke oprettet.");
                        }

                        logic.ConfigJobServer(server);
                    }
                    catch (System.Exception e)
                    {
                        throw new InvariantException(e.ToString());
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new FatalSystemException("Kunne ikke fuldføre datavarehusopdateringen.", ex);
            }
            finally
            {
                // Disconnect runs on success and after every wrapped failure.
                server.Disconnect();
            }
        }

        public void RunJobNow(GARRORIO.Interface.Common.IStateController stateController)
        {
            // Builds a handle for the warehouse's EDV and datamart databases and lets the
            // job-schedule logic start the job on it.
            ISQLServer server = this.GetSQLServer(stateController.DataWarehouseInfo.ServerInfo, stateController.DataWarehouseInfo.DataWarehouseEDVName, stateController.DataWarehouseInfo.DataWarehouseDMName);
            ServiceLocator.JobScheduleLogic().RunJobNow(server, stateController.DataWarehouseInfo);
        }

        public bool DatabaseNameExists(ISQLServerInfo serverInfo, string databaseName)
        {
            return ServiceLocator.DatabaseServerHelper().DatabaseNameExists(serverInfo, databaseName);
        }

        #endregion

        #region IDatabaseServerLogic Members


        public ISQLServer GetSQLServer(ISQLServerInfo sqlServerInfo)
        {
            return ServiceLocator.DatabaseServerHelper().GetSQLServer(sqlServerInfo);
        }
        public ISQLServer GetSQLServer(ISQLServerInfo sqlServerInfo, bool connectNow)
        {
            return ServiceLocator.DatabaseServerHelper().GetSQLServer(sqlServerInfo, connectNow);
        }

        public ISQLServer GetSQLServer(ISQLServerInfo sqlServerInfo, string DatabaseNameEDV, string DatabaseNameDM)
        {
            return ServiceLocator.DatabaseServerHelper().GetSQLServer(sqlServerInfo, DatabaseNameEDV, DatabaseNameDM);
        }

        #endregion



        #region IDatabaseServerLogic Members


        /// <summary>
        /// Both minimums come from the MSSQLMinMajorVersion and MSSQLMinMinorVersion app settings,
        /// and int.Parse throws if a setting is missing or is not a whole number. The minor version
        /// only matters when the major versions are equal. With a minimum of 9.2, a server at 9.3
        /// passes, 9.1 fails and 10.0 passes.
        /// </summary>
        public bool DatabaseServerHasCorrectVersion(ISQLServerInfo sqlServerInfo)
        {
            int minMajorVersion = int.Parse(System.Configuration.ConfigurationManager.AppSettings.Get("MSSQLMinMajorVersion"));
            int minMinorVersion = int.Parse(System.Configuration.ConfigurationManager.AppSettings.Get("MSSQLMinMinorVersion"));

            ISQLServer sqlServer = GetSQLServer(sqlServerInfo, true);

            return ((sqlServer.ServerMajorVersion == minMajorVersion &&
                     sqlServer.ServerMinorVersion >= minMinorVersion) ||
                    (sqlServer.ServerMajorVersion > minMajorVersion));        
        }

        #endregion








        #region DatabaseServerPermissions Members

        /// <summary>
        /// Role-name check used by the public overloads; the DAO decides how membership is tested.
        /// </summary>
        private bool ValidateUserRolePermissions(ISQLServer server, string roleName)
        {
          return _databaseServerDAO.ValidateUserRolePermissions(server, roleName);
        }

        #endregion


    }
}
