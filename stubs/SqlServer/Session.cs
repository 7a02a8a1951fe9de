// Stand-in for Microsoft SQL Server used by the project's runs and tests (a TDS server on loopback
// handing the SQL on to SQLite), not the real product. This file: one client session on its own SQLite
// connection - runs statements, IF/ELSE, transactions and writes the answers as TDS tokens.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServer
{
    sealed class Session : IDisposable
    {
        public static readonly object Missing = new object(); // an RPC parameter sent as DEFAULT (no value)
        static long txCounter;

        readonly SqliteConnection db;
        public readonly string DbName;
        bool fmtOnly, browse, nocount, catalogReady;
        int txDepth;
        long txId;
        Dictionary<string, object> prm = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        // output of the current request
        TdsWriter w;
        bool inProc;
        int lastDoneEnd = -1;

        public Session(string dbFile, string dbName)
        {
            DbName = dbName;
            db = new SqliteConnection("Data Source=" + dbFile + ";Version=3;Default Timeout=30");
            db.Open();
            Scalar("PRAGMA busy_timeout = 30000");
        }

        public void Dispose()
        {
            try { if (txDepth > 0) Scalar("ROLLBACK"); } catch { }
            db.Dispose();
        }

        /// <summary>Connection reset (pooled connection taken again): options off, open transaction rolled back.</summary>
        public void Reset(bool keepTransaction)
        {
            fmtOnly = browse = nocount = false;
            if (!keepTransaction && txDepth > 0) { txDepth = 0; try { Scalar("ROLLBACK"); } catch { } }
        }

        object Scalar(string sql)
        {
            using (var c = new SqliteCommand(sql, db)) return c.ExecuteScalar();
        }

        // ---------------------------------------------------------------- requests

        /// <summary>Runs a SQL batch or the statement of sp_executesql; returns the error, if any.</summary>
        public Exception Run(string sql, Dictionary<string, object> parameters, TdsWriter output, bool rpc)
        {
            w = output; inProc = rpc; lastDoneEnd = -1;
            prm = parameters ?? new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            Exception error = null;
            bool savedFmtOnly = fmtOnly, savedBrowse = browse, savedNocount = nocount;
            try { Exec(SqlTranslator.Parse(sql)); }
            catch (Exception e) { error = e; WriteError(e); }
            if (rpc)
            {
                fmtOnly = savedFmtOnly; browse = savedBrowse; nocount = savedNocount; // SET inside sp_executesql ends with it
                if (error == null) w.ReturnStatus(0);
                w.Done(0xFE, error != null ? TdsWriter.DoneError : 0, 0, 0);
            }
            else if (error == null && lastDoneEnd == w.Length) w.MakeFinalDone(lastDoneEnd);
            else w.Done(0xFD, error != null ? TdsWriter.DoneError : 0, 0, 0);
            return error;
        }

        void Done(int status, int cmd, long count)
        {
            if (txDepth > 0) status |= TdsWriter.DoneInXact;
            w.Done(inProc ? (byte)0xFF : (byte)0xFD, status | TdsWriter.DoneMore, cmd, count);
            lastDoneEnd = (int)w.Length;
        }

        public void WriteError(Exception e)
        {
            string msg = Describe(e, DbName, out int number);
            w.Error(number, 16, msg, "SQLSTANDIN");
        }

        /// <summary>The error as SQL Server would word it (number and text) where the client may look.</summary>
        public static string Describe(Exception e, string dbName, out int number)
        {
            number = (e as SqlError)?.Number ?? 50000;
            string msg = e.Message;
            if (e is SqliteException)
            {   // Mono.Data.Sqlite: "<error class>\n<sqlite message>"; say it the way SQL Server does where the client may look
                msg = msg.Split('\n').Select(x => x.Trim()).LastOrDefault(x => x.Length > 0) ?? msg;
                Match m;
                if ((m = Regex.Match(msg, @"^(?:UNIQUE|PRIMARY KEY) constraint failed: ([^.,]+)")).Success)
                    { number = 2627; msg = "Violation of PRIMARY KEY constraint. Cannot insert duplicate key in object 'dbo." + m.Groups[1].Value + "'. (" + msg + ")"; }
                else if ((m = Regex.Match(msg, @"^NOT NULL constraint failed: ([^.]+)\.(.+)$")).Success)
                    { number = 515; msg = "Cannot insert the value NULL into column '" + m.Groups[2].Value + "', table '" + dbName + ".dbo." + m.Groups[1].Value + "'; column does not allow nulls."; }
                else if ((m = Regex.Match(msg, @"^no such table: (?:main\.)?(.+)$")).Success) { number = 208; msg = "Invalid object name '" + m.Groups[1].Value + "'."; }
                else if ((m = Regex.Match(msg, @"^(?:no such column: |table \S+ has no column named )(.+)$")).Success) { number = 207; msg = "Invalid column name '" + m.Groups[1].Value + "'."; }
                else if ((m = Regex.Match(msg, "^near \"(.*)\": syntax error$")).Success) { number = 102; msg = "Incorrect syntax near '" + m.Groups[1].Value + "'."; }
                else if (msg.Contains("database is locked")) { number = 1222; msg = "Lock request time out period exceeded. (" + msg + ")"; }
            }
            return msg;
        }

        /// <summary>Transaction manager request (TM_BEGIN_XACT 5, TM_COMMIT_XACT 7, TM_ROLLBACK_XACT 8, TM_SAVE_XACT 9).</summary>
        public void Transaction(int request, string name, bool beginAfter, TdsWriter output)
        {
            w = output; inProc = false;
            try
            {
                switch (request)
                {
                    case 5: Begin(); break;
                    case 7: Commit(); if (beginAfter) Begin(); break;
                    case 8: Rollback(name); if (beginAfter) Begin(); break;
                    case 9: Savepoint(name); break;
                    default: throw new SqlError("The transaction manager request " + request + " is not supported by the stand-in.");
                }
                w.Done(0xFD, 0, 0, 0);
            }
            catch (Exception e) { WriteError(e); w.Done(0xFD, TdsWriter.DoneError, 0, 0); }
        }

        void Begin()
        {
            if (txDepth++ > 0) return;
            Scalar("BEGIN IMMEDIATE");
            txId = Interlocked.Increment(ref txCounter);
            w.EnvChangeBytes(8, BitConverter.GetBytes(txId), new byte[0]);
        }

        void Commit()
        {
            if (txDepth == 0) throw new SqlError("The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.", 3902);
            if (--txDepth > 0) return;
            Scalar("COMMIT");
            w.EnvChangeBytes(9, new byte[0], BitConverter.GetBytes(txId));
        }

        void Rollback(string savepoint)
        {
            if (txDepth == 0) throw new SqlError("The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.", 3903);
            if (!string.IsNullOrEmpty(savepoint))
            {
                try { Scalar("ROLLBACK TO \"" + savepoint.Replace("\"", "\"\"") + "\""); return; } catch (SqliteException) { }
            }
            txDepth = 0;
            Scalar("ROLLBACK");
            w.EnvChangeBytes(10, new byte[0], BitConverter.GetBytes(txId));
        }

        void Savepoint(string name)
        {
            if (txDepth == 0) throw new SqlError("Cannot issue SAVE TRANSACTION when there is no active transaction.", 628);
            Scalar("SAVEPOINT \"" + name.Replace("\"", "\"\"") + "\"");
        }

        // ---------------------------------------------------------------- statements

        void Exec(List<Stmt> list)
        {
            foreach (var s in list)
            {
                if (s.Block != null) Exec(s.Block);
                else if (s.Cond != null)
                {
                    if (Condition(s.Cond)) Exec(s.Then);
                    else if (s.Else != null) Exec(s.Else);
                }
                else Plain(s.Toks);
            }
        }

        bool IsTextParam(string name) => prm.TryGetValue(name, out var v) && v is string;

        bool Condition(List<Tok> cond)
        {
            var plan = new Plan();
            string expr = SqlTranslator.TranslateExpr(cond, IsTextParam, plan);
            if (plan.UsesCatalog) EnsureCatalog();
            using (var c = new SqliteCommand("SELECT CASE WHEN " + expr + " THEN 1 ELSE 0 END", db))
            {
                Bind(c);
                return Convert.ToInt64(c.ExecuteScalar()) == 1;
            }
        }

        void Plain(List<Tok> t)
        {
            string u0 = t[0].U, u1 = t.Count > 1 ? t[1].U : "";
            string name = t.Count > 1 ? t[t.Count - 1].Name : "";
            switch (u0)
            {
                case "SET":
                    if (t.Count >= 3 && t[1].K == TokKind.Word)
                    {
                        bool on = t[2].Is("ON");
                        if (u1 == "FMTONLY") fmtOnly = on;
                        else if (u1 == "NO_BROWSETABLE") browse = on;
                        else if (u1 == "NOCOUNT") nocount = on;
                        return; // other SET options: accepted, no effect
                    }
                    throw new SqlError("The stand-in does not support variables (" + SqlTranslator.Join(t) + ").");
                case "USE": case "PRINT": case "GO": return;
                case "DECLARE": throw new SqlError("The stand-in does not support variables (DECLARE).");
                case "BEGIN":
                    if (u1 == "TRAN" || u1 == "TRANSACTION") { Begin(); Done(0, 0, 0); return; }
                    throw new SqlError("Incorrect syntax near 'BEGIN " + u1 + "'.", 156);
                case "COMMIT": Commit(); Done(0, 0, 0); return;
                case "ROLLBACK": Rollback(t.Count > 2 ? name : null); Done(0, 0, 0); return;
                case "SAVE": Savepoint(name); Done(0, 0, 0); return;
                case "SP_HELPDB": HelpDb(); return;
                case "EXEC": case "EXECUTE":
                    if (u1 == "SP_HELPDB" || u1 == "DBO" && t.Count > 3 && t[3].Is("sp_helpdb")) { HelpDb(); return; }
                    throw new SqlError("Could not find stored procedure '" + (t.Count > 1 ? t[1].Name : "") + "'.", 2812);
            }
            var plan = SqlTranslator.Translate(t, IsTextParam);
            if (plan.UsesCatalog) EnsureCatalog();
            if (plan.RebuildTable != null) { if (!fmtOnly) Rebuild(plan); Done(0, 0, 0); return; }
            if (plan.Sql.Count == 0) { Done(0, 0, 0); return; }
            foreach (var sql in plan.Sql) RunSql(sql);
        }

        void Bind(SqliteCommand c)
        {
            foreach (var tk in SqlTranslator.Tokenize(c.CommandText))
            {
                if (tk.K != TokKind.Param || tk.T.StartsWith("@@") || c.Parameters.Contains(tk.T)) continue;
                if (!prm.TryGetValue(tk.T, out var v)) throw new SqlError("Must declare the scalar variable \"" + tk.T + "\".", 137);
                if (v == Missing) throw new SqlError("The parameterized query expects the parameter '" + tk.T + "', which was not supplied.", 8178);
                c.Parameters.Add(new SqliteParameter(tk.T, v ?? DBNull.Value));
            }
        }

        void RunSql(string sql)
        {
            string first = Regex.Match(sql, @"^\s*(\w+)").Groups[1].Value.ToUpperInvariant();
            int cmd = first == "INSERT" ? TdsWriter.CmdInsert : first == "UPDATE" ? TdsWriter.CmdUpdate : first == "DELETE" ? TdsWriter.CmdDelete : first == "SELECT" ? TdsWriter.CmdSelect : 0;
            bool query = first == "SELECT" || first == "WITH" || first == "VALUES" || first == "PRAGMA";
            if (fmtOnly && !query) { Done(0, cmd, 0); return; }
            using (var c = new SqliteCommand(sql, db))
            {
                Bind(c);
                SqliteDataReader r;
                try { r = c.ExecuteReader(fmtOnly ? CommandBehavior.SchemaOnly : CommandBehavior.Default); }
                catch (SqliteException e) when (e.Message.Contains("syntax error"))
                {   // most likely T-SQL the translator does not know: show what SQLite got
                    throw new SqlError(Describe(e, DbName, out int number) + " [stand-in SQL for SQLite: " + sql + "]", number);
                }
                using (r)
                {
                    if (r.FieldCount == 0)
                    {
                        if (!nocount && (cmd == TdsWriter.CmdInsert || cmd == TdsWriter.CmdUpdate || cmd == TdsWriter.CmdDelete)) Done(TdsWriter.DoneCount, cmd, r.RecordsAffected);
                        else Done(0, cmd, 0);
                        return;
                    }
                    ResultSet(r);
                }
            }
        }

        // ---------------------------------------------------------------- result sets

        static ColKind? KindOf(string decl)
        {
            decl = (decl ?? "").ToLowerInvariant().Replace("[", "").Replace("]", "");
            int p = decl.IndexOf('(');
            if (p >= 0) decl = decl.Substring(0, p);
            switch (decl.Trim())
            {
                case "uniqueidentifier": return ColKind.Guid;
                case "int": case "integer": return ColKind.Int4;
                case "smallint": return ColKind.Int2;
                case "tinyint": return ColKind.Int1;
                case "bigint": return ColKind.Int8;
                case "bit": return ColKind.Bit;
                case "float": case "real": case "decimal": case "numeric": case "money": case "smallmoney": case "double": return ColKind.Float;
                case "datetime": case "date": case "smalldatetime": case "datetime2": case "datetimeoffset": return ColKind.DateTime;
                case "nvarchar": case "varchar": case "ntext": case "text": case "char": case "nchar": case "sysname": case "xml": case "time": return ColKind.Text;
                case "varbinary": case "image": case "binary": case "timestamp": case "rowversion": case "blob": return ColKind.Binary;
                default: return null;
            }
        }

        static readonly Regex DateLike = new Regex(@"^\d{4}-\d{2}-\d{2}([ T]\d{2}:\d{2}(:\d{2}(\.\d{1,7})?)?)?$");

        static ColKind Infer(List<object[]> rows, int i)
        {
            bool text = false, real = false, integer = false, blob = false, big = false, dates = true;
            foreach (var row in rows)
            {
                var v = row[i];
                if (v is long l) { integer = true; big |= l < int.MinValue || l > int.MaxValue; }
                else if (v is double) real = true;
                else if (v is byte[]) blob = true;
                else if (v != null && !(v is DBNull)) { text = true; dates &= v is string s && DateLike.IsMatch(s); }
            }
            if (text) return dates && !integer && !real && !blob ? ColKind.DateTime : ColKind.Text;
            if (blob) return integer || real ? ColKind.Text : ColKind.Binary;
            if (real) return ColKind.Float;
            if (integer) return big ? ColKind.Int8 : ColKind.Int4;
            return ColKind.Text;
        }

        static object Normalize(ColKind kind, object v)
        {
            if (v == null || v is DBNull) return DBNull.Value;
            var inv = CultureInfo.InvariantCulture;
            try
            {
                switch (kind)
                {
                    case ColKind.Guid:
                        if (v is Guid) return v;
                        if (v is byte[] b && b.Length == 16) return new Guid(b);
                        return Guid.TryParse(Convert.ToString(v, inv), out var g) ? (object)g : DBNull.Value;
                    case ColKind.Int1: case ColKind.Int2: case ColKind.Int4: case ColKind.Int8:
                        if (v is string si) return long.TryParse(si, NumberStyles.Any, inv, out var li) ? (object)li : DBNull.Value;
                        return Convert.ToInt64(v, inv);
                    case ColKind.Bit:
                        if (v is string sb) return sb == "1" || sb.Equals("true", StringComparison.OrdinalIgnoreCase);
                        return Convert.ToBoolean(v, inv);
                    case ColKind.Float:
                        if (v is string sf) return double.TryParse(sf, NumberStyles.Any, inv, out var d) ? (object)d : DBNull.Value;
                        return Convert.ToDouble(v, inv);
                    case ColKind.DateTime:
                        if (v is DateTime) return v;
                        if (v is DateTimeOffset dto) return dto.DateTime;
                        return DateTime.TryParse(Convert.ToString(v, inv), inv, DateTimeStyles.None, out var dt) ? (object)dt : DBNull.Value;
                    case ColKind.Binary:
                        if (v is byte[]) return v;
                        if (v is Guid gb) return gb.ToByteArray();
                        return Encoding.UTF8.GetBytes(Convert.ToString(v, inv));
                    default:
                        if (v is string) return v;
                        if (v is DateTime t) return t.ToString("yyyy-MM-dd HH:mm:ss.fff", inv);
                        if (v is Guid gt) return gt.ToString("D");
                        if (v is bool bo) return bo ? "1" : "0";
                        if (v is byte[] bt) return Encoding.UTF8.GetString(bt);
                        if (v is double db) return db.ToString("R", inv);
                        return Convert.ToString(v, inv);
                }
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException) { return DBNull.Value; }
        }

        static object Get(SqliteDataReader r, int i)
        {
            try { return r.GetValue(i); }
            catch (Exception) { try { return r.GetString(i); } catch (Exception) { return DBNull.Value; } }
        }

        void ResultSet(SqliteDataReader r)
        {
            int n = r.FieldCount;
            var cols = new List<Column>();
            for (int i = 0; i < n; i++)
            {
                string decl = r.GetDataTypeName(i);
                var kind = KindOf(decl);
                var col = new Column { Name = r.GetName(i) ?? "", Kind = kind ?? ColKind.Text, Typed = kind != null };
                if (Regex.IsMatch(decl ?? "", "timestamp|rowversion", RegexOptions.IgnoreCase)) col.Flags = 0x0001; // read-only
                cols.Add(col);
            }
            var tables = new List<string>();
            if (browse)
            {
                DataTable schema;
                try { schema = r.GetSchemaTable(); } catch (SqliteException) { schema = new DataTable(); }
                for (int i = 0; i < n && i < schema.Rows.Count; i++)
                {
                    var row = schema.Rows[i];
                    string table = row["BaseTableName"] as string, column = row["BaseColumnName"] as string;
                    if (string.IsNullOrEmpty(table) || string.IsNullOrEmpty(column)) { cols[i].Flags = 0x0001; continue; }
                    int t = tables.FindIndex(x => x.Equals(table, StringComparison.OrdinalIgnoreCase));
                    if (t < 0) { tables.Add(table); t = tables.Count - 1; }
                    cols[i].TableNum = t + 1;
                    cols[i].BaseColumn = column;
                    cols[i].IsKey = row["IsKey"] is bool k && k;
                    bool nullable = !(row["AllowDBNull"] is bool a) || a;
                    // updatability: SqlClient reads (flags & 0x0B) >> 2, so "read/write" has to be sent as 0x08 ("unknown")
                    if ((cols[i].Flags & 0x0008) != 0) cols[i].Flags = (nullable ? 0x0001 : 0) | 0x0008 | (cols[i].IsKey ? 0x4000 : 0);
                }
            }
            var rows = new List<object[]>();
            if (!fmtOnly)
                while (r.Read())
                {
                    var v = new object[n];
                    for (int i = 0; i < n; i++) v[i] = Get(r, i);
                    rows.Add(v);
                }
            for (int i = 0; i < n; i++)
            {
                if (!cols[i].Typed) cols[i].Kind = Infer(rows, i);
                foreach (var row in rows) row[i] = Normalize(cols[i].Kind, row[i]);
            }
            WriteResult(cols, rows, tables);
        }

        void WriteResult(List<Column> cols, List<object[]> rows, List<string> tables)
        {
            w.ColMetadata(cols);
            if (browse && tables.Count > 0) { w.TabName(tables); w.ColInfo(cols); }
            foreach (var row in rows) w.Row(cols, row);
            Done(nocount ? 0 : TdsWriter.DoneCount, TdsWriter.CmdSelect, rows.Count);
        }

        void HelpDb()
        {
            var cols = new List<Column> {
                new Column { Name = "name" }, new Column { Name = "db_size" }, new Column { Name = "owner" },
                new Column { Name = "dbid", Kind = ColKind.Int2 }, new Column { Name = "created" },
                new Column { Name = "status" }, new Column { Name = "compatibility_level", Kind = ColKind.Int1 } };
            var rows = new List<object[]> { new object[] { DbName, "1.00 MB", "sa", 5L, DateTime.Today.ToString("MMM dd yyyy", CultureInfo.InvariantCulture),
                "Status=ONLINE, Updateability=READ_WRITE, UserAccess=MULTI_USER, Recovery=SIMPLE, Version=661, Collation=SQL_Latin1_General_CP1_CI_AS", 100L } };
            WriteResult(cols, rows, new List<string>());
        }

        // ---------------------------------------------------------------- catalog views and table rebuilds

        void EnsureCatalog()
        {
            if (catalogReady) return;
            const string baseType = "lower(trim(CASE WHEN instr(p.type, '(') > 0 THEN substr(p.type, 1, instr(p.type, '(') - 1) ELSE p.type END))";
            foreach (var sql in new[] {
                "CREATE TEMP VIEW IF NOT EXISTS sys_tables AS SELECT rowid AS object_id, name COLLATE NOCASE AS name, 1 AS schema_id, 'U' AS type, 'USER_TABLE' AS type_desc FROM main.sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite%'",
                "CREATE TEMP VIEW IF NOT EXISTS sys_views AS SELECT rowid AS object_id, name COLLATE NOCASE AS name, 1 AS schema_id, 'V' AS type FROM main.sqlite_master WHERE type = 'view'",
                "CREATE TEMP VIEW IF NOT EXISTS sys_objects AS SELECT rowid AS object_id, name COLLATE NOCASE AS name, 1 AS schema_id, CASE type WHEN 'table' THEN 'U' ELSE 'V' END COLLATE NOCASE AS type FROM main.sqlite_master WHERE type IN ('table', 'view') AND name NOT LIKE 'sqlite%'",
                "CREATE TEMP VIEW IF NOT EXISTS sys_sysobjects AS SELECT object_id AS id, name, type, type AS xtype FROM sys_objects",
                "CREATE TEMP VIEW IF NOT EXISTS sys_columns AS SELECT m.rowid AS object_id, p.name COLLATE NOCASE AS name, p.cid + 1 AS column_id, " + baseType + " COLLATE NOCASE AS system_type_id, " + baseType + " AS user_type_id, CASE p.\"notnull\" WHEN 0 THEN 1 ELSE 0 END AS is_nullable, 0 AS is_identity FROM main.sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type IN ('table', 'view')",
                "CREATE TEMP VIEW IF NOT EXISTS sys_systypes AS SELECT DISTINCT system_type_id AS xtype, system_type_id COLLATE NOCASE AS name FROM sys_columns",
                "CREATE TEMP VIEW IF NOT EXISTS sys_types AS SELECT DISTINCT system_type_id, system_type_id AS user_type_id, system_type_id COLLATE NOCASE AS name FROM sys_columns",
                "CREATE TEMP VIEW IF NOT EXISTS information_schema_tables AS SELECT '" + DbName.Replace("'", "''") + "' AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, name COLLATE NOCASE AS TABLE_NAME, CASE type WHEN 'table' THEN 'BASE TABLE' ELSE 'VIEW' END AS TABLE_TYPE FROM main.sqlite_master WHERE type IN ('table', 'view') AND name NOT LIKE 'sqlite%'",
                "CREATE TEMP VIEW IF NOT EXISTS information_schema_columns AS SELECT '" + DbName.Replace("'", "''") + "' AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, m.name COLLATE NOCASE AS TABLE_NAME, p.name COLLATE NOCASE AS COLUMN_NAME, p.cid + 1 AS ORDINAL_POSITION, p.dflt_value AS COLUMN_DEFAULT, CASE p.\"notnull\" WHEN 0 THEN 'YES' ELSE 'NO' END AS IS_NULLABLE, " + baseType + " COLLATE NOCASE AS DATA_TYPE FROM main.sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type IN ('table', 'view')" })
                Scalar(sql);
            catalogReady = true;
        }

        /// <summary>ALTER TABLE ... ADD DEFAULT ... FOR col / ALTER COLUMN: SQLite needs the table built anew.</summary>
        void Rebuild(Plan plan)
        {
            string table = null, createSql = null;
            using (var c = new SqliteCommand("SELECT name, sql FROM main.sqlite_master WHERE type = 'table' AND name = @t COLLATE NOCASE", db))
            {
                c.Parameters.Add(new SqliteParameter("@t", plan.RebuildTable));
                using (var r = c.ExecuteReader()) if (r.Read()) { table = r.GetString(0); createSql = r.GetString(1); }
            }
            if (table == null) throw new SqlError("Cannot find the object \"" + plan.RebuildTable + "\".", 4902);
            var toks = SqlTranslator.Tokenize(createSql);
            var defs = SqlTranslator.TableDefs(toks, out _, out _);
            int col = defs.FindIndex(d => d.Count > 0 && d[0].Name.Equals(plan.RebuildColumn, StringComparison.OrdinalIgnoreCase));
            if (col < 0) throw new SqlError("Invalid column name '" + plan.RebuildColumn + "'.", 207);
            var newDefs = defs.Select((d, i) => i == col ? SqlTranslator.RebuiltColumn(d, plan.NewDefault, plan.NewColumnDef) : SqlTranslator.Join(d).Trim()).ToList();
            var indexes = new List<string>();
            using (var c = new SqliteCommand("SELECT sql FROM main.sqlite_master WHERE type = 'index' AND tbl_name = @t AND sql IS NOT NULL", db))
            {
                c.Parameters.Add(new SqliteParameter("@t", table));
                using (var r = c.ExecuteReader()) while (r.Read()) indexes.Add(r.GetString(0));
            }
            string q = "\"" + table.Replace("\"", "\"\"") + "\"", tmp = "\"__rebuild_" + table.Replace("\"", "\"\"") + "\"";
            Scalar("SAVEPOINT stand_in_rebuild");
            try
            {
                Scalar("CREATE TABLE " + tmp + " (" + string.Join(", ", newDefs) + ")");
                Scalar("INSERT INTO " + tmp + " SELECT * FROM " + q);
                Scalar("DROP TABLE " + q);
                Scalar("ALTER TABLE " + tmp + " RENAME TO " + q);
                foreach (var ix in indexes) Scalar(ix);
                Scalar("RELEASE stand_in_rebuild");
            }
            catch
            {
                Scalar("ROLLBACK TO stand_in_rebuild"); Scalar("RELEASE stand_in_rebuild");
                throw;
            }
        }
    }
}
