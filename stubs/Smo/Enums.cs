// Stand-in for SQL Server / SMO (not Microsoft's library), written for this project: the enums the
// project's code names, with the values of SQL Server's own catalog where it has numbers for them.
namespace Microsoft.SqlServer.Management.Smo
{
    /// <summary>Database compatibility level.</summary>
    public enum CompatibilityLevel
    {
        Version60 = 60,
        Version65 = 65,
        Version70 = 70,
        Version80 = 80,
        Version90 = 90
    }

    /// <summary>Database recovery model.</summary>
    public enum RecoveryModel
    {
        Full = 1,
        BulkLogged = 2,
        Simple = 3
    }

    /// <summary>State of a database; the stand-in knows only existing (Normal) ones.</summary>
    public enum DatabaseStatus
    {
        Normal = 1
    }

    /// <summary>Who may use a database.</summary>
    public enum DatabaseUserAccess
    {
        Multiple = 0,
        Single = 1,
        Restricted = 2
    }

    /// <summary>Kind of login.</summary>
    public enum LoginType
    {
        WindowsUser = 0,
        WindowsGroup = 1,
        SqlLogin = 2
    }
}

namespace Microsoft.SqlServer.Management.Common
{
    /// <summary>How a script is run; only the default way exists.</summary>
    public enum ExecutionTypes
    {
        Default = 0
    }

    /// <summary>Fixed server roles.</summary>
    public enum FixedServerRoles
    {
        None = 0,
        SysAdmin = 1,
        SecurityAdmin = 2,
        ServerAdmin = 4,
        SetupAdmin = 8,
        ProcessAdmin = 16,
        DiskAdmin = 32,
        DBCreator = 64,
        BulkAdmin = 128
    }
}

namespace Microsoft.SqlServer.Management.Smo.Agent
{
    /// <summary>How often a schedule runs (freq_type of msdb).</summary>
    public enum FrequencyTypes
    {
        Unknown = 0,
        OneTime = 1,
        Daily = 4,
        Weekly = 8,
        Monthly = 16,
        MonthlyRelative = 32
    }

    /// <summary>Unit of the repeat inside a day (freq_subday_type of msdb).</summary>
    public enum FrequencySubDayTypes
    {
        Unknown = 0,
        Once = 1,
        Minute = 4,
        Hour = 8
    }

    /// <summary>Which week of the month a relative monthly schedule runs.</summary>
    public enum FrequencyRelativeIntervals
    {
        Unused = 0,
        First = 1,
        Second = 2,
        Third = 4,
        Fourth = 8,
        Last = 16
    }

    /// <summary>Week days as the bit flags of a weekly schedule.</summary>
    [System.Flags]
    public enum WeekDays
    {
        Sunday = 1,
        Monday = 2,
        Tuesday = 4,
        Wednesday = 8,
        Thursday = 16,
        Friday = 32,
        Saturday = 64
    }

    /// <summary>Run state of a job; jobs of the stand-in finish at once.</summary>
    public enum JobExecutionStatus
    {
        Idle = 4
    }
}
