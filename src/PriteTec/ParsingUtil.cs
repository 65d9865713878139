using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections;

namespace PriteTec
{
    //places _all_ SQL string parsing functionality in a static class
    internal static class ParsingUtil
    {
        /// <summary>
        /// Hides occurrences of Word that are glued to letters, so that a later split on
        /// whitespace-bounded Word hits only whole words. Each letter becomes a capture group, as
        /// in "([aA])([nN])([dD])". With Word "and", delimiter "#" and code "og", "band" becomes
        /// "b#og#a#n#d" and "andy" becomes "#og#a#n#dy". UnEscapeWord reverses this.
        /// </summary>
        public static string EscapeWord( string line, string Word, string delimiter, string code)
        {
            string BoxedWord  = BoxWord( Word, "([", "])");
            string ControlCode = delimiter + code;
            string EscapeCode = delimiter + code;
            ControlCode += CreatePattern(1, Word.Length, delimiter + "$", "");
            // Group numbers start at 2 because group 1 here is the preceding letter.
            EscapeCode += CreatePattern(2, (Word.Length + 1), delimiter + "$", "");
            string _line = line;
            string regexp = @"([\wæøåÆØÅ])" +BoxedWord;
            string replace = "$1" + EscapeCode;
            string unescaped = Regex.Replace(_line, regexp, replace );
            regexp = BoxedWord  + "([\\wæøåÆØÅ])";
            // Group Word.Length+1 is the trailing letter, which is kept after the escaped word.
            replace = ControlCode + "$" + (Word.Length + 1).ToString();
            return Regex.Replace( unescaped, regexp, replace );
        }

        /// <summary>
        /// Escapes Word only where the running count of "(" minus ")" is nonzero, so the word
        /// inside parentheses is protected. Pieces at depth zero, or pieces without the word, are
        /// kept as they are. The line is returned unchanged unless it has "(" and contains Word in
        /// any case.
        /// </summary>
        public static string BalancedEscapeWord(string Line, string Word, string delimiter, string code) 
        {

            string line = "";
            if (Line.IndexOf("(") > -1 && Line.ToUpper().IndexOf(Word.ToUpper()) > -1)
            {
                string regexp;
                regexp = regexp = BoxWord(Word, "[", "]");
                string ControlCode = delimiter + code + CreatePattern(1, Word.Length, delimiter + "$", "");
                // The capturing group keeps the matched separators in the split result, so the
                // pieces join back into the whole line.
                string[] ln = System.Text.RegularExpressions.Regex.Split(Line, @"(\s{0,}" + regexp + @"\s{0,})");
                int delta = 0;
                regexp = BoxWord(Word, @"([", "])");
                for (int x = 0; x < ln.Length; x++)
                {
                    string str = ln[x];
                    int strOpen = str.Replace("(", "").Length;
                    int strClose = str.Replace(")", "").Length;
                    delta += (str.Length - strOpen) - (str.Length - strClose);
                    if (delta == 0 || str.ToLower().IndexOf(Word.ToLower()) == -1)
                    {
                        line += str;
                    }
                    else
                    {
                        line += Regex.Replace(str, regexp, ControlCode);
                    }

                }
            }
            else { line = Line; }
            return line;
        }

        /// <summary>
        /// Reverses EscapeWord. With delimiter "#" and code "og", "#og#a#n#d" becomes "and". The
        /// delimiter is placed inside a character class.
        /// </summary>
        public static string UnEscapeWord(string line, string Word, string delimiter, string code)
        {
            string retval = line;
            string unescape = @"[" + delimiter + "]" + code;
            string replace = "";
            if (line.IndexOf(delimiter + code) > -1)
            {
                unescape += BoxWord(Word, @"[" + delimiter + @"]([", @"])");
                replace = CreatePattern(1, Word.Length, "$", "");
                retval = Regex.Replace(retval, unescape, replace);
            }
            return retval;
        }


        /// <summary>
        /// Joins left+n+right for n from start to len inclusive, and returns "" when start &gt;
        /// len. For example, (1, 3, "#$", "") gives "#$1#$2#$3".
        /// </summary>
        private static string CreatePattern(int start, int len, string left, string right)
        {
            string retval = "";
            for (int x = start; x <= len; x++)
            {
                retval += left + x.ToString() + right;
            }
            return retval;
        }

