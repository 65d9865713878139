// Stand-in for SQL Server / SMO (not Microsoft's library), written for this project: a database is
// one SQLite file in its server's folder; its owner, options, files, users and procedures are kept
// in the server's state.xml.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SqlServer.Management.Common;

namespace Microsoft.SqlServer.Management.Smo
{
    /// <summary>A database of a stand-in server.</summary>
    public class Database
    {
        private readonly Server _server;
        private readonly string _name;
        private readonly DatabaseOptions _options;
        private string _collation;
        private CompatibilityLevel _compatibilityLevel = CompatibilityLevel.Version90;

        /// <summary>Binds to the database of that name; Create() makes it.</summary>
        public Database(Server server, string name)
        {
            _server = server;
            _name = name;
            _options = new DatabaseOptions(this);
            XElement state = Store.DatabaseElement(Store.Load(server.Name), name, false);
            if (state != null)
            {
                _collation = (string)state.Attribute("collation");
                if (state.Attribute("compatibility") != null)
                {
                    _compatibilityLevel = (CompatibilityLevel)Enum.Parse(typeof(CompatibilityLevel), (string)state.Attribute("compatibility"));
                }
            }
        }

        internal Server Server
        {
            get { return _server; }
        }

        /// <summary>The database name.</summary>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>Normal for a database that exists.</summary>
        public DatabaseStatus Status
        {
            get { return Store.DatabaseFile(_server.Name, _name) != null ? DatabaseStatus.Normal : 0; }
        }

        /// <summary>The database options; changes are kept by Create() or Alter().</summary>
        public DatabaseOptions DatabaseOptions
        {
            get { return _options; }
        }

        /// <summary>The collation; kept by Create() or Alter().</summary>
        public string Collation
        {
            get { return _collation; }
            set { _collation = value; }
        }

        /// <summary>The compatibility level; kept by Create() or Alter().</summary>
        public CompatibilityLevel CompatibilityLevel
        {
            get { return _compatibilityLevel; }
            set { _compatibilityLevel = value; }
        }

        /// <summary>Runs a script and gives one table per result set.</summary>
        public DataSet ExecuteWithResults(string sqlCommand)
        {
            return _server.ConnectionContext.Run(_name, sqlCommand);
        }

        /// <summary>Runs a script (GO batches allowed); results are dropped.</summary>
        public void ExecuteNonQuery(string sqlCommand, ExecutionTypes executionType)
        {
            _server.ConnectionContext.Run(_name, sqlCommand);
        }

        /// <summary>The file groups with their data files.</summary>
        public List<FileGroup> FileGroups
        {
            get
            {
                List<FileGroup> groups = new List<FileGroup>();
                foreach (XElement file in Files("Data"))
                {
                    string group = (string)file.Attribute("group");
                    FileGroup fileGroup = groups.FirstOrDefault(g => string.Equals(g.Name, group, StringComparison.OrdinalIgnoreCase));
                    if (fileGroup == null)
                    {
                        fileGroup = new FileGroup(this, group);
                        groups.Add(fileGroup);
                    }
                    fileGroup.Files.Add(new DataFile(fileGroup, (string)file.Attribute("name"), (string)file.Attribute("fileName"), (bool?)file.Attribute("primary") == true));
                }
                return groups;
            }
        }

        /// <summary>True when the current login may manage access (db_accessadmin).</summary>
        public bool IsDbAccessAdmin
        {
            get { return InRole("db_accessadmin"); }
        }

        /// <summary>True when the current login is in db_backupoperator.</summary>
        public bool IsDbBackupOperator
        {
            get { return InRole("db_backupoperator"); }
        }

        /// <summary>True when the current login is in db_datareader.</summary>
        public bool IsDbDatareader
        {
            get { return InRole("db_datareader"); }
        }

        /// <summary>True when the current login is in db_datawriter.</summary>
        public bool IsDbDatawriter
        {
            get { return InRole("db_datawriter"); }
        }

        /// <summary>True when the current login is in db_ddladmin.</summary>
        public bool IsDbDdlAdmin
        {
            get { return InRole("db_ddladmin"); }
        }

        /// <summary>True when the current login is in db_denydatareader.</summary>
        public bool IsDbDenyDatareader
        {
            get { return InRole("db_denydatareader"); }
        }

        /// <summary>True when the current login is in db_denydatawriter.</summary>
        public bool IsDbDenyDatawriter
        {
            get { return InRole("db_denydatawriter"); }
        }

        /// <summary>True when the current login owns the database or is in db_owner.</summary>
        public bool IsDbOwner
        {
            get { return InRole("db_owner"); }
        }

