/*
 * Declares reads of a data warehouse's SQL users, Windows users and groups (separately or
 * together) and the current user's NetBIOS name, plus a check for a login in a list.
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
    /// Reads SQL logins and Windows users and groups.
    /// </summary>
    public interface IUserDAO
    {
        IList GetSQLUsers(IDataWarehouseInfo datawarehouseInfo);
        IList GetWindowsUsersAndGroups();
        IList GetWindowsGroups();
        IList GetWindowsUsers();
        string FindNetBIOSNameForCurrentUser();
        bool UserExists(ArrayList list, string login);
    }
}
