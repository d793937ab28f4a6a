// SQL Server stand-in (stubs/SqlServer), part 2 of 3: the listener and one session per client
// connection: pre-login, login, SQL batches, RPC (sp_executesql, sp_prepexec/sp_execute, stored
// procedures with output parameters), transaction-manager requests, bulk load (SqlBulkCopy) and
// attention. Each T-SQL batch is rewritten (Rewriter.cs) and run on MariaDB through MySqlConnector;
// rows go back as typed TDS. BACKUP/RESTORE DATABASE, xp_cmdshell's del and KILL are done here.
// It stands for Microsoft SQL Server as the project's SqlClient code talks to it.
// Usage: dotnet SqlServer.dll [port] [MariaDB connection string]
using System.Data;
using System.Net;
using System.Net.Sockets;
using System.Text;
using MySqlConnector;

namespace SqlServerStandIn;

static class Program
{
    public static readonly bool Trace = Environment.GetEnvironmentVariable("SQLSERVER_TRACE") == "1";
    public static string MariaDb = "server=127.0.0.1;port=3306;database=enterprise;uid=enterprise;pwd=enterprise";

    static void Main(string[] args)
    {
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        bool rewriteOnly = args.Length > 0 && args[0] == "--rewrite";   // prints the MariaDB form of stdin's T-SQL
        if (rewriteOnly) args = args[1..];
        int port = args.Length > 0 ? int.Parse(args[0]) : 1433;
        if (args.Length > 1) MariaDb = args[1];
        MariaDb += ";AllowUserVariables=true;ConvertZeroDateTime=true;Pooling=false;SslMode=None;DefaultCommandTimeout=0";
        if (rewriteOnly)
        {
            using var db = new MySqlConnection(MariaDb); db.Open();
            var ctx = new Rewriter.Ctx { Temps = new(StringComparer.OrdinalIgnoreCase), Db = db, Params = new() };
            foreach (var batch in Console.In.ReadToEnd().Split("\n----\n"))
            {
                try { foreach (var s in Rewriter.Rewrite(batch, ctx)) Console.WriteLine(s.Replace('\u0001', '!') + ";"); }
                catch (Exception e) { Console.WriteLine("!ERROR " + e.Message); }
                Console.WriteLine("----");
            }
            return;
        }
        var l = new TcpListener(IPAddress.Loopback, port);
        l.Start();
        Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}");
        while (true)
        {
            var c = l.AcceptTcpClient();
            new Thread(() => new Session(c).Run()) { IsBackground = true }.Start();
        }
    }
}

/// <summary>An RPC parameter as the client sent it.</summary>
sealed class Param
{
    public string Name; public TdsType Type; public object Value; public bool Output;
}

sealed class Session
{
    readonly TcpClient tcp;
    Packets io;
    MySqlConnection db;
    MySqlTransaction tx;
    long txId;
    bool fmtOnly, browse;
    readonly Dictionary<int, string> prepared = new();
    public readonly HashSet<string> Temps = new(StringComparer.OrdinalIgnoreCase);

    public Session(TcpClient c) { tcp = c; c.NoDelay = true; }

    public void Run()
    {
        try
        {
            io = new Packets(tcp.GetStream());
            while (true)
            {
                var msg = io.Read(out byte type);
                if (msg == null) break;
                if (Program.Trace) Console.Error.WriteLine($"<- type {type} status {io.Status} {msg.Length} bytes");
                if ((io.Status & 0x18) != 0) Reset((io.Status & 0x10) == 0);
                var w = new Wr();
                errored = false;
                switch (type)
                {
                    case 18: PreLogin(w); break;
                    case 16: Login(msg, w); break;
                    case 1: Batch(msg, w); break;
                    case 3: Rpc(msg, w); break;
                    case 14: Tm(msg, w); break;
                    case 7: BulkLoad(msg, w); break;
                    case 6: w.Done(0xFD, 0x20, 0, 0); break;
                    default: w.Error(4002, "Unsupported TDS request type " + type); w.Done(0xFD, 2, 0, 0); break;
                }
                io.Write(4, w.ToArray());
                if (Program.Trace) Console.Error.WriteLine($"-> {w.M.Length} bytes " + (w.M.Length < 400 ? Convert.ToHexString(w.ToArray()) : ""));
            }
        }
        catch (Exception e) when (e is IOException or SocketException) { }
        catch (Exception e) { Console.Error.WriteLine(e); }
        finally
        {
            Sessions.TryRemove(self, out _);
            try { db?.Dispose(); } catch (Exception e) { Console.Error.WriteLine(e.Message); }  // a killed session's rollback fails on its dead connection
            tcp.Close();
        }
    }

