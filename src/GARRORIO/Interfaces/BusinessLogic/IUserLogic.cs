/*
 * Declares user lookups: a data warehouse's SQL users, Windows users and groups, and the current
 * user's NetBIOS name. It also has role helpers that find a role by name in a list, make a new
 * role info and set default roles.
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
    /// SQL and Windows users and their roles.
    /// </summary>
    public interface IUserLogic
    {
        IList GetSQLUsers(IDataWarehouseInfo datawarehouseInfo);
        IList GetWindowsUsers();
        IList GetWindowsGroups();
        IRoleInfo GetRole(IList lstRoles, string RolleNavn);
        void SetDefaultRoller(IDataWarehouseUserInfo dataWarehouseUserInfo);
        IRoleInfo NewUserRoleInfo(string roleTitle);
        string GetNetBIOSNameForCurrentUser();
    }
}
