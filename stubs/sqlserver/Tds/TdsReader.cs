// SQL Server stand-in, TDS front end: reads request payloads (RPC parameters with their TYPE_INFO and values,
// table-valued parameters), after the MS-TDS specification. Not SQL Server: a local replacement for the
// project's runs and tests.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>A TYPE_INFO as the client sent it.</summary>
    sealed class TdsType
    {
        public byte Id, Prec, Scale;
        public int Len;                  // max length; 0xFFFF marks PLP for the USHORT-length types
        public string TypeName;          // table-valued parameters
        public bool Plp => Id == 0xF1 || Len == 0xFFFF && Id is 0xA5 or 0xAD or 0xA7 or 0xAF or 0xE7 or 0xEF;
        public bool Long => Id is 0x22 or 0x23 or 0x63;   // IMAGE, TEXT, NTEXT: LONGLEN
    }

    sealed class TdsReader
    {
        static readonly DateTime Epoch1900 = new DateTime(1900, 1, 1);
        static readonly Encoding Ansi;
        static TdsReader() { Encoding.RegisterProvider(CodePagesEncodingProvider.Instance); Ansi = Encoding.GetEncoding(1252); }

        readonly byte[] b;
        int pos;
        public TdsReader(byte[] data) { b = data; }

        public bool More => pos < b.Length;
        public byte Peek => b[pos];
        public byte U8() => b[pos++];
        public ushort U16() { pos += 2; return BinaryPrimitives.ReadUInt16LittleEndian(b.AsSpan(pos - 2)); }
        public int I32() { pos += 4; return BinaryPrimitives.ReadInt32LittleEndian(b.AsSpan(pos - 4)); }
        public byte[] Bytes(int n) { pos += n; return b.AsSpan(pos - n, n).ToArray(); }
        public string Chars(int n) { pos += 2 * n; return Encoding.Unicode.GetString(b, pos - 2 * n, 2 * n); }
        public string BVarChar() => Chars(U8());
        public string Rest() => Chars((b.Length - pos) / 2);
        public void SkipAllHeaders() => pos += BinaryPrimitives.ReadInt32LittleEndian(b.AsSpan(pos));

        byte[] Plp()
        {
            pos += 8;
            if (BinaryPrimitives.ReadUInt64LittleEndian(b.AsSpan(pos - 8)) == ulong.MaxValue) return null;
            var ms = new MemoryStream();
            for (int n; (n = I32()) != 0;) ms.Write(Bytes(n));
            return ms.ToArray();
        }

        public TdsType TypeInfo()
        {
            var t = new TdsType { Id = U8() };
            switch (t.Id)
            {
                case 0x24: case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: t.Len = U8(); break;
                case 0x6A: case 0x6C: t.Len = U8(); t.Prec = U8(); t.Scale = U8(); break;
                case 0x28: break;
                case 0x29: case 0x2A: case 0x2B: t.Scale = U8(); break;
                case 0xA5: case 0xAD: t.Len = U16(); break;
                case 0xA7: case 0xAF: case 0xE7: case 0xEF: t.Len = U16(); pos += 5; break;   // + collation
                case 0x23: case 0x63: t.Len = I32(); pos += 5; break;
                case 0x22: t.Len = I32(); break;
                // The XML schema collection names are read and discarded, so typed xml is never
                // validated, unlike in SQL Server.
                case 0xF1: if (U8() != 0) { BVarChar(); BVarChar(); Chars(U16()); } break;  // xml schema
                case 0xF3:
                    BVarChar();
                    string schema = BVarChar(), name = BVarChar();
                    t.TypeName = schema.Length > 0 ? schema + "." + name : name;
                    break;
                // Types such as sql_variant and CLR UDTs end here with an exception, whereas SQL
                // Server accepts them as RPC parameters.
                default: throw new NotSupportedException("TDS data type 0x" + t.Id.ToString("X2") + " is not supported");
            }
            return t;
        }

        static SqlType Kind(TdsType t) => t.Id switch
        {
            0x26 => t.Len == 1 ? SqlType.TinyInt : t.Len == 2 ? SqlType.SmallInt : t.Len == 4 ? SqlType.Int : SqlType.BigInt,
            0x68 => SqlType.Bit,
            0x6D => t.Len == 4 ? SqlType.Real : SqlType.Float,
            0x6E => SqlType.Money,
            0x6F or 0x2A or 0x2B => SqlType.DateTime,
            0x28 => SqlType.Date,
            0x29 => SqlType.Time,
            0x6A or 0x6C => SqlType.Decimal,
            0x24 => SqlType.UniqueIdentifier,
            0xA7 => SqlType.VarChar,
            0xAF => SqlType.Char,
            0xE7 => SqlType.NVarChar,
            0xEF => SqlType.NChar,
            0x23 => SqlType.Text,
            0x63 => SqlType.NText,
            0xF1 => SqlType.Xml,
            0xF3 => SqlType.Structured,
            _ => SqlType.VarBinary,
        };

        static int Length(TdsType t) => t.Plp || t.Long ? -1 : t.Id is 0xE7 or 0xEF ? t.Len / 2 : t.Len;

        /// <summary>One RPC parameter: name, status, TYPE_INFO and value.</summary>
        public Param Param()
        {
            var p = new Param { Name = BVarChar() };
            p.IsOutput = (U8() & 1) != 0;
            var t = TypeInfo();
            p.Type = Kind(t); p.Length = Length(t); p.Precision = t.Prec; p.Scale = t.Scale; p.TypeName = t.TypeName;
            if (t.Id == 0xF3) Tvp(p); else p.Value = Value(t);
            return p;
        }

        void Tvp(Param p)
        {
            var types = new List<TdsType>();
            var defaults = new List<bool>();
            p.TvpColumns = new List<Column>();
            p.TvpRows = new List<object[]>();
            int n = U16();
            if (n == 0xFFFF) n = 0;                       // TVP_NULL_TOKEN
            for (int i = 0; i < n; i++)
            {
                I32();                                    // user type
                defaults.Add((U16() & 0x200) != 0);       // fDefault: the column is not sent in rows
                var t = TypeInfo();
                types.Add(t);
                p.TvpColumns.Add(new Column { Name = BVarChar(), Type = Kind(t), Length = Length(t), Precision = t.Prec, Scale = t.Scale });
            }
            while (Peek is 0x10 or 0x11) pos += (U8() == 0x10 ? 3 : 2) * U16();   // TVP_ORDER_UNIQUE, TVP_COLUMN_ORDERING
            U8();                                         // TVP_END_TOKEN after the metadata
            while (U8() == 0x01)                          // TVP_ROW ... TVP_END_TOKEN
            {
                var row = new object[n];
                for (int i = 0; i < n; i++) row[i] = defaults[i] ? null : Value(types[i]);
                p.TvpRows.Add(row);
            }
        }

        public object Value(TdsType t)
        {
            byte[] d;
            if (t.Plp) d = Plp();
            else if (t.Long) { int n = I32(); d = n == -1 ? null : Bytes(n); }
            else if (t.Id is 0xA5 or 0xAD or 0xA7 or 0xAF or 0xE7 or 0xEF) { int n = U16(); d = n == 0xFFFF ? null : Bytes(n); }
            else { int n = U8(); d = n == 0 ? null : Bytes(n); }
            return d == null ? null : Decode(t, d);
        }

        static object Decode(TdsType t, byte[] d)
        {
            var s = d.AsSpan();
            switch (t.Id)
            {
                case 0x26:
                    return d.Length switch
                    {
                        1 => d[0],
                        2 => BinaryPrimitives.ReadInt16LittleEndian(s),
                        4 => BinaryPrimitives.ReadInt32LittleEndian(s),
                        _ => (object)BinaryPrimitives.ReadInt64LittleEndian(s),
                    };
                case 0x68: return d[0] != 0;
                case 0x6D: return d.Length == 4 ? BinaryPrimitives.ReadSingleLittleEndian(s) : (object)BinaryPrimitives.ReadDoubleLittleEndian(s);
                case 0x6E:
                    return (d.Length == 4 ? BinaryPrimitives.ReadInt32LittleEndian(s)
                        : (long)BinaryPrimitives.ReadInt32LittleEndian(s) << 32 | BinaryPrimitives.ReadUInt32LittleEndian(s[4..])) / 10000m;
                case 0x6F:
                    if (d.Length == 4)                    // smalldatetime: days, minutes
                        return Epoch1900.AddDays(BinaryPrimitives.ReadUInt16LittleEndian(s)).AddMinutes(BinaryPrimitives.ReadUInt16LittleEndian(s[2..]));
                    return Epoch1900.AddDays(BinaryPrimitives.ReadInt32LittleEndian(s))   // days, 1/300 s
                        .AddMilliseconds((long)(BinaryPrimitives.ReadUInt32LittleEndian(s[4..]) / 0.3 + 0.5));
                case 0x6A: case 0x6C:
                    var m = new BigInteger(s[1..], isUnsigned: true);
                    int sc = t.Scale;
                    // Values wider than 96 bits, or with a scale above 28, lose their lowest
                    // digits to fit System.Decimal. The digits are cut off by integer division,
                    // not rounded. SQL Server keeps decimal values of up to 38 digits without
                    // loss.
                    for (; sc > 28 || sc > 0 && m.GetBitLength() > 96; sc--) m /= 10;
                    var bits = decimal.GetBits((decimal)m);
                    return new decimal(bits[0], bits[1], bits[2], d[0] == 0, (byte)sc);
                case 0x24: return new Guid(d);
                case 0x28: return Date(s);
                case 0x29: return new TimeSpan(Time(s, t.Scale));
                case 0x2A: return Date(s[^3..]).AddTicks(Time(s[..^3], t.Scale));
                case 0x2B:                                // UTC time and date, then the offset in minutes: keep the local clock time
                    // The result is a plain DateTime, so the offset itself is dropped. SQL Server
                    // keeps a datetimeoffset together with its offset.
                    return Date(s[^5..^2]).AddTicks(Time(s[..^5], t.Scale)).AddMinutes(BinaryPrimitives.ReadInt16LittleEndian(s[^2..]));
                // Non-Unicode text is always decoded as code page 1252, because the collation
                // bytes in TYPE_INFO are skipped. SQL Server uses the code page of the collation
                // that was sent.
                case 0xA7: case 0xAF: case 0x23: return Ansi.GetString(d);
                case 0xE7: case 0xEF: case 0x63: return Encoding.Unicode.GetString(d);
                case 0xF1: return Encoding.Unicode.GetString(d).TrimStart('\uFEFF');
                default: return d;
            }
        }

        static DateTime Date(ReadOnlySpan<byte> s) => DateTime.MinValue.AddDays(s[0] | s[1] << 8 | s[2] << 16);

        static long Time(ReadOnlySpan<byte> s, int scale)
        {
            long v = 0;
            for (int i = s.Length - 1; i >= 0; i--) v = v << 8 | s[i];
            for (; scale < 7; scale++) v *= 10;
            return v;
        }
    }
}
