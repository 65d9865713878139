// Stand-in for SQL Server / SMO (not Microsoft's library), written for this project: turns the
// T-SQL forms the project uses into SQLite's: [names], db.dbo.name (another database ATTACHed),
// #temp tables, N'...', TOP n, ISNULL, LEN, CONVERT, GETDATE(), NEWID(), SCOPE_IDENTITY(), @@ variables,
// LEFT, RIGHT, SUBSTRING, ERROR_MESSAGE(), table variables, string "+" (by the declared types of literals,
// variables and columns), IDENTITY columns and CREATE TABLE / INDEX noise; OBJECT_ID, HAS_DBACCESS,
// SERVERPROPERTY, DB_NAME, DATABASEPROPERTYEX (collation) and OBJECTPROPERTY are answered from the stand-in's state, sysobjects /
// sysdatabases / syscurconfigs / sys.databases / sys.configurations / sys.indexes and the state views (syslogins,
// sysservers, sysusers, msdb's syscategories, sysjobschedules, sysschedules) are filled as temporary
// tables; msdb.dbo.agent_datetime is computed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Mono.Data.Sqlite;

namespace Microsoft.SqlServer.Management.Smo
{
    /// <summary>
    /// Translates tokenized T-SQL into SQLite SQL in one pass: TranslateInto emits each token,
    /// TranslateWord rewrites keywords, functions and dotted names, and MapName points names at
    /// main, an ATTACHed database or a temp table. A TOP value is kept for its parenthesis depth
    /// and written out as LIMIT when that level closes. Each variable used becomes a named
    /// parameter stored on the Translation. Catalog views and functions such as OBJECT_ID are
    /// answered from the SQLite schema and the stored server state, not from a SQL Server catalog.
    /// </summary>
    internal class Translation
    {
        internal string Sql;
        internal List<Token> Tokens;
        internal Dictionary<string, string> ColumnTypes;
        internal Dictionary<string, object> Parameters = new Dictionary<string, object>(StringComparer.Ordinal);
    }

    internal partial class Executor
    {
        private const string Now = "(strftime('%Y-%m-%d %H:%M:%f','now','localtime'))";
        private const string NewId = "(lower(hex(randomblob(4))||'-'||hex(randomblob(2))||'-4'||substr(hex(randomblob(2)),2)||'-'"
            + "||substr('89ab',1+(abs(random())%4),1)||substr(hex(randomblob(2)),2)||'-'||hex(randomblob(6))))";

        private static readonly string[] TableHints = { "NOLOCK", "ROWLOCK", "UPDLOCK", "HOLDLOCK", "READPAST", "TABLOCK", "TABLOCKX", "PAGLOCK", "XLOCK", "READUNCOMMITTED", "READCOMMITTED", "SERIALIZABLE", "INDEX" };

        private Translation Translate(List<Token> tokens)
        {
            Translation result = new Translation { Tokens = tokens };
            result.Sql = TranslateInto(tokens, result);
            return result;
        }

        private string TranslateInto(List<Token> tokens, Translation result)
        {
            List<Token> t = tokens.Count > 1 && tokens[0].Is("CREATE") && tokens[1].Is("TABLE") ? RewriteCreateTable(tokens) : tokens;
            bool create = t.Count > 0 && t[0].Is("CREATE");
            StringBuilder sql = new StringBuilder();
            Dictionary<int, string> limits = new Dictionary<int, string>();
            int depth = 0;
            string limit;
            for (int i = 0; i < t.Count; i++)
            {
                Token token = t[i];
                string text;
                switch (token.Kind)
                {
                    case TokenKind.String:
                        text = Literal(token.Value);
                        break;
                    case TokenKind.Number:
                        text = token.Text;
                        break;
                    case TokenKind.Variable:
                        Variable variable = Lookup(token.Text);
                        if (variable.Type == "TABLE")
                        {
                            text = "temp." + Quote((string)variable.Value);
                            break;
                        }
                        result.Parameters[token.Text] = variable.Value;
                        text = token.Text;
                        break;
                    case TokenKind.SystemVariable:
                        text = SystemVariable(token.Text);
                        break;
                    case TokenKind.Symbol:
                        text = token.Text;
                        if (text == "(" && i + 2 < t.Count && t[i + 1].Is("MAX") && t[i + 2].IsSymbol(")"))
                        {
                            i += 2;
                            text = null;
                        }
                        else if (text == "(")
                        {
                            depth++;
                        }
                        else if (text == ")")
                        {
                            if (limits.TryGetValue(depth, out limit))
                            {
                                text = "LIMIT " + limit + " )";
                                limits.Remove(depth);
                            }
                            depth--;
                        }
                        else if (text == "+" && (IsTextOperand(t, i - 1, true, result) || IsTextOperand(t, i + 1, false, result)))
                        {
                            text = "||";
                        }
                        break;
                    default:
                        text = TranslateWord(t, ref i, depth, limits, create, result);
                        break;
                }
                if (text != null)
                {
                    sql.Append(text).Append(' ');
                }
            }
            if (limits.TryGetValue(0, out limit))
            {
                sql.Append("LIMIT ").Append(limit);
            }
            return sql.ToString().Trim();
        }