        /// <summary>
        /// Builds a case-insensitive pattern one character at a time. For example, "and" with "["
        /// and "]" gives "[aA][nN][dD]".
        /// </summary>
        private static string BoxWord(string Word, string left, string right)
        {
            string BoxWord = "";
            foreach (char chr in Word.ToCharArray())
            {
                BoxWord += left + chr.ToString().ToLower() + chr.ToString().ToUpper() + right;
            }
            return BoxWord;
        }
        
       
        
        /// <summary>
        /// Replaces occurances of <paramref name="Word"/> in <paramref name="Line"/> containing <paramref name="DynamicReplacementMark"/>
        /// with each string in <paramref name="ReplacementList"/> in turn
        /// 
        /// Only whole instances of the word will be replaced (demarcated by spaces).
        /// 
        /// WARNING: Weird results if <paramref name="Word"/> already appear in <paramref name="Line"/>. This should rarely happen in practice
        /// due to the Runtime naming conventions. If you believe it is needed, this function could be reworked to be more general
        /// </summary>
        /// <param name="Line">String to select visual elements from</param>
        /// <param name="Word">is expected to appear once in <paramref name="Line"/> and will be prefixed to each selection</param>
        /// <param name="DynamicReplacementMark">will be substituted in turn with each choice in ReplacementList</param>
        /// <param name="ReplacementList">List of strings to substitute for <paramref name="DynamicReplacementMark"/></param>
        /// <returns>Returns a string on the format
        /// <paramref name="Word"/> #ABC# UNION 
        /// <paramref name="Word"/> #DEF# UNION 
        /// <paramref name="Word"/> #GHI#</returns>
        public static string DynamicReplace( string Line, string Word, string Delimiter, string Code, string DynamicReplacementMark, string[] ReplacementList)
        {
            string strResult = "";
            if (Line.IndexOf(DynamicReplacementMark) > -1)
            {
                // Word must be whitespace-bounded to split. Occurrences glued to letters were
                // escaped first so they do not split.
                string BoxedWord = BoxWord(Word,"[","]");
                string[] strLookupArray = System.Text.RegularExpressions.Regex.Split(EscapeWord(Line, Word, Delimiter, Code), @"(\s{1,}" + BoxedWord + @"\s{1,})");
                string strWord = " " + Word + " ";
                foreach (string strLookupWord in strLookupArray)
                {
                    if (Word.ToLower() == strLookupWord.Trim().ToLower())
                    {
                        // Reuses the first separator exactly as written, with its case and
                        // spacing, to join the repeated copies.
                        strWord = strLookupWord;
                        break;
                    }
                }
                foreach (string str in strLookupArray)
                {
                    if (str.IndexOf(DynamicReplacementMark) > -1)
                    {
                        string strNew = null;
                        foreach (string str2 in ReplacementList)
                        {
                            // Copies after the first are trimmed and joined with strWord. For
                            // example, " x#M# " with A and B gives " xA and xB ". An empty
                            // ReplacementList leaves strNew null, so the segment is dropped.
                            strNew = (strNew != null ? strNew.TrimEnd() : null) + (strNew != null ? strWord : "") + (str.Replace(DynamicReplacementMark, str2));
                        }
                        strResult += strNew;
                    }
                    else
                    {
                        strResult += str;
                    }
                }
                strResult = UnEscapeWord(strResult, Word, Delimiter, Code);
            }
            else
            {
                strResult = Line;
            }

            return strResult;
        }

