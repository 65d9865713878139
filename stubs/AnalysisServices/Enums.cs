// Stand-in for SQL Server Analysis Services (SSAS) / AMO (not Microsoft's library), written for this
// project: the enumerations, with the values the project uses (the first one is each one's default).
namespace Microsoft.AnalysisServices
{
    /// <summary>The role of a dimension attribute.</summary>
    public enum AttributeUsage
    {
        Regular,
        Key,
        Parent
    }

    /// <summary>How an attribute's members are ordered.</summary>
    public enum OrderBy
    {
        Key
    }

    /// <summary>The kind of an attribute.</summary>
    public enum AttributeType
    {
        Text
    }

    /// <summary>The kind of a dimension.</summary>
    public enum DimensionType
    {
        Regular
    }

    /// <summary>Whether a dimension shows its unknown member.</summary>
    public enum UnknownMemberBehavior
    {
        Visible
    }

    /// <summary>How a dimension is stored.</summary>
    public enum DimensionStorageMode
    {
        Molap
    }

    /// <summary>Whether non-leaf members of a parent-child attribute show their own data.</summary>
    public enum MembersWithData
    {
        NonLeafDataVisible
    }

    /// <summary>What Drop does about failures and dependent objects.</summary>
    public enum DropOptions
    {
        /// <summary>Fails when other objects depend on the one dropped.</summary>
        Default,

        /// <summary>Drops anyway; dependent references are removed with it.</summary>
        IgnoreFailures
    }

    /// <summary>How much of an object Update sends.</summary>
    public enum UpdateOptions
    {
        ExpandFull
    }

    /// <summary>What processing does about an error.</summary>
    public enum ErrorOption
    {
        IgnoreError
    }

    /// <summary>The kind of a cube action.</summary>
    public enum ActionType
    {
        DrillThrough,
        Url
    }

    /// <summary>Which part of an attribute a binding returns.</summary>
    public enum AttributeBindingType
    {
        All
    }

    /// <summary>Read access of a permission.</summary>
    public enum ReadAccess
    {
        None,
        Allowed
    }

    /// <summary>Write access of a permission.</summary>
    public enum WriteAccess
    {
        None,
        Allowed
    }

    /// <summary>Access to an object's definition.</summary>
    public enum ReadDefinitionAccess
    {
        None,
        Allowed
    }

    /// <summary>Access to the source data (drillthrough).</summary>
    public enum ReadSourceDataAccess
    {
        None,
        Allowed
    }

    /// <summary>The kind of a measure group attribute.</summary>
    public enum MeasureGroupAttributeType
    {
        Granularity
    }
}
