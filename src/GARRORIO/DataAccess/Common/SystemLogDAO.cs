using GARRORIO.Common;
using GARRORIO.Domain;
using GARRORIO.Interfaces.DataAccess;

namespace GARRORIO.DataAccess.Common
{
	/// <summary>
	/// Summary description for SystemLogDAO.
	/// </summary>
	public class SystemLogDAO
	{
		/// <summary>
		/// No state and no members, so constructing it has no effect.
		/// </summary>
		public SystemLogDAO()
		{
		}		
	}
}