        /// <summary>True when the current login is in db_securityadmin.</summary>
        public bool IsDbSecurityAdmin
        {
            get { return InRole("db_securityadmin"); }
        }

        /// <summary>Makes the database file and keeps owner, collation, level and options.</summary>
        public void Create()
        {
            string path = Store.NewDatabaseFile(_server.Name, _name);
            string owner = _server.ConnectionContext.CurrentLogin;
            Store.Update(_server.Name, state =>
            {
                XElement old = Store.DatabaseElement(state, _name, false);
                if (old != null)
                {
                    old.Remove();
                }
                XElement db = Store.DatabaseElement(state, _name, true);
                db.SetAttributeValue("owner", owner);
                db.Add(new XElement("file", new XAttribute("kind", "Data"), new XAttribute("group", "PRIMARY"),
                    new XAttribute("name", _name), new XAttribute("fileName", Store.ServerPath(path)), new XAttribute("primary", "true")));
                Save(db);
            });
        }

        /// <summary>Keeps the changed collation, level and options.</summary>
        public void Alter()
        {
            if (Status != DatabaseStatus.Normal)
            {
                throw new InvalidOperationException("Database '" + _name + "' does not exist.");
            }
            Store.Update(_server.Name, state => Save(Store.DatabaseElement(state, _name, true)));
        }

        private void Save(XElement db)
        {
            db.SetAttributeValue("collation", _collation);
            db.SetAttributeValue("compatibility", _compatibilityLevel.ToString());
            foreach (KeyValuePair<string, string> option in _options.Changes)
            {
                SetOption(db, option.Key, option.Value);
            }
            _options.Changes.Clear();
        }

        internal static void SetOption(XElement db, string name, string value)
        {
            XElement option = Store.Named(db, "option", name);
            if (option == null)
            {
                option = new XElement("option", new XAttribute("name", name));
                db.Add(option);
            }
            option.SetAttributeValue("value", value);
        }

        internal string Option(string name)
        {
            XElement db = Store.DatabaseElement(Store.Load(_server.Name), _name, false);
            return (string)Store.Named(db, "option", name)?.Attribute("value");
        }

        internal void AddFile(string kind, string group, string name, string fileName, double size, double growth)
        {
            Store.Update(_server.Name, state =>
            {
                XElement db = Store.DatabaseElement(state, _name, true);
                bool primary = kind == "Data" && string.Equals(group, "PRIMARY", StringComparison.OrdinalIgnoreCase)
                    && !db.Elements("file").Any(f => (bool?)f.Attribute("primary") == true);
                db.Add(new XElement("file", new XAttribute("kind", kind), new XAttribute("group", group ?? ""),
                    new XAttribute("name", name), new XAttribute("fileName", fileName ?? ""), new XAttribute("primary", primary),
                    new XAttribute("size", size.ToString(CultureInfo.InvariantCulture)), new XAttribute("growth", growth.ToString(CultureInfo.InvariantCulture))));
            });
        }

        private IEnumerable<XElement> Files(string kind)
        {
            XElement db = Store.DatabaseElement(Store.Load(_server.Name), _name, false);
            return db == null ? Enumerable.Empty<XElement>() : db.Elements("file").Where(f => (string)f.Attribute("kind") == kind).ToList();
        }

        private bool InRole(string role)
        {
            return ServerFacts.IsInDatabaseRole(_server.Name, _name, _server.ConnectionContext.CurrentLogin, role);
        }
    }

    /// <summary>Options of a database.</summary>
    public class DatabaseOptions
    {
        private readonly Database _database;
        internal readonly Dictionary<string, string> Changes = new Dictionary<string, string>();

        internal DatabaseOptions(Database database)
        {
            _database = database;
        }

        /// <summary>Single when the database was set SINGLE_USER.</summary>
        public DatabaseUserAccess UserAccess
        {
            get
            {
                string value = Get("UserAccess");
                return value == null ? DatabaseUserAccess.Multiple : (DatabaseUserAccess)Enum.Parse(typeof(DatabaseUserAccess), value);
            }
        }

        /// <summary>The recovery model.</summary>
        public RecoveryModel RecoveryModel
        {
            get { string value = Get("RecoveryModel"); return value == null ? RecoveryModel.Full : (RecoveryModel)Enum.Parse(typeof(RecoveryModel), value); }
            set { Changes["RecoveryModel"] = value.ToString(); }
        }

        /// <summary>AUTO_SHRINK.</summary>
        public bool AutoShrink
        {
            get { return Flag("AutoShrink"); }
            set { Changes["AutoShrink"] = value.ToString(); }
        }

        /// <summary>AUTO_CLOSE.</summary>
        public bool AutoClose
        {
            get { return Flag("AutoClose"); }
            set { Changes["AutoClose"] = value.ToString(); }
        }

