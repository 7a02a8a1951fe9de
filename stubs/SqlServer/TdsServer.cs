// Stand-in for Microsoft SQL Server used by the project's runs and tests (a TDS server on loopback
// handing the SQL on to SQLite), not the real product. This file: the listener and the TDS messages
// (PRELOGIN, LOGIN7, SQL batch, RPC, transaction manager, attention) as System.Data.SqlClient sends them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServer
{
    sealed class TdsServer : IDisposable
    {
        readonly TcpListener listener;
        readonly string dbFile, fileDbName;
        readonly List<TdsConnection> connections = new List<TdsConnection>();
        volatile bool stopping;
        public int Port { get; private set; }

        public TdsServer(int port, string dbFile)
        {
            this.dbFile = dbFile;
            fileDbName = Path.GetFileNameWithoutExtension(dbFile);
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public void Start()
        {
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true, Name = "SqlServer accept" }.Start();
        }

        void AcceptLoop()
        {
            while (!stopping)
            {
                Socket s;
                try { s = listener.AcceptSocket(); }
                catch (Exception) { if (stopping) return; continue; }
                var c = new TdsConnection(s, dbFile, fileDbName, this);
                c.Thread = new Thread(c.Run) { IsBackground = true, Name = "SqlServer connection" };
                lock (connections) connections.Add(c);
                c.Thread.Start();
            }
        }

        internal void Closed(TdsConnection c) { lock (connections) connections.Remove(c); }

        public void Dispose()
        {
            stopping = true;
            try { listener.Stop(); } catch { }
            TdsConnection[] open;
            lock (connections) open = connections.ToArray();
            foreach (var c in open) c.Close();
            foreach (var c in open) c.Thread.Join(5000); // sessions closed: the database file is free
        }
    }

    sealed class TdsConnection
    {
        const int TypeBatch = 0x01, TypeRpc = 0x03, TypeAttention = 0x06, TypeLogin7 = 0x10, TypeTm = 0x0E, TypePrelogin = 0x12;
        static readonly Encoding Ansi = GetAnsi();
        static int spidCounter = 51;
        static readonly bool Trace = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_TRACE") == "1";

        readonly Socket socket;
        readonly Stream stream;
        readonly string dbFile, fileDbName;
        readonly TdsServer server;
        readonly int spid = Interlocked.Increment(ref spidCounter);
        Session session;
        public Thread Thread;
        int packetSize = 4096, newPacketSize;
        byte packetId;

        static Encoding GetAnsi()
        {
            try { return Encoding.GetEncoding(1252); } catch { return Encoding.GetEncoding(28591); }
        }

        public TdsConnection(Socket s, string dbFile, string fileDbName, TdsServer server)
        {
            socket = s; socket.NoDelay = true;
            stream = new NetworkStream(s, true);
            this.dbFile = dbFile; this.fileDbName = fileDbName; this.server = server;
        }

        public void Close() { try { socket.Close(); } catch { } }

        public void Run()
        {
            try
            {
                while (true)
                {
                    var msg = ReadMessage(out int type, out int status);
                    if (msg == null) break;
                    if (Trace) Console.Error.WriteLine("[tds " + spid + "] type 0x" + type.ToString("X2") + " status " + status + (type == TypeBatch ? ": " + Encoding.Unicode.GetString(msg, BitConverter.ToInt32(msg, 0), msg.Length - BitConverter.ToInt32(msg, 0)) : ""));
                    if ((status & 0x18) != 0 && session != null) session.Reset((status & 0x10) != 0);
                    var w = new TdsWriter();
                    switch (type)
                    {
                        case TypePrelogin: Prelogin(w); break;
                        case TypeLogin7: Login(msg, w); break;
                        case TypeBatch:
                            int skip = BitConverter.ToInt32(msg, 0);
                            Need().Run(Encoding.Unicode.GetString(msg, skip, msg.Length - skip), null, w, false);
                            break;
                        case TypeRpc: Rpc(msg, w); break;
                        case TypeTm: Tm(msg, w); break;
                        case TypeAttention: w.Done(0xFD, TdsWriter.DoneAttn, 0, 0); break;
                        default:
                            w.Error(50000, 20, "The stand-in does not understand TDS packet type " + type + ".", "SQLSTANDIN");
                            w.Done(0xFD, TdsWriter.DoneError, 0, 0);
                            break;
                    }
                    Send(w.ToArray());
                    if (newPacketSize > 0) { packetSize = newPacketSize; newPacketSize = 0; }
                }
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException) { }
            catch (Exception e) { Console.Error.WriteLine("SqlServer stand-in: connection failed: " + e); }
            finally
            {
                session?.Dispose();
                Close();
                server.Closed(this);
            }
        }

        Session Need() => session ?? throw new IOException("request before login");

        // ---------------------------------------------------------------- packets

        bool ReadExactly(byte[] buf, int count)
        {
            for (int off = 0; off < count;)
            {
                int n = stream.Read(buf, off, count - off);
                if (n <= 0) return false;
                off += n;
            }
            return true;
        }

        byte[] ReadMessage(out int type, out int status)
        {
            type = status = 0;
            var body = new MemoryStream();
            var header = new byte[8];
            for (bool first = true; ; first = false)
            {
                if (!ReadExactly(header, 8)) return null;
                if (first) { type = header[0]; status = header[1]; }
                int len = (header[2] << 8) | header[3];
                var data = new byte[Math.Max(0, len - 8)];
                if (!ReadExactly(data, data.Length)) return null;
                body.Write(data, 0, data.Length);
                if ((header[1] & 0x01) != 0) return body.ToArray();
            }
        }

        void Send(byte[] data)
        {
            int max = packetSize - 8, off = 0;
            var outBuf = new MemoryStream();
            do
            {
                int n = Math.Min(max, data.Length - off);
                bool last = off + n >= data.Length;
                outBuf.Write(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), (byte)(spid >> 8), (byte)spid, ++packetId, 0 }, 0, 8);
                outBuf.Write(data, off, n);
                off += n;
            } while (off < data.Length);
            stream.Write(outBuf.GetBuffer(), 0, (int)outBuf.Length);
            stream.Flush();
        }

        // ---------------------------------------------------------------- PRELOGIN and LOGIN7

        void Prelogin(TdsWriter w)
        {
            // options: VERSION (6 bytes), ENCRYPTION (1), INSTOPT (1), THREADID (4), MARS (1); offsets big-endian
            var data = new byte[][] {
                new byte[] { 10, 50, 0x06, 0x40, 0, 0 },      // 10.50.1600.0
                new byte[] { 0x02 },                           // ENCRYPT_NOT_SUP
                new byte[] { 0x00 },
                BitConverter.GetBytes(spid),
                new byte[] { 0x00 } };
            int offset = data.Length * 5 + 1;
            for (int i = 0; i < data.Length; i++)
            {
                w.U8(i); w.U8(offset >> 8); w.U8(offset); w.U8(data[i].Length >> 8); w.U8(data[i].Length);
                offset += data[i].Length;
            }
            w.U8(0xFF);
            foreach (var d in data) w.Raw(d);
        }

        void Login(byte[] msg, TdsWriter w)
        {
            string Str(int at) { int off = BitConverter.ToUInt16(msg, at), len = BitConverter.ToUInt16(msg, at + 2); return Encoding.Unicode.GetString(msg, off, len * 2); }
            int requested = BitConverter.ToInt32(msg, 8);
            string user = Str(40);
            var pw = Encoding.Unicode.GetBytes(Str(44));
            for (int i = 0; i < pw.Length; i++) { int b = pw[i] ^ 0xA5; pw[i] = (byte)(((b & 0x0F) << 4) | (b >> 4)); }
            string password = Encoding.Unicode.GetString(pw); // decoded, accepted whatever it is, kept nowhere
            string database = Str(68);
            if (database.Length == 0) database = fileDbName;
            try { session = new Session(dbFile, database); }
            catch (Exception e)
            {
                w.Error(4060, 11, "Cannot open database \"" + database + "\" requested by the login (" + e.Message + "). The login failed.", "SQLSTANDIN");
                w.Done(0xFD, TdsWriter.DoneError, 0, 0);
                return;
            }
            w.EnvChange(1, database, "master");
            w.EnvChangeBytes(7, TdsWriter.Collation, new byte[0]);
            w.EnvChange(2, "us_english", "");
            w.LoginAck();
            int size = requested >= 512 && requested <= 32767 ? requested : 4096;
            w.EnvChange(4, size.ToString(), packetSize.ToString());
            w.Done(0xFD, 0, 0, 0);
            newPacketSize = size; // applies after this answer
        }

        // ---------------------------------------------------------------- RPC and transaction manager

        void Rpc(byte[] msg, TdsWriter w)
        {
            var r = new TdsReader(msg, BitConverter.ToInt32(msg, 0));
            while (!r.End)
            {
                int nameLen = r.U16();
                string proc = nameLen == 0xFFFF ? ProcName(r.U16()) : r.Unicode(nameLen);
                r.U16(); // option flags
                var values = new List<KeyValuePair<string, object>>();
                while (!r.End && r.Buf[r.Pos] != 0x80 && r.Buf[r.Pos] != 0xFF && r.Buf[r.Pos] != 0xFE)
                {
                    string name = r.BVarChar();
                    int flags = r.U8();
                    object v;
                    try { v = ReadValue(r); }
                    catch (SqlError e)
                    {   // the rest of the message can't be read: answer with the error
                        w.Error(e.Number, 16, e.Message, "SQLSTANDIN");
                        w.Done(0xFE, TdsWriter.DoneError, 0, 0);
                        return;
                    }
                    values.Add(new KeyValuePair<string, object>(name, (flags & 0x02) != 0 ? Session.Missing : v));
                }
                if (!r.End) r.U8(); // batch separator
                if (Trace) Console.Error.WriteLine("[tds " + spid + "] rpc " + proc + ": " + string.Join(", ", values.ConvertAll(v => v.Key + "=" + v.Value)));
                RunProc(proc, values, w);
            }
        }

        static string ProcName(int id)
        {
            switch (id)
            {
                case 10: return "sp_executesql";
                case 11: return "sp_prepare";
                case 12: return "sp_execute";
                case 13: return "sp_prepexec";
                default: return "procedure #" + id;
            }
        }

        void RunProc(string proc, List<KeyValuePair<string, object>> values, TdsWriter w)
        {
            var s = Need();
            string p = proc.ToLowerInvariant().Replace("[", "").Replace("]", "");
            if (p.StartsWith("dbo.")) p = p.Substring(4);
            if (p == "sp_executesql" && values.Count > 0)
            {
                var prm = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                for (int i = 2; i < values.Count; i++)
                    prm[values[i].Key.StartsWith("@") ? values[i].Key : "@" + values[i].Key] = values[i].Value;
                s.Run(values[0].Value as string ?? "", prm, w, true);
                return;
            }
            if (p == "sp_reset_connection") { s.Reset(false); w.Done(0xFE, 0, 0, 0); return; }
            if (p == "sp_helpdb") { s.Run("sp_helpdb", null, w, true); return; }
            w.Error(2812, 16, "Could not find stored procedure '" + proc + "' (the stand-in knows sp_executesql, sp_helpdb and sp_reset_connection).", "SQLSTANDIN");
            w.Done(0xFE, TdsWriter.DoneError, 0, 0);
        }

        void Tm(byte[] msg, TdsWriter w)
        {
            var r = new TdsReader(msg, BitConverter.ToInt32(msg, 0));
            int request = r.U16();
            string name = "";
            bool beginAfter = false;
            if (request == 5) { r.U8(); if (!r.End) name = r.BVarChar(); }
            else if (request == 7 || request == 8) { if (!r.End) name = r.BVarChar(); if (!r.End) beginAfter = (r.U8() & 1) != 0; }
            else if (request == 9) name = r.BVarChar();
            Need().Transaction(request, name, beginAfter, w);
        }

        // ---------------------------------------------------------------- parameter values

        static readonly DateTime Epoch1900 = new DateTime(1900, 1, 1), Epoch1 = new DateTime(1, 1, 1);
        const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";

        static long LittleEndian(byte[] b, int from, int count)
        {
            long v = 0;
            for (int i = count - 1; i >= 0; i--) v = (v << 8) | b[from + i];
            return v;
        }

        static string Time(DateTime d) => d.ToString(DateFormat, System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>Reads TYPE_INFO and value of an RPC parameter; returns what SQLite binds: long, double, string, byte[] or DBNull.</summary>
        static object ReadValue(TdsReader r)
        {
            int type = r.U8();
            switch (type)
            {
                case 0x1F: return DBNull.Value;
                case 0x30: return (long)r.U8();
                case 0x32: return (long)(r.U8() != 0 ? 1 : 0);
                case 0x34: return (long)(short)r.U16();
                case 0x38: return (long)r.I32();
                case 0x7F: return (long)r.U64();
                case 0x3B: return (double)BitConverter.ToSingle(r.Bytes(4), 0);
                case 0x3E: return BitConverter.ToDouble(r.Bytes(8), 0);
                case 0x3C: return Fixed(r, 0x6E, 8);
                case 0x7A: return Fixed(r, 0x6E, 4);
                case 0x3D: return Fixed(r, 0x6F, 8);
                case 0x3A: return Fixed(r, 0x6F, 4);
                case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:
                {
                    r.U8();
                    int len = r.U8();
                    return len == 0 ? DBNull.Value : Fixed(r, type, len);
                }
                case 0x6A: case 0x6C: case 0x37: case 0x3F:
                {
                    r.U8(); r.U8(); int scale = r.U8();
                    int len = r.U8();
                    if (len == 0) return DBNull.Value;
                    bool positive = r.U8() == 1;
                    var mag = r.Bytes(len - 1);
                    var m = new byte[16];
                    Buffer.BlockCopy(mag, 0, m, 0, Math.Min(16, mag.Length));
                    double value = 0;
                    for (int i = 15; i >= 0; i--) value = value * 256 + m[i];
                    if (mag.Length <= 12 || (m[12] | m[13] | m[14] | m[15]) == 0)
                        value = (double)new decimal(BitConverter.ToInt32(m, 0), BitConverter.ToInt32(m, 4), BitConverter.ToInt32(m, 8), false, (byte)Math.Min(scale, 28)) * (scale > 28 ? Math.Pow(10, 28 - scale) : 1);
                    else value /= Math.Pow(10, scale);
                    return positive ? value : -value;
                }
                case 0x28:
                {
                    int len = r.U8();
                    return len == 0 ? (object)DBNull.Value : Epoch1.AddDays(LittleEndian(r.Bytes(3), 0, 3)).ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                }
                case 0x29: case 0x2A: case 0x2B:
                {
                    int scale = r.U8(), len = r.U8();
                    if (len == 0) return DBNull.Value;
                    var b = r.Bytes(len);
                    int timeLen = type == 0x29 ? len : type == 0x2A ? len - 3 : len - 5;
                    long ticks = LittleEndian(b, 0, timeLen) * (long)Math.Pow(10, 7 - scale);
                    if (type == 0x29) return new TimeSpan(ticks).ToString("c");
                    var d = Epoch1.AddDays(LittleEndian(b, timeLen, 3)).AddTicks(ticks);
                    if (type == 0x2B) d = d.AddMinutes((short)LittleEndian(b, timeLen + 3, 2));
                    return Time(d);
                }
                case 0xA7: case 0xAF: case 0xE7: case 0xEF: case 0xA5: case 0xAD:
                {
                    int max = r.U16();
                    bool chars = type != 0xA5 && type != 0xAD, unicode = type == 0xE7 || type == 0xEF;
                    if (chars) r.Bytes(5);
                    byte[] data;
                    if (max == 0xFFFF) data = r.Plp();
                    else { int len = r.U16(); data = len == 0xFFFF ? null : r.Bytes(len); }
                    if (data == null) return DBNull.Value;
                    return !chars ? (object)data : unicode ? Encoding.Unicode.GetString(data) : Ansi.GetString(data);
                }
                case 0x23: case 0x63: case 0x22:
                {
                    r.I32();
                    if (type != 0x22) r.Bytes(5);
                    int len = r.I32();
                    if (len == -1) return DBNull.Value;
                    var data = r.Bytes(len);
                    return type == 0x22 ? (object)data : type == 0x63 ? Encoding.Unicode.GetString(data) : Ansi.GetString(data);
                }
                case 0xF1:
                {
                    if (r.U8() != 0) { r.BVarChar(); r.BVarChar(); r.UsVarChar(); }
                    var data = r.Plp();
                    return data == null ? (object)DBNull.Value : Encoding.Unicode.GetString(data);
                }
                default:
                    throw new SqlError("The stand-in does not support RPC parameters of TDS type 0x" + type.ToString("X2") + " (sql_variant, UDT, table-valued).");
            }
        }

        static object Fixed(TdsReader r, int type, int len)
        {
            var b = r.Bytes(len);
            switch (type)
            {
                case 0x26: return len == 1 ? (long)b[0] : LittleEndian(b, 0, len) << (64 - 8 * len) >> (64 - 8 * len);
                case 0x68: return (long)(b[0] != 0 ? 1 : 0);
                case 0x6D: return len == 4 ? (double)BitConverter.ToSingle(b, 0) : BitConverter.ToDouble(b, 0);
                case 0x6E:
                    long money = len == 4 ? BitConverter.ToInt32(b, 0) : ((long)BitConverter.ToInt32(b, 0) << 32) | BitConverter.ToUInt32(b, 4);
                    return (double)(money / 10000m);
                case 0x6F:
                    if (len == 4) return Time(Epoch1900.AddDays(BitConverter.ToUInt16(b, 0)).AddMinutes(BitConverter.ToUInt16(b, 2)));
                    return Time(Epoch1900.AddDays(BitConverter.ToInt32(b, 0)).AddTicks((long)Math.Round(BitConverter.ToUInt32(b, 4) * (TimeSpan.TicksPerSecond / 300.0))));
                case 0x24: return new Guid(b).ToString("D");
                default: throw new SqlError("unexpected fixed-length type 0x" + type.ToString("X2"));
            }
        }
    }
}
