/*
 * Names the kinds of state entries. The later members are aliases with the same values as earlier
 * ones, so an alias and its original cannot be told apart once converted to a value.
 */
namespace GARRORIO.Framework.Common
{
    public enum StateTypes
    {
        SQLServerInfo,
        DataWarehouseInfo,
        CreateDatabaseInfo,
        ChoosenPluginInfos,
        UsersInfo,
        JobEDVScheduleInfo,
        JobDMScheduleInfo,
        ChosenAccountSourcesInfo,

        SQLServerList,
        RunResult,
        WindowsUserList,
        EDVPluginList,
        ReportPlugins,

        /// <summary>
        /// Spelling aliases, for example ChosenPluginInfos equals ChoosenPluginInfos.
        /// </summary>
        ChosenPluginInfos = ChoosenPluginInfos,
        ChosenDataSetSourcesInfos = ChosenAccountSourcesInfo,
        GARRORIORunResult = RunResult,

        // Names DallaVel.StateController keys the shared GARRORIOState by (same keys as GARRORIO.Domain's StateController).
        ISQLServerInfo = SQLServerInfo,
        IDataWarehouseInfo = DataWarehouseInfo,
        IUsersInfo = UsersInfo,
        ICreateDatabaseInfo = CreateDatabaseInfo,
        IChosenPluginInfos = ChoosenPluginInfos,
        IChosenDataSetSourcesInfos = ChosenAccountSourcesInfo,
        ISQLServerList = SQLServerList,
        IRunResult = RunResult,
        IWindowsUser = WindowsUserList,
        ISEDVPlugins = EDVPluginList
    }
}
