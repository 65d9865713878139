/*
 * Declares the database server operations of the business layer, most of them named like members
 * of IDatabaseServerDAO but addressed by ISQLServerInfo, an ISQLServer or the whole state
 * controller. Several members are overloaded: TestDBConnection with or without a login,
 * ValidateUserRolePermissions by server info (with or without a database name) or by an
 * ISQLServer, and GetSQLServer with a connect flag or with the EDV and DM database names.
 */
using System.Collections;
using GARRORIO.Common;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Interface;
using GARRORIO.Interface.Common;
using GARRORIO.Interfaces.Info.JobSchedule;

namespace GARRORIO.Interfaces.BusinessLogic
{
    /// <summary>
    /// Database server work: connections, databases, rights and post-processing.
    /// </summary>
    public interface IDatabaseServerLogic
    {
        /// <summary>
        /// Takes an ISQLServer, whereas IDatabaseServerDAO.RunSQLScriptFile takes an ISQLDatabase.
        /// </summary>
        void RunSQLScriptFile(ISQLServer server, string fileName);
        bool TestDBConnection(string serverName);
        bool TestDBConnection(string serverName, string loginName, string loginPassword);
        IList GetAvailableDBServers();
        IList GetAvailableDBServerNames();
        IList DatawareHouses(ISQLServerInfo sqlServerInfo);
        IDatabaseFileInfo DefaultDatabaseFileInfo(ISQLServer server, DatabaseFileType databaseFileType, string dataWarehouseName);
        void CheckInitializeCodeExistence(IDataWarehouseInfo dataWarehouse, string sqlScriptFolderName);
        void CreateDatabase(ICreateDatabaseInfo createDatabaseInfo, ISQLServerInfo SQLServerInfo);
        /// <summary>
        /// Takes a ValidateUserRoleTasks value, whereas
        /// IDatabaseServerDAO.ValidateUserRolePermissions takes a role name string.
        /// </summary>
        bool ValidateUserRolePermissions(ISQLServerInfo SQLServerInfo, ValidateUserRoleTasks userRoleTask, string databaseName);
        bool ValidateFilePaths(ISQLServerInfo SQLServerInfo, IList pathList);
        bool ValidateUserRolePermissions(ISQLServerInfo SQLServerInfo, ValidateUserRoleTasks userRoleTask);
        bool ValidateUserRolePermissions(ISQLServer server, ValidateUserRoleTasks userRoleTask);
        void KillDatabase(ISQLServerInfo serverInfo, string databaseName);
        void PostUpdateDataWarehouse(IStateController stateController, string scriptMainFolderName);
        /// <summary>
        /// Takes the whole state controller, whereas IJobScheduleLogic.RunJobNow takes a server and
        /// a data warehouse info.
        /// </summary>
        void RunJobNow(IStateController stateController);
        bool DatabaseNameExists(ISQLServerInfo serverInfo, string databaseName);
        ISQLServer GetSQLServer(ISQLServerInfo sqlServerInfo);
        ISQLServer GetSQLServer(ISQLServerInfo sqlServerInfo, bool connectNow);
        ISQLServer GetSQLServer(ISQLServerInfo sqlServerInfo, string DatabaseNameEDV, string DatabaseNameDM);
        bool DatabaseServerHasCorrectVersion(ISQLServerInfo sqlServerInfo);
    }
}
