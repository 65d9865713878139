// Stand-in for SQL Server / SMO (not Microsoft's library), written for this project: runs a T-SQL
// script statement by statement: USE, variables (DECLARE / SET / SELECT @v =, table variables as
// temporary tables), IF / ELSE, BEGIN ... END, TRY / CATCH with RAISERROR, stored procedures (kept in
// the server's state, run on EXEC with bound parameters, INSERT ... EXEC), and hands everything
// else, translated, to SQLite. Every result set becomes a DataTable.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.SqlServer.Management.Common;
using Mono.Data.Sqlite;

namespace Microsoft.SqlServer.Management.Smo
{
    internal partial class Executor
    {
        private readonly ServerConnection _connection;
        private string _database;
        private Dictionary<string, Variable> _variables = new Dictionary<string, Variable>(StringComparer.OrdinalIgnoreCase);
        private DataSet _results = new DataSet();
        private bool _returned;
        private object _returnValue;
        private string _errorMessage;
        private static int _tableVariables;

        private static readonly Regex DateTimeText = new Regex(@"^\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2}\.\d{3}$");

        internal class Variable
        {
            internal object Value;
            internal string Type;
        }

        private class Argument
        {
            internal string Name;
            internal List<Token> Tokens;
            internal bool Output;
            internal bool IsDefault;
            internal object Value;
        }

        internal Executor(ServerConnection connection, string database)
        {
            _connection = connection;
            _database = database;
            if (Store.DatabaseFile(ServerName, database) == null)
            {
                throw new InvalidOperationException("Cannot open database \"" + database + "\" requested by the login. The login failed.");
            }
        }

        private string ServerName
        {
            get { return _connection.Server.Name; }
        }

        private SqliteConnection Connection
        {
            get { return _connection.Open(_database); }
        }

        /// <summary>Runs every GO batch of the script; variables live for one batch.</summary>
        internal DataSet Run(string script)
        {
            foreach (string batch in TSql.Batches(script))
            {
                _variables = new Dictionary<string, Variable>(StringComparer.OrdinalIgnoreCase);
                RunStatements(TSql.ParseBatch(batch));
                _returned = false;
            }
            return _results;
        }

        private void RunStatements(List<Statement> statements)
        {
            foreach (Statement statement in statements)
            {
                if (_returned)
                {
                    return;
                }
                Execute(statement);
            }
        }

        private void Execute(Statement statement)
        {
            BlockStatement block = statement as BlockStatement;
            IfStatement ifStatement = statement as IfStatement;
            TryStatement tryStatement = statement as TryStatement;
            if (block != null)
            {
                RunStatements(block.Body);
            }
            else if (tryStatement != null)
            {
                try
                {
                    RunStatements(tryStatement.Try.Body);
                }
                catch (Exception ex) when (ex is InvalidOperationException || ex is SqliteException)
                {
                    _errorMessage = ex.Message;
                    RunStatements(tryStatement.Catch.Body);
                }
            }
            else if (ifStatement != null)
            {
                if (Condition(ifStatement.Condition))
                {
                    Execute(ifStatement.Then);
                }
                else if (ifStatement.Else != null)
                {
                    Execute(ifStatement.Else);
                }
            }
            else
            {
                SimpleStatement simple = (SimpleStatement)statement;
                try
                {
                    ExecuteSimple(simple);
                }
                catch (SqliteException ex)
                {
                    throw new InvalidOperationException(ex.Message + " Statement: " + simple.Source, ex);
                }
            }
        }

