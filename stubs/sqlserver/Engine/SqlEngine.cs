// Local stand-in for Microsoft SQL Server (not SQL Server itself), used for the project's runs and tests.
// The engine behind the TDS front end. Creates the PostgreSQL database,
// installs the helper functions the translation calls, and loads the project's db/ scripts.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Npgsql;

namespace SqlServerStandIn.Engine
{
    public sealed class SqlEngine : IEngine
    {
        public readonly Catalog Catalog = new Catalog();
        public readonly string ConnectionString;

        static SqlEngine() => AppContext.SetSwitch("Npgsql.EnableSqlRewriting", false); // $1 parameters, one statement per command

        /// <summary>Drops and re-creates database 'db' on the server of 'pgMaintenance' (a connection string to its maintenance
        /// database; ICU en-US sorting, near SQL Server's default collation) and installs the helper functions.</summary>
        public SqlEngine(string pgMaintenance, string db)
        {
            using (var c = new NpgsqlConnection(pgMaintenance))
            {
                c.Open();
                // In PostgreSQL an ICU database locale compares text case-sensitively for
                // equality, so 'abc' = 'ABC' is false here, while it is true under SQL Server's
                // default case-insensitive collation.
                foreach (var sql in new[] { $"DROP DATABASE IF EXISTS {Pg.Id(db)} WITH (FORCE)", $"CREATE DATABASE {Pg.Id(db)} ENCODING 'UTF8' TEMPLATE template0 LOCALE 'C.UTF-8' LOCALE_PROVIDER icu ICU_LOCALE 'en-US'" })
                    using (var cmd = new NpgsqlCommand(sql, c)) cmd.ExecuteNonQuery();
            }
            var b = new NpgsqlConnectionStringBuilder(pgMaintenance) { Database = db, Options = "-c datestyle=ISO,MDY", IncludeErrorDetail = true, NoResetOnClose = true };
            string tz = TimeZoneInfo.Local.Id;
            if (Regex.IsMatch(tz, @"^[A-Za-z_]+(/[A-Za-z0-9_+-]+)*$")) b.Timezone = tz;
            ConnectionString = b.ConnectionString;
            using (var c = new NpgsqlConnection(ConnectionString))
            {
                c.Open();
                foreach (var sql in Support)
                    using (var cmd = new NpgsqlCommand(sql, c)) cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Both arguments are ignored, so every session runs in the one database this engine
        /// created, with no login or permission check; SQL Server would open the named database as
        /// the named user.
        /// </summary>
        public ISession OpenSession(string database, string user) => new Session(this);

        /// <summary>Runs every *.sql file under 'folder' in ordinal order of relative path, batch by batch (GO lines);
        /// the first failing batch throws with its file and error.</summary>
        public void Load(string folder)
        {
            var files = Directory.GetFiles(folder, "*.sql", SearchOption.AllDirectories)
                .Select(f => Path.GetRelativePath(folder, f).Replace('\\', '/')).OrderBy(f => f, StringComparer.Ordinal);
            using var s = new Session(this);
            foreach (var rel in files)
            {
                var batches = Regex.Split(File.ReadAllText(Path.Combine(folder, rel)), @"^\s*GO\s*;?\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase);
                foreach (var batch in batches.Where(x => x.Trim() != ""))
                {
                    var err = s.ExecuteBatch(batch).Items.OfType<SqlError>().FirstOrDefault(e => e.Severity > 10);
                    if (err != null) throw new Exception($"{rel}: line {err.Line}: {err.Message}");
                }
            }
        }

        /// <summary>PostgreSQL helpers for T-SQL built-ins that have no direct equivalent.</summary>
        static readonly string[] Support =
        {
            "CREATE FUNCTION tsql_now() RETURNS timestamp(3) LANGUAGE sql VOLATILE AS $$ SELECT clock_timestamp()::timestamp(3) $$",
            "CREATE FUNCTION tsql_utcnow() RETURNS timestamp(3) LANGUAGE sql VOLATILE AS $$ SELECT (clock_timestamp() AT TIME ZONE 'UTC')::timestamp(3) $$",
            // CONVERT(varchar, datetime, style)
            @"CREATE FUNCTION tsql_fmt(d timestamp, style int) RETURNS text LANGUAGE sql IMMUTABLE AS $$ SELECT CASE style
                WHEN 1 THEN to_char(d, 'MM/DD/YY') WHEN 101 THEN to_char(d, 'MM/DD/YYYY')
                WHEN 2 THEN to_char(d, 'YY.MM.DD') WHEN 102 THEN to_char(d, 'YYYY.MM.DD')
                WHEN 3 THEN to_char(d, 'DD/MM/YY') WHEN 103 THEN to_char(d, 'DD/MM/YYYY')
                WHEN 4 THEN to_char(d, 'DD.MM.YY') WHEN 104 THEN to_char(d, 'DD.MM.YYYY')
                WHEN 5 THEN to_char(d, 'DD-MM-YY') WHEN 105 THEN to_char(d, 'DD-MM-YYYY')
                WHEN 6 THEN to_char(d, 'DD Mon YY') WHEN 106 THEN to_char(d, 'DD Mon YYYY')
                WHEN 7 THEN to_char(d, 'Mon DD, YY') WHEN 107 THEN to_char(d, 'Mon DD, YYYY')
                WHEN 8 THEN to_char(d, 'HH24:MI:SS') WHEN 108 THEN to_char(d, 'HH24:MI:SS')
                WHEN 10 THEN to_char(d, 'MM-DD-YY') WHEN 110 THEN to_char(d, 'MM-DD-YYYY')
                WHEN 11 THEN to_char(d, 'YY/MM/DD') WHEN 111 THEN to_char(d, 'YYYY/MM/DD')
                WHEN 12 THEN to_char(d, 'YYMMDD') WHEN 112 THEN to_char(d, 'YYYYMMDD')
                WHEN 23 THEN to_char(d, 'YYYY-MM-DD') WHEN 120 THEN to_char(d, 'YYYY-MM-DD HH24:MI:SS')
                WHEN 121 THEN to_char(d, 'YYYY-MM-DD HH24:MI:SS.MS') WHEN 126 THEN to_char(d, 'YYYY-MM-DD""T""HH24:MI:SS.MS')
                WHEN 9 THEN to_char(d, 'Mon ') || lpad(to_char(d, 'FMDD'), 2) || to_char(d, ' YYYY ') || lpad(to_char(d, 'FMHH12'), 2) || to_char(d, ':MI:SS:MSAM')
                WHEN 109 THEN to_char(d, 'Mon ') || lpad(to_char(d, 'FMDD'), 2) || to_char(d, ' YYYY ') || lpad(to_char(d, 'FMHH12'), 2) || to_char(d, ':MI:SS:MSAM')
                WHEN 13 THEN to_char(d, 'DD Mon YYYY HH24:MI:SS:MS') WHEN 113 THEN to_char(d, 'DD Mon YYYY HH24:MI:SS:MS')
                WHEN 14 THEN to_char(d, 'HH24:MI:SS:MS') WHEN 114 THEN to_char(d, 'HH24:MI:SS:MS')
                ELSE to_char(d, 'Mon ') || lpad(to_char(d, 'FMDD'), 2) || to_char(d, ' YYYY ') || lpad(to_char(d, 'FMHH12'), 2) || to_char(d, ':MIAM')
              END $$",
            "CREATE FUNCTION tsql_dt_dmy(s text) RETURNS timestamp(3) LANGUAGE sql STABLE SET datestyle = 'ISO, DMY' AS $$ SELECT s::timestamp(3) $$",
            "CREATE FUNCTION tsql_dt_mdy(s text) RETURNS timestamp(3) LANGUAGE sql STABLE SET datestyle = 'ISO, MDY' AS $$ SELECT s::timestamp(3) $$",
            // CONVERT(datetime, string[, style]); style -1: the session's DATEFORMAT
            @"CREATE FUNCTION tsql_dt(s text, style int) RETURNS timestamp(3) LANGUAGE plpgsql STABLE AS $$
              DECLARE v text := btrim(s);
              BEGIN
                IF v IS NULL THEN RETURN NULL; END IF;
                IF v = '' THEN RETURN timestamp '1900-01-01'; END IF;
                IF v ~ '^\d{4}\.\d{1,2}\.\d{1,2}' THEN v := regexp_replace(v, '^(\d{4})\.(\d{1,2})\.(\d{1,2})', '\1-\2-\3'); END IF;
                IF v ~ '^[A-Za-z]{3} +\d{1,2} +\d{4} +\d{1,2}:\d{2}:\d{2}:\d{3}' THEN v := regexp_replace(v, '(\d{2}:\d{2}):(\d{3})', '\1.\2'); END IF;
                IF style IN (3, 4, 5, 6, 13, 103, 104, 105, 106, 113) THEN RETURN tsql_dt_dmy(v); END IF;
                IF style IN (1, 10, 101, 110) THEN RETURN tsql_dt_mdy(v); END IF;
                RETURN v::timestamp(3);
              EXCEPTION WHEN invalid_datetime_format OR datetime_field_overflow THEN
                RAISE EXCEPTION 'Conversion failed when converting date and/or time from character string (%).', s USING ERRCODE = '22007';
              END $$",
            @"CREATE FUNCTION tsql_stuff(s text, st int, len int, r text) RETURNS text LANGUAGE sql IMMUTABLE AS $$
              SELECT CASE WHEN s IS NULL OR st IS NULL OR len IS NULL OR st < 1 OR st > length(s) OR len < 0 THEN NULL
                ELSE overlay(s placing coalesce(r, '') from st for len) END $$",
            @"CREATE FUNCTION tsql_charindex(sub text, s text, st int) RETURNS int LANGUAGE sql IMMUTABLE AS $$
              SELECT CASE WHEN st IS NULL OR st <= 1 THEN strpos(s, sub)
                ELSE (SELECT CASE WHEN p = 0 THEN 0 ELSE p + st - 1 END FROM strpos(substr(s, st), sub) p) END $$",
            @"CREATE FUNCTION tsql_datediff(part text, a timestamp, b timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS $$ SELECT (CASE part
                WHEN 'year' THEN extract(year from b) - extract(year from a)
                WHEN 'quarter' THEN (extract(year from b) - extract(year from a)) * 4 + extract(quarter from b) - extract(quarter from a)
                WHEN 'month' THEN (extract(year from b) - extract(year from a)) * 12 + extract(month from b) - extract(month from a)
                WHEN 'week' THEN ((b::date - extract(dow from b)::int) - (a::date - extract(dow from a)::int)) / 7
                WHEN 'hour' THEN (extract(epoch from date_trunc('hour', b)) - extract(epoch from date_trunc('hour', a))) / 3600
                WHEN 'minute' THEN (extract(epoch from date_trunc('minute', b)) - extract(epoch from date_trunc('minute', a))) / 60
                WHEN 'second' THEN extract(epoch from date_trunc('second', b)) - extract(epoch from date_trunc('second', a))
                WHEN 'millisecond' THEN round(extract(epoch from (b - a)) * 1000)
                ELSE b::date - a::date END)::int $$",
            "CREATE FUNCTION tsql_week(d timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS $$ SELECT (extract(doy from d)::int - 1 + extract(dow from date_trunc('year', d))::int) / 7 + 1 $$",
        };
    }
}
