// Stand-in for Microsoft SQL Server used by the project's runs and tests (a TDS server on loopback
// handing the SQL on to SQLite), not the real product. This file: a small rule-based T-SQL -> SQLite translator.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServer
{
    enum TokKind { Word, Ident, Str, Num, Param, Op }

    sealed class Tok
    {
        public readonly TokKind K;
        public readonly string T;
        public bool Sp;
        public Tok(TokKind k, string t, bool sp = true) { K = k; T = t; Sp = sp; }
        public string U => K == TokKind.Word ? T.ToUpperInvariant() : K == TokKind.Op ? T : "";
        public bool Is(string s) => (K == TokKind.Word || K == TokKind.Op) && string.Equals(T, s, StringComparison.OrdinalIgnoreCase);
        /// <summary>The identifier without [] or "" quoting.</summary>
        public string Name => K == TokKind.Ident ? T.Substring(1, T.Length - 2).Replace("]]", "]").Replace("\"\"", "\"") : K == TokKind.Str ? T.Substring(1, T.Length - 2).Replace("''", "'") : T;
        public override string ToString() => T;
    }

    /// <summary>A parsed statement: plain tokens, an IF with branches, or a BEGIN ... END block.</summary>
    sealed class Stmt
    {
        public List<Tok> Toks;
        public List<Tok> Cond;
        public List<Stmt> Then, Else, Block;
    }

    /// <summary>What a plain statement becomes for SQLite.</summary>
    sealed class Plan
    {
        public readonly List<string> Sql = new List<string>();
        public bool UsesCatalog;
        public string RebuildTable, RebuildColumn, NewDefault; // ALTER TABLE ... ADD DEFAULT / ALTER COLUMN
        public List<Tok> NewColumnDef;
    }

    sealed class SqlError : Exception
    {
        public readonly int Number;
        public SqlError(string message, int number = 50000) : base(message) { Number = number; }
    }

    static class SqlTranslator
    {
        // ---------------------------------------------------------------- tokens

        public static List<Tok> Tokenize(string s)
        {
            var list = new List<Tok>();
            int i = 0, n = s.Length;
            bool sp = false;
            while (i < n)
            {
                char c = s[i], d = i + 1 < n ? s[i + 1] : '\0';
                int st = i;
                if (char.IsWhiteSpace(c)) { i++; sp = true; continue; }
                if (c == '-' && d == '-') { while (i < n && s[i] != '\n') i++; sp = true; continue; }
                if (c == '/' && d == '*') { int e = s.IndexOf("*/", i + 2, StringComparison.Ordinal); i = e < 0 ? n : e + 2; sp = true; continue; }
                TokKind k;
                if ((c == 'N' || c == 'n') && d == '\'') { st = ++i; c = '\''; }
                if (c == '\'' || c == '[' || c == '"')
                {
                    char close = c == '[' ? ']' : c;
                    for (i++; i < n; i++)
                        if (s[i] == close) { if (i + 1 < n && s[i + 1] == close) i++; else break; }
                    if (i >= n) throw new SqlError("Unclosed quotation mark after the character string '" + s.Substring(st) + "'.", 105);
                    i++;
                    k = c == '\'' ? TokKind.Str : TokKind.Ident;
                }
                else if (c == '0' && (d == 'x' || d == 'X'))
                {
                    for (i += 2; i < n && Uri.IsHexDigit(s[i]); i++) { }
                    list.Add(new Tok(TokKind.Str, "x'" + s.Substring(st + 2, i - st - 2) + "'", sp)); sp = false; continue;
                }
                else if (char.IsDigit(c) || (c == '.' && char.IsDigit(d)))
                {
                    while (i < n && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                    if (i < n && (s[i] == 'e' || s[i] == 'E') && i + 1 < n && (char.IsDigit(s[i + 1]) || ((s[i + 1] == '+' || s[i + 1] == '-') && i + 2 < n && char.IsDigit(s[i + 2]))))
                        for (i += 2; i < n && char.IsDigit(s[i]); i++) { }
                    k = TokKind.Num;
                }
                else if (c == '@' || IsWordChar(c) && !char.IsDigit(c))
                {
                    i++;
                    while (i < n && (IsWordChar(s[i]) || c == '@' && s[i] == '@')) i++;
                    k = c == '@' ? TokKind.Param : TokKind.Word;
                }
                else
                {
                    string two = i + 1 < n ? s.Substring(i, 2) : "";
                    i += two == "<>" || two == "!=" || two == "<=" || two == ">=" || two == "||" || two == "!<" || two == "!>" ? 2 : 1;
                    k = TokKind.Op;
                }
                list.Add(new Tok(k, s.Substring(st, i - st), sp));
                sp = false;
            }
            return list;
        }

        static bool IsWordChar(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '#' || c == '$';

        public static string Join(IEnumerable<Tok> toks)
        {
            var sb = new StringBuilder();
            foreach (var t in toks) { if (t.Sp && sb.Length > 0) sb.Append(' '); sb.Append(t.T); }
            return sb.ToString();
        }

        static List<Tok> Toks(string sql) { var t = Tokenize(sql); if (t.Count > 0) t[0].Sp = true; return t; }

        static int Match(List<Tok> t, int open)
        {
            for (int i = open, depth = 0; i < t.Count; i++)
            {
                if (t[i].Is("(")) depth++;
                else if (t[i].Is(")") && --depth == 0) return i;
            }
            throw new SqlError("Incorrect syntax: missing ')'.", 102);
        }

        static List<List<Tok>> SplitCommas(List<Tok> t, int from, int to)
        {
            var parts = new List<List<Tok>> { new List<Tok>() };
            for (int i = from, depth = 0; i < to; i++)
            {
                if (t[i].Is("(")) depth++; else if (t[i].Is(")")) depth--;
                if (depth == 0 && t[i].Is(",")) parts.Add(new List<Tok>()); else parts[parts.Count - 1].Add(t[i]);
            }
            return parts;
        }

        public static IEnumerable<string> SplitGo(string script) =>
            Regex.Split(script, @"^[ \t]*GO[ \t]*\d*[ \t]*\r?$", RegexOptions.Multiline | RegexOptions.IgnoreCase).Where(b => b.Trim().Length > 0);

        // ---------------------------------------------------------------- statements

        static readonly HashSet<string> StmtStart = new HashSet<string> {
            "SELECT", "INSERT", "UPDATE", "DELETE", "BEGIN", "SET", "CREATE", "ALTER", "DROP", "EXEC", "EXECUTE", "PRINT", "RETURN",
            "IF", "DECLARE", "TRUNCATE", "COMMIT", "ROLLBACK", "MERGE", "SAVE", "USE", "RAISERROR", "THROW", "WHILE", "ELSE", "END", "GO" };

        public static List<Stmt> Parse(string sql)
        {
            var t = Tokenize(sql);
            int i = 0;
            var list = ParseList(t, ref i, false);
            if (i < t.Count) throw new SqlError("Incorrect syntax near '" + t[i].T + "'.", 156);
            return list;
        }

        static List<Stmt> ParseList(List<Tok> t, ref int i, bool inBlock)
        {
            var list = new List<Stmt>();
            while (i < t.Count)
            {
                if (t[i].Is(";") || t[i].Is("GO")) { i++; continue; }
                if (t[i].Is("END") || t[i].Is("ELSE")) break;
                list.Add(ParseStmt(t, ref i));
            }
            return list;
        }

        static bool IsTranWord(List<Tok> t, int i) => i < t.Count && (t[i].Is("TRAN") || t[i].Is("TRANSACTION") || t[i].Is("DISTRIBUTED"));

        static Stmt ParseStmt(List<Tok> t, ref int i)
        {
            string w0 = t[i].U;
            if (w0 == "IF")
            {
                int start = ++i;
                for (int depth = 0; i < t.Count; i++)
                {
                    if (t[i].Is("(")) depth++;
                    else if (t[i].Is(")")) depth--;
                    else if (depth == 0 && i > start && t[i].K == TokKind.Word && StmtStart.Contains(t[i].U)) break;
                }
                if (i >= t.Count) throw new SqlError("Incorrect syntax near the end of the IF statement.", 102);
                var s = new Stmt { Cond = t.GetRange(start, i - start), Then = new List<Stmt> { ParseStmt(t, ref i) } };
                int save = i;
                while (i < t.Count && t[i].Is(";")) i++;
                if (i < t.Count && t[i].Is("ELSE")) { i++; s.Else = new List<Stmt> { ParseStmt(t, ref i) }; }
                else i = save;
                return s;
            }
            if (w0 == "BEGIN" && !IsTranWord(t, i + 1))
            {
                i++;
                var s = new Stmt { Block = ParseList(t, ref i, true) };
                if (i >= t.Count || !t[i].Is("END")) throw new SqlError("Incorrect syntax: BEGIN without END.", 102);
                i++;
                return s;
            }
            if (w0 == "ELSE" || w0 == "END") throw new SqlError("Incorrect syntax near '" + t[i].T + "'.", 156);
            int st = i++;
            bool seenSet = false, seenValues = false, seenSelect = w0 == "SELECT", seenMain = false;
            for (int depth = 0, caseDepth = 0; i < t.Count; i++)
            {
                var k = t[i];
                if (k.Is("(")) { depth++; continue; }
                if (k.Is(")")) { depth--; continue; }
                if (depth > 0) continue;
                if (k.Is(";")) break;
                if (k.K != TokKind.Word) continue;
                string u = k.U, prev = t[i - 1].U;
                if (u == "CASE") { caseDepth++; continue; }
                if (u == "END") { if (caseDepth-- > 0) continue; break; }
                if (caseDepth > 0) continue;
                bool ends;
                switch (u)
                {
                    case "SELECT":
                        ends = !(prev == "UNION" || prev == "ALL" || prev == "EXCEPT" || prev == "INTERSECT" || prev == "AS" || prev == "(")
                               && !(w0 == "INSERT" && !seenValues && !seenSelect) && !(w0 == "WITH" && !seenMain);
                        seenSelect = seenMain = true;
                        break;
                    case "SET":
                        ends = !(w0 == "UPDATE" && !seenSet) && prev != "DELETE" && prev != "UPDATE";
                        seenSet = true;
                        break;
                    case "VALUES": seenValues = true; ends = false; break;
                    case "INSERT": case "UPDATE": case "DELETE":
                        ends = prev != "ON" && !(w0 == "WITH" && !seenMain);
                        seenMain = true;
                        break;
                    case "IF": ends = prev != "TABLE" && prev != "VIEW" && prev != "INDEX"; break;
                    case "ALTER": case "DROP": ends = w0 != "ALTER"; break;
                    default: ends = StmtStart.Contains(u); break;
                }
                if (ends) break;
            }
            return new Stmt { Toks = t.GetRange(st, i - st) };
        }

        // ---------------------------------------------------------------- expression rules

        static readonly HashSet<string> TextTypes = new HashSet<string> { "char", "varchar", "nchar", "nvarchar", "text", "ntext", "sysname", "uniqueidentifier", "xml" };

        /// <summary>SQLite target of a T-SQL type in CAST/CONVERT: TEXT, INTEGER, REAL, BLOB, DATE, DATETIME (= keep) or the name as is.</summary>
        static string CastTarget(List<Tok> type)
        {
            string b = type.Count > 0 ? type[0].Name.ToLowerInvariant() : "";
            if (TextTypes.Contains(b)) return "TEXT";
            switch (b)
            {
                case "int": case "integer": case "bigint": case "smallint": case "tinyint": case "bit": return "INTEGER";
                case "float": case "real": case "decimal": case "numeric": case "money": case "smallmoney": return "REAL";
                case "varbinary": case "binary": case "image": return "BLOB";
                case "date": return "DATE";
                case "datetime": case "datetime2": case "smalldatetime": case "datetimeoffset": case "time": return "DATETIME";
                default: return Join(type);
            }
        }

        static readonly HashSet<string> NumberFunctions = new HashSet<string> { "LEN", "DATALENGTH", "CHARINDEX", "COUNT", "ABS", "ROUND", "YEAR", "MONTH", "DAY" };

        static bool IsTextGroup(List<Tok> t, int from, int to, Func<string, bool> textParam)
        {
            if (from >= 0 && from < t.Count && t[from].K == TokKind.Word && NumberFunctions.Contains(t[from].U)) return false;
            for (int i = Math.Max(from, 0); i <= to && i < t.Count; i++)
                if (t[i].K == TokKind.Str || t[i].K == TokKind.Param && textParam(t[i].T) || TextTypes.Contains(t[i].Name.ToLowerInvariant()) || t[i].Is("TEXT"))
                    return true;
            return false;
        }

        static bool TextBefore(List<Tok> o, Func<string, bool> textParam)
        {
            if (o.Count == 0) return false;
            int end = o.Count - 1;
            if (!o[end].Is(")")) return IsTextGroup(o, end, end, textParam);
            for (int i = end, depth = 0; i >= 0; i--)
            {
                if (o[i].Is(")")) depth++;
                else if (o[i].Is("(") && --depth == 0) return IsTextGroup(o, i > 0 && o[i - 1].K == TokKind.Word ? i - 1 : i, end, textParam);
            }
            return false;
        }

        static bool TextAfter(List<Tok> t, int i, Func<string, bool> textParam)
        {
            if (i >= t.Count) return false;
            if (i + 1 < t.Count && t[i].K == TokKind.Word && t[i + 1].Is("(")) return IsTextGroup(t, i, Match(t, i + 1), textParam);
            return IsTextGroup(t, i, i, textParam);
        }

        static string ObjectIdSql(List<Tok> args)
        {
            string name = args[0].Name.Split('.').Last().Trim('[', ']', '"');
            string type = args.Count > 2 ? args[2].Name.Trim().ToUpperInvariant() : "";
            string kinds = type == "" ? "'table','view'" : type == "U" ? "'table'" : type == "V" ? "'view'" : null;
            return kinds == null ? "(SELECT NULL)" :
                "(SELECT rowid FROM main.sqlite_master WHERE type IN (" + kinds + ") AND name = '" + name.Replace("'", "''") + "' COLLATE NOCASE)";
        }

        /// <summary>Applies the expression-level rules to a token list.</summary>
        static List<Tok> Rewrite(List<Tok> t, Func<string, bool> textParam, Plan plan)
        {
            var o = new List<Tok>();
            var limits = new Dictionary<int, List<Tok>>();
            for (int i = 0; i <= t.Count; i++)
            {
                if (limits.TryGetValue(i, out var lim)) o.AddRange(lim);
                if (i == t.Count) break;
                var k = t[i];
                Tok at(int d) => i + d < t.Count ? t[i + d] : new Tok(TokKind.Op, "");
                string u = k.U;
                if ((u == "DBO" || k.K == TokKind.Ident && k.Name.Equals("dbo", StringComparison.OrdinalIgnoreCase)) && at(1).Is("."))
                {
                    if (i + 2 < t.Count) t[i + 2].Sp = k.Sp;
                    i++; continue;
                }
                if ((u == "SYS" || u == "INFORMATION_SCHEMA") && at(1).Is(".") && at(2).K == TokKind.Word)
                {
                    o.Add(new Tok(TokKind.Word, u.ToLowerInvariant() + "_" + at(2).T.ToLowerInvariant(), k.Sp));
                    plan.UsesCatalog = true; i += 2; continue;
                }
                if (u == "SYSOBJECTS") { o.Add(new Tok(TokKind.Word, "sys_sysobjects", k.Sp)); plan.UsesCatalog = true; continue; }
                if (k.Is("{") && (at(1).Is("ts") || at(1).Is("d") || at(1).Is("t")) && at(2).K == TokKind.Str && at(3).Is("}"))
                {
                    o.Add(new Tok(TokKind.Str, at(2).T, k.Sp)); i += 3; continue;
                }
                if (k.Is("{") && at(1).Is("fn")) { i++; continue; }
                if (k.Is("}")) continue;
                if (u == "OBJECT_ID" && at(1).Is("("))
                {
                    int close = Match(t, i + 1);
                    o.AddRange(Toks(ObjectIdSql(t.GetRange(i + 2, close - i - 2))));
                    i = close; continue;
                }
                if (u == "DATEADD" && at(1).Is("(") && at(2).K == TokKind.Word)
                {
                    o.Add(k); o.Add(at(1)); o.Add(new Tok(TokKind.Str, "'" + at(2).T.ToLowerInvariant() + "'", at(2).Sp)); i += 2; continue;
                }
                if (u == "ISNULL" && at(1).Is("(")) { o.Add(new Tok(TokKind.Word, "ifnull", k.Sp)); continue; }
                if (u == "CURRENT_TIMESTAMP") { o.AddRange(Toks("GETDATE()")); continue; }
                if (u == "SCOPE_IDENTITY" && at(1).Is("(")) { o.Add(new Tok(TokKind.Word, "last_insert_rowid", k.Sp)); continue; }
                if (k.K == TokKind.Param && k.T.StartsWith("@@"))
                {
                    string v = k.T.ToUpperInvariant() == "@@ROWCOUNT" ? "changes()" : k.T.ToUpperInvariant() == "@@IDENTITY" ? "last_insert_rowid()"
                             : k.T.ToUpperInvariant() == "@@VERSION" ? "'Microsoft SQL Server 2008 R2 (RTM) - 10.50.1600.1 (stand-in on SQLite)'"
                             : k.T.ToUpperInvariant() == "@@SPID" ? "51" : "0";
                    o.AddRange(Toks(v)); continue;
                }
                if ((u == "CAST" || u == "CONVERT") && at(1).Is("("))
                {
                    int close = Match(t, i + 1);
                    List<Tok> expr, type;
                    if (u == "CAST")
                    {
                        int asAt = -1;
                        for (int j = i + 2, depth = 0; j < close && asAt < 0; j++)
                        {
                            if (t[j].Is("(")) depth++; else if (t[j].Is(")")) depth--;
                            else if (depth == 0 && t[j].Is("AS")) asAt = j;
                        }
                        if (asAt < 0) throw new SqlError("Incorrect syntax near 'CAST'.", 102);
                        expr = t.GetRange(i + 2, asAt - i - 2); type = t.GetRange(asAt + 1, close - asAt - 1);
                    }
                    else
                    {
                        var args = SplitCommas(t, i + 2, close);
                        type = args[0]; expr = args.Count > 1 ? args[1] : new List<Tok>();
                    }
                    var inner = Rewrite(expr, textParam, plan);
                    string target = CastTarget(type);
                    string sql = target == "DATE" ? "date(" + Join(inner) + ")" : target == "DATETIME" ? "(" + Join(inner) + ")" : "CAST(" + Join(inner) + " AS " + target + ")";
                    o.AddRange(Toks(sql));
                    i = close; continue;
                }
                if (u == "SELECT")
                {
                    int j = i + 1;
                    if (at(1).Is("DISTINCT") || at(1).Is("ALL")) j++;
                    if (j < t.Count && t[j].Is("TOP"))
                    {
                        List<Tok> n;
                        int end;
                        if (j + 1 < t.Count && t[j + 1].Is("(")) { end = Match(t, j + 1); n = t.GetRange(j + 1, end - j); }
                        else { end = j + 1; n = t.GetRange(j + 1, 1); }
                        if (end + 1 < t.Count && t[end + 1].Is("PERCENT")) end++;
                        if (end + 2 < t.Count && t[end + 1].Is("WITH") && t[end + 2].Is("TIES")) end += 2;
                        int stop = end + 1;
                        for (int depth = 0; stop < t.Count; stop++)
                        {
                            if (t[stop].Is("(")) depth++;
                            else if (t[stop].Is(")") && depth-- == 0) break;
                            else if (depth == 0 && (t[stop].Is(";") || t[stop].Is("UNION"))) break;
                        }
                        if (!limits.TryGetValue(stop, out var l)) limits[stop] = l = new List<Tok>();
                        l.Add(new Tok(TokKind.Word, "LIMIT")); l.AddRange(Rewrite(n, textParam, plan));
                        o.AddRange(t.GetRange(i, j - i));
                        i = end; continue;
                    }
                }
                if (k.Is("+") && (TextBefore(o, textParam) || TextAfter(t, i + 1, textParam))) { o.Add(new Tok(TokKind.Op, "||", k.Sp)); continue; }
                if (u == "WITH" && at(1).Is("(")) { i = Match(t, i + 1); continue; }
                if (u == "CLUSTERED" || u == "NONCLUSTERED" || u == "ROWGUIDCOL") continue;
                if (u == "ON" && (at(1).Is("PRIMARY") || at(1).K == TokKind.Ident && at(1).Name.Equals("PRIMARY", StringComparison.OrdinalIgnoreCase)) && !at(2).Is(".")) { i++; continue; }
                if (u == "TEXTIMAGE_ON") { i++; continue; }
                if (u == "NOT" && at(1).Is("FOR") && at(2).Is("REPLICATION")) { i += 2; continue; }
                if (u == "INCLUDE" && at(1).Is("(") && t[0].Is("CREATE")) { i = Match(t, i + 1); continue; }
                if (u == "COLLATE" && i + 1 < t.Count)
                {
                    o.Add(k); o.Add(new Tok(TokKind.Word, at(1).Name.ToUpperInvariant().Contains("_CS") || at(1).Name.ToUpperInvariant().EndsWith("_BIN") ? "BINARY" : "NOCASE"));
                    i++; continue;
                }
                // SQLite folds the case of ASCII letters in names only: fold the others (Ä/ä) as SQL Server's collation does
                if ((k.K == TokKind.Word || k.K == TokKind.Ident) && k.T.Any(c => c > 127))
                    k = new Tok(k.K, new string(k.T.Select(c => c > 127 ? char.ToUpperInvariant(c) : c).ToArray()), k.Sp);
                o.Add(k);
            }
            return o;
        }

        public static string TranslateExpr(List<Tok> cond, Func<string, bool> textParam, Plan plan) => Join(Rewrite(cond, textParam, plan));

        // ---------------------------------------------------------------- statement rules

        public static Plan Translate(List<Tok> stmt, Func<string, bool> textParam)
        {
            var plan = new Plan();
            var t = Rewrite(stmt, textParam, plan);
            if (t.Count == 0) return plan;
            t[0].Sp = false;
            string u0 = t[0].U, u1 = t.Count > 1 ? t[1].U : "";
            if (u0 == "CREATE" && u1 == "TABLE") { plan.Sql.Add(CreateTable(t)); return plan; }
            if (u0 == "ALTER" && u1 == "TABLE") { AlterTable(t, plan); return plan; }
            if ((u0 == "CREATE" || u0 == "DROP" || u0 == "ALTER") && (u1 == "PROC" || u1 == "PROCEDURE" || u1 == "FUNCTION" || u1 == "TRIGGER" || u1 == "STATISTICS"))
                return plan; // not emulated: accepted and ignored
            if (u0 == "CREATE" && (u1 == "UNIQUE" || u1 == "INDEX"))
            {
                int on = t.FindIndex(x => x.Is("ON"));
                if (on > 0 && on + 2 < t.Count && t[on + 2].Is("(")) t.RemoveRange(Match(t, on + 2) + 1, t.Count - Match(t, on + 2) - 1);
            }
            if (u0 == "DROP" && u1 == "INDEX")
            {
                int on = t.FindIndex(x => x.Is("ON"));
                if (on > 0) t.RemoveRange(on, t.Count - on);
            }
            if (u0 == "TRUNCATE" && u1 == "TABLE") { plan.Sql.Add("DELETE FROM " + Join(t.Skip(2))); return plan; }
            if (u0 == "INSERT" && u1 != "INTO") t.Insert(1, new Tok(TokKind.Word, "INTO"));
            if (u0 == "DELETE" && u1 != "FROM" && t.Count > 1)
            {
                if (t.Count > 3 && t[2].Is("FROM"))
                {   // DELETE alias FROM T alias JOIN ... WHERE ...
                    plan.Sql.Add("DELETE FROM " + t[3].T + " WHERE rowid IN (SELECT " + t[1].T + ".rowid FROM " + Join(t.Skip(3)) + ")");
                    return plan;
                }
                t.Insert(1, new Tok(TokKind.Word, "FROM"));
            }
            plan.Sql.Add(Join(t));
            return plan;
        }

        /// <summary>Splits a CREATE TABLE into its definitions (columns and table constraints).</summary>
        public static List<List<Tok>> TableDefs(List<Tok> t, out int open, out int close)
        {
            open = t.FindIndex(x => x.Is("("));
            if (open < 0) throw new SqlError("Incorrect syntax in CREATE TABLE.", 102);
            close = Match(t, open);
            return SplitCommas(t, open + 1, close);
        }

        static string CreateTable(List<Tok> t)
        {
            var defs = TableDefs(t, out int open, out _);
            var outDefs = new List<string>();
            var identity = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var d in defs)
                if (d.Count > 1 && d.Any(x => x.Is("IDENTITY"))) identity.Add(d[0].Name);
            string pkIdentity = null;
            foreach (var d in defs)
            {
                if (d.Count == 0) continue;
                string u = d[0].U;
                if (u == "INDEX") continue;
                if (u == "CONSTRAINT" || u == "PRIMARY" || u == "UNIQUE" || u == "FOREIGN" || u == "CHECK")
                {
                    int pk = d.FindIndex(x => x.Is("PRIMARY"));
                    int p = d.FindIndex(x => x.Is("("));
                    if (pk >= 0 && p > 0 && Match(d, p) == p + 2 + (d[p + 2].Is("ASC") || d[p + 2].Is("DESC") ? 1 : 0) && identity.Contains(d[p + 1].Name))
                    { pkIdentity = d[p + 1].Name; continue; }
                    outDefs.Add(Join(d));
                    continue;
                }
                outDefs.Add(ColumnDef(d));
            }
            if (pkIdentity != null)
                for (int i = 0; i < outDefs.Count; i++)
                    if (Tokenize(outDefs[i])[0].Name.Equals(pkIdentity, StringComparison.OrdinalIgnoreCase))
                        outDefs[i] = Tokenize(outDefs[i])[0].T + " integer PRIMARY KEY AUTOINCREMENT";
            return "CREATE TABLE " + Join(t.GetRange(2, open - 2)) + " (" + string.Join(", ", outDefs) + ")";
        }

        /// <summary>Rewrites one column definition: T-SQL type name kept (lower case, no (max)), COLLATE NOCASE for text.</summary>
        public static string ColumnDef(List<Tok> d)
        {
            if (d.Count < 2 || d[1].Is("AS")) return Join(d);
            string type = d[1].Name.ToLowerInvariant();
            int j = 2;
            if (type == "double" && j < d.Count && d[j].Is("precision")) { type = "float"; j++; }
            string args = "";
            if (j < d.Count && d[j].Is("("))
            {
                int close = Match(d, j);
                var inner = d.GetRange(j + 1, close - j - 1);
                if (!(inner.Count == 1 && inner[0].Is("max"))) args = "(" + Join(inner).Trim() + ")";
                j = close + 1;
            }
            var rest = d.Skip(j).ToList();
            bool identity = rest.Any(x => x.Is("IDENTITY"));
            if (identity)
            {
                int id = rest.FindIndex(x => x.Is("IDENTITY"));
                int end = id + 1 < rest.Count && rest[id + 1].Is("(") ? Match(rest, id + 1) : id;
                rest.RemoveRange(id, end - id + 1);
                int pk = rest.FindIndex(x => x.Is("PRIMARY"));
                if (pk >= 0 && pk + 1 < rest.Count && rest[pk + 1].Is("KEY"))
                {
                    rest.Insert(pk + 2, new Tok(TokKind.Word, "AUTOINCREMENT"));
                    type = "integer"; args = "";
                }
            }
            bool collate = TextTypes.Contains(type) && !rest.Any(x => x.Is("COLLATE"));
            return d[0].T + " " + type + args + (collate ? " COLLATE NOCASE" : "") + (rest.Count > 0 ? " " + Join(rest).Trim() : "");
        }

        static void AlterTable(List<Tok> t, Plan plan)
        {
            if (t.Count < 4) throw new SqlError("Incorrect syntax near 'ALTER TABLE'.", 102);
            string table = t[2].T;
            int k = 3;
            if (t[k].Is("WITH") && k + 1 < t.Count) k += 2; // WITH CHECK / NOCHECK
            string op = t[k].U;
            if (op == "ADD")
            {
                int m = k + 1;
                if (m < t.Count && t[m].Is("CONSTRAINT")) m += 2;
                if (m < t.Count && t[m].Is("DEFAULT"))
                {
                    int f = t.FindIndex(m, x => x.Is("FOR"));
                    if (f < 0) throw new SqlError("Incorrect syntax near 'DEFAULT'.", 102);
                    plan.RebuildTable = t[2].Name; plan.RebuildColumn = t[f + 1].Name;
                    plan.NewDefault = Join(t.GetRange(m + 1, f - m - 1)).Trim();
                    return;
                }
                if (m < t.Count && (t[m].Is("PRIMARY") || t[m].Is("UNIQUE") || t[m].Is("FOREIGN") || t[m].Is("CHECK"))) return;
                foreach (var def in SplitCommas(t, k + 1, t.Count))
                    plan.Sql.Add("ALTER TABLE " + table + " ADD COLUMN " + ColumnDef(def));
                return;
            }
            if (op == "ALTER" && k + 2 < t.Count && t[k + 1].Is("COLUMN"))
            {
                plan.RebuildTable = t[2].Name; plan.RebuildColumn = t[k + 2].Name;
                plan.NewColumnDef = t.Skip(k + 2).ToList();
                return;
            }
            if (op == "DROP" && k + 1 < t.Count && t[k + 1].Is("COLUMN")) { plan.Sql.Add(Join(t)); return; }
            // DROP CONSTRAINT, CHECK/NOCHECK CONSTRAINT, ...: nothing to do for SQLite
        }

        /// <summary>Column definition for a rebuilt table: old definition with a new default or a new type/nullability.</summary>
        public static string RebuiltColumn(List<Tok> old, string newDefault, List<Tok> newDef)
        {
            var d = new List<Tok>(old);
            if (newDefault != null)
            {
                int i = d.FindIndex(x => x.Is("DEFAULT"));
                if (i >= 0)
                {
                    int end = i + 1 < d.Count && d[i + 1].Is("(") ? Match(d, i + 1) : Math.Min(i + 1, d.Count - 1);
                    if (i + 1 < d.Count && (d[i + 1].Is("-") || d[i + 1].Is("+"))) end++;
                    if (i >= 2 && d[i - 2].Is("CONSTRAINT")) i -= 2;
                    d.RemoveRange(i, end - i + 1);
                }
                return Join(d).Trim() + " DEFAULT (" + newDefault + ")";
            }
            // keep the old constraints except nullability/collation; take type and nullability from the new definition
            var oldDef = Tokenize(ColumnDef(old));
            int r = 2;
            if (r < oldDef.Count && oldDef[r].Is("(")) r = Match(oldDef, r) + 1;
            var keep = new List<Tok>();
            for (int i = r; i < oldDef.Count; i++)
            {
                if (oldDef[i].Is("COLLATE") || oldDef[i].Is("NOT") && i + 1 < oldDef.Count && oldDef[i + 1].Is("NULL")) { i++; continue; }
                if (oldDef[i].Is("NULL")) continue;
                keep.Add(oldDef[i]);
            }
            return ColumnDef(newDef) + (keep.Count > 0 ? " " + Join(keep).Trim() : "");
        }
    }
}
