/*
 * Declares database server data access: running a script file in a database, creating and removing
 * databases, reading a database version as a string, testing connections, listing servers and data
 * warehouses, a default file info and the initialize-code check.
 */
using System.Collections;
using GARRORIO.Common;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Interface;
using GARRORIO.Interface.Common;
using GARRORIO.Interfaces.Info.JobSchedule;

namespace GARRORIO.Interfaces.DataAccess
{
    /// <summary>
    /// Database server access: scripts, databases, rights and server lists.
    /// </summary>
    public interface IDatabaseServerDAO
    {
        void RunSQLScriptFile(ISQLDatabase database, string fileName);
        void CreateDatabase(ICreateDatabaseInfo createDatabaseInfo, ISQLServerInfo sqlServInfo);
        void KillDatabase(ISQLServerInfo serverInfo, string databaseName);
        string DatabaseVersion(ISQLServerInfo serverInfo);
        /// <summary>
        /// Checks by role name string, while the logic layer's overloads take a
        /// ValidateUserRoleTasks value.
        /// </summary>
        bool ValidateUserRolePermissions(ISQLServer server, string roleName);
        bool TestDBConnection(string serverName);
        bool TestDBConnection(string serverName, string loginName, string loginPassword);
        IList GetAvailableDBServers();
        IList DatawareHouses(ISQLServerInfo sqlServerInfo);
        IDatabaseFileInfo DefaultDatabaseFileInfo(ISQLServer server, DatabaseFileType databaseFileType, string dataWarehouseName);
        void CheckInitializeCodeExistence(IDataWarehouseInfo dataWarehouse, string sqlScriptFolderName);
    }
}
