/*
 * Declares enumerations shared across the program. Many of them give extra names to an existing
 * value by setting a member equal to an earlier one, so an alias and its target are the same value
 * in comparisons, switches and storage. Enum.ToString on such a value returns one of the names
 * that share it, and which one is not guaranteed, so code should not rely on the text of an
 * aliased value.
 */
using System;

namespace GARRORIO.Common
{
    /// <summary>
    /// Nothing is -1 so that it is distinct from every real task value.
    /// </summary>
    public enum AccessControlTask
    {
        Nothing = -1,
        DeleteInvoice = 1,
        CreateInvoice = 2,
        UpdateInvoice = 3,
        ViewInvoice = 4,
    }
    public enum BusinessFunction
    {
        Nothing = -1,
        deleteInvoice = 1,
        createInvoice = 2,
        /// <summary>
        /// None is set to Nothing, so it is also -1, and a check against either name matches both.
        /// </summary>
        None = Nothing,
    }
    public enum Compatibilitylevel
    {
        _60 = 0,
        _65 = 1,
        _70 = 2,
        _80 = 3,
        _90 = 4,
        /// <summary>
        /// Every Level, Version and Sql name repeats an underscore member. For example, _80,
        /// Level80, Version80 and Sql80 all equal 3.
        /// </summary>
        Level60 = _60,
        Level65 = _65,
        Level70 = _70,
        Level80 = _80,
        Level90 = _90,
        Version80 = _80,
        Sql80 = _80,
    }
    public enum DBType
    {
        Undefined = 0,
        SQLServer2000 = 1,
        /// <summary>
        /// SQLServer and SQL2000Database both equal 1, so they are not separate database types.
        /// </summary>
        SQLServer = SQLServer2000,
        SQL2000Database = SQLServer2000,
    }
    public enum DataWareHouseType
    {
        Undefined = 0,
        DataMart = 1,
        EDV = 2,
        CentralDB = 3,
        STADMOpsaetning = 4,
        Datamart = DataMart,
        DM = DataMart,
        EDW = EDV,
        DataVarehus = EDV,
        /// <summary>
        /// DataHarmoniseringsLag equals Undefined, 0, so a test for Undefined also matches it.
        /// </summary>
        DataHarmoniseringsLag = Undefined,
    }
    public enum DatabaseFileType
    {
        LogFile = 0,
        DataFile = 1,
        Log = LogFile,
        Data = DataFile,
    }
    public enum DatawareHouseUserType
    {
        Windows = 0,
        SQL = 1,
        WindowsGroup = 2,
        BuiltInAdministrator = 3,
        WindowsUser = Windows,
        SqlUser = SQL,
        /// <summary>
        /// Database equals SQL, 1, not a fourth user type.
        /// </summary>
        Database = SQL,
        Group = WindowsGroup,
        WindowsUsergroup = WindowsGroup,
        WindowsGruppe = WindowsGroup,
    }
    /// <summary>
    /// Values 0 through 6 line up with WeekDays. Day, Weekday and WeekendDay are placed after those
    /// so they do not collide.
    /// </summary>
    public enum DayInMonth
    {
        Monday = 0,
        Tuesday = 1,
        Wednesday = 2,
        Thursday = 3,
        Friday = 4,
        Saturday = 5,
        Sunday = 6,
        Day = 7,
        Weekday = 8,
        WeekendDay = 9,
    }
    public enum DayInMonthIndex
    {
        First = 0,
        Second = 1,
        Third = 2,
        Fourth = 3,
        Last = 4,
    }
    public enum InfoType
    {
        Date = 0,
        Version = 1,
        Plugin = 2,
        Module = 3,
        Server = 4,
        Database = 5,
        Dataset = 6,
        /// <summary>
        /// The SubHeading and Info names reuse the first seven values. For example, Info2 equals
        /// Database, which is 5.
        /// </summary>
        SubHeading1 = Date,
        SubHeading2 = Version,
        SubHeading3 = Plugin,
        Info = Module,
        Info1 = Server,
        Info2 = Database,
        Info3 = Dataset,
    }
    public enum JobScheduleDailyUpdateFrequency
    {
        Minute = 0,
        Hour = 1,
    }
    /// <summary>
    /// The values are spaced apart rather than sequential, so they can be compared by ordering. New
    /// levels can be inserted between existing ones without renumbering.
    /// </summary>
    public enum JobScheduleLevel
    {
        DefaultLevel = 0,
        Once = 10,
        Monthly = 20,
        Weekly = 30,
        Daily = 50,
        Hourly = 55,
        ByTheMinute = 60,
        Global = DefaultLevel,
        /// <summary>
        /// Each alias takes its target's spaced value, so Montly is 20, Week is 50, DayEvery is 55
        /// and DayEveryHour is 60, and ordering comparisons treat them exactly like their targets.
        /// </summary>
        Montly = Monthly,
        WeeklyDaysEvery = Weekly,
        Week = Daily,
        DayEvery = Hourly,
        DayEveryHour = ByTheMinute,
    }
    public enum JobScheduleUpdateFrequency
    {
        Once = 0,
        Daily = 1,
        Weekly = 2,
        Monthly = 3,
    }
    public enum KontoplanVersion
    {
        v1 = 0,
        v2 = 1,
        /// <summary>
        /// KontoplanVersion2007 and Version1 equal v1, 0. KontoplanVersion2008 and Version2 equal
        /// v2, 1.
        /// </summary>
        KontoplanVersion2007 = v1,
        KontoplanVersion2008 = v2,
        Version1 = v1,
        Version2 = v2,
    }
    public enum LogSeverity
    {
        Unspecified = 0,
        Information = 1,
        Warning = 2,
        Error = 3,
    }
    public enum PluginType
    {
        notdefined = 0,
        InternalStart = 1,
        ThirdParty = 2,
        ThirdParty_SQL = 3,
        TALRENIX = 4,
        Function = 5,
        InternalEnd = 6,
        DataWareHouse = 7,
        /// <summary>
        /// OEG, SingleAssemblyPlugin and ThirdPartyDataSource all equal ThirdParty, 2. The three
        /// names after them all equal ThirdParty_SQL, 3.
        /// </summary>
        OEG = ThirdParty,
        SingleAssemblyPlugin = ThirdParty,
        ThirdPartyDataSource = ThirdParty,
        SQLScript = ThirdParty_SQL,
        SQLSingleModulePlugin = ThirdParty_SQL,
        ThirdPartyModules = ThirdParty_SQL,
        Functionality = Function,
    }
    public enum Recoverymodel
    {
        BulkLogged = 0,
        Full = 1,
        Simple = 2,
    }
    public enum SQLDMORoleType
    {
        Server = 0,
        Database = 1,
        All = 2,
    }
    public enum TransactionAction
    {
        Begin = 0,
        Commit = 1,
        Rollback = 2,
        Resume = Begin,
        ApplyChanges = Commit,
        /// <summary>
        /// ROLLBACK differs from Rollback only in case. C# names are case-sensitive, so both can be
        /// declared, and both equal 2, as does Cancel.
        /// </summary>
        ROLLBACK = Rollback,
        Cancel = Rollback,
    }
    public enum TransactionLogMessage
    {
        /// <summary>
        /// Its only member is 0, which is also the default value of any field of this type.
        /// </summary>
        Undefined = 0,
    }
    public enum ValidateUserRoleTasks
    {
        ModifyDatabase = 0,
        CreateDatabase = 1,
        ReadDataFromAccountSource = 2,
        ListAccountSources = 3,
        GetDatabaseInfo = 4,
        /// <summary>
        /// These three names alias the first three tasks, so H4dAccess equals
        /// ReadDataFromAccountSource, 2.
        /// </summary>
        UpdateDataWarehouse = ModifyDatabase,
        CreateDataWarehouse = CreateDatabase,
        H4dAccess = ReadDataFromAccountSource,
    }
    public enum WeekDays
    {
        Monday = 0,
        Tuesday = 1,
        Wednesday = 2,
        Thursday = 3,
        Friday = 4,
        Saturday = 5,
        Sunday = 6,
        /// <summary>
        /// The local-language day names repeat Monday through Sunday with the same values, 0 to 6.
        /// </summary>
        Mandag = Monday,
        Tirsdag = Tuesday,
        Onsdag = Wednesday,
        Torsdag = Thursday,
        Fredag = Friday,
        Lørdag = Saturday,
        Søndag = Sunday,
    }
}
