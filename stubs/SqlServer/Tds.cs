// Stand-in for Microsoft SQL Server used by the project's runs and tests (a TDS server on loopback
// handing the SQL on to SQLite), not the real product. This file: reading and writing TDS data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SqlServer
{
    /// <summary>Reads little-endian TDS values from one received message.</summary>
    sealed class TdsReader
    {
        public readonly byte[] Buf;
        public int Pos;
        public TdsReader(byte[] buf, int pos = 0) { Buf = buf; Pos = pos; }
        public bool End => Pos >= Buf.Length;
        public byte U8() => Buf[Pos++];
        public ushort U16() { var v = BitConverter.ToUInt16(Buf, Pos); Pos += 2; return v; }
        public int I32() { var v = BitConverter.ToInt32(Buf, Pos); Pos += 4; return v; }
        public uint U32() { var v = BitConverter.ToUInt32(Buf, Pos); Pos += 4; return v; }
        public ulong U64() { var v = BitConverter.ToUInt64(Buf, Pos); Pos += 8; return v; }
        public byte[] Bytes(int n) { var b = new byte[n]; Buffer.BlockCopy(Buf, Pos, b, 0, n); Pos += n; return b; }
        public string Unicode(int chars) { var s = Encoding.Unicode.GetString(Buf, Pos, chars * 2); Pos += chars * 2; return s; }
        public string BVarChar() => Unicode(U8());
        public string UsVarChar() => Unicode(U16());

        /// <summary>Reads a PLP value (partially length-prefixed); null for PLP NULL.</summary>
        public byte[] Plp()
        {
            ulong total = U64();
            if (total == ulong.MaxValue) return null;
            var ms = new MemoryStream();
            for (int n; (n = I32()) > 0;) ms.Write(Bytes(n), 0, n);
            return ms.ToArray();
        }
    }

    /// <summary>Builds a TDS token stream (little-endian) and the tokens the stand-in answers with.</summary>
    sealed class TdsWriter
    {
        readonly MemoryStream ms = new MemoryStream();
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS
        public long Length => ms.Length;
        public byte[] ToArray() => ms.ToArray();
        /// <summary>Clears DONE_MORE in the status of the DONE token that ends at <paramref name="end"/>.</summary>
        public void MakeFinalDone(int end)
        {
            var b = ms.GetBuffer();
            b[end - 12] &= unchecked((byte)~DoneMore);
        }
        public void U8(int v) => ms.WriteByte((byte)v);
        public void U16(int v) { U8(v); U8(v >> 8); }
        public void I32(int v) => Raw(BitConverter.GetBytes(v));
        public void I64(long v) => Raw(BitConverter.GetBytes(v));
        public void Raw(byte[] b) => ms.Write(b, 0, b.Length);
        public void BVarChar(string s) { U8(s.Length); Raw(Encoding.Unicode.GetBytes(s)); }
        public void UsVarChar(string s) { U16(s.Length); Raw(Encoding.Unicode.GetBytes(s)); }

        /// <summary>Writes a token whose 2-byte length is only known after its body.</summary>
        public void Sized(byte token, Action<TdsWriter> body)
        {
            var inner = new TdsWriter();
            body(inner);
            U8(token); U16((int)inner.Length); Raw(inner.ToArray());
        }

        public void EnvChange(int type, string newValue, string oldValue) =>
            Sized(0xE3, w => { w.U8(type); w.BVarChar(newValue); w.BVarChar(oldValue); });

        public void EnvChangeBytes(int type, byte[] newValue, byte[] oldValue) =>
            Sized(0xE3, w => { w.U8(type); w.U8(newValue.Length); w.Raw(newValue); w.U8(oldValue.Length); w.Raw(oldValue); });

        public void LoginAck() => Sized(0xAD, w =>
        {
            w.U8(1);                                   // SQL_TSQL
            w.Raw(new byte[] { 0x73, 0x0B, 0x00, 0x03 }); // TDS 7.3B
            w.BVarChar("Microsoft SQL Server");
            w.U8(10); w.U8(50); w.U8(1600 >> 8); w.U8(1600 & 0xFF); // 10.50.1600
        });

        public const int DoneMore = 0x1, DoneError = 0x2, DoneInXact = 0x4, DoneCount = 0x10, DoneAttn = 0x20;
        public const int CmdSelect = 0xC1, CmdInsert = 0xC3, CmdDelete = 0xC4, CmdUpdate = 0xC5;

        public void Done(byte token, int status, int curCmd, long count)
        {
            U8(token); U16(status); U16(curCmd); I64(count);
        }

        public void Error(int number, byte cls, string message, string server, int line = 1) => Sized(0xAA, w =>
        {
            w.I32(number); w.U8(1); w.U8(cls);
            w.UsVarChar(message.Length > 4000 ? message.Substring(0, 4000) : message);
            w.BVarChar(server); w.BVarChar(""); w.I32(line);
        });

        public void ReturnStatus(int v) { U8(0x79); I32(v); }

        // ---- result sets ----

        public void ColMetadata(IList<Column> cols)
        {
            U8(0x81); U16(cols.Count);
            foreach (var c in cols)
            {
                I32(0);                                   // user type
                U16(c.Flags);
                switch (c.Kind)
                {
                    case ColKind.Guid: U8(0x24); U8(16); break;
                    case ColKind.Int1: U8(0x26); U8(1); break;
                    case ColKind.Int2: U8(0x26); U8(2); break;
                    case ColKind.Int4: U8(0x26); U8(4); break;
                    case ColKind.Int8: U8(0x26); U8(8); break;
                    case ColKind.Bit: U8(0x68); U8(1); break;
                    case ColKind.Float: U8(0x6D); U8(8); break;
                    case ColKind.DateTime: U8(0x6F); U8(8); break;
                    case ColKind.Binary: U8(0xA5); U16(0xFFFF); break;
                    default: U8(0xE7); U16(0xFFFF); Raw(Collation); break;
                }
                BVarChar(c.Name.Length > 128 ? c.Name.Substring(0, 128) : c.Name);
            }
        }

        public void TabName(IList<string> tables) => Sized(0xA4, w =>
        {
            foreach (var t in tables) { w.U8(1); w.UsVarChar(t); }
        });

        public void ColInfo(IList<Column> cols) => Sized(0xA5, w =>
        {
            for (int i = 0; i < cols.Count; i++)
            {
                var c = cols[i];
                bool different = c.BaseColumn != null && c.BaseColumn != c.Name;
                w.U8(i + 1); w.U8(c.TableNum);
                w.U8((c.TableNum == 0 ? 0x04 : 0) | (c.IsKey ? 0x08 : 0) | (different ? 0x20 : 0));
                if (different) w.BVarChar(c.BaseColumn);
            }
        });

        public void Row(IList<Column> cols, object[] values)
        {
            U8(0xD1);
            for (int i = 0; i < cols.Count; i++) Value(cols[i].Kind, values[i]);
        }

        static readonly DateTime Epoch1900 = new DateTime(1900, 1, 1);

        void Value(ColKind kind, object v)
        {
            if (v == null || v is DBNull)
            {
                if (kind == ColKind.Text || kind == ColKind.Binary) I64(-1); else U8(0);
                return;
            }
            switch (kind)
            {
                case ColKind.Guid: U8(16); Raw(((Guid)v).ToByteArray()); break;
                case ColKind.Int1: U8(1); U8((byte)Convert.ToInt64(v)); break;
                case ColKind.Int2: U8(2); U16((short)Convert.ToInt64(v)); break;
                case ColKind.Int4: U8(4); I32((int)Convert.ToInt64(v)); break;
                case ColKind.Int8: U8(8); I64(Convert.ToInt64(v)); break;
                case ColKind.Bit: U8(1); U8(Convert.ToBoolean(v) ? 1 : 0); break;
                case ColKind.Float: U8(8); Raw(BitConverter.GetBytes(Convert.ToDouble(v))); break;
                case ColKind.DateTime:
                    var d = (DateTime)v;
                    if (d < new DateTime(1753, 1, 1)) d = new DateTime(1753, 1, 1);
                    var days = (int)Math.Floor((d - Epoch1900).TotalDays);
                    var ticks300 = (int)Math.Round((d - Epoch1900.AddDays(days)).Ticks * 300.0 / TimeSpan.TicksPerSecond);
                    if (ticks300 >= 300 * 86400) { days++; ticks300 = 0; }
                    U8(8); I32(days); I32(ticks300);
                    break;
                default:
                    var b = v as byte[] ?? Encoding.Unicode.GetBytes((string)v);
                    I64(b.Length);
                    if (b.Length > 0) { I32(b.Length); Raw(b); }
                    I32(0);
                    break;
            }
        }
    }

    enum ColKind { Text, Binary, Guid, Int1, Int2, Int4, Int8, Bit, Float, DateTime }

    /// <summary>One column of a result set as the stand-in describes it to the client.</summary>
    sealed class Column
    {
        public string Name;
        public ColKind Kind;
        public bool Typed;            // kind came from the declared column type
        public int Flags = 0x0009;    // nullable, updatability unknown
        public int TableNum;          // browse mode: 1-based index into TABNAME, 0 = expression
        public string BaseColumn;
        public bool IsKey;
    }
}
