// Stand-in for Microsoft SQL Server used by the project's runs and tests (a TDS server on loopback
// handing the SQL on to SQLite), not the real product. This file: the command line, the in-process API
// for tests and the T-SQL functions registered in SQLite.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServer
{
    /// <summary>
    /// The SQL Server stand-in, in-process: <c>using (var sql = SqlServerStandIn.Start(0, "/tmp/x.db", "schema.sql")) { ... sql.ConnectionString() ... }</c>.
    /// </summary>
    public sealed class SqlServerStandIn : IDisposable
    {
        readonly TdsServer server;
        public int Port => server.Port;
        public string DbFile { get; }

        SqlServerStandIn(TdsServer server, string dbFile) { this.server = server; DbFile = dbFile; }

        /// <summary>
        /// Opens (or creates) the SQLite database <paramref name="dbFile"/>, runs each script (a file path, or else
        /// T-SQL text; batches separated by GO lines) and listens on 127.0.0.1:<paramref name="port"/> (0 = a free port).
        /// </summary>
        public static SqlServerStandIn Start(int port, string dbFile, params string[] scripts)
        {
            Functions.Register();
            dbFile = Path.GetFullPath(dbFile);
            var dir = Path.GetDirectoryName(dbFile);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            using (var c = new SqliteConnection("Data Source=" + dbFile + ";Version=3"))
            {
                c.Open();
                using (var cmd = new SqliteCommand("PRAGMA journal_mode = WAL", c)) cmd.ExecuteScalar();
            }
            var standIn = new SqlServerStandIn(new TdsServer(port, dbFile), dbFile);
            foreach (var script in scripts ?? new string[0]) standIn.Execute(File.Exists(script) ? File.ReadAllText(script) : script);
            standIn.server.Start();
            return standIn;
        }

        /// <summary>Runs T-SQL (batches separated by GO lines) through the translator; throws on the first error.</summary>
        public void Execute(string tsql)
        {
            using (var s = new Session(DbFile, Path.GetFileNameWithoutExtension(DbFile)))
                foreach (var batch in SqlTranslator.SplitGo(tsql))
                {
                    var error = s.Run(batch, null, new TdsWriter(), false);
                    if (error != null) throw new InvalidOperationException("T-SQL failed in the SQL Server stand-in: " + Session.Describe(error, s.DbName, out _) + "\n" + batch.Trim(), error);
                }
        }

        /// <summary>A connection string for System.Data.SqlClient pointing at this stand-in.</summary>
        public string ConnectionString(string database = null) =>
            "Data Source=127.0.0.1," + Port + ";User Id=sa;Password=stand-in;Initial Catalog=" + (database ?? Path.GetFileNameWithoutExtension(DbFile)) + ";";

        public void Dispose() => server.Dispose();
    }

    static class Program
    {
        static int Main(string[] args)
        {
            int port = -1;
            string db = null;
            var scripts = new System.Collections.Generic.List<string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1], CultureInfo.InvariantCulture);
                else if (args[i] == "--db") db = args[i + 1];
                else if (args[i] == "--sql") scripts.Add(args[i + 1]);
                else { port = -1; break; }
            }
            if (port < 0 || db == null || args.Length % 2 != 0)
            {
                Console.Error.WriteLine("usage: mono SqlServer.exe --port N --db FILE [--sql SCRIPT ...]");
                return 2;
            }
            var missing = scripts.FirstOrDefault(s => !File.Exists(s));
            if (missing != null) { Console.Error.WriteLine("SqlServer: script not found: " + missing); return 2; }
            SqlServerStandIn server;
            try { server = SqlServerStandIn.Start(port, db, scripts.ToArray()); }
            catch (Exception e) { Console.Error.WriteLine("SqlServer: " + e.Message); return 1; }
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            Console.WriteLine("SqlServer listening on 127.0.0.1:" + server.Port);
            Console.Out.Flush();
            stop.WaitOne();
            server.Dispose();
            return 0;
        }
    }

    /// <summary>T-SQL functions that SQLite lacks.</summary>
    static class Functions
    {
        static int registered;

        public static void Register()
        {
            if (Interlocked.Exchange(ref registered, 1) == 1) return;
            foreach (var t in new[] { typeof(NewId), typeof(GetDate), typeof(GetUtcDate), typeof(SysDateTime), typeof(Len), typeof(Concat), typeof(CharIndex), typeof(DateAdd) })
                SqliteFunction.RegisterFunction(t);
        }

        static string Now(DateTime d) => d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);

        [SqliteFunction(Name = "NEWID", Arguments = 0, FuncType = FunctionType.Scalar)]
        public sealed class NewId : SqliteFunction { public override object Invoke(object[] a) => Guid.NewGuid().ToString("D"); }

        [SqliteFunction(Name = "GETDATE", Arguments = 0, FuncType = FunctionType.Scalar)]
        public sealed class GetDate : SqliteFunction { public override object Invoke(object[] a) => Now(DateTime.Now); }

        [SqliteFunction(Name = "SYSDATETIME", Arguments = 0, FuncType = FunctionType.Scalar)]
        public sealed class SysDateTime : SqliteFunction { public override object Invoke(object[] a) => Now(DateTime.Now); }

        [SqliteFunction(Name = "GETUTCDATE", Arguments = 0, FuncType = FunctionType.Scalar)]
        public sealed class GetUtcDate : SqliteFunction { public override object Invoke(object[] a) => Now(DateTime.UtcNow); }

        [SqliteFunction(Name = "LEN", Arguments = 1, FuncType = FunctionType.Scalar)]
        public sealed class Len : SqliteFunction
        {
            public override object Invoke(object[] a) =>
                a[0] == null || a[0] is DBNull ? (object)DBNull.Value : (long)Convert.ToString(a[0], CultureInfo.InvariantCulture).TrimEnd(' ').Length;
        }

        [SqliteFunction(Name = "CONCAT", Arguments = -1, FuncType = FunctionType.Scalar)]
        public sealed class Concat : SqliteFunction
        {
            public override object Invoke(object[] a) =>
                string.Concat(a.Where(x => x != null && !(x is DBNull)).Select(x => Convert.ToString(x, CultureInfo.InvariantCulture)));
        }

        [SqliteFunction(Name = "DATEADD", Arguments = 3, FuncType = FunctionType.Scalar)]
        public sealed class DateAdd : SqliteFunction
        {
            public override object Invoke(object[] a)
            {
                if (a[1] is DBNull || a[2] is DBNull) return DBNull.Value;
                var date = a[2] is DateTime d ? d : DateTime.Parse(Convert.ToString(a[2], CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                var n = Convert.ToInt32(a[1], CultureInfo.InvariantCulture);
                switch (Convert.ToString(a[0], CultureInfo.InvariantCulture))
                {
                    case "year": case "yy": case "yyyy": return Now(date.AddYears(n));
                    case "month": case "mm": case "m": return Now(date.AddMonths(n));
                    case "day": case "dd": case "d": return Now(date.AddDays(n));
                    case "hour": case "hh": return Now(date.AddHours(n));
                    case "minute": case "mi": case "n": return Now(date.AddMinutes(n));
                    default: return Now(date.AddSeconds(n));
                }
            }
        }

        [SqliteFunction(Name = "CHARINDEX", Arguments = -1, FuncType = FunctionType.Scalar)]
        public sealed class CharIndex : SqliteFunction
        {
            public override object Invoke(object[] a)
            {
                if (a.Length < 2 || a[0] is DBNull || a[1] is DBNull) return DBNull.Value;
                string find = Convert.ToString(a[0], CultureInfo.InvariantCulture), s = Convert.ToString(a[1], CultureInfo.InvariantCulture);
                int start = a.Length > 2 && !(a[2] is DBNull) ? Math.Max(0, Convert.ToInt32(a[2]) - 1) : 0;
                return start > s.Length ? 0L : (long)(s.IndexOf(find, start, StringComparison.OrdinalIgnoreCase) + 1);
            }
        }
    }
}
