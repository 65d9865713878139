// Stand-in for SQL Server / SMO (not Microsoft's library), written for this project: what the
// stand-in server answers about itself (version, properties, configuration, roles, access), read
// from its state.xml; the first state of a new server is made here.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace Microsoft.SqlServer.Management.Smo
{
    internal static class ServerFacts
    {
        /// <summary>
        /// Configuration options a new server has: name, number, minimum, maximum, value. A new
        /// server is set up as the installer requires it (README): CLR, Ole Automation and
        /// xp_cmdshell on, Danish_Greenlandic_100_CS_AS collation.
        /// </summary>
        private static readonly object[][] Options =
        {
            new object[] { "remote access", 117, 0, 1, 1 },
            new object[] { "show advanced options", 518, 0, 1, 0 },
            new object[] { "max server memory (MB)", 1544, 16, 2147483647, 2147483647 },
            new object[] { "clr enabled", 1562, 0, 1, 1 },
            new object[] { "Agent XPs", 16384, 0, 1, 1 },
            new object[] { "Database Mail XPs", 16386, 0, 1, 0 },
            new object[] { "Ole Automation Procedures", 16388, 0, 1, 1 },
            new object[] { "xp_cmdshell", 16390, 0, 1, 1 },
            new object[] { "Ad Hoc Distributed Queries", 16391, 0, 1, 0 }
        };

        /// <summary>The password a new server gives sa ($SQLSERVER_STANDIN_SA_PASSWORD); without it, sa takes any password.</summary>
        private static readonly string SaPassword = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_SA_PASSWORD");

        internal static XElement InitialState(string serverName, string masterPath)
        {
            XElement state = new XElement("server", new XAttribute("name", serverName),
                new XAttribute("version", "10.50.1600.1"), new XAttribute("level", "RTM"),
                new XAttribute("edition", "Developer Edition (64-bit)"), new XAttribute("collation", "Danish_Greenlandic_100_CS_AS"),
                new XElement("login", new XAttribute("name", "sa"), new XAttribute("type", "SqlLogin"), new XAttribute("roles", "sysadmin"),
                    SaPassword == null ? null : new XAttribute("password", SaPassword)),
                new XElement("login", new XAttribute("name", Environment.UserDomainName + "\\" + Environment.UserName),
                    new XAttribute("type", "WindowsUser"), new XAttribute("roles", "sysadmin")),
                new XElement("service", new XAttribute("name", "MSSQLSERVER"), new XAttribute("state", "Running.")),
                new XElement("service", new XAttribute("name", "SQLSERVERAGENT"), new XAttribute("state", "Running.")),
                new XElement("database", new XAttribute("name", "master"), new XAttribute("owner", "sa"),
                    new XElement("file", new XAttribute("kind", "Data"), new XAttribute("group", "PRIMARY"),
                        new XAttribute("name", "master"), new XAttribute("fileName", masterPath), new XAttribute("primary", "true"))));
            foreach (object[] option in Options)
            {
                state.Add(new XElement("setting", new XAttribute("name", option[0]), new XAttribute("number", option[1]),
                    new XAttribute("minimum", option[2]), new XAttribute("maximum", option[3]),
                    new XAttribute("config", option[4]), new XAttribute("run", option[4])));
            }
            return state;
        }

        /// <summary>SERVERPROPERTY: null for a property the stand-in does not know.</summary>
        internal static object Property(string serverName, string property)
        {
            XElement state = Store.Load(serverName);
            string normalized = Store.NormalizeServerName(serverName);
            int slash = normalized.IndexOf('\\');
            switch ((property ?? "").ToUpperInvariant())
            {
                case "PRODUCTVERSION":
                    return (string)state.Attribute("version");
                case "PRODUCTLEVEL":
                    return (string)state.Attribute("level");
                case "EDITION":
                    return (string)state.Attribute("edition");
                case "ENGINEEDITION":
                    return 3;
                case "COLLATION":
                    return (string)state.Attribute("collation");
                // Unlike SQL Server, which reports the computer it runs on, the stub takes
                // MachineName, ServerName and InstanceName from the server name it was asked with.
                // That name is upper-cased, and ".", "(local)" and "localhost" are put in as this
                // machine's name.
                case "MACHINENAME":
                    return slash < 0 ? normalized : normalized.Substring(0, slash);
                case "SERVERNAME":
                    return normalized;
                case "INSTANCENAME":
                    return slash < 0 ? null : normalized.Substring(slash + 1);
                // These are fixed answers here, while SQL Server reports how the instance is
                // actually set up. Mixed-mode logins, not clustered, not single-user, and no
                // full-text are always reported.
                case "ISINTEGRATEDSECURITYONLY":
                case "ISCLUSTERED":
                case "ISSINGLEUSER":
                case "ISFULLTEXTINSTALLED":
                    return 0;
                case "LICENSETYPE":
                    return "DISABLED";
                case "INSTANCEDEFAULTDATAPATH":
                case "INSTANCEDEFAULTLOGPATH":
                    return Store.ServerPath(Store.ServerFolder(serverName) + Path.DirectorySeparatorChar);
                default:
                    return null;
            }
        }

        /// <summary>@@VERSION.</summary>
        internal static string VersionText(string serverName)
        {
            return "Microsoft SQL Server " + Property(serverName, "ProductVersion") + " (" + Property(serverName, "ProductLevel") + ") - "
                + Property(serverName, "Edition") + " (stand-in on SQLite) on " + Environment.OSVersion;
        }

        /// <summary>xp_msver rows (all, or the one named).</summary>
        internal static DataTable MsVer(string serverName, string name)
        {
            string[] version = ((string)Property(serverName, "ProductVersion")).Split('.');
            CultureInfo culture = CultureInfo.CurrentCulture;
            // There are fewer rows than SQL Server's xp_msver gives, and the numbering keeps gaps
            // where rows are missing. Language comes from this process's current culture, and
            // Platform and ProcessorType come from the host that runs the stub, not from a SQL
            // Server install.
            object[][] rows =
            {
                new object[] { 1, "ProductName", null, "Microsoft SQL Server" },
                new object[] { 2, "ProductVersion", int.Parse(version[0]) * 65536 + int.Parse(version[1]), Property(serverName, "ProductVersion") },
                new object[] { 3, "Language", culture.LCID, culture.EnglishName },
                new object[] { 4, "Platform", null, RuntimeInformation.OSDescription },
                new object[] { 15, "WindowsVersion", null, Environment.OSVersion.Version + " (" + Environment.OSVersion + ")" },
                new object[] { 16, "ProcessorCount", Environment.ProcessorCount, Environment.ProcessorCount.ToString(CultureInfo.InvariantCulture) },
                new object[] { 18, "ProcessorType", null, RuntimeInformation.OSArchitecture.ToString() },
                new object[] { 19, "PhysicalMemory", PhysicalMemoryMB(), PhysicalMemoryMB() + " MB" }
            };
            DataTable table = new DataTable();
            table.Columns.Add("Index", typeof(int));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Internal_Value", typeof(int));
            table.Columns.Add("Character_Value", typeof(string));
            foreach (object[] row in rows)
            {
                if (name == null || string.Equals(name, (string)row[1], StringComparison.OrdinalIgnoreCase))
                {
                    table.Rows.Add(row[0], row[1], row[2] ?? DBNull.Value, row[3]);
                }
            }
            return table;
        }

        private static int PhysicalMemoryMB()
        {
            const string MemInfo = "/proc/meminfo";
            if (File.Exists(MemInfo))
            {
                string line = File.ReadAllLines(MemInfo).FirstOrDefault(l => l.StartsWith("MemTotal:", StringComparison.Ordinal));
                if (line != null)
                {
                    return (int)(long.Parse(line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[1], CultureInfo.InvariantCulture) / 1024);
                }
            }
            // Without /proc/meminfo, as on Windows, or without a MemTotal line, PhysicalMemory is
            // 0, where SQL Server reports the machine's memory.
            return 0;
        }

        /// <summary>True when the login element is in the fixed server role; sysadmin is in every role.</summary>
        internal static bool HasServerRole(XElement login, string role)
        {
            string[] roles = ((string)login.Attribute("roles") ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            return roles.Any(r => r.Equals("sysadmin", StringComparison.OrdinalIgnoreCase) || r.Equals(role, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>True when the login is sysadmin, or owns the database and the role is not a deny role,
        /// or its user in the database is a member of the role (db_owner members of every non-deny role).</summary>
        internal static bool IsInDatabaseRole(string serverName, string database, string loginName, string role)
        {
            XElement state = Store.Load(serverName);
            bool deny = role.StartsWith("db_deny", StringComparison.OrdinalIgnoreCase);
            XElement login = Store.Named(state, "login", loginName);
            XElement db = Store.DatabaseElement(state, database, false);
            if (db == null || login == null)
            {
                return false;
            }
            if (!deny && (HasServerRole(login, "sysadmin") || string.Equals((string)db.Attribute("owner"), loginName, StringComparison.OrdinalIgnoreCase)))
            {
                return true;
            }
            XElement user = db.Elements("user").FirstOrDefault(u => string.Equals((string)u.Attribute("login"), loginName, StringComparison.OrdinalIgnoreCase));
            if (user == null)
            {
                return false;
            }
            IEnumerable<string> memberships = db.Elements("member")
                .Where(m => string.Equals((string)m.Attribute("user"), (string)user.Attribute("name"), StringComparison.OrdinalIgnoreCase))
                .Select(m => (string)m.Attribute("role"));
            return memberships.Any(r => r.Equals(role, StringComparison.OrdinalIgnoreCase) || (!deny && r.Equals("db_owner", StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>HAS_DBACCESS: null for no such database, 1 when the login may use it, else 0.</summary>
        internal static object HasDbAccess(string serverName, string database, string loginName)
        {
            if (Store.DatabaseFile(serverName, database) == null)
            {
                return null;
            }
            XElement state = Store.Load(serverName);
            XElement login = Store.Named(state, "login", loginName);
            XElement db = Store.DatabaseElement(state, database, false);
            bool access = login != null && (HasServerRole(login, "sysadmin")
                || (db != null && (string.Equals((string)db.Attribute("owner"), loginName, StringComparison.OrdinalIgnoreCase)
                    || db.Elements("user").Any(u => string.Equals((string)u.Attribute("login"), loginName, StringComparison.OrdinalIgnoreCase)))));
            return access ? 1 : 0;
        }
    }
}
