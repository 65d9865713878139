// Stand-in for SQL Server / SMO (not Microsoft's library), written for this project: the server,
// its logins and the list of servers, kept in the stand-in's folder (see Store).
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml.Linq;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo.Agent;

namespace Microsoft.SqlServer.Management.Smo
{
    /// <summary>A server of the stand-in: a folder of SQLite databases plus its state.</summary>
    public class Server
    {
        private readonly string _name;
        private readonly ServerConnection _connection;

        /// <summary>Binds to the server of that name (made on first use).</summary>
        public Server(string name)
        {
            _name = name;
            _connection = new ServerConnection(this);
        }

        /// <summary>The server name as given.</summary>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>The connection that runs every statement sent through this server.</summary>
        public ServerConnection ConnectionContext
        {
            get { return _connection; }
        }

        /// <summary>The databases of the server, read from its folder at every call.</summary>
        public List<Database> Databases
        {
            get
            {
                List<Database> databases = new List<Database>();
                foreach (string name in Store.DatabaseNames(_name))
                {
                    databases.Add(new Database(this, name));
                }
                return databases;
            }
        }

        /// <summary>Version facts of the server.</summary>
        public Information Information
        {
            get { return new Information(this); }
        }

        /// <summary>The SQL Server Agent of the server.</summary>
        public JobServer JobServer
        {
            get { return new JobServer(this); }
        }

        /// <summary>The logins of the server.</summary>
        public List<Login> Logins
        {
            get
            {
                List<Login> logins = new List<Login>();
                foreach (XElement login in Store.Load(_name).Elements("login"))
                {
                    logins.Add(new Login(login));
                }
                return logins;
            }
        }

        /// <summary>Drops a database, ending the connections to it.</summary>
        public void KillDatabase(string database)
        {
            _connection.CloseDatabase(database);
            Store.DeleteDatabaseFile(_name, database);
        }
    }

    /// <summary>Version facts of a server.</summary>
    public class Information
    {
        private readonly Server _server;

        internal Information(Server server)
        {
            _server = server;
        }

        /// <summary>The product version, e.g. 10.50.1600.1.</summary>
        public string VersionString
        {
            get { return ServerFacts.Property(_server.Name, "ProductVersion").ToString(); }
        }
    }

    /// <summary>A login of the server.</summary>
    public class Login
    {
        private readonly XElement _state;

        internal Login(XElement state)
        {
            _state = state;
        }

        /// <summary>The login name.</summary>
        public string Name
        {
            get { return (string)_state.Attribute("name"); }
        }

        /// <summary>SQL Server login or Windows user/group.</summary>
        public LoginType LoginType
        {
            get { return (LoginType)Enum.Parse(typeof(LoginType), (string)_state.Attribute("type")); }
        }

        /// <summary>True when the login is in the named fixed server role.</summary>
        public bool IsMember(string role)
        {
            return ServerFacts.HasServerRole(_state, role);
        }
    }

    /// <summary>Finds servers.</summary>
    public class SmoApplication
    {
        /// <summary>Makes the finder.</summary>
        public SmoApplication()
        {
        }

        /// <summary>The stand-in's servers plus this machine: columns Name, Instance, IsLocal.</summary>
        public static DataTable EnumAvailableSqlServers(bool localOnly)
        {
            DataTable table = new DataTable("SqlServers");
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Instance", typeof(string));
            table.Columns.Add("IsLocal", typeof(bool));
            List<string> names = Store.ServerNames();
            bool machineListed = false;
            foreach (string name in names)
            {
                machineListed |= Store.NormalizeServerName(name) == Store.NormalizeServerName(Environment.MachineName);
            }
            if (!machineListed)
            {
                names.Insert(0, Environment.MachineName);
            }
            foreach (string name in names)
            {
                string normalized = Store.NormalizeServerName(name);
                int slash = normalized.IndexOf('\\');
                string host = slash < 0 ? normalized : normalized.Substring(0, slash);
                string instance = slash < 0 ? "" : normalized.Substring(slash + 1);
                bool isLocal = host == Environment.MachineName.ToUpperInvariant();
                if (isLocal || !localOnly)
                {
                    table.Rows.Add(normalized, instance, isLocal);
                }
            }
            return table;
        }
    }
}