        private void ExecuteSimple(SimpleStatement statement)
        {
            List<Token> t = statement.Tokens;
            string first = t[0].Kind == TokenKind.Word ? t[0].Text.ToUpperInvariant() : "";
            string second = t.Count > 1 && t[1].Kind == TokenKind.Word ? t[1].Text.ToUpperInvariant() : "";
            switch (first)
            {
                case "USE":
                    string database = t[1].Value;
                    if (Store.DatabaseFile(ServerName, database) == null)
                    {
                        throw new InvalidOperationException("Database '" + database + "' does not exist. Make sure that the name is entered correctly.");
                    }
                    _database = database;
                    return;
                // PRINT is accepted and its text is dropped; SQL Server sends it to the client as
                // an informational message.
                case "PRINT":
                    return;
                case "RAISERROR":
                    RaiseError(t);
                    return;
                case "INSERT":
                    int exec = t.FindIndex(x => x.Is("EXEC", "EXECUTE"));
                    if (exec > 0 && Depth(t, 0, exec) == 0)
                    {
                        InsertExec(t.GetRange(0, exec), t.GetRange(exec, t.Count - exec));
                        return;
                    }
                    break;
                case "SET":
                    if (t[1].Kind == TokenKind.Variable)
                    {
                        Expect(t, 2, "=");
                        SetVariable(t[1].Text, Scalar(t.GetRange(3, t.Count - 3)));
                    }
                    else
                    {
                        _connection.Set(second, string.Join(" ", t.Skip(2).Select(x => x.Value)));
                    }
                    return;
                case "DECLARE":
                    Declare(t);
                    return;
                case "SELECT":
                    if (IsAssigningSelect(t))
                    {
                        AssigningSelect(t);
                    }
                    else
                    {
                        Query(t);
                    }
                    return;
                case "EXEC":
                case "EXECUTE":
                    Exec(t);
                    return;
                case "RETURN":
                    _returnValue = t.Count > 1 ? Scalar(t.GetRange(1, t.Count - 1)) : 0;
                    _returned = true;
                    return;
                case "BEGIN":
                    _connection.BeginTransaction();
                    return;
                case "COMMIT":
                    _connection.CommitTransaction();
                    return;
                case "ROLLBACK":
                    _connection.RollBackTransaction();
                    return;
            }
            if ((first == "CREATE" || first == "ALTER") && (second == "PROC" || second == "PROCEDURE"))
            {
                StoreProcedure(statement, first == "ALTER");
            }
            else if (first == "DROP" && (second == "PROC" || second == "PROCEDURE"))
            {
                DropProcedures(t);
            }
            else if (first == "ALTER" && second == "VIEW")
            {
                // ALTER VIEW is run as DROP VIEW IF EXISTS followed by CREATE VIEW, so it also
                // succeeds when the view does not exist yet. SQL Server fails ALTER VIEW on a
                // missing view.
                int i = 2;
                Query(new List<Token> { Token.Word("DROP"), Token.Word("VIEW"), Token.Word("IF"), Token.Word("EXISTS") }.Concat(NameTokens(t, ref i)).ToList());
                Query(new[] { Token.Word("CREATE") }.Concat(t.Skip(1)).ToList());
            }
            else if (!SystemStatement(first, second, t))
            {
                Query(t);
            }
        }

        /// <summary>Runs a statement in SQLite; a statement that returns columns adds a result table.</summary>
        private void Query(List<Token> tokens)
        {
            DataTable table = RunSql(Translate(tokens));
            if (table != null)
            {
                _results.Tables.Add(table);
            }
        }

        private DataTable RunSql(Translation translation)
        {
            return RowLocks.Run(_connection, _database, Connection, translation.Sql, sql => RunSql(sql, translation));
        }

        private DataTable RunSql(string sql, Translation translation)
        {
            using (SqliteCommand command = new SqliteCommand(sql, Connection))
            {
                command.CommandTimeout = _connection.LockTimeoutSeconds;
                foreach (KeyValuePair<string, object> parameter in translation.Parameters)
                {
                    command.Parameters.Add(new SqliteParameter(parameter.Key, parameter.Value ?? DBNull.Value));
                }
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    return reader.FieldCount > 0 ? ReadTable(reader) : null;
                }
            }
        }

