// Local stand-in for Microsoft SQL Server (not SQL Server itself), used for the project's runs and tests.
// Translates T-SQL queries and expressions (ScriptDom trees) into PostgreSQL SQL,
// inferring T-SQL types on the way so that implicit conversions happen as SQL Server makes them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn.Engine
{
    /// <summary>A translated expression: PostgreSQL text, T-SQL type, and the value if it is a literal.</summary>
    public readonly struct E
    {
        public readonly string Sql; public readonly T Type; public readonly object Lit; public readonly bool IsLit;
        public E(string sql, T type) { Sql = sql; Type = type; Lit = null; IsLit = false; }
        public E(string sql, T type, object lit) { Sql = sql; Type = type; Lit = lit; IsLit = true; }
    }

    /// <summary>Where variables, table variables, temp tables and session values come from.</summary>
    public interface IHost
    {
        E Var(string name);                 // @x, @@ROWCOUNT, also "scope_identity()", "error_message()" ...
        TableInfo TableVar(string name);    // @t (table variable or TVP)
        TableInfo Temp(string name);        // #t
    }

    public sealed class Scope
    {
        public Scope Parent;
        public readonly List<(string Alias, TableInfo Table)> Sources = new List<(string, TableInfo)>();
        public Dictionary<string, TableInfo> Ctes;
        public bool HasAgg, HasWindow;
        public TableInfo Cte(string n) { for (var s = this; s != null; s = s.Parent) if (s.Ctes != null && s.Ctes.TryGetValue(n, out var t)) return t; return null; }
    }

    public sealed partial class Translator
    {
        readonly Catalog cat; readonly IHost host;
        public Translator(Catalog c, IHost h) { cat = c; host = h; }
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        /// <summary>
        /// Any construct this stub does not translate raises error 40000 here, whereas SQL Server
        /// would run the statement.
        /// </summary>
        static TsqlException Unsupported(TSqlFragment f) => new TsqlException(
            $"The stand-in does not support this T-SQL ({f.GetType().Name}) at line {f.StartLine}: {Text(f)}", 40000);
        public static string Text(TSqlFragment f)
        {
            if (f.ScriptTokenStream == null || f.FirstTokenIndex < 0) return "";
            var s = string.Concat(Enumerable.Range(f.FirstTokenIndex, f.LastTokenIndex - f.FirstTokenIndex + 1).Select(i => f.ScriptTokenStream[i].Text));
            return s.Length > 200 ? s.Substring(0, 200) + "..." : s;
        }

        // ---------------------------------------------------------------- tables
        public TableInfo FindTable(SchemaObjectName n, Scope sc)
        {
            string b = Pg.Base(n);
            var t = b.StartsWith("#") ? host.Temp(b) : n.SchemaIdentifier == null && sc?.Cte(b) is TableInfo c ? c : cat.Tables.TryGetValue(b, out var x) ? x : null;
            return t ?? throw new TsqlException($"Invalid object name '{b}'.", 208);
        }

        // ---------------------------------------------------------------- queries
        /// <summary>A whole SELECT statement (CTEs, query, no INTO/assignments) with its output columns.</summary>
        public string Select(SelectStatement s, out List<ColInfo> cols)
        {
            var sc = new Scope();
            string with = Ctes(s.WithCtesAndXmlNamespaces, sc);
            return with + Query(s.QueryExpression, sc, out cols, true);
        }

        string Ctes(WithCtesAndXmlNamespaces w, Scope sc)
        {
            if (w == null || w.CommonTableExpressions.Count == 0) return "";
            sc.Ctes = new Dictionary<string, TableInfo>(StringComparer.OrdinalIgnoreCase);
            var parts = new List<string>();
            foreach (var c in w.CommonTableExpressions)
            {
                string q = Query(c.QueryExpression, sc, out var cols);
                string name = c.ExpressionName.Value;
                if (c.Columns.Count > 0) for (int i = 0; i < cols.Count && i < c.Columns.Count; i++) cols[i] = new ColInfo { Name = c.Columns[i].Value, Type = cols[i].Type };
                sc.Ctes[name] = new TableInfo { PgName = Pg.Id(name), Cols = cols };
                parts.Add(Pg.Id(name) + (c.Columns.Count > 0 ? "(" + string.Join(",", c.Columns.Select(x => Pg.Id(x.Value))) + ")" : "") + " AS (" + q + ")");
            }
            return "WITH " + string.Join(", ", parts) + " ";
        }

        internal string Query(QueryExpression q, Scope outer, out List<ColInfo> cols, bool top = false)
        {
            switch (q)
            {
                case QuerySpecification qs: return Spec(qs, outer, out cols, top);
                case QueryParenthesisExpression p:
                    {
                        string inner = Query(p.QueryExpression, outer, out cols, top && p.OrderByClause == null);
                        return "(" + inner + ")" + OrderLimit(p, null, outer, null);
                    }
                case BinaryQueryExpression b:
                    {
                        string l = Query(b.FirstQueryExpression, outer, out cols);
                        string r = Query(b.SecondQueryExpression, outer, out var rc);
                        for (int i = 0; i < cols.Count && i < rc.Count; i++) cols[i] = new ColInfo { Name = cols[i].Name, Type = T.Wider(cols[i].Type, rc[i].Type) };
                        string op = b.BinaryQueryExpressionType switch
                        {
                            BinaryQueryExpressionType.Union => "UNION", BinaryQueryExpressionType.Except => "EXCEPT", _ => "INTERSECT"
                        } + (b.All ? " ALL" : "");
                        var sc = new Scope { Parent = outer };
                        sc.Sources.Add(("", new TableInfo { Cols = cols }));
                        // a statement's UNION/EXCEPT without ORDER BY: sorted rows, as SQL Server's distinct sort gives them
                        string sort = top && !b.All && b.OrderByClause == null ? " ORDER BY " + string.Join(", ", cols.Select((c, i) => i + 1)) : "";
                        return "(" + l + ") " + op + " (" + r + ")" + sort + OrderLimit(b, null, sc, null);
                    }
            }
            throw Unsupported(q);
        }

        string OrderLimit(QueryExpression q, TopRowFilter top, Scope sc, List<ColInfo> cols)
        {
            string s = "";
            if (q.OrderByClause != null)
                s += " ORDER BY " + string.Join(", ", q.OrderByClause.OrderByElements.Select(o =>
                    OrderItem(o.Expression, sc, cols) + (o.SortOrder == SortOrder.Descending ? " DESC" : "")));
            if (top != null)
            {
                // TOP PERCENT and TOP WITH TIES are rejected in this stub, unlike SQL Server,
                // which accepts both.
                if (top.Percent || top.WithTies) throw Unsupported(top);
                s += " LIMIT " + Coerce(Expr(top.Expression, sc), T.BigInt);
            }
            if (q.OffsetClause != null)
                s += " OFFSET (" + Expr(q.OffsetClause.OffsetExpression, sc).Sql + ")" + (q.OffsetClause.FetchExpression == null ? "" : " LIMIT (" + Expr(q.OffsetClause.FetchExpression, sc).Sql + ")");
            return s;
        }

        string OrderItem(ScalarExpression e, Scope sc, List<ColInfo> cols)
        {
            // ORDER BY 2 (position) and ORDER BY alias stay as PostgreSQL reads them
            if (e is ColumnReferenceExpression c && c.MultiPartIdentifier?.Count == 1 && cols != null
                && cols.Any(x => string.Equals(x.Name, c.MultiPartIdentifier[0].Value, StringComparison.OrdinalIgnoreCase)))
                return Pg.Id(c.MultiPartIdentifier[0].Value);
            return Expr(e, sc).Sql;
        }

        /// <summary>A query block. 'top' (a statement's own query): without ORDER BY, rows come in the primary key order
        /// of the first table, as SQL Server's scans give them; so do TOP rows.</summary>
        string Spec(QuerySpecification q, Scope outer, out List<ColInfo> cols, bool top)
        {
            var sc = new Scope { Parent = outer };
            string from = q.FromClause == null ? "" : " FROM " + string.Join(", ", q.FromClause.TableReferences.Select(t => From(t, sc)));
            if (q.ForClause != null) throw Unsupported(q.ForClause);
            cols = new List<ColInfo>();
            var items = new List<string>();
            foreach (var el in q.SelectElements)
            {
                switch (el)
                {
                    case SelectStarExpression st:
                        {
                            string qual = st.Qualifier == null ? null : st.Qualifier.Identifiers.Last().Value;
                            foreach (var (alias, t) in sc.Sources)
                                if (qual == null || string.Equals(alias, qual, StringComparison.OrdinalIgnoreCase)) cols.AddRange(t.Cols);
                            items.Add(qual == null ? "*" : Pg.Id(qual) + ".*");
                            break;
                        }
                    case SelectScalarExpression se:
                        {
                            var e = Expr(se.Expression, sc);
                            string name = se.ColumnName?.Value ?? (se.Expression is ColumnReferenceExpression cr && cr.ColumnType == ColumnType.Regular
                                ? cr.MultiPartIdentifier.Identifiers.Last().Value : "");
                            cols.Add(new ColInfo { Name = name, Type = e.Type });
                            string sql = e.Type.Kind == K.Null ? "NULL::text" : e.Sql;
                            items.Add(sql + (name == "" ? "" : " AS " + Pg.Id(name)));
                            break;
                        }
                    case SelectSetVariable sv:
                        {
                            // SELECT @v = expr: the value comes back as a column, converted to the variable's type
                            var v = host.Var(sv.Variable.Name); var e = Expr(sv.Expression, sc);
                            if (sv.AssignmentKind != AssignmentKind.Equals) e = Compound(v, sv.AssignmentKind, e, sv);
                            cols.Add(new ColInfo { Name = sv.Variable.Name, Type = v.Type });
                            items.Add(Convert(e, v.Type, true, -1) + " AS \"_v" + (cols.Count - 1) + "\"");
                            break;
                        }
                    default: throw Unsupported(el);
                }
            }
            string s = "SELECT " + (q.UniqueRowFilter == UniqueRowFilter.Distinct ? "DISTINCT " : "") + string.Join(", ", items) + from;
            if (q.WhereClause != null) s += " WHERE " + Pred(q.WhereClause.SearchCondition, sc);
            // Only plain expressions are handled in GROUP BY; ROLLUP, CUBE and GROUPING SETS,
            // which SQL Server accepts, raise the unsupported error here.
            if (q.GroupByClause != null)
                s += " GROUP BY " + string.Join(", ", q.GroupByClause.GroupingSpecifications.Select(g =>
                    g is ExpressionGroupingSpecification eg ? Expr(eg.Expression, sc).Sql : throw Unsupported(g)));
            if (q.HavingClause != null) s += " HAVING " + Pred(q.HavingClause.SearchCondition, sc);
            if (q.OrderByClause == null && q.UniqueRowFilter == UniqueRowFilter.Distinct && top && cols.Count > 0)
                s += " ORDER BY " + string.Join(", ", cols.Select((c, i) => i + 1)); // SQL Server's distinct sort
            else if (q.OrderByClause == null && q.GroupByClause == null && q.UniqueRowFilter != UniqueRowFilter.Distinct && (top || q.TopRowFilter != null)
                && !sc.HasAgg && !sc.HasWindow && q.FromClause?.TableReferences.Count == 1)
            {
                // SQL Server itself guarantees no row order without ORDER BY. This stub adds the
                // first table's key order whenever these conditions hold.
                var first = q.FromClause.TableReferences[0];
                while (first is QualifiedJoin j) first = j.FirstTableReference;
                if (first is NamedTableReference nt)
                {
                    string alias = nt.Alias?.Value ?? Pg.Base(nt.SchemaObject);
                    var src = sc.Sources.Find(x => x.Alias == alias);
                    if (src.Table?.Key.Count > 0) s += " ORDER BY " + string.Join(", ", src.Table.Key.Select(k => Pg.Id(alias) + "." + Pg.Id(k)));
                }
            }
            return s + OrderLimit(q, q.TopRowFilter, sc, cols);
        }

        internal string From(TableReference r, Scope sc)
        {
            switch (r)
            {
                case NamedTableReference n:
                    {
                        // Table hints on the reference, such as NOLOCK, are not read at all here,
                        // whereas SQL Server applies them.
                        var t = FindTable(n.SchemaObject, sc);
                        string alias = n.Alias?.Value ?? Pg.Base(n.SchemaObject);
                        sc.Sources.Add((alias, t));
                        return t.PgName + (n.Alias != null ? " AS " + Pg.Id(alias) : "");
                    }
                case VariableTableReference v:
                    {
                        var t = host.TableVar(v.Variable.Name);
                        string alias = v.Alias?.Value ?? v.Variable.Name;
                        sc.Sources.Add((alias, t));
                        return t.PgName + " AS " + Pg.Id(alias);
                    }
                case QueryDerivedTable d:
                    {
                        string q = Query(d.QueryExpression, sc.Parent, out var cols);
                        if (d.Columns.Count > 0) cols = cols.Select((c, i) => new ColInfo { Name = i < d.Columns.Count ? d.Columns[i].Value : c.Name, Type = c.Type }).ToList();
                        sc.Sources.Add((d.Alias.Value, new TableInfo { Cols = cols }));
                        return "(" + q + ") AS " + Pg.Id(d.Alias.Value) + (d.Columns.Count > 0 ? "(" + string.Join(",", d.Columns.Select(x => Pg.Id(x.Value))) + ")" : "");
                    }
                case QualifiedJoin j:
                    {
                        string a = From(j.FirstTableReference, sc), b = From(j.SecondTableReference, sc);
                        string kind = j.QualifiedJoinType switch
                        {
                            QualifiedJoinType.Inner => "JOIN", QualifiedJoinType.LeftOuter => "LEFT JOIN",
                            QualifiedJoinType.RightOuter => "RIGHT JOIN", _ => "FULL JOIN"
                        };
                        return a + " " + kind + " " + b + " ON " + Pred(j.SearchCondition, sc);
                    }
                // Only CROSS JOIN is taken among unqualified joins. CROSS APPLY and OUTER APPLY,
                // which SQL Server supports, fall through to the unsupported error.
                case UnqualifiedJoin u when u.UnqualifiedJoinType == UnqualifiedJoinType.CrossJoin:
                    return From(u.FirstTableReference, sc) + " CROSS JOIN " + From(u.SecondTableReference, sc);
                case JoinParenthesisTableReference p: return "(" + From(p.Join, sc) + ")";
                case VariableMethodCallTableReference vm when vm.MethodName.Value.Equals("nodes", StringComparison.OrdinalIgnoreCase) && vm.Columns.Count == 1:
                    {   // @x.nodes('/a/b') AS t(p): one row per matching node
                        var v = host.Var(vm.Variable.Name);
                        sc.Sources.Add((vm.Alias.Value, new TableInfo { Cols = { new ColInfo { Name = vm.Columns[0].Value, Type = new T(K.Xml) } } }));
                        return $"unnest(xpath({Expr(vm.Parameters[0], sc).Sql}, ({v.Sql})::xml)) AS {Pg.Id(vm.Alias.Value)}({Pg.Id(vm.Columns[0].Value)})";
                    }
            }
            throw Unsupported(r);
        }

        // ---------------------------------------------------------------- predicates
        public string Pred(BooleanExpression b, Scope sc)
        {
            switch (b)
            {
                case BooleanParenthesisExpression p: return "(" + Pred(p.Expression, sc) + ")";
                case BooleanNotExpression n: return "NOT (" + Pred(n.Expression, sc) + ")";
                case BooleanBinaryExpression bb:
                    return Pred(bb.FirstExpression, sc) + (bb.BinaryExpressionType == BooleanBinaryExpressionType.And ? " AND " : " OR ") + Pred(bb.SecondExpression, sc);
                case BooleanIsNullExpression isn: return Expr(isn.Expression, sc).Sql + (isn.IsNot ? " IS NOT NULL" : " IS NULL");
                case BooleanComparisonExpression c:
                    {
                        var a = Expr(c.FirstExpression, sc); var b2 = Expr(c.SecondExpression, sc);
                        var (l, r) = Unify(a, b2);
                        string op = c.ComparisonType switch
                        {
                            BooleanComparisonType.Equals => "=", BooleanComparisonType.NotEqualToBrackets => "<>", BooleanComparisonType.NotEqualToExclamation => "<>",
                            BooleanComparisonType.GreaterThan => ">", BooleanComparisonType.LessThan => "<", BooleanComparisonType.GreaterThanOrEqualTo => ">=",
                            BooleanComparisonType.LessThanOrEqualTo => "<=", BooleanComparisonType.NotLessThan => ">=", BooleanComparisonType.NotGreaterThan => "<=",
                            _ => throw Unsupported(c)
                        };
                        if (a.Type.IsString && b2.Type.IsString)
                        {   // SQL Server's default collation: trailing spaces and letter case do not count
                            l = NoTrailing(a, l); r = NoTrailing(b2, r);
                            // Under a case-insensitive collation SQL Server ignores letter case in
                            // every string comparison. Here case is ignored only for = and <>, and
                            // only when at least one side is not a plain column. So < and >, and
                            // column-to-column equality, keep PostgreSQL's case-sensitive result.
                            if ((op == "=" || op == "<>") && !(IsColumn(l) && IsColumn(r)) && (Letters(a) || Letters(b2))) { l = "lower(" + l + ")"; r = "lower(" + r + ")"; }
                        }
                        return l + " " + op + " " + r;
                    }
                case BooleanTernaryExpression t:
                    {
                        var x = Expr(t.FirstExpression, sc); var lo = Expr(t.SecondExpression, sc); var hi = Expr(t.ThirdExpression, sc);
                        var w = T.Wider(T.Wider(x.Type, lo.Type), hi.Type);
                        return Coerce(x, w) + (t.TernaryExpressionType == BooleanTernaryExpressionType.NotBetween ? " NOT" : "") + " BETWEEN " + Coerce(lo, w) + " AND " + Coerce(hi, w);
                    }
                case InPredicate i:
                    {
                        var x = Expr(i.Expression, sc);
                        if (i.Subquery != null)
                        {
                            string q = Query(i.Subquery.QueryExpression, sc, out var cols);
                            var (l, _) = Unify(x, new E("", cols.Count > 0 ? cols[0].Type : T.Unknown));
                            return l + (i.NotDefined ? " NOT IN (" : " IN (") + q + ")";
                        }
                        var vals = i.Values.Select(v => Expr(v, sc)).ToList();
                        var w = vals.Aggregate(x.Type, (a, v) => v.IsLit ? a : T.Wider(a, v.Type));
                        return Coerce(x, w) + (i.NotDefined ? " NOT IN (" : " IN (") + string.Join(", ", vals.Select(v => Coerce(v, w))) + ")";
                    }
                case ExistsPredicate ex: return "EXISTS (" + Query(ex.Subquery.QueryExpression, sc, out _) + ")";
                case LikePredicate lk:
                    {
                        // T-SQL LIKE reads [abc] and [^abc] as character classes. PostgreSQL ILIKE
                        // has no such classes, so bracket patterns match literally in this stub.
                        string s = Txt(Expr(lk.FirstExpression, sc)) + (lk.NotDefined ? " NOT ILIKE " : " ILIKE ") + Txt(Expr(lk.SecondExpression, sc));
                        return lk.EscapeExpression == null ? s : s + " ESCAPE " + Expr(lk.EscapeExpression, sc).Sql;
                    }
            }
            throw Unsupported(b);
        }

        /// <summary>Brings two operands of a comparison to one type as SQL Server would (a literal takes the other side's type).</summary>
        (string, string) Unify(E a, E b)
        {
            if (!a.Type.Known || !b.Type.Known || Family(a.Type) == Family(b.Type)) return (a.Sql, b.Sql);
            if (a.IsLit && !b.IsLit) return (Coerce(a, b.Type), b.Sql);
            if (b.IsLit && !a.IsLit) return (a.Sql, Coerce(b, a.Type));
            var w = T.Wider(a.Type, b.Type);
            return (Coerce(a, w), Coerce(b, w));
        }

        /// <summary>SQL Server compares strings ignoring trailing spaces: trim what is not a plain column or literal.</summary>
        static string NoTrailing(E e, string sql)
        {
            if (e.IsLit) return e.Lit is string s && s.EndsWith(" ") ? Pg.Str(s.TrimEnd(' ')) : sql;
            return e.Type.Kind == K.Char || e.Type.Kind == K.NChar || IsColumn(sql) ? sql : "rtrim(" + sql + ")";
        }
        static bool IsColumn(string sql) => System.Text.RegularExpressions.Regex.IsMatch(sql, "^(\"[^\"]+\"\\.)?\"[^\"]+\"$");
        static bool Letters(E e) => !e.IsLit || (e.Lit is string s && s.Any(char.IsLetter));

        static int Family(T t) => t.IsString ? 1 : t.Kind == K.Bit ? 2 : t.IsNumber ? 3 : t.Kind == K.DateTime || t.Kind == K.Date ? 4 : (int)t.Kind + 10;

        // ---------------------------------------------------------------- conversions
        /// <summary>Implicit conversion (comparison, assignment, function argument).</summary>
        public string Coerce(E e, T to) => Convert(e, to, false, -1);

        /// <summary>CAST/CONVERT and implicit conversion of e to type 'to'.</summary>
        public string Convert(E e, T to, bool explicitCast, int style)
        {
            var f = e.Type;
            if (!to.Known) return e.Sql;
            if (f.Kind == K.Null || (e.IsLit && e.Lit == null)) return "NULL::" + to.Pg;
            if (!f.Known) return explicitCast ? "(" + e.Sql + ")::" + to.Pg : e.Sql;
            if (e.IsLit && e.Lit is string ls && !to.IsString) return StringLiteralAs(ls, to, style);
            if (f.IsString && to.IsString)
            {
                if (!explicitCast) return e.Sql;
                return f.Kind == K.Char || f.Kind == K.NChar ? "(" + Txt(e) + ")::" + to.Pg : "(" + e.Sql + ")::" + to.Pg;
            }
            if (to.IsString)
            {
                string txt;
                if (f.Kind == K.DateTime || f.Kind == K.Date || f.Kind == K.Time)
                    txt = $"tsql_fmt(({e.Sql})::timestamp, {(style >= 0 ? style : f.Kind == K.Date ? 23 : f.Kind == K.Time ? 8 : 0)})";
                else if (f.Kind == K.Bit) txt = $"(({e.Sql})::int)::text";
                else if (f.Kind == K.Guid) txt = $"upper(({e.Sql})::text)";
                                else txt = $"({e.Sql})::text";
                // Numbers other than bit go through PostgreSQL's own text form, and any style
                // argument is ignored for them. So a float gives all its digits, whereas SQL
                // Server's default style writes at most six significant digits, for example
                // 1.23457e+006.
                return to.Pg == "text" ? txt : txt + "::" + to.Pg;
            }
            if (f.IsString)
            {
                if (to.Kind == K.DateTime) return $"tsql_dt({Txt(e)}, {style})";
                if (to.Kind == K.Date) return $"tsql_dt({Txt(e)}, {style})::date";
                return $"(btrim({Txt(e)}))::{to.Pg}";
            }
            if (f.Kind == to.Kind) return explicitCast && to.Kind == K.Decimal ? $"({e.Sql})::{to.Pg}" : e.Sql;
            if (to.Kind == K.Bit) return f.IsNumber ? $"(({e.Sql}) <> 0)" : throw new TsqlException($"Cannot convert {f} to bit.", 529);
            if (f.Kind == K.Bit) return $"(({e.Sql})::int)::{to.Pg}";
            if (to.IsExact && (f.Kind == K.Decimal || f.Kind == K.Money || f.Kind == K.Float || f.Kind == K.Real)) return $"trunc({e.Sql})::{to.Pg}";
            if (to.IsNumber && f.IsNumber) return explicitCast || to.Kind == K.Decimal ? $"({e.Sql})::{to.Pg}" : e.Sql;
            if (to.Kind == K.DateTime && (f.Kind == K.Date || f.Kind == K.DateTime)) return $"({e.Sql})::timestamp(3)";
            if (to.Kind == K.Date && f.Kind == K.DateTime) return $"({e.Sql})::date";
            if (to.Kind == K.Time && f.Kind == K.DateTime) return $"({e.Sql})::time";
            if (to.Kind == K.DateTime && f.IsNumber) return $"(timestamp '1900-01-01' + ({e.Sql}) * interval '1 day')::timestamp(3)";
            if (to.Kind == K.Guid && f.Kind == K.Guid) return e.Sql;
            throw new TsqlException($"Explicit conversion from data type {f.Kind} to {to.Kind} is not allowed.", 529);
        }

        string StringLiteralAs(string s, T to, int style)
        {
            string v = s.Trim();
            switch (to.Kind)
            {
                case K.Int: case K.BigInt: case K.SmallInt: case K.TinyInt:
                    if (v == "") return "0::" + to.Pg;
                    if (long.TryParse(v, NumberStyles.AllowLeadingSign, Inv, out long l)) return l.ToString(Inv) + "::" + to.Pg;
                    throw new TsqlException($"Conversion failed when converting the varchar value '{s}' to data type int.", 245);
                case K.Bit:
                    if (v.Equals("true", StringComparison.OrdinalIgnoreCase)) return "true";
                    if (v.Equals("false", StringComparison.OrdinalIgnoreCase)) return "false";
                    if (decimal.TryParse(v, NumberStyles.Number, Inv, out decimal d)) return d != 0 ? "true" : "false";
                    throw new TsqlException($"Conversion failed when converting the varchar value '{s}' to data type bit.", 245);
                case K.DateTime: return $"tsql_dt({Pg.Str(s)}, {style})";
                case K.Date: return $"tsql_dt({Pg.Str(s)}, {style})::date";
                default: return Pg.Str(v) + "::" + to.Pg;
            }
        }

        /// <summary>The value as PostgreSQL text, keeping the padding of char(n) as SQL Server does.</summary>
        public string Txt(E e)
        {
            if (e.Type.Kind == K.Char || e.Type.Kind == K.NChar) return $"rpad(({e.Sql})::text, {Math.Max(e.Type.Len, 1)})";
            if (e.Type.IsString || !e.Type.Known) return e.Sql;
            return Coerce(e, T.VarChar);
        }

        // ---------------------------------------------------------------- expressions
        public E Expr(ScalarExpression x, Scope sc)
        {
            switch (x)
            {
                case NullLiteral _: return new E("NULL", T.Null, null);
                case IntegerLiteral i:
                    {
                        long v = long.Parse(i.Value, Inv);
                        // An integer literal beyond the int range becomes bigint here. SQL Server
                        // types such a literal as numeric, e.g. 3000000000 as numeric(10,0).
                        return v >= int.MinValue && v <= int.MaxValue ? new E(i.Value, T.Int, (int)v) : new E(i.Value + "::bigint", T.BigInt, v);
                    }
                case NumericLiteral n:
                    {
                        var d = decimal.Parse(n.Value, Inv);
                        int scale = n.Value.Contains('.') ? n.Value.Length - n.Value.IndexOf('.') - 1 : 0;
                        return new E(n.Value, new T(K.Decimal, -1, (byte)Math.Max(n.Value.Count(char.IsDigit), scale + 1), (byte)scale), d);
                    }
                case RealLiteral rl: return new E(rl.Value + "::float8", T.Float, double.Parse(rl.Value, Inv));
                case MoneyLiteral m: return new E(m.Value.TrimStart('$'), new T(K.Money));
                case StringLiteral s: return new E(Pg.Str(s.Value), new T(s.IsNational ? K.NVarChar : K.VarChar, Math.Max(s.Value.Length, 1)), s.Value);
                case VariableReference v: return host.Var(v.Name);
                case GlobalVariableExpression g: return host.Var(g.Name);
                case ParenthesisExpression p: { var e = Expr(p.Expression, sc); return e.IsLit ? new E("(" + e.Sql + ")", e.Type, e.Lit) : new E("(" + e.Sql + ")", e.Type); }
                case ColumnReferenceExpression c: return Column(c, sc);
                case UnaryExpression u:
                    {
                        var e = Expr(u.Expression, sc);
                        if (u.UnaryExpressionType == UnaryExpressionType.Positive) return e;
                        if (u.UnaryExpressionType == UnaryExpressionType.Negative)
                            return e.IsLit && e.Lit is int iv ? new E("(-" + e.Sql + ")", e.Type, -iv) : new E("(-" + e.Sql + ")", e.Type);
                        // Bitwise NOT (~) is rejected here, though SQL Server supports it on
                        // integer types.
                        throw Unsupported(u);
                    }
                case BinaryExpression b: return Binary(b, sc);
                case ScalarSubquery sq:
                    {
                        if (Unwrap(sq.QueryExpression) is QuerySpecification qs && qs.ForClause != null) return ForXml(qs, sc);
                        string q = Query(sq.QueryExpression, sc, out var cols);
                        return new E("(" + q + ")", cols.Count > 0 ? cols[0].Type : T.Unknown);
                    }
                case SearchedCaseExpression sc1:
                    {
                        var thens = sc1.WhenClauses.Select(w => Expr(w.ThenExpression, sc)).ToList();
                        var els = sc1.ElseExpression == null ? (E?)null : Expr(sc1.ElseExpression, sc);
                        var t = CaseType(thens, els);
                        return new E("CASE" + string.Concat(sc1.WhenClauses.Select((w, k) => " WHEN " + Pred(w.WhenExpression, sc) + " THEN " + Coerce(thens[k], t)))
                            + (els.HasValue ? " ELSE " + Coerce(els.Value, t) : "") + " END", t);
                    }
                case SimpleCaseExpression sc2:
                    {
                        var input = Expr(sc2.InputExpression, sc);
                        var thens = sc2.WhenClauses.Select(w => Expr(w.ThenExpression, sc)).ToList();
                        var els = sc2.ElseExpression == null ? (E?)null : Expr(sc2.ElseExpression, sc);
                        var t = CaseType(thens, els);
                        return new E("CASE" + string.Concat(sc2.WhenClauses.Select((w, k) =>
                        {
                            var (l, r) = Unify(input, Expr(w.WhenExpression, sc));
                            return " WHEN " + l + " = " + r + " THEN " + Coerce(thens[k], t);
                        })) + (els.HasValue ? " ELSE " + Coerce(els.Value, t) : "") + " END", t);
                    }
                case CoalesceExpression co:
                    {
                        var args = co.Expressions.Select(a => Expr(a, sc)).ToList();
                        var t = args.Aggregate(T.Unknown, (a, v) => T.Wider(a, v.Type));
                        return new E("COALESCE(" + string.Join(", ", args.Select(a => Coerce(a, t))) + ")", t);
                    }
                case NullIfExpression ni:
                    {
                        var a = Expr(ni.FirstExpression, sc); var (l, r) = Unify(a, Expr(ni.SecondExpression, sc));
                        return new E("NULLIF(" + l + ", " + r + ")", a.Type);
                    }
                case IIfCall iif:
                    {
                        var a = Expr(iif.ThenExpression, sc); var b = Expr(iif.ElseExpression, sc); var t = T.Wider(a.Type, b.Type);
                        return new E("CASE WHEN " + Pred(iif.Predicate, sc) + " THEN " + Coerce(a, t) + " ELSE " + Coerce(b, t) + " END", t);
                    }
                case CastCall cc: { var t = TypeOf(cc.DataType); return new E(Convert(Expr(cc.Parameter, sc), t, true, -1), t); }
                case ConvertCall cv:
                    {
                        var t = TypeOf(cv.DataType);
                        int style = cv.Style == null ? -1 : (int)(Expr(cv.Style, sc).Lit ?? -1);
                        return new E(Convert(Expr(cv.Parameter, sc), t, true, style), t);
                    }
                case LeftFunctionCall lf: return new E($"left({Txt(Expr(lf.Parameters[0], sc))}, {Coerce(Expr(lf.Parameters[1], sc), T.Int)})", StrOf(Expr(lf.Parameters[0], sc).Type));
                case RightFunctionCall rf: return new E($"right({Txt(Expr(rf.Parameters[0], sc))}, {Coerce(Expr(rf.Parameters[1], sc), T.Int)})", StrOf(Expr(rf.Parameters[0], sc).Type));
                case ParameterlessCall pc:
                    if (pc.ParameterlessCallType == ParameterlessCallType.CurrentTimestamp) return new E("tsql_now()", T.DateTime);
                    // SESSION_USER, SYSTEM_USER and USER all give the fixed text 'dbo' in this
                    // stub, whereas SQL Server returns the name of the current login or user.
                    return new E("'dbo'", T.NVarChar);
                case FunctionCall fc: return Function(fc, sc);
            }
            throw Unsupported(x);
        }

        static QueryExpression Unwrap(QueryExpression q) { while (q is QueryParenthesisExpression p) q = p.QueryExpression; return q; }
        static T StrOf(T t) => t.Kind == K.NVarChar || t.Kind == K.NChar ? T.NVarChar : T.VarChar;
        static T CaseType(List<E> thens, E? els)
        {
            var t = thens.Aggregate(T.Unknown, (a, v) => T.Wider(a, v.Type));
            if (els.HasValue) t = T.Wider(t, els.Value.Type);
            return t.Known ? t : T.VarChar;
        }

        /// <summary>The type of CAST/CONVERT: (n)varchar and (n)char without a length are 30 long there.</summary>
        T TypeOf(DataTypeReference d)
        {
            var t = T.From(d) ?? throw Unsupported(d);
            return t.IsString && t.Kind != K.Text && d is SqlDataTypeReference s && s.Parameters.Count == 0 ? new T(t.Kind, 30) : t;
        }

        E Column(ColumnReferenceExpression c, Scope sc)
        {
            if (c.ColumnType != ColumnType.Regular) throw Unsupported(c);
            var ids = c.MultiPartIdentifier.Identifiers;
            string col = ids[ids.Count - 1].Value, qual = ids.Count > 1 ? ids[ids.Count - 2].Value : null;
            string sql = (qual != null ? Pg.Id(qual) + "." : "") + Pg.Id(col);
            for (var s = sc; s != null; s = s.Parent)
                foreach (var (alias, t) in s.Sources)
                    if (qual == null || string.Equals(alias, qual, StringComparison.OrdinalIgnoreCase))
                        if (t.Find(col) is ColInfo ci) return new E(sql, ci.Type);
            return new E(sql, T.Unknown);
        }

        E Binary(BinaryExpression b, Scope sc) => BinaryOf(b.BinaryExpressionType, Expr(b.FirstExpression, sc), Expr(b.SecondExpression, sc));

        E BinaryOf(BinaryExpressionType bt, E l, E r)
        {
            var lt = l.Type; var rt = r.Type;
            if (bt == BinaryExpressionType.Add)
            {
                bool ls = lt.IsString || (lt.Kind == K.Null && rt.IsString) || (!lt.Known && rt.IsString);
                bool rs = rt.IsString || (rt.Kind == K.Null && lt.IsString) || (!rt.Known && lt.IsString);
                if (ls && rs)
                {
                    var t = new T(lt.Kind == K.NVarChar || rt.Kind == K.NVarChar ? K.NVarChar : K.VarChar);
                    return new E("(" + Txt(l) + " || " + Txt(r) + ")", t);
                }
                if (lt.IsDateLike && rt.IsNumber) return new E($"(({l.Sql}) + ({r.Sql}) * interval '1 day')::{lt.Pg}", lt);
                if (rt.IsDateLike && lt.IsNumber) return new E($"(({r.Sql}) + ({l.Sql}) * interval '1 day')::{rt.Pg}", rt);
            }
            if (bt == BinaryExpressionType.Subtract && lt.IsDateLike && rt.IsNumber)
                return new E($"(({l.Sql}) - ({r.Sql}) * interval '1 day')::{lt.Pg}", lt);
            // Bitwise exclusive or (^) is not in this map, so it raises the stub's own error. SQL
            // Server supports it.
            string op = bt switch
            {
                BinaryExpressionType.Add => "+", BinaryExpressionType.Subtract => "-", BinaryExpressionType.Multiply => "*",
                BinaryExpressionType.Divide => "/", BinaryExpressionType.Modulo => "%", BinaryExpressionType.BitwiseAnd => "&",
                BinaryExpressionType.BitwiseOr => "|", _ => throw new TsqlException("Operator " + bt + " is not supported by the stand-in.", 40000)
            };
            var w = T.Wider(lt.Kind == K.Bit ? T.Int : lt, rt.Kind == K.Bit ? T.Int : rt);
            if (w.IsString) w = T.Int;
            string ls2 = lt.Kind == K.Bit || lt.IsString ? Coerce(l, w) : l.Sql, rs2 = rt.Kind == K.Bit || rt.IsString ? Coerce(r, w) : r.Sql;
            return new E("(" + ls2 + " " + op + " " + rs2 + ")", w);
        }

        /// <summary>@v += e and the like.</summary>
        public E Compound(E v, AssignmentKind k, E e, TSqlFragment at)
        {
            var op = k switch
            {
                AssignmentKind.AddEquals => BinaryExpressionType.Add, AssignmentKind.SubtractEquals => BinaryExpressionType.Subtract,
                AssignmentKind.MultiplyEquals => BinaryExpressionType.Multiply, AssignmentKind.DivideEquals => BinaryExpressionType.Divide,
                _ => throw Unsupported(at)
            };
            return BinaryOf(op, v, e);
        }

        E ForXml(QuerySpecification q, Scope outer)
        {
            // (SELECT expr [text()] FROM ... FOR XML PATH('')[, TYPE]) -> string_agg; only unnamed / text() columns
            if (!(q.ForClause is XmlForClause x) || !x.Options.Any(o => o.OptionKind == XmlForClauseOptions.Path && (o.Value == null || o.Value.Value == "")))
                throw Unsupported(q.ForClause);
            var sc = new Scope { Parent = outer };
            string from = q.FromClause == null ? "" : " FROM " + string.Join(", ", q.FromClause.TableReferences.Select(t => From(t, sc)));
            var parts = new List<string>();
            foreach (var el in q.SelectElements)
            {
                if (!(el is SelectScalarExpression se) || (se.ColumnName != null && se.ColumnName.Value != "text()")) throw Unsupported(el);
                parts.Add("COALESCE(" + Txt(Expr(se.Expression, sc)) + ", '')");
            }
            string order = q.OrderByClause == null ? "" : " ORDER BY " + string.Join(", ", q.OrderByClause.OrderByElements.Select(o =>
                Expr(o.Expression, sc).Sql + (o.SortOrder == SortOrder.Descending ? " DESC" : "")));
            string s = "(SELECT string_agg(" + string.Join(" || ", parts) + ", ''" + order + ")" + from;
            if (q.WhereClause != null) s += " WHERE " + Pred(q.WhereClause.SearchCondition, sc);
            return new E(s + ")", T.NVarChar);
        }

        static readonly Dictionary<string, string> Parts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["year"] = "year", ["yy"] = "year", ["yyyy"] = "year", ["quarter"] = "quarter", ["qq"] = "quarter", ["q"] = "quarter",
            ["month"] = "month", ["mm"] = "month", ["m"] = "month", ["dayofyear"] = "doy", ["dy"] = "doy", ["y"] = "doy",
            ["day"] = "day", ["dd"] = "day", ["d"] = "day", ["week"] = "week", ["wk"] = "week", ["ww"] = "week",
            ["weekday"] = "dow", ["dw"] = "dow", ["hour"] = "hour", ["hh"] = "hour", ["minute"] = "minute", ["mi"] = "minute",
            ["n"] = "minute", ["second"] = "second", ["ss"] = "second", ["s"] = "second", ["millisecond"] = "millisecond", ["ms"] = "millisecond"
        };

        string Part(ScalarExpression p)
        {
            string n = p is ColumnReferenceExpression c ? c.MultiPartIdentifier.Identifiers.Last().Value : Text(p);
            return Parts.TryGetValue(n, out var v) ? v : throw new TsqlException($"'{n}' is not a recognized datepart option.", 155);
        }

        E Function(FunctionCall f, Scope sc)
        {
            string name = f.FunctionName.Value.ToLowerInvariant();
            var ps = f.Parameters;
            if (f.CallTarget is ExpressionCallTarget et && name == "value" && et.Expression is ScalarSubquery xs) return Expr(xs, sc);
            if (name == "value" && f.CallTarget != null && ps.Count == 2 && ps[0] is StringLiteral xp && ps[1] is StringLiteral xt)
            {   // xml.value('(Name)[1]', 'type'): the text of the first matching node
                var node = f.CallTarget is ExpressionCallTarget et2 ? Expr(et2.Expression, sc)
                    : Column(new ColumnReferenceExpression { MultiPartIdentifier = ((MultiPartIdentifierCallTarget)f.CallTarget).MultiPartIdentifier }, sc);
                string path = System.Text.RegularExpressions.Regex.Replace(xp.Value.Trim(), @"^\((.*)\)\[1\]$", "$1");
                path = path == "." ? "string(/*)" : (path.StartsWith("/") ? path : "/*/" + path) + (path.Contains('@') ? "" : "/text()");
                var t = TypeOf(((DeclareVariableStatement)((TSqlScript)new TSql160Parser(true).Parse(new System.IO.StringReader("DECLARE @v " + xt.Value), out _)).Batches[0].Statements[0]).Declarations[0].DataType);
                return new E(Convert(new E($"(xpath({Pg.Str(path)}, ({node.Sql})::xml))[1]::text", T.NVarChar), t, true, -1), t);
            }
            if (f.CallTarget is MultiPartIdentifierCallTarget || cat.Functions.ContainsKey(name))
            {
                if (!cat.Functions.TryGetValue(name, out var fi)) throw new TsqlException($"Cannot find either column \"dbo\" or the user-defined function \"{f.FunctionName.Value}\".", 4121);
                var args = ps.Select((a, i) => i < fi.Params.Count ? Coerce(Expr(a, sc), fi.Params[i]) : Expr(a, sc).Sql);
                return new E(Pg.Id(name) + "(" + string.Join(", ", args) + ")", fi.Returns);
            }
            E A(int i) => Expr(ps[i], sc);
            string S(int i) => Txt(A(i));
            string I(int i) => Coerce(A(i), T.Int);
            string D(int i) => Coerce(A(i), T.DateTime);
            string over = f.OverClause == null ? "" : " OVER (" + string.Join(" ", new[] {
                f.OverClause.Partitions.Count > 0 ? "PARTITION BY " + string.Join(", ", f.OverClause.Partitions.Select(p => Expr(p, sc).Sql)) : "",
                f.OverClause.OrderByClause != null ? "ORDER BY " + string.Join(", ", f.OverClause.OrderByClause.OrderByElements.Select(o =>
                    Expr(o.Expression, sc).Sql + (o.SortOrder == SortOrder.Descending ? " DESC" : ""))) : "" }.Where(s => s != "")) + ")";
            string distinct = f.UniqueRowFilter == UniqueRowFilter.Distinct ? "DISTINCT " : "";
            if (f.OverClause != null) sc.HasWindow = true;
            else if (name == "count" || name == "count_big" || name == "sum" || name == "avg" || name == "min" || name == "max") sc.HasAgg = true;
            switch (name)
            {
                case "count": case "count_big":
                    {
                        string arg = ps.Count == 1 && ps[0] is ColumnReferenceExpression w && w.ColumnType == ColumnType.Wildcard ? "*" : distinct + A(0).Sql;
                        return name == "count" ? new E($"(count({arg}){over})::integer", T.Int) : new E($"count({arg}){over}", T.BigInt);
                    }
                case "sum": case "avg": case "min": case "max":
                    {
                        var a = A(0); var t = a.Type.Kind == K.Bit ? throw new TsqlException($"Operand data type bit is invalid for {name} operator.", 8117) : a.Type;
                        if (name == "sum" || name == "avg")
                        {
                            if (t.IsString) throw new TsqlException($"Operand data type varchar is invalid for {name} operator.", 8117);
                            if (t.Kind == K.TinyInt || t.Kind == K.SmallInt) t = T.Int;
                            if (t.Kind == K.Decimal) t = new T(K.Decimal, -1, 38, name == "avg" ? Math.Max(t.Scale, (byte)6) : t.Scale);
                            string call = $"{name}({distinct}{a.Sql}){over}";
                            if (name == "avg" && t.IsExact) call = $"trunc({call})";
                            return new E($"({call})::{t.Pg}", t);
                        }
                        return new E($"{name}({distinct}{a.Sql}){over}", t);
                    }
                case "row_number": case "rank": case "dense_rank": return new E($"{name}(){over}", T.BigInt);
                // SYSDATETIME and SYSUTCDATETIME are typed datetime here. In SQL Server they
                // return datetime2(7), with more fractional digits.
                case "getdate": case "sysdatetime": return new E("tsql_now()", T.DateTime);
                case "getutcdate": case "sysutcdatetime": return new E("tsql_utcnow()", T.DateTime);
                case "isnull":
                    {
                        var a = A(0); var b = A(1); var t = a.Type.Known ? a.Type : b.Type;
                        return new E($"COALESCE({Coerce(a, t)}, {Coerce(b, t)})", t);
                    }
                case "len": return new E($"length(rtrim({S(0)}))", T.Int);
                // PostgreSQL's octet_length counts the UTF-8 bytes of the text. SQL Server's
                // DATALENGTH counts two bytes per character for nvarchar, so nvarchar values and
                // non-ASCII varchar text give other numbers here.
                case "datalength": return new E($"octet_length({S(0)})", T.Int);
                case "ltrim": case "rtrim": case "upper": case "lower": case "reverse": return new E($"{name}({S(0)})", StrOf(A(0).Type));
                case "replace": return new E($"replace({S(0)}, {S(1)}, {S(2)})", StrOf(A(0).Type));
                case "substring": return new E($"substring({S(0)} from {I(1)} for {I(2)})", StrOf(A(0).Type));
                case "stuff": return new E($"tsql_stuff({S(0)}, {I(1)}, {I(2)}, {S(3)})", StrOf(A(0).Type));
                case "charindex": return new E(ps.Count > 2 ? $"tsql_charindex({S(0)}, {S(1)}, {I(2)})" : $"strpos({S(1)}, {S(0)})", T.Int);
                case "space": return new E($"repeat(' ', {I(0)})", T.VarChar);
                case "replicate": return new E($"repeat({S(0)}, {I(1)})", StrOf(A(0).Type));
                // The result is always typed varchar here. SQL Server's CONCAT returns nvarchar
                // when any argument is nvarchar.
                case "concat": return new E("concat(" + string.Join(", ", ps.Select((p, i) => S(i))) + ")", T.VarChar);
                case "abs": case "floor": case "ceiling": { var a = A(0); return new E($"{(name == "ceiling" ? "ceil" : name)}({a.Sql})", a.Type); }
                case "round":
                    {
                        // A third argument to ROUND is not read. In SQL Server a nonzero third
                        // argument truncates instead of rounding.
                        var a = A(0); string r = $"round(({a.Sql})::numeric, {I(1)})";
                        return new E(a.Type.Kind == K.Decimal ? r : $"({r})::{a.Type.Pg}", a.Type);
                    }
                case "newid": return new E("gen_random_uuid()", T.Guid);
                case "year": case "month": case "day": return new E($"extract({name} from {D(0)})::integer", T.Int);
                case "datepart":
                    {
                        string p = Part(ps[0]), d = D(1);
                        // The weekday number is always Sunday = 1, the result under SQL Server's
                        // default DATEFIRST 7. SET DATEFIRST, which changes it in SQL Server, has
                        // no effect here.
                        if (p == "dow") return new E($"(extract(dow from {d})::integer + 1)", T.Int);
                        if (p == "week") return new E($"tsql_week({d})", T.Int);
                        if (p == "millisecond") return new E($"(extract(milliseconds from {d})::integer % 1000)", T.Int);
                        return new E($"extract({p} from {d})::integer", T.Int);
                    }
                case "datename":
                    {
                        string p = Part(ps[0]), d = D(1);
                        if (p == "month") return new E($"to_char({d}, 'FMMonth')", T.NVarChar);
                        if (p == "dow") return new E($"to_char({d}, 'FMDay')", T.NVarChar);
                        return new E($"extract({p} from {d})::integer::text", T.NVarChar);
                    }
                case "dateadd":
                    {
                        string p = Part(ps[0]); var d = A(2); var t = d.Type.IsDateLike ? d.Type : T.DateTime;
                        string unit = p == "quarter" ? "3 months" : p == "week" ? "7 days" : p == "doy" || p == "dow" ? "1 day" : p == "millisecond" ? "1 millisecond" : "1 " + p;
                        return new E($"({Coerce(d, t)} + trunc({A(1).Sql}) * interval '{unit}')::{t.Pg}", t);
                    }
                case "datediff": return new E($"tsql_datediff('{Part(ps[0])}', {D(1)}, {D(2)})", T.Int);
                case "scope_identity": return host.Var("scope_identity()");
                // IDENT_CURRENT's table argument is ignored and the session's SCOPE_IDENTITY value
                // is returned. SQL Server returns the last identity generated for the named table
                // in any session and scope.
                case "ident_current": return host.Var("scope_identity()");
                case "error_message": case "error_number": case "error_severity": case "error_state": case "error_line": case "error_procedure":
                    return host.Var(name + "()");
                // These functions always give 'dbo' in this stub, whatever the caller. SQL Server
                // reports the actual database user or login.
                case "user_name": case "suser_sname": case "suser_name": case "current_user": return new E("'dbo'", T.NVarChar);
                // SQL Server's ISNUMERIC also returns 1 for forms this pattern rejects, such as
                // currency symbols, exponents like '1e5' and thousands separators. So those inputs
                // give 0 here.
                case "isnumeric": return new E($"(CASE WHEN btrim({S(0)}) ~ '^[-+]?([0-9]+\\.?[0-9]*|\\.[0-9]+)$' THEN 1 ELSE 0 END)", T.Int);
                case "object_id":
                    {
                        // OBJECT_ID('name'): non-null when the table, procedure or function exists
                        var a = A(0); if (!(a.Lit is string on)) throw Unsupported(f);
                        string b = on.Split('.').Last().Trim('[', ']');
                        bool exists = cat.Tables.ContainsKey(b) || cat.Procs.ContainsKey(b) || cat.Functions.ContainsKey(b) || cat.TableTypes.ContainsKey(b) || (b.StartsWith("#") && host.Temp(b) != null);
                        // SQL Server returns the object's id number. This stub gives 1 for any
                        // existing object, so callers can only test the result for NULL.
                        return new E(exists ? "1" : "NULL::integer", T.Int);
                    }
            }
            throw new TsqlException($"'{f.FunctionName.Value}' is not a recognized built-in function name (stand-in).", 195);
        }
    }
}
