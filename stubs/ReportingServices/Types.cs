// Stand-in for the SQL Server Reporting Services (SSRS) web service's SOAP proxy (not Microsoft's code),
// written for this project: the data classes and enums that the proxy's calls take and give, with only
// the members the project uses. Schedule classes round-trip through XmlSerializer (subscription match data).
using System;
using System.Xml.Serialization;

namespace ZenraRel.ReportService
{
    public enum ItemTypeEnum { Folder, Report, Resource, DataSource }

    /// <summary>Order matters: the wizard uses the value as an index into its list of four choices.</summary>
    public enum CredentialRetrievalEnum { Integrated, Store, Prompt, None }

    public enum ConditionEnum { Contains }

    public enum BooleanOperatorEnum { Or }

    public enum SecurityScopeEnum { System, All }

    /// <summary>An item of the server's catalog: a folder, report, resource or data source.</summary>
    public class CatalogItem
    {
        public string Path { get; set; }
        public ItemTypeEnum Type { get; set; }
    }

    /// <summary>A search on an item property (Name or Description); an empty value matches every item.</summary>
    public class SearchCondition
    {
        public ConditionEnum Condition { get; set; }
        public bool ConditionSpecified { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class Property
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>The item a report's data source points at: a shared one (reference) or its own definition.</summary>
    public class DataSourceDefinitionOrReference
    {
    }

    public class DataSourceReference : DataSourceDefinitionOrReference
    {
        public string Reference { get; set; }
    }

    public class DataSourceDefinition : DataSourceDefinitionOrReference
    {
        public string ConnectString { get; set; }
        public CredentialRetrievalEnum CredentialRetrieval { get; set; }
        public bool Enabled { get; set; }
        public bool EnabledSpecified { get; set; }
        public string Extension { get; set; }
        public bool ImpersonateUserSpecified { get; set; }
        public string Prompt { get; set; }
        public bool WindowsCredentials { get; set; }
    }

    /// <summary>A data source of a report, by the name the report gives it.</summary>
    public class DataSource
    {
        public string Name { get; set; }
        public DataSourceDefinitionOrReference Item { get; set; }
    }

    public class Role
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }

    /// <summary>The roles a user or group has on an item (or on the whole server).</summary>
    public class Policy
    {
        public string GroupUserName { get; set; }
        public Role[] Roles { get; set; }
    }

    public class Warning
    {
    }

    /// <summary>A shared schedule of the server.</summary>
    public class Schedule
    {
        public string ScheduleID { get; set; }
    }

    public class Subscription
    {
        public string SubscriptionID { get; set; }
        /// <summary>The report's path.</summary>
        public string Path { get; set; }
        public string Description { get; set; }
    }

    public class ExtensionSettings
    {
    }

    public class ActiveState
    {
    }

    public class ParameterValue
    {
    }

    /// <summary>A schedule of its own, given as a subscription's match data (XML).</summary>
    public class ScheduleDefinition
    {
        public DateTime StartDateTime { get; set; }

        [XmlElement("MinuteRecurrence", typeof(MinuteRecurrence))]
        [XmlElement("DailyRecurrence", typeof(DailyRecurrence))]
        [XmlElement("WeeklyRecurrence", typeof(WeeklyRecurrence))]
        [XmlElement("MonthlyRecurrence", typeof(MonthlyRecurrence))]
        [XmlElement("MonthlyDOWRecurrence", typeof(MonthlyDOWRecurrence))]
        public RecurrencePattern Item { get; set; }
    }

    public class RecurrencePattern
    {
    }

    public class MinuteRecurrence : RecurrencePattern
    {
        public int MinutesInterval { get; set; }
    }

    public class DailyRecurrence : RecurrencePattern
    {
        public int DaysInterval { get; set; }
    }

    public class WeeklyRecurrence : RecurrencePattern
    {
        public int WeeksInterval { get; set; }
        [XmlIgnore]
        public bool WeeksIntervalSpecified { get; set; }
    }

    public class MonthlyRecurrence : RecurrencePattern
    {
    }

    public class MonthlyDOWRecurrence : RecurrencePattern
    {
    }
}
