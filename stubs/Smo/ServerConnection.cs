// Stand-in for SQL Server / SMO (not Microsoft's library), written for this project: the connection
// of a Server. It checks the login against the stand-in's logins, runs scripts through the T-SQL
// executor, and holds one SQLite connection per database while a transaction is open (its rows are
// held by RowLocks).
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SqlServer.Management.Smo;
using Mono.Data.Sqlite;

namespace Microsoft.SqlServer.Management.Common
{
    using Server = Microsoft.SqlServer.Management.Smo.Server;

    /// <summary>The connection of a stand-in server.</summary>
    public class ServerConnection
    {
        private readonly Server _server;
        private readonly Dictionary<string, SqliteConnection> _open = new Dictionary<string, SqliteConnection>(StringComparer.OrdinalIgnoreCase);
        private int _tranCount;
        private bool _isOpen;

        static ServerConnection()
        {
            SqliteFunction.RegisterFunction(typeof(RowLocks.FreeFunction));
            SqliteFunction.RegisterFunction(typeof(RowLocks.ReadFunction));
        }

        internal ServerConnection(Server server)
        {
            _server = server;
            LoginSecure = true;
            Settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>True after Connect().</summary>
        public bool IsOpen
        {
            get { return _isOpen; }
        }

        /// <summary>Windows login (the current user) when true, else Login/Password.</summary>
        public bool LoginSecure { get; set; }

        /// <summary>SQL Server login name.</summary>
        public string Login { get; set; }

        /// <summary>SQL Server login password.</summary>
        public string Password { get; set; }

        /// <summary>Kept only; statements are not timed out.</summary>
        public int StatementTimeout { get; set; }

        /// <summary>Kept only.</summary>
        public int ConnectTimeout { get; set; }

        /// <summary>Kept only; there is no network.</summary>
        public bool TrustServerCertificate { get; set; }

        /// <summary>The login the connection runs as.</summary>
        internal string CurrentLogin
        {
            get { return LoginSecure ? Environment.UserDomainName + "\\" + Environment.UserName : Login; }
        }

        /// <summary>Session settings from SET statements (e.g. LOCK_TIMEOUT).</summary>
        internal Dictionary<string, string> Settings { get; private set; }

        internal Server Server
        {
            get { return _server; }
        }

        internal int TranCount
        {
            get { return _tranCount; }
        }

        /// <summary>The open transaction's name in the row locks; null outside a transaction.</summary>
        internal string TransactionOwner { get; private set; }

        /// <summary>True after SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED: reads do not wait for locked rows.</summary>
        internal bool ReadsUncommitted
        {
            get
            {
                string level;
                return Settings.TryGetValue("TRANSACTION", out level) && level.ToUpperInvariant().Contains("READ UNCOMMITTED");
            }
        }

        /// <summary>Logs in: the login must be one of the server's, with its password if it has one.</summary>
        public void Connect()
        {
            XElement login = Store.Named(Store.Load(_server.Name), "login", CurrentLogin);
            string password = login == null ? null : (string)login.Attribute("password");
            if (login == null || (!LoginSecure && password != null && password != (Password ?? "")))
            {
                throw new InvalidOperationException("Login failed for user '" + CurrentLogin + "'.");
            }
            _isOpen = true;
        }

        /// <summary>Begins a transaction over every database used through this server until commit or rollback.</summary>
        public void BeginTransaction()
        {
            if (_tranCount == 0)
            {
                TransactionOwner = Guid.NewGuid().ToString("N");
            }
            _tranCount++;
        }

        /// <summary>Commits the open transaction.</summary>
        public void CommitTransaction()
        {
            if (_tranCount == 0)
            {
                throw new InvalidOperationException("The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
            }
            _tranCount--;
            if (_tranCount == 0)
            {
                EndTransaction(true);
            }
        }

        /// <summary>Rolls back the open transaction.</summary>
        public void RollBackTransaction()
        {
            if (_tranCount == 0)
            {
                throw new InvalidOperationException("The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
            }
            _tranCount = 0;
            EndTransaction(false);
        }

        /// <summary>True when the current login is in the role (sysadmin is in all).</summary>
        public bool IsInFixedServerRole(FixedServerRoles fixedServerRole)
        {
            XElement login = Store.Named(Store.Load(_server.Name), "login", CurrentLogin);
            return login != null && ServerFacts.HasServerRole(login, fixedServerRole.ToString());
        }

        /// <summary>Runs a script in a database; one table per result set.</summary>
        internal DataSet Run(string database, string script)
        {
            try
            {
                return new Executor(this, database).Run(script);
            }
            finally
            {
                if (_tranCount == 0)
                {
                    CloseAll();
                }
            }
        }

        /// <summary>The SQLite connection of a database (kept open while a transaction is).</summary>
        internal SqliteConnection Open(string database)
        {
            SqliteConnection connection;
            if (_open.TryGetValue(database, out connection))
            {
                return connection;
            }
            string path = Store.DatabaseFile(_server.Name, database);
            if (path == null)
            {
                throw new InvalidOperationException("Database '" + database + "' does not exist. Make sure that the name is entered correctly.");
            }
            connection = new SqliteConnection("Data Source=" + path);
            connection.Open();
            Exec(connection, "PRAGMA foreign_keys=ON; PRAGMA busy_timeout=" + LockTimeout);
            _open[database] = connection;
            return connection;
        }

        /// <summary>Milliseconds a statement waits for a locked database or row: SET LOCK_TIMEOUT, else 10 s.</summary>
        internal int LockTimeout
        {
            get
            {
                string setting;
                int timeout;
                return Settings.TryGetValue("LOCK_TIMEOUT", out setting) && int.TryParse(setting, out timeout) && timeout >= 0 ? timeout : 10000;
            }
        }

        /// <summary>The lock timeout in whole seconds (at least 1), for SQLite commands.</summary>
        internal int LockTimeoutSeconds
        {
            get { return Math.Max(1, (LockTimeout + 999) / 1000); }
        }

        /// <summary>Keeps a SET option; LOCK_TIMEOUT applies to the open SQLite connections at once.</summary>
        internal void Set(string option, string value)
        {
            Settings[option] = value;
            foreach (SqliteConnection connection in _open.Values)
            {
                Exec(connection, "PRAGMA busy_timeout=" + LockTimeout);
            }
        }

        /// <summary>Ends the use of a database (before it is dropped).</summary>
        internal void CloseDatabase(string database)
        {
            SqliteConnection connection;
            if (_open.TryGetValue(database, out connection))
            {
                connection.Dispose();
                _open.Remove(database);
            }
        }

        private void EndTransaction(bool commit)
        {
            try
            {
                CloseAll();
            }
            finally
            {
                RowLocks.End(_server.Name, TransactionOwner, commit);
                TransactionOwner = null;
            }
        }

        private void CloseAll()
        {
            foreach (SqliteConnection connection in _open.Values.ToList())
            {
                connection.Dispose();
            }
            _open.Clear();
        }

        private static void Exec(SqliteConnection connection, string sql)
        {
            using (SqliteCommand command = new SqliteCommand(sql, connection))
            {
                command.ExecuteNonQuery();
            }
        }
    }
}
