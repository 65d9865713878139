/*
 * Declares typed access to the entries of the shared wizard state. Only State is read-only; every
 * other entry can be read and replaced. The three lists are untyped IList values whose element
 * types the interface leaves open.
 */
using System.Collections;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Interface;
using GARRORIO.Interfaces.Info.JobSchedule;

namespace GARRORIO.Interface.Common
{
    /// <summary>
    /// Typed access to the entries of the wizard's shared GARRORIOState.
    /// </summary>
    public interface IStateController
    {
        GARRORIOState State { get; }
        ISQLServerInfo SQLServerInfo { get; set; }
        IDataWarehouseInfo DataWarehouseInfo { get; set; }
        IChosenPluginInfos ChosenPluginInfos { get; set; }
        IUsersInfo UsersInfo { get; set; }
        /// <summary>
        /// The EDV job and the DM job each have their own schedule of the same type.
        /// </summary>
        IJobScheduleInfo JobEDVScheduleInfo { get; set; }
        IJobScheduleInfo JobDMScheduleInfo { get; set; }
        IChosenDataSetSourcesInfos ChosenDataSetSourcesInfos { get; set; }
        IList SQLServerList { get; set; }
        GARRORIORunResult RunResult { get; set; }
        IList WindowsUserList { get; set; }
        IList EDVPluginList { get; set; }
    }
}
