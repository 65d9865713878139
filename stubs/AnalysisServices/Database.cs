// Stand-in for SQL Server Analysis Services (SSAS) / AMO (not Microsoft's library), written for this
// project: a database, kept by the stand-in as one XML file in its server's folder (see Store).
using System;
using System.IO;

namespace Microsoft.AnalysisServices
{
    /// <summary>An Analysis Services database.</summary>
    public class Database : NamedComponent
    {
        private readonly CubeCollection _cubes;
        private readonly DimensionCollection _dimensions;
        private readonly DataSourceViewCollection _dataSourceViews;
        private readonly DataSourceCollection _dataSources;
        private readonly DatabasePermissionCollection _databasePermissions;
        private readonly RoleCollection _roles;

        /// <summary>A new, empty database; add it to Server.Databases and Update it.</summary>
        public Database()
        {
            _cubes = new CubeCollection(this);
            _dimensions = new DimensionCollection(this);
            _dataSourceViews = new DataSourceViewCollection(this);
            _dataSources = new DataSourceCollection(this);
            _databasePermissions = new DatabasePermissionCollection(this);
            _roles = new RoleCollection(this);
        }

        /// <summary>The cubes.</summary>
        public CubeCollection Cubes
        {
            get { return _cubes; }
        }

        /// <summary>The database dimensions.</summary>
        public DimensionCollection Dimensions
        {
            get { return _dimensions; }
        }

        /// <summary>The data source views.</summary>
        public DataSourceViewCollection DataSourceViews
        {
            get { return _dataSourceViews; }
        }

        /// <summary>The data sources.</summary>
        public DataSourceCollection DataSources
        {
            get { return _dataSources; }
        }

        /// <summary>The roles' permissions on the database.</summary>
        public DatabasePermissionCollection DatabasePermissions
        {
            get { return _databasePermissions; }
        }

        /// <summary>The database roles.</summary>
        public RoleCollection Roles
        {
            get { return _roles; }
        }

        /// <summary>When the database was last processed (null: never).</summary>
        internal DateTime? LastProcessed { get; set; }

        /// <summary>Writes the database, with everything in it, to the server.</summary>
        public void Update()
        {
            Save();
        }

        /// <summary>Processes the database: the stand-in records the time in the server's copy.</summary>
        public void Process()
        {
            DateTime now = DateTime.Now;
            Store.MarkProcessed(ServerName(), ID, now);
            LastProcessed = now;
        }

        /// <summary>
        /// Writes the server's copy of the database to a backup file (a relative path is taken in the
        /// server's Backup folder); an existing file is replaced only when allowed.
        /// </summary>
        public void Backup(string file, bool allowOverwrite)
        {
            string serverName = ServerName();
            string path = Store.BackupPath(serverName, file);
            if (File.Exists(path) && !allowOverwrite)
            {
                throw new IOException("The backup file '" + path + "' already exists.");
            }
            Store.CopyDatabaseTo(serverName, ID, path);
        }

        /// <summary>Reads the database again from the server, dropping changes not yet updated.</summary>
        public void Refresh()
        {
            DatabaseXml.Read(Store.ReadDatabase(ServerName(), ID), this);
        }

        /// <summary>Writes this database to its server's folder.</summary>
        internal void Save()
        {
            Store.WriteDatabase(ServerName(), ID, DatabaseXml.Write(this));
        }

        private string ServerName()
        {
            Server server = Parent as Server;
            if (server == null)
            {
                throw new InvalidOperationException("The database '" + Name + "' is not part of a server.");
            }
            return server.ConnectedName();
        }
    }
}