        /// <summary>Reads a result; integers that fit are Int32 as SQL Server's int (but bigint columns stay Int64), computed
        /// datetimes are DateTime.</summary>
        private static DataTable ReadTable(SqliteDataReader reader)
        {
            int count = reader.FieldCount;
            List<object[]> rows = new List<object[]>();
            while (reader.Read())
            {
                object[] row = new object[count];
                for (int i = 0; i < count; i++)
                {
                    row[i] = ReadValue(reader, i);
                }
                rows.Add(row);
            }
            DataTable table = new DataTable();
            for (int i = 0; i < count; i++)
            {
                List<Type> types = rows.Select(r => r[i]).Where(v => v != DBNull.Value).Select(v => v.GetType()).Distinct().ToList();
                string name = reader.GetName(i);
                if (string.IsNullOrEmpty(name) || table.Columns.Contains(name))
                {
                    name = "Column" + (i + 1);
                }
                Type numeric = new[] { typeof(decimal), typeof(double), typeof(long), typeof(int) }.FirstOrDefault(types.Contains);
                bool allNumeric = types.Count > 1 && types.All(x => x == typeof(decimal) || x == typeof(double) || x == typeof(long) || x == typeof(int));
                // The column type comes from the values read, not from a declared type. A result
                // with no rows, or a column holding only NULLs, gets Object as its type. SQL
                // Server keeps each column's declared type.
                table.Columns.Add(name, types.Count == 1 ? types[0] : allNumeric ? numeric : typeof(object));
            }
            foreach (object[] row in rows)
            {
                DataRow dataRow = table.NewRow();
                for (int i = 0; i < count; i++)
                {
                    dataRow[i] = row[i] == DBNull.Value || table.Columns[i].DataType == typeof(object) ? row[i] : Convert.ChangeType(row[i], table.Columns[i].DataType, System.Globalization.CultureInfo.InvariantCulture);
                }
                table.Rows.Add(dataRow);
            }
            return table;
        }

        private static object ReadValue(SqliteDataReader reader, int i)
        {
            if (reader.IsDBNull(i))
            {
                return DBNull.Value;
            }
            object value;
            try
            {
                value = reader.GetValue(i);
            }
            catch (Exception)
            {
                value = reader.GetString(i);
            }
            string declared = reader.GetDataTypeName(i) ?? "";
            if (value is long && (long)value >= int.MinValue && (long)value <= int.MaxValue
                && declared.IndexOf("BIGINT", StringComparison.OrdinalIgnoreCase) < 0)
            {
                value = (int)(long)value;
            }
            DateTime date;
            if (value is string && declared == "" && DateTimeText.IsMatch((string)value)
                && DateTime.TryParseExact((string)value, "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                // A computed datetime (GETDATE(), agent_datetime, ...): SQLite gives the text the stand-in writes datetimes as.
                value = date;
            }
            return value;
        }

        /// <summary>Value of an expression (null when it gives no row).</summary>
        private object Scalar(List<Token> expression)
        {
            List<Token> tokens = new List<Token> { Token.Word("SELECT") };
            tokens.AddRange(expression);
            DataTable table = RunSql(Translate(tokens));
            object value = table != null && table.Rows.Count > 0 ? table.Rows[0][0] : null;
            return value == DBNull.Value ? null : value;
        }

        private bool Condition(List<Token> condition)
        {
            List<Token> tokens = new List<Token> { Token.Word("CASE"), Token.Word("WHEN") };
            tokens.AddRange(condition);
            tokens.AddRange(new[] { Token.Word("THEN"), Token.Word("1"), Token.Word("ELSE"), Token.Word("0"), Token.Word("END") });
            return Convert.ToInt32(Scalar(tokens)) == 1;
        }

        private void Declare(List<Token> t)
        {
            int i = 1;
            while (i < t.Count)
            {
                if (t[i].Kind != TokenKind.Variable)
                {
                    throw new InvalidOperationException("Incorrect syntax near '" + t[i].Text + "'.");
                }
                string name = t[i++].Text;
                if (i < t.Count && t[i].Is("AS"))
                {
                    i++;
                }
                if (i < t.Count && t[i].Is("TABLE"))
                {
                    int close = Closing(t, i + 1);
                    DeclareTable(name, t.GetRange(i + 1, close - i));
                    i = close + 1;
                    i += i < t.Count && t[i].IsSymbol(",") ? 1 : 0;
                    continue;
                }
                if (i >= t.Count || t[i].Is("CURSOR"))
                {
                    // A CURSOR declaration throws NotSupportedException, where SQL Server accepts
                    // cursor variables. Because it is not an InvalidOperationException, this error
                    // also passes through any TRY / CATCH of the script.
                    throw new NotSupportedException("The SQL Server stand-in takes no cursor variables: " + name + ".");
                }
                string type = t[i++].Text;
                if (i < t.Count && t[i].IsSymbol("("))
                {
                    i = Closing(t, i) + 1;
                }
                object value = null;
                if (i < t.Count && t[i].IsSymbol("="))
                {
                    int end = i + 1;
                    while (end < t.Count && !(t[end].IsSymbol(",") && Depth(t, i + 1, end) == 0))
                    {
                        end++;
                    }
                    value = Scalar(t.GetRange(i + 1, end - i - 1));
                    i = end;
                }
                _variables[name] = new Variable { Value = Typed(value, type), Type = type };
                if (i < t.Count && t[i].IsSymbol(","))
                {
                    i++;
                }
            }
        }

