// Stand-in for SQL Server Analysis Services (SSAS) / AMO (not Microsoft's library), written for this
// project: data sources and data source views (whose schema is a real DataSet).
using System.Data;

namespace Microsoft.AnalysisServices
{
    /// <summary>A connection to the relational source of a database.</summary>
    public class DataSource : NamedComponent
    {
        internal DataSource()
        {
        }

        /// <summary>The connection string to the source.</summary>
        public string ConnectionString { get; set; }

        /// <summary>Writes the data source (the stand-in writes its whole database) to the server.</summary>
        public void Update()
        {
            SaveDatabase();
        }
    }

    /// <summary>The data sources of a database.</summary>
    public sealed class DataSourceCollection : NamedComponentCollection<DataSource>
    {
        internal DataSourceCollection(Database owner)
            : base(owner)
        {
        }

        /// <summary>Adds a new data source of that name.</summary>
        public DataSource Add(string name)
        {
            return AddNamed(new DataSource { Name = name });
        }
    }

    /// <summary>A data source view: the tables, columns and relations the cubes read.</summary>
    public class DataSourceView : NamedComponent
    {
        internal DataSourceView()
        {
            Schema = new DataSet();
        }

        /// <summary>The tables (with their extended properties) and relations, as a DataSet without rows.</summary>
        public DataSet Schema { get; internal set; }

        /// <summary>Writes the view (the stand-in writes its whole database) to the server.</summary>
        public void Update()
        {
            SaveDatabase();
        }
    }

    /// <summary>The data source views of a database.</summary>
    public sealed class DataSourceViewCollection : NamedComponentCollection<DataSourceView>
    {
        internal DataSourceViewCollection(Database owner)
            : base(owner)
        {
        }

        /// <summary>Adds a new, empty data source view of that name.</summary>
        public DataSourceView Add(string name)
        {
            return AddNamed(new DataSourceView { Name = name });
        }
    }
}
