// Local stand-in for Microsoft SQL Server (not SQL Server itself), used for the project's runs and tests.
// One client connection. Runs batches, sp_executesql and procedure RPCs:
// control flow (DECLARE/SET/IF/WHILE/TRY/RETURN/transactions) is interpreted here; each query goes to PostgreSQL,
// with T-SQL variables passed as parameters.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using Npgsql;

namespace SqlServerStandIn.Engine
{
    public sealed class Session : ISession
    {
        sealed class Var { public T Type; public object Value; public TableInfo Table; }
        sealed class Frame
        {
            public readonly Dictionary<string, Var> Vars = new Dictionary<string, Var>(StringComparer.OrdinalIgnoreCase);
            public string Proc = ""; public bool Scoped; public int Return;
            public readonly List<string> Drops = new List<string>(), Temps = new List<string>();
        }
        sealed class Arg { public string Name; public object Value; public T Type; public bool Output, Default; public Param Tvp; public TableInfo Table; }
        enum Flow { Next, Break, Continue, Return }

        static int counter;
        readonly SqlEngine eng; readonly Catalog cat; readonly int spid;
        NpgsqlConnection conn; bool keepConn;
        readonly Dictionary<string, TableInfo> temps = new Dictionary<string, TableInfo>(StringComparer.OrdinalIgnoreCase);
        ExecResult res;
        bool nocount; int trancount, curError, nextError; long rowcount; decimal? identity; SqlError catchError;

        public Session(SqlEngine e)
        {
            // Session ids come from a process-wide counter, starting at 52 and wrapping every
            // 30000. SQL Server instead assigns them from its own list of sessions.
            eng = e; cat = e.Catalog; spid = 51 + System.Threading.Interlocked.Increment(ref counter) % 30000;
        }

        /// <summary>The PostgreSQL connection, held between requests only while session state lives in it
        /// (transaction, #tables, DATEFORMAT); otherwise it goes back to Npgsql's pool.</summary>
        NpgsqlConnection Conn
        {
            get { if (conn == null) { conn = new NpgsqlConnection(eng.ConnectionString); conn.Open(); } return conn; }
        }

        void Release()
        {
            if (conn != null && trancount == 0 && temps.Count == 0 && !keepConn) { conn.Dispose(); conn = null; }
        }

        public void Dispose()
        {
            try { if (trancount > 0) Ctl("ROLLBACK"); } catch { }
            conn?.Dispose();
        }

        // ------------------------------------------------------------------ entry points
        public ExecResult ExecuteBatch(string sql)
        {
            res = new ExecResult();
            var f = new Frame();
            try { RunList(Parse(sql), f); }
            catch (TsqlException e) { Fail(e); }
            catch (Exception e) when (!(e is OutOfMemoryException)) { Fail(new TsqlException("Stand-in internal error: " + e.Message)); }
            finally { DropFrame(f); Release(); }
            return res;
        }

