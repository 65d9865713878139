// Stand-in for SQL Server / SMO (not Microsoft's library), written for this project: where the
// stand-in keeps its servers. One folder per server under SQLSERVER_STANDIN_DIR (default: the temp
// folder's "sqlserver-standin"); each database is one SQLite file there, and state.xml holds the rest
// (logins, users, roles, procedures, options, files, jobs, recorded settings).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Mono.Data.Sqlite;

namespace Microsoft.SqlServer.Management.Smo
{
    internal static class Store
    {
        internal const string DatabaseExtension = ".sqlite";

        /// <summary>
        /// A path on this machine as the stand-in reports it: with backslashes, as a SQL Server on
        /// Windows gives its paths (statements that touch the disk turn them back).
        /// </summary>
        internal static string ServerPath(string localPath)
        {
            return localPath.Replace('/', '\\');
        }
        private static readonly object Gate = new object();

        /// <summary>The root folder, read anew at every use.</summary>
        internal static string Root
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_DIR");
                return string.IsNullOrEmpty(dir) ? Path.Combine(Path.GetTempPath(), "sqlserver-standin") : dir;
            }
        }

        /// <summary>"(local)", ".", "localhost" and the machine's own name all mean this machine.</summary>
        internal static string NormalizeServerName(string serverName)
        {
            string name = (serverName ?? "").Trim();
            string host = name;
            string instance = "";
            int slash = name.IndexOf('\\');
            if (slash >= 0)
            {
                host = name.Substring(0, slash);
                instance = name.Substring(slash);
            }
            if (host == "" || host == "." || host.Equals("(local)", StringComparison.OrdinalIgnoreCase)
                || host.Equals("localhost", StringComparison.OrdinalIgnoreCase))
            {
                host = Environment.MachineName;
            }
            return (host + instance).ToUpperInvariant();
        }

        /// <summary>Keeps letters, digits, space, '_', '-' and inner '.'; the rest becomes %XX.</summary>
        internal static string Encode(string name)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                char c = (char)b;
                bool keep = b < 128 && (char.IsLetterOrDigit(c) || c == ' ' || c == '_' || c == '-' || (c == '.' && sb.Length > 0));
                sb.Append(keep ? c.ToString() : "%" + b.ToString("X2"));
            }
            return sb.ToString();
        }

        internal static string Decode(string encoded)
        {
            List<byte> bytes = new List<byte>();
            for (int i = 0; i < encoded.Length; i++)
            {
                if (encoded[i] == '%' && i + 2 < encoded.Length)
                {
                    bytes.Add(Convert.ToByte(encoded.Substring(i + 1, 2), 16));
                    i += 2;
                }
                else
                {
                    bytes.AddRange(Encoding.UTF8.GetBytes(encoded[i].ToString()));
                }
            }
            return Encoding.UTF8.GetString(bytes.ToArray());
        }

        /// <summary>The server's folder; made, with master and a first state, on first use.</summary>
        internal static string ServerFolder(string serverName)
        {
            string folder = Path.Combine(Root, Encode(NormalizeServerName(serverName)));
            lock (Gate)
            {
                if (!File.Exists(Path.Combine(folder, "state.xml")))
                {
                    Directory.CreateDirectory(folder);
                    string master = Path.Combine(folder, "master" + DatabaseExtension);
                    CreateDatabaseFile(master);
                    Write(folder, ServerFacts.InitialState(serverName, ServerPath(master)));
                }
            }
            return folder;
        }

        /// <summary>Names of the servers that have a folder under the root.</summary>
        internal static List<string> ServerNames()
        {
            List<string> names = new List<string>();
            if (Directory.Exists(Root))
            {
                foreach (string dir in Directory.GetDirectories(Root))
                {
                    if (File.Exists(Path.Combine(dir, "state.xml")))
                    {
                        names.Add((string)Read(dir).Attribute("name") ?? Decode(Path.GetFileName(dir)));
                    }
                }
            }
            return names;
        }

        /// <summary>Database names of a server (the SQLite files of its folder).</summary>
        internal static List<string> DatabaseNames(string serverName)
        {
            List<string> names = new List<string>();
            foreach (string file in Directory.GetFiles(ServerFolder(serverName), "*" + DatabaseExtension))
            {
                names.Add(Decode(Path.GetFileName(file).Substring(0, Path.GetFileName(file).Length - DatabaseExtension.Length)));
            }
            names.Sort(StringComparer.OrdinalIgnoreCase);
            return names;
        }

        /// <summary>The file of a database, found without regard to case; null when there is none.</summary>
        internal static string DatabaseFile(string serverName, string databaseName)
        {
            string folder = ServerFolder(serverName);
            foreach (string name in DatabaseNames(serverName))
            {
                if (string.Equals(name, databaseName, StringComparison.OrdinalIgnoreCase))
                {
                    return Path.Combine(folder, Encode(name) + DatabaseExtension);
                }
            }
            return null;
        }

        internal static string NewDatabaseFile(string serverName, string databaseName)
        {
            if (DatabaseFile(serverName, databaseName) != null)
            {
                throw new InvalidOperationException("Database '" + databaseName + "' already exists. Choose a different database name.");
            }
            string path = Path.Combine(ServerFolder(serverName), Encode(databaseName) + DatabaseExtension);
            CreateDatabaseFile(path);
            return path;
        }

        private static void CreateDatabaseFile(string path)
        {
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + path))
            {
                connection.Open();
                using (SqliteCommand command = new SqliteCommand("PRAGMA journal_mode=WAL", connection))
                {
                    command.ExecuteNonQuery();
                }
            }
        }

        internal static void DeleteDatabaseFile(string serverName, string databaseName)
        {
            string path = DatabaseFile(serverName, databaseName);
            if (path == null)
            {
                throw new InvalidOperationException("Database '" + databaseName + "' does not exist.");
            }
            SqliteConnection.ClearAllPools();
            foreach (string suffix in new[] { "", "-wal", "-shm", "-journal" })
            {
                if (File.Exists(path + suffix))
                {
                    File.Delete(path + suffix);
                }
            }
            Update(serverName, state =>
            {
                XElement db = DatabaseElement(state, databaseName, false);
                if (db != null)
                {
                    db.Remove();
                }
            });
        }

        /// <summary>Reads the server's state.</summary>
        internal static XElement Load(string serverName)
        {
            string folder = ServerFolder(serverName);
            lock (Gate)
            {
                return Read(folder);
            }
        }

        /// <summary>Reads, changes and writes the server's state in one step.</summary>
        internal static void Update(string serverName, Action<XElement> change)
        {
            string folder = ServerFolder(serverName);
            lock (Gate)
            {
                XElement state = Read(folder);
                change(state);
                Write(folder, state);
            }
        }

        /// <summary>The state element of a database, made when asked for.</summary>
        internal static XElement DatabaseElement(XElement state, string databaseName, bool create)
        {
            XElement db = state.Elements("database").FirstOrDefault(e => string.Equals((string)e.Attribute("name"), databaseName, StringComparison.OrdinalIgnoreCase));
            if (db == null && create)
            {
                db = new XElement("database", new XAttribute("name", databaseName), new XAttribute("owner", "sa"));
                state.Add(db);
            }
            return db;
        }

        /// <summary>First child with the given element name and name attribute (any case).</summary>
        internal static XElement Named(XElement parent, string element, string name)
        {
            if (parent == null)
            {
                return null;
            }
            return parent.Elements(element).FirstOrDefault(e => string.Equals((string)e.Attribute("name"), name, StringComparison.OrdinalIgnoreCase));
        }

        private static XElement Read(string folder)
        {
            return XElement.Load(Path.Combine(folder, "state.xml"));
        }

        private static void Write(string folder, XElement state)
        {
            string path = Path.Combine(folder, "state.xml");
            string temp = path + ".tmp";
            state.Save(temp);
            if (File.Exists(path))
            {
                File.Replace(temp, path, null);
            }
            else
            {
                File.Move(temp, path);
            }
        }
    }
}