        /// <summary>
        /// Replaces comlex elements (anything that can appear on the same line as #Å# and still allow the SQL parser
        /// to break it up in individual units)
        /// 
        /// Changes the following types of objet: 
        /// column (#Å#)
        /// table.column (#Å#)
        /// column#Å#
        /// table.column#Å#
        /// 
        /// [column#Å#]
        /// [table.column#Å#]
        /// table.[column#Å#]
        /// 'column#Å#'
        /// 
        /// ([column#Å#])
        /// (table.column#Å#)
        /// </summary>
        public static string BoxExpandedSQL(string SQL,string DynamicReplacementMark)
        {
            // DynamicReplacementMark is put into the patterns unescaped, so it is read as regex
            // syntax. The innermost replacement runs first: single quotes, then double quotes,
            // then brackets. Inside these, the mark becomes "#Å#" so the later token search skips
            // it.
            string ExpandedSQL = SQL;
            if (ExpandedSQL.IndexOf(DynamicReplacementMark)>-1)
            {
                //first handle ''
                string _StringBoxedSQL = System.Text.RegularExpressions.Regex.Replace(
                                         System.Text.RegularExpressions.Regex.Replace(
                                         System.Text.RegularExpressions.Regex.Replace(SQL, @"(['].{0,})(" + DynamicReplacementMark + ")(.{0,}['])([^'])", "$1#Å#$3$4", RegexOptions.Singleline), @"([""][^""\r\n]{0,})(" + DynamicReplacementMark + @")([^""\r\n]{0,}[""])", "$1#Å#$3", RegexOptions.Singleline), "([\\[][^\\]\\r\\n]{0,})(" + DynamicReplacementMark + ")([^\\]]{0,}[\\]\\r\\n])", "$1#Å#$3", RegexOptions.Singleline);
                MatchCollection _StringMatches = System.Text.RegularExpressions.Regex.Matches(_StringBoxedSQL, @"([\wæøåÆØÅ]{0,}" + DynamicReplacementMark + "[\\wæøåÆØÅ]{0,})");
                ExpandedSQL = _StringBoxedSQL;
                
                ArrayList _ColList = new ArrayList();

                foreach (Match _StringMatch in _StringMatches) if(!_ColList.Contains (_StringMatch.Value.Replace (DynamicReplacementMark,"#Å#") )) _ColList.Add (_StringMatch.Value.Replace (DynamicReplacementMark,"#Å#") );

                // Sorting and then reversing gives descending order, so "ab#Å#c" is handled before
                // its prefix "ab#Å#".
                _ColList.Sort();

                _ColList.Reverse();

                foreach (string _Column in _ColList)
                {
                    string _PrmTrgt = _Column.Replace ("#Å#",DynamicReplacementMark ).Replace ("_","[_]");
                    // Parameters keep their "@" and are not bracketed. Other occurrences are
                    // wrapped in [ ], and then runs of brackets collapse to one pair.
                    ExpandedSQL = Regex.Replace(ExpandedSQL, "[@]" + _PrmTrgt, "@" + _Column);
                    ExpandedSQL = Regex.Replace(ExpandedSQL, @"(?<![\wæøåÆØÅ])" + _PrmTrgt, "[" + _Column + "]");
                    _PrmTrgt = "[\\[]+" + _Column.Replace ("_","[_]") + "[\\]]+";
                    ExpandedSQL = Regex.Replace(ExpandedSQL, _PrmTrgt, "["+ _Column + "]");
                }
                // Puts back the mark that was hidden inside quotes and brackets.
                ExpandedSQL = ExpandedSQL.Replace ("#Å#",DynamicReplacementMark);

            }
            
            return ExpandedSQL;
        }

        /// <summary>
        /// Cleans comments from a string.
        /// </summary>
        /// <param name="SQL">string to be cleaned</param>
        /// <returns>Returns <paramref name="SQL"/> minus content of style "/*(any content that is not *)*/" and "--(same line)"</returns>
        public static string StripSQLComments( string SQL)
        {
            string _NewSql = SQL;
            if (SQL.IndexOf("/*") > -1)
            {
                _NewSql = System.Text.RegularExpressions.Regex.Replace(_NewSql, @"[^/][/][*][^*]{0,}[*][/]", "");
            }
            if (_NewSql.IndexOf("--")>-1)
            {
                string[] _splitsql = _NewSql.Split('\n');
                _NewSql = "";
                foreach (string _ln in _splitsql)
                {
                    if (_ln.IndexOf("--")>-1)
                    {
                        // Lines cut at "--" end in "\r\n" and other lines in "\n", so the result
                        // gains a line break at the end.
                        _NewSql = _NewSql + _ln.Substring(0, _ln.IndexOf("--"))+"\r\n";
                    }
                    else
                    {
                        _NewSql = _NewSql + _ln + "\n";
                    }
                }
            }
            return _NewSql;
        }