        public ExecResult ExecuteRpc(string procName, IList<Param> ps)
        {
            res = new ExecResult();
            try
            {
                // Schema and database parts of the name are dropped, so procedures are found by
                // base name only. Procedures of one name in different schemas therefore share one
                // entry, unlike SQL Server.
                string name = procName.Split('.').Last().Trim('[', ']');
                var args = ps.Select(p => new Arg
                {
                    Name = string.IsNullOrEmpty(p.Name) ? null : p.Name, Value = p.Value, Output = p.IsOutput,
                    Type = T.FromSqlType(p.Type, p.Length, p.Precision, p.Scale), Tvp = p.Type == SqlType.Structured ? p : null
                }).ToList();
                var outs = new Dictionary<string, (object, T)>(StringComparer.OrdinalIgnoreCase);
                if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase)) { ExecSql(args, outs); res.ReturnStatus = 0; }
                else res.ReturnStatus = Call(name, args, outs);
                foreach (var p in ps.Where(p => p.IsOutput && p.Name != null && outs.ContainsKey(p.Name)))
                {
                    var (v, t) = outs[p.Name];
                    res.OutputParams.Add(new Param { Name = p.Name, Type = p.Type, Length = p.Length, Precision = p.Precision, Scale = p.Scale,
                        IsOutput = true, Value = ToClr(ConvertValue(v, t, T.FromSqlType(p.Type, p.Length, p.Precision, p.Scale)), p.Type) });
                }
            }
            catch (TsqlException e) { Fail(e); }
            catch (Exception e) when (!(e is OutOfMemoryException)) { Fail(new TsqlException("Stand-in internal error: " + e.Message)); }
            finally { Release(); }
            return res;
        }

        /// <summary>An error ends the request; a transaction it leaves open is rolled back (the client cannot go on with it).</summary>
        void Fail(TsqlException e)
        {
            res.Items.Add(e.Error); nextError = e.Error.Number;
            // Any error that reaches here has already ended the request, and it now rolls back an
            // open transaction. In SQL Server with XACT_ABORT off, many statement-level errors
            // such as a key violation let the batch go on and leave the transaction open.
            if (trancount > 0) { trancount = 0; saves.Clear(); try { Ctl("ROLLBACK"); } catch (TsqlException) { } }
        }

        static IList<TSqlStatement> Parse(string sql)
        {
            var parser = new TSql160Parser(true);
            var script = (TSqlScript)parser.Parse(new StringReader(sql), out var errors);
            if (errors.Count > 0)
                throw new TsqlException($"{errors[0].Message} (line {errors[0].Line})", 102, 15);
            // Statements of all batches are flattened into one list, so a script with GO
            // separators runs as a single batch. SQL Server itself does not accept GO.
            return script.Batches.SelectMany(b => b.Statements).ToList();
        }

        // ------------------------------------------------------------------ PostgreSQL access
        /// <summary>Transaction control and session settings, outside the statement savepoints.</summary>
        void Ctl(string sql)
        {
            try { using var c = new NpgsqlCommand(sql, Conn); c.ExecuteNonQuery(); }
            catch (PostgresException e) { throw Map(e); }
        }

        void Run1(string sql) => Db(sql, null, c => c.ExecuteNonQuery());

        /// <summary>Runs one statement; inside a transaction a savepoint keeps a failing statement from dooming it.</summary>
        TR Db<TR>(string sql, List<NpgsqlParameter> ps, Func<NpgsqlCommand, TR> f)
        {
            bool sp = trancount > 0;
            if (sp) Ctl("SAVEPOINT tsql_stmt");
            try
            {
                TR r;
                using (var cmd = new NpgsqlCommand(sql, Conn))
                {
                    if (ps != null) foreach (var p in ps) cmd.Parameters.Add(p);
                    r = f(cmd);
                }
                if (sp) Ctl("RELEASE SAVEPOINT tsql_stmt");
                return r;
            }
            catch (PostgresException e)
            {
                if (sp) { Ctl("ROLLBACK TO SAVEPOINT tsql_stmt"); Ctl("RELEASE SAVEPOINT tsql_stmt"); }
                if (Environment.GetEnvironmentVariable("SQLSTANDIN_TRACE") != null) Console.Error.WriteLine("PG error " + e.MessageText + " in: " + sql);
                throw Map(e);
            }
            catch (NpgsqlException e)
            {   // the connection broke: start afresh on the next request
                try { conn?.Dispose(); } catch { }
                conn = null; trancount = 0; temps.Clear();
                throw new TsqlException("Stand-in lost its PostgreSQL connection: " + e.Message);
            }
            catch (InvalidCastException e) { throw new TsqlException("Stand-in: " + e.Message); }
        }

        static TsqlException Map(PostgresException e)
        {
            string m = e.MessageText;
            (int n, string msg) = e.SqlState switch
            {
                "23505" => (2627, $"Violation of PRIMARY KEY or UNIQUE KEY constraint '{e.ConstraintName}'. Cannot insert duplicate key in object 'dbo.{e.TableName}'. {e.Detail}"),
                "23503" => (547, $"The statement conflicted with the FOREIGN KEY constraint \"{e.ConstraintName}\" on table \"dbo.{e.TableName}\". {e.Detail}"),
                "23502" => (515, $"Cannot insert the value NULL into column '{e.ColumnName}', table 'dbo.{e.TableName}'; column does not allow nulls."),
                "23514" => (547, $"The statement conflicted with the CHECK constraint \"{e.ConstraintName}\"."),
                "22001" => (8152, "String or binary data would be truncated. (" + m + ")"),
                "22P02" => (245, "Conversion failed: " + m),
                "22007" or "22008" => (241, "Conversion failed when converting date and/or time from character string. (" + m + ")"),
                "22003" => (8115, "Arithmetic overflow error. (" + m + ")"),
                "22012" => (8134, "Divide by zero error encountered."),
                "21000" => (512, "Subquery returned more than 1 value. This is not permitted when the subquery follows =, !=, <, <= , >, >= or when the subquery is used as an expression."),
                "42P01" => (208, "Invalid object name: " + m),
                "42703" => (207, "Invalid column name: " + m),
                "P0001" => (50000, m),
                _ => (50000, "PostgreSQL: " + m + (e.Detail != null ? " (" + e.Detail + ")" : "") + " [" + e.SqlState + "]")
            };
            // Only the SQLSTATEs listed get a SQL Server error number, and their texts only
            // resemble SQL Server's. Every other PostgreSQL error becomes 50000, the number SQL
            // Server uses for user-raised messages.
            return new TsqlException(msg, n);
        }

        static object Read(NpgsqlDataReader r, int i, T t)
        {
            if (r.IsDBNull(i)) return null;
            switch (t.Kind)
            {
                case K.Int: return r.GetInt32(i);
                case K.BigInt: return r.GetInt64(i);
                case K.SmallInt: return r.GetInt16(i);
                case K.TinyInt: return (byte)r.GetInt16(i);
                case K.Bit: return r.GetBoolean(i);
                case K.Decimal: case K.Money: return r.GetDecimal(i);
                case K.Float: return r.GetDouble(i);
                case K.Real: return r.GetFloat(i);
                case K.DateTime: case K.Date: return r.GetDateTime(i);
                case K.Time: return r.GetTimeSpan(i);
                case K.Guid: return r.GetGuid(i);
                case K.Binary: return (byte[])r.GetValue(i);
                default: return r.GetValue(i) is string s ? s : Convert.ToString(r.GetValue(i), System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        ResultSet ReadResult(NpgsqlDataReader r, List<ColInfo> cols)
        {
            var rs = new ResultSet();
            int n = r.FieldCount;
            var types = Enumerable.Range(0, n).Select(i => T.FromPg(r.GetDataTypeName(i))).ToArray();
            while (r.Read()) { var row = new object[n]; for (int i = 0; i < n; i++) row[i] = Read(r, i, types[i]); rs.Rows.Add(row); }
            for (int i = 0; i < n; i++)
            {
                string pg = r.GetName(i), name = cols != null && cols.Count == n ? cols[i].Name
                    : pg == "?column?" ? "" : cat.ColumnCase.TryGetValue(pg, out var o) ? o : pg;
                var t = types[i];
                var c = new Column { Name = name, Type = t.ToSqlType(), Length = t.Len, Precision = t.Prec, Scale = t.Scale };
                if (t.Kind == K.Decimal && t.Scale == 0xFF)
                {   // numeric without a declared scale: the widest scale among the values
                    c.Precision = 38;
                    c.Scale = (byte)rs.Rows.Select(x => x[i] is decimal d ? (decimal.GetBits(d)[3] >> 16) & 0xFF : 0).DefaultIfEmpty(0).Max();
                }
                // strings go out as nvarchar/nchar (PostgreSQL keeps no varchar/nvarchar difference; Unicode stays whole)
                if (t.Kind == K.NVarChar && t.Len < 0 && rs.Rows.All(x => !(x[i] is string s) || s.Length <= 4000)) c.Length = 4000;
                if (t.Kind == K.NChar && t.Len < 0) c.Length = Math.Max(1, rs.Rows.Select(x => x[i] is string s ? s.Length : 0).DefaultIfEmpty(0).Max());
                rs.Columns.Add(c);
            }
            return rs;
        }

        static NpgsqlParameter P(T t, object v) => new NpgsqlParameter
        {
            NpgsqlDbType = t.NpgType,
            Value = v == null ? DBNull.Value : t.Kind == K.TinyInt ? System.Convert.ToInt16(v) : t.Kind == K.Int ? System.Convert.ToInt32(v)
                : t.Kind == K.BigInt ? System.Convert.ToInt64(v) : t.Kind == K.SmallInt ? System.Convert.ToInt16(v) : v
        };

        /// <summary>A value of type 'from' converted to 'to' as T-SQL would (PostgreSQL does the non-trivial cases).</summary>
        object ConvertValue(object v, T from, T to)
        {
            if (v == null || !to.Known) return v;
            if (to.IsString && v is string s)
            {
                if (to.Kind == K.Char || to.Kind == K.NChar) { int n = Math.Max(to.Len, 1); return s.Length >= n ? s.Substring(0, n) : s.PadRight(n); }
                return to.Len > 0 && s.Length > to.Len ? s.Substring(0, to.Len) : s;
            }
            if (to.IsExact && (v is int || v is long || v is short || v is byte)) return ToClr(v, to.ToSqlType());
            if (from.Kind == to.Kind && to.Kind != K.Decimal) return v;
            var tx = new Translator(cat, null);
            string sql = "SELECT " + tx.Convert(new E("$1", from.Known ? from : T.NVarChar), to, true, -1);
            return Db(sql, new List<NpgsqlParameter> { P(from.Known ? from : T.NVarChar, v) }, c => { using var r = c.ExecuteReader(); r.Read(); return Read(r, 0, to); });
        }

        static object ToClr(object v, SqlType t)
        {
            if (v == null) return null;
            var ci = System.Globalization.CultureInfo.InvariantCulture;
            return t switch
            {
                SqlType.Int => System.Convert.ToInt32(v, ci), SqlType.BigInt => System.Convert.ToInt64(v, ci), SqlType.SmallInt => System.Convert.ToInt16(v, ci),
                SqlType.TinyInt => System.Convert.ToByte(v, ci), SqlType.Bit => System.Convert.ToBoolean(v, ci), SqlType.Float => System.Convert.ToDouble(v, ci),
                SqlType.Real => System.Convert.ToSingle(v, ci), SqlType.Decimal or SqlType.Money => System.Convert.ToDecimal(v, ci),
                SqlType.VarChar or SqlType.NVarChar or SqlType.Char or SqlType.NChar or SqlType.Text or SqlType.NText => v is Guid g ? g.ToString().ToUpperInvariant() : System.Convert.ToString(v, ci),
                _ => v
            };
        }

        // ------------------------------------------------------------------ variables as PostgreSQL parameters
        sealed class Host : IHost
        {
            readonly Session s; readonly Frame f;
            public readonly List<NpgsqlParameter> Ps = new List<NpgsqlParameter>();
            readonly Dictionary<string, E> seen = new Dictionary<string, E>(StringComparer.OrdinalIgnoreCase);
            public Host(Session s, Frame f) { this.s = s; this.f = f; }
            public E Var(string name)
            {
                if (seen.TryGetValue(name, out var e)) return e;
                T t; object v; var ce = s.catchError;
                switch (name.ToLowerInvariant())
                {
                    case "@@rowcount": t = T.Int; v = (int)s.rowcount; break;
                    // @@IDENTITY and SCOPE_IDENTITY() read the same session value, set by the last
                    // insert into a table with an identity column. SQL Server keeps the two apart,
                    // for example after a trigger inserts into another table.
                    case "@@identity": case "scope_identity()": t = T.Dec38; v = s.identity; break;
                    case "@@trancount": t = T.Int; v = s.trancount; break;
                    case "@@error": t = T.Int; v = s.curError; break;
                    case "@@spid": t = new T(K.SmallInt); v = (short)s.spid; break;
                    // @@VERSION and @@SERVERNAME give fixed text, and @@DATEFIRST is always 7
                    // because SET DATEFIRST accepts no other value here.
                    case "@@version": t = T.NVarChar; v = "Microsoft SQL Server stand-in on PostgreSQL"; break;
                    case "@@servername": t = T.NVarChar; v = "localhost"; break;
                    case "@@datefirst": t = new T(K.TinyInt); v = (byte)7; break;
                    case "error_message()": t = T.NVarChar; v = ce?.Message; break;
                    case "error_number()": t = T.Int; v = ce?.Number; break;
                    case "error_severity()": t = T.Int; v = ce == null ? null : (object)(int)ce.Severity; break;
                    case "error_state()": t = T.Int; v = ce == null ? null : (object)(int)ce.State; break;
                    case "error_line()": t = T.Int; v = ce?.Line; break;
                    case "error_procedure()": t = T.NVarChar; v = ce?.Procedure; break;
                    default:
                        // Any other @@ function is refused as unsupported instead of being
                        // evaluated as SQL Server would.
                        if (name.StartsWith("@@")) throw new TsqlException($"The stand-in does not support {name}.", 40000);
                        if (!f.Vars.TryGetValue(name, out var x) || x.Table != null) throw new TsqlException($"Must declare the scalar variable \"{name}\".", 137);
                        t = x.Type; v = x.Value; break;
                }
                Ps.Add(P(t, v));
                return seen[name] = new E("$" + Ps.Count, t);
            }
            public TableInfo TableVar(string name) =>
                f.Vars.TryGetValue(name, out var x) && x.Table != null ? x.Table : throw new TsqlException($"Must declare the table variable \"{name}\".", 1087);
            public TableInfo Temp(string name) => s.temps.TryGetValue(name, out var t) ? t : null;
        }

        // ------------------------------------------------------------------ statements
        Flow RunList(IEnumerable<TSqlStatement> list, Frame f)
        {
            if (list != null)
                foreach (var st in list) { var fl = Run(st, f); if (fl != Flow.Next) return fl; }
            return Flow.Next;
        }

        Flow Run(TSqlStatement st, Frame f)
        {
            curError = nextError; nextError = 0;
            try { return Exec(st, f); }
            catch (TsqlException e)
            {
                if (e.Error.Line <= 1) e.Error.Line = st.StartLine;
                if (string.IsNullOrEmpty(e.Error.Procedure)) e.Error.Procedure = f.Proc;
                throw;
            }
        }

        Flow Exec(TSqlStatement st, Frame f)
        {
            switch (st)
            {
                case SelectStatement s: Select(s, f); break;
                case InsertStatement s:
                    {
                        var h = new Host(this, f);
                        string sql = new Translator(cat, h).Insert(s, out var target);
                        var id = target.IdentityCol;
                        long n;
                        if (id == null) n = Db(sql, h.Ps, c => c.ExecuteNonQuery());
                        else
                        {
                            object last = null; long k = 0;
                            Db(sql + " RETURNING " + Pg.Id(id.Name), h.Ps, c => { using var r = c.ExecuteReader(); while (r.Read()) { k++; last = r.GetValue(0); } return 0; });
                            n = k; if (last != null) identity = System.Convert.ToDecimal(last);
                            if (s.InsertSpecification.Columns.Any(c => string.Equals(c.MultiPartIdentifier.Identifiers.Last().Value, id.Name, StringComparison.OrdinalIgnoreCase)))
                                Db($"SELECT setval(pg_get_serial_sequence('{target.PgName.Replace("'", "''")}', '{id.Name.ToLowerInvariant()}'), (SELECT max({Pg.Id(id.Name)}) FROM {target.PgName}))", null, c => c.ExecuteScalar());
                        }
                        Done(n);
                        break;
                    }
                case UpdateStatement s: { var h = new Host(this, f); string sql = new Translator(cat, h).Update(s); Done(Db(sql, h.Ps, c => c.ExecuteNonQuery())); break; }
                case DeleteStatement s: { var h = new Host(this, f); string sql = new Translator(cat, h).Delete(s); Done(Db(sql, h.Ps, c => c.ExecuteNonQuery())); break; }
                case DeclareVariableStatement d:
                    foreach (var v in d.Declarations)
                    {
                        var t = T.From(v.DataType);
                        if (t == null)
                        {
                            string tn = ((UserDataTypeReference)v.DataType).Name.BaseIdentifier.Value;
                            if (!cat.TableTypes.TryGetValue(tn, out var def)) throw new TsqlException($"Column, parameter, or variable #1: Cannot find data type {tn}.", 2715);
                            f.Vars[v.VariableName.Value] = new Var { Table = NewTable(v.VariableName.Value, def, f) };
                            continue;
                        }
                        // Declaring an existing name again keeps the old variable, and also its
                        // value unless a new initial value is given. SQL Server rejects a second
                        // DECLARE of the same name in a batch with error 134.
                        if (!f.Vars.ContainsKey(v.VariableName.Value)) f.Vars[v.VariableName.Value] = new Var { Type = t };
                        if (v.Value != null) Assign(f, v.VariableName.Value, v.Value, AssignmentKind.Equals);
                    }
                    break;
                case DeclareTableVariableStatement d:
                    f.Vars[d.Body.VariableName.Value] = new Var { Table = NewTable(d.Body.VariableName.Value, d.Body.Definition, f) };
                    break;
                case SetVariableStatement s when s.Expression != null && s.CursorDefinition == null && s.Identifier == null:
                    Assign(f, s.Variable.Name, s.Expression, s.AssignmentKind); rowcount = 1; break;
                case IfStatement i:
                    if (Test(i.Predicate, f)) return Run(i.ThenStatement, f);
                    if (i.ElseStatement != null) return Run(i.ElseStatement, f);
                    break;
                case WhileStatement w:
                    while (Test(w.Predicate, f))
                    {
                        var fl = Run(w.Statement, f);
                        if (fl == Flow.Break) break;
                        if (fl == Flow.Return) return fl;
                    }
                    break;
                case BeginEndBlockStatement b: return RunList(b.StatementList.Statements, f);
                case ReturnStatement r:
                    if (r.Expression != null) f.Return = (int)(Eval(r.Expression, f, T.Int).Item1 ?? 0);
                    return Flow.Return;
                case BreakStatement _: return Flow.Break;
                case ContinueStatement _: return Flow.Continue;
                case TryCatchStatement tc:
                    try { return RunList(tc.TryStatements.Statements, f); }
                    catch (TsqlException e) when (e.Error.Severity > 10 && e.Error.Severity < 20)
                    {
                        var saved = catchError; catchError = e.Error; nextError = e.Error.Number;
                        try { return RunList(tc.CatchStatements.Statements, f); } finally { catchError = saved; }
                    }
                case RaiseErrorStatement re: RaiseError(re, f); break;
                case ThrowStatement th:
                    if (th.ErrorNumber == null)
                    {
                        if (catchError == null) throw new TsqlException("THROW without parameters must be inside a CATCH block.", 10704);
                        throw new TsqlException(catchError);
                    }
                    throw new TsqlException(System.Convert.ToString(Eval(th.Message, f, T.NVarChar).Item1), System.Convert.ToInt32(Eval(th.ErrorNumber, f, T.Int).Item1),
                        16, System.Convert.ToByte(Eval(th.State, f, T.Int).Item1));
                case PrintStatement p:
                    res.Items.Add(new SqlError { Number = 0, Severity = 0, Message = System.Convert.ToString(Eval(p.Expression, f, T.NVarChar).Item1) ?? "" });
                    break;
                case BeginTransactionStatement _: if (trancount == 0) Ctl("BEGIN"); trancount++; rowcount = 0; break;
                case CommitTransactionStatement _:
                    if (trancount == 0) throw new TsqlException("The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.", 3902);
                    if (--trancount == 0) Ctl("COMMIT");
                    rowcount = 0; break;
                case RollbackTransactionStatement rb:
                    if (trancount == 0) throw new TsqlException("The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.", 3903);
                    if (rb.Name != null && saves.Contains(rb.Name.Value)) Ctl("ROLLBACK TO SAVEPOINT " + Pg.Id(rb.Name.Value));
                    else { Ctl("ROLLBACK"); trancount = 0; saves.Clear(); }
                    rowcount = 0; break;
                case SaveTransactionStatement sv:
                    Ctl("SAVEPOINT " + Pg.Id(sv.Name.Value)); saves.Add(sv.Name.Value); break;
                case PredicateSetStatement ps:
                    // Only NOCOUNT is honoured among these options; the others, XACT_ABORT and
                    // ANSI_NULLS included, are accepted and ignored.
                    if ((ps.Options & SetOptions.NoCount) != 0) nocount = ps.IsOn;
                    break;
                case SetCommandStatement sc:
                    foreach (var c in sc.Commands)
                    {
                        if (!(c is GeneralSetCommand g)) throw Unsupported(st);
                        string v = Translator.Text(g.Parameter).Trim('\'').ToLowerInvariant();
                        // DATEFORMAT maps onto PostgreSQL's datestyle and pins the connection for
                        // orders other than mdy. LANGUAGE is ignored, DATEFIRST accepts only 7,
                        // and any other SET command is refused.
                        if (g.CommandType == GeneralSetCommandType.DateFormat && (v == "mdy" || v == "dmy" || v == "ymd"))
                        { Ctl("SET datestyle = 'ISO, " + v.ToUpperInvariant() + "'"); keepConn = v != "mdy"; }
                        else if (!(g.CommandType == GeneralSetCommandType.Language || (g.CommandType == GeneralSetCommandType.DateFirst && v == "7")))
                            throw Unsupported(st);
                    }
                    break;
                // SET IDENTITY_INSERT, isolation levels and USE have no effect here, whereas SQL
                // Server applies each of them.
                case SetTransactionIsolationLevelStatement _: case SetIdentityInsertStatement _: case UseStatement _: break;
                case ExecuteStatement ex: Execute(ex, f); break;
                case CreateTableStatement ct:
                    {
                        string name = Pg.Base(ct.SchemaObjectName);
                        if (name.StartsWith("#")) { NewTemp(name, ct.Definition, f); break; }
                        Ddl.CreateTable(ct, cat, new Translator(cat, new Host(this, f)), Run1);
                        break;
                    }
                case AlterTableAddTableElementStatement at: Ddl.AlterTableAdd(at, cat, new Translator(cat, new Host(this, f)), Run1); break;
                case CreateIndexStatement ci: Ddl.CreateIndex(ci, cat, Run1); break;
                case CreateTypeTableStatement tt: Ddl.CreateType(tt, cat, new Translator(cat, new Host(this, f))); break;
                // ALTER FUNCTION of an unknown name falls through to the unsupported error, where
                // SQL Server would report the object as missing.
                case FunctionStatementBody fn when !(fn is AlterFunctionStatement) || cat.Functions.ContainsKey(Pg.Base(fn.Name)): Ddl.CreateFunction(fn, cat, Run1); break;
                case ProcedureStatementBody pr when !(pr is AlterProcedureStatement) || cat.Procs.ContainsKey(Pg.Base(pr.ProcedureReference.Name)):
                    cat.Procs[Pg.Base(pr.ProcedureReference.Name)] = pr; break;
                case DropTableStatement dt:
                    foreach (var o in dt.Objects)
                    {
                        string n = Pg.Base(o);
                        if (n.StartsWith("#")) { if (temps.Remove(n)) Run1("DROP TABLE " + Pg.Id(n)); else if (!dt.IsIfExists) throw new TsqlException($"Cannot drop the table '{n}', because it does not exist.", 3701); }
                        else if (cat.Tables.TryRemove(n, out _)) Run1("DROP TABLE " + Pg.Id(n) + " CASCADE");
                        else if (!dt.IsIfExists) throw new TsqlException($"Cannot drop the table '{n}', because it does not exist.", 3701);
                    }
                    break;
                // Dropping a procedure that does not exist is silently accepted, whereas SQL
                // Server raises error 3701 unless IF EXISTS is given.
                case DropProcedureStatement dp: foreach (var o in dp.Objects) cat.Procs.TryRemove(Pg.Base(o), out _); break;
                case DropFunctionStatement df:
                    // DROP FUNCTION likewise ignores a missing function instead of raising error
                    // 3701.
                    foreach (var o in df.Objects) if (cat.Functions.TryRemove(Pg.Base(o), out _)) Run1("DROP FUNCTION " + Pg.Id(Pg.Base(o)));
                    break;
                default: throw Unsupported(st);
            }
            return Flow.Next;
        }

        readonly HashSet<string> saves = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        static TsqlException Unsupported(TSqlFragment f) => new TsqlException(
            $"The stand-in does not support this T-SQL ({f.GetType().Name}) at line {f.StartLine}: {Translator.Text(f)}", 40000);

        void Done(long n) { rowcount = n; if (!nocount) res.Items.Add(new RowCount { Count = n }); }

        void Select(SelectStatement s, Frame f)
        {
            var h = new Host(this, f); var tx = new Translator(cat, h);
            if (s.Into != null)
            {
                string name = Pg.Base(s.Into), pg = Pg.Id(name); bool temp = name.StartsWith("#");
                var into = new SelectStatement { QueryExpression = s.QueryExpression, WithCtesAndXmlNamespaces = s.WithCtesAndXmlNamespaces };
                string q = tx.Select(into, out var cols);
                Db("CREATE " + (temp ? "TEMP " : "") + "TABLE " + pg + " AS " + q, h.Ps, c => c.ExecuteNonQuery());
                long n = Db("SELECT count(*) FROM " + pg, null, c => (long)c.ExecuteScalar());
                var t = new TableInfo { PgName = pg };
                Db("SELECT * FROM " + pg + " LIMIT 0", null, c =>
                {
                    using var r = c.ExecuteReader();
                    for (int i = 0; i < r.FieldCount; i++) t.Cols.Add(new ColInfo { Name = i < cols.Count && cols[i].Name != "" ? cols[i].Name : r.GetName(i), Type = T.FromPg(r.GetDataTypeName(i)) });
                    return 0;
                });
                if (temp) { temps[name] = t; if (f.Scoped) f.Temps.Add(name); } else cat.AddTable(name, t);
                Done(n);
                return;
            }
            string sql = tx.Select(s, out var outCols);
            var q2 = s.QueryExpression as QuerySpecification;
            if (q2 != null && q2.SelectElements.Any(e => e is SelectSetVariable))
            {
                var vars = q2.SelectElements.Select(e => e as SelectSetVariable ?? throw new TsqlException("A SELECT statement that assigns a value to a variable must not be combined with data-retrieval operations.", 141)).ToList();
                object[] last = null; long k = 0;
                Db(sql, h.Ps, c =>
                {
                    using var r = c.ExecuteReader();
                    while (r.Read()) { k++; last = vars.Select((v, i) => Read(r, i, f.Vars[v.Variable.Name].Type)).ToArray(); }
                    return 0;
                });
                if (last != null) for (int i = 0; i < vars.Count; i++) f.Vars[vars[i].Variable.Name].Value = last[i];
                rowcount = k;
                return;
            }
            var rs = Db(sql, h.Ps, c => { using var r = c.ExecuteReader(); return ReadResult(r, outCols); });
            res.Items.Add(rs);
            rowcount = rs.Rows.Count;
        }

        /// <summary>Evaluates an expression in PostgreSQL, converted to 'to' when given.</summary>
        (object, T) Eval(ScalarExpression e, Frame f, T to = null)
        {
            if (e is VariableReference vr && f.Vars.TryGetValue(vr.Name, out var v) && v.Table == null)
                return (ConvertValue(v.Value, v.Type, to ?? v.Type), to ?? v.Type);
            var h = new Host(this, f); var tx = new Translator(cat, h);
            var x = tx.Expr(e, new Scope());
            var t = to ?? (x.Type.Known ? x.Type : T.NVarChar);
            if (x.IsLit && !(x.Lit is decimal)) return (ConvertValue(x.Lit, x.Type, t), t);
            string sql = "SELECT " + (to != null || !x.Type.Known ? tx.Convert(x, t, true, -1) : x.Sql);
            return Db(sql, h.Ps, c =>
            {
                using var r = c.ExecuteReader(); r.Read();
                var pt = to ?? T.FromPg(r.GetDataTypeName(0));
                return (Read(r, 0, pt), pt);
            });
        }

        bool Test(BooleanExpression b, Frame f)
        {
            var h = new Host(this, f);
            string sql = "SELECT CASE WHEN " + new Translator(cat, h).Pred(b, new Scope()) + " THEN true ELSE false END";
            return Db(sql, h.Ps, c => (bool)c.ExecuteScalar());
        }

        void Assign(Frame f, string name, ScalarExpression e, AssignmentKind k)
        {
            if (!f.Vars.TryGetValue(name, out var v) || v.Table != null) throw new TsqlException($"Must declare the scalar variable \"{name}\".", 137);
            if (k == AssignmentKind.Equals) { v.Value = Eval(e, f, v.Type).Item1; return; }
            var h = new Host(this, f); var tx = new Translator(cat, h);
            var x = tx.Compound(h.Var(name), k, tx.Expr(e, new Scope()), e);
            v.Value = Db("SELECT " + tx.Convert(x, v.Type, true, -1), h.Ps, c => { using var r = c.ExecuteReader(); r.Read(); return Read(r, 0, v.Type); });
        }

        void RaiseError(RaiseErrorStatement re, Frame f)
        {
            var (m, _) = Eval(re.FirstParameter, f);
            int sev = System.Convert.ToInt32(Eval(re.SecondParameter, f, T.Int).Item1 ?? 16);
            int state = System.Convert.ToInt32(Eval(re.ThirdParameter, f, T.Int).Item1 ?? 1);
            var args = re.OptionalParameters.Select(p => Eval(p, f).Item1).ToList();
            int number = 50000; string msg;
            // A message id is not looked up in a message table as SQL Server does; a fixed text
            // naming the number is raised instead.
            if (m is int mn) { number = mn; msg = "Error " + mn + " (stand-in has no message table)."; }
            else
            {
                int ai = 0;
                // Width, precision and flags are matched but dropped, and each argument is
                // inserted as its invariant-culture text. So %x and %o do not give hexadecimal or
                // octal output as they do in SQL Server.
                msg = Regex.Replace(System.Convert.ToString(m) ?? "", @"%%|%[-+ 0#]*(\d+|\*)?(\.\d+)?(l|h|I64)?([sdiuxXo])", x =>
                    x.Value == "%%" ? "%" : ai < args.Count ? System.Convert.ToString(args[ai++], System.Globalization.CultureInfo.InvariantCulture) ?? "(null)" : "(null)");
            }
            var err = new SqlError { Number = number, Severity = (byte)Math.Max(0, Math.Min(25, sev)), State = (byte)state, Message = msg, Procedure = f.Proc };
            if (sev <= 10) res.Items.Add(err); else throw new TsqlException(err);
        }

        // ------------------------------------------------------------------ tables made at run time
        TableInfo NewTable(string varName, TableDefinition def, Frame f)
        {
            // Table variables and table-valued parameters become PostgreSQL temporary tables. A
            // ROLLBACK therefore undoes their rows, and drops a table created inside the
            // transaction, whereas SQL Server table variables are not affected by rollback.
            var t = new TableInfo { PgName = Pg.Id(varName + "#" + System.Threading.Interlocked.Increment(ref counter)) };
            Run1("CREATE TEMP TABLE " + t.PgName + " " + Ddl.Columns(def, t, new Translator(cat, new Host(this, f)), true));
            f.Drops.Add(t.PgName);
            return t;
        }

        void NewTemp(string name, TableDefinition def, Frame f)
        {
            if (temps.ContainsKey(name)) throw new TsqlException($"There is already an object named '{name}' in the database.", 2714);
            var t = new TableInfo { PgName = Pg.Id(name) };
            Run1("CREATE TEMP TABLE " + t.PgName + " " + Ddl.Columns(def, t, new Translator(cat, new Host(this, f)), true));
            temps[name] = t;
            if (f.Scoped) f.Temps.Add(name);
        }

        void DropFrame(Frame f)
        {
            try
            {
                foreach (var d in f.Drops) Run1("DROP TABLE IF EXISTS " + d);
                foreach (var n in f.Temps) if (temps.Remove(n)) Run1("DROP TABLE IF EXISTS " + Pg.Id(n));
            }
            catch (TsqlException) { }
        }

        void FillTable(TableInfo t, Param p)
        {
            if (p.TvpRows == null || p.TvpRows.Count == 0) return;
            var cols = t.Cols.Where(c => !c.Identity).ToList();
            foreach (var row in p.TvpRows)
            {
                var ps = new List<NpgsqlParameter>();
                for (int i = 0; i < cols.Count; i++)
                {
                    var from = p.TvpColumns != null && i < p.TvpColumns.Count ? T.FromSqlType(p.TvpColumns[i].Type, p.TvpColumns[i].Length, p.TvpColumns[i].Precision, p.TvpColumns[i].Scale) : cols[i].Type;
                    ps.Add(P(cols[i].Type, ConvertValue(i < row.Length ? row[i] : null, from, cols[i].Type)));
                }
                Db("INSERT INTO " + t.PgName + " (" + string.Join(", ", cols.Select(c => Pg.Id(c.Name))) + ") VALUES ("
                    + string.Join(", ", ps.Select((x, i) => "$" + (i + 1))) + ")", ps, c => c.ExecuteNonQuery());
            }
        }

        // ------------------------------------------------------------------ procedures
        void Execute(ExecuteStatement ex, Frame f)
        {
            var spec = ex.ExecuteSpecification;
            if (spec.ExecutableEntity is ExecutableStringList sl)
            {
                string text = string.Concat(sl.Strings.Select(x => System.Convert.ToString(Eval(x, f, T.NVarChar).Item1)));
                var df = new Frame { Scoped = true, Proc = f.Proc };
                try { RunList(Parse(text), df); } finally { DropFrame(df); }
                return;
            }
            var pr = spec.ExecutableEntity as ExecutableProcedureReference;
            if (pr?.ProcedureReference?.ProcedureReference == null) throw Unsupported(ex);
            string name = Pg.Base(pr.ProcedureReference.ProcedureReference.Name);
            var args = new List<Arg>();
            foreach (var p in pr.Parameters)
            {
                var a = new Arg { Name = p.Variable?.Name, Output = p.IsOutput };
                if (p.ParameterValue is DefaultLiteral) a.Default = true;
                else if (p.ParameterValue is VariableReference vr && f.Vars.TryGetValue(vr.Name, out var v) && v.Table != null) a.Table = v.Table;
                else (a.Value, a.Type) = Eval(p.ParameterValue, f);
                args.Add(a);
            }
            var outs = new Dictionary<string, (object, T)>(StringComparer.OrdinalIgnoreCase);
            int rc = 0;
            if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase)) ExecSql(args, outs); else rc = Call(name, args, outs);
            foreach (var p in pr.Parameters.Where(p => p.IsOutput && p.ParameterValue is VariableReference))
            {
                string target = ((VariableReference)p.ParameterValue).Name;
                string key = p.Variable?.Name ?? outs.Keys.ElementAtOrDefault(pr.Parameters.IndexOf(p));
                if (key != null && outs.TryGetValue(key, out var ov) && f.Vars.TryGetValue(target, out var tv)) tv.Value = ConvertValue(ov.Item1, ov.Item2, tv.Type);
            }
            if (spec.Variable != null && f.Vars.TryGetValue(spec.Variable.Name, out var rv)) rv.Value = ConvertValue(rc, T.Int, rv.Type);
        }

        /// <summary>Binds arguments to a procedure's parameters (by name, else by position), runs its body, returns RETURN's value.</summary>
        int Call(string name, List<Arg> args, Dictionary<string, (object, T)> outs)
        {
            if (!cat.Procs.TryGetValue(name, out var body)) throw new TsqlException($"Could not find stored procedure '{name}'.", 2812);
            var f = new Frame { Proc = Pg.Base(body.ProcedureReference.Name), Scoped = true };
            bool savedNoCount = nocount;
            try
            {
                Bind(body.Parameters, args, f, body.Parameters.Select(p => p.VariableName.Value).ToList(), f.Proc);
                RunList(body.StatementList?.Statements, f);
                foreach (var p in body.Parameters.Where(p => p.Modifier == ParameterModifier.Output))
                    outs[p.VariableName.Value] = (f.Vars[p.VariableName.Value].Value, f.Vars[p.VariableName.Value].Type);
                return f.Return;
            }
            finally { nocount = savedNoCount; DropFrame(f); }
        }

        void Bind(IList<ProcedureParameter> ps, List<Arg> args, Frame f, List<string> names, string proc)
        {
            foreach (var a in args.Where(a => a.Name != null))
                if (!names.Contains(a.Name, StringComparer.OrdinalIgnoreCase))
                    throw new TsqlException($"{a.Name} is not a parameter for procedure {proc}.", 8145);
            for (int i = 0; i < ps.Count; i++)
            {
                var p = ps[i]; string pn = p.VariableName.Value;
                var a = args.FirstOrDefault(x => string.Equals(x.Name, pn, StringComparison.OrdinalIgnoreCase)) ?? (i < args.Count && args[i].Name == null ? args[i] : null);
                var t = T.From(p.DataType);
                if (t == null)
                {
                    string tn = ((UserDataTypeReference)p.DataType).Name.BaseIdentifier.Value;
                    if (!cat.TableTypes.TryGetValue(tn, out var def)) throw new TsqlException($"Cannot find data type {tn}.", 2715);
                    var table = NewTable(pn, def, f);
                    if (a?.Tvp != null) FillTable(table, a.Tvp);
                    else if (a?.Table != null) Run1($"INSERT INTO {table.PgName} SELECT * FROM {a.Table.PgName}");
                    f.Vars[pn] = new Var { Table = table };
                    continue;
                }
                object v;
                if (a == null || a.Default)
                {
                    if (p.Value == null) throw new TsqlException($"Procedure or function '{proc}' expects parameter '{pn}', which was not supplied.", 201);
                    v = Eval(p.Value, new Frame(), t).Item1;
                }
                else v = ConvertValue(a.Value, a.Type ?? t, t);
                f.Vars[pn] = new Var { Type = t, Value = v };
            }
        }

        void ExecSql(List<Arg> args, Dictionary<string, (object, T)> outs)
        {
            if (args.Count == 0) throw new TsqlException("Procedure or function 'sp_executesql' expects parameter '@statement', which was not supplied.", 201);
            string text = System.Convert.ToString(args[0].Value);
            string decl = args.Count > 1 && (args[1].Name == null || args[1].Name.Equals("@params", StringComparison.OrdinalIgnoreCase)) ? System.Convert.ToString(args[1].Value) : null;
            var rest = args.Skip(decl == null ? 1 : 2).ToList();
            var f = new Frame { Scoped = true };
            try
            {
                if (!string.IsNullOrWhiteSpace(decl))
                {
                    var def = (CreateProcedureStatement)Parse("CREATE PROCEDURE p " + decl + " AS RETURN").Single();
                    // Declared parameters without a default get NULL, so an argument missing from
                    // the call binds NULL instead of raising SQL Server's error 8178.
                    var ps = def.Parameters.Select(p => p.Value == null ? WithDefaultNull(p) : p).ToList();
                    Bind(ps, rest, f, ps.Select(p => p.VariableName.Value).ToList(), "sp_executesql");
                    RunList(Parse(text), f);
                    foreach (var p in ps.Where(p => p.Modifier == ParameterModifier.Output))
                        outs[p.VariableName.Value] = (f.Vars[p.VariableName.Value].Value, f.Vars[p.VariableName.Value].Type);
                }
                else RunList(Parse(text), f);
            }
            finally { DropFrame(f); }
        }

        static ProcedureParameter WithDefaultNull(ProcedureParameter p)
        {
            p.Value = new NullLiteral();
            return p;
        }
    }
}
