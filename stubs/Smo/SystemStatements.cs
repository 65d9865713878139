// Stand-in for SQL Server / SMO (not Microsoft's library), written for this project: the statements
// and system procedures about things SQLite has no notion of (logins, users, roles, owners, database
// options, configuration, services, linked servers, Agent jobs, DBCC, GRANT). They change or are
// recorded in the server's state.xml; xp_msver, sp_configure, xp_servicecontrol QUERYSTATE and the
// state views (syslogins, sysservers, sysusers, msdb's categories and schedules) answer from it,
// xp_fileexist from this machine's file system.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SqlServer.Management.Smo
{
    internal partial class Executor
    {
        private static readonly string[] FixedDatabaseRoles =
        {
            "public", "db_owner", "db_accessadmin", "db_securityadmin", "db_ddladmin", "db_backupoperator",
            "db_datareader", "db_datawriter", "db_denydatareader", "db_denydatawriter"
        };

        /// <summary>Database options as ALTER DATABASE / sp_dboption name them (without '_', ' ', '.'),
        /// mapped to the DatabaseOptions names.</summary>
        private static readonly Dictionary<string, string> OptionNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "autoshrink", "AutoShrink" },
            { "autoclose", "AutoClose" },
            { "autocreatestatistics", "AutoCreateStatistics" },
            { "autoupdatestatistics", "AutoUpdateStatistics" },
            { "recursivetriggers", "RecursiveTriggersEnabled" },
            { "quotedidentifier", "QuotedIdentifiersEnabled" },
            { "dbchaining", "DatabaseOwnershipChaining" },
            { "ansinulldefault", "AnsiNullDefault" }
        };

        private static readonly Dictionary<string, string[]> ProcedureParameters = new Dictionary<string, string[]>
        {
            { "xp_msver", new[] { "@optname" } },
            { "xp_fileexist", new[] { "@filename" } },
            { "sp_configure", new[] { "@configname", "@configvalue" } },
            { "xp_servicecontrol", new[] { "@action", "@service" } },
            { "sp_changedbowner", new[] { "@loginame", "@map" } },
            { "sp_addlinkedserver", new[] { "@server", "@srvproduct", "@provider", "@datasrc", "@location", "@provstr", "@catalog" } },
            { "sp_addlinkedsrvlogin", new[] { "@rmtsrvname", "@useself", "@locallogin", "@rmtuser", "@rmtpassword" } },
            { "sp_dropserver", new[] { "@server", "@droplogins" } },
            { "sp_serveroption", new[] { "@server", "@optname", "@optvalue" } },
            { "sp_add_category", new[] { "@class", "@type", "@name" } },
            { "sp_grantdbaccess", new[] { "@loginame", "@name_in_db" } },
            { "sp_revokedbaccess", new[] { "@name_in_db" } },
            { "sp_addrolemember", new[] { "@rolename", "@membername" } },
            { "sp_droprolemember", new[] { "@rolename", "@membername" } },
            { "sp_addrole", new[] { "@rolename", "@ownername" } },
            { "sp_addlogin", new[] { "@loginame", "@passwd", "@defdb" } },
            { "sp_droplogin", new[] { "@loginame" } },
            { "sp_addsrvrolemember", new[] { "@loginame", "@rolename" } },
            { "sp_dboption", new[] { "@dbname", "@optname", "@optvalue" } },
            { "sp_update_jobschedule", new[] { "@job_id", "@job_name", "@name", "@new_name", "@enabled" } },
            { "sp_update_schedule", new[] { "@schedule_id", "@name", "@new_name", "@enabled" } },
            { "sp_add_jobstep", new[] { "@job_id", "@job_name", "@step_id", "@step_name", "@subsystem", "@command", "@database_name" } },
            { "sp_update_job", new[] { "@job_id", "@job_name", "@new_name", "@enabled" } },
            { "sp_add_jobserver", new[] { "@job_id", "@job_name", "@server_name" } },
            { "sp_start_job", new[] { "@job_name", "@job_id" } },
            { "sp_delete_job", new[] { "@job_id", "@job_name" } }
        };

        /// <summary>Logins, users, roles, databases, DBCC, GRANT, RECONFIGURE; false for anything else.</summary>
        private bool SystemStatement(string first, string second, List<Token> t)
        {
            string name = t.Count > 2 ? t[2].Value : null;
            switch (first + " " + second)
            {
                case "CREATE LOGIN":
                    int password = t.FindIndex(x => x.Is("PASSWORD"));
                    int defaultDatabase = t.FindIndex(x => x.Is("DEFAULT_DATABASE"));
                    // Any name is accepted for a Windows login, where SQL Server rejects an
                    // account that Windows does not know. Logins made here are never of the
                    // WindowsGroup type.
                    AddLogin(name, t.Any(x => x.Is("WINDOWS")) ? "WindowsUser" : "SqlLogin",
                        password > 0 ? Convert.ToString(Constant(t.GetRange(password + 2, 1))) : null, defaultDatabase > 0 ? t[defaultDatabase + 2].Value : null);
                    return true;
                case "CREATE USER":
                    int login = t.FindIndex(x => x.Is("LOGIN"));
                    AddUser(name, t.Any(x => x.Is("WITHOUT")) ? null : login > 0 ? t[login + 1].Value : name);
                    return true;
                case "CREATE ROLE":
                    AddRole(name);
                    return true;
                case "ALTER ROLE":
                    ChangeMember(name, t[5].Value, t[3].Is("ADD"));
                    return true;
                case "DROP LOGIN":
                case "DROP USER":
                case "DROP ROLE":
                    DropPrincipal(second.ToLowerInvariant(), name);
                    return true;
                case "CREATE DATABASE":
                    Database database = new Database(_connection.Server, name);
                    int collate = t.FindIndex(x => x.Is("COLLATE"));
                    // Only the name and COLLATE are read. File, filegroup and size clauses, which
                    // SQL Server applies, are passed over.
                    database.Collation = collate > 0 ? t[collate + 1].Value : null;
                    database.Create();
                    return true;
                case "DROP DATABASE":
                    foreach (List<Token> item in Split(t, 2, t.Count))
                    {
                        _connection.Server.KillDatabase(item[0].Value);
                    }
                    return true;
                case "ALTER DATABASE":
                    AlterDatabase(t);
                    return true;
            }
            switch (first)
            {
                case "DBCC":
                case "GRANT":
                case "DENY":
                case "REVOKE":
                    // These are only written to the state as text. No permission is granted,
                    // denied or revoked, and no DBCC check runs or returns messages, unlike SQL
                    // Server.
                    Record(string.Join(" ", t.Select(x => x.Text)));
                    return true;
                case "RECONFIGURE":
                    Store.Update(ServerName, state =>
                    {
                        foreach (XElement setting in state.Elements("setting"))
                        {
                            setting.SetAttributeValue("run", (string)setting.Attribute("config"));
                        }
                    });
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>The system procedures the stand-in knows; false for any other name.</summary>
        private bool SystemProcedure(string procedure, string database, List<Argument> arguments)
        {
            string[] names;
            if (!ProcedureParameters.TryGetValue(procedure, out names))
            {
                return false;
            }
            Dictionary<string, string> a = Bind(procedure, names, arguments);
            switch (procedure)
            {
                case "xp_msver":
                    _results.Tables.Add(ServerFacts.MsVer(ServerName, a["@optname"]));
                    break;
                case "xp_fileexist":
                    FileExist(a["@filename"]);
                    break;
                case "sp_configure":
                    Configure(a["@configname"], a["@configvalue"]);
                    break;
                case "xp_servicecontrol":
                    ServiceControl(a["@action"], a["@service"]);
                    break;
                case "sp_changedbowner":
                    RequireLogin(a["@loginame"]);
                    ChangeDatabase(database, db => db.SetAttributeValue("owner", a["@loginame"]));
                    break;
                case "sp_addlinkedserver":
                    ChangeState(state =>
                    {
                        if (Store.Named(state, "linkedserver", a["@server"]) != null)
                        {
                            throw new InvalidOperationException("The server '" + a["@server"] + "' already exists.");
                        }
                        state.Add(new XElement("linkedserver", new XAttribute("name", a["@server"]), new XAttribute("product", a["@srvproduct"] ?? ""),
                            new XAttribute("provider", a["@provider"] ?? ""), new XAttribute("datasrc", a["@datasrc"] ?? ""), new XAttribute("catalog", a["@catalog"] ?? "")));
                    });
                    break;
                case "sp_addlinkedsrvlogin":
                    LinkedServer(a["@rmtsrvname"], server => server.Add(new XElement("login", new XAttribute("useself", a["@useself"] ?? "true"),
                        new XAttribute("locallogin", a["@locallogin"] ?? ""), new XAttribute("rmtuser", a["@rmtuser"] ?? ""))));
                    break;
                case "sp_dropserver":
                    LinkedServer(a["@server"], server => server.Remove());
                    break;
                case "sp_serveroption":
                    LinkedServer(a["@server"], server => server.Add(new XElement("option", new XAttribute("name", a["@optname"]), new XAttribute("value", a["@optvalue"] ?? ""))));
                    break;
                case "sp_add_category":
                    ChangeState(state =>
                    {
                        // A category name that already exists is silently kept here, where msdb's
                        // sp_add_category raises an error.
                        if (Store.Named(state, "category", a["@name"]) == null)
                        {
                            state.Add(new XElement("category", new XAttribute("name", a["@name"]), new XAttribute("class", a["@class"] ?? "JOB"), new XAttribute("type", a["@type"] ?? "LOCAL")));
                        }
                    });
                    break;
                case "sp_grantdbaccess":
                    AddUser(a["@name_in_db"] ?? a["@loginame"], a["@loginame"]);
                    break;
                case "sp_revokedbaccess":
                    DropPrincipal("user", a["@name_in_db"]);
                    break;
                case "sp_addrolemember":
                case "sp_droprolemember":
                    ChangeMember(a["@rolename"], a["@membername"], procedure == "sp_addrolemember");
                    break;
                case "sp_addrole":
                    AddRole(a["@rolename"]);
                    break;
                case "sp_addlogin":
                    AddLogin(a["@loginame"], "SqlLogin", a["@passwd"], a["@defdb"]);
                    break;
                case "sp_droplogin":
                    DropPrincipal("login", a["@loginame"]);
                    break;
                case "sp_addsrvrolemember":
                    RequireLogin(a["@loginame"]);
                    ChangeState(state =>
                    {
                        XElement login = Store.Named(state, "login", a["@loginame"]);
                        // Any role name is accepted and stored in lower case. SQL Server only
                        // allows its fixed server roles here.
                        login.SetAttributeValue("roles", string.Join(",", ((string)login.Attribute("roles") ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Concat(new[] { a["@rolename"].ToLowerInvariant() }).Distinct()));
                    });
                    break;
                case "sp_dboption":
                    DbOption(a["@dbname"] ?? database, a["@optname"], a["@optvalue"]);
                    break;
                default:
                    AgentProcedure(procedure, a);
                    break;
            }
            return true;
        }

        /// <summary>Columns and rows of a system view kept in the state: syslogins, sysservers, sysusers (of the database),
        /// sys.dm_server_services (a service's account defaults to its virtual account) and msdb's syscategories, sysjobschedules and sysschedules.</summary>
        private string StateView(string view, string database, List<object[]> rows)
        {
            XElement state = Store.Load(ServerName);
            switch (view)
            {
                case "syslogins":
                    foreach (XElement login in state.Elements("login"))
                    {
                        string type = (string)login.Attribute("type");
                        // Every login shows hasaccess 1 and denylogin 0, because DENY is only
                        // recorded and never changes these values as it would in SQL Server.
                        rows.Add(new object[] { (string)login.Attribute("name"), (string)login.Attribute("name"), (string)login.Attribute("defaultDatabase") ?? "master",
                            type == "SqlLogin" ? 0 : 1, type == "WindowsGroup" ? 1 : 0, type == "WindowsUser" ? 1 : 0, ServerFacts.HasServerRole(login, "sysadmin") ? 1 : 0, 1, 0 });
                    }
                    return "name TEXT, loginname TEXT, dbname TEXT, isntname INTEGER, isntgroup INTEGER, isntuser INTEGER, sysadmin INTEGER, hasaccess INTEGER, denylogin INTEGER";
                case "sysservers":
                    string local = (string)ServerFacts.Property(ServerName, "ServerName");
                    rows.Add(new object[] { 0, local, "SQL Server", "SQLOLEDB", local, null, 1, 0 });
                    rows.AddRange(state.Elements("linkedserver").Select((s, i) => new object[] { i + 1, (string)s.Attribute("name"), (string)s.Attribute("product"),
                        (string)s.Attribute("provider"), (string)s.Attribute("datasrc") == "" ? (string)s.Attribute("name") : (string)s.Attribute("datasrc"), (string)s.Attribute("catalog"), 0, 1 }));
                    return "srvid INTEGER, srvname TEXT, srvproduct TEXT, providername TEXT, datasource TEXT, catalog TEXT, isremote INTEGER, dataaccess INTEGER";
                case "sysusers":
                    if (Store.DatabaseFile(ServerName, database) == null)
                    {
                        throw new InvalidOperationException("Database '" + database + "' does not exist. Make sure that the name is entered correctly.");
                    }
                    XElement db = Store.DatabaseElement(state, database, false);
                    string[] special = { "dbo", "guest", "INFORMATION_SCHEMA", "sys" };
                    rows.Add(new object[] { 0, "public", 0, 0, 0, 1, 0 });
                    rows.AddRange(special.Select((name, i) => new object[] { i + 1, name, i < 2 ? 1 : 0, 0, 1, 0, i == 0 ? 1 : 0 }));
                    List<XElement> users = db == null ? new List<XElement>() : db.Elements("user").ToList();
                    rows.AddRange(users.Select((u, i) => new object[] { special.Length + 1 + i, (string)u.Attribute("name"), (string)u.Attribute("login") == "" ? 0 : 1,
                        (string)Store.Named(state, "login", (string)u.Attribute("login"))?.Attribute("type") == "SqlLogin" ? 0 : 1,
                        (string)Store.Named(state, "login", (string)u.Attribute("login"))?.Attribute("type") == "SqlLogin" ? 1 : 0, 0, 1 }));
                    rows.AddRange(FixedDatabaseRoles.Skip(1).Concat(db == null ? new string[0] : db.Elements("role").Select(r => (string)r.Attribute("name")))
                        .Select((role, i) => new object[] { 16384 + i, role, 0, 0, 0, 1, 0 }));
                    return "uid INTEGER, name TEXT, islogin INTEGER, isntname INTEGER, issqluser INTEGER, issqlrole INTEGER, hasdbaccess INTEGER";
                case "syscategories":
                    string[] classes = { "JOB", "ALERT", "OPERATOR" };
                    string[] types = { "LOCAL", "MULTI-SERVER", "NONE" };
                    // Only this one built-in category exists, where msdb ships with a set of
                    // predefined categories for jobs, alerts and operators.
                    rows.Add(new object[] { 0, 1, 1, "[Uncategorized (Local)]" });
                    rows.AddRange(state.Elements("category").Select((c, i) => new object[] { 100 + i,
                        Array.IndexOf(classes, ((string)c.Attribute("class")).ToUpperInvariant()) + 1, Array.IndexOf(types, ((string)c.Attribute("type")).ToUpperInvariant()) + 1, (string)c.Attribute("name") }));
                    return "category_id INTEGER, category_class INTEGER, category_type INTEGER, name TEXT";
                case "dm_server_services":
                    foreach (XElement service in state.Elements("service"))
                    {
                        string serviceName = (string)service.Attribute("name");
                        rows.Add(new object[] { (serviceName == "SQLSERVERAGENT" ? "SQL Server Agent" : "SQL Server") + " (MSSQLSERVER)",
                            ((string)service.Attribute("state")).TrimEnd('.').ToUpperInvariant(), (string)service.Attribute("account") ?? "NT SERVICE\\" + serviceName });
                    }
                    return "servicename TEXT, status_desc TEXT, service_account TEXT";
                default:
                    int id = 0;
                    DateTime now = DateTime.Now;
                    foreach (Agent.Job job in new Agent.JobServer(_connection.Server).Jobs)
                    {
                        foreach (Agent.JobSchedule schedule in job.JobSchedules)
                        {
                            id++;
                            DateTime? next = schedule.NextRun(now);
                            rows.Add(view == "sysjobschedules"
                                ? new object[] { id, job.JobID.ToString(), next.HasValue ? AgentDate(next.Value) : 0, next.HasValue ? AgentTime(next.Value.TimeOfDay) : 0 }
                                : new object[] { id, schedule.Name, schedule.IsEnabled ? 1 : 0, (int)schedule.FrequencyTypes, schedule.FrequencyInterval, (int)schedule.FrequencySubDayTypes,
                                    schedule.FrequencySubDayInterval, (int)schedule.FrequencyRelativeIntervals, schedule.FrequencyRecurrenceFactor, AgentDate(schedule.ActiveStartDate),
                                    AgentDate(schedule.ActiveEndDate), AgentTime(schedule.ActiveStartTimeOfDay), AgentTime(schedule.ActiveEndTimeOfDay) });
                        }
                    }
                    return view == "sysjobschedules" ? "schedule_id INTEGER, job_id TEXT COLLATE NOCASE, next_run_date INTEGER, next_run_time INTEGER"
                        : "schedule_id INTEGER, name TEXT, enabled INTEGER, freq_type INTEGER, freq_interval INTEGER, freq_subday_type INTEGER, freq_subday_interval INTEGER, "
                            + "freq_relative_interval INTEGER, freq_recurrence_factor INTEGER, active_start_date INTEGER, active_end_date INTEGER, active_start_time INTEGER, active_end_time INTEGER";
            }
        }

        /// <summary>A date as msdb keeps it: yyyymmdd.</summary>
        private static int AgentDate(DateTime date)
        {
            return date.Year * 10000 + date.Month * 100 + date.Day;
        }

        /// <summary>A time of day as msdb keeps it: hhmmss.</summary>
        private static int AgentTime(TimeSpan time)
        {
            return time.Hours * 10000 + time.Minutes * 100 + time.Seconds;
        }

        /// <summary>Arguments by name or position, as text (null when not given).</summary>
        private static Dictionary<string, string> Bind(string procedure, string[] names, List<Argument> arguments)
        {
            Dictionary<string, string> bound = names.ToDictionary(n => n, n => (string)null, StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < arguments.Count; i++)
            {
                string name = arguments[i].Name ?? (i < names.Length ? names[i] : null);
                if (name == null || !bound.ContainsKey(name))
                {
                    // An unknown parameter name gets this same "too many arguments" message, where
                    // SQL Server reports that the name is not a parameter of the procedure.
                    throw new InvalidOperationException("Procedure or function '" + procedure + "' has too many arguments specified.");
                }
                bound[name] = arguments[i].IsDefault ? null : Convert.ToString(arguments[i].Value, CultureInfo.InvariantCulture);
            }
            return bound;
        }

        private void ChangeState(Action<XElement> change)
        {
            Store.Update(ServerName, change);
        }

        private void ChangeDatabase(string database, Action<XElement> change)
        {
            if (Store.DatabaseFile(ServerName, database) == null)
            {
                throw new InvalidOperationException("Database '" + database + "' does not exist. Make sure that the name is entered correctly.");
            }
            ChangeState(state => change(Store.DatabaseElement(state, database, true)));
        }

        private void Record(string text)
        {
            ChangeState(state => state.Add(new XElement("record", new XAttribute("database", _database), text)));
        }

        private void RequireLogin(string name)
        {
            if (Store.Named(Store.Load(ServerName), "login", name) == null)
            {
                throw new InvalidOperationException("'" + name + "' is not a valid login or you do not have permission.");
            }
        }

        private void AddLogin(string name, string type, string password, string defaultDatabase)
        {
            ChangeState(state =>
            {
                if (Store.Named(state, "login", name) != null)
                {
                    throw new InvalidOperationException("The server principal '" + name + "' already exists.");
                }
                XElement login = new XElement("login", new XAttribute("name", name), new XAttribute("type", type), new XAttribute("roles", ""));
                if (password != null)
                {
                    login.SetAttributeValue("password", password);
                }
                login.SetAttributeValue("defaultDatabase", defaultDatabase);
                state.Add(login);
            });
        }

        private void AddUser(string name, string login)
        {
            ChangeDatabase(_database, db =>
            {
                if (Store.Named(db, "user", name) != null || Store.Named(db, "role", name) != null)
                {
                    throw new InvalidOperationException("User, group, or role '" + name + "' already exists in the current database.");
                }
                // The login is not looked up, so a user can point at a login that does not exist.
                // SQL Server rejects CREATE USER and sp_grantdbaccess for an unknown login.
                db.Add(new XElement("user", new XAttribute("name", name), new XAttribute("login", login ?? "")));
            });
        }

        private void AddRole(string name)
        {
            ChangeDatabase(_database, db =>
            {
                if (Store.Named(db, "user", name) != null || Store.Named(db, "role", name) != null || FixedDatabaseRoles.Contains(name, StringComparer.OrdinalIgnoreCase))
                {
                    throw new InvalidOperationException("User, group, or role '" + name + "' already exists in the current database.");
                }
                db.Add(new XElement("role", new XAttribute("name", name)));
            });
        }

        private void ChangeMember(string role, string member, bool add)
        {
            ChangeDatabase(_database, db =>
            {
                if (!FixedDatabaseRoles.Contains(role, StringComparer.OrdinalIgnoreCase) && Store.Named(db, "role", role) == null)
                {
                    throw new InvalidOperationException("The role '" + role + "' does not exist in the current database.");
                }
                db.Elements("member").Where(m => string.Equals((string)m.Attribute("role"), role, StringComparison.OrdinalIgnoreCase)
                    && string.Equals((string)m.Attribute("user"), member, StringComparison.OrdinalIgnoreCase)).Remove();
                if (add)
                {
                    // The member name is not checked against the database's users or roles, where
                    // SQL Server requires the member to be a principal of the database.
                    db.Add(new XElement("member", new XAttribute("role", role), new XAttribute("user", member)));
                }
            });
        }

        private void DropPrincipal(string kind, string name)
        {
            Action<XElement> drop = parent =>
            {
                XElement principal = Store.Named(parent, kind, name);
                if (principal == null)
                {
                    throw new InvalidOperationException("Cannot drop the " + kind + " '" + name + "', because it does not exist or you do not have permission.");
                }
                // A role is dropped here even while it has members, where SQL Server refuses to
                // drop a role until it is empty.
                principal.Remove();
            };
            if (kind == "login")
            {
                ChangeState(drop);
            }
            else
            {
                ChangeDatabase(_database, drop);
            }
        }

        /// <summary>ALTER DATABASE name SET option [, option] [WITH ...] / COLLATE name; other forms are recorded.</summary>
        private void AlterDatabase(List<Token> t)
        {
            string database = t[2].Is("CURRENT") ? _database : t[2].Value;
            if (t.Count > 4 && t[3].Is("COLLATE"))
            {
                ChangeDatabase(database, db => db.SetAttributeValue("collation", t[4].Value));
                return;
            }
            if (t.Count < 5 || !t[3].Is("SET"))
            {
                ChangeDatabase(database, db => { });
                // Forms such as file changes are only recorded after the database's existence is
                // checked. Nothing about its files changes, as it would in SQL Server.
                Record(string.Join(" ", t.Select(x => x.Text)));
                return;
            }
            int end = t.FindIndex(4, x => x.Is("WITH"));
            foreach (List<Token> item in Split(t, 4, end < 0 ? t.Count : end))
            {
                string key = item[0].Text.ToUpperInvariant();
                string value = string.Join(" ", item.Skip(1).Where(x => !x.IsSymbol("=")).Select(x => x.Value));
                if (key == "SINGLE_USER" || key == "MULTI_USER" || key == "RESTRICTED_USER")
                {
                    SetDatabaseOption(database, "UserAccess", key == "SINGLE_USER" ? "Single" : key == "MULTI_USER" ? "Multiple" : "Restricted");
                }
                else if (key == "RECOVERY")
                {
                    SetDatabaseOption(database, "RecoveryModel", value.Equals("BULK_LOGGED", StringComparison.OrdinalIgnoreCase) ? "BulkLogged"
                        : CultureInfo.InvariantCulture.TextInfo.ToTitleCase(value.ToLowerInvariant()));
                }
                else if (key == "COMPATIBILITY_LEVEL")
                {
                    ChangeDatabase(database, db => db.SetAttributeValue("compatibility", "Version" + value));
                }
                else
                {
                    SetFlagOption(database, key, value);
                }
            }
        }

        private void SetFlagOption(string database, string name, string value)
        {
            string mapped;
            bool on = value.Equals("ON", StringComparison.OrdinalIgnoreCase) || value.Equals("TRUE", StringComparison.OrdinalIgnoreCase);
            if (OptionNames.TryGetValue(name.Replace("_", "").Replace(" ", "").Replace(".", ""), out mapped))
            {
                SetDatabaseOption(database, mapped, on ? "True" : "False");
            }
            else
            {
                SetDatabaseOption(database, name, value);
            }
        }

        private void SetDatabaseOption(string database, string name, string value)
        {
            ChangeDatabase(database, db => Database.SetOption(db, name, value));
        }

        /// <summary>sp_dboption 'db', 'option' [, 'value']: without a value gives OptionName, CurrentSetting.</summary>
        private void DbOption(string database, string option, string value)
        {
            bool on = value != null && (value.Equals("TRUE", StringComparison.OrdinalIgnoreCase) || value.Equals("ON", StringComparison.OrdinalIgnoreCase));
            string key = (option ?? "").Replace(" ", "").Replace("_", "").Replace(".", "").ToLowerInvariant();
            if (value != null)
            {
                if (key == "singleuser")
                {
                    SetDatabaseOption(database, "UserAccess", on ? "Single" : "Multiple");
                }
                else if (key == "trunclogonchkpt")
                {
                    SetDatabaseOption(database, "RecoveryModel", on ? "Simple" : "Full");
                }
                else
                {
                    SetFlagOption(database, option, on ? "ON" : "OFF");
                }
                return;
            }
            Database db = new Database(_connection.Server, database);
            string mapped;
            string current = key == "singleuser" ? (db.DatabaseOptions.UserAccess == DatabaseUserAccess.Single ? "True" : "False")
                : key == "trunclogonchkpt" ? (db.DatabaseOptions.RecoveryModel == RecoveryModel.Simple ? "True" : "False")
                : db.Option(OptionNames.TryGetValue(key, out mapped) ? mapped : option) ?? "False";
            DataTable table = new DataTable();
            table.Columns.Add("OptionName", typeof(string));
            table.Columns.Add("CurrentSetting", typeof(string));
            table.Rows.Add(option, current.Equals("True", StringComparison.OrdinalIgnoreCase) ? "ON" : current.Equals("False", StringComparison.OrdinalIgnoreCase) ? "OFF" : current);
            _results.Tables.Add(table);
        }

        /// <summary>sp_configure: lists options, one option, or sets one (RECONFIGURE makes it the run value).</summary>
        private void Configure(string name, string value)
        {
            // Options are matched by full name only, and advanced options such as xp_cmdshell are
            // listed and set even while "show advanced options" is 0. SQL Server hides them in
            // that case and also accepts a unique part of a name.
            List<XElement> settings = Store.Load(ServerName).Elements("setting")
                .Where(s => name == null || ((string)s.Attribute("name")).Equals(name, StringComparison.OrdinalIgnoreCase)).ToList();
            if (settings.Count == 0)
            {
                throw new InvalidOperationException("The configuration option '" + name + "' does not exist, or it may be an advanced option.");
            }
            if (value != null)
            {
                int number = int.Parse(value, CultureInfo.InvariantCulture);
                XElement setting = settings[0];
                if (number < (int)setting.Attribute("minimum") || number > (int)setting.Attribute("maximum"))
                {
                    throw new InvalidOperationException("The configuration option '" + name + "' value " + value + " is out of range.");
                }
                ChangeState(state => Store.Named(state, "setting", (string)setting.Attribute("name")).SetAttributeValue("config", number));
                return;
            }
            DataTable table = new DataTable();
            table.Columns.Add("name", typeof(string));
            table.Columns.Add("minimum", typeof(int));
            table.Columns.Add("maximum", typeof(int));
            table.Columns.Add("config_value", typeof(int));
            table.Columns.Add("run_value", typeof(int));
            foreach (XElement setting in settings)
            {
                table.Rows.Add((string)setting.Attribute("name"), (int)setting.Attribute("minimum"), (int)setting.Attribute("maximum"),
                    (int)setting.Attribute("config"), (int)setting.Attribute("run"));
            }
            _results.Tables.Add(table);
        }

        /// <summary>xp_fileexist: whether the path is a file, a folder, and whether its parent folder exists (on this machine).</summary>
        private void FileExist(string path)
        {
            string local = Path.DirectorySeparatorChar == '/' ? (path ?? "").Replace('\\', '/') : path ?? "";
            string parent = Path.GetDirectoryName(local.TrimEnd('/', '\\'));
            DataTable table = new DataTable();
            table.Columns.Add("File Exists", typeof(int));
            table.Columns.Add("File is a Directory", typeof(int));
            table.Columns.Add("Parent Directory Exists", typeof(int));
            table.Rows.Add(File.Exists(local) ? 1 : 0, Directory.Exists(local) ? 1 : 0, !string.IsNullOrEmpty(parent) && Directory.Exists(parent) ? 1 : 0);
            _results.Tables.Add(table);
        }

        /// <summary>xp_servicecontrol QUERYSTATE / START / STOP of the engine or Agent service.</summary>
        private void ServiceControl(string action, string service)
        {
            string name = (service ?? "").ToUpperInvariant();
            name = name.StartsWith("SQLAGENT", StringComparison.Ordinal) || name.StartsWith("SQLSERVERAGENT", StringComparison.Ordinal) ? "SQLSERVERAGENT"
                : name.StartsWith("MSSQL", StringComparison.Ordinal) ? "MSSQLSERVER" : name;
            switch ((action ?? "").ToUpperInvariant())
            {
                case "QUERYSTATE":
                    XElement known = Store.Named(Store.Load(ServerName), "service", name);
                    DataTable table = new DataTable();
                    table.Columns.Add("Current Service State", typeof(string));
                    table.Rows.Add(known == null ? "Stopped." : (string)known.Attribute("state"));
                    _results.Tables.Add(table);
                    break;
                case "START":
                case "STOP":
                    ChangeState(state =>
                    {
                        XElement entry = Store.Named(state, "service", name);
                        if (entry == null)
                        {
                            entry = new XElement("service", new XAttribute("name", name));
                            state.Add(entry);
                        }
                        // Only the recorded state changes. No Windows service is started or
                        // stopped as xp_cmdshell's sibling xp_servicecontrol does on SQL Server.
                        entry.SetAttributeValue("state", action.Equals("START", StringComparison.OrdinalIgnoreCase) ? "Running." : "Stopped.");
                    });
                    break;
                default:
                    throw new InvalidOperationException("xp_servicecontrol: unknown action '" + action + "'.");
            }
        }

        private void LinkedServer(string name, Action<XElement> change)
        {
            ChangeState(state =>
            {
                XElement server = Store.Named(state, "linkedserver", name);
                if (server == null)
                {
                    throw new InvalidOperationException("The server '" + name + "' does not exist. Use sp_helpserver to show available servers.");
                }
                change(server);
            });
        }

        /// <summary>msdb's Agent procedures on the jobs kept in the state.</summary>
        private void AgentProcedure(string procedure, Dictionary<string, string> a)
        {
            ChangeState(state =>
            {
                XElement job = null;
                if (procedure != "sp_update_schedule")
                {
                    job = state.Elements("job").FirstOrDefault(j => (a["@job_id"] != null && string.Equals((string)j.Attribute("id"), a["@job_id"], StringComparison.OrdinalIgnoreCase))
                        || (a["@job_name"] != null && (string)j.Attribute("name") == a["@job_name"]));
                    if (job == null)
                    {
                        throw new InvalidOperationException("The specified @job_name ('" + a["@job_name"] + "') does not exist.");
                    }
                }
                switch (procedure)
                {
                    case "sp_update_jobschedule":
                    case "sp_update_schedule":
                        IEnumerable<XElement> schedules = job != null ? job.Elements("schedule") : state.Elements("job").Elements("schedule");
                        // @schedule_id is bound but never read, so a schedule is found only by
                        // @name. SQL Server's procedures also accept the id in its place.
                        XElement schedule = schedules.FirstOrDefault(s => string.Equals((string)s.Attribute("name"), a["@name"], StringComparison.OrdinalIgnoreCase));
                        if (schedule == null)
                        {
                            throw new InvalidOperationException("The specified @name ('" + a["@name"] + "') does not exist.");
                        }
                        if (a["@enabled"] != null)
                        {
                            schedule.SetAttributeValue("enabled", a["@enabled"] != "0");
                        }
                        if (a["@new_name"] != null)
                        {
                            schedule.SetAttributeValue("name", a["@new_name"]);
                        }
                        break;
                    case "sp_add_jobstep":
                        job.Add(new XElement("step", new XAttribute("id", a["@step_id"] ?? (job.Elements("step").Count() + 1).ToString(CultureInfo.InvariantCulture)),
                            new XAttribute("name", a["@step_name"] ?? ""), new XAttribute("subsystem", a["@subsystem"] ?? "TSQL"),
                            new XAttribute("database", a["@database_name"] ?? ""), a["@command"] ?? ""));
                        break;
                    case "sp_update_job":
                        if (a["@enabled"] != null)
                        {
                            job.SetAttributeValue("enabled", a["@enabled"] != "0");
                        }
                        if (a["@new_name"] != null)
                        {
                            job.SetAttributeValue("name", a["@new_name"]);
                        }
                        break;
                    case "sp_add_jobserver":
                        job.SetAttributeValue("targetServer", a["@server_name"] ?? "(local)");
                        break;
                    case "sp_start_job":
                        // Starting a job only adds a run entry with the current local time. No
                        // step is executed, unlike SQL Server Agent, which runs the job's steps.
                        job.Add(new XElement("run", new XAttribute("step", ""), new XAttribute("started", DateTime.Now.ToString("s", CultureInfo.InvariantCulture))));
                        break;
                    case "sp_delete_job":
                        job.Remove();
                        break;
                }
            });
        }
    }
}
