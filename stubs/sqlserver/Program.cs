// Local stand-in for Microsoft SQL Server (not SQL Server itself), used for the project's runs and tests.
// It speaks TDS on 127.0.0.1 so that the site's System.Data.SqlClient works unchanged, parses T-SQL and keeps
// the data in PostgreSQL.
//
//   dotnet stubs/sqlserver/bin/sqlserver.dll --port 1433 --pg "Host=127.0.0.1;Port=5432;Username=postgres;Database=postgres"
//          --db db --database visitor
//
//   --port      TCP port to listen on (127.0.0.1); default 1433
//   --pg        Npgsql connection string to a running PostgreSQL server, database = its maintenance database
//   --db        folder of T-SQL scripts: every *.sql below it runs in ordinal order of relative path, batches split
//               by GO lines; default ./db
//   --database  name of the PostgreSQL database to drop, re-create and load; default visitor
//
// On start the database is re-created and loaded; a failing batch prints its file and error and exits with 1.
// Then it prints "listening on <port>" and serves until killed. SQLSTANDIN_TRACE=1 prints failing PostgreSQL
// statements to stderr.
using System;
using System.Net;
using System.Threading;
using SqlServerStandIn.Engine;

namespace SqlServerStandIn
{
    static class Program
    {
        static int Main(string[] args)
        {
            int port = 1433; string pg = null, db = "db", database = "visitor";
            for (int i = 0; i + 1 < args.Length; i += 2)
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--pg": pg = args[i + 1]; break;
                    case "--db": db = args[i + 1]; break;
                    case "--database": database = args[i + 1]; break;
                    default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
                }
            if (pg == null) { Console.Error.WriteLine("usage: sqlserver --port N --pg <npgsql connection string> --db <folder> --database <name>"); return 2; }
            SqlEngine engine;
            try
            {
                engine = new SqlEngine(pg, database);
                engine.Load(db);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("sqlserver stand-in: " + e.Message);
                return 1;
            }
            var server = new TdsServer(engine, IPAddress.Loopback, port);
            server.Start();
            Console.WriteLine("listening on " + port);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