        private void SetVariable(string name, object value)
        {
            Variable variable;
            if (!_variables.TryGetValue(name, out variable))
            {
                throw new InvalidOperationException("Must declare the scalar variable \"" + name + "\".");
            }
            variable.Value = Typed(value, variable.Type);
        }

        /// <summary>A value as a variable or parameter of the type holds it: bit as 0/1 (also from 'true' / 'false'), integer
        /// types as numbers ('' is 0, as in SQL Server).</summary>
        private static object Typed(object value, string type)
        {
            string upper = (type ?? "").ToUpperInvariant();
            bool bit = upper == "BIT";
            // A value of any type other than bit or an integer type is kept exactly as given. So a
            // varchar(3) variable can hold 'abcdef', where SQL Server silently cuts the value to
            // the declared length.
            if (value == null || !(bit || upper.EndsWith("INT", StringComparison.Ordinal)))
            {
                return value;
            }
            string text = Convert.ToString(value, CultureInfo.InvariantCulture).Trim();
            if (bit && (value is bool || text.Equals("true", StringComparison.OrdinalIgnoreCase) || text.Equals("false", StringComparison.OrdinalIgnoreCase)))
            {
                return text.Equals("true", StringComparison.OrdinalIgnoreCase) ? 1 : 0;
            }
            decimal number = 0;
            if (text != "" && !decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                throw new InvalidOperationException("Conversion failed when converting the value '" + text + "' to data type " + type.ToLowerInvariant() + ".");
            }
            // Text such as '1.5' is truncated to 1 here, where SQL Server fails to convert it to
            // int. There is also no range check for tinyint, smallint or int, where SQL Server
            // raises an arithmetic overflow error.
            return bit ? (number != 0 ? 1 : 0) : (object)(long)decimal.Truncate(number);
        }

        /// <summary>DECLARE @t TABLE (...): a temporary table of its own name (gone when the connection closes).</summary>
        private void DeclareTable(string name, List<Token> columns)
        {
            // The temporary table is not dropped when the batch ends, even though Run discards the
            // variable that names it. A SQL Server table variable ends with its batch.
            string table = "#" + name.Substring(1) + "$" + System.Threading.Interlocked.Increment(ref _tableVariables).ToString(CultureInfo.InvariantCulture);
            List<Token> create = new List<Token> { Token.Word("CREATE"), Token.Word("TABLE"), new Token(TokenKind.Identifier, Quote(table), table, 0, 0) };
            create.AddRange(columns);
            RunSql(Translate(create));
            _variables[name] = new Variable { Value = table, Type = "TABLE" };
        }

        /// <summary>INSERT INTO target [(columns)] EXEC ...: the rows of the procedure's result sets go into the target.</summary>
        private void InsertExec(List<Token> insert, List<Token> exec)
        {
            DataSet results = _results;
            _results = new DataSet();
            try
            {
                Exec(exec);
            }
            finally
            {
                DataSet produced = _results;
                _results = results;
                results = produced;
            }
            foreach (DataTable table in results.Tables)
            {
                foreach (DataRow row in table.Rows)
                {
                    Translation translation = Translate(insert);
                    translation.Sql += " VALUES (" + string.Join(",", row.ItemArray.Select((v, index) => "@insert" + index)) + ")";
                    for (int index = 0; index < row.ItemArray.Length; index++)
                    {
                        translation.Parameters["@insert" + index] = row[index];
                    }
                    RunSql(translation);
                }
            }
        }

        /// <summary>RAISERROR (message, severity, state [, argument ...]): severity 11 and up is an error, the rest a message.</summary>
        private void RaiseError(List<Token> t)
        {
            int open = t.FindIndex(x => x.IsSymbol("("));
            List<object> items = Split(t, open + 1, Closing(t, open)).Select(Constant).ToList();
            int argument = 3;
            // A message number given as the first item is used as its digits, not looked up in
            // sys.messages as SQL Server does. Flags, width and precision are matched but dropped,
            // so each placeholder becomes the argument's plain text.
            string message = Regex.Replace(Convert.ToString(items[0], CultureInfo.InvariantCulture), @"%%|%[-+ 0#]*\d*(?:\.\d+)?(?:I64|h|l)?[sdiuxXo]",
                m => m.Value == "%%" ? "%" : argument < items.Count ? Convert.ToString(items[argument++], CultureInfo.InvariantCulture) : "(null)");
            if (Convert.ToInt32(items[1], CultureInfo.InvariantCulture) > 10)
            {
                throw new InvalidOperationException(message);
            }
        }

