// SQL Server stand-in, TDS front end: listens on TCP and speaks TDS 7.4 (MS-TDS) without encryption, so that
// System.Data.SqlClient works unchanged; each request goes to the engine's ISession. Not SQL Server: a local
// replacement for the project's runs and tests.
using System;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    public sealed class TdsServer
    {
        readonly IEngine engine;
        readonly TcpListener listener;
        readonly ConcurrentDictionary<TcpClient, bool> clients = new ConcurrentDictionary<TcpClient, bool>();
        volatile bool stopped;
        int lastSpid = 50;

        public TdsServer(IEngine engine, IPAddress address, int port)
        {
            this.engine = engine;
            listener = new TcpListener(address, port);
        }

        /// <summary>Returns once listening; each connection is served on its own thread.</summary>
        public void Start()
        {
            listener.Start();
            new Thread(Accept) { IsBackground = true, Name = "tds-accept" }.Start();
        }

        public void Stop()
        {
            stopped = true;
            listener.Stop();
            foreach (var c in clients.Keys) c.Close();
        }

        void Accept()
        {
            while (!stopped)
            {
                TcpClient c;
                try { c = listener.AcceptTcpClient(); }
                catch (Exception) { continue; }
                clients[c] = true;
                int spid = Interlocked.Increment(ref lastSpid);
                new Thread(() =>
                {
                    try { new TdsConnection(engine, c, spid).Run(); }
                    finally { clients.TryRemove(c, out _); c.Close(); }
                }) { IsBackground = true, Name = "tds-" + spid }.Start();
            }
        }
    }

    sealed class TdsConnection
    {
        // the RPC ProcIDs of MS-TDS
        static readonly string[] ProcNames = { null, "sp_cursor", "sp_cursoropen", "sp_cursorprepare", "sp_cursorexecute",
            "sp_cursorprepexec", "sp_cursorunprepare", "sp_cursorfetch", "sp_cursoroption", "sp_cursorclose", "sp_executesql",
            "sp_prepare", "sp_execute", "sp_prepexec", "sp_prepexecrpc", "sp_unprepare" };

        readonly IEngine engine;
        readonly NetworkStream net;
        readonly BufferedStream output;
        readonly int spid;
        int packetSize = 4096;
        byte packetId;
        ISession session;
        bool closeAfterSend;

        public TdsConnection(IEngine engine, TcpClient client, int spid)
        {
            this.engine = engine;
            this.spid = spid;
            client.NoDelay = true;
            net = client.GetStream();
            output = new BufferedStream(net, 1 << 16);
        }

        public void Run()
        {
            try
            {
                for (byte[] msg; !closeAfterSend && (msg = Read(out byte type)) != null;)
                    Send(Handle(type, msg));
            }
            catch (Exception) { }                 // the client went away: end quietly (request errors are answered in Handle)
            try { session?.Dispose(); } catch (Exception) { }
        }

        /// <summary>One whole message (packets up to EOM); null at end of stream.</summary>
        byte[] Read(out byte type)
        {
            var body = new MemoryStream();
            var h = new byte[8];
            while (true)
            {
                if (net.ReadAtLeast(h, 8, throwOnEndOfStream: false) < 8) { type = 0; return null; }
                type = h[0];
                int len = h[2] << 8 | h[3];
                if (len < 8) throw new IOException("bad TDS packet");
                var data = new byte[len - 8];
                net.ReadExactly(data);
                body.Write(data);
                // status: 0x01 end of message, 0x02 ignore this message, 0x08/0x10 reset connection (nothing to do)
                if ((h[1] & 1) == 0) continue;
                if ((h[1] & 2) != 0) { body.SetLength(0); continue; }
                return body.ToArray();
            }
        }

        /// <summary>Sends a response, split into packets of the negotiated size.</summary>
        void Send(byte[] data)
        {
            int off = 0, max = packetSize - 8;
            do
            {
                int n = Math.Min(max, data.Length - off), len = n + 8;
                output.Write(new byte[] { 4, (byte)(off + n == data.Length ? 1 : 0), (byte)(len >> 8), (byte)len,
                    (byte)(spid >> 8), (byte)spid, ++packetId, 0 });
                output.Write(data, off, n);
                off += n;
            } while (off < data.Length);
            output.Flush();
        }

        byte[] Handle(byte type, byte[] msg)
        {
            var w = new TdsWriter();
            try
            {
                switch (type)
                {
                    case 18: return Prelogin();
                    case 16: Login(msg, w); break;
                    case 1:
                        var r = new TdsReader(msg);
                        r.SkipAllHeaders();
                        string sql = r.Rest();
                        w.Result(Exec(s => s.ExecuteBatch(sql)), false);
                        w.EndBatch();
                        break;
                    case 3: Rpc(new TdsReader(msg), w); break;
                    case 6: w.Done(TdsWriter.DoneToken, TdsWriter.DoneAttn, 0, 0); break;   // attention: the request has already been answered
                    default: throw new NotSupportedException("TDS message type " + type + " is not supported");
                }
            }
            catch (Exception ex)
            {
                w = new TdsWriter();
                w.Error(new SqlError { Message = ex.Message });
                w.Done(TdsWriter.DoneToken, TdsWriter.DoneError, 0, 0);
            }
            return w.ToArray();
        }

        static byte[] Prelogin()
        {
            return new byte[] {
                0, 0, 21, 0, 6,                   // VERSION at 21, 6 bytes
                1, 0, 27, 0, 1,                   // ENCRYPTION
                2, 0, 28, 0, 1,                   // INSTOPT
                4, 0, 29, 0, 1,                   // MARS
                0xFF,
                15, 0, 0x07, 0xD0, 0, 0,          // 15.0.2000.0
                2,                                // ENCRYPT_NOT_SUP
                0,                                // instance ok
                0 };                              // MARS off
        }

        void Login(byte[] m, TdsWriter w)
        {
            string Str(int at) => Encoding.Unicode.GetString(m, BinaryPrimitives.ReadUInt16LittleEndian(m.AsSpan(at)),
                2 * BinaryPrimitives.ReadUInt16LittleEndian(m.AsSpan(at + 2)));
            int size = BinaryPrimitives.ReadInt32LittleEndian(m.AsSpan(8));
            // The password in the login record is never read, so any password is accepted, whereas
            // SQL Server rejects a wrong one. Only the user and database names reach OpenSession.
            string user = Str(40), db = Str(68);
            try { session = engine.OpenSession(db, user); }
            catch (Exception ex)
            {
                // Every failure to open a session is reported as error 4060. SQL Server sends 4060
                // only for a database it cannot open; a failed login there is error 18456.
                w.Error(new SqlError { Number = 4060, Severity = 11, Message = ex.Message });
                w.Done(TdsWriter.DoneToken, TdsWriter.DoneError, 0, 0);
                closeAfterSend = true;
                return;
            }
            packetSize = size == 0 ? 4096 : Math.Clamp(size, 512, 32767);
            w.EnvChange(1, db.Length > 0 ? db : "master", "master");
            w.EnvCollation();
            w.LoginAck();
            w.EnvChange(4, packetSize.ToString(), "4096");
            w.Done(TdsWriter.DoneToken, 0, 0, 0);
        }

        /// <summary>Runs one engine call; an exception becomes an error item.</summary>
        ExecResult Exec(Func<ISession, ExecResult> call)
        {
            try { return call(session ?? throw new InvalidOperationException("Login required")) ?? new ExecResult(); }
            catch (Exception ex)
            {
                var r = new ExecResult();
                r.Items.Add(new SqlError { Message = ex.Message });
                return r;
            }
        }

        /// <summary>ALL_HEADERS, then one or more RPCs separated by 0xFF (or 0xFE), handled in order.</summary>
        void Rpc(TdsReader r, TdsWriter w)
        {
            r.SkipAllHeaders();
            while (r.More)
            {
                int n = r.U16();
                string name = n != 0xFFFF ? r.Chars(n) : (n = r.U16()) < ProcNames.Length ? ProcNames[n] : "proc#" + n;
                r.U16();                          // option flags
                var ps = new List<Param>();
                while (r.More && r.Peek < 0xFE) ps.Add(r.Param());
                if (r.More) r.U8();               // batch separator
                var res = Exec(s => s.ExecuteRpc(name, ps));
                bool err = w.Result(res, true);
                if (res.ReturnStatus.HasValue) w.ReturnStatus(res.ReturnStatus.Value);
                foreach (var o in res.OutputParams)
                {
                    int i = ps.FindIndex(p => string.Equals(p.Name?.TrimStart('@'), o.Name?.TrimStart('@'), StringComparison.OrdinalIgnoreCase));
                    if (i < 0) continue;
                    if (o.Precision == 0) { o.Precision = ps[i].Precision; o.Scale = ps[i].Scale; }
                    w.ReturnValue(i, ps[i].Name, o);
                }
                w.Done(TdsWriter.DoneProc, (r.More ? TdsWriter.DoneMore : 0) | (err ? TdsWriter.DoneError : 0), 0xE0, 0);
            }
        }
    }
}
