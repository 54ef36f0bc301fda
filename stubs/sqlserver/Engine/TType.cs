// Local stand-in for Microsoft SQL Server (not SQL Server itself), used for the project's runs and tests.
// T-SQL data types as the engine tracks them, and their PostgreSQL forms.
using System;
using System.Linq;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using NpgsqlTypes;

namespace SqlServerStandIn.Engine
{
    /// <summary>Kinds in T-SQL data type precedence order (higher wins an implicit conversion).</summary>
    public enum K { Unknown, Xml, Binary, Char, VarChar, NChar, NVarChar, Guid, Text, Bit, TinyInt, SmallInt, Int, BigInt,
        Money, Decimal, Real, Float, Time, Date, DateTime, Null }

    public sealed class T
    {
        public readonly K Kind; public readonly int Len; public readonly byte Prec, Scale;
        public T(K k, int len = -1, byte prec = 18, byte scale = 0) { Kind = k; Len = len; Prec = prec; Scale = scale; }
        public static readonly T Unknown = new T(K.Unknown), Null = new T(K.Null), Int = new T(K.Int), BigInt = new T(K.BigInt),
            Bit = new T(K.Bit), VarChar = new T(K.VarChar), NVarChar = new T(K.NVarChar), DateTime = new T(K.DateTime),
            Float = new T(K.Float), Date = new T(K.Date), Guid = new T(K.Guid), Dec38 = new T(K.Decimal, -1, 38, 0);

        public bool IsString => Kind >= K.Char && Kind <= K.Text && Kind != K.Guid;
        public bool IsNumber => Kind >= K.Bit && Kind <= K.Float;
        public bool IsExact => Kind >= K.TinyInt && Kind <= K.BigInt;
        public bool IsDateLike => Kind == K.DateTime || Kind == K.Date || Kind == K.Time;
        public bool Known => Kind != K.Unknown && Kind != K.Null;

        /// <summary>The PostgreSQL type that holds values of this type.</summary>
        public string Pg => Kind switch
        {
            K.Int => "integer", K.BigInt => "bigint", K.SmallInt or K.TinyInt => "smallint", K.Bit => "boolean",
            K.Decimal => Prec > 0 ? $"numeric({Prec},{Scale})" : "numeric", K.Money => "numeric(19,4)",
            K.Float => "double precision", K.Real => "real",
            K.Char or K.NChar => $"char({(Len > 0 ? Len : 1)})",
            K.VarChar or K.NVarChar => Len > 0 ? $"varchar({Len})" : "text", K.Text => "text",
            K.DateTime => "timestamp(3)", K.Date => "date", K.Time => "time", K.Guid => "uuid", K.Binary => "bytea", K.Xml => "xml",
            _ => "text"
        };

        public NpgsqlDbType NpgType => Kind switch
        {
            K.Int => NpgsqlDbType.Integer, K.BigInt => NpgsqlDbType.Bigint, K.SmallInt or K.TinyInt => NpgsqlDbType.Smallint,
            K.Bit => NpgsqlDbType.Boolean, K.Decimal or K.Money => NpgsqlDbType.Numeric, K.Float => NpgsqlDbType.Double,
            K.Real => NpgsqlDbType.Real, K.DateTime => NpgsqlDbType.Timestamp, K.Date => NpgsqlDbType.Date,
            K.Time => NpgsqlDbType.Time, K.Guid => NpgsqlDbType.Uuid, K.Binary => NpgsqlDbType.Bytea,
            K.Char or K.NChar => NpgsqlDbType.Char, _ => NpgsqlDbType.Text
        };

        public override string ToString() => Kind + (Len > 0 ? $"({Len})" : "");

