// Stand-in for SQL Server Analysis Services (SSAS) / AMO (not Microsoft's library), written for this
// project: the server, kept as a folder of the stand-in (see Store), its databases and its roles.
using System;
using System.IO;
using System.Xml.Linq;

namespace Microsoft.AnalysisServices
{
    /// <summary>An Analysis Services server of the stand-in.</summary>
    public class Server : IDisposable
    {
        private readonly DatabaseCollection _databases;
        private readonly RoleCollection _roles;
        private string _name;
        private ConnectionInfo _connectionInfo;

        /// <summary>A server object, not yet connected.</summary>
        public Server()
        {
            _databases = new DatabaseCollection(this);
            _roles = new RoleCollection(this);
        }

        /// <summary>Set while connected; null before Connect and after Disconnect.</summary>
        public ConnectionInfo ConnectionInfo
        {
            get { return _connectionInfo; }
        }

        /// <summary>The databases read at Connect or Refresh, plus those added since.</summary>
        public DatabaseCollection Databases
        {
            get { return _databases; }
        }

        /// <summary>The server roles ("Administrators" is always there).</summary>
        public RoleCollection Roles
        {
            get { return _roles; }
        }

        /// <summary>The server name given at Connect.</summary>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>Connects to the server that the connection string's "Data Source" (or the plain string) names.</summary>
        public void Connect(string connectionString)
        {
            string name = Store.ServerNameOf(connectionString);
            Store.ServerFolder(name);
            _name = name;
            _connectionInfo = new ConnectionInfo(connectionString, name);
            Refresh();
        }

        /// <summary>Ends the connection; the objects read stay as they are.</summary>
        public void Disconnect()
        {
            _connectionInfo = null;
        }

        /// <summary>Reads the server's databases and roles again from its folder.</summary>
        public void Refresh()
        {
            string name = ConnectedName();
            _databases.Clear();
            foreach (XElement element in Store.DatabaseElements(name))
            {
                Database db = new Database();
                DatabaseXml.Read(element, db);
                _databases.AddNamed(db);
            }
            _roles.Clear();
            foreach (Role role in DatabaseXml.ReadServerRoles(Store.ServerRoles(name)))
            {
                _roles.AddNamed(role);
            }
        }

        /// <summary>
        /// Restores a database from a backup file (a relative path is taken in the server's Backup folder)
        /// under that name; an existing database of that name is replaced only when allowed.
        /// Call Refresh to see it in Databases.
        /// </summary>
        public void Restore(string file, string databaseName, bool allowOverwrite)
        {
            string name = ConnectedName();
            if (string.IsNullOrEmpty(databaseName))
            {
                throw new ArgumentException("A database name is needed.", "databaseName");
            }
            string path = Store.BackupPath(name, file);
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("The backup file '" + path + "' does not exist.", path);
            }
            Database restored = new Database();
            DatabaseXml.Read(Store.ReadFile(path), restored);

            string id = databaseName;
            foreach (XElement element in Store.DatabaseElements(name))
            {
                if (string.Equals((string)element.Attribute("Name"), databaseName, StringComparison.OrdinalIgnoreCase))
                {
                    if (!allowOverwrite)
                    {
                        throw new InvalidOperationException("The database '" + databaseName + "' already exists on the server '" + name + "'.");
                    }
                    id = (string)element.Attribute("ID");
                }
            }
            if (id == databaseName)
            {
                for (int n = 1; IdTakenByOther(name, id, databaseName); n++)
                {
                    id = databaseName + " " + n;
                }
            }
            restored.ID = id;
            restored.Name = databaseName;
            Store.WriteDatabase(name, id, DatabaseXml.Write(restored));
        }

        /// <summary>Disconnects.</summary>
        public void Dispose()
        {
            Disconnect();
        }

        /// <summary>The name of the connected server; throws when not connected.</summary>
        internal string ConnectedName()
        {
            if (_connectionInfo == null)
            {
                throw new InvalidOperationException("The server is not connected.");
            }
            return _name;
        }

        internal void SaveRoles()
        {
            Store.WriteServerRoles(ConnectedName(), DatabaseXml.WriteServerRoles(_name, _roles));
        }

        private static bool IdTakenByOther(string serverName, string id, string databaseName)
        {
            foreach (XElement element in Store.DatabaseElements(serverName))
            {
                if (string.Equals((string)element.Attribute("ID"), id, StringComparison.OrdinalIgnoreCase)
                    && !string.Equals((string)element.Attribute("Name"), databaseName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>The connection of a connected server.</summary>
    public sealed class ConnectionInfo
    {
        internal ConnectionInfo(string connectionString, string serverName)
        {
            ConnectionString = connectionString;
            ServerName = serverName;
        }

        internal string ConnectionString { get; private set; }

        internal string ServerName { get; private set; }
    }

    /// <summary>The databases of a server.</summary>
    public sealed class DatabaseCollection : NamedComponentCollection<Database>
    {
        internal DatabaseCollection(Server server)
            : base(server)
        {
        }

        /// <summary>Adds the database to the server object; its Update writes it to the server.</summary>
        public void Add(Database database)
        {
            AddNamed(database);
        }
    }
}