        private static int TopEnd(List<Token> t, int i)
        {
            if (i < t.Count && t[i].Is("TOP"))
            {
                i = t[i + 1].IsSymbol("(") ? Closing(t, i + 1) + 1 : i + 2;
            }
            return i;
        }

        private static bool IsAssigningSelect(List<Token> t)
        {
            int i = TopEnd(t, 1);
            return i + 1 < t.Count && t[i].Kind == TokenKind.Variable && t[i + 1].IsSymbol("=");
        }

        /// <summary>SELECT @a = x, @b = y FROM ...: the variables take the values of the last row.</summary>
        private void AssigningSelect(List<Token> t)
        {
            int start = TopEnd(t, 1);
            int from = start;
            while (from < t.Count && !(t[from].Is("FROM") && Depth(t, start, from) == 0))
            {
                from++;
            }
            List<Token> query = t.GetRange(0, start);
            List<string> targets = new List<string>();
            foreach (List<Token> item in Split(t, start, from))
            {
                if (item.Count < 3 || item[0].Kind != TokenKind.Variable || !item[1].IsSymbol("="))
                {
                    throw new InvalidOperationException("A SELECT statement that assigns a value to a variable must not be combined with data-retrieval operations.");
                }
                targets.Add(item[0].Text);
                if (query.Count > start)
                {
                    query.Add(new Token(TokenKind.Symbol, ",", ",", 0, 0));
                }
                query.AddRange(item.Skip(2));
            }
            query.AddRange(t.Skip(from));
            DataTable table = RunSql(Translate(query));
            if (table.Rows.Count > 0)
            {
                DataRow last = table.Rows[table.Rows.Count - 1];
                for (int i = 0; i < targets.Count; i++)
                {
                    SetVariable(targets[i], last[i] == DBNull.Value ? null : last[i]);
                }
            }
        }

        private void Exec(List<Token> t)
        {
            int i = 1;
            string returnVariable = null;
            if (i + 1 < t.Count && t[i].Kind == TokenKind.Variable && t[i + 1].IsSymbol("="))
            {
                returnVariable = t[i].Text;
                i += 2;
            }
            if (t[i].IsSymbol("("))
            {
                string sql = Convert.ToString(Scalar(t.GetRange(i, t.Count - i)));
                Executor dynamic = new Executor(_connection, _database) { _results = _results };
                dynamic.RunStatements(TSql.ParseBatch(sql));
                return;
            }
            List<string> name = ReadName(t, ref i);
            string procedure = name[name.Count - 1];
            string database = name.Count >= 3 && name[name.Count - 3] != "" ? name[name.Count - 3] : _database;
            List<Argument> arguments = Arguments(t, i);
            string text = ProcedureText(database, procedure);
            if (text == null && procedure.StartsWith("sp_", StringComparison.OrdinalIgnoreCase))
            {
                text = ProcedureText("master", procedure);
                database = text == null ? database : "master";
            }
            object returnValue = 0;
            if (text != null)
            {
                returnValue = RunProcedure(database, text, arguments);
            }
            else if (!SystemProcedure(procedure.ToLowerInvariant(), database, arguments))
            {
                throw new InvalidOperationException("Could not find stored procedure '" + string.Join(".", name) + "'.");
            }
            if (returnVariable != null)
            {
                SetVariable(returnVariable, returnValue);
            }
        }