        /// <summary>The type that wins when two types meet (T-SQL data type precedence).</summary>
        public static T Wider(T a, T b)
        {
            if (!a.Known) return b.Known ? b : a;
            if (!b.Known) return a;
            if (a.Kind == b.Kind)
            {
                // SQL Server sizes a combined decimal (as in UNION or CASE) as max(s1,s2) +
                // max(p1-s1,p2-s2); this stub takes the larger precision and the larger scale
                // separately, so decimal(5,0) with decimal(5,4) gives decimal(5,4) here but
                // decimal(9,4) in SQL Server.
                if (a.Kind == K.Decimal) return new T(K.Decimal, -1, Math.Max(a.Prec, b.Prec), Math.Max(a.Scale, b.Scale));
                return (a.Len < 0 || (b.Len >= 0 && a.Len >= b.Len)) ? a : b;
            }
            if (a.IsString && b.IsString) // strings mix into the wider varchar
                return new T(a.Kind == K.NVarChar || b.Kind == K.NVarChar || a.Kind == K.NChar || b.Kind == K.NChar ? K.NVarChar : K.VarChar,
                    a.Len < 0 || b.Len < 0 ? -1 : Math.Max(a.Len, b.Len));
            return a.Kind > b.Kind ? a : b;
        }

        public static T FromSqlType(SqlType t, int len, byte prec, byte scale) => t switch
        {
            SqlType.Int => Int, SqlType.BigInt => BigInt, SqlType.SmallInt => new T(K.SmallInt), SqlType.TinyInt => new T(K.TinyInt),
            SqlType.Bit => Bit, SqlType.VarChar => new T(K.VarChar, len), SqlType.NVarChar => new T(K.NVarChar, len),
            SqlType.Char => new T(K.Char, len), SqlType.NChar => new T(K.NChar, len), SqlType.Text or SqlType.NText or SqlType.Xml => new T(K.Text),
            SqlType.DateTime => DateTime, SqlType.Date => Date, SqlType.Time => new T(K.Time), SqlType.Float => Float,
            SqlType.Real => new T(K.Real), SqlType.Decimal => new T(K.Decimal, -1, prec == 0 ? (byte)38 : prec, scale),
            SqlType.Money => new T(K.Money), SqlType.UniqueIdentifier => Guid, SqlType.VarBinary => new T(K.Binary),
            _ => Unknown
        };

        public SqlType ToSqlType() => Kind switch
        {
            K.Int => SqlType.Int, K.BigInt => SqlType.BigInt, K.SmallInt => SqlType.SmallInt, K.TinyInt => SqlType.TinyInt,
            K.Bit => SqlType.Bit, K.Char => SqlType.Char, K.NChar => SqlType.NChar, K.NVarChar => SqlType.NVarChar,
            K.Text => SqlType.Text, K.DateTime => SqlType.DateTime, K.Date => SqlType.Date, K.Time => SqlType.Time,
            K.Float => SqlType.Float, K.Real => SqlType.Real, K.Decimal => SqlType.Decimal, K.Money => SqlType.Money,
            K.Guid => SqlType.UniqueIdentifier, K.Binary => SqlType.VarBinary, _ => SqlType.VarChar
        };

