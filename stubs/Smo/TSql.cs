// Stand-in for SQL Server / SMO (not Microsoft's library), written for this project: splits a
// T-SQL script into GO batches, a batch into tokens, and the tokens into statements (IF / ELSE,
// BEGIN ... END blocks, BEGIN TRY ... END TRY BEGIN CATCH ... END CATCH and simple statements),
// the forms the project's SQL uses.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Microsoft.SqlServer.Management.Smo
{
    internal enum TokenKind
    {
        Word,
        Identifier,
        String,
        Number,
        Variable,
        SystemVariable,
        Symbol
    }

    internal class Token
    {
        internal TokenKind Kind;
        internal string Text;
        internal string Value;
        internal int Start;
        internal int End;

        internal Token(TokenKind kind, string text, string value, int start, int end)
        {
            Kind = kind;
            Text = text;
            Value = value;
            Start = start;
            End = end;
        }

        internal static Token Word(string text)
        {
            return new Token(TokenKind.Word, text, text, 0, 0);
        }

        /// <summary>True for an unquoted word equal to one of the keywords (any case).</summary>
        internal bool Is(params string[] keywords)
        {
            return Kind == TokenKind.Word && keywords.Any(k => string.Equals(k, Text, StringComparison.OrdinalIgnoreCase));
        }

        internal bool IsSymbol(string symbol)
        {
            return Kind == TokenKind.Symbol && Text == symbol;
        }

        /// <summary>True for a word or identifier, i.e. something that can be part of a name.</summary>
        internal bool IsName
        {
            get { return Kind == TokenKind.Word || Kind == TokenKind.Identifier; }
        }
    }

    internal abstract class Statement
    {
    }

    internal class SimpleStatement : Statement
    {
        internal List<Token> Tokens;
        internal string Source;
    }

    internal class BlockStatement : Statement
    {
        internal List<Statement> Body = new List<Statement>();
    }

    internal class TryStatement : Statement
    {
        internal BlockStatement Try;
        internal BlockStatement Catch;
    }

    internal class IfStatement : Statement
    {
        internal List<Token> Condition;
        internal Statement Then;
        internal Statement Else;
    }

    internal static class TSql
    {
        /// <summary>
        /// A count after GO only ends the batch here and the count is dropped, whereas sqlcmd and
        /// SQL Server Management Studio run the preceding batch that many times.
        /// </summary>
        private static readonly Regex GoLine = new Regex(@"^[ \t]*GO[ \t]*(?:\d+[ \t]*)?;?[ \t]*\r?$", RegexOptions.Multiline | RegexOptions.IgnoreCase);

        private static readonly HashSet<string> StatementStarts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "SELECT", "INSERT", "UPDATE", "DELETE", "CREATE", "ALTER", "DROP", "EXEC", "EXECUTE", "DECLARE", "SET", "IF",
            "ELSE", "BEGIN", "END", "PRINT", "USE", "TRUNCATE", "RETURN", "GRANT", "DENY", "REVOKE", "DBCC", "COMMIT",
            "ROLLBACK", "RECONFIGURE", "WHILE", "RAISERROR"
        };

        /// <summary>The batches of a script: the text between lines that hold only GO.</summary>
        internal static IEnumerable<string> Batches(string script)
        {
            return GoLine.Split(script ?? "").Where(b => b.Trim().Length > 0);
        }

        internal static List<Token> Tokenize(string text)
        {
            List<Token> tokens = new List<Token>();
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                int start = i;
                if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (c == '-' && At(text, i + 1) == '-')
                {
                    while (i < text.Length && text[i] != '\n')
                    {
                        i++;
                    }
                }
                else if (c == '/' && At(text, i + 1) == '*')
                {
                    int depth = 0;
                    do
                    {
                        if (text[i] == '/' && At(text, i + 1) == '*')
                        {
                            depth++;
                            i += 2;
                        }
                        else if (text[i] == '*' && At(text, i + 1) == '/')
                        {
                            depth--;
                            i += 2;
                        }
                        else
                        {
                            i++;
                        }
                    }
                    while (depth > 0 && i < text.Length);
                }
                else if (c == '\'' || ((c == 'N' || c == 'n') && At(text, i + 1) == '\''))
                {
                    i = c == '\'' ? i : i + 1;
                    string value = Quoted(text, ref i, '\'', '\'');
                    tokens.Add(new Token(TokenKind.String, text.Substring(start, i - start), value, start, i));
                }
                else if (c == '[' || c == '"')
                {
                    string value = Quoted(text, ref i, c, c == '[' ? ']' : '"');
                    tokens.Add(new Token(TokenKind.Identifier, text.Substring(start, i - start), value, start, i));
                }
                else if (c == '@')
                {
                    bool system = At(text, i + 1) == '@';
                    i += system ? 2 : 1;
                    while (i < text.Length && IsWordChar(text[i]))
                    {
                        i++;
                    }
                    string word = text.Substring(start, i - start);
                    tokens.Add(new Token(system ? TokenKind.SystemVariable : TokenKind.Variable, word, word, start, i));
                }
                else if (char.IsDigit(c) || (c == '.' && char.IsDigit(At(text, i + 1))))
                {
                    if (c == '0' && (At(text, i + 1) == 'x' || At(text, i + 1) == 'X'))
                    {
                        i += 2;
                    }
                    while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '.'
                        || ((text[i] == '+' || text[i] == '-') && (text[i - 1] == 'e' || text[i - 1] == 'E'))))
                    {
                        i++;
                    }
                    string number = text.Substring(start, i - start);
                    tokens.Add(new Token(TokenKind.Number, number, number, start, i));
                }
                else if (IsWordChar(c))
                {
                    while (i < text.Length && IsWordChar(text[i]))
                    {
                        i++;
                    }
                    string word = text.Substring(start, i - start);
                    tokens.Add(new Token(TokenKind.Word, word, word, start, i));
                }
                else
                {
                    string two = i + 1 < text.Length ? text.Substring(i, 2) : "";
                    string symbol = new[] { "<=", ">=", "<>", "!=", "!<", "!>", "||", "+=", "-=", "*=", "/=" }.Contains(two) ? two : c.ToString();
                    i += symbol.Length;
                    tokens.Add(new Token(TokenKind.Symbol, symbol, symbol, start, i));
                }
            }
            return tokens;
        }

        private static char At(string text, int i)
        {
            return i < text.Length ? text[i] : '\0';
        }

        private static bool IsWordChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_' || c == '#' || c == '$';
        }

        private static string Quoted(string text, ref int i, char open, char close)
        {
            StringBuilder value = new StringBuilder();
            i++;
            while (i < text.Length)
            {
                if (text[i] == close)
                {
                    if (At(text, i + 1) == close)
                    {
                        value.Append(close);
                        i += 2;
                        continue;
                    }
                    i++;
                    return value.ToString();
                }
                value.Append(text[i]);
                i++;
            }
            throw new InvalidOperationException("Unclosed quotation mark after the character string '" + value + "'.");
        }

        /// <summary>Parses a batch; a first statement that is a procedure name, alone or followed by its
        /// arguments (a variable, literal, NULL or DEFAULT), is a call without EXEC.</summary>
        internal static List<Statement> ParseBatch(string batch)
        {
            List<Statement> statements = Parse(Tokenize(batch), batch);
            SimpleStatement first = statements.Count > 0 ? statements[0] as SimpleStatement : null;
            List<Token> t = first == null ? null : first.Tokens;
            if (t != null && !(t[0].Kind == TokenKind.Word && StatementStarts.Contains(t[0].Text)))
            {
                int i = 0;
                while (i + 2 < t.Count && t[i].IsName && t[i + 1].IsSymbol("."))
                {
                    i += 2;
                }
                Token next = i + 1 < t.Count ? t[i + 1] : null;
                if (t[i].IsName && (next == null || next.Kind == TokenKind.Variable || next.Kind == TokenKind.String
                    || next.Kind == TokenKind.Number || next.Is("NULL", "DEFAULT")))
                {
                    t.Insert(0, Token.Word("EXEC"));
                }
            }
            return statements;
        }

        /// <summary>Parses a batch (or a procedure body) into statements.</summary>
        internal static List<Statement> Parse(List<Token> tokens, string text)
        {
            int position = 0;
            List<Statement> statements = new List<Statement>();
            while (SkipSemicolons(tokens, ref position))
            {
                statements.Add(ParseStatement(tokens, text, ref position));
            }
            return statements;
        }

        private static bool SkipSemicolons(List<Token> tokens, ref int position)
        {
            while (position < tokens.Count && tokens[position].IsSymbol(";"))
            {
                position++;
            }
            return position < tokens.Count;
        }

        private static Statement ParseStatement(List<Token> tokens, string text, ref int position)
        {
            Token first = tokens[position];
            Token second = position + 1 < tokens.Count ? tokens[position + 1] : null;
            if (first.Is("BEGIN") && second != null && second.Is("TRY"))
            {
                TryStatement statement = new TryStatement { Try = Block(tokens, text, ref position, "TRY") };
                SkipSemicolons(tokens, ref position);
                if (position + 1 >= tokens.Count || !tokens[position].Is("BEGIN") || !tokens[position + 1].Is("CATCH"))
                {
                    throw new InvalidOperationException("Incorrect syntax: END TRY must be followed by BEGIN CATCH.");
                }
                statement.Catch = Block(tokens, text, ref position, "CATCH");
                return statement;
            }
            if (first.Is("BEGIN") && (second == null || !second.Is("TRAN", "TRANSACTION", "DISTRIBUTED")))
            {
                return Block(tokens, text, ref position, null);
            }
            if (first.Is("IF"))
            {
                position++;
                IfStatement statement = new IfStatement();
                statement.Condition = Until(tokens, ref position, null);
                if (!SkipSemicolons(tokens, ref position))
                {
                    throw new InvalidOperationException("Incorrect syntax near the end of IF.");
                }
                statement.Then = ParseStatement(tokens, text, ref position);
                SkipSemicolons(tokens, ref position);
                if (position < tokens.Count && tokens[position].Is("ELSE"))
                {
                    position++;
                    SkipSemicolons(tokens, ref position);
                    statement.Else = ParseStatement(tokens, text, ref position);
                }
                return statement;
            }
            int start = position;
            List<Token> statementTokens;
            // CREATE or ALTER of a procedure, view, trigger or function is accepted anywhere in
            // the batch and swallows every remaining token, whereas SQL Server rejects such a
            // statement unless it is the first one in its batch.
            if ((first.Is("CREATE", "ALTER") && second != null && second.Is("PROC", "PROCEDURE", "VIEW", "TRIGGER", "FUNCTION")))
            {
                statementTokens = tokens.GetRange(position, tokens.Count - position);
                position = tokens.Count;
            }
            else
            {
                position++;
                statementTokens = new List<Token> { first };
                statementTokens.AddRange(Until(tokens, ref position, first));
            }
            Token last = statementTokens[statementTokens.Count - 1];
            return new SimpleStatement { Tokens = statementTokens, Source = text.Substring(tokens[start].Start, last.End - tokens[start].Start) };
        }

        /// <summary>BEGIN [kind] statements END [kind], kind being TRY, CATCH or none.</summary>
        private static BlockStatement Block(List<Token> tokens, string text, ref int position, string kind)
        {
            position += kind == null ? 1 : 2;
            BlockStatement block = new BlockStatement();
            while (SkipSemicolons(tokens, ref position) && !tokens[position].Is("END"))
            {
                block.Body.Add(ParseStatement(tokens, text, ref position));
            }
            if (position >= tokens.Count || (kind != null && (position + 1 >= tokens.Count || !tokens[position + 1].Is(kind))))
            {
                throw new InvalidOperationException("Incorrect syntax: BEGIN " + kind + " without END " + kind + ".");
            }
            position += kind == null ? 1 : 2;
            return block;
        }

        /// <summary>Tokens up to the start of the next statement, at paren depth 0 and outside CASE.</summary>
        private static List<Token> Until(List<Token> tokens, ref int position, Token first)
        {
            List<Token> result = new List<Token>();
            int depth = 0;
            int caseDepth = 0;
            bool insertSource = false;
            bool allowOne = first != null && first.Is("WITH");
            bool grantTarget = false;
            string firstWord = first == null ? "" : first.Text.ToUpperInvariant();
            while (position < tokens.Count)
            {
                Token token = tokens[position];
                if (depth == 0 && token.IsSymbol(";"))
                {
                    break;
                }
                if (token.IsSymbol("("))
                {
                    depth++;
                }
                else if (token.IsSymbol(")"))
                {
                    depth--;
                }
                else if (token.Is("CASE"))
                {
                    caseDepth++;
                }
                else if (depth == 0 && caseDepth > 0 && token.Is("END"))
                {
                    caseDepth--;
                    result.Add(token);
                    position++;
                    continue;
                }
                else if (depth == 0 && caseDepth == 0 && token.Kind == TokenKind.Word && StatementStarts.Contains(token.Text))
                {
                    Token previous = result.Count > 0 ? result[result.Count - 1] : first;
                    bool continues =
                        (token.Is("SELECT") && previous != null && previous.Is("UNION", "ALL", "EXCEPT", "INTERSECT"))
                        || (firstWord == "INSERT" && !insertSource && token.Is("SELECT", "EXEC", "EXECUTE"))
                        || (firstWord == "UPDATE" && token.Is("SET"))
                        || (firstWord == "ALTER" && token.Is("SET", "DROP"))
                        || (firstWord != "SET" && token.Is("DELETE", "UPDATE") && previous != null && previous.Is("ON"))
                        || (token.Is("ROLLBACK") && previous != null && previous.Is("WITH"))
                        || ((firstWord == "GRANT" || firstWord == "DENY" || firstWord == "REVOKE") && !grantTarget)
                        || (firstWord != "SET" && token.Is("SET") && previous != null && previous.Is("ON", "DELETE", "UPDATE"))
                        || allowOne;
                    if (!continues)
                    {
                        break;
                    }
                    allowOne = false;
                    if (firstWord == "INSERT")
                    {
                        insertSource = true;
                    }
                }
                if (token.Is("VALUES"))
                {
                    insertSource = true;
                }
                if (token.Is("TO", "FROM") && (firstWord == "GRANT" || firstWord == "DENY" || firstWord == "REVOKE"))
                {
                    grantTarget = true;
                }
                result.Add(token);
                position++;
            }
            return result;
        }
    }
}