        private List<Argument> Arguments(List<Token> t, int start)
        {
            List<Argument> arguments = new List<Argument>();
            foreach (List<Token> item in Split(t, start, t.Count))
            {
                Argument argument = new Argument { Tokens = item };
                if (item.Count > 2 && item[0].Kind == TokenKind.Variable && item[1].IsSymbol("="))
                {
                    argument.Name = item[0].Text;
                    argument.Tokens = item.Skip(2).ToList();
                }
                if (argument.Tokens.Count > 1 && argument.Tokens[argument.Tokens.Count - 1].Is("OUT", "OUTPUT"))
                {
                    argument.Output = true;
                    argument.Tokens.RemoveAt(argument.Tokens.Count - 1);
                }
                List<Token> value = argument.Tokens;
                if (value.Count == 1 && value[0].Is("DEFAULT"))
                {
                    argument.IsDefault = true;
                }
                else if (value.Count == 1 && value[0].Kind == TokenKind.Word && !value[0].Is("NULL"))
                {
                    argument.Value = value[0].Text;
                }
                else
                {
                    argument.Value = Scalar(value);
                }
                arguments.Add(argument);
            }
            return arguments;
        }

        private string ProcedureText(string database, string procedure)
        {
            XElement db = Store.DatabaseElement(Store.Load(ServerName), database, false);
            XElement element = Store.Named(db, "procedure", procedure);
            return element == null ? null : element.Value;
        }

        /// <summary>Runs a stored procedure in its database with the arguments bound to its parameters.</summary>
        private object RunProcedure(string database, string text, List<Argument> arguments)
        {
            List<Token> tokens = TSql.Tokenize(text);
            int i = 2;
            string procedure = ReadName(tokens, ref i).Last();
            if (i + 1 < tokens.Count && tokens[i].IsSymbol(";"))
            {
                i += 2;
            }
            int bodyStart = i;
            while (bodyStart < tokens.Count && !(tokens[bodyStart].Is("AS") && Depth(tokens, i, bodyStart) == 0 && !tokens[bodyStart - 1].Is("EXECUTE", "EXEC")))
            {
                bodyStart++;
            }
            int parameterEnd = bodyStart;
            for (int w = i; w < bodyStart; w++)
            {
                if (tokens[w].Is("WITH") && Depth(tokens, i, w) == 0)
                {
                    parameterEnd = w;
                    break;
                }
            }
            if (i < parameterEnd && tokens[i].IsSymbol("(") && Closing(tokens, i) == parameterEnd - 1)
            {
                i++;
                parameterEnd--;
            }
            Executor child = new Executor(_connection, database) { _results = _results };
            int position = 0;
            List<KeyValuePair<string, Argument>> outputs = new List<KeyValuePair<string, Argument>>();
            foreach (List<Token> parameter in Split(tokens, i, parameterEnd))
            {
                string name = parameter[0].Text;
                int p = parameter[1].Is("AS") ? 2 : 1;
                string type = parameter[p].Text;
                int equals = parameter.FindIndex(x => x.IsSymbol("="));
                bool output = parameter.Any(x => x.Is("OUT", "OUTPUT"));
                Argument argument = arguments.FirstOrDefault(a => string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase));
                if (argument == null && position < arguments.Count && arguments[position].Name == null)
                {
                    argument = arguments[position];
                }
                position++;
                object value;
                if (argument != null && !argument.IsDefault)
                {
                    value = Typed(argument.Value, type);
                }
                else if (equals > 0)
                {
                    value = child.Scalar(parameter.Skip(equals + 1).TakeWhile(x => !x.Is("OUT", "OUTPUT", "READONLY")).ToList());
                }
                else
                {
                    throw new InvalidOperationException("Procedure or function '" + procedure + "' expects parameter '" + name + "', which was not supplied.");
                }
                child._variables[name] = new Variable { Value = value, Type = type };
                // An argument marked OUTPUT for a parameter the procedure does not declare OUTPUT
                // is silently not copied back. SQL Server raises an error for that call.
                if (output && argument != null && argument.Output && argument.Tokens.Count == 1 && argument.Tokens[0].Kind == TokenKind.Variable)
                {
                    outputs.Add(new KeyValuePair<string, Argument>(name, argument));
                }
            }
            if (arguments.Count(a => a.Name == null) > position || arguments.Any(a => a.Name != null && !child._variables.ContainsKey(a.Name)))
            {
                throw new InvalidOperationException("Procedure or function '" + procedure + "' has too many arguments specified.");
            }
            child.RunStatements(TSql.Parse(tokens.GetRange(bodyStart + 1, tokens.Count - bodyStart - 1), text));
            foreach (KeyValuePair<string, Argument> output in outputs)
            {
                SetVariable(output.Value.Tokens[0].Text, child._variables[output.Key].Value);
            }
            return child._returnValue ?? 0;
        }