        /// <summary>
        /// Replaces Dynamic Replacement names in the list of projected columns in a SQL SELECT statement.
        /// Any provided list of columns that does not contain the specified <paramref name="DynamicReplacementMark"/>
        /// will always be passed with its SQL unchanged
        /// Any provided list of columns that do contain the specified <paramref name="DynamicReplacementMark"/>
        /// will be replicated in the list of columns for the number of times defined in the list of replacements
        /// in <paramref name="ReplacementList"/>.
        /// </summary>
        /// <param name="SQL">SQL snippet to be altered (used for selections)</param>
        /// <param name="DynamicReplacementMark">Dynamic replacement mark string</param>
        /// <param name="ReplacementList">List of "Replaceable elements"</param>
        /// <returns>Returns a SQL string with with dynamically replicated column names on the format
        /// 'SomeColumnName' #ABC#, 'SomeColumnName#DEF#, 'SomeColumnName#GHI#'</returns>
        public static string ProjectionSQLDynReplace(string SQL, string DynamicReplacementMark, ArrayList ReplacementList)
        {
            // Splits the column list at commas that are outside parentheses. For example, "a,
            // f(x,y), c#M#" with P and Q gives "a, f(x,y), cP, cQ".
            string retval = null;
            if (SQL.IndexOf(DynamicReplacementMark) > -1)
            {
                string[] ln = System.Text.RegularExpressions.Regex.Split(SQL, ",");
                int inquote = 0;
                SQL = "";
                int i = 0;
                foreach (string line in ln)
                {

                    i++;
                    // Depth is checked before this piece's parentheses are counted, so the piece
                    // that opens "(" still joins with ",".
                    if (inquote == 0)
                    {
                        // A trailing "\r\n" is dropped from every top-level piece except the last.
                        if (line.EndsWith("\r\n") && i < ln.Length)
                        {
                            SQL = SQL + (SQL != "" ? "," : "") + line.Substring(0, line.Length - 2);
                        }
                        else
                        {
                            SQL = SQL + (SQL != "" ? "," : "") + line;
                        }
                    }
                    else
                    {
                        // Commas inside parentheses are parked as "#~#" so the second split skips
                        // them. Line 818 restores them.
                        SQL = SQL + (SQL != "" ? "#~#" : "") + line;
                    }
                    inquote += line.Length - line.Replace("(", "").Length - (line.Length - line.Replace(")", "").Length);
                }
                string[] ln2 = System.Text.RegularExpressions.Regex.Split(SQL, ",");
                foreach (string line in ln2)
                {
                    if (line.IndexOf(DynamicReplacementMark) > -1)
                    {
                        foreach (string parm in ReplacementList)
                        {
                            retval = retval + (retval != null ? "," : "") + line.Replace(DynamicReplacementMark, parm);
                        }
                    }
                    else
                    {
                        retval = retval + (retval != null ? "," : "") + line;
                    }
                }
                // With no replacements and every piece marked, no piece is left.
                retval = (retval ?? "").Replace("#~#", ",");
            }
            else
            {
                retval = SQL;
            }
            return retval;
        }

