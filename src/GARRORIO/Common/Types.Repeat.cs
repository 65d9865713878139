using System;
namespace GARRORIO.Common
{
	/// <summary>
	/// Enumurators indicating the day of the month with the following occurrence 
	/// </summary>
	public enum DayInMonth { Monday, Tuesday, Wednesday, Thursday, Friday, Saturday, Sunday, Day, Weekday, WeekendDay }

	/// <summary>
	/// Enumurators indicating the position of the day of the month with the following occurrence
	/// </summary>
	public enum DayInMonthIndex { First, Second, Third, Fourth, Last}

	/// <summary>
	/// Enumerator for  values in the ExtAttachedPrincipal->PriType column
	/// </summary>
	public enum ExtPrincipalTypes { User, Batch }

	/// <summary>
	/// Type of DW info to fetch
	/// </summary>
	public enum InfoType { Date, Version, Plugin, Module, Server, Database, Dataset }
	
	/// <summary>
	/// update frequency for the shcedule based on a day time scale
	/// </summary>
	public enum JobScheduleDailyUpdateFrequency { Minute, Hour }

	/// <summary>
	/// update frequency for the shcedule
	/// </summary>
	public enum JobScheduleLevel { DefaultLevel = 0, Once = 10, Monthly = 20, Weekly = 30, Daily = 50, Hourly = 55, ByTheMinute = 60 }

	/// <summary>
	/// update frequency for the shcedule
	/// </summary>
	public enum JobScheduleUpdateFrequency { Once, Daily, Weekly, Monthly }

	/// <summary>
	/// Supported versions of Kontoplan in the DW
	/// </summary>
	public enum KontoplanVersion { v1, v2 }

	/// <summary>
	/// Log severity codes.
	/// </summary>
	public enum LogSeverity { Unspecified = 0, Information = 1, Warning = 2, Error = 3 }

	// Plugin type values
	// DO NOT CHANGE THE SEQUENCE OF VALUES
	/// <summary>
	/// Plugin type codes.
	/// </summary>
	public enum PluginType {
		/// <summary>
		/// The numeric codes are fixed and stored or compared elsewhere, so new types go before
		/// InternalEnd and existing values keep their numbers; InternalStart and InternalEnd
		/// bracket the range of internal types.
		/// </summary>
		notdefined = 0
		, InternalStart = 1
		, ThirdParty = 2
		, ThirdParty_SQL = 3
		, TALRENIX = 4
		, Function = 5
		, InternalEnd = 6
	}

	/// <summary>
	/// Reflects the values of the SQL Server Recoverymodels in an enumarator
	/// </summary>
	public enum Recoverymodel { BulkLogged, Full, Simple }

	/// <summary>
	/// Roletypes that are to be used in the Framework
	/// </summary>
	public enum SQLDMORoleType { Server, Database, All }

	/// <summary>
	/// Transaction Actions
	/// </summary>
	public enum TransactionAction { Begin, Commit, Rollback }

	/// <summary>
	/// Tasks involving Windows Account SID and read rights on the folder defines
	/// </summary>
	public enum ValidateUserRoleTasks { ModifyDatabase, CreateDatabase, ReadDataFromAccountSource, ListAccountSources }
    
	/// <summary>
	/// Days of the week
	/// </summary>
	public enum WeekDays { Monday, Tuesday, Wednesday, Thursday, Friday, Saturday, Sunday };

}
namespace GARRORIO.Framework.Common
{

	/// <summary>
	/// Defines types of sql and batch files to execute in the context of running plugins
	/// </summary>
	public enum ExecutionMode { PreUpdate, PostUpdate, Create }

	/// <summary>
	/// Where we should go when the user clicks the previous page
	/// </summary>
	public enum GARRORIODialogDirection { Forward, Backward }

	/// <summary>
	/// Set of possible data objects that may be carried between dialogs
	/// in the LightDW wizard
	/// </summary>
	public enum StateTypes { 
		/// <summary>
		/// Each value is a key for one object carried between wizard dialogs, so renaming or
		/// reordering changes which data a dialog reads back.
		/// </summary>
		SQLServerInfo,
		DataWarehouseInfo,
		CreateDatabaseInfo,
		ChoosenPluginInfos,
		UsersInfo,
		JobEDVScheduleInfo,
		JobDMScheduleInfo,
		ChosenAccountSourcesInfo,
		/// <summary>
		/// This is not a state and setting this is not recomended.
		/// </summary>
		SQLServerList,
		/// <summary>
		/// RunResult, WindowsUserList and EDVPluginList follow SQLServerList, so any code relying
		/// on the position of SQLServerList shifts if a value is inserted before them.
		/// </summary>
		RunResult,
		WindowsUserList,
        EDVPluginList
	}
}
