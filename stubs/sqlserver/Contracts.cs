// SQL Server stand-in: the types that join the TDS front end (Tds/) to the T-SQL engine (Engine/).
// Not SQL Server: a local replacement for the project's runs and tests (see README).
using System;
using System.Collections.Generic;

namespace SqlServerStandIn
{
    /// <summary>SQL Server column/parameter types the stand-in sends and receives.</summary>
    public enum SqlType { Int, BigInt, SmallInt, TinyInt, Bit, VarChar, NVarChar, Char, NChar, Text, NText,
        DateTime, Date, Time, Float, Real, Decimal, Money, UniqueIdentifier, VarBinary, Xml, Structured }

    public sealed class Column
    {
        public string Name;
        public SqlType Type;
        public int Length = -1;          // characters for (n)varchar/char, bytes for varbinary; -1 = max
        public byte Precision = 18, Scale = 0;
        public bool Nullable = true;
    }

    /// <summary>A result set. Row values are null (NULL), int, long, short, byte, bool, string, DateTime,
    /// TimeSpan, double, float, decimal, Guid or byte[], matching the column's SqlType.</summary>
    public sealed class ResultSet
    {
        public List<Column> Columns = new List<Column>();
        public List<object[]> Rows = new List<object[]>();
    }

    public sealed class Param
    {
        public string Name;              // with the leading '@'; null or empty for positional
        public SqlType Type;
        public int Length = -1;
        public byte Precision, Scale;
        public object Value;             // null = NULL; else as ResultSet rows
        public bool IsOutput;
        public string TypeName;          // table type name for Structured (TVP)
        public List<Column> TvpColumns;  // Structured only
        public List<object[]> TvpRows;   // Structured only
    }

    /// <summary>An error raised by the engine; becomes a TDS ERROR token (SqlException on the client).</summary>
    public sealed class SqlError
    {
        public int Number = 50000;
        public byte State = 1, Severity = 16;
        public string Message;
        public string Procedure = "";
        public int Line = 1;
    }

    /// <summary>What one batch or RPC produced, in order: ResultSet, RowCount or SqlError items.</summary>
    public sealed class RowCount { public long Count; }

    public sealed class ExecResult
    {
        public List<object> Items = new List<object>();                // ResultSet | RowCount | SqlError
        public int? ReturnStatus;                                      // RPC only
        public List<Param> OutputParams = new List<Param>();           // RPC only, values filled in
    }

    public interface ISession : IDisposable
    {
        /// <summary>A SQL batch (TDS SQLBatch).</summary>
        ExecResult ExecuteBatch(string sql);
        /// <summary>An RPC: a stored procedure by name, or sp_executesql (its first parameter is the statement
        /// text, the second the parameter declarations, the rest the values).</summary>
        ExecResult ExecuteRpc(string procName, IList<Param> parameters);
    }

    public interface IEngine
    {
        ISession OpenSession(string database, string user);
    }
}
