/*
 * Describes one data warehouse user: full and login names, a user type with a read-only title, an
 * untyped role list with a string form, and server connection settings.
 */
using System.Collections.Generic;
using GARRORIO.Common;
using GARRORIO.Framework.Common;
using GARRORIO.Framework.Classes;

namespace GARRORIO.Framework.Interface
{
	public interface IDataWarehouseUserInfo
	{
		string FullName { get; set; }
		string LoginName { get; set; }
		DatawareHouseUserType UserType { get; set; }
		string UserTypeTitle { get; }
		System.Collections.IList Roles { get; set; }
		string RolesString { get; }
		ISQLServerInfo SQLServerInfo { get; set; }

	}
}
