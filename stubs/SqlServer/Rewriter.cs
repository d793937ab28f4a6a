// SQL Server stand-in (stubs/SqlServer), part 3 of 3: rewrites a T-SQL batch into MariaDB SQL,
// one statement at a time. It covers the T-SQL the project's code sends: [names], dbo., N'..',
// TOP, ISNULL/GETDATE/NEWID/LEN/CHARINDEX/STUFF/REPLICATE/DATEADD/DATEDIFF/DATEPART/DATENAME,
// CONVERT/CAST with styles, + on strings (CONCAT), @@IDENTITY/SCOPE_IDENTITY, table hints,
// #temp tables and table variables, SELECT INTO, UPDATE/DELETE ... FROM, DECLARE/SET/IF/WHILE/
// BEGIN..END (a MariaDB compound statement), EXEC -> CALL, EXEC sp_executesql N'..' in a batch,
// CREATE/ALTER PROCEDURE (a MariaDB procedure), cursors, INSERT .. EXEC, object_id('tempdb..#t'),
// WITH (RECURSIVE when a query names itself), EXEC(@sql) (the batch then runs statement by statement; in a
// procedure a prepared statement of the string as it stands), int / int as DIV, a procedure named as a batch's
// first word, BACKUP/RESTORE DATABASE .. DISK and xp_cmdshell (which the session carries out).
// What MariaDB takes as written passes through unchanged.
using System.Text;
using MySqlConnector;

namespace SqlServerStandIn;

static class Rewriter
{
    public sealed class Ctx
    {
        public HashSet<string> Temps;                      // temporary tables of the session
        public MySqlConnection Db;
        public Dictionary<string, bool> Params;            // sp_executesql parameter -> is a string
        public readonly HashSet<string> TableVars = new(StringComparer.OrdinalIgnoreCase);
        public int Loop;
        public bool InTx;                                  // the client holds a transaction: BEGIN/COMMIT TRAN nest in it
        public bool InProc;                                // rewriting a procedure body: RETURN leaves it
        public readonly HashSet<string> Saves = new(StringComparer.OrdinalIgnoreCase);
        public readonly Dictionary<string, string> VarTypes = new(StringComparer.OrdinalIgnoreCase);   // DECLAREd @variable -> MariaDB type
        internal object Dyn;                               // a batch with EXEC(@sql): its statements, for Interpret
        public Action<string> Stmt;                        // the session's: runs one MariaDB statement, rows to the client
        public Func<string, object> Value;                 // the session's: the value of one MariaDB expression
        public Action<string> Batch;                       // the session's: runs T-SQL text as a batch of its own
    }

    /// <summary>One token, or a parenthesised group / CASE..END expression of tokens.</summary>
    sealed class N
    {
        public char K;        // w word, q quoted name, s string, n number, o operator, g (group), c CASE..END, r raw MariaDB text
        public string T;
        public List<N> Kids;
        public int Cls = -1;  // for rewritten calls: what Class() would say of the result
        public bool Int;      // for rewritten calls: an integer as T-SQL types it (int / int divides whole)
        public N(char k, string t, List<N> kids = null) { K = k; T = t; Kids = kids; }
        public string U => K == 'w' ? T.ToUpperInvariant() : null;
        public bool Is(string w) => U == w;
        public bool Op(string o) => K == 'o' && T == o;
    }

    sealed class St { public string Kind; public List<N> Toks, Cond; public St A, B; public List<St> Body; }

    // ---------------- entry ----------------

    public static List<string> Rewrite(string tsql, Ctx ctx) => Rewrite(Lex(tsql), ctx);

    static List<string> Rewrite(List<N> toks, Ctx ctx)
    {
        if (ProcFirst(toks, ctx)) toks = [W("EXEC"), .. toks];
        var stmts = Statements(toks);
        if (ctx.Stmt != null && ctx.Dyn == null && stmts.Any(Dynamic)) { ctx.Dyn = stmts; return ["\u0001DYN"]; }
        if (stmts.All(s => s.Kind == "s" && !IsCursor(s.Toks)))
            return stmts.SelectMany(s => Simple(s.Toks, ctx)).Where(x => x != "").ToList();
        var sb = new StringBuilder("BEGIN NOT ATOMIC ");
        Compounds(stmts, ctx, sb);
        return [sb.Append("END").ToString()];
    }

    /// <summary>A batch whose first word names a procedure ([db.][owner.]p ..) runs it, as with EXEC.</summary>
    static bool ProcFirst(List<N> t, Ctx ctx)
    {
        if (t.Count == 0 || t[0].K is not ('w' or 'q') || t[0].K == 'w' && (Starts.Contains(t[0].U) || t[0].T.StartsWith('@'))) return false;
        int i = 0;
        while (i + 2 < t.Count && t[i + 1].Op(".") && t[i + 2].K is 'w' or 'q') i += 2;
        return ctx.Db != null && ProcParams(ctx.Db, t[i].T) != null;
    }

    // ---------------- EXEC(@sql): statement by statement ----------------

    static bool Dynamic(St s) => s != null && (s.Kind == "s" ? DynExec(s.Toks) != null : (s.Body ?? []).Any(Dynamic) || Dynamic(s.A) || Dynamic(s.B));