        private string TranslateWord(List<Token> t, ref int i, int depth, Dictionary<int, string> limits, bool create, Translation result)
        {
            Token token = t[i];
            Token next = i + 1 < t.Count ? t[i + 1] : null;
            bool call = next != null && next.IsSymbol("(");
            string word = token.Kind == TokenKind.Word ? token.Text.ToUpperInvariant() : "";
            switch (word)
            {
                case "TOP":
                    int end = call ? Closing(t, i + 1) : i + 1;
                    List<Token> count = call ? t.GetRange(i + 2, end - i - 2) : new List<Token> { next };
                    i = end;
                    // TOP n PERCENT is dropped entirely here, so every row comes back, unlike SQL
                    // Server, which returns only that percentage of the rows.
                    if (i + 1 < t.Count && t[i + 1].Is("PERCENT"))
                    {
                        i++;
                        return null;
                    }
                    limits[depth] = TranslateInto(count, result);
                    return null;
                case "ISNULL":
                    return call ? "IFNULL" : token.Text;
                case "LEN":
                    // LENGTH counts trailing spaces, unlike SQL Server's LEN, which ignores them.
                    return call ? "LENGTH" : token.Text;
                case "GETDATE":
                case "NEWID":
                case "SCOPE_IDENTITY":
                case "ERROR_MESSAGE":
                    if (call && Closing(t, i + 1) == i + 2)
                    {
                        i += 2;
                        return word == "GETDATE" ? Now : word == "NEWID" ? NewId : word == "ERROR_MESSAGE" ? Literal(_errorMessage) : "last_insert_rowid()";
                    }
                    break;
                case "LEFT":
                case "RIGHT":
                case "SUBSTRING":
                    if (call)
                    {
                        int close = Closing(t, i + 1);
                        List<string> items = Split(t, i + 2, close).Select(a => TranslateInto(a, result)).ToList();
                        i = close;
                        return word == "SUBSTRING" ? "substr(" + string.Join(", ", items) + ")"
                            : "substr(" + items[0] + ", " + (word == "LEFT" ? "1, " + items[1] : "-(" + items[1] + ")") + ")";
                    }
                    break;
                case "OBJECT_ID":
                case "HAS_DBACCESS":
                case "SERVERPROPERTY":
                case "DB_NAME":
                case "DATABASEPROPERTYEX":
                    if (call)
                    {
                        int close = Closing(t, i + 1);
                        List<object> arguments = Split(t, i + 2, close).Select(Constant).ToList();
                        i = close;
                        return Literal(Function(word, arguments));
                    }
                    break;
                case "CONVERT":
                    if (call)
                    {
                        int close = Closing(t, i + 1);
                        List<List<Token>> items = Split(t, i + 2, close);
                        i = close;
                        // The optional third CONVERT argument, the style, is ignored here, unlike
                        // SQL Server, which uses it to format dates and numbers.
                        return "CAST(" + TranslateInto(items[1], result) + " AS " + TranslateInto(items[0], result) + ")";
                    }
                    break;
                case "OBJECTPROPERTY":
                    if (call)
                    {
                        int close = Closing(t, i + 1);
                        List<List<Token>> items = Split(t, i + 2, close);
                        // Only IsProcedure, IsUserTable, IsTable, IsView and IsTrigger are known,
                        // and only objects of the current database are checked; any other property
                        // gives NULL here.
                        string type = ObjectPropertyType(Convert.ToString(Constant(items[1])));
                        i = close;
                        if (type == null)
                        {
                            return "NULL";
                        }
                        string ids = string.Join(",", Objects(_database).Where(o => o.Value == type).Select(o => ObjectId(_database, o.Key).ToString(CultureInfo.InvariantCulture)));
                        return "((" + TranslateInto(items[0], result) + ") IN (" + ids + "))";
                    }
                    break;
                case "CLUSTERED":
                case "NONCLUSTERED":
                    return null;
                case "COLLATE":
                    // A COLLATE naming anything but SQLite's NOCASE, BINARY or RTRIM is dropped
                    // with its name, so the column's own or the default collation applies instead
                    // of the SQL Server collation asked for.
                    if (next != null && !next.Is("NOCASE", "BINARY", "RTRIM"))
                    {
                        i++;
                        return null;
                    }
                    break;
                case "ON":
                    if (create && next != null && next.IsName && next.Value.Equals("PRIMARY", StringComparison.OrdinalIgnoreCase)
                        && !(i + 2 < t.Count && t[i + 2].Is("KEY")))
                    {
                        i++;
                        return null;
                    }
                    break;
                case "TEXTIMAGE_ON":
                    i++;
                    return null;
                case "WITH":
                    // Table hints and CREATE options inside WITH (...) are removed and have no
                    // effect here.
                    if (call && (create || (i + 2 < t.Count && t[i + 2].Is(TableHints))))
                    {
                        i = Closing(t, i + 1);
                        return null;
                    }
                    break;
                case "TRUNCATE":
                    if (next != null && next.Is("TABLE"))
                    {
                        i++;
                        // DELETE FROM keeps the AUTOINCREMENT counter, unlike SQL Server's
                        // TRUNCATE TABLE, which resets the IDENTITY seed.
                        return "DELETE FROM";
                    }
                    break;
                case "INSERT":
                    return i == 0 && next != null && !next.Is("INTO") ? "INSERT INTO" : token.Text;
                case "DELETE":
                    return i == 0 && next != null && next.IsName && !next.Is("FROM") ? "DELETE FROM" : token.Text;
            }
            List<Token> parts = NameParts(t, ref i);
            if (i < t.Count && t[i].IsSymbol("(") && parts[parts.Count - 1].Is("agent_datetime"))
            {
                // msdb.dbo.agent_datetime(yyyymmdd, hhmmss): the date and time as the stand-in writes a datetime.
                int close = Closing(t, i);
                List<string> items = Split(t, i + 1, close).Select(a => "(" + TranslateInto(a, result) + ")").ToList();
                i = close;
                return "printf('%04d-%02d-%02d %02d:%02d:%02d.000', " + items[0] + " / 10000, " + items[0] + " / 100 % 100, " + items[0] + " % 100, "
                    + items[1] + " / 10000, " + items[1] + " / 100 % 100, " + items[1] + " % 100)";
            }
            i--;
            return MapName(parts);
        }