        /// <summary>
        ///  Replaces dynamic strings in selects
        /// </summary>
        public static string ReplaceDynamicSelect( string SQL, string DynamicReplacementMark, ArrayList ReplacementList)
        {
            // Splits the SQL into SELECT, FROM, WHERE and GROUP/ORDER parts. Each part repeats its
            // marked pieces, and the parts are rejoined in order.
            string projected = null;
            string cleanSQL = null;

            string sqlFrom = null;
            string sqlWhere = null;
            string sqlGroupOrder = null;

            string sqlSelect = "";
            string sqlFromClause = "";
            string sqlWhereClause = "";
            string sqlGroupOrderClause = "";

            //pre chop any Group/Order by clauses
            if (SQL.ToUpper().IndexOf("GROUP BY") > 0) sqlGroupOrderClause = SQL.Substring(SQL.ToUpper().IndexOf("GROUP BY"));
            else if (SQL.ToUpper().IndexOf("ORDER BY") > 0) sqlGroupOrderClause = SQL.Substring(SQL.ToUpper().IndexOf("ORDER BY"));
            // The tail is cut from the first GROUP BY, or else from the first ORDER BY, but only
            // when the keyword is not at position 0.
            if (sqlGroupOrderClause.Length > 0) SQL = SQL.Replace(sqlGroupOrderClause, "");

            if (SQL.ToUpper().LastIndexOf("FROM")>-1)
            {
                // extract select
                sqlFromClause = SQL.Substring(SQL.ToUpper().LastIndexOf("FROM"), 4);
                // The first six characters are taken as the SELECT keyword, whatever they are.
                sqlSelect = SQL.Substring(0, 6);
                projected = SQL.Substring(sqlSelect.Length, SQL.LastIndexOf(sqlFromClause) - sqlSelect.Length);                

                // extract where
                if (SQL.ToUpper().LastIndexOf("WHERE")>-1) 
                {
                    sqlWhereClause = SQL.Substring(SQL.ToUpper().LastIndexOf("WHERE"),5);
                    sqlWhere = SQL.Substring(SQL.LastIndexOf(sqlWhereClause) + sqlWhereClause.Length);
                }
                else
                {
                    sqlWhere = "";
                }

                // FROM text is what remains after removing the lengths of the select, column and
                // where parts.
                sqlFrom = SQL.Substring(projected.Length + sqlSelect.Length + sqlFromClause.Length, SQL.Length - (projected.Length + sqlSelect.Length + sqlFromClause.Length + sqlWhere.Length + sqlWhereClause.Length));
            }
            else
            {
                sqlWhere = "";
                sqlFrom = "";
                if (SQL.ToUpper().LastIndexOf("SELECT") > -1)
                {
                    sqlSelect = SQL.Substring(0, 6);
                    projected = SQL.Substring(sqlSelect.Length, SQL.Length - sqlSelect.Length);
                }
                else
                {
                    projected = SQL;
                }
            }
            
            cleanSQL = ProjectionSQLDynReplace(projected,DynamicReplacementMark,ReplacementList);                

            string sqlFrmClean;
            string sqlWherClean;

            // Joined pieces of FROM are repeated per replacement, with "join" as the separator.
            // Joined pieces of WHERE are repeated with "and". Each uses its own escape code.
            sqlFrmClean = ParsingUtil.DynamicReplace( sqlFrom, "join", "#", "faellesmgd",DynamicReplacementMark,(string[])ReplacementList.ToArray(typeof(String)));
            sqlWherClean = ParsingUtil.DynamicReplace( sqlWhere, "and", "#", "og",DynamicReplacementMark,(string[])ReplacementList.ToArray(typeof(String)));


            string cln1 = sqlSelect + cleanSQL;
            string cln2 = sqlFromClause + sqlFrmClean;
            string cln3 = sqlWhereClause + sqlWherClean;
               

            sqlGroupOrderClause = ProjectionSQLDynReplace(sqlGroupOrderClause, DynamicReplacementMark, ReplacementList);

            return cln1 + cln2 + cln3 + sqlGroupOrderClause;
        }

        /// <summary>
        /// Replaces dynamic strings in inserts
        /// </summary>
        public static string ReplaceDynamicInserts(string SQL, string DynamicReplacementMark, ArrayList ReplacementList)
        {
            // The split on "insert" ignores case. In each marked piece, the column list up to the
            // first ")" is repeated once
            // per replacement, with "INSERT" before every copy after the first. The rest follows
            // the last copy.
            string retval = null;
            if (SQL.IndexOf(DynamicReplacementMark) > -1)
            {
                //rewrite inserts

                // get column list
                string[] insertLines = System.Text.RegularExpressions.Regex.Split(SQL, "insert", RegexOptions.IgnoreCase);
                for (int i = 0; i < insertLines.Length; i++)
                {
                    string boxed = BoxExpandedSQL(insertLines[i], DynamicReplacementMark);
                    if (boxed.IndexOf(DynamicReplacementMark) > -1 && insertLines[i].IndexOf(")") > -1)
                    {
                        string ColumnList = boxed.Split(')')[0] + ")";
                        string rest = boxed.Substring(ColumnList.Length);

                        foreach (string parm in ReplacementList)
                        {
                            retval = retval + (retval == null ? "" : "INSERT") + ColumnList.Replace(DynamicReplacementMark, parm) + "\r\n";
                        }
                        // Removes the "\r\n" after the last copy so that rest follows on the same
                        // line.
                        retval = retval.Substring(0, retval.Length - 2);   // strip off \r\n at end of retval
                        retval += rest;
                    }
                    else
                    {
                        retval = retval + (retval == null ? "" : "INSERT") + boxed;
                    }
                }
            }
            else
            {
                retval = SQL;
            }
            return retval;
        }
    }

}
