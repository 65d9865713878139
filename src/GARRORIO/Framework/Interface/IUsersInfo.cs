/*
 * Holds an untyped user list and lets callers fetch or delete the users of one user type.
 */
using System.Collections.Generic;
using GARRORIO.Common;

namespace GARRORIO.Framework.Interface
{
	public interface IUsersInfo
	{
		System.Collections.IList Users { get; set; }

		System.Collections.IList GetSpecificTypeUsers(DatawareHouseUserType UserType);

		void DeletetSpecificTypeUsers(DatawareHouseUserType UserType);

	}
}