        /// <summary>The parts of a dotted name starting at i (null for the empty part of "a..b").</summary>
        private static List<Token> NameParts(List<Token> t, ref int i)
        {
            List<Token> parts = new List<Token>();
            while (true)
            {
                if (i < t.Count && t[i].IsName)
                {
                    parts.Add(t[i++]);
                }
                else
                {
                    parts.Add(null);
                }
                if (i + 1 < t.Count && t[i].IsSymbol(".") && (t[i + 1].IsName || t[i + 1].IsSymbol(".")))
                {
                    i++;
                    continue;
                }
                return parts;
            }
        }

        /// <summary>db.dbo.name: the name in the current database, or in another one ATTACHed; dbo.name: the name.</summary>
        private string MapName(List<Token> parts)
        {
            int n = parts.Count;
            string schema = n >= 2 && parts[n - 2] != null ? parts[n - 2].Value : null;
            string view = SystemView(parts[n - 1].Value, schema);
            if (n == 4)
            {
                if (parts[0] == null || Store.NormalizeServerName(parts[0].Value) != Store.NormalizeServerName(ServerName))
                {
                    // Four-part names work only against this server itself; any other server
                    // throws here, where SQL Server would query a linked server.
                    throw new NotSupportedException("The SQL Server stand-in has no linked servers to query: " + parts[0].Value + ".");
                }
                parts.RemoveAt(0);
                n = 3;
            }
            string database = n == 3 && parts[0] != null ? parts[0].Value : _database;
            if (view != null && (n == 1 || n == 3 || string.Equals(schema, "dbo", StringComparison.OrdinalIgnoreCase) || string.Equals(schema, "sys", StringComparison.OrdinalIgnoreCase)))
            {
                return Materialize(view, database);
            }
            if (n == 3)
            {
                return string.Equals(database, _database, StringComparison.OrdinalIgnoreCase) ? Emit(parts[2]) : Quote(Attach(database)) + "." + Emit(parts[2]);
            }
            if (n == 1 && parts[0].Value.StartsWith("#", StringComparison.Ordinal))
            {
                return "temp." + Quote(parts[0].Value);
            }
            if (n == 2 && string.Equals(schema, "dbo", StringComparison.OrdinalIgnoreCase))
            {
                return Emit(parts[1]);
            }
            return string.Join(".", parts.Select(Emit));
        }

