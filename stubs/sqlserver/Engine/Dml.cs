// Local stand-in for Microsoft SQL Server (not SQL Server itself), used for the project's runs and tests.
// INSERT, UPDATE and DELETE translated into PostgreSQL.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn.Engine
{
    public sealed partial class Translator
    {
        static string LastId(MultiPartIdentifier m) => m.Identifiers[m.Identifiers.Count - 1].Value;

        public string Insert(InsertStatement st, out TableInfo target)
        {
            var ins = st.InsertSpecification;
            // OUTPUT and OUTPUT INTO are refused as unsupported (error 40000), whereas SQL Server
            // accepts both on INSERT.
            if (ins.OutputClause != null || ins.OutputIntoClause != null) throw Unsupported(ins);
            var sc = new Scope();
            string with = Ctes(st.WithCtesAndXmlNamespaces, sc);
            var t = target = ins.Target switch
            {
                NamedTableReference n => FindTable(n.SchemaObject, sc),
                VariableTableReference v => host.TableVar(v.Variable.Name),
                _ => throw Unsupported(ins.Target)
            };
            var cols = ins.Columns.Count > 0
                ? ins.Columns.Select(c => t.Find(LastId(c.MultiPartIdentifier)) ?? throw new TsqlException($"Invalid column name '{LastId(c.MultiPartIdentifier)}'.", 207)).ToList()
                : t.Cols.Where(c => !c.Identity).ToList();
            string head = with + "INSERT INTO " + t.PgName + " (" + string.Join(", ", cols.Select(c => Pg.Id(c.Name))) + ") ";
            switch (ins.InsertSource)
            {
                case ValuesInsertSource v when v.IsDefaultValues: return with + "INSERT INTO " + t.PgName + " DEFAULT VALUES";
                case ValuesInsertSource v:
                    return head + "VALUES " + string.Join(", ", v.RowValues.Select(r =>
                    {
                        if (r.ColumnValues.Count != cols.Count) throw new TsqlException("The number of values in the VALUES clause does not match the number of columns of the INSERT statement.", 110);
                        return "(" + string.Join(", ", r.ColumnValues.Select((x, i) => x is DefaultLiteral ? "DEFAULT" : Coerce(Expr(x, sc), cols[i].Type))) + ")";
                    }));
                case SelectInsertSource s:
                    {
                        string q = Query(s.Select, sc, out var qc);
                        if (qc.Count != cols.Count) throw new TsqlException("The select list for the INSERT statement does not match the number of columns of the INSERT statement.", 121);
                        var conv = qc.Select((c, i) => Coerce(new E("\"_s\".\"c" + i + "\"", c.Type), cols[i].Type)).ToList();
                        if (conv.Select((c, i) => c == "\"_s\".\"c" + i + "\"").All(x => x)) return head + q;
                        return head + "SELECT " + string.Join(", ", conv) + " FROM (" + q + ") AS \"_s\"(" + string.Join(",", qc.Select((c, i) => "\"c" + i + "\"")) + ")";
                    }
            }
            throw Unsupported(ins.InsertSource);
        }

        /// <summary>The target of UPDATE/DELETE. With a FROM clause that holds the target, PostgreSQL gets the table again
        /// as "_t", joined to the FROM clause's row by ctid.</summary>
        (TableInfo t, string table, string qual, string from, string join) DmlTarget(TableReference target, FromClause fc, Scope sc)
        {
            string name = target switch
            {
                NamedTableReference n => Pg.Base(n.SchemaObject), VariableTableReference v => v.Variable.Name, _ => throw Unsupported(target)
            };
            string from = null;
            if (fc != null)
            {
                from = string.Join(", ", fc.TableReferences.Select(r => From(r, sc)));
                var m = sc.Sources.FindIndex(s => string.Equals(s.Alias, name, StringComparison.OrdinalIgnoreCase));
                if (m >= 0) return (sc.Sources[m].Table, sc.Sources[m].Table.PgName + " AS \"_t\"", "\"_t\"", from, "\"_t\".ctid = " + Pg.Id(sc.Sources[m].Alias) + ".ctid");
            }
            var t = target is VariableTableReference vt ? host.TableVar(vt.Variable.Name) : FindTable(((NamedTableReference)target).SchemaObject, sc);
            sc.Sources.Add((name, t));
            return (t, t.PgName + " AS " + Pg.Id(name), Pg.Id(name), from, null);
        }

        static string Where(string join, string where) =>
            join == null && where == null ? "" : " WHERE " + (join == null ? where : where == null ? join : join + " AND (" + where + ")");

        public string Update(UpdateStatement st)
        {
            var u = st.UpdateSpecification;
            // TOP, OUTPUT, OUTPUT INTO and WHERE CURRENT OF are all refused as unsupported, though
            // SQL Server accepts each of them in UPDATE.
            if (u.TopRowFilter != null || u.OutputClause != null || u.OutputIntoClause != null || u.WhereClause?.Cursor != null) throw Unsupported(u);
            var sc = new Scope();
            string with = Ctes(st.WithCtesAndXmlNamespaces, sc);
            var (t, table, qual, from, join) = DmlTarget(u.Target, u.FromClause, sc);
            var sets = u.SetClauses.Select(c =>
            {
                // Only column = value clauses are taken; the SET @variable = column = expression
                // forms that SQL Server allows are refused by this stub.
                if (!(c is AssignmentSetClause a) || a.Variable != null || a.Column == null) throw Unsupported(c);
                string col = LastId(a.Column.MultiPartIdentifier);
                var ci = t.Find(col) ?? throw new TsqlException($"Invalid column name '{col}'.", 207);
                if (a.NewValue is DefaultLiteral) return Pg.Id(ci.Name) + " = DEFAULT";
                var e = Expr(a.NewValue, sc);
                if (a.AssignmentKind != AssignmentKind.Equals) e = Compound(new E(qual + "." + Pg.Id(ci.Name), ci.Type), a.AssignmentKind, e, a);
                return Pg.Id(ci.Name) + " = " + Coerce(e, ci.Type);
            }).ToList();
            string where = u.WhereClause == null ? null : Pred(u.WhereClause.SearchCondition, sc);
            return with + "UPDATE " + table + " SET " + string.Join(", ", sets) + (from != null ? " FROM " + from : "") + Where(join, where);
        }

        public string Delete(DeleteStatement st)
        {
            var d = st.DeleteSpecification;
            // As in Update, TOP, OUTPUT and cursor positions are refused here, though SQL Server
            // supports them in DELETE.
            if (d.TopRowFilter != null || d.OutputClause != null || d.OutputIntoClause != null || d.WhereClause?.Cursor != null) throw Unsupported(d);
            var sc = new Scope();
            string with = Ctes(st.WithCtesAndXmlNamespaces, sc);
            var (t, table, qual, from, join) = DmlTarget(d.Target, d.FromClause, sc);
            string where = d.WhereClause == null ? null : Pred(d.WhereClause.SearchCondition, sc);
            return with + "DELETE FROM " + table + (from != null ? " USING " + from : "") + Where(join, where);
        }
    }
}