    void Reset(bool rollback)
    {
        if (rollback && tx != null) { try { tx.Rollback(); } catch { } tx = null; }
        if (rollback) Exec("ROLLBACK");   // also what a batch's BEGIN TRAN left open
        foreach (var t in Temps.ToList()) Exec("DROP TEMPORARY TABLE IF EXISTS `" + t + "`");
        FmtOnly(false);
        Temps.Clear(); prepared.Clear(); browse = false;
    }

    void Exec(string sql) { try { using var c = new MySqlCommand(sql, db, tx); c.ExecuteNonQuery(); } catch { } }

    /// <summary>SET FMTONLY: statements give their columns but no rows (MariaDB: a select limit of 0).</summary>
    void FmtOnly(bool on) { if (fmtOnly != on) Exec("SET SESSION sql_select_limit=" + (on ? "0" : "DEFAULT")); fmtOnly = on; }

    /// <summary>The parameters on a MariaDB command; a GUID goes as its text, as the UUID columns take it.</summary>
    static void Bind(MySqlCommand c, IEnumerable<Param> ps) { foreach (var p in ps) c.Parameters.AddWithValue(p.Name, DbValue(p.Value)); }
    static object DbValue(object v) => v is Guid g ? g.ToString() : v;

    // ---------------- pre-login and login ----------------

    void PreLogin(Wr w)
    {
        // VERSION, ENCRYPTION (2 = not supported), INSTOPT, THREADID, MARS, terminator
        byte[][] data = [[13, 0, 0x10, 0, 0, 0], [2], [0], [], [0]];
        int off = data.Length * 5 + 1;
        for (int i = 0; i < data.Length; i++)
        {
            w.U8(i); w.U8(off >> 8); w.U8(off); w.U8(0); w.U8(data[i].Length); off += data[i].Length;
        }
        w.U8(0xFF);
        foreach (var d in data) w.Bytes(d);
    }

    void Login(byte[] m, Wr w)
    {
        var r = new Rd(m);
        int packetSize = BitConverter.ToInt32(m, 8);
        string Field(int at) { r.P = at; int ib = r.U16(), cch = r.U16(); r.P = ib; return r.Ucs2(cch); }
        string database = Field(68);
        try
        {
            db = new MySqlConnection(Program.MariaDb);
            db.Open();
            // "master" (the server's own catalogue: sysdatabases, sysprocesses, sp_attach_db) is the home database
            if (database != "" && !database.Equals("master", StringComparison.OrdinalIgnoreCase) && !database.Equals(db.Database, StringComparison.OrdinalIgnoreCase)) db.ChangeDatabase(database);
            Exec("SET SESSION sql_mode='NO_ENGINE_SUBSTITUTION,ERROR_FOR_DIVISION_BY_ZERO'");
            Exec("SET SESSION TRANSACTION ISOLATION LEVEL READ COMMITTED");
            Sessions[self = db.ServerThread] = this;
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(e);
            w.Error(18456, "Login failed: " + e.Message, 14); w.Done(0xFD, 2, 0, 0);
            return;
        }
        w.EnvChange(1, db.Database, "master");
        w.EnvChange(7, TdsType.Collation936, []);
        w.EnvChange(2, "us_english", "");
        var ack = new Wr();
        ack.U8(1); ack.Bytes([0x74, 0, 0, 4]); ack.BVarChar("Microsoft SQL Server"); ack.Bytes([13, 0, 0x10, 0]);
        w.U8(0xAD); w.U16((int)ack.M.Length); w.Bytes(ack.ToArray());
        if (packetSize >= 512 && packetSize <= 32767) { w.EnvChange(4, packetSize.ToString(), "4096"); }
        w.Done(0xFD, 0, 0, 0);
        if (packetSize >= 512 && packetSize <= 32767) pendingSize = packetSize;
    }
    int pendingSize;

    // ---------------- requests ----------------

    static int SkipHeaders(byte[] m) => BitConverter.ToInt32(m, 0);