        private static string SystemView(string name, string schema)
        {
            string upper = name.ToUpperInvariant();
            bool sys = string.Equals(schema, "sys", StringComparison.OrdinalIgnoreCase);
            if (upper == "SYSOBJECTS" || (sys && upper == "OBJECTS"))
            {
                return "sysobjects";
            }
            if (upper == "SYSDATABASES" || (sys && upper == "DATABASES"))
            {
                return "sysdatabases";
            }
            if (new[] { "SYSCURCONFIGS", "SYSLOGINS", "SYSSERVERS", "SYSUSERS", "SYSCATEGORIES", "SYSJOBSCHEDULES", "SYSSCHEDULES" }.Contains(upper))
            {
                return name.ToLowerInvariant();
            }
            if (sys && upper == "INDEXES")
            {
                return "indexes";
            }
            if (sys && upper == "DM_SERVER_SERVICES")
            {
                return "dm_server_services";
            }
            return sys && upper == "CONFIGURATIONS" ? "configurations" : null;
        }

        private static string Emit(Token part)
        {
            return part == null ? "" : part.Kind == TokenKind.Identifier ? Quote(part.Value) : part.Text;
        }

        internal static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        private static readonly string[] TextFunctions = { "REPLACE", "LEFT", "RIGHT", "SUBSTRING", "UPPER", "LOWER", "LTRIM", "RTRIM", "DB_NAME", "CAST", "CONVERT" };

        /// <summary>True when the operand of "+" that ends (before) or starts (after) at i is character data: a string
        /// literal, a variable or column declared with a character type, or a string function / cast to a character type.</summary>
        private bool IsTextOperand(List<Token> t, int i, bool before, Translation result)
        {
            if (i < 0 || i >= t.Count)
            {
                return false;
            }
            Token token = t[i];
            Variable variable;
            if (token.Kind == TokenKind.String)
            {
                return true;
            }
            if (token.Kind == TokenKind.Variable)
            {
                return _variables.TryGetValue(token.Text, out variable) && IsTextType(variable.Type);
            }
            int open = !before && token.IsName && i + 1 < t.Count && t[i + 1].IsSymbol("(") ? i + 1 : -1;
            for (int o = i, depth = 0; before && token.IsSymbol(")") && o >= 0 && open < 0; o--)
            {
                depth += t[o].IsSymbol(")") ? 1 : t[o].IsSymbol("(") ? -1 : 0;
                open = depth == 0 ? o : -1;
            }
            if (open > 0 && t[open - 1].Is(TextFunctions))
            {
                int target = t[open - 1].Is("CONVERT") ? open + 1 : t.FindLastIndex(Closing(t, open), x => x.Is("AS")) + 1;
                return !t[open - 1].Is("CAST", "CONVERT") || IsTextType(t[target].Value);
            }
            if (open >= 0 || !token.IsName || (i + 1 < t.Count && t[i + 1].IsSymbol(".")))
            {
                return false;
            }
            if (result.ColumnTypes == null)
            {
                result.ColumnTypes = ColumnTypes(result.Tokens);
            }
            string type;
            return result.ColumnTypes.TryGetValue(token.Value, out type) && IsTextType(type);
        }