        /// <summary>A T-SQL data type reference from the parser; table types (TVPs) give null.</summary>
        public static T From(DataTypeReference d)
        {
            if (d is XmlDataTypeReference) return new T(K.Text);
            if (d is UserDataTypeReference u)
            {
                string n = u.Name.BaseIdentifier.Value.ToLowerInvariant();
                // Only sysname is recognized, and any other alias type gives null, as a table type
                // does, whereas SQL Server resolves an alias to its base type.
                if (n == "sysname") return new T(K.NVarChar, 128);
                return null;
            }
            var s = (SqlDataTypeReference)d;
            var ps = s.Parameters.Select(p => p is MaxLiteral ? -1 : int.Parse(p.Value)).ToArray();
            int len = ps.Length > 0 ? ps[0] : 1;
            switch (s.SqlDataTypeOption)
            {
                case SqlDataTypeOption.Int: return Int;
                case SqlDataTypeOption.BigInt: return BigInt;
                case SqlDataTypeOption.SmallInt: return new T(K.SmallInt);
                case SqlDataTypeOption.TinyInt: return new T(K.TinyInt);
                case SqlDataTypeOption.Bit: return Bit;
                case SqlDataTypeOption.Decimal: case SqlDataTypeOption.Numeric:
                    return new T(K.Decimal, -1, (byte)(ps.Length > 0 ? ps[0] : 18), (byte)(ps.Length > 1 ? ps[1] : 0));
                // smallmoney becomes money here, so its smaller SQL Server range is not enforced.
                case SqlDataTypeOption.Money: case SqlDataTypeOption.SmallMoney: return new T(K.Money);
                case SqlDataTypeOption.Float: return Float;
                case SqlDataTypeOption.Real: return new T(K.Real);
                case SqlDataTypeOption.Char: return new T(K.Char, len);
                case SqlDataTypeOption.NChar: return new T(K.NChar, len);
                case SqlDataTypeOption.VarChar: return new T(K.VarChar, len);
                case SqlDataTypeOption.NVarChar: return new T(K.NVarChar, len);
                case SqlDataTypeOption.Text: case SqlDataTypeOption.NText: return new T(K.Text);
                // In SQL Server, datetime2 keeps up to seven fractional digits, smalldatetime
                // rounds to the minute, and datetime rounds to .000, .003 or .007; here all three
                // become timestamp(3), which keeps every millisecond.
                case SqlDataTypeOption.DateTime: case SqlDataTypeOption.SmallDateTime: case SqlDataTypeOption.DateTime2: return DateTime;
                case SqlDataTypeOption.Date: return Date;
                case SqlDataTypeOption.Time: return new T(K.Time);
                case SqlDataTypeOption.UniqueIdentifier: return Guid;
                case SqlDataTypeOption.VarBinary: case SqlDataTypeOption.Binary: case SqlDataTypeOption.Image: return new T(K.Binary);
            }
            throw new TsqlException($"Type {s.SqlDataTypeOption} is not supported by the stand-in.");
        }

        /// <summary>The engine type of a PostgreSQL result column (type name with facets, as Npgsql reports it).</summary>
        public static T FromPg(string name)
        {
            var m = System.Text.RegularExpressions.Regex.Match(name, @"^([^(]*)(?:\(([^)]*)\))?(.*)$");
            string b = (m.Groups[1].Value.Trim() + " " + m.Groups[3].Value.Trim()).Trim();
            var args = m.Groups[2].Success ? m.Groups[2].Value.Split(',').Select(x => int.Parse(x.Trim())).ToArray() : new int[0];
            switch (b)
            {
                case "integer": return Int;
                case "bigint": return BigInt;
                case "smallint": return new T(K.SmallInt);
                case "boolean": return Bit;
                case "numeric": return new T(K.Decimal, -1, (byte)(args.Length > 0 ? args[0] : 38), (byte)(args.Length > 1 ? args[1] : 0xFF));
                case "double precision": return Float;
                case "real": return new T(K.Real);
                // Character columns come back as nchar or nvarchar even when declared char or
                // varchar, since both kinds map to the same PostgreSQL type; SQL Server would
                // report the non-Unicode types.
                case "character": return new T(K.NChar, args.Length > 0 ? args[0] : -1);
                case "character varying": return new T(K.NVarChar, args.Length > 0 && args[0] <= 4000 ? args[0] : -1);
                case "timestamp without time zone": case "timestamp with time zone": return DateTime;
                case "date": return Date;
                case "time without time zone": return new T(K.Time);
                case "uuid": return Guid;
                case "bytea": return new T(K.Binary);
                default: return T.NVarChar; // text, unknown, name ...
            }
        }
    }

    /// <summary>A T-SQL error on its way to the client (RAISERROR, translation or PostgreSQL errors).</summary>
    public sealed class TsqlException : Exception
    {
        public readonly SqlError Error;
        public TsqlException(string message, int number = 50000, byte severity = 16, byte state = 1) : base(message)
            => Error = new SqlError { Message = message, Number = number, Severity = severity, State = state };
        public TsqlException(SqlError e) : base(e.Message) => Error = e;
    }
}
