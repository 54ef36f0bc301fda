// Local stand-in for Microsoft SQL Server (not SQL Server itself), used for the project's runs and tests.
// What the engine knows of the database's objects.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn.Engine
{
    public sealed class ColInfo { public string Name; public T Type; public bool Identity; }

    /// <summary>A table, table type, temporary table or derived table: its PostgreSQL name and columns.</summary>
    public sealed class TableInfo
    {
        public string PgName;
        public List<ColInfo> Cols = new List<ColInfo>();
        public List<string> Key = new List<string>();   // primary key columns: SQL Server's scan order
        public ColInfo Find(string name) => Cols.Find(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
        public ColInfo IdentityCol => Cols.Find(c => c.Identity);
    }

    public sealed class FuncInfo { public string Name; public T Returns; public List<T> Params = new List<T>(); }

    public sealed class Catalog
    {
        static readonly StringComparer CI = StringComparer.OrdinalIgnoreCase;
        public readonly ConcurrentDictionary<string, TableInfo> Tables = new ConcurrentDictionary<string, TableInfo>(CI);
        public readonly ConcurrentDictionary<string, TableDefinition> TableTypes = new ConcurrentDictionary<string, TableDefinition>(CI);
        public readonly ConcurrentDictionary<string, FuncInfo> Functions = new ConcurrentDictionary<string, FuncInfo>(CI);
        public readonly ConcurrentDictionary<string, ProcedureStatementBody> Procs = new ConcurrentDictionary<string, ProcedureStatementBody>(CI);
        /// <summary>Column names as the DDL wrote them, by lower-case name (result columns of SELECT *).</summary>
        public readonly ConcurrentDictionary<string, string> ColumnCase = new ConcurrentDictionary<string, string>(CI);

        public void AddTable(string name, TableInfo t)
        {
            Tables[name] = t;
            foreach (var c in t.Cols) ColumnCase.TryAdd(c.Name, c.Name);
        }
    }

    /// <summary>Quoting of names for PostgreSQL: lower case, always double-quoted.</summary>
    public static class Pg
    {
        public static string Id(string name) => "\"" + name.ToLowerInvariant().Replace("\"", "\"\"") + "\"";
        public static string Str(string s) => "'" + s.Replace("'", "''") + "'";
        /// <summary>The object name without schema/database parts.</summary>
        public static string Base(SchemaObjectName n) => n.BaseIdentifier.Value;
    }
}
