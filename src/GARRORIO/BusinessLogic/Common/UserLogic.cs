/*
 * Supplies user and role data for the data warehouse. SQL users, Windows users and groups, and the
 * current user's NetBIOS name come from the injected IUserDAO. Role lookup and default roles work
 * on in-memory lists of IRoleInfo.
 */
using System.Collections;
using GARRORIO.Domain.InfoClasses;
using GARRORIO.Framework.Interface;
using GARRORIO.Interfaces.BusinessLogic;
using GARRORIO.Interfaces.DataAccess;

namespace GARRORIO.BusinessLogic.Common
{
	public class UserLogic : IUserLogic
	{
		private IUserDAO _userDAO;

		#region Constructors

		public UserLogic(IUserDAO userDAO)
		{
			_userDAO = userDAO;
		}

		#endregion

		#region IUserLogic Members

		public IList GetSQLUsers(IDataWarehouseInfo datawarehouseInfo)
		{
			return _userDAO.GetSQLUsers(datawarehouseInfo);
		}

		public IList GetWindowsUsers()
		{
			return _userDAO.GetWindowsUsers();
		}

		public IList GetWindowsGroups()
		{
			return _userDAO.GetWindowsGroups();
		}

		/// <summary>
		/// Searches the list in order for an exact, case-sensitive match on NativeRoleTitle and
		/// returns the first match. It returns null when nothing matches or the list is empty.
		/// </summary>
		public IRoleInfo GetRole(IList lstRoles, string RolleNavn)
		{
			foreach (IRoleInfo item in lstRoles)
			{
				if (item.NativeRoleTitle == RolleNavn)
				{
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// Adds the "dv_Standardbruger" role only when GetRole does not already find it, so calling
		/// this again adds no duplicate. A null user info is ignored.
		/// </summary>
		public void SetDefaultRoller(IDataWarehouseUserInfo dataWarehouseUserInfo)
		{
			if (dataWarehouseUserInfo == null)
			{
				return;
			}

			if (GetRole(dataWarehouseUserInfo.Roles, "dv_Standardbruger") == null)
			{
				dataWarehouseUserInfo.Roles.Add(new RoleInfo("dv_Standardbruger"));
			}
		}

		public IRoleInfo NewUserRoleInfo(string roleTitle)
		{
			return new RoleInfo(roleTitle);
		}

		public string GetNetBIOSNameForCurrentUser()
		{
			return _userDAO.FindNetBIOSNameForCurrentUser();
		}
		
		#endregion

	}
}
