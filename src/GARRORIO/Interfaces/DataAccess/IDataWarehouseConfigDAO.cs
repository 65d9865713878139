/*
 * Declares flag storage in one ISQLDatabase: each flag is named by a string, and its value is read
 * and written as a string.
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
    /// Reads and writes the data warehouse's flags.
    /// </summary>
    public interface IDataWarehouseConfigDAO
    {
        string LoadFlag(ISQLDatabase db, string flagName);
        void SaveFlag(ISQLDatabase db, string flagName, string flagValue);
    }
}
