// Stand-in for SQL Server / SMO (not Microsoft's library), written for this project: the row locks of
// open transactions. SQLite lets one connection write a database file at a time, so a transaction
// here does not hold a SQLite transaction: each statement is written at once, and the rows it wrote
// are locked, with the statements that undo them, in the server's locks.db until commit; rollback runs
// the undo. Another connection that reads (unless it reads uncommitted) or writes a locked row waits up
// to its LOCK_TIMEOUT and then fails, as on SQL Server. The locks of a process that has ended are
// rolled back by the next statement that meets them, as the server rolls back a closed connection.
// Only a statement's own database is watched (not another one ATTACHed to it).
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.SqlServer.Management.Common;
using Mono.Data.Sqlite;

namespace Microsoft.SqlServer.Management.Smo
{
    internal static class RowLocks
    {
        [ThreadStatic]
        private static HashSet<string> _others;
        [ThreadStatic]
        private static bool _blocked;
        [ThreadStatic]
        private static bool _readsUncommitted;

        private static readonly Dictionary<string, KeyValuePair<string, List<object[]>>> Seen = new Dictionary<string, KeyValuePair<string, List<object[]>>>();
        private static readonly ConditionalWeakTable<SqliteConnection, HashSet<string>> Prepared = new ConditionalWeakTable<SqliteConnection, HashSet<string>>();
        private static readonly Regex WriteTarget = new Regex(@"^\s*(INSERT\s+(OR\s+\w+\s+)?INTO|REPLACE\s+INTO|UPDATE(\s+OR\s+\w+)?|DELETE\s+FROM)\s+(?<name>""(?:[^""]|"""")+""|\w+)(?!\s*\.|[\w""])", RegexOptions.IgnoreCase);
        private static readonly Regex Creation = new Regex(@"^\s*CREATE\s+(UNIQUE\s+)?(?<kind>TABLE|VIEW|INDEX|TRIGGER)\s+(IF\s+NOT\s+EXISTS\s+)?(?<name>""(?:[^""]|"""")+""|\w+)(?!\s*\.|[\w""])", RegexOptions.IgnoreCase);
        private const string UndoTable = "CREATE TEMP TABLE IF NOT EXISTS standin_undo (seq INTEGER PRIMARY KEY, tbl TEXT, rid INTEGER, sql TEXT)";
        private static readonly Regex SchemaChange = new Regex(@"^\s*(ALTER|DROP)\s", RegexOptions.IgnoreCase);

