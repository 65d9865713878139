// Stand-in for SQL Server Analysis Services (SSAS) / AMO (not Microsoft's library), written for this
// project: where the stand-in keeps its servers, so that every program of the project sees the same ones.
// One folder per server under SSAS_STANDIN_DIR (default: the temp folder's "ssas-standin"), read at each
// use; in it server.xml (the server roles), Databases/<ID>.xml (one file per database, see DatabaseXml)
// and Backup/ (where backup files with a relative path go, and relative restores are read from).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Linq;

namespace Microsoft.AnalysisServices
{
    internal static class Store
    {
        private const string DatabasesFolder = "Databases";
        private const string BackupFolder = "Backup";
        private const string RolesFile = "server.xml";

        /// <summary>The root folder, read anew at every use.</summary>
        internal static string Root
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("SSAS_STANDIN_DIR");
                return string.IsNullOrEmpty(dir) ? Path.Combine(Path.GetTempPath(), "ssas-standin") : dir;
            }
        }

        /// <summary>The server a connection string names: its "Data Source" (or "Server"), or the plain string.</summary>
        internal static string ServerNameOf(string connectionString)
        {
            string text = (connectionString ?? "").Trim();
            if (text.IndexOf('=') >= 0)
            {
                foreach (string part in text.Split(';'))
                {
                    int equals = part.IndexOf('=');
                    if (equals < 0)
                    {
                        continue;
                    }
                    string key = part.Substring(0, equals).Trim();
                    if (key.Equals("Data Source", StringComparison.OrdinalIgnoreCase)
                        || key.Equals("DataSource", StringComparison.OrdinalIgnoreCase)
                        || key.Equals("Server", StringComparison.OrdinalIgnoreCase))
                    {
                        text = part.Substring(equals + 1).Trim().Trim('"', '\'');
                        break;
                    }
                    text = "";
                }
            }
            if (text == "")
            {
                throw new ArgumentException("The connection string names no server: '" + connectionString + "'.", "connectionString");
            }
            return text;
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

        /// <summary>The server's folder, made on first use.</summary>
        internal static string ServerFolder(string serverName)
        {
            string folder = Path.Combine(Root, Encode(NormalizeServerName(serverName)));
            Directory.CreateDirectory(Path.Combine(folder, DatabasesFolder));
            Directory.CreateDirectory(Path.Combine(folder, BackupFolder));
            return folder;
        }

        /// <summary>The server's databases, one element each, in file name order.</summary>
        internal static List<XElement> DatabaseElements(string serverName)
        {
            List<XElement> elements = new List<XElement>();
            string[] files = Directory.GetFiles(Path.Combine(ServerFolder(serverName), DatabasesFolder), "*.xml");
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                elements.Add(ReadFile(file));
            }
            return elements;
        }

        /// <summary>The server's copy of a database; throws when the server has none.</summary>
        internal static XElement ReadDatabase(string serverName, string id)
        {
            return ReadFile(ExistingDatabasePath(serverName, id));
        }

        internal static void WriteDatabase(string serverName, string id, XElement database)
        {
            if (string.IsNullOrEmpty(id))
            {
                throw new InvalidOperationException("A database needs an ID before it is written to the server.");
            }
            database.Save(DatabasePath(serverName, id));
        }

        /// <summary>Records in the server's copy when the database was processed.</summary>
        internal static void MarkProcessed(string serverName, string id, DateTime time)
        {
            string path = ExistingDatabasePath(serverName, id);
            XElement database = ReadFile(path);
            database.SetAttributeValue("LastProcessed", time.ToString("o"));
            database.Save(path);
        }

        /// <summary>Copies the server's copy of a database to a backup file.</summary>
        internal static void CopyDatabaseTo(string serverName, string id, string path)
        {
            string source = ExistingDatabasePath(serverName, id);
            string folder = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(folder);
            File.Copy(source, path, true);
        }

        /// <summary>A backup file's path: as given when rooted, else in the server's Backup folder.</summary>
        internal static string BackupPath(string serverName, string file)
        {
            if (string.IsNullOrEmpty(file))
            {
                throw new ArgumentException("A backup file is needed.", "file");
            }
            if (Path.DirectorySeparatorChar == '/')
            {
                file = file.Replace('\\', '/');
            }
            return Path.IsPathRooted(file) ? file : Path.Combine(ServerFolder(serverName), BackupFolder, file);
        }

        /// <summary>The server roles' element, or null when none were written yet.</summary>
        internal static XElement ServerRoles(string serverName)
        {
            string path = Path.Combine(ServerFolder(serverName), RolesFile);
            return File.Exists(path) ? ReadFile(path) : null;
        }

        internal static void WriteServerRoles(string serverName, XElement roles)
        {
            roles.Save(Path.Combine(ServerFolder(serverName), RolesFile));
        }

        internal static XElement ReadFile(string path)
        {
            return XDocument.Load(path).Root;
        }

        private static string DatabasePath(string serverName, string id)
        {
            return Path.Combine(ServerFolder(serverName), DatabasesFolder, Encode(id) + ".xml");
        }

        private static string ExistingDatabasePath(string serverName, string id)
        {
            string path = DatabasePath(serverName, id ?? "");
            if (!File.Exists(path))
            {
                throw new InvalidOperationException("The database '" + id + "' does not exist on the server '" + serverName + "'.");
            }
            return path;
        }
    }
}