        /// <summary>CREATE / ALTER PROCEDURE: the text is kept in the database's state.</summary>
        private void StoreProcedure(SimpleStatement statement, bool alter)
        {
            int i = 2;
            string name = ReadName(statement.Tokens, ref i).Last();
            string database = _database;
            Store.Update(ServerName, state =>
            {
                XElement db = Store.DatabaseElement(state, database, true);
                XElement procedure = Store.Named(db, "procedure", name);
                if (procedure == null && alter)
                {
                    throw new InvalidOperationException("Cannot alter '" + name + "' because it does not exist.");
                }
                if (procedure != null && !alter)
                {
                    throw new InvalidOperationException("There is already an object named '" + name + "' in the database.");
                }
                if (procedure == null)
                {
                    procedure = new XElement("procedure", new XAttribute("name", name));
                    db.Add(procedure);
                }
                procedure.Value = statement.Source;
            });
        }

        private void DropProcedures(List<Token> t)
        {
            int i = 2;
            bool ifExists = t.Count > 3 && t[2].Is("IF") && t[3].Is("EXISTS");
            i += ifExists ? 2 : 0;
            string database = _database;
            while (i < t.Count)
            {
                string name = ReadName(t, ref i).Last();
                Store.Update(ServerName, state =>
                {
                    XElement procedure = Store.Named(Store.DatabaseElement(state, database, true), "procedure", name);
                    if (procedure == null && !ifExists)
                    {
                        throw new InvalidOperationException("Cannot drop the procedure '" + name + "', because it does not exist or you do not have permission.");
                    }
                    if (procedure != null)
                    {
                        procedure.Remove();
                    }
                });
                i += i < t.Count && t[i].IsSymbol(",") ? 1 : 0;
            }
        }

        /// <summary>A dotted name (a.b.c, a..c, [a].[b]); an empty part for "..".</summary>
        private static List<string> ReadName(List<Token> t, ref int i)
        {
            List<string> parts = new List<string>();
            while (true)
            {
                if (i < t.Count && t[i].IsName)
                {
                    parts.Add(t[i++].Value);
                }
                else
                {
                    parts.Add("");
                }
                if (i < t.Count && t[i].IsSymbol(".") && i + 1 < t.Count && (t[i + 1].IsName || t[i + 1].IsSymbol(".")))
                {
                    i++;
                    continue;
                }
                return parts;
            }
        }

        private static List<Token> NameTokens(List<Token> t, ref int i)
        {
            int start = i;
            ReadName(t, ref i);
            return t.GetRange(start, i - start);
        }

        private static void Expect(List<Token> t, int i, string symbol)
        {
            if (i >= t.Count || !t[i].IsSymbol(symbol))
            {
                throw new InvalidOperationException("Incorrect syntax near '" + (i < t.Count ? t[i].Text : t[t.Count - 1].Text) + "'.");
            }
        }

        /// <summary>Index of the ")" that closes the "(" at open.</summary>
        private static int Closing(List<Token> t, int open)
        {
            int depth = 0;
            for (int i = open; i < t.Count; i++)
            {
                depth += t[i].IsSymbol("(") ? 1 : t[i].IsSymbol(")") ? -1 : 0;
                if (depth == 0)
                {
                    return i;
                }
            }
            throw new InvalidOperationException("Incorrect syntax: missing ')'.");
        }

        /// <summary>Paren depth at end, counted from start.</summary>
        private static int Depth(List<Token> t, int start, int end)
        {
            int depth = 0;
            for (int i = start; i < end; i++)
            {
                depth += t[i].IsSymbol("(") ? 1 : t[i].IsSymbol(")") ? -1 : 0;
            }
            return depth;
        }

        /// <summary>The tokens from start to end split at commas of depth 0.</summary>
        private static List<List<Token>> Split(List<Token> t, int start, int end)
        {
            List<List<Token>> items = new List<List<Token>>();
            List<Token> item = new List<Token>();
            int depth = 0;
            for (int i = start; i < end; i++)
            {
                depth += t[i].IsSymbol("(") ? 1 : t[i].IsSymbol(")") ? -1 : 0;
                if (depth == 0 && t[i].IsSymbol(","))
                {
                    items.Add(item);
                    item = new List<Token>();
                }
                else
                {
                    item.Add(t[i]);
                }
            }
            if (item.Count > 0)
            {
                items.Add(item);
            }
            return items;
        }
    }
}