    void Batch(byte[] m, Wr w)
    {
        ApplyPacketSize();
        int p = SkipHeaders(m);
        string sql = Encoding.Unicode.GetString(m, p, m.Length - p);
        last = -1;
        var bulk = System.Text.RegularExpressions.Regex.Match(sql, @"^\s*insert\s+bulk\s+(\S+)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        if (bulk.Success)
        {   // SqlBulkCopy: the rows follow in a bulk load message
            bulkTable = bulk.Groups[1].Value.Split('.')[^1].Trim('[', ']');
            bulkKeepNulls = sql.Contains("KEEP_NULLS", StringComparison.OrdinalIgnoreCase);
            w.Done(0xFD, 0, 0, 0); return;
        }
        Run(sql, new List<Param>(), w, 0xFD);
        Finish(w, last, 0xFD);
    }

    void ApplyPacketSize() { if (pendingSize > 0) { io.Size = pendingSize; pendingSize = 0; } }

    /// <summary>Clears DONE_MORE on the last DONE written, or writes a final one.</summary>
    static void Finish(Wr w, int last, int token)
    {
        if (last < 0) { w.Done(token, 0, 0, 0); return; }
        var b = w.M.GetBuffer(); b[last] &= 0xFE;
    }

    void Rpc(byte[] m, Wr w)
    {
        ApplyPacketSize();
        var r = new Rd(m, SkipHeaders(m));
        while (r.More)
        {
            int nameLen = r.U16();
            string proc = nameLen == 0xFFFF ? "#" + r.U16() : r.Ucs2(nameLen);
            r.U16(); // option flags
            var ps = new List<Param>();
            while (r.More && r.U8() is var b && b != 0x80 && b != 0xFF)
            {
                r.P--;
                var p = new Param { Name = r.BVarChar() };
                p.Output = (r.U8() & 1) != 0;
                p.Type = TdsType.Read(r);
                p.Value = p.Type.ReadValue(r);
                if (Program.Trace) Console.Error.WriteLine($"   param {p.Name} type {p.Type.Type:X2} len {p.Type.Len} value {(p.Value is byte[] bv ? bv.Length + " bytes" : p.Value?.ToString()?[..Math.Min(60, p.Value.ToString().Length)])}");
                ps.Add(p);
            }
            RunRpc(proc, ps, w);
        }
    }

    void RunRpc(string proc, List<Param> ps, Wr w)
    {
        last = -1;
        string name = proc.Replace("[", "").Replace("]", "").Trim();   // SQL Server ignores trailing blanks in names
        if (name.StartsWith("dbo.", StringComparison.OrdinalIgnoreCase)) name = name[4..];
        switch (name.ToLowerInvariant())
        {
            case "#10": case "sp_executesql":
                {
                    // SET options inside the call (FMTONLY, NO_BROWSETABLE) last only for that call
                    bool fmt = fmtOnly, br = browse;
                    Run(ps.Count > 0 ? ps[0].Value as string ?? "" : "", ps.Skip(2).ToList(), w, 0xFF);
                    FmtOnly(fmt);
                    browse = br;
                    break;
                }
            case "#13": case "sp_prepexec":
                {
                    int h = prepared.Count + 1; prepared[h] = ps[2].Value as string;
                    Run(prepared[h], ps.Skip(3).ToList(), w, 0xFF);
                    ReturnValue(w, 0, ps[0], h);
                    break;
                }
            case "#11": case "sp_prepare":
                { int h = prepared.Count + 1; prepared[h] = ps[2].Value as string; ReturnValue(w, 0, ps[0], h); break; }
            case "#12": case "sp_execute":
                Run(prepared[Convert.ToInt32(ps[0].Value)], ps.Skip(1).ToList(), w, 0xFF);
                break;
            case "#15": case "sp_unprepare": break;
            default: CallProc(name, ps, w); break;
        }
        w.U8(0x79); w.U32(status); status = 0;
        if (outputs != null) { foreach (var (i, p, v) in outputs) ReturnValue(w, i, p, v); outputs = null; }
        w.Done(0xFE, errored ? 2 : 0, 0xE0, 0);
    }

    List<(int, Param, object)> outputs;
    int status;   // the return status of the procedure called
    int last;   // offset of the status byte of the last DONE written
    int mark;   // output length before the statement being run
    bool errored;

    void ReturnValue(Wr w, int ordinal, Param p, object v)
    {
        var t = OutType(p.Type);
        w.U8(0xAC); w.U16(ordinal); w.BVarChar(p.Name); w.U8(1); w.U32(0); w.U16(1);
        t.WriteInfo(w);
        if (v is not null and not DBNull)
            try { v = t.Type == 0x24 ? (v is Guid ? v : Guid.Parse(v.ToString())) : t.Type == 0xE7 ? v : t.Type == 0xA5 ? v : Convert.ChangeType(v, NetType(t)); }
            catch { v = null; }
        t.WriteValue(w, v);
    }

    static TdsType OutType(TdsType i) => i.Type switch
    {
        0x30 => new TdsType { Type = 0x26, Len = 1 }, 0x34 => new TdsType { Type = 0x26, Len = 2 },
        0x38 => new TdsType { Type = 0x26, Len = 4 }, 0x7F => new TdsType { Type = 0x26, Len = 8 },
        0x26 => new TdsType { Type = 0x26, Len = i.Len },
        0x32 or 0x68 => new TdsType { Type = 0x68, Len = 1 },
        0x3B or 0x3E or 0x6D => new TdsType { Type = 0x6D, Len = i.Len == 4 || i.Type == 0x3B ? 4 : 8 },
        0x37 or 0x3F or 0x6A or 0x6C => new TdsType { Type = 0x6A, Len = 17, Prec = i.Prec, Scale = i.Scale },
        0x3C or 0x7A or 0x6E => new TdsType { Type = 0x6A, Len = 17, Prec = 19, Scale = 4 },
        0x3A or 0x3D or 0x6F or 0x28 or 0x2A or 0x2B => new TdsType { Type = 0x6F, Len = 8 },
        0x24 => new TdsType { Type = 0x24, Len = 16 },
        0xA5 or 0xAD or 0x22 => TdsType.For(typeof(byte[]), 0, 0),
        _ => TdsType.For(typeof(string), 0, 0),
    };

    static Type NetType(TdsType t) => t.Type switch
    {
        0x26 => t.Len switch { 1 => typeof(byte), 2 => typeof(short), 4 => typeof(int), _ => typeof(long) },
        0x68 => typeof(bool), 0x6D => t.Len == 4 ? typeof(float) : typeof(double), 0x6A => typeof(decimal),
        0x6F => typeof(DateTime), _ => typeof(string)
    };

    // ---------------- running SQL on MariaDB ----------------

    /// <summary>Rewrites a T-SQL batch and runs it statement by statement.</summary>
    void Run(string tsql, List<Param> ps, Wr w, int doneToken)
    {
        List<string> stmts;
        var ctx = new Rewriter.Ctx { Temps = Temps, Db = db, Params = ps.ToDictionary(p => p.Name.TrimStart('@'), p => p.Type.IsString, StringComparer.OrdinalIgnoreCase), InTx = tx != null };
        var ins = ps.Where(p => !p.Output).ToList();
        ctx.Stmt = s => { mark = (int)w.M.Length; RunOne(s, ins, w, doneToken); };   // for a batch that EXECs a string it builds
        ctx.Value = e =>
        {
            using var c = new MySqlCommand("SELECT " + e, db, tx);
            Bind(c, ins);
            return c.ExecuteScalar();
        };
        ctx.Batch = t => Run(t, [], w, doneToken);
        try { stmts = Rewriter.Rewrite(tsql, ctx); }
        catch (Exception e) { Fail(w, doneToken, 102, "Incorrect syntax: " + e.Message, tsql, ""); return; }
        var outs = ps.Where(p => p.Output).ToList();
        mark = (int)w.M.Length;
        try
        {
            foreach (var p in outs) RunOne("SET @" + p.Name.TrimStart('@') + " = @__v", [new Param { Name = "@__v", Value = p.Value }], null, doneToken);
            foreach (var s in stmts) { mark = (int)w.M.Length; if (s == "\u0001DYN") Rewriter.Interpret(ctx); else RunOne(s, ins, w, doneToken); }
            if (outs.Count > 0)
            {
                using var c = new MySqlCommand("SELECT " + string.Join(",", outs.Select(p => "@" + p.Name.TrimStart('@'))), db, tx);
                using var rd = c.ExecuteReader(); rd.Read();
                outputs = outs.Select((p, i) => (ps.IndexOf(p) + 2, p, rd.GetValue(i))).ToList();
            }
        }
        catch (Exception e)
        {   // drop the partial output of the failed statement, then report the error
            w.M.SetLength(mark);
            Fail(w, doneToken, (e as MySqlException)?.Number ?? 0, e.Message, tsql, string.Join(";\n", stmts));
        }
    }

    void Fail(Wr w, int doneToken, int mysqlNumber, string msg, string tsql, string sql)
    {
        Console.Error.WriteLine($"-- error {mysqlNumber}: {msg}\n-- T-SQL: {tsql}\n-- MariaDB: {sql}\n");
        int number = mysqlNumber switch { 1062 => 2627, 1146 => 208, 1054 => 207, 1064 => 102, 1451 or 1452 => 547, 1048 => 515, 1406 => 8152, 1305 => 2812, 102 => 102, _ => 50000 };
        w.Error(number, msg);
        last = (int)w.M.Length + 1;
        w.Done(doneToken, 2, 0, 0);
        errored = true;
    }

    void RunOne(string sql, List<Param> ps, Wr w, int doneToken)
    {
        if (sql.StartsWith('\u0001'))
        {
            var opt = sql[1..];
            if (opt.StartsWith("FMTONLY")) FmtOnly(opt.EndsWith("ON"));
            if (opt.StartsWith("NO_BROWSETABLE")) browse = opt.EndsWith("ON");
            if (opt == "DDL") { Rewriter.ColumnTypes = null; if (tx != null) Exec("START TRANSACTION"); }   // DDL ended the client's transaction
            if (opt.StartsWith("INSERT")) InsertExec(opt.Split('\u0001'), ps, w, doneToken);
            if (opt.StartsWith("BACKUP") || opt.StartsWith("RESTORE") || opt.StartsWith("CMDSHELL")) Disk(opt.Split('\u0001'), ps, w, doneToken);
            return;
        }
        string head = sql.TrimStart().Split(' ', '(')[0].ToUpperInvariant();
        if (head == "KILL" && long.TryParse(sql.Trim()[4..].Trim(), out long spid))
        {   // KILL n: the session n ends (its client's connection too); no session kills itself
            if (spid == self) throw new InvalidOperationException("Cannot use KILL to kill your own process.");
            using (var k = new MySqlCommand("KILL " + spid, db, tx)) k.ExecuteNonQuery();
            if (Sessions.TryGetValue(spid, out var killed)) killed.tcp.Close();
            return;
        }
        bool dml = head is "INSERT" or "UPDATE" or "DELETE" or "REPLACE" or "BEGIN" or "CALL";
        if (fmtOnly && dml) return;
        using var cmd = new MySqlCommand(sql, db, tx);
        Bind(cmd, ps);
        if (w == null) { cmd.ExecuteNonQuery(); return; }
        using var rd = cmd.ExecuteReader();
        do
        {
            if (rd.FieldCount == 0) continue;
            var schema = rd.GetColumnSchema();
            var types = schema.Select(c => TdsType.For(c.DataType, c.ColumnSize ?? 0, c.NumericScale ?? 0)).ToArray();
            var rows = new List<object[]>();
            while (rd.Read()) { var v = new object[types.Length]; rd.GetValues(v); rows.Add(v); }
            // SQL Server gives COUNT/SUM of int and int arithmetic as int; MariaDB as BIGINT/DECIMAL(>30,0)
            for (int i = 0; i < types.Length; i++)
            {
                var c = schema[i];
                if (!string.IsNullOrEmpty(c.BaseColumnName) || !(c.DataType == typeof(long) || c.DataType == typeof(decimal) && c.NumericScale == 0 && c.NumericPrecision > 30)) continue;
                if (rows.All(r => r[i] is DBNull || Convert.ToDecimal(r[i]) is >= int.MinValue and <= int.MaxValue)) types[i] = new TdsType { Type = 0x26, Len = 4 };
                else if (c.DataType == typeof(decimal)) types[i] = new TdsType { Type = 0x26, Len = 8 };
            }
            w.U8(0x81); w.U16(schema.Count);
            for (int i = 0; i < schema.Count; i++)
            {
                // flags: updateable, nullable unless NOT NULL (a nullable key column gives DataAdapter no PrimaryKey), identity
                bool notNull = schema[i].AllowDBNull == false && rows.All(r => r[i] is not (DBNull or DateTime { Year: < 1753 }));
                if (notNull && types[i].Type is 0x26 or 0x68 or 0x6D or 0x6F) types[i] = new TdsType { Type = types[i].Type, Len = types[i].Len, Fixed = true };
                w.U32(0); w.U16((notNull ? 0x08 : 0x09) | (schema[i].IsAutoIncrement == true ? 0x10 : 0)); types[i].WriteInfo(w); w.BVarChar(schema[i].ColumnName);
            }
            if (browse) KeyInfo(w, schema);
            foreach (var r in rows)
            {
                w.U8(0xD1);
                for (int i = 0; i < types.Length; i++) types[i].WriteValue(w, r[i]);
            }
            last = (int)w.M.Length + 1;
            w.Done(doneToken, 0x11, 0xC1, rows.Count);
        } while (rd.NextResult());
        rd.Close();
        if (dml) { last = (int)w.M.Length + 1; w.Done(doneToken, 0x11, 0xC3, Math.Max(rd.RecordsAffected, 0)); }
        else if (head is "CREATE" or "ALTER" or "DROP") Rewriter.ColumnTypes = null;
    }

    /// <summary>INSERT INTO t [(cols)] EXEC p: the rows of the CALL's first result go into t.</summary>
    void InsertExec(string[] into, List<Param> ps, Wr w, int doneToken)
    {
        var rows = new List<object[]>();
        using (var c = new MySqlCommand(into[1], db, tx))
        {
            Bind(c, ps);
            using var rd = c.ExecuteReader();
            while (rd.Read()) { var v = new object[rd.FieldCount]; rd.GetValues(v); rows.Add(v); }
        }
        foreach (var r in rows)
        {
            using var c = new MySqlCommand(into[0] + " VALUES (" + string.Join(", ", r.Select((_, i) => "@__r" + i)) + ")", db, tx);
            for (int i = 0; i < r.Length; i++) c.Parameters.AddWithValue("@__r" + i, r[i]);
            c.ExecuteNonQuery();
        }
        if (w != null) { last = (int)w.M.Length + 1; w.Done(doneToken, 0x11, 0xC3, rows.Count); }
    }

    /// <summary>TABNAME and COLINFO tokens, which SqlCommandBuilder needs to find base tables and keys.</summary>
    static void KeyInfo(Wr w, System.Collections.ObjectModel.ReadOnlyCollection<System.Data.Common.DbColumn> schema)
    {
        var tables = schema.Select(c => c.BaseTableName).Where(t => !string.IsNullOrEmpty(t)).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        var t = new Wr();
        foreach (var n in tables) { t.U8(1); t.UsVarChar(n); }
        w.U8(0xA4); w.U16((int)t.M.Length); w.Bytes(t.ToArray());
        var c = new Wr();
        for (int i = 0; i < schema.Count; i++)
        {
            var s = schema[i];
            int ti = tables.FindIndex(x => x.Equals(s.BaseTableName, StringComparison.OrdinalIgnoreCase)) + 1;
            bool renamed = ti > 0 && !string.IsNullOrEmpty(s.BaseColumnName) && s.BaseColumnName != s.ColumnName;
            c.U8(i + 1); c.U8(ti); c.U8((ti == 0 ? 0x04 : 0) | (s.IsKey == true ? 0x08 : 0) | (renamed ? 0x20 : 0));
            if (renamed) c.BVarChar(s.BaseColumnName);
        }
        w.U8(0xA5); w.U16((int)c.M.Length); w.Bytes(c.ToArray());
    }

    void CallProc(string name, List<Param> ps, Wr w)
    {
        var decl = Rewriter.ProcParams(db, name);
        if (decl == null) { Fail(w, 0xFF, 1305, $"Could not find stored procedure '{name}'.", name, ""); return; }
        var args = new List<string>(); var ins = new List<Param>(); var outs = new List<(string var, Param p)>();
        var pre = new List<string>();
        for (int i = 0; i < decl.Count; i++)
        {
            var (pname, mode) = decl[i];
            var p = ps.FirstOrDefault(x => x.Name.TrimStart('@').Equals(pname, StringComparison.OrdinalIgnoreCase))
                    ?? (i < ps.Count && ps[i].Name == "" ? ps[i] : null);
            if (mode == "IN") { args.Add("@__a" + i); ins.Add(new Param { Name = "@__a" + i, Value = p?.Value ?? DBNull.Value }); }
            else
            {
                args.Add("@__o" + i);
                pre.Add("@__o" + i); ins.Add(new Param { Name = "@__i" + i, Value = p?.Value ?? DBNull.Value });
                if (p != null && p.Output) outs.Add(("@__o" + i, p));
            }
        }
        mark = (int)w.M.Length;
        try
        {
            // the return status: what the procedure left in @__return (RETURN n of a T-SQL procedure; a MariaDB
            // procedure in db/schema sets it itself, e.g. SET @__return = 200), else 0
            // a procedure that runs T-SQL (e.g. a query its caller passes as text) leaves that text in @__tsql: it runs
            // after the CALL as a batch of its own, its rows going to the client as the procedure's
            RunOne("SET " + string.Join(",", pre.Select(v => v + "=@__i" + v[4..]).Append("@__return=NULL, @__tsql=NULL")), ins.Where(x => x.Name.StartsWith("@__i")).ToList(), null, 0);
            RunOne("CALL `" + name + "`(" + string.Join(",", args) + ")", ins.Where(x => x.Name.StartsWith("@__a")).ToList(), w, 0xFF);
            object tsql;
            using (var c = new MySqlCommand("SELECT " + string.Join(",", outs.Select(o => o.var).Prepend("CAST(IFNULL(@__return, 0) AS SIGNED), @__tsql")), db, tx))
            using (var rd = c.ExecuteReader())
            {
                rd.Read();
                status = Convert.ToInt32(rd.GetValue(0)); tsql = rd.GetValue(1);
                if (outs.Count > 0) outputs = outs.Select((o, i) => (ps.IndexOf(o.p), o.p, rd.GetValue(i + 2))).ToList();
            }
            if (tsql is not DBNull) { Exec("SET @__tsql = NULL"); Run(tsql is byte[] b ? Encoding.UTF8.GetString(b) : tsql.ToString(), [], w, 0xFF); }
        }
        catch (Exception e) { w.M.SetLength(mark); Fail(w, 0xFF, (e as MySqlException)?.Number ?? 0, e.Message, name, "CALL " + name); }
    }

    /// <summary>BACKUP/RESTORE DATABASE db TO|FROM DISK = file, and xp_cmdshell 'del "file"', done on this machine (a
    /// Windows path's \ read as /): a backup is a mariadb-dump of the database's tables and rows (its views and routines
    /// stay as db/schema makes them); a restore drops the database's tables and loads the file back; del deletes the file.</summary>
    void Disk(string[] op, List<Param> ps, Wr w, int doneToken)
    {
        var v = new List<string>();
        using (var c = new MySqlCommand("SELECT " + string.Join(", ", op.Skip(1)), db, tx))
        {
            Bind(c, ps);
            using var rd = c.ExecuteReader(); rd.Read();
            for (int i = 0; i < rd.FieldCount; i++) v.Add(rd.GetValue(i) is byte[] b ? Encoding.UTF8.GetString(b) : rd.GetValue(i).ToString());
        }
        static string OnDisk(string path) => path.Replace('\\', '/');
        if (op[0] == "CMDSHELL")
        {
            var del = System.Text.RegularExpressions.Regex.Match(v[0], @"^\s*del\s+(?:/\w+\s+)*""?([^""]+?)""?\s*$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            if (!del.Success) throw new NotSupportedException("xp_cmdshell: of the commands only del \"file\" is stood in for");
            bool found = File.Exists(OnDisk(del.Groups[1].Value));
            if (found) File.Delete(OnDisk(del.Groups[1].Value));
            RunOne(found ? "SELECT CAST(NULL AS CHAR(255)) AS output" : "SELECT CAST(@__f AS CHAR(255)) AS output UNION ALL SELECT NULL", [new Param { Name = "@__f", Value = "Could Not Find " + del.Groups[1].Value }], w, doneToken);
            return;
        }
        string name = v[0], file = OnDisk(v[1]);
        if (Rewriter.Tables(name, "%") == null) throw new InvalidOperationException($"Database '{name}' does not exist. Make sure that the name is entered correctly.");
        var cs = new MySqlConnectionStringBuilder(Program.MariaDb);
        var args = new List<string> { "--host=" + cs.Server, "--port=" + cs.Port, "--user=" + cs.UserID, "--default-character-set=utf8mb4" };
        if (op[0] == "BACKUP")
        {
            if (!Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(file)))) throw new IOException($"Cannot open backup device '{v[1]}'. Operating system error 3(The system cannot find the path specified.).");
            Tool("mariadb-dump", [.. args, "--single-transaction", "--hex-blob", "--skip-triggers", "--result-file=" + file, .. Rewriter.Tables(name, "VIEW").Select(t => $"--ignore-table={name}.{t}"), name], null, cs.Password);
            return;
        }
        if (tx != null) throw new InvalidOperationException("The RESTORE statement is not allowed within a multi-statement transaction.");
        if (!File.Exists(file)) throw new IOException($"Cannot open backup device '{v[1]}'. Operating system error 2(The system cannot find the file specified.).");
        var lines = File.ReadLines(file).Where(x => x.StartsWith("-- ")).ToList();
        if (lines.Count == 0 || !lines[0].StartsWith("-- MariaDB dump") || !lines[^1].StartsWith("-- Dump completed"))
            throw new InvalidOperationException($"The media family on device '{v[1]}' is incorrectly formed. SQL Server cannot process this media family.");
        var tables = Rewriter.Tables(name, "BASE TABLE");
        if (tables.Count > 0) RunOne("SET FOREIGN_KEY_CHECKS = 0; DROP TABLE IF EXISTS " + string.Join(", ", tables.Select(t => $"`{name}`.`{t}`")) + "; SET FOREIGN_KEY_CHECKS = 1", [], null, 0);
        Tool("mariadb", [.. args, name], file, cs.Password);
    }

    /// <summary>Runs a MariaDB client program (stdin from a file when given); an error when it fails.</summary>
    static void Tool(string program, List<string> args, string input, string password)
    {
        var si = new System.Diagnostics.ProcessStartInfo(program) { RedirectStandardError = true, RedirectStandardInput = input != null, UseShellExecute = false };
        foreach (var a in args) si.ArgumentList.Add(a);
        si.Environment["MYSQL_PWD"] = password;
        using var p = System.Diagnostics.Process.Start(si);
        var err = p.StandardError.ReadToEndAsync();
        if (input != null) { using (var f = File.OpenRead(input)) f.CopyTo(p.StandardInput.BaseStream); p.StandardInput.Close(); }
        p.WaitForExit();
        if (p.ExitCode != 0) throw new IOException(program + ": " + err.Result.Trim());
    }

    /// <summary>The sessions by their MariaDB connection id (sysprocesses' spid), for KILL.</summary>
    static readonly System.Collections.Concurrent.ConcurrentDictionary<long, Session> Sessions = new();
    long self = -1;

    string bulkTable;
    bool bulkKeepNulls;   // else a NULL takes the column's default, as SQL Server loads it

    /// <summary>A bulk load message (SqlBulkCopy): COLMETADATA, ROW tokens, DONE; the rows go in as multi-row INSERTs.</summary>
    void BulkLoad(byte[] m, Wr w)
    {
        var r = new Rd(m, m[0] == 0x81 ? 0 : SkipHeaders(m));
        var cols = new List<(string Name, TdsType Type)>();
        var rows = new List<object[]>();
        try
        {
            while (r.More)
            {
                int token = r.U8();
                if (token == 0x81)
                    for (int n = r.U16(), i = 0; i < n; i++)
                    {
                        r.I32(); r.U16();   // user type, flags
                        var t = TdsType.Read(r);
                        if (t.Type is 0x22 or 0x23 or 0x63) for (int parts = r.U8(); parts > 0; parts--) r.UsVarChar();
                        cols.Add((r.BVarChar(), t));
                    }
                else if (token == 0xD1) rows.Add(cols.Select(c => c.Type.ReadValue(r)).ToArray());
                else break;   // DONE
            }
            string head = $"INSERT INTO `{bulkTable}` ({string.Join(", ", cols.Select(c => "`" + c.Name + "`"))}) VALUES ";
            foreach (var chunk in rows.Chunk(500))
            {
                using var c = new MySqlCommand(head + string.Join(", ", chunk.Select((row, k) => "(" + string.Join(", ", cols.Select((_, i) => row[i] is DBNull && !bulkKeepNulls ? "DEFAULT" : $"@b{k}_{i}")) + ")")), db, tx);
                for (int k = 0; k < chunk.Length; k++)
                    for (int i = 0; i < cols.Count; i++) c.Parameters.AddWithValue($"@b{k}_{i}", DbValue(chunk[k][i]));
                c.ExecuteNonQuery();
            }
            w.Done(0xFD, 0x10, 0, rows.Count);
        }
        catch (Exception e) { Fail(w, 0xFD, (e as MySqlException)?.Number ?? 0, e.Message, "insert bulk " + bulkTable, ""); }
    }

    // ---------------- transactions ----------------

    void Tm(byte[] m, Wr w)
    {
        ApplyPacketSize();
        var r = new Rd(m, SkipHeaders(m));
        int req = r.U16();
        try
        {
            switch (req)
            {
                case 5: Begin(r.U8(), w); break;
                case 7:
                case 8:
                    {
                        string name = r.More ? r.BVarChar() : "";
                        bool again = r.More && (r.U8() & 1) != 0;
                        if (req == 8 && name != "" && tx != null) { Exec("ROLLBACK TO SAVEPOINT `" + name + "`"); break; }
                        if (tx != null) { if (req == 7) tx.Commit(); else tx.Rollback(); tx = null; }
                        else Exec(req == 7 ? "COMMIT" : "ROLLBACK");
                        w.EnvChange(req == 7 ? 9 : 10, [], BitConverter.GetBytes(txId));
                        if (again) Begin(r.U8(), w);
                        break;
                    }
                case 9: Exec("SAVEPOINT `" + r.BVarChar() + "`"); break;
            }
            w.Done(0xFD, 0, 0, 0);
        }
        catch (MySqlException e) { Fail(w, 0xFD, e.Number, e.Message, "transaction request " + req, ""); }
    }

    void Begin(int iso, Wr w)
    {
        tx = db.BeginTransaction(iso switch
        {
            1 => IsolationLevel.ReadUncommitted, 3 => IsolationLevel.RepeatableRead,
            4 or 5 => IsolationLevel.Serializable, _ => IsolationLevel.ReadCommitted
        });
        w.EnvChange(8, BitConverter.GetBytes(++txId), []);
    }
}