        private static bool IsTextType(string type)
        {
            string upper = (type ?? "").ToUpperInvariant();
            return upper.Contains("CHAR") || upper.Contains("TEXT") || upper == "SYSNAME";
        }

        /// <summary>Declared types of the columns of the tables the statement reads or writes (after FROM, JOIN, UPDATE, INTO).</summary>
        private Dictionary<string, string> ColumnTypes(List<Token> t)
        {
            Dictionary<string, string> types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i + 1 < t.Count; i++)
            {
                if (!t[i].Is("FROM", "JOIN", "UPDATE", "INTO") || !(t[i + 1].IsName || t[i + 1].Kind == TokenKind.Variable))
                {
                    continue;
                }
                int position = i + 1;
                string table = t[position].Kind == TokenKind.Variable ? TranslateInto(t.GetRange(position, 1), new Translation()) : MapName(NameParts(t, ref position));
                try
                {
                    using (SqliteCommand command = new SqliteCommand("SELECT * FROM " + table + " LIMIT 0", Connection))
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        for (int column = 0; column < reader.FieldCount; column++)
                        {
                            types[reader.GetName(column)] = reader.GetDataTypeName(column);
                        }
                    }
                }
                catch (SqliteException)
                {
                    // Not there (yet), e.g. the target of SELECT ... INTO: its statement says so itself.
                }
            }
            return types;
        }

        private Variable Lookup(string name)
        {
            Variable variable;
            if (!_variables.TryGetValue(name, out variable))
            {
                throw new InvalidOperationException("Must declare the scalar variable \"" + name + "\".");
            }
            return variable;
        }

        private string SystemVariable(string name)
        {
            string setting;
            switch (name.ToUpperInvariant())
            {
                case "@@TRANCOUNT":
                    return _connection.TranCount.ToString(CultureInfo.InvariantCulture);
                case "@@VERSION":
                    return Literal(ServerFacts.VersionText(ServerName));
                case "@@SERVERNAME":
                    return Literal(ServerFacts.Property(ServerName, "ServerName"));
                case "@@SERVICENAME":
                    return Literal(ServerFacts.Property(ServerName, "InstanceName") ?? "MSSQLSERVER");
                case "@@IDENTITY":
                    return "last_insert_rowid()";
                case "@@ROWCOUNT":
                    // changes() counts only rows changed by the last INSERT, UPDATE or DELETE,
                    // unlike SQL Server's @@ROWCOUNT, which also counts rows a SELECT returned.
                    return "changes()";
                case "@@LOCK_TIMEOUT":
                    return _connection.Settings.TryGetValue("LOCK_TIMEOUT", out setting) ? setting : "-1";
                default:
                    throw new NotSupportedException("The SQL Server stand-in does not know " + name + ".");
            }
        }

        /// <summary>Value of a function argument: a literal, a variable or an expression.</summary>
        private object Constant(List<Token> argument)
        {
            if (argument.Count == 1 && argument[0].Kind == TokenKind.String)
            {
                return argument[0].Value;
            }
            if (argument.Count == 1 && argument[0].Kind == TokenKind.Variable)
            {
                return Lookup(argument[0].Text).Value;
            }
            return Scalar(argument);
        }

        private object Function(string function, List<object> arguments)
        {
            string first = arguments.Count > 0 ? Convert.ToString(arguments[0], CultureInfo.InvariantCulture) : null;
            switch (function)
            {
                case "HAS_DBACCESS":
                    return ServerFacts.HasDbAccess(ServerName, first, _connection.CurrentLogin);
                case "SERVERPROPERTY":
                    return ServerFacts.Property(ServerName, first);
                case "DB_NAME":
                    // DB_NAME with an argument gives null here, unlike SQL Server, which returns
                    // the name of the database with that id.
                    return arguments.Count == 0 ? _database : null;
                case "DATABASEPROPERTYEX":
                    // Collation alone: the database's own, else the server's.
                    XElement state = Store.Load(ServerName);
                    XElement db = Store.DatabaseElement(state, first, false);
                    // Only the Collation property is answered; any other property gives null here,
                    // where SQL Server returns its value.
                    return string.Equals(Convert.ToString(arguments[1]), "Collation", StringComparison.OrdinalIgnoreCase) && db != null
                        ? (string)db.Attribute("collation") ?? (string)state.Attribute("collation") : null;
                default:
                    return ObjectIdOf(first, arguments.Count > 1 ? Convert.ToString(arguments[1]) : null);
            }
        }

        /// <summary>OBJECT_ID: the id of a table, view, trigger or procedure, or null.</summary>
        private object ObjectIdOf(string name, string type)
        {
            if (name == null)
            {
                return null;
            }
            int i = 0;
            List<string> parts = ReadName(TSql.Tokenize(name), ref i);
            string objectName = parts[parts.Count - 1];
            string database = parts.Count >= 3 && parts[parts.Count - 3] != "" ? parts[parts.Count - 3] : _database;
            // A #temp name always gives null here, even written as tempdb..#name, which SQL Server
            // resolves.
            if (objectName.StartsWith("#", StringComparison.Ordinal) || Store.DatabaseFile(ServerName, database) == null)
            {
                return null;
            }
            KeyValuePair<string, string> found = Objects(database).FirstOrDefault(o => o.Key.Equals(objectName, StringComparison.OrdinalIgnoreCase)
                && (type == null || o.Value == type.Trim().ToUpperInvariant()));
            return found.Key == null ? null : (object)ObjectId(database, found.Key);
        }

        private static string ObjectPropertyType(string property)
        {
            switch ((property ?? "").ToUpperInvariant())
            {
                case "ISPROCEDURE":
                    return "P";
                case "ISUSERTABLE":
                case "ISTABLE":
                    return "U";
                case "ISVIEW":
                    return "V";
                case "ISTRIGGER":
                    return "TR";
                default:
                    return null;
            }
        }

        /// <summary>Objects of a database: name and sysobjects xtype (U, V, TR from SQLite; P from the state).</summary>
        private List<KeyValuePair<string, string>> Objects(string database)
        {
            List<KeyValuePair<string, string>> objects = new List<KeyValuePair<string, string>>();
            string schema = Quote(Attach(database));
            using (SqliteCommand command = new SqliteCommand("SELECT name, type FROM " + schema + ".sqlite_master WHERE type IN ('table','view','trigger') AND name NOT LIKE 'sqlite%'", Connection))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    string type = reader.GetString(1);
                    objects.Add(new KeyValuePair<string, string>(reader.GetString(0), type == "table" ? "U" : type == "view" ? "V" : "TR"));
                }
            }
            XElement db = Store.DatabaseElement(Store.Load(ServerName), database, false);
            if (db != null)
            {
                objects.AddRange(db.Elements("procedure").Select(p => new KeyValuePair<string, string>((string)p.Attribute("name"), "P")));
            }
            return objects;
        }

        /// <summary>A stable positive id from the database and object name (FNV-1a).</summary>
        private static int ObjectId(string database, string name)
        {
            uint hash = 2166136261;
            foreach (char c in (database + "." + name).ToLowerInvariant())
            {
                hash = (hash ^ c) * 16777619;
            }
            // Ids are a hash of the database and object name, so, unlike SQL Server's, an object
            // dropped and created again keeps the same id; the "| 1" keeps it odd and nonzero.
            return (int)(hash & 0x7FFFFFFF) | 1;
        }

        /// <summary>"main" for the current database; another one is ATTACHed under its own name.</summary>
        private string Attach(string database)
        {
            if (string.Equals(database, _database, StringComparison.OrdinalIgnoreCase))
            {
                return "main";
            }
            SqliteConnection connection = Connection;
            using (SqliteCommand list = new SqliteCommand("PRAGMA database_list", connection))
            using (SqliteDataReader reader = list.ExecuteReader())
            {
                while (reader.Read())
                {
                    if (string.Equals(reader.GetString(1), database, StringComparison.OrdinalIgnoreCase))
                    {
                        return reader.GetString(1);
                    }
                }
            }
            string path = Store.DatabaseFile(ServerName, database);
            if (path == null)
            {
                throw new InvalidOperationException("Database '" + database + "' does not exist. Make sure that the name is entered correctly.");
            }
            using (SqliteCommand attach = new SqliteCommand("ATTACH DATABASE @path AS " + Quote(database), connection))
            {
                attach.Parameters.Add(new SqliteParameter("@path", path));
                attach.ExecuteNonQuery();
            }
            return database;
        }

        /// <summary>Fills a temporary table for a system view and gives its name.</summary>
        private string Materialize(string view, string database)
        {
            bool perDatabase = view == "sysobjects" || view == "sysusers" || view == "indexes";
            string table = Quote(perDatabase && !string.Equals(database, _database, StringComparison.OrdinalIgnoreCase) ? view + "$" + database : view);
            List<object[]> rows = new List<object[]>();
            string columns;
            if (view == "sysobjects")
            {
                columns = "id INTEGER, object_id INTEGER, name TEXT, xtype TEXT, type TEXT, uid INTEGER, parent_obj INTEGER";
                rows.AddRange(Objects(database).Select(o => new object[] { ObjectId(database, o.Key), ObjectId(database, o.Key), o.Key, o.Value, o.Value, 1, 0 }));
            }
            else if (view == "indexes")
            {
                columns = "object_id INTEGER, name TEXT, is_unique INTEGER";
                using (SqliteCommand command = new SqliteCommand("SELECT tbl_name, name, sql FROM " + Quote(Attach(database)) + ".sqlite_master WHERE type = 'index' AND sql IS NOT NULL", Connection))
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        rows.Add(new object[] { ObjectId(database, reader.GetString(0)), reader.GetString(1), reader.GetString(2).StartsWith("CREATE UNIQUE", StringComparison.OrdinalIgnoreCase) ? 1 : 0 });
                    }
                }
            }
            else if (view == "sysdatabases")
            {
                columns = "name TEXT, dbid INTEGER, database_id INTEGER, state_desc TEXT, user_access_desc TEXT, recovery_model_desc TEXT, compatibility_level INTEGER, filename TEXT";
                int id = 0;
                foreach (string name in Store.DatabaseNames(ServerName))
                {
                    Database db = new Database(_connection.Server, name);
                    id++;
                    // Every database is reported ONLINE here, and dbid simply counts from 1 in the
                    // order Store.DatabaseNames gives.
                    rows.Add(new object[] { name, id, id, "ONLINE", db.DatabaseOptions.UserAccess.ToString().ToUpperInvariant() + "_USER",
                        db.DatabaseOptions.RecoveryModel.ToString().ToUpperInvariant(), (int)db.CompatibilityLevel, Store.DatabaseFile(ServerName, name) });
                }
            }
            else if (view == "syscurconfigs" || view == "configurations")
            {
                columns = view == "syscurconfigs" ? "value INTEGER, config INTEGER, comment TEXT, status INTEGER"
                    : "configuration_id INTEGER, name TEXT, value INTEGER, minimum INTEGER, maximum INTEGER, value_in_use INTEGER";
                foreach (XElement setting in Store.Load(ServerName).Elements("setting"))
                {
                    rows.Add(view == "syscurconfigs"
                        ? new object[] { (int)setting.Attribute("run"), (int)setting.Attribute("number"), (string)setting.Attribute("name"), 0 }
                        : new object[] { (int)setting.Attribute("number"), (string)setting.Attribute("name"), (int)setting.Attribute("config"),
                            (int)setting.Attribute("minimum"), (int)setting.Attribute("maximum"), (int)setting.Attribute("run") });
                }
            }
            else
            {
                columns = StateView(view, database, rows);
            }
            SqliteConnection connection = Connection;
            using (SqliteCommand command = new SqliteCommand("DROP TABLE IF EXISTS temp." + table + "; CREATE TEMP TABLE " + table + " (" + columns + ")", connection))
            {
                command.ExecuteNonQuery();
            }
            foreach (object[] row in rows)
            {
                string values = string.Join(",", row.Select((v, index) => "@p" + index));
                using (SqliteCommand insert = new SqliteCommand("INSERT INTO temp." + table + " VALUES (" + values + ")", connection))
                {
                    for (int index = 0; index < row.Length; index++)
                    {
                        insert.Parameters.Add(new SqliteParameter("@p" + index, row[index] ?? DBNull.Value));
                    }
                    insert.ExecuteNonQuery();
                }
            }
            return "temp." + table;
        }

        /// <summary>A C# value as an SQLite literal.</summary>
        private static string Literal(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return "NULL";
            }
            if (value is bool)
            {
                return (bool)value ? "1" : "0";
            }
            if (value is DateTime)
            {
                return "'" + ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "'";
            }
            if (value is byte[])
            {
                return "X'" + BitConverter.ToString((byte[])value).Replace("-", "") + "'";
            }
            if (value is string || value is Guid || value is char)
            {
                return "'" + value.ToString().Replace("'", "''") + "'";
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>CREATE TABLE: an IDENTITY column becomes INTEGER PRIMARY KEY AUTOINCREMENT; type names lose their brackets.</summary>
        private static List<Token> RewriteCreateTable(List<Token> t)
        {
            int open = t.FindIndex(x => x.IsSymbol("("));
            if (open < 0)
            {
                return t;
            }
            int close = Closing(t, open);
            List<List<Token>> items = Split(t, open + 1, close);
            string identity = null;
            foreach (List<Token> item in items)
            {
                bool constraint = item[0].Is("CONSTRAINT", "PRIMARY", "UNIQUE", "FOREIGN", "CHECK");
                if (!constraint && item.Count > 1 && item[1].Kind == TokenKind.Identifier)
                {
                    item[1] = Token.Word(item[1].Value);
                }
                if (!constraint && item.Any(x => x.Is("IDENTITY")))
                {
                    // The IDENTITY seed and increment are dropped, so values start at 1 and step
                    // by 1 whatever IDENTITY(seed, increment) asked for, unlike SQL Server.
                    identity = item[0].Value;
                    item.RemoveRange(1, item.Count - 1);
                    item.AddRange(new[] { Token.Word("INTEGER"), Token.Word("PRIMARY"), Token.Word("KEY"), Token.Word("AUTOINCREMENT") });
                }
            }
            if (identity != null)
            {
                foreach (List<Token> item in items.ToList())
                {
                    int key = item.FindIndex(x => x.Is("PRIMARY"));
                    if (item[0].Is("CONSTRAINT", "PRIMARY") && key >= 0)
                    {
                        List<string> keyColumns = item.Skip(key).Where(x => x.IsName && !x.Is("PRIMARY", "KEY", "CLUSTERED", "NONCLUSTERED", "ASC", "DESC")).Select(x => x.Value).ToList();
                        if (keyColumns.Count == 1 && keyColumns[0].Equals(identity, StringComparison.OrdinalIgnoreCase))
                        {
                            items.Remove(item);
                        }
                        else
                        {
                            // A primary key that is not only the identity column is demoted to
                            // UNIQUE, since SQLite allows one primary key; unlike a SQL Server
                            // primary key, this constraint alone does not forbid NULLs.
                            item[key] = Token.Word("UNIQUE");
                            item.RemoveAt(key + 1);
                        }
                    }
                }
            }
            List<Token> result = t.GetRange(0, open + 1);
            for (int i = 0; i < items.Count; i++)
            {
                if (i > 0)
                {
                    result.Add(new Token(TokenKind.Symbol, ",", ",", 0, 0));
                }
                result.AddRange(items[i]);
            }
            result.AddRange(t.Skip(close));
            return result;
        }
    }
}
