// SQL Server stand-in, TDS front end: writes response tokens (login, COLMETADATA/ROW, DONE, ERROR, RETURNVALUE),
// after the MS-TDS specification. Not SQL Server: a local replacement for the project's runs and tests.
using System;
using System.Globalization;
using System.IO;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn
{
    sealed class TdsWriter
    {
        public const int DoneMore = 0x1, DoneError = 0x2, DoneCount = 0x10, DoneAttn = 0x20;   // DONE status bits
        public const byte DoneToken = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };   // SQL_Latin1_General_CP1_CI_AS
        static readonly DateTime Epoch1900 = new DateTime(1900, 1, 1);

        readonly MemoryStream ms = new MemoryStream();
        readonly BinaryWriter w;
        long lastDone = -1;

        public TdsWriter() { w = new BinaryWriter(ms); }
        public byte[] ToArray() { w.Flush(); return ms.ToArray(); }

        void U8(int v) => w.Write((byte)v);
        void U16(int v) => w.Write((ushort)v);
        void Str(string s) => w.Write(Encoding.Unicode.GetBytes(s));
        void BVarChar(string s) { U8(s.Length); Str(s); }

        public void EnvChange(int type, string now, string old) { U8(0xE3); U16(3 + 2 * (now.Length + old.Length)); U8(type); BVarChar(now); BVarChar(old); }
        public void EnvCollation() { U8(0xE3); U16(8); U8(7); U8(5); w.Write(Collation); U8(0); }

        public void LoginAck()
        {
            const string name = "Microsoft SQL Server";
            U8(0xAD); U16(10 + 2 * name.Length); U8(1);
            w.Write(new byte[] { 0x74, 0, 0, 4 });   // TDS 7.4, high byte first
            BVarChar(name);
            w.Write(new byte[] { 15, 0, 0x07, 0xD0 });  // server version 15.0.2000
        }

        public void Done(byte token, int status, int curCmd, long count)
        {
            w.Flush(); lastDone = ms.Position;
            U8(token); U16(status); U16(curCmd); w.Write(count);
        }

        /// <summary>Ends a batch response: the last DONE loses its 'more' bit, or a final DONE is added.</summary>
        public void EndBatch()
        {
            w.Flush();
            if (lastDone >= 0 && lastDone + 13 == ms.Position) ms.GetBuffer()[lastDone + 1] &= 0xFE;
            else Done(DoneToken, 0, 0, 0);
        }

        /// <summary>ERROR (severity over 10) or INFO token.</summary>
        public void Error(SqlError e)
        {
            string msg = e.Message ?? "", proc = e.Procedure ?? "";
            U8(e.Severity > 10 ? 0xAA : 0xAB); U16(14 + 2 * (msg.Length + proc.Length));
            w.Write(e.Number); U8(e.State); U8(e.Severity);
            U16(msg.Length); Str(msg);
            // The server name is always sent empty, whereas SQL Server fills it with its own name.
            BVarChar("");                         // server name
            BVarChar(proc); w.Write(e.Line);
        }

        /// <summary>The items of one batch or RPC; DONEs carry 'more'. Returns whether an error was sent.</summary>
        public bool Result(ExecResult r, bool rpc)
        {
            bool err = false;
            byte done = rpc ? DoneInProc : DoneToken;
            foreach (var item in r.Items)
                switch (item)
                {
                    case ResultSet rs:
                        U8(0x81); U16(rs.Columns.Count);
                        foreach (var c in rs.Columns) { w.Write(0); U16(c.Nullable ? 1 : 0); TypeInfo(c.Type, c.Length, c.Precision, c.Scale); BVarChar(c.Name ?? ""); }
                        foreach (var row in rs.Rows)
                        {
                            U8(0xD1);
                            for (int i = 0; i < rs.Columns.Count; i++) Value(rs.Columns[i].Type, rs.Columns[i].Length, rs.Columns[i].Scale, row[i]);
                        }
                        Done(done, DoneMore | DoneCount, 0xC1, rs.Rows.Count);    // SELECT: not counted as rows affected
                        break;
                    case RowCount rc: Done(done, DoneMore | DoneCount, 0xC5, rc.Count); break;
                    case SqlError e:
                        Error(e);
                        if (e.Severity > 10) { err = true; Done(done, DoneMore | DoneError, 0, 0); }
                        break;
                }
            return err;
        }

        public void ReturnStatus(int v) { U8(0x79); w.Write(v); }

        public void ReturnValue(int ordinal, string name, Param p)
        {
            U8(0xAC); U16(ordinal); BVarChar(name ?? ""); U8(1); w.Write(0); U16(1);
            TypeInfo(p.Type, p.Length, p.Precision, p.Scale);
            Value(p.Type, p.Length, p.Scale, p.Value);
        }

        static bool IsText(SqlType t) => t is SqlType.VarChar or SqlType.NVarChar or SqlType.Char or SqlType.NChar or SqlType.Text or SqlType.NText or SqlType.Xml;

        static bool IsPlp(SqlType t, int len) => t is SqlType.Text or SqlType.NText or SqlType.Xml
            || IsText(t) && (len < 0 || len > 4000) || t == SqlType.VarBinary && (len < 0 || len > 8000);

        void TypeInfo(SqlType t, int len, byte prec, byte scale)
        {
            switch (t)
            {
                case SqlType.Int: U8(0x26); U8(4); break;
                case SqlType.BigInt: U8(0x26); U8(8); break;
                case SqlType.SmallInt: U8(0x26); U8(2); break;
                case SqlType.TinyInt: U8(0x26); U8(1); break;
                case SqlType.Bit: U8(0x68); U8(1); break;
                case SqlType.Float: U8(0x6D); U8(8); break;
                case SqlType.Real: U8(0x6D); U8(4); break;
                case SqlType.Money: U8(0x6E); U8(8); break;
                case SqlType.DateTime: U8(0x6F); U8(8); break;
                case SqlType.Date: U8(0x28); break;
                // Every Time column is declared with scale 7 and sent in five bytes, whatever
                // scale it was defined with. SQL Server declares the column's own scale and sizes
                // the value to match.
                case SqlType.Time: U8(0x29); U8(7); break;
                case SqlType.UniqueIdentifier: U8(0x24); U8(16); break;
                // The length is 17 for every precision, and a precision of zero is taken as 38.
                // SQL Server sends 5, 9, 13 or 17 according to the precision.
                case SqlType.Decimal: prec = prec == 0 ? (byte)38 : prec; U8(0x6A); U8(17); U8(prec); U8(Math.Min(scale, prec)); break;
                case SqlType.VarBinary: U8(0xA5); U16(IsPlp(t, len) ? 0xFFFF : len == 0 ? 8000 : len); break;
                case SqlType.Structured: throw new NotSupportedException("a table cannot be returned");
                default: U8(0xE7); U16(IsPlp(t, len) ? 0xFFFF : 2 * (len == 0 ? 4000 : len)); w.Write(Collation); break;  // strings as NVARCHAR
            }
        }

        void Value(SqlType t, int len, byte scale, object v)
        {
            if (v is DBNull) v = null;
            var inv = CultureInfo.InvariantCulture;
            if (IsPlp(t, len))
            {
                var b = v == null ? null : t == SqlType.VarBinary ? (byte[])v : Encoding.Unicode.GetBytes(Convert.ToString(v, inv));
                if (b == null) { w.Write(ulong.MaxValue); return; }
                w.Write((long)b.Length);
                if (b.Length > 0) { w.Write(b.Length); w.Write(b); }
                w.Write(0);                       // PLP terminator
                return;
            }
            if (v == null) { if (IsText(t) || t == SqlType.VarBinary) U16(0xFFFF); else U8(0); return; }
            switch (t)
            {
                case SqlType.Int: U8(4); w.Write(Convert.ToInt32(v, inv)); break;
                case SqlType.BigInt: U8(8); w.Write(Convert.ToInt64(v, inv)); break;
                case SqlType.SmallInt: U8(2); w.Write(Convert.ToInt16(v, inv)); break;
                case SqlType.TinyInt: U8(1); w.Write(Convert.ToByte(v, inv)); break;
                case SqlType.Bit: U8(1); U8(Convert.ToBoolean(v, inv) ? 1 : 0); break;
                case SqlType.Float: U8(8); w.Write(Convert.ToDouble(v, inv)); break;
                case SqlType.Real: U8(4); w.Write(Convert.ToSingle(v, inv)); break;
                case SqlType.Money:
                    long money = (long)Math.Round(Convert.ToDecimal(v, inv) * 10000m);
                    U8(8); w.Write((int)(money >> 32)); w.Write((uint)money);
                    break;
                case SqlType.Decimal: Decimal(Convert.ToDecimal(v, inv), scale); break;
                case SqlType.DateTime:
                    var dt = Convert.ToDateTime(v, inv);
                    int days = (dt.Date - Epoch1900).Days;
                    long ticks = (long)Math.Round(dt.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
                    if (ticks >= 300 * 86400L) { days++; ticks = 0; }
                    U8(8); w.Write(days); w.Write((uint)ticks);
                    break;
                case SqlType.Date:
                    int d = (Convert.ToDateTime(v, inv).Date - DateTime.MinValue).Days;
                    U8(3); U8(d); U8(d >> 8); U8(d >> 16);
                    break;
                case SqlType.Time:
                    long tt = ((TimeSpan)v).Ticks;
                    U8(5); for (int i = 0; i < 5; i++) U8((int)(tt >> 8 * i));
                    break;
                case SqlType.UniqueIdentifier: U8(16); w.Write((v is Guid g ? g : Guid.Parse(v.ToString())).ToByteArray()); break;
                case SqlType.VarBinary: var bin = (byte[])v; U16(bin.Length); w.Write(bin); break;
                default: var s = Encoding.Unicode.GetBytes(Convert.ToString(v, inv)); U16(s.Length); w.Write(s); break;
            }
        }

        /// <summary>DECIMALN value, always 16 mantissa bytes, scaled to the column's scale.</summary>
        void Decimal(decimal v, byte scale)
        {
            if (scale <= 28) v = Math.Round(v, scale, MidpointRounding.AwayFromZero);
            int[] bits = decimal.GetBits(v);
            int own = (bits[3] >> 16) & 0xFF;
            var m = (BigInteger)(uint)bits[2] << 64 | (BigInteger)(uint)bits[1] << 32 | (uint)bits[0];
            m = own <= scale ? m * BigInteger.Pow(10, scale - own) : m / BigInteger.Pow(10, own - scale);
            var mant = new byte[16];
            m.TryWriteBytes(mant, out _, isUnsigned: true);
            U8(17); U8(v < 0 ? 0 : 1); w.Write(mant);
        }
    }
}
