using System.Collections;
using GARRORIO.Framework.Interface;

namespace GARRORIO.Interfaces.DBHelper
{
    /// <summary>
    /// Lists the data warehouses of a server.
    /// </summary>
    public interface IDatawareHouseHelper
    {
        ISQLServer DBServer { get; set; }
        IList DatawareHouses { get; }
    }
}
