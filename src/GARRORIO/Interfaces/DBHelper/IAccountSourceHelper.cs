using System.Collections;
using GARRORIO.Framework.Interface;

namespace GARRORIO.Interfaces.DBHelper
{
    /// <summary>
    /// Lists the NS and SLS account sources of a server.
    /// </summary>
    public interface IAccountSourceHelper
    {
        ISQLServer DBServer { get; set; }
        IList GetNSDataSetSources(string version, bool skipRights);
        IList GetSLSDataSetSources(string version, bool skipRights);
    }
}
