/*
 * A role described by two read-only strings, Title and NativeRoleTitle.
 */
using GARRORIO.Common;
using GARRORIO.Common.Automation;

namespace GARRORIO.Framework.Interface
{
	public interface IRoleInfo
	{
		string Title { get;}

		string NativeRoleTitle  {get;}

	}
}