        /// <summary>AUTO_CREATE_STATISTICS.</summary>
        public bool AutoCreateStatistics
        {
            get { return Flag("AutoCreateStatistics"); }
            set { Changes["AutoCreateStatistics"] = value.ToString(); }
        }

        /// <summary>AUTO_UPDATE_STATISTICS.</summary>
        public bool AutoUpdateStatistics
        {
            get { return Flag("AutoUpdateStatistics"); }
            set { Changes["AutoUpdateStatistics"] = value.ToString(); }
        }

        /// <summary>RECURSIVE_TRIGGERS.</summary>
        public bool RecursiveTriggersEnabled
        {
            get { return Flag("RecursiveTriggersEnabled"); }
            set { Changes["RecursiveTriggersEnabled"] = value.ToString(); }
        }

        /// <summary>QUOTED_IDENTIFIER.</summary>
        public bool QuotedIdentifiersEnabled
        {
            get { return Flag("QuotedIdentifiersEnabled"); }
            set { Changes["QuotedIdentifiersEnabled"] = value.ToString(); }
        }

        /// <summary>DB_CHAINING.</summary>
        public bool DatabaseOwnershipChaining
        {
            get { return Flag("DatabaseOwnershipChaining"); }
            set { Changes["DatabaseOwnershipChaining"] = value.ToString(); }
        }

        /// <summary>ANSI_NULL_DEFAULT.</summary>
        public bool AnsiNullDefault
        {
            get { return Flag("AnsiNullDefault"); }
            set { Changes["AnsiNullDefault"] = value.ToString(); }
        }

        private string Get(string name)
        {
            string value;
            return Changes.TryGetValue(name, out value) ? value : _database.Option(name);
        }

        private bool Flag(string name)
        {
            return string.Equals(Get(name), "True", StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>A file group of a database.</summary>
    public class FileGroup
    {
        private readonly Database _database;
        private readonly List<DataFile> _files = new List<DataFile>();

        /// <summary>Binds to the group of that name; Create() records it.</summary>
        public FileGroup(Database database, string name)
        {
            _database = database;
            Name = name;
        }

        internal string Name { get; private set; }

        internal Database Database
        {
            get { return _database; }
        }

        /// <summary>The data files of the group.</summary>
        public List<DataFile> Files
        {
            get { return _files; }
        }

        /// <summary>Records the group (a group exists once it holds a file).</summary>
        public void Create()
        {
            if (_database.Status != DatabaseStatus.Normal)
            {
                throw new InvalidOperationException("Database '" + _database.Name + "' does not exist.");
            }
        }
    }

    /// <summary>A data file of a file group (recorded; the data itself is in the SQLite file).</summary>
    public class DataFile
    {
        private readonly FileGroup _group;
        private readonly string _name;
        private readonly string _fileName;
        private readonly bool _isPrimary;

        /// <summary>Binds a data file; Create() records it.</summary>
        public DataFile(FileGroup fileGroup, string name, string fileName)
            : this(fileGroup, name, fileName, false)
        {
        }

        internal DataFile(FileGroup fileGroup, string name, string fileName, bool isPrimary)
        {
            _group = fileGroup;
            _name = name;
            _fileName = fileName;
            _isPrimary = isPrimary;
        }

        /// <summary>Size in KB.</summary>
        public double Size { get; set; }

        /// <summary>Growth.</summary>
        public double Growth { get; set; }

        /// <summary>True for the database's primary file.</summary>
        public bool IsPrimaryFile
        {
            get { return _isPrimary; }
        }

        /// <summary>The full path of the file.</summary>
        public string FileName
        {
            get { return _fileName; }
        }

        /// <summary>Records the file in the database's state.</summary>
        public void Create()
        {
            _group.Create();
            _group.Database.AddFile("Data", _group.Name, _name, _fileName, Size, Growth);
        }
    }

    /// <summary>A log file of a database (recorded only).</summary>
    public class LogFile
    {
        private readonly Database _database;
        private readonly string _name;
        private readonly string _fileName;

        /// <summary>Binds a log file; Create() records it.</summary>
        public LogFile(Database database, string name, string fileName)
        {
            _database = database;
            _name = name;
            _fileName = fileName;
        }

        /// <summary>Size in KB.</summary>
        public double Size { get; set; }

        /// <summary>Growth.</summary>
        public double Growth { get; set; }

        /// <summary>Records the file in the database's state.</summary>
        public void Create()
        {
            if (_database.Status != DatabaseStatus.Normal)
            {
                throw new InvalidOperationException("Database '" + _database.Name + "' does not exist.");
            }
            _database.AddFile("Log", null, _name, _fileName, Size, Growth);
        }
    }
}