    /// <summary>EXEC (@a [+ ..]) or EXEC sp_executesql @a[, ..]: the parts of the string, and the sp_executesql arguments after it.</summary>
    static (List<List<N>> Parts, string Args)? DynExec(List<N> t)
    {
        if (t.Count < 2 || !(t[0].U is "EXEC" or "EXECUTE")) return null;
        if (t.Count == 2 && t[1].K == 'g') return (Split(t[1].Kids, n => n.Op("+")), null);
        if (t.Count > 2 && t[1].T.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) && t[2].T.StartsWith('@'))
            return ([[t[2]]], t.Count > 3 ? " " + Emit(t.Skip(3)) : "");
        return null;
    }

    /// <summary>Runs a batch that EXECs a string it builds through the session, statement by statement: IF and WHILE are
    /// decided on the values at that point, and the text the string then holds is rewritten and run as a batch.
    /// (Its variables are session variables, so they carry from one statement to the next; no cursors here.)</summary>
    public static void Interpret(Ctx ctx) => Steps((List<St>)ctx.Dyn, ctx);

    static string Steps(IEnumerable<St> l, Ctx ctx)
    {
        foreach (var s in l.Where(s => s != null))
        {
            string r = null;
            switch (s.Kind)
            {
                case "s":
                    if (DynExec(s.Toks) is var (parts, rest))
                    {
                        var v = ctx.Value("CONCAT(" + string.Join(", ", parts.Select(x => Expr(x, ctx))) + ")");
                        string sql = v is byte[] b ? Encoding.UTF8.GetString(b) : v is DBNull ? "" : v.ToString();
                        ctx.Batch(rest == null ? sql : "EXEC sp_executesql N'" + sql.Replace("'", "''") + "'" + rest);
                    }
                    else if (s.Toks[0].Is("RETURN")) return "return";
                    else foreach (var x in Simple(s.Toks, ctx)) if (x != "") ctx.Stmt(x);
                    break;
                case "block": r = Steps(s.Body, ctx); break;
                case "if": r = Steps([Truth(s.Cond, ctx) ? s.A : s.B], ctx); break;
                case "while":
                    while (Truth(s.Cond, ctx) && (r = Steps([s.A], ctx)) is null or "continue") { }
                    if (r != "return") r = null;
                    break;
                default: return s.Kind;   // break, continue
            }
            if (r != null) return r;
        }
        return null;
    }

    static bool Truth(List<N> cond, Ctx ctx) => System.Convert.ToInt64(ctx.Value("(" + Expr(cond, ctx) + ") IS TRUE")) == 1;

    static bool IsCursor(List<N> t) => t is { Count: > 3 } && t[0].Is("DECLARE") && t[2].Is("CURSOR");

    /// <summary>Statements of a compound. DECLARE c CURSOR .. FOR select opens a block holding the statements after
    /// it, with locals for the variables its FETCHes fill and a NOT FOUND handler that stands for @@FETCH_STATUS.</summary>
    static void Compounds(List<St> stmts, Ctx ctx, StringBuilder sb)
    {
        for (int k = 0; k < stmts.Count; k++)
        {
            var t = stmts[k].Toks;
            int f = stmts[k].Kind == "s" && IsCursor(t) ? t.FindIndex(n => n.Is("FOR")) : -1;
            if (f < 0) { Compound(stmts[k], ctx, sb); continue; }
            var rest = stmts.Skip(k + 1).ToList();
            var vars = new List<string>();
            Fetches(rest, t[1].T, vars);
            sb.Append("BEGIN ");
            foreach (var v in vars.Distinct(StringComparer.OrdinalIgnoreCase)) sb.Append($"DECLARE {Text(new N('q', v))} {ctx.VarTypes.GetValueOrDefault(v, "LONGTEXT")}; ");
            sb.Append($"DECLARE {Text(new N('q', t[1].T))} CURSOR FOR {Simple(t.Skip(f + 1).ToList(), ctx)[0]}; DECLARE CONTINUE HANDLER FOR NOT FOUND SET @__fetch = -1; ");
            Compounds(rest, ctx, sb);
            sb.Append("END; ");
            return;
        }
    }

    static void Fetches(IEnumerable<St> l, string cursor, List<string> vars)
    {
        foreach (var s in l.Where(s => s != null))
        {
            if (s.Kind == "s" && s.Toks[0].Is("FETCH") && FetchInto(s.Toks) is var (c, v) && c.Equals(cursor, StringComparison.OrdinalIgnoreCase)) vars.AddRange(v);
            Fetches(s.Body ?? [], cursor, vars); Fetches([s.A, s.B], cursor, vars);
        }
    }

    /// <summary>FETCH [NEXT] [FROM] c INTO @a, ..: the cursor and the variables.</summary>
    static (string Cursor, List<string> Vars) FetchInto(List<N> t)
    {
        int i = 1; while (i < t.Count - 1 && t[i].U is "NEXT" or "PRIOR" or "FIRST" or "LAST" or "FROM") i++;
        int into = t.FindIndex(n => n.Is("INTO"));
        return (t[i].T, into < 0 ? [] : Split(t.Skip(into + 1).ToList(), n => n.Op(",")).Where(x => x.Count > 0).Select(x => x[0].T).ToList());
    }

    static List<St> Statements(List<N> toks)
    {
        int i = 0;
        var top = CaseGroups(Nest(toks, ref i));
        i = 0;
        var stmts = new List<St>();
        while (i < top.Count) { var s = Parse(top, ref i); if (s != null) stmts.Add(DropIfExists(s)); }
        return stmts;
    }

    /// <summary>IF EXISTS (..) DROP PROCEDURE|FUNCTION x becomes DROP .. IF EXISTS x (MariaDB drops no routine inside a compound statement).</summary>
    static St DropIfExists(St s)
    {
        if (s.Kind != "if") return s;
        var a = s.A?.Kind == "block" && s.A.Body.Count == 1 ? s.A.Body[0] : s.A;
        if (s.B != null || a?.Kind != "s" || s.Cond.Count == 0 || !s.Cond[0].Is("EXISTS") || !a.Toks[0].Is("DROP") || !(a.Toks[1].U is "PROC" or "PROCEDURE" or "FUNCTION")) return s;
        return new St { Kind = "s", Toks = [a.Toks[0], W(a.Toks[1].Is("PROC") ? "PROCEDURE" : a.Toks[1].T), W("IF"), W("EXISTS"), .. a.Toks.Skip(2)] };
    }

    // ---------------- lexer and tree ----------------

    static List<N> Lex(string s)
    {
        var l = new List<N>(); int i = 0;
        char At(int k) => k < s.Length ? s[k] : '\0';
        while (i < s.Length)
        {
            char c = s[i];
            if (char.IsWhiteSpace(c)) { i++; continue; }
            if (c == '-' && At(i + 1) == '-') { while (i < s.Length && s[i] != '\n') i++; continue; }
            if (c == '/' && At(i + 1) == '*') { int e = s.IndexOf("*/", i + 2); i = e < 0 ? s.Length : e + 2; continue; }
            int st = i;
            if (c == '\'' || (c is 'N' or 'n' && At(i + 1) == '\''))
            {
                if (c != '\'') { i++; st++; }
                i++;
                while (i < s.Length && !(s[i] == '\'' && At(i + 1) != '\'')) i += s[i] == '\'' ? 2 : 1;
                // a GUID literal as SQL Server reads it for a uniqueidentifier: braces and trailing blanks dropped
                string lit = System.Text.RegularExpressions.Regex.Replace(s[st..Math.Min(++i, s.Length)], @"^'\{?([0-9A-Fa-f]{8}-(?:[0-9A-Fa-f]{4}-){3}[0-9A-Fa-f]{12})\}? *'$", "'$1'");
                l.Add(new N('s', lit.Replace("\\", "\\\\"))); continue;   // MariaDB escapes with \\ 
            }
            if (c is '[' or '"' or '`')
            {
                char close = c == '[' ? ']' : c; var sb = new StringBuilder(); i++;
                while (i < s.Length) { if (s[i] == close) { if (At(i + 1) == close) { sb.Append(close); i += 2; continue; } break; } sb.Append(s[i++]); }
                i++; l.Add(new N('q', sb.ToString())); continue;
            }
            if (char.IsDigit(c) || (c == '.' && char.IsDigit(At(i + 1))))
            {
                if (c == '0' && At(i + 1) is 'x' or 'X') { i += 2; while (i < s.Length && char.IsAsciiHexDigit(s[i])) i++; }
                else
                {
                    while (i < s.Length && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                    if (At(i) is 'e' or 'E' && (char.IsDigit(At(i + 1)) || (At(i + 1) is '+' or '-' && char.IsDigit(At(i + 2))))) { i += 2; while (char.IsDigit(At(i))) i++; }
                }
                l.Add(new N('n', s[st..i])); continue;
            }
            if (char.IsLetter(c) || c is '_' or '@' or '#' or '$')
            {
                while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] is '_' or '@' or '#' or '$')) i++;
                l.Add(new N('w', s[st..i])); continue;
            }
            string two = i + 1 < s.Length ? s.Substring(i, 2) : "";
            if (two is "<=" or ">=" or "<>" or "!=" or "!<" or "!>" or "+=" or "-=" or "||") { l.Add(new N('o', two == "!<" ? ">=" : two == "!>" ? "<=" : two)); i += 2; continue; }
            l.Add(new N('o', c.ToString())); i++;
        }
        return l;
    }

    static List<N> Nest(List<N> flat, ref int i)
    {
        var l = new List<N>();
        for (; i < flat.Count; i++)
        {
            var t = flat[i];
            if (t.Op("(")) { i++; l.Add(new N('g', "(", Nest(flat, ref i))); }
            else if (t.Op(")")) return l;
            else l.Add(t);
        }
        return l;
    }

    /// <summary>Wraps each CASE..END into one node so its END/ELSE are not taken for statements.</summary>
    static List<N> CaseGroups(List<N> l)
    {
        var r = new List<N>();
        for (int i = 0; i < l.Count; i++)
        {
            var t = l[i];
            if (t.K == 'g') { r.Add(new N('g', "(", CaseGroups(t.Kids))); continue; }
            if (!t.Is("CASE")) { r.Add(t); continue; }
            int depth = 0, j = i;
            for (; j < l.Count; j++) { if (l[j].Is("CASE")) depth++; else if (l[j].Is("END") && --depth == 0) break; }
            var inner = CaseGroups(l.GetRange(i + 1, Math.Max(0, Math.Min(j, l.Count) - i - 1)));
            inner.Insert(0, t); inner.Add(new N('w', "END"));
            r.Add(new N('c', "CASE", inner)); i = j;
        }
        return r;
    }

    static string Emit(IEnumerable<N> l)
    {
        var sb = new StringBuilder(); N prev = null;
        foreach (var n in l)
        {
            if (prev != null && !(n.Op(".") || n.Op(",") || prev.Op(".") || (n.K == 'g' && prev.K is 'w' or 'q'))) sb.Append(' ');
            sb.Append(Text(n)); prev = n;
        }
        return sb.ToString();
    }

    static string Text(N n) => n.K switch
    {
        'q' => "`" + n.T.Replace("`", "``") + "`",
        'g' => "(" + Emit(n.Kids) + ")",
        'c' => Emit(n.Kids),
        _ => n.T
    };

    static N Raw(string s) => new('r', s);
    static N W(string s) => new('w', s);
    static N G(List<N> kids) => new('g', "(", kids);
    static N Call(string f, params List<N>[] args) => Raw(f + "(" + string.Join(", ", args.Select(Emit)) + ")");
    static N Raw(string s, int cls) => new('r', s) { Cls = cls };

    static List<List<N>> Split(List<N> l, Func<N, bool> sep)
    {
        var r = new List<List<N>> { new() };
        foreach (var n in l) if (sep(n)) r.Add(new()); else r[^1].Add(n);
        return r;
    }
    static List<List<N>> Args(N g) => g.Kids.Count == 0 ? new() : Split(g.Kids, n => n.Op(","));

    // ---------------- statements ----------------

    static readonly HashSet<string> Starts = new(StringComparer.Ordinal)
    {
        "SELECT", "INSERT", "UPDATE", "DELETE", "DECLARE", "SET", "IF", "ELSE", "WHILE", "BEGIN", "END", "EXEC", "EXECUTE",
        "CREATE", "DROP", "ALTER", "TRUNCATE", "PRINT", "RETURN", "BREAK", "CONTINUE", "COMMIT", "ROLLBACK", "GO", "OPEN",
        "FETCH", "CLOSE", "DEALLOCATE", "USE", "RAISERROR", "WAITFOR", "MERGE", "GRANT", "SAVE", "WITH"
    };

    static bool IsStart(List<N> l, int i) =>
        l[i].K == 'w' && Starts.Contains(l[i].U) && !(l[i].Is("WITH") && i + 1 < l.Count && (l[i + 1].K == 'g' || l[i + 1].U is "CHECK" or "NOCHECK"));

    static St Parse(List<N> l, ref int i)
    {
        while (i < l.Count && l[i].Op(";")) i++;
        if (i >= l.Count) return null;
        string u = l[i].U;
        string next = i + 1 < l.Count ? l[i + 1].U : null;
        if (u is "IF" or "WHILE")
        {
            int s = ++i;
            while (i < l.Count && !IsStart(l, i)) i++;
            var st = new St { Kind = u.ToLowerInvariant(), Cond = l.GetRange(s, i - s), A = Parse(l, ref i) };
            int save = i;
            while (i < l.Count && l[i].Op(";")) i++;
            if (u == "IF" && i < l.Count && l[i].Is("ELSE")) { i++; st.B = Parse(l, ref i); } else i = save;
            return st;
        }
        if (u == "BEGIN" && next is not ("TRAN" or "TRANSACTION" or "DISTRIBUTED"))
        {
            i++;
            bool isTry = next == "TRY"; if (isTry) i++;
            var body = new List<St>();
            while (Skip(l, ref i) && !l[i].Is("END")) { var s = Parse(l, ref i); if (s != null) body.Add(s); }
            i++;
            if (isTry)
            {
                i++; // TRY
                if (i + 1 < l.Count && l[i].Is("BEGIN") && l[i + 1].Is("CATCH"))
                { i += 2; while (Skip(l, ref i) && !l[i].Is("END")) Parse(l, ref i); i += 2; }
            }
            return new St { Kind = "block", Body = body };
        }
        if (u is "BREAK" or "CONTINUE") { i++; return new St { Kind = u.ToLowerInvariant() }; }
        if (u is "ELSE" or "END") throw new FormatException("unexpected " + u);
        return new St { Kind = "s", Toks = ParseSimple(l, ref i) };
    }

    /// <summary>Steps over semicolons; false at the end.</summary>
    static bool Skip(List<N> l, ref int i)
    {
        while (i < l.Count && l[i].Op(";")) i++;
        return i < l.Count;
    }

    static List<N> ParseSimple(List<N> l, ref int i)
    {
        int start = i; string first = l[i].U ?? "";
        bool wholeBatch = first is "CREATE" or "ALTER" && i + 1 < l.Count && l[i + 1].U is "PROC" or "PROCEDURE" or "FUNCTION" or "TRIGGER" or "VIEW";
        bool seenSet = false, seenSelect = first == "SELECT", seenValues = false, seenExec = false;
        for (i++; i < l.Count; i++)
        {
            var x = l[i];
            if (x.Op(";") && !wholeBatch) { var r = l.GetRange(start, i - start); i++; return r; }
            if (x.Is("VALUES")) seenValues = true;
            if (!IsStart(l, i) || wholeBatch) continue;
            string u = x.U, prev = l[i - 1].U;
            bool cont = u switch
            {
                "SELECT" => prev is "UNION" or "ALL" or "EXCEPT" or "INTERSECT" || (first == "INSERT" && !seenValues && !seenSelect && !seenExec)
                            || first == "WITH" && !seenSelect || (first == "DECLARE" && prev == "FOR"),
                "SET" => first == "UPDATE" && !seenSet,
                "EXEC" or "EXECUTE" => first == "INSERT" && !seenSelect && !seenValues,
                "INSERT" => first == "WITH" && !seenSelect,
                "DELETE" or "UPDATE" => prev == "ON",
                _ => false
            };
            if (!cont) break;
            if (u == "SELECT") seenSelect = true;
            if (u == "SET") seenSet = true;
            if (u is "EXEC" or "EXECUTE") seenExec = true;
        }
        return l.GetRange(start, i - start);
    }

    static void Compound(St s, Ctx ctx, StringBuilder sb)
    {
        switch (s.Kind)
        {
            case "s":
                foreach (var x in Simple(s.Toks, ctx))
                {
                    if (x.StartsWith("\u0001INSERT")) throw new NotSupportedException("INSERT .. EXEC inside IF/WHILE");
                    if (x != "" && !x.StartsWith('\u0001')) sb.Append(x).Append("; ");
                    if (x == "\u0001DDL" && ctx.InTx) sb.Append("START TRANSACTION; ");   // DDL ended the client's transaction
                }
                break;
            case "block": Compounds(s.Body, ctx, sb); break;
            case "if":
                sb.Append("IF ").Append(Expr(s.Cond, ctx)).Append(" THEN ");
                Body(s.A, ctx, sb);
                if (s.B != null) { sb.Append("ELSE "); Body(s.B, ctx, sb); }
                sb.Append("END IF; ");
                break;
            case "while":
                {
                    int n = ++ctx.Loop;
                    sb.Append($"w{n}: WHILE ").Append(Expr(s.Cond, ctx)).Append(" DO ");
                    Body(s.A, ctx, sb);
                    sb.Append($"END WHILE w{n}; ");
                    break;
                }
            case "break": sb.Append($"LEAVE w{ctx.Loop}; "); break;
            case "continue": sb.Append($"ITERATE w{ctx.Loop}; "); break;
        }
    }

    static void Body(St s, Ctx ctx, StringBuilder sb)
    {
        int len = sb.Length;
        if (s != null) Compound(s, ctx, sb);
        if (sb.Length == len) sb.Append("DO 0; ");
    }

    static string Expr(List<N> l, Ctx ctx) { var c = Copy(l); Xf(c, ctx); return Emit(c); }
    static List<N> Copy(List<N> l) => l.Select(n => n.Kids == null ? n : new N(n.K, n.T, Copy(n.Kids))).ToList();

    // ---------------- one simple statement ----------------

    static List<string> Simple(List<N> src, Ctx ctx)
    {
        var l = Copy(src);
        if (l.Count == 0) return [];
        string first = l[0].U ?? "", second = l.Count > 1 ? l[1].U ?? "" : "";
        switch (first)
        {
            case "GO": case "PRINT": case "RAISERROR": case "WAITFOR": case "DEALLOCATE": case "GRANT":
                return [];
            case "OPEN": case "CLOSE": return [first + " " + Text(new N('q', l[^1].T))];
            case "FETCH":
                {
                    var (c, v) = FetchInto(l);
                    return v.Count == 0 ? [] : [$"SET @__fetch = 0; FETCH {Text(new N('q', c))} INTO {string.Join(", ", v.Select(x => Text(new N('q', x))))}; SET {string.Join(", ", v.Select(x => x + " = " + Text(new N('q', x))))}"];
                }
            case "RETURN": return !ctx.InProc ? [] : l.Count > 1 ? ["SET __ret = " + Expr(l.Skip(1).ToList(), ctx), "LEAVE proc_body"] : ["LEAVE proc_body"];
            case "BEGIN": return ctx.InTx ? [] : ["START TRANSACTION"];
            case "COMMIT": return ctx.InTx ? [] : ["COMMIT"];
            case "ROLLBACK": return l.Count > 2 && ctx.Saves.Contains(l[2].T) ? ["ROLLBACK TO SAVEPOINT " + Text(l[2])] : ["ROLLBACK"];
            case "SAVE": ctx.Saves.Add(l[^1].T); return ["SAVEPOINT " + Text(l[^1])];
            case "DECLARE": return Declare(l, ctx);
            case "SET":
                if (second.StartsWith('@'))
                {
                    if (l.Count > 2 && l[2].K == 'o' && l[2].T is "+=" or "-=") { var op = l[2].T[..1]; l[2] = new N('o', "="); l.InsertRange(3, [l[1], new N('o', op)]); }
                    Xf(l, ctx); return [Emit(l)];
                }
                return second switch
                {
                    "FMTONLY" or "NO_BROWSETABLE" => ["\u0001" + second + " " + (l.Count > 2 ? l[2].U : "")],
                    "ROWCOUNT" => ["SET SESSION sql_select_limit = " + (l.Count > 2 && l[2].T != "0" ? Text(l[2]) : "DEFAULT")],
                    "TRANSACTION" => [Emit(l)],
                    _ => []
                };
            case "EXEC": case "EXECUTE":
                // EXEC(@sql) in a procedure: MariaDB runs the string as it stands (a prepared statement), unrewritten
                if (ctx.InProc && DynExec(l) is var (parts, rest) && string.IsNullOrEmpty(rest))
                    return ["PREPARE __dyn FROM CONCAT(" + string.Join(", ", parts.Select(x => Expr(x, ctx))) + ")", "EXECUTE __dyn", "DEALLOCATE PREPARE __dyn"];
                return l.Count > 2 && l[1].T.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) ? ExecSql(l, ctx) : [Exec(l, ctx)];
            case "BACKUP": case "RESTORE":
                if (second == "DATABASE") return [Disk(l, ctx)];
                break;
            case "DROP":
                if (second == "TABLE" && l.Count > 2 && (l[2].T.StartsWith('#') || ctx.TableVars.Contains(l[2].T)))
                {
                    // the names stay in Temps: a DROP under an IF may not run, and a reset drops them all IF EXISTS
                    var names = l.Skip(2).Where(n => !n.Op(",")).Select(n => n.T).ToList();
                    return ["DROP TEMPORARY TABLE IF EXISTS " + string.Join(", ", names.Select(t => Text(new N('q', t))))];
                }
                Xf(l, ctx); return [Emit(l), "\u0001DDL"];
            case "CREATE": case "ALTER":
                return Ddl(l, ctx);
        }
        if (first == "INSERT" && l.FindIndex(n => n.U is "EXEC" or "EXECUTE") is var ex and > 0)
        {   // INSERT INTO t [(cols)] EXEC p ..: the session runs the CALL and inserts its rows
            var target = l.Take(ex).ToList(); Names(target, ctx);
            return ["\u0001" + Emit(target) + "\u0001" + Exec(l.Skip(ex).ToList(), ctx)];
        }
        if (first == "WITH") With(l);
        Xf(l, ctx);
        if (first == "SELECT" && l.FindIndex(n => n.Is("INTO")) is var into and > 0 && Before(l, into, "FROM"))
        {
            var name = l[into + 1];
            bool temp = name.K == 'q' && (name.T.StartsWith('#') || name.T.StartsWith('@'));
            if (temp) ctx.Temps.Add(name.T);
            l.RemoveRange(into, 2);
            return [(temp ? "CREATE TEMPORARY TABLE " : "CREATE TABLE ") + Text(name) + " AS " + Emit(l), "\u0001DDL"];
        }
        if (first == "UPDATE") UpdateFrom(l);
        if (first == "DELETE") DeleteFrom(l);
        if (first == "INSERT" && l.Count > 2 && l[^2].Is("DEFAULT") && l[^1].Is("VALUES")) { l.RemoveAt(l.Count - 2); l.Add(G([])); }
        return [Emit(l)];
    }

    /// <summary>WITH name [(cols)] AS (..), ..: RECURSIVE when a query names itself; an INSERT after the
    /// queries goes ahead of them (MariaDB's INSERT INTO t WITH .. SELECT).</summary>
    static void With(List<N> l)
    {
        static bool Refers(List<N> k, string t) => k.Any(n => n.K is 'w' or 'q' && n.T.Equals(t, StringComparison.OrdinalIgnoreCase) || n.Kids != null && Refers(n.Kids, t));
        int i = 1; bool recursive = false;
        while (i + 2 < l.Count && l[i].K is 'w' or 'q')
        {
            int a = l[i + 1].K == 'g' ? i + 2 : i + 1;
            if (a + 1 >= l.Count || !l[a].Is("AS") || l[a + 1].K != 'g') break;
            recursive |= Refers(l[a + 1].Kids, l[i].T);
            i = a + 2;
            if (i < l.Count && l[i].Op(",")) i++; else break;
        }
        if (recursive) { l.Insert(1, Raw("RECURSIVE")); i++; }
        if (i < l.Count && l[i].Is("INSERT") && l.FindIndex(i, n => n.Is("SELECT")) is var sel and > 0)
        {
            var insert = l.GetRange(i, sel - i); l.RemoveRange(i, sel - i); l.InsertRange(0, insert);
        }
    }

    static bool Before(List<N> l, int at, string word)
    {
        int f = l.FindIndex(n => n.Is(word));
        return f < 0 || f > at;
    }

    static List<string> Declare(List<N> l, Ctx ctx)
    {
        var r = new List<string>(); var sets = new List<string>();
        foreach (var item in Split(l.Skip(1).ToList(), n => n.Op(",")))
        {
            if (item.Count == 0) continue;
            string name = item[0].T; int t = item.Count > 1 && item[1].Is("AS") ? 2 : 1;
            if (t < item.Count && item[t].Is("TABLE"))
            {
                ctx.TableVars.Add(name); ctx.Temps.Add(name);
                r.Add("DROP TEMPORARY TABLE IF EXISTS " + Text(new N('q', name)));
                r.Add("CREATE TEMPORARY TABLE " + Text(new N('q', name)) + " " + Text(G(ColumnDefs(item[t + 1].Kids, ctx))));
                continue;
            }
            if (t < item.Count && item[t].Is("CURSOR")) throw new NotSupportedException("cursors");
            if (t < item.Count && item[t].K is 'w' or 'q') ctx.VarTypes[name] = MapType(item[t].T, t + 1 < item.Count && item[t + 1].K == 'g' ? item[t + 1] : null);
            int eq = item.FindIndex(n => n.Op("="));
            sets.Add(name + " = " + (eq < 0 ? "NULL" : Expr(item.Skip(eq + 1).ToList(), ctx)));
        }
        if (sets.Count > 0) r.Add("SET " + string.Join(", ", sets));
        return r;
    }

    /// <summary>EXEC sp_executesql N'stmt', N'@a type, ..', @a = v, ..: the statement with each parameter
    /// replaced by its value converted to the declared type.</summary>
    static List<string> ExecSql(List<N> l, Ctx ctx)
    {
        var a = Split(l.Skip(2).ToList(), n => n.Op(",")).Where(x => x.Count > 0).ToList();
        if (a[0][0].K != 's') throw new NotSupportedException("dynamic sp_executesql");
        int k = 0;
        var decls = a.Count < 2 ? [] : Split(Nest(Lex(Unquote(a[1][0])), ref k), n => n.Op(",")).Where(x => x.Count > 1).ToList();
        var subst = decls.ToDictionary(d => d[0].T, d => Raw("NULL"), StringComparer.OrdinalIgnoreCase);
        for (int j = 2; j < a.Count; j++)
        {
            var v = a[j]; string name = j - 2 < decls.Count ? decls[j - 2][0].T : "";
            if (v.Count > 2 && v[0].T.StartsWith('@') && v[1].Op("=")) { name = v[0].T; v = v.Skip(2).ToList(); }
            if (v.Count > 1 && v[^1].U is "OUTPUT" or "OUT") v = v.SkipLast(1).ToList();
            var d = decls.FirstOrDefault(x => x[0].T.Equals(name, StringComparison.OrdinalIgnoreCase));
            if (d == null) continue;
            Xf(v, ctx);
            subst[name] = Convert(d[1].T, d.Count > 2 && d[2].K == 'g' ? d[2] : null, v, null);
        }
        return Rewrite(Lex(Unquote(a[0][0])).Select(t => t.K == 'w' && subst.TryGetValue(t.T, out var x) ? x : t).ToList(), ctx);
    }

    static string Unquote(N s) => s.K == 's' ? s.T[1..^1].Replace("''", "'").Replace("\\\\", "\\") : s.T;

    static string Exec(List<N> l, Ctx ctx)
    {
        int i = 1;
        var pre = "";
        string post = "";   // EXEC @r = p: the procedure's return status (@__return, see Procedure)
        if (i + 1 < l.Count && l[i].T.StartsWith('@') && l[i + 1].Op("=")) { pre = "SET @__return = NULL; "; post = $"; SET {l[i].T} = CAST(IFNULL(@__return, 0) AS SIGNED)"; i += 2; }
        if (l[i].K == 'g' || l[i].T.StartsWith('@')) throw new NotSupportedException("dynamic EXEC");
        var name = l[i++].T;
        while (i + 1 < l.Count && l[i].Op(".")) { name = l[i + 1].T; i += 2; }
        if (name.Equals("xp_cmdshell", StringComparison.OrdinalIgnoreCase) && i < l.Count)   // the session runs the command
            return "\u0001CMDSHELL\u0001" + Expr(Split(l.Skip(i).ToList(), n => n.Op(","))[0], ctx);
        if (name.StartsWith("sp_tablecollations", StringComparison.OrdinalIgnoreCase) && i < l.Count)
        {   // SqlBulkCopy's look-up before insert bulk: a row per column, no collation named
            string t = Unquote(l[i]).Split('.')[^1].Trim('[', ']').Replace("'", "''");
            return "SELECT ORDINAL_POSITION AS colid, COLUMN_NAME AS name, CAST(NULL AS BINARY(5)) AS tds_collation, CAST(NULL AS CHAR(1)) AS collation_name "
                + $"FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = '{t}' ORDER BY ORDINAL_POSITION";
        }
        var given = Split(l.Skip(i).ToList(), n => n.Op(",")).Where(a => a.Count > 0).ToList();
        var decl = ProcParams(ctx.Db, name);
        var values = new List<string>();
        var named = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var a in given)
        {
            var v = a;
            if (v[^1].U is "OUTPUT" or "OUT") v = v.Take(v.Count - 1).ToList();
            if (v.Count > 2 && v[0].T.StartsWith('@') && v[1].Op("=")) named[v[0].T.TrimStart('@')] = Expr(v.Skip(2).ToList(), ctx);
            else values.Add(Expr(v, ctx));
        }
        if (decl != null)
        {
            values = decl.Select((d, k) => named.TryGetValue(d.Name, out var x) ? x : k < values.Count ? values[k] : "NULL").ToList();
            for (int k = 0; k < values.Count; k++)   // an OUTPUT parameter given a value takes it through a variable
                if (decl[k].Mode != "IN" && !values[k].StartsWith('@')) { pre += $"SET @__o{k} = {values[k]}; "; values[k] = "@__o" + k; }
        }
        else values.AddRange(named.Values);
        return pre + "CALL " + Text(new N('q', name)) + "(" + string.Join(", ", values) + ")" + post;
    }

    /// <summary>BACKUP DATABASE db TO DISK = path / RESTORE DATABASE db FROM DISK = path [WITH ..]: the session writes the
    /// database's tables to the file or loads them back from it (the name and path as MariaDB expressions).</summary>
    static string Disk(List<N> l, Ctx ctx)
    {
        int eq = l.FindIndex(n => n.Op("=")), with = l.FindIndex(n => n.Is("WITH"));
        if (l.Count < 6 || eq < 1 || !l[eq - 1].Is("DISK")) throw new NotSupportedException(l[0].U + " DATABASE other than TO/FROM DISK = 'file'");
        string db = l[2].T.StartsWith('@') ? l[2].T : "'" + l[2].T.Replace("'", "''") + "'";
        return "\u0001" + l[0].U + "\u0001" + db + "\u0001" + Expr(l.GetRange(eq + 1, (with < 0 ? l.Count : with) - eq - 1), ctx);
    }

    static List<string> Ddl(List<N> l, Ctx ctx)
    {
        string second = l.Count > 1 ? l[1].U ?? "" : "";
        if (second is "PROC" or "PROCEDURE") return [Procedure(l, ctx), "\u0001DDL"];
        if (l[0].Is("CREATE") && second == "TABLE")
        {
            bool temp = l[2].T.StartsWith('#');
            Names(l, ctx);
            if (temp) ctx.Temps.Add(l[2].T);
            int g = l.FindIndex(n => n.K == 'g');
            return [(temp ? "CREATE TEMPORARY TABLE " : "CREATE TABLE ") + Text(l[2]) + " " + Text(G(ColumnDefs(l[g].Kids, ctx))), "\u0001DDL"];
        }
        if (l[0].Is("ALTER") && second == "TABLE")
        {
            Names(l, ctx);
            if (l.Count > 3 && l[3].U is "CHECK" or "NOCHECK" or "ENABLE" or "DISABLE") return [];   // constraints, triggers on/off: MariaDB has no switch
            if (l.Count > 4 && l[3].Is("WITH") && l[4].U is "CHECK" or "NOCHECK") l.RemoveRange(3, 2);
            int a = l.FindIndex(2, n => n.U is "ADD" or "ALTER");
            if (a > 2 && l[a].Is("ALTER")) { l[a] = W("MODIFY"); var defs = ColumnDefs(l.Skip(a + 2).ToList(), ctx); return [Emit(l.Take(a + 2)) + " " + Emit(defs), "\u0001DDL"]; }
            if (a > 2 && !(a + 1 < l.Count && l[a + 1].U is "CONSTRAINT" or "PRIMARY" or "UNIQUE" or "FOREIGN"))
                return [Emit(l.Take(a + 1)) + " " + Text(G(ColumnDefs(l.Skip(a + 1).ToList(), ctx))), "\u0001DDL"];
            Xf(l, ctx); return [Emit(l.Where(n => !(n.U is "CLUSTERED" or "NONCLUSTERED"))), "\u0001DDL"];
        }
        if (second is "INDEX" or "UNIQUE" or "CLUSTERED" or "NONCLUSTERED")
        {
            Names(l, ctx);
            var k = l.Where(n => !(n.U is "CLUSTERED" or "NONCLUSTERED")).ToList();
            int g = k.FindIndex(n => n.K == 'g');
            return [Emit(k.Take(g + 1)), "\u0001DDL"];
        }
        Xf(l, ctx);
        return [Emit(l), "\u0001DDL"];
    }

    /// <summary>CREATE/ALTER PROCEDURE name @p type [= default] [OUTPUT], .. AS body: a MariaDB procedure whose
    /// parameters keep their names (`@p`, so they never stand for a column); the body works on user variables
    /// as batches do, set from the parameters on entry and copied back to the OUTPUT ones on leaving.
    /// RETURN n leaves with n in the session variable @__return, which the stand-in reads after each CALL as
    /// the procedure's return status (a procedure written for MariaDB gives its status the same way).</summary>
    static string Procedure(List<N> l, Ctx ctx)
    {
        int i = l.FindIndex(n => n.U is "AS" or "BEGIN");
        // no AS (e.g. MySQL's CREATE PROCEDURE p() BEGIN ..): SQL Server refuses the whole batch, nothing runs
        if (i < 0 || !l[i].Is("AS")) throw new FormatException("Incorrect syntax near '" + (l.Count > 3 ? Text(l[3]) : Text(l[^1])) + "'. CREATE PROCEDURE takes its body after AS.");
        var head = l.GetRange(2, i - 2); Names(head, ctx);
        var ps = head.Skip(1).ToList();
        if (ps.Count == 1 && ps[0].K == 'g') ps = ps[0].Kids;
        var decl = new List<string>(); var enter = new List<string>(); var leave = new List<string>();
        var body = new Ctx { Temps = new(StringComparer.OrdinalIgnoreCase), Db = ctx.Db, Params = new(), InProc = true };
        foreach (var p in Split(ps, n => n.Op(",")).Where(p => p.Count > 1))
        {
            string v = p[0].T, q = Text(new N('q', v));
            bool output = p[^1].U is "OUTPUT" or "OUT";
            int t = p[1].Is("AS") ? 2 : 1, eq = p.FindIndex(n => n.Op("="));
            decl.Add((output ? "INOUT " : "IN ") + q + " " + (body.VarTypes[v] = MapType(p[t].T, t + 1 < p.Count && p[t + 1].K == 'g' ? p[t + 1] : null)));
            enter.Add(v + " = " + (eq < 0 ? q : $"IFNULL({q}, {Expr(p.GetRange(eq + 1, p.Count - eq - 1 - (output ? 1 : 0)), ctx)})"));
            if (output) leave.Add(q + " = " + v);
        }
        var sb = new StringBuilder();
        Compounds(Statements(l.Skip(i + 1).ToList()), body, sb);
        return (l[0].Is("ALTER") ? "CREATE OR REPLACE" : "CREATE") + " PROCEDURE " + Text(head[0]) + "(" + string.Join(", ", decl) + ") BEGIN DECLARE __ret INT DEFAULT 0; "
            + (enter.Count > 0 ? "SET " + string.Join(", ", enter) + "; " : "") + "proc_body: BEGIN " + sb + "END; "
            + "SET " + string.Join(", ", leave.Append("@__return = __ret")) + "; END";
    }

    /// <summary>Column definitions of CREATE TABLE / ALTER TABLE ADD / table variables.</summary>
    static List<N> ColumnDefs(List<N> defs, Ctx ctx)
    {
        var r = new List<N>();
        foreach (var item in Split(defs, n => n.Op(",")))
        {
            if (item.Count == 0) continue;
            if (r.Count > 0) r.Add(new N('o', ","));
            Names(item, ctx);
            var o = new List<N>(); List<N> key = null;
            bool pk = item.Any(n => n.Is("PRIMARY"));
            for (int i = 0; i < item.Count; i++)
            {
                var n = item[i]; string u = n.U;
                if (i == 1 && n.K is 'w' or 'q' && !(item[0].U is "CONSTRAINT" or "PRIMARY" or "UNIQUE" or "FOREIGN" or "KEY" or "INDEX" or "CHECK"))
                {
                    var args = i + 1 < item.Count && item[i + 1].K == 'g' ? item[++i] : null;
                    o.Add(Raw(MapType(n.T, args))); continue;
                }
                if (u is "CLUSTERED" or "NONCLUSTERED" or "ROWGUIDCOL") continue;
                if (u == "COLLATE") { i++; continue; }
                if (u == "CONSTRAINT" && i > 0 && i + 2 < item.Count) { i++; continue; }   // a named constraint inside a column
                // a column's PRIMARY KEY (cols) names the table's key
                if (u == "PRIMARY" && i > 1 && item.Skip(i + 2).SkipWhile(x => x.U is "CLUSTERED" or "NONCLUSTERED").FirstOrDefault() is { K: 'g' } cols)
                { key = [new N('o', ","), W("PRIMARY"), W("KEY"), cols]; i = item.IndexOf(cols); continue; }
                if (u == "IDENTITY") { if (i + 1 < item.Count && item[i + 1].K == 'g') i++; o.Add(Raw(pk ? "AUTO_INCREMENT" : "AUTO_INCREMENT UNIQUE")); continue; }
                if (u == "WITH" && i + 1 < item.Count && item[i + 1].K == 'g') { i++; continue; }
                if (u == "ON" && i + 1 < item.Count && item[i + 1].T.Equals("PRIMARY", StringComparison.OrdinalIgnoreCase)) { i++; continue; }
                if (u == "DEFAULT" && i + 1 < item.Count)
                {
                    var d = new List<N> { item[++i] };
                    if (d[0].K == 'w' && i + 1 < item.Count && item[i + 1].K == 'g') d.Add(item[++i]);
                    Xf(d, ctx); o.Add(W("DEFAULT")); o.Add(d[0].K is 's' or 'n' or 'g' || d[0].Is("NULL") ? d[0] : G(d));
                    continue;
                }
                o.Add(n);
            }
            r.AddRange(o);
            if (key != null) r.AddRange(key);
        }
        return r;
    }

    static string MapType(string name, N args)
    {
        var a = args == null ? new List<string>() : Args(args).Select(Emit).ToList();
        string n0 = a.Count > 0 ? a[0] : null;
        bool max = n0 != null && n0.Equals("max", StringComparison.OrdinalIgnoreCase);
        int len = int.TryParse(n0, out var x) ? x : 0;
        return name.ToLowerInvariant() switch
        {
            "varchar" or "nvarchar" or "sysname" => max || len > 2000 ? "LONGTEXT" : $"VARCHAR({(len > 0 ? len : name == "sysname" ? 128 : 1)})",
            "char" or "nchar" => len > 255 ? $"VARCHAR({len})" : $"CHAR({(len > 0 ? len : 1)})",
            "text" or "ntext" or "xml" or "sql_variant" => "LONGTEXT",
            "int" or "integer" => "INT", "bigint" => "BIGINT", "smallint" => "SMALLINT", "tinyint" => "TINYINT UNSIGNED",
            "bit" => "TINYINT(1)",
            "decimal" or "numeric" => a.Count > 0 ? $"DECIMAL({string.Join(",", a)})" : "DECIMAL(18,0)",
            "money" => "DECIMAL(19,4)", "smallmoney" => "DECIMAL(10,4)",
            "float" => "DOUBLE", "real" => "FLOAT",
            "datetime" => "DATETIME(3)", "smalldatetime" => "DATETIME", "datetime2" or "datetimeoffset" => "DATETIME(6)",
            "date" => "DATE", "time" => "TIME",
            "uniqueidentifier" => "UUID",
            "varbinary" or "binary" => max || len > 8000 || len == 0 ? "LONGBLOB" : $"VARBINARY({len})",
            "image" => "LONGBLOB",
            "timestamp" or "rowversion" => "BIGINT",
            _ => name + (args != null ? Text(args) : "")
        };
    }

    // ---------------- expressions, level by level ----------------

    static void Xf(List<N> l, Ctx ctx)
    {
        Names(l, ctx);
        for (int i = 0; i < l.Count; i++)
        {
            var n = l[i];
            if (n.K == 'w' && i + 1 < l.Count && l[i + 1].K == 'g' && !n.T.StartsWith('@') && !Bound.Contains(n.U) && !IsQuery(l[i + 1]))
            {
                l[i] = Func(n, l[i + 1], ctx); l.RemoveAt(i + 1);
            }
            else if (n.K is 'g' or 'c')
            {
                Xf(n.Kids, ctx);
                // MariaDB takes no LIMIT in an IN (...) subquery, but does in a derived table
                if (n.K == 'g' && i > 0 && l[i - 1].U is "IN" or "ANY" or "ALL" or "SOME" && n.Kids.Any(k => k.K == 'r' && k.T.StartsWith("LIMIT ")))
                    n.Kids = [W("SELECT"), Raw("*"), W("FROM"), G(n.Kids), Raw("AS _in")];
            }
            else if (n.Is("LIKE") && i + 1 < l.Count && l[i + 1].K == 's' && l[i + 1].T.Contains('['))
            {
                l[i] = W("REGEXP"); l[i + 1] = new N('s', LikeRegex(Unquote(l[i + 1])));   // [..] classes: T-SQL's LIKE only
            }
            else if (n.K == 'w') l[i] = n.U switch
            {
                "@@IDENTITY" => Raw("LAST_INSERT_ID()"), "@@ROWCOUNT" => Raw("ROW_COUNT()"), "@@ERROR" => Raw("0"), "@@FETCH_STATUS" => Raw("@__fetch"),
                "@@TRANCOUNT" => Raw("0"), "@@SPID" => Raw("CONNECTION_ID()"), "@@VERSION" => Raw("VERSION()"),
                "CURRENT_TIMESTAMP" => Raw("NOW()"),
                _ => n
            };
        }
        Concat(l, ctx);
        Div(l, ctx);
        Top(l);
        ForXml(l);
        if (l.Count > 0 && l[0].Is("SELECT")) SelectList(l);
    }

    /// <summary>A T-SQL LIKE pattern as a MariaDB REGEXP literal: % and _ as .* and ., [..] kept, the rest literal.</summary>
    static string LikeRegex(string like)
    {
        var sb = new StringBuilder("^");
        for (int i = 0; i < like.Length; i++)
        {
            char c = like[i];
            if (c == '[') { int j = like.IndexOf(']', i + 1); if (j > i) { sb.Append(like, i, j - i + 1); i = j; continue; } }
            sb.Append(c switch { '%' => ".*", '_' => ".", _ => ".^$*+?(){}|\\[]".Contains(c) ? "\\" + c : c.ToString() });
        }
        return "'" + sb.Append('$').ToString().Replace("\\", "\\\\").Replace("'", "''") + "'";
    }

    static bool IsQuery(N g) => g.Kids.Count > 0 && g.Kids[0].U is "SELECT" or "WITH";

    /// <summary>Names: [x] and "x" to `x`, dbo. and db.. dropped, #temp and table variables quoted, hints dropped.</summary>
    static void Names(List<N> l, Ctx ctx)
    {
        for (int i = 0; i < l.Count; i++)
        {
            var n = l[i];
            bool dot = i + 1 < l.Count && l[i + 1].Op(".");
            if ((n.K is 'w' or 'q') && dot && n.T.Equals("dbo", StringComparison.OrdinalIgnoreCase)) { l.RemoveRange(i, 2); i--; continue; }
            if ((n.K is 'w' or 'q') && dot && i + 2 < l.Count && l[i + 2].Op(".")) { l.RemoveRange(i, 3); i--; continue; }
            if ((n.K is 'w' or 'q') && dot && n.T.ToLowerInvariant() is "master" or "tempdb" or "msdb") { l.RemoveRange(i, 2); i--; continue; }
            if ((n.K is 'w' or 'q') && dot && i + 2 < l.Count && n.T.Equals("sys", StringComparison.OrdinalIgnoreCase) && l[i + 2].T.ToLowerInvariant() is "objects" or "databases") { l[i] = new N('q', "sys_" + l[i + 2].T); l.RemoveRange(i + 1, 2); continue; }
            if ((n.K is 'w' or 'q') && dot && i + 2 < l.Count && n.T.Equals("sys", StringComparison.OrdinalIgnoreCase) && l[i + 2].T.Equals("columns", StringComparison.OrdinalIgnoreCase))
            {
                bool alias = i + 3 < l.Count && (l[i + 3].K == 'q' || l[i + 3].K == 'w' && !Bound.Contains(l[i + 3].U));
                l[i] = Raw("(SELECT id AS object_id, name, colid AS column_id FROM syscolumns)" + (alias ? "" : " AS sys_columns")); l.RemoveRange(i + 1, 2); continue;
            }
            if (n.K == 'w' && (n.T.StartsWith('#') || ctx.TableVars.Contains(n.T))) l[i] = new N('q', n.T);
            if (n.Is("WITH") && i + 1 < l.Count && l[i + 1].K == 'g' && l[i + 1].Kids.Count > 0 && Hint(l[i + 1].Kids[0])) { l.RemoveRange(i, 2); i--; continue; }
            if (n.K == 'g' && n.Kids.Count == 1 && Hint(n.Kids[0]) && i > 0 && l[i - 1].K is 'w' or 'q') { l.RemoveAt(i); i--; continue; }
            if (n.Is("COLLATE") && i + 1 < l.Count) { l.RemoveRange(i, 2); i--; continue; }
            if (n.K == 'w' && Reserved.Contains(n.U) && !(i + 1 < l.Count && l[i + 1].K == 'g')) l[i] = new N('q', n.T);
            // LIMIT: MariaDB's clause in text written for it (LIMIT n[, m]), else a name
            if (n.Is("LIMIT") && !(i + 1 < l.Count && (l[i + 1].K == 'n' || l[i + 1].T.StartsWith('@')))) l[i] = new N('q', n.T);
        }
    }

    /// <summary>Words MariaDB reserves that T-SQL code uses as plain names.</summary>
    static readonly HashSet<string> Reserved = new()
    {
        "SQL", "RANGE", "READ", "WRITE", "POSITION", "DIV", "MOD", "LOAD", "LOCK", "LONG", "MATCH", "OUT", "ROWS", "USAGE", "SIGNAL",
        "RELEASE", "GENERAL", "SLOW", "INTERVAL", "CONDITION", "CHANGE", "SHOW", "SPATIAL", "FORCE", "IGNORE", "LEADING", "TRAILING",
        "BOTH", "DUAL", "ESCAPED", "LINES", "PURGE", "RENAME", "REQUIRE", "RESTRICT", "DESCRIBE", "EXPLAIN", "DEC", "ACCESSIBLE",
        "ANALYZE", "BEFORE", "DATABASES", "DELAYED", "DISTINCTROW", "EACH", "ELSEIF", "ENCLOSED", "EXIT", "INOUT", "INFILE",
        "ITERATE", "KEYS", "LEAVE", "LINEAR", "LOOP", "MAXVALUE", "MODIFIES", "NATURAL", "OPTIMIZE", "OPTIONALLY", "OUTFILE", "READS",
        "RECURSIVE", "RETURNING", "RLIKE", "SCHEMAS", "SENSITIVE", "SEPARATOR", "SPECIFIC", "SQLEXCEPTION", "SQLSTATE", "SQLWARNING",
        "SSL", "STARTING", "STRAIGHT_JOIN", "TERMINATED", "UNDO", "UNLOCK", "XOR", "ZEROFILL", "LOCALTIME", "LOCALTIMESTAMP", "REPEAT"
    };

    static bool Hint(N n) => n.U is "NOLOCK" or "ROWLOCK" or "UPDLOCK" or "HOLDLOCK" or "READPAST" or "TABLOCK" or "TABLOCKX" or "PAGLOCK" or "XLOCK" or "READUNCOMMITTED" or "READCOMMITTED" or "NOWAIT" or "INDEX";

    static readonly Dictionary<string, string> Units = new(StringComparer.OrdinalIgnoreCase)
    {
        ["yy"] = "YEAR", ["yyyy"] = "YEAR", ["year"] = "YEAR", ["qq"] = "QUARTER", ["q"] = "QUARTER", ["quarter"] = "QUARTER",
        ["mm"] = "MONTH", ["m"] = "MONTH", ["month"] = "MONTH", ["dd"] = "DAY", ["d"] = "DAY", ["day"] = "DAY",
        ["dy"] = "DAYOFYEAR", ["y"] = "DAYOFYEAR", ["dayofyear"] = "DAYOFYEAR", ["wk"] = "WEEK", ["ww"] = "WEEK", ["week"] = "WEEK",
        ["dw"] = "WEEKDAY", ["weekday"] = "WEEKDAY", ["hh"] = "HOUR", ["hour"] = "HOUR", ["mi"] = "MINUTE", ["n"] = "MINUTE",
        ["minute"] = "MINUTE", ["ss"] = "SECOND", ["s"] = "SECOND", ["second"] = "SECOND", ["ms"] = "MILLISECOND", ["millisecond"] = "MILLISECOND"
    };

    static string Unit(List<List<N>> a) => Units.TryGetValue(a[0].Count == 1 ? a[0][0].T.Trim('\'') : "", out var u) ? u : throw new FormatException("date part " + Emit(a[0]));

    /// <summary>A function call rewritten, or null to keep the name (its arguments are then rewritten as a group).</summary>
    static N Func(N name, N g, Ctx ctx)
    {
        string f = name.U;
        if (f == "COMMON_SPLIT")
        {   // the code's table-valued split function: one row per piece, column sp
            var sa = Args(g); foreach (var x in sa) Xf(x, ctx);
            return Raw($"JSON_TABLE(CONCAT('[\"', REPLACE(REPLACE({Emit(sa[0])}, '\"', '\\\\\"'), {Emit(sa[1])}, '\",\"'), '\"]'), '$[*]' COLUMNS (sp VARCHAR(4000) PATH '$')) AS common_split");
        }
        if (f is "CONVERT" or "TRY_CONVERT")
        {
            var a = Args(g);
            var type = a[0]; var e = a[1]; Xf(e, ctx);
            return Convert(type[0].T, type.Count > 1 ? type[1] : null, e, a.Count > 2 ? Emit(a[2]) : null, Class(e, ctx));
        }
        if (f is "CAST" or "TRY_CAST")
        {
            int asAt = g.Kids.FindLastIndex(n => n.Is("AS"));
            var e = g.Kids.Take(asAt).ToList(); Xf(e, ctx);
            var t = g.Kids.Skip(asAt + 1).ToList();
            return Convert(t[0].T, t.Count > 1 ? t[1] : null, e, null);
        }
        if (f == "OBJECT_ID" && g.Kids.Count == 1 && g.Kids[0].K == 's' && g.Kids[0].T.Contains('#'))
        {
            string t = g.Kids[0].T.Trim('\''); t = t[t.IndexOf('#')..];
            return Raw(ctx.Temps.Contains(t) ? "1" : "NULL");
        }
        var args = Args(g);
        if (f is "DATEADD" or "DATEDIFF" or "DATEPART" or "DATENAME")
        {
            string u = Unit(args);
            foreach (var x in args.Skip(1))
            {
                Xf(x, ctx);
                if (x.Count == 1 && x[0].K == 's' && x[0].T == "''") x[0] = new N('s', "'1900-01-01'");   // SQL Server reads '' as that day
            }
            if (f == "DATEADD") return u == "MILLISECOND" ? Call("TIMESTAMPADD", [Raw("MICROSECOND")], [Raw("1000*(" + Emit(args[1]) + ")")], args[2]) : Call("TIMESTAMPADD", [Raw(u == "DAYOFYEAR" || u == "WEEKDAY" ? "DAY" : u)], args[1], args[2]);
            if (f == "DATEDIFF")
            {
                string a = Emit(args[1]), b = Emit(args[2]);
                return new N('r', u switch
                {
                    "DAY" or "DAYOFYEAR" or "WEEKDAY" => $"DATEDIFF({b}, {a})",
                    "YEAR" => $"(YEAR({b}) - YEAR({a}))",
                    "MONTH" => $"PERIOD_DIFF(DATE_FORMAT({b}, '%Y%m'), DATE_FORMAT({a}, '%Y%m'))",
                    "QUARTER" => $"((YEAR({b}) * 4 + QUARTER({b})) - (YEAR({a}) * 4 + QUARTER({a})))",
                    "WEEK" => $"FLOOR(DATEDIFF({b}, {a}) / 7)",
                    "MILLISECOND" => $"FLOOR(TIMESTAMPDIFF(MICROSECOND, {a}, {b}) / 1000)",
                    _ => $"TIMESTAMPDIFF({u}, {a}, {b})"
                }) { Int = true };
            }
            string d = Emit(args[1]);
            string part = u switch
            {
                "WEEKDAY" => f == "DATENAME" ? $"DAYNAME({d})" : $"DAYOFWEEK({d})",
                "MONTH" when f == "DATENAME" => $"MONTHNAME({d})",
                "MILLISECOND" => $"FLOOR(MICROSECOND({d}) / 1000)",
                _ => $"{u}({d})"
            };
            return f == "DATENAME" ? Raw(!part.Contains("NAME(") ? $"CAST({part} AS CHAR)" : part) : new N('r', part) { Int = true };
        }
        foreach (var x in args) Xf(x, ctx);
        switch (f)
        {
            case "ISNULL":
                {
                    var c = args.Select(x => Class(x, ctx)).ToList();
                    var r = Call("IFNULL", args.ToArray());
                    r.Cls = c[0] != 0 ? c[0] : c.Contains(3) ? 3 : c.Contains(2) ? 2 : c.Contains(1) ? 1 : 0;   // the first argument's type, as SQL Server gives it
                    r.Int = args.All(x => IsInt(x, ctx));
                    return r;
                }
            case "GETDATE": case "SYSDATETIME": return Raw("NOW(3)", 4);
            case "GETUTCDATE": return Raw("UTC_TIMESTAMP(3)", 4);
            case "NEWID": return Raw("UUID()");
            case "LEN": return new N('r', $"CHAR_LENGTH(RTRIM({Emit(args[0])}))") { Int = true };
            case "DATALENGTH": return new N('r', $"LENGTH({Emit(args[0])})") { Int = true };
            case "CHARINDEX":   // a start of 0 or less counts from the first character, as SQL Server takes it
                return new N('r', args.Count > 2 ? $"LOCATE({Emit(args[0])}, {Emit(args[1])}, GREATEST({Emit(args[2])}, 1))" : Emit([Call("LOCATE", args.ToArray())])) { Int = true };
            case "SUBSTRING" when args.Count == 3 && args[1] is [{ K: 'n', T: "0" }]:   // from 0: SQL Server counts the place before the first character
                return Raw($"SUBSTRING({Emit(args[0])}, 1, ({Emit(args[2])}) - 1)");
            case "STUFF": return Call("INSERT", args.ToArray());
            case "REPLICATE": return Call("REPEAT", args.ToArray());
            case "SCOPE_IDENTITY": case "IDENT_CURRENT": return Raw("LAST_INSERT_ID()");
            case "IIF": return Call("IF", args.ToArray());
            case "CHAR": case "NCHAR": return Raw("CHAR(" + Emit(args[0]) + " USING utf8mb4)");
            case "ISNUMERIC": return Raw("(" + Emit(args[0]) + " REGEXP '^[-+]?[0-9]*[.]?[0-9]+([eE][-+]?[0-9]+)?$')");
            case "STR": return Raw($"LPAD(ROUND({Emit(args[0])}, {(args.Count > 2 ? Emit(args[2]) : "0")}), {(args.Count > 1 ? Emit(args[1]) : "10")}, ' ')");
            case "DB_NAME": return Raw("DATABASE()");
            case "USER_NAME": case "SUSER_SNAME": case "SUSER_NAME": return Raw("CURRENT_USER()");
            case "SQUARE": return Raw("POW(" + Emit(args[0]) + ", 2)");
            case "CEILING": return Call("CEIL", args.ToArray());
        }
        return new N('w', name.T + "(" + string.Join(", ", args.Select(Emit)) + ")")
        {
            Cls = f is "MAX" or "MIN" && args.Count == 1 ? Class(args[0], ctx) : -1,
            Int = f is "COUNT" or "ROW_NUMBER" or "RANK" or "DENSE_RANK" or "YEAR" or "MONTH" or "DAY" or "ASCII" or "UNICODE"
                  || f is "MAX" or "MIN" or "SUM" or "ABS" && args.Count == 1 && IsInt(args[0], ctx)
        };
    }

    static readonly Dictionary<string, string> Styles = new()
    {
        ["0"] = "%b %e %Y %l:%i%p", ["100"] = "%b %e %Y %l:%i%p", ["1"] = "%m/%d/%y", ["101"] = "%m/%d/%Y", ["2"] = "%y.%m.%d", ["102"] = "%Y.%m.%d",
        ["3"] = "%d/%m/%y", ["103"] = "%d/%m/%Y", ["4"] = "%d.%m.%y", ["104"] = "%d.%m.%Y", ["5"] = "%d-%m-%y", ["105"] = "%d-%m-%Y",
        ["106"] = "%d %b %Y", ["8"] = "%H:%i:%s", ["108"] = "%H:%i:%s", ["24"] = "%H:%i:%s", ["10"] = "%m-%d-%y", ["110"] = "%m-%d-%Y",
        ["11"] = "%y/%m/%d", ["111"] = "%Y/%m/%d", ["12"] = "%y%m%d", ["112"] = "%Y%m%d", ["114"] = "%H:%i:%s:%f",
        ["20"] = "%Y-%m-%d %H:%i:%s", ["120"] = "%Y-%m-%d %H:%i:%s", ["21"] = "%Y-%m-%d %H:%i:%s.%f", ["121"] = "%Y-%m-%d %H:%i:%s.%f",
        ["23"] = "%Y-%m-%d", ["126"] = "%Y-%m-%dT%H:%i:%s.%f", ["127"] = "%Y-%m-%dT%H:%i:%s.%f"
    };

    static N Convert(string type, N targs, List<N> e, string style, int cls = 0)
    {
        var r = Convert0(type, targs, e, style, cls);
        r.Int = type.ToLowerInvariant() is "int" or "integer" or "bigint" or "smallint" or "tinyint";
        r.Cls = type.ToLowerInvariant() is "varchar" or "nvarchar" or "char" or "nchar" or "text" or "ntext" or "sysname" or "xml" or "uniqueidentifier" ? 3
            : type.ToLowerInvariant() is "datetime" or "smalldatetime" or "datetime2" or "date" ? 4 : 2;
        return r;
    }

    /// <summary>A style formats only a date (cls 4, or 0: not known, when DATE_FORMAT takes it); string or number
    /// operands (cls 1-3) convert as they are, as SQL Server ignores the style for them.</summary>
    static N Convert0(string type, N targs, List<N> e, string style, int cls)
    {
        string x = Emit(e), t = type.ToLowerInvariant();
        var a = targs == null ? new List<string>() : Args(targs).Select(Emit).ToList();
        int len = a.Count > 0 && int.TryParse(a[0], out var n) ? n : 0;
        switch (t)
        {
            case "varchar": case "nvarchar": case "char": case "nchar": case "text": case "ntext": case "sysname": case "xml":
                if (style != null && cls is 0 or 4 && Styles.TryGetValue(style, out var fmt))
                {
                    string s = $"DATE_FORMAT({x}, '{fmt}')";
                    if (style is "21" or "121" or "126" or "127") s = $"LEFT({s}, {(style is "21" or "121" ? 23 : 23)})";
                    if (cls == 0) s = $"IFNULL({s}, {x})";
                    return Raw(len > 0 ? $"LEFT({s}, {len})" : s);
                }
                return Raw(len > 0 ? $"CAST({x} AS CHAR({len}))" : $"CAST({x} AS CHAR)");
            case "int": case "integer": case "bigint": case "smallint": case "tinyint": return Raw($"CAST({x} AS SIGNED)");
            case "bit": return Raw(cls == 2 ? $"({x} <> 0)" : $"(CASE UPPER({x}) WHEN 'TRUE' THEN 1 WHEN 'FALSE' THEN 0 ELSE {x} <> 0 END)");
            case "decimal": case "numeric": return Raw($"CAST({x} AS DECIMAL({(a.Count > 0 ? string.Join(",", a) : "18,0")}))");
            case "money": case "smallmoney": return Raw($"CAST({x} AS DECIMAL(19,4))");
            case "float": case "real": return Raw($"CAST({x} AS DOUBLE)");
            case "datetime": case "smalldatetime": case "datetime2": case "datetimeoffset":
                return Raw(style is "101" or "103" or "104" or "105" or "110" && Styles.TryGetValue(style, out var f2) ? $"STR_TO_DATE({x}, '{f2}')" : $"CAST({x} AS DATETIME(3))");
            case "date": return Raw($"CAST({x} AS DATE)");
            case "time": return Raw($"CAST({x} AS TIME)");
            case "uniqueidentifier": return Raw($"CAST({x} AS CHAR(36))");
            case "varbinary": case "binary": case "image": return Raw($"CAST({x} AS BINARY)");
        }
        return Raw($"CAST({x} AS {MapType(type, targs)})");
    }

    /// <summary>TOP n moves to LIMIT n at the end of its SELECT (inside parentheses when UNION follows).</summary>
    static void Top(List<N> l)
    {
        for (int i = 0; i < l.Count; i++)
        {
            if (!(l[i].U is "SELECT" or "UPDATE" or "DELETE")) continue;
            int j = i + 1;
            if (j < l.Count && l[j].U is "DISTINCT" or "ALL") j++;
            if (j + 1 >= l.Count || !l[j].Is("TOP")) continue;
            var nNode = l[j + 1];
            string n = nNode.K == 'g' ? Emit(nNode.Kids) : Text(nNode);
            int cut = 2;
            if (j + cut < l.Count && l[j + cut].Is("PERCENT")) { cut++; n = null; }
            if (j + cut + 1 < l.Count && l[j + cut].Is("WITH") && l[j + cut + 1].Is("TIES")) cut += 2;
            l.RemoveRange(j, cut);
            int end = j;
            while (end < l.Count && !(l[end].U is "UNION" or "EXCEPT" or "INTERSECT") && !l[end].Op(";")) end++;
            if (n == null) continue;
            bool union = l.Any(x => x.U is "UNION" or "EXCEPT" or "INTERSECT");
            l.Insert(end, Raw("LIMIT " + n));
            if (union) { var part = l.GetRange(i, end + 1 - i); l.RemoveRange(i, end + 1 - i); l.Insert(i, G(part)); }
        }
    }

    /// <summary>SELECT x FROM .. FOR XML PATH('') (string aggregation) becomes GROUP_CONCAT.</summary>
    static void ForXml(List<N> l)
    {
        int f = l.FindIndex(n => n.Is("FOR"));
        if (f < 1 || f + 2 >= l.Count || !l[f + 1].Is("XML") || !l[0].Is("SELECT")) return;
        int from = l.FindIndex(n => n.Is("FROM"));
        int order = l.FindIndex(n => n.Is("ORDER"));
        var orderBy = order > 0 && order < f ? " " + Emit(l.GetRange(order, f - order)) : "";
        int end = order > 0 && order < f ? order : f;
        var item = Emit(l.GetRange(1, (from > 0 ? from : end) - 1));
        var agg = Raw($"GROUP_CONCAT({item}{orderBy} SEPARATOR '')");
        l.RemoveRange(end, l.Count - end);
        l.RemoveRange(1, (from > 0 ? from : end) - 1);
        l.Insert(1, agg);
    }

    // ---------------- + on strings ----------------

    static readonly HashSet<string> Bound = new()
    {
        "SELECT", "FROM", "WHERE", "AND", "OR", "NOT", "ON", "AS", "WHEN", "THEN", "ELSE", "END", "CASE", "IN", "IS", "LIKE", "BETWEEN",
        "ORDER", "GROUP", "BY", "HAVING", "SET", "VALUES", "INTO", "UNION", "ALL", "DISTINCT", "JOIN", "INNER", "OUTER", "CROSS",
        "EXISTS", "RETURN", "IF", "WHILE", "BEGIN", "UPDATE", "DELETE", "INSERT", "ASC", "DESC", "LIMIT", "ESCAPE", "OVER", "PARTITION",
        "WITH", "FULL", "DECLARE", "PRINT", "REGEXP", "TOP", "PERCENT", "TIES"
    };

    static readonly HashSet<string> StrFuncs = new()
    {
        "LEFT", "RIGHT", "SUBSTRING", "SUBSTR", "REPLACE", "UPPER", "LOWER", "LTRIM", "RTRIM", "TRIM", "CONCAT", "CHAR", "NCHAR",
        "REPEAT", "SPACE", "INSERT", "REVERSE", "LPAD", "RPAD", "DATE_FORMAT", "DAYNAME", "MONTHNAME", "UUID", "QUOTENAME", "FORMAT", "GROUP_CONCAT"
    };

    static readonly HashSet<string> NumFuncs = new()
    {
        "COUNT", "SUM", "AVG", "CHAR_LENGTH", "LENGTH", "LOCATE", "DATEDIFF", "YEAR", "MONTH", "DAY", "ABS", "ROUND", "FLOOR", "CEIL",
        "POWER", "POW", "SQRT", "ROW_NUMBER", "RANK", "DENSE_RANK", "ASCII", "UNICODE", "LAST_INSERT_ID", "TIMESTAMPDIFF", "PERIOD_DIFF",
        "DAYOFWEEK", "DAYOFYEAR", "QUARTER", "HOUR", "MINUTE", "SECOND", "WEEK", "SIGN", "MOD", "ROW_COUNT", "CONNECTION_ID", "RAND", "PI", "EXP", "LOG"
    };

    static void Concat(List<N> l, Ctx ctx)
    {
        int segStart = 0;
        for (int i = 0; i <= l.Count; i++)
        {
            if (i < l.Count && !IsBound(l, i)) continue;
            ConcatSegment(l, segStart, i, ctx, out int removed);
            i -= removed;
            segStart = i + 1;
        }
    }

    static bool IsBound(List<N> l, int i)
    {
        var n = l[i];
        if (n.K == 'o') return n.T is "," or "=" or "<" or ">" or "<=" or ">=" or "<>" or "!=" or ";" or ":=";
        if (n.K == 'w') return Bound.Contains(n.U) && !(n.U is "LEFT" or "RIGHT" && i + 1 < l.Count && l[i + 1].K == 'g');
        return i > 0 && l[i - 1].Is("TOP");   // TOP's count
    }

    static void ConcatSegment(List<N> l, int s, int e, Ctx ctx, out int removed)
    {
        removed = 0;
        var pluses = new List<int>();
        for (int i = s; i < e; i++) if (l[i].Op("+")) pluses.Add(i);
        if (pluses.Count == 0 || pluses[0] == s || pluses[^1] == e - 1) return;
        // a trailing alias without AS ('a' + b [Name]) is not part of the last operand
        if (e - pluses[^1] > 2 && l[e - 1].K is 'q' or 'w' && !l[e - 2].Op(".") && l[e - 2].K != 'o') e--;
        var ops = new List<List<N>>(); int from = s;
        foreach (var p in pluses) { ops.Add(l.GetRange(from, p - from)); from = p + 1; }
        ops.Add(l.GetRange(from, e - from));
        if (ops.Any(o => o.Count == 0)) return;
        var cls = ops.Select(o => Class(o, ctx)).ToList();
        bool concat = cls.Contains(3) || (!cls.Contains(2) && cls.Contains(1));
        if (!concat) return;
        var call = Raw("CONCAT(" + string.Join(", ", ops.Select(Emit)) + ")");
        l.RemoveRange(s, e - s); l.Insert(s, call);
        removed = e - s - 1;
    }

    /// <summary>3 string for sure, 2 number, 1 string column or parameter, 4 date, 0 unknown.</summary>
    static int Class(List<N> o, Ctx ctx)
    {
        if (o.Count == 1)
        {
            var n = o[0];
            if (n.Cls >= 0) return n.Cls;
            switch (n.K)
            {
                case 's': return 3;
                case 'n': return 2;
                case 'q': return ColType(n.T);
                case 'g': return n.Kids.Count > 0 && !n.Kids[0].Is("SELECT") ? Class(n.Kids, ctx) : 0;
                case 'c': return n.Kids.Where((k, i) => i > 0 && n.Kids[i - 1].U is "THEN" or "ELSE").Select(k => k.K == 's' ? 3 : k.K == 'n' ? 2 : 0).DefaultIfEmpty(0).Max();
                case 'r':
                    {
                        string f = n.T.Split('(')[0].Trim().ToUpperInvariant();
                        if (f == "CAST") return n.T.EndsWith(" AS CHAR)") || n.T.Contains(" AS CHAR(") && n.T.EndsWith("))") ? 3 : 2;
                        if (f == "IFNULL") return 0;
                        return StrFuncs.Contains(f) ? 3 : NumFuncs.Contains(f) || f.StartsWith("NOW") ? 2 : 0;
                    }
                case 'w':
                    {
                        int p = n.T.IndexOf('(');
                        if (p > 0)
                        {
                            string f = n.T[..p].ToUpperInvariant();
                            return StrFuncs.Contains(f) ? 3 : NumFuncs.Contains(f) ? 2 : 0;
                        }
                        if (n.T.StartsWith('@')) return ctx.Params != null && ctx.Params.TryGetValue(n.T.TrimStart('@'), out var isStr) ? (isStr ? 1 : 2) : 0;
                        return n.Is("NULL") ? 0 : ColType(n.T);
                    }
            }
            return 0;
        }
        if (o.Count == 3 && o[1].Op(".") && o[2].K is 'w' or 'q') return ColType(o[2].T);
        if (o.Count == 2 && o[0].Op("-") && o[1].K == 'n') return 2;
        if (o.Any(n => n.K == 'o' && n.T is "*" or "/" or "%" or "-" or "DIV")) return 2;
        return 0;
    }

    public static volatile Dictionary<string, int> ColumnTypes;

    static int ColType(string col)
    {
        var m = ColumnTypes;
        if (m == null)
        {
            m = new(StringComparer.OrdinalIgnoreCase);
            var votes = new Dictionary<string, (int s, int n, int d, int i, int all)>(StringComparer.OrdinalIgnoreCase);
            foreach (var (name, type) in Meta<(string, string)>("SELECT COLUMN_NAME, DATA_TYPE FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE()", r => (r.GetString(0), r.GetString(1))))
            {
                votes.TryGetValue(name, out var v);
                if (type is "char" or "varchar" or "text" or "tinytext" or "mediumtext" or "longtext" or "enum" or "set" or "uuid") v.s++;
                else if (type is "int" or "bigint" or "smallint" or "tinyint" or "mediumint" or "decimal" or "float" or "double" or "bit") v.n++;
                else if (type is "datetime" or "date" or "timestamp") v.d++;
                if (type is "int" or "bigint" or "smallint" or "tinyint" or "mediumint") v.i++;
                v.all++;
                votes[name] = v;
            }
            // 8 added: an integer column in every table that has it
            foreach (var (k, v) in votes) m[k] = (v.s > v.n + v.d ? 1 : v.n > v.s + v.d ? 2 : v.d > v.s + v.n ? 4 : 0) | (v.i == v.all ? 8 : 0);
            ColumnTypes = m;
        }
        return m.TryGetValue(col, out var c) ? c & 7 : 0;
    }

    static bool IntCol(string col) { ColType(col); return ColumnTypes is { } m && m.TryGetValue(col, out var c) && (c & 8) != 0; }

    // ---------------- int / int ----------------

    /// <summary>T-SQL divides two integers whole: a / b becomes a DIV b where both sides are integers as far as the
    /// rewriter can tell (literals, int columns and variables, COUNT, LEN, CHARINDEX, DATEDIFF, ..); else / stays.</summary>
    static void Div(List<N> l, Ctx ctx)
    {
        for (int i = 1; i + 1 < l.Count; i++)
        {
            if (!l[i].Op("/")) continue;
            // the left side: the operands joined by * / % before it; the right side: the next operand
            bool isInt = true;
            for (int j = i - 1; ; )
            {
                int s = j; while (s >= 2 && l[s - 1].Op(".")) s -= 2;
                isInt &= IsInt(l.GetRange(s, j - s + 1), ctx);
                if (s < 2 || !(l[s - 1].K == 'o' && l[s - 1].T is "*" or "%" or "DIV" or "/")) break;
                isInt &= !l[s - 1].Op("/"); j = s - 2;
            }
            int e = i + 1; if (l[e].K == 'o' && l[e].T is "-" or "+" && e + 1 < l.Count) e++;
            while (e + 2 < l.Count && l[e + 1].Op(".")) e += 2;
            if (isInt && IsInt(l.GetRange(i + 1, e - i), ctx)) l[i] = new N('o', "DIV");
        }
    }

    static bool IsInt(List<N> o, Ctx ctx)
    {
        if (o.Count > 1 && o[0].K == 'o' && o[0].T is "-" or "+") o = o.Skip(1).ToList();
        if (o.Count == 3 && o[1].Op(".") && o[2].K is 'w' or 'q') return IntCol(o[2].T);
        if (o.Count != 1) return false;
        var n = o[0];
        return n.K switch
        {
            'n' => n.T.All(char.IsDigit) && n.T.Length < 10,
            'r' => n.Int,
            'q' => IntCol(n.T),
            'w' => n.Int || (n.T.StartsWith('@') ? ctx.VarTypes.TryGetValue(n.T, out var t) && t is "INT" or "BIGINT" or "SMALLINT" or "TINYINT UNSIGNED" : !n.T.Contains('(') && IntCol(n.T)),
            'g' => n.Kids.Count > 0 && !IsQuery(n) && !n.Kids.Any(k => k.Op("/"))
                   && Split(n.Kids, k => k.K == 'o' && k.T is "+" or "-" or "*" or "%" or "DIV").All(p => p.Count == 0 || IsInt(p, ctx)),
            _ => false
        };
    }

    // ---------------- statement-level forms ----------------

    /// <summary>SELECT @v = x becomes @v := x; SELECT name = x becomes x AS name; a bare * after
    /// other items is qualified with the only table, or else moved first.</summary>
    static void SelectList(List<N> l)
    {
        int end = l.FindIndex(n => n.U is "FROM" or "INTO" or "WHERE" or "UNION" or "ORDER" or "GROUP");
        if (end < 0) end = l.Count;
        int i = 1;
        while (i < end && l[i].U is "DISTINCT" or "ALL") i++;
        int star = l.FindIndex(i + 1, end - i - 1 < 0 ? 0 : end - i - 1, n => n.Op("*"));
        if (star > i && l[star - 1].Op(",") && (star + 1 == end || l[star + 1].Op(",")))
        {
            int from = l.FindIndex(n => n.Is("FROM"));
            int stop = from < 0 ? -1 : l.FindIndex(from + 1, n => n.U is "WHERE" or "GROUP" or "ORDER" or "HAVING" or "UNION" or "JOIN" || n.Op(","));
            var refs = from < 0 ? [] : l.Skip(from + 1).Take((stop < 0 ? l.Count : stop) - from - 1).ToList();
            if (refs.Count > 0 && (stop < 0 || !(l[stop].Is("JOIN") || l[stop].Op(","))))
                l.InsertRange(star, [refs[^1], new N('o', ".")]);
            else { l.RemoveRange(star - 1, 2); l.InsertRange(i, [new N('o', "*"), new N('o', ",")]); }
            end = l.FindIndex(n => n.U is "FROM" or "INTO" or "WHERE" or "UNION" or "ORDER" or "GROUP"); if (end < 0) end = l.Count;
        }
        while (i < end)
        {
            int j = i; while (j < end && !l[j].Op(",")) j++;
            if (j - i > 2 && l[i + 1].Op("=") && l[i].K is 'w' or 'q')
            {
                if (l[i].T.StartsWith('@')) l[i + 1] = new N('o', ":=");
                else
                {
                    var alias = l[i]; l.RemoveRange(i, 2); j -= 2; end -= 2;
                    l.Insert(j, W("AS")); l.Insert(j + 1, alias.K == 'w' ? new N('q', alias.T) : alias); j += 2; end += 2;
                }
            }
            i = j + 1;
        }
        // a name in OVER (..) is the FROM's column, as in T-SQL, not the select list's alias of that name (MariaDB's reading)
        var aliases = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        for (int k = 2; k < end; k++) if (l[k - 1].Is("AS") && l[k].K is 'w' or 'q') aliases.Add(l[k].T);
        for (int k = 1; k + 1 < end; k++)
            if (l[k].Is("OVER") && l[k + 1].K == 'g')
            {
                var o = l[k + 1].Kids;
                for (int m = 0; m < o.Count; m++)
                    if (o[m].K is 'w' or 'q' && aliases.Contains(o[m].T) && !(m > 0 && o[m - 1].Op(".")) && !(m + 1 < o.Count && o[m + 1].Op(".")))
                        o[m] = Raw("COALESCE(" + Text(o[m]) + ")");
            }
        // only assignments: SELECT x, .. INTO @v, .. [LIMIT 1], which gives no rows back, as in T-SQL; when a variable
        // takes in its own value (SELECT @s = @s + x FROM t runs over every row) the := select goes into a derived
        // table whose rows are counted INTO @__rows, so no rows come back either
        var items = Split(l.GetRange(1, end - 1), n => n.Op(","));
        static bool Uses(N n, string v) => System.Text.RegularExpressions.Regex.IsMatch(Text(n), System.Text.RegularExpressions.Regex.Escape(v) + @"(?![\w@#$])", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        if (!items.All(it => it.Count > 2 && it[0].T.StartsWith('@') && it[1].Op(":=")) || l.Any(n => n.U is "UNION" or "INTO")) return;
        if (items.Any(it => it.Skip(2).Any(n => Uses(n, it[0].T))))
        {
            var inner = new List<N> { l[0] };
            for (int k = 0; k < items.Count; k++) inner.AddRange([.. k > 0 ? [new N('o', ",")] : new List<N>(), .. items[k], Raw("AS _v" + k)]);
            inner.AddRange(l.Skip(end));
            if (l.Any(n => n.Is("ORDER")) && !l.Any(n => n.K == 'r' && n.T.StartsWith("LIMIT "))) inner.Add(Raw("LIMIT 18446744073709551615"));   // keeps the ORDER BY
            l.Clear(); l.AddRange([W("SELECT"), Raw("COUNT(*) INTO @__rows FROM"), G(inner), Raw("AS _a")]);
        }
        else
        {
            bool limit = end < l.Count && !l.Any(n => n.K == 'r' && n.T.StartsWith("LIMIT "));
            l.RemoveRange(1, end - 1);
            l.InsertRange(1, [Raw(string.Join(", ", items.Select(it => Emit(it.Skip(2))))), Raw("INTO " + string.Join(", ", items.Select(it => it[0].T)))]);
            if (limit) l.Add(Raw("LIMIT 1"));
        }
    }

    static void UpdateFrom(List<N> l)
    {
        int set = l.FindIndex(n => n.Is("SET"));
        int from = set < 0 ? -1 : l.FindIndex(set, n => n.Is("FROM"));
        if (from < 0) return;
        int where = l.FindIndex(from, n => n.U is "WHERE" or "OPTION");
        if (where < 0) where = l.Count;
        var target = l.GetRange(1, set - 1);
        var fromList = l.GetRange(from + 1, where - from - 1);
        var sets = l.GetRange(set + 1, from - set - 1);
        string tname = target[^1].T;
        bool inFrom = fromList.Any(n => n.K is 'w' or 'q' && n.T.Equals(tname, StringComparison.OrdinalIgnoreCase));
        var r = new List<N> { W("UPDATE") };
        if (!inFrom) { r.AddRange(target); r.Add(new N('o', ",")); }
        r.AddRange(fromList); r.Add(W("SET"));
        var items = Split(sets, n => n.Op(","));
        for (int k = 0; k < items.Count; k++)
        {
            if (k > 0) r.Add(new N('o', ","));
            var it = items[k];
            if (it.Count > 1 && it[0].K is 'w' or 'q' && it[1].Op("=") && !it[0].T.StartsWith('@')) r.AddRange([new N('q', tname), new N('o', ".")]);
            r.AddRange(it);
        }
        r.AddRange(l.Skip(where));
        l.Clear(); l.AddRange(r);
    }

    static void DeleteFrom(List<N> l)
    {
        int t = l.Count > 1 && l[1].Is("FROM") ? 2 : 1;
        if (t >= l.Count) return;
        int from = l.FindIndex(t, n => n.Is("FROM"));
        if (from < 0)
        {
            if (t == 1) l.Insert(1, W("FROM"));
            return;
        }
        var target = l[from - 1];
        if (t == 2) l.RemoveAt(1);
        from = l.FindIndex(1, n => n.Is("FROM"));
        int where = l.FindIndex(from, n => n.Is("WHERE")); if (where < 0) where = l.Count;
        bool inFrom = l.Skip(from + 1).Take(where - from - 1).Any(n => n.K is 'w' or 'q' && n.T.Equals(target.T, StringComparison.OrdinalIgnoreCase));
        if (!inFrom) l.InsertRange(from + 1, [target, new N('o', ",")]);
    }

    // ---------------- catalogue look-ups (own connection) ----------------

    static MySqlConnection meta;
    static readonly object metaLock = new();

    static List<T> Meta<T>(string sql, Func<MySqlDataReader, T> row, params (string, object)[] ps)
    {
        lock (metaLock)
            for (int attempt = 0; ; attempt++)
                try
                {
                    if (meta == null || meta.State != System.Data.ConnectionState.Open) { meta = new MySqlConnection(Program.MariaDb); meta.Open(); }
                    using var c = new MySqlCommand(sql, meta);
                    foreach (var (k, v) in ps) c.Parameters.AddWithValue(k, v);
                    using var r = c.ExecuteReader();
                    var l = new List<T>();
                    while (r.Read()) l.Add(row(r));
                    return l;
                }
                catch (MySqlException) when (attempt == 0) { meta?.Dispose(); meta = null; }   // once more on a new connection (KILL ends any)
    }

    /// <summary>The tables of a database of the given TABLE_TYPE (LIKE pattern), or null when there is no such database.</summary>
    public static List<string> Tables(string schema, string type) =>
        Meta("SELECT 1 FROM information_schema.SCHEMATA WHERE SCHEMA_NAME = @d", r => 1, ("@d", schema)).Count == 0 ? null
        : Meta("SELECT TABLE_NAME FROM information_schema.TABLES WHERE TABLE_SCHEMA = @d AND TABLE_TYPE LIKE @t", r => r.GetString(0), ("@d", schema), ("@t", type));

    /// <summary>A procedure's parameters in order (name without @, IN/OUT/INOUT), or null when there is no such procedure.</summary>
    public static List<(string Name, string Mode)> ProcParams(MySqlConnection db, string proc)
    {
        var exists = Meta("SELECT 1 FROM information_schema.ROUTINES WHERE ROUTINE_SCHEMA = @d AND ROUTINE_NAME = @p AND ROUTINE_TYPE = 'PROCEDURE'", r => 1, ("@d", db.Database), ("@p", proc));
        if (exists.Count == 0) return null;
        return Meta("SELECT PARAMETER_NAME, PARAMETER_MODE FROM information_schema.PARAMETERS WHERE SPECIFIC_SCHEMA = @d AND SPECIFIC_NAME = @p AND ROUTINE_TYPE = 'PROCEDURE' ORDER BY ORDINAL_POSITION",
            r => (r.GetString(0).TrimStart('@'), r.GetString(1)), ("@d", db.Database), ("@p", proc));
    }
}