        /// <summary>standin_free(table, rowid): 0 (and the statement is blocked) when another transaction holds the row.</summary>
        [SqliteFunction(Name = "standin_free", Arguments = 2, FuncType = FunctionType.Scalar)]
        internal class FreeFunction : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                return Free(args);
            }
        }

        /// <summary>standin_read(table, rowid): as standin_free, but 1 for a session that reads uncommitted rows.</summary>
        [SqliteFunction(Name = "standin_read", Arguments = 2, FuncType = FunctionType.Scalar)]
        internal class ReadFunction : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                return _readsUncommitted ? 1L : Free(args);
            }
        }

        private static object Free(object[] args)
        {
            if (_others != null && _others.Contains(Key(Convert.ToString(args[0]), Convert.ToInt64(args[1]))))
            {
                _blocked = true;
                return 0L;
            }
            return 1L;
        }

        /// <summary>
        /// Runs one statement of a database: waits while it meets a row that another transaction holds, locks
        /// (in a transaction) the rows it writes, and fails with SQL Server's lock timeout message.
        /// </summary>
        internal static DataTable Run(ServerConnection connection, string database, SqliteConnection sqlite, string sql, Func<string, DataTable> run)
        {
            string owner = connection.TransactionOwner;
            string server = connection.Server.Name;
            Match write = WriteTarget.Match(sql);
            string target = write.Success ? Unquote(write.Groups["name"].Value) : null;
            Match create = Creation.Match(sql);
            bool created = owner != null && create.Success && !Exists(sqlite, Unquote(create.Groups["name"].Value));
            HashSet<string> prepared = Prepared.GetOrCreateValue(sqlite);
            bool schemaChange = SchemaChange.IsMatch(sql);
            // An ALTER or DROP in a transaction gets no undo entry, so rollback does not reverse
            // it. Only a CREATE of a table, view, index or trigger that did not exist before is
            // undone, by dropping it. SQL Server, unlike this stub, rolls back DDL such as ALTER
            // TABLE and DROP TABLE with the rest of the transaction.
            if (schemaChange)
            {
                Reset(sqlite, prepared);
            }
            Stopwatch waited = Stopwatch.StartNew();
            while (true)
            {
                HashSet<string> others = Others(server, database, owner);
                if (!schemaChange)
                {
                    foreach (string table in others.Select(k => k.Substring(0, k.IndexOf('\n'))).Distinct())
                    {
                        Prepare(sqlite, prepared, table, true);
                    }
                    if (target != null && owner != null)
                    {
                        Prepare(sqlite, prepared, target, false);
                    }
                }
                string statement = target != null && prepared.Contains("view\n" + target.ToLowerInvariant())
                    ? sql.Substring(0, write.Groups["name"].Index) + "main." + sql.Substring(write.Groups["name"].Index) : sql;
                bool guarded = others.Count > 0;
                DataTable result = null;
                _others = others;
                _blocked = false;
                _readsUncommitted = connection.ReadsUncommitted;
                if (guarded)
                {
                    Exec(sqlite, "SAVEPOINT standin_statement");
                }
                try
                {
                    result = run(statement);
                }
                catch (SqliteException) when (_blocked)
                {
                }
                catch (Exception)
                {
                    if (guarded)
                    {
                        Exec(sqlite, "ROLLBACK TO standin_statement; RELEASE standin_statement");
                    }
                    throw;
                }
                finally
                {
                    _others = null;
                }
                if (guarded)
                {
                    Exec(sqlite, (_blocked ? "ROLLBACK TO standin_statement; " : "") + "RELEASE standin_statement");
                }
                if (!_blocked)
                {
                    if (created)
                    {
                        Exec(sqlite, UndoTable + "; INSERT INTO temp.standin_undo (sql) VALUES ('DROP "
                            + create.Groups["kind"].Value.ToUpperInvariant() + " IF EXISTS main." + Executor.Quote(Unquote(create.Groups["name"].Value)).Replace("'", "''") + "')");
                    }
                    Flush(server, database, owner, sqlite, prepared.Count > 0 || created);
                    return result;
                }
                if (waited.ElapsedMilliseconds >= connection.LockTimeout)
                {
                    // SQL Server reports this same message as error 1222 in a SqlException. This
                    // stub throws an InvalidOperationException instead. The rows the statement
                    // already wrote stay in place and stay locked until End runs.
                    throw new InvalidOperationException("Lock request time out period exceeded.");
                }
                // Waiting here is a poll that re-reads the locks every 100 ms, with no deadlock
                // detection. If two transactions each wait for a row the other holds, both wait
                // until their own LOCK_TIMEOUT runs out. SQL Server instead picks one of them as
                // the deadlock victim and fails it at once with error 1205.
                Thread.Sleep(100);
            }
        }

        /// <summary>Ends a transaction: commit keeps its rows, rollback runs its undo; either frees its locks.</summary>
        internal static void End(string server, string owner, bool commit)
        {
            if (!File.Exists(RegistryPath(server)))
            {
                return;
            }
            using (SqliteConnection registry = Registry(server))
            {
                Exec(registry, "BEGIN IMMEDIATE");
                using (SqliteCommand held = new SqliteCommand("SELECT count(*) FROM undo WHERE owner = @owner", registry))
                {
                    held.Parameters.Add(new SqliteParameter("@owner", owner));
                    if (!commit && Convert.ToInt64(held.ExecuteScalar()) > 0)
                    {
                        Undo(server, registry, owner);
                    }
                }
                Exec(registry, "DELETE FROM locks WHERE owner = @owner; DELETE FROM undo WHERE owner = @owner; COMMIT", owner);
            }
        }

        /// <summary>"table\nrowid" of the rows of a database that other transactions hold; those of ended processes are rolled back first.</summary>
        private static HashSet<string> Others(string server, string database, string owner)
        {
            HashSet<string> others = new HashSet<string>();
            List<string> ended = new List<string>();
            foreach (object[] row in Locks(server).Where(r => string.Equals((string)r[0], database, StringComparison.OrdinalIgnoreCase) && (string)r[3] != owner))
            {
                if (Alive(Convert.ToInt32(row[4])))
                {
                    others.Add(Key((string)row[1], Convert.ToInt64(row[2])));
                }
                else if (!ended.Contains((string)row[3]))
                {
                    ended.Add((string)row[3]);
                }
            }
            foreach (string gone in ended)
            {
                End(server, gone, false);
            }
            return others;
        }

        /// <summary>Every lock of the server (db, tbl, rid, owner, pid), read again only when locks.db has changed.</summary>
        private static List<object[]> Locks(string server)
        {
            FileInfo file = new FileInfo(RegistryPath(server));
            if (!file.Exists)
            {
                return new List<object[]>();
            }
            string stamp = file.LastWriteTimeUtc.Ticks + ":" + file.Length;
            lock (Seen)
            {
                KeyValuePair<string, List<object[]>> seen;
                if (Seen.TryGetValue(file.FullName, out seen) && seen.Key == stamp)
                {
                    return seen.Value;
                }
            }
            List<object[]> rows = new List<object[]>();
            using (SqliteConnection registry = Registry(server))
            using (SqliteCommand command = new SqliteCommand("SELECT db, tbl, rid, owner, pid FROM locks", registry))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    rows.Add(new object[] { reader.GetString(0), reader.GetString(1), reader.GetInt64(2), reader.GetString(3), reader.GetInt64(4) });
                }
            }
            lock (Seen)
            {
                Seen[file.FullName] = new KeyValuePair<string, List<object[]>>(stamp, rows);
            }
            return rows;
        }

        /// <summary>Runs a transaction's undo, newest first, in each of its databases.</summary>
        private static void Undo(string server, SqliteConnection registry, string owner)
        {
            List<KeyValuePair<string, string>> undo = new List<KeyValuePair<string, string>>();
            using (SqliteCommand command = new SqliteCommand("SELECT db, sql FROM undo WHERE owner = @owner ORDER BY seq DESC", registry))
            {
                command.Parameters.Add(new SqliteParameter("@owner", owner));
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        undo.Add(new KeyValuePair<string, string>(reader.GetString(0), reader.GetString(1)));
                    }
                }
            }
            foreach (IGrouping<string, KeyValuePair<string, string>> database in undo.GroupBy(u => u.Key, StringComparer.OrdinalIgnoreCase))
            {
                string path = Store.DatabaseFile(server, database.Key);
                if (path == null)
                {
                    continue;
                }
                using (SqliteConnection connection = new SqliteConnection("Data Source=" + path))
                {
                    connection.Open();
                    Exec(connection, "PRAGMA busy_timeout=10000; BEGIN IMMEDIATE");
                    foreach (KeyValuePair<string, string> statement in database)
                    {
                        Exec(connection, statement.Value);
                    }
                    Exec(connection, "COMMIT");
                }
            }
        }

        /// <summary>Moves the rows the statement's triggers noted to the registry (in a transaction), else forgets them.</summary>
        private static void Flush(string server, string database, string owner, SqliteConnection sqlite, bool noted)
        {
            if (!noted)
            {
                return;
            }
            List<object[]> rows = new List<object[]>();
            using (SqliteCommand command = new SqliteCommand("SELECT tbl, rid, sql FROM temp.standin_undo ORDER BY seq", sqlite))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    rows.Add(new object[] { reader.GetValue(0), reader.GetValue(1), reader.GetString(2) });
                }
            }
            if (rows.Count == 0)
            {
                return;
            }
            Exec(sqlite, "DELETE FROM temp.standin_undo");
            if (owner == null)
            {
                return;
            }
            using (SqliteConnection registry = Registry(server))
            {
                Exec(registry, "BEGIN IMMEDIATE");
                foreach (object[] row in rows)
                {
                    using (SqliteCommand command = new SqliteCommand("INSERT INTO undo (owner, pid, db, sql) VALUES (@owner, @pid, @db, @sql); "
                        + (row[0] is string ? "INSERT OR IGNORE INTO locks (db, tbl, rid, owner, pid) VALUES (@db, @tbl, @rid, @owner, @pid)" : ""), registry))
                    {
                        command.Parameters.Add(new SqliteParameter("@owner", owner));
                        command.Parameters.Add(new SqliteParameter("@pid", Process.GetCurrentProcess().Id));
                        command.Parameters.Add(new SqliteParameter("@db", database));
                        command.Parameters.Add(new SqliteParameter("@sql", row[2]));
                        command.Parameters.Add(new SqliteParameter("@tbl", row[0]));
                        command.Parameters.Add(new SqliteParameter("@rid", row[1]));
                        command.ExecuteNonQuery();
                    }
                }
                Exec(registry, "COMMIT");
            }
        }

        /// <summary>
        /// Gives a table of the database triggers that stop at rows other transactions hold and note how to undo
        /// each change, and (for a reader that waits) a temporary view of the same name that stops there too.
        /// </summary>
        private static void Prepare(SqliteConnection sqlite, HashSet<string> prepared, string table, bool view)
        {
            string key = table.ToLowerInvariant();
            if (!prepared.Contains("table\n" + key))
            {
                prepared.Add("table\n" + key);
                Exec(sqlite, UndoTable);
                List<string> columns = new List<string>();
                using (SqliteCommand command = new SqliteCommand("SELECT name FROM pragma_table_info(@table, 'main')", sqlite))
                {
                    command.Parameters.Add(new SqliteParameter("@table", table));
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            columns.Add(reader.GetString(0));
                        }
                    }
                }
                if (columns.Count == 0)
                {
                    return;
                }
                string name = Executor.Quote(table);
                string literal = "'" + table.Replace("'", "''") + "'";
                string check = "SELECT RAISE(ABORT, 'Row locked by another transaction.') WHERE NOT standin_free(" + literal + ", old.rowid); ";
                string note = "INSERT INTO standin_undo (tbl, rid, sql) VALUES (" + literal + ", {0}.rowid, {1}); ";
                string set = string.Join(" || ', ' || ", columns.Select(c => "'" + Executor.Quote(c).Replace("'", "''") + " = ' || quote(old." + Executor.Quote(c) + ")"));
                string values = string.Join(" || ', ' || ", columns.Select(c => "quote(old." + Executor.Quote(c) + ")"));
                string main = ("main." + name).Replace("'", "''");
                Exec(sqlite, "CREATE TEMP TRIGGER " + Executor.Quote("standin_u_" + table) + " BEFORE UPDATE ON main." + name + " BEGIN " + check
                    + string.Format(note, "old", "'UPDATE " + main + " SET ' || " + set + " || ' WHERE rowid = ' || old.rowid") + "END; "
                    + "CREATE TEMP TRIGGER " + Executor.Quote("standin_d_" + table) + " BEFORE DELETE ON main." + name + " BEGIN " + check
                    + string.Format(note, "old", "'INSERT INTO " + main + " (rowid, " + string.Join(", ", columns.Select(Executor.Quote)).Replace("'", "''") + ") VALUES (' || old.rowid || ', ' || " + values + " || ')'") + "END; "
                    + "CREATE TEMP TRIGGER " + Executor.Quote("standin_i_" + table) + " AFTER INSERT ON main." + name + " BEGIN "
                    + string.Format(note, "new", "'DELETE FROM " + main + " WHERE rowid = ' || new.rowid") + "END");
            }
            if (view && !prepared.Contains("view\n" + key) && Exists(sqlite, table))
            {
                prepared.Add("view\n" + key);
                Exec(sqlite, "CREATE TEMP VIEW " + Executor.Quote(table) + " AS SELECT * FROM main." + Executor.Quote(table) + " WHERE standin_read('" + table.Replace("'", "''") + "', rowid)");
            }
        }

        /// <summary>Drops a connection's triggers and views before its schema changes; they are made again as needed.</summary>
        private static void Reset(SqliteConnection sqlite, HashSet<string> prepared)
        {
            foreach (string entry in prepared)
            {
                string table = entry.Substring(entry.IndexOf('\n') + 1);
                Exec(sqlite, entry.StartsWith("view\n", StringComparison.Ordinal)
                    ? "DROP VIEW IF EXISTS temp." + Executor.Quote(table)
                    : "DROP TRIGGER IF EXISTS temp." + Executor.Quote("standin_u_" + table) + "; DROP TRIGGER IF EXISTS temp." + Executor.Quote("standin_d_" + table) + "; DROP TRIGGER IF EXISTS temp." + Executor.Quote("standin_i_" + table));
            }
            prepared.Clear();
        }

        private static bool Exists(SqliteConnection sqlite, string name)
        {
            using (SqliteCommand command = new SqliteCommand("SELECT count(*) FROM main.sqlite_master WHERE name = @name COLLATE NOCASE", sqlite))
            {
                command.Parameters.Add(new SqliteParameter("@name", name));
                return Convert.ToInt64(command.ExecuteScalar()) > 0;
            }
        }

        private static bool Alive(int pid)
        {
            try
            {
                return pid == Process.GetCurrentProcess().Id || !Process.GetProcessById(pid).HasExited;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        private static string RegistryPath(string server)
        {
            return Path.Combine(Store.ServerFolder(server), "locks.db");
        }

        private static SqliteConnection Registry(string server)
        {
            SqliteConnection registry = new SqliteConnection("Data Source=" + RegistryPath(server));
            registry.Open();
            Exec(registry, "PRAGMA busy_timeout=10000; PRAGMA synchronous=OFF; "
                + "CREATE TABLE IF NOT EXISTS locks (db TEXT COLLATE NOCASE, tbl TEXT COLLATE NOCASE, rid INTEGER, owner TEXT, pid INTEGER, PRIMARY KEY (db, tbl, rid)); "
                + "CREATE TABLE IF NOT EXISTS undo (seq INTEGER PRIMARY KEY AUTOINCREMENT, owner TEXT, pid INTEGER, db TEXT, sql TEXT)");
            return registry;
        }

        private static string Key(string table, long rowid)
        {
            return table.ToLowerInvariant() + "\n" + rowid;
        }

        private static string Unquote(string name)
        {
            return name.StartsWith("\"", StringComparison.Ordinal) ? name.Substring(1, name.Length - 2).Replace("\"\"", "\"") : name;
        }

        private static void Exec(SqliteConnection connection, string sql, string owner = null)
        {
            using (SqliteCommand command = new SqliteCommand(sql, connection))
            {
                if (owner != null)
                {
                    command.Parameters.Add(new SqliteParameter("@owner", owner));
                }
                command.ExecuteNonQuery();
            }
        }
    }
}
