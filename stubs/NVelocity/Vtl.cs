// Stand-in for NVelocity's template language (VTL), covering what the project's callers and its views
// use: a hand-written recursive-descent parser for template strings and a tree-walking renderer that reaches
// .NET objects by reflection. Nothing is shared between evaluations, so Evaluate is re-entrant.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using NVelocity.Context;

namespace NVelocity
{
    internal static class Vtl
    {
        internal static void Evaluate(IContext ctx, TextWriter w, string tag, string template)
        {
            if (string.IsNullOrEmpty(template)) return;
            Node.RenderAll(new Parser(template, tag).ParseTemplate(), ctx, w);
        }
    }

    internal sealed class VtlException : System.Exception
    {
        public VtlException(string msg, System.Exception inner = null) : base(msg, inner) { }
    }

    // ---------------------------------------------------------------- tree

    internal abstract class Node
    {
        public abstract void Render(IContext c, TextWriter w);
        public static void RenderAll(List<Node> nodes, IContext c, TextWriter w) { foreach (Node n in nodes) n.Render(c, w); }
    }

    internal sealed class TextNode : Node
    {
        readonly string text;
        public TextNode(string text) { this.text = text; }
        public override void Render(IContext c, TextWriter w) { w.Write(text); }
    }

    internal sealed class RefNode : Node
    {
        readonly Ref r;
        public RefNode(Ref r) { this.r = r; }
        public override void Render(IContext c, TextWriter w)
        {
            object v = r.Eval(c);
            if (v != null) w.Write(Ops.Str(v));
            else if (!r.Quiet) w.Write(r.Literal);
        }
    }

    internal sealed class SetNode : Node
    {
        readonly Ref lhs; readonly Expr rhs;
        public SetNode(Ref lhs, Expr rhs) { this.lhs = lhs; this.rhs = rhs; }
        public override void Render(IContext c, TextWriter w)
        {
            object v = rhs.Eval(c);
            if (v != null) lhs.Assign(c, v);   // a null right side leaves the left side as it was
        }
    }

    internal sealed class IfNode : Node
    {
        readonly List<Expr> conds; readonly List<List<Node>> blocks; readonly List<Node> other;
        public IfNode(List<Expr> conds, List<List<Node>> blocks, List<Node> other) { this.conds = conds; this.blocks = blocks; this.other = other; }
        public override void Render(IContext c, TextWriter w)
        {
            for (int i = 0; i < conds.Count; i++)
                if (Ops.Truth(conds[i].Eval(c))) { RenderAll(blocks[i], c, w); return; }
            if (other != null) RenderAll(other, c, w);
        }
    }

    internal sealed class ForeachNode : Node
    {
        readonly string var; readonly Expr src; readonly List<Node> body;
        public ForeachNode(string var, Expr src, List<Node> body) { this.var = var; this.src = src; this.body = body; }
        public override void Render(IContext c, TextWriter w)
        {
            IEnumerable items = Ops.Iter(src.Eval(c));
            if (items == null) return;
            string[] keys = { var, "velocityCount", "velocityHasNext" };
            bool[] had = new bool[3]; object[] old = new object[3];
            for (int i = 0; i < 3; i++) { had[i] = c.ContainsKey(keys[i]); old[i] = c.Get(keys[i]); }
            try
            {
                IEnumerator it = items.GetEnumerator();
                bool more = it.MoveNext();
                for (int count = 1; more; count++)
                {
                    object item = it.Current;
                    more = it.MoveNext();
                    c.Put(var, item); c.Put("velocityCount", count); c.Put("velocityHasNext", more);
                    RenderAll(body, c, w);
                }
            }
            finally
            {
                for (int i = 0; i < 3; i++) if (had[i]) c.Put(keys[i], old[i]); else c.Remove(keys[i]);
            }
        }
    }

    internal abstract class Expr { public abstract object Eval(IContext c); }

    internal sealed class Lit : Expr
    {
        readonly object v;
        public Lit(object v) { this.v = v; }
        public override object Eval(IContext c) { return v; }
    }

    /// <summary>A double-quoted string holding references or directives.</summary>
    internal sealed class Interp : Expr
    {
        readonly List<Node> parts;
        public Interp(List<Node> parts) { this.parts = parts; }
        public override object Eval(IContext c) { var sw = new StringWriter(); Node.RenderAll(parts, c, sw); return sw.ToString(); }
    }

    internal sealed class ListExpr : Expr
    {
        readonly List<Expr> items;
        public ListExpr(List<Expr> items) { this.items = items; }
        public override object Eval(IContext c) { var l = new ArrayList(); foreach (Expr e in items) l.Add(e.Eval(c)); return l; }
    }

    internal sealed class RangeExpr : Expr
    {
        readonly Expr from, to;
        public RangeExpr(Expr from, Expr to) { this.from = from; this.to = to; }
        public override object Eval(IContext c)
        {
            if (!Ops.TryNum(from.Eval(c), out double a) || !Ops.TryNum(to.Eval(c), out double b)) return null;
            int x = (int)a, y = (int)b, step = x <= y ? 1 : -1;
            var l = new ArrayList();
            for (int i = x; ; i += step) { l.Add(i); if (i == y) break; }
            return l;
        }
    }

    internal sealed class Unary : Expr
    {
        readonly char op; readonly Expr a;
        public Unary(char op, Expr a) { this.op = op; this.a = a; }
        public override object Eval(IContext c)
        {
            object v = a.Eval(c);
            return op == '!' ? !Ops.Truth(v) : Ops.Arith("-", 0, v);
        }
    }

    internal sealed class Binary : Expr
    {
        readonly string op; readonly Expr a, b;
        public Binary(string op, Expr a, Expr b) { this.op = op; this.a = a; this.b = b; }
        public override object Eval(IContext c)
        {
            if (op == "||") return Ops.Truth(a.Eval(c)) || Ops.Truth(b.Eval(c));
            if (op == "&&") return Ops.Truth(a.Eval(c)) && Ops.Truth(b.Eval(c));
            object x = a.Eval(c), y = b.Eval(c);
            switch (op)
            {
                case "==": return Ops.Eq(x, y);
                case "!=": return !Ops.Eq(x, y);
                case "<": return x != null && y != null && Ops.Cmp(x, y) < 0;
                case ">": return x != null && y != null && Ops.Cmp(x, y) > 0;
                case "<=": return x != null && y != null && Ops.Cmp(x, y) <= 0;
                case ">=": return x != null && y != null && Ops.Cmp(x, y) >= 0;
                default: return Ops.Arith(op, x, y);
            }
        }
    }

    internal sealed class Seg
    {
        public readonly string Name; public readonly List<Expr> Args;   // Args null: a property
        public Seg(string name, List<Expr> args) { Name = name; Args = args; }
    }

    /// <summary>$name.a.b(args)…; Literal is the text as written, rendered when the value is null.</summary>
    internal sealed class Ref : Expr
    {
        public readonly string Name; public readonly List<Seg> Segs; public readonly bool Quiet; public readonly string Literal;
        public Ref(string name, List<Seg> segs, bool quiet, string literal) { Name = name; Segs = segs; Quiet = quiet; Literal = literal; }

        public override object Eval(IContext c) { return Walk(c, Segs.Count); }

        object Walk(IContext c, int upTo)
        {
            object o = c.Get(Name);
            try
            {
                for (int i = 0; i < upTo && o != null; i++)
                {
                    Seg s = Segs[i];
                    if (s.Args == null) { o = Reflect.GetProp(o, s.Name); continue; }
                    object[] args = new object[s.Args.Count];
                    for (int j = 0; j < args.Length; j++) args[j] = s.Args[j].Eval(c);
                    o = Reflect.Call(o, s.Name, args);
                }
            }
            catch (TargetInvocationException e)
            {
                System.Exception inner = e.InnerException ?? e;
                throw new VtlException(Literal + ": " + inner.Message, inner);
            }
            return o;
        }

        public void Assign(IContext c, object v)
        {
            if (Segs.Count == 0) { c.Put(Name, v); return; }
            object target = Walk(c, Segs.Count - 1);
            if (target != null) Reflect.SetProp(target, Segs[Segs.Count - 1].Name, v);
        }
    }

    // ---------------------------------------------------------------- values

    internal static class Ops
    {
        public static string Str(object v) { return v as string ?? Convert.ToString(v); }

        public static bool Truth(object v) { return v is bool b ? b : v != null && !(v is DBNull); }

        public static bool TryNum(object v, out double d)
        {
            d = 0;
            if (v != null && Reflect.IsNum(v.GetType())) { d = Convert.ToDouble(v); return true; }
            return v is string s && double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d);
        }

        public static bool Eq(object a, object b)
        {
            if (a == null || b == null) return a == null && b == null;
            if (Reflect.IsNum(a.GetType()) && Reflect.IsNum(b.GetType())) return Convert.ToDouble(a) == Convert.ToDouble(b);
            if (a.GetType() == b.GetType()) return a.Equals(b);
            return Str(a) == Str(b);
        }

        public static int Cmp(object a, object b)
        {
            if (TryNum(a, out double x) && TryNum(b, out double y)) return x.CompareTo(y);
            if (a is IComparable ca && a.GetType() == b.GetType()) return ca.CompareTo(b);
            return string.CompareOrdinal(Str(a), Str(b));
        }

        static bool Integral(object v)
        {
            switch (Type.GetTypeCode(v.GetType()))
            {
                case TypeCode.SByte: case TypeCode.Byte: case TypeCode.Int16: case TypeCode.UInt16:
                case TypeCode.Int32: case TypeCode.UInt32: case TypeCode.Int64: return !v.GetType().IsEnum;
                default: return false;
            }
        }

        /// <summary>Arithmetic on numbers only (anything else gives null): integers stay integers.</summary>
        public static object Arith(string op, object a, object b)
        {
            if (a == null || b == null || !Reflect.IsNum(a.GetType()) || !Reflect.IsNum(b.GetType())) return null;
            if (Integral(a) && Integral(b))
            {
                long x = Convert.ToInt64(a), y = Convert.ToInt64(b), r;
                if ((op == "/" || op == "%") && y == 0) return null;
                switch (op) { case "+": r = x + y; break; case "-": r = x - y; break; case "*": r = x * y; break; case "/": r = x / y; break; default: r = x % y; break; }
                return r >= int.MinValue && r <= int.MaxValue ? (object)(int)r : r;
            }
            if ((a is decimal || Integral(a)) && (b is decimal || Integral(b)))
            {
                decimal x = Convert.ToDecimal(a), y = Convert.ToDecimal(b);
                if ((op == "/" || op == "%") && y == 0) return null;
                switch (op) { case "+": return x + y; case "-": return x - y; case "*": return x * y; case "/": return x / y; default: return x % y; }
            }
            double p = Convert.ToDouble(a), q = Convert.ToDouble(b);
            switch (op) { case "+": return p + q; case "-": return p - q; case "*": return p * q; case "/": return p / q; default: return p % q; }
        }

        /// <summary>What #foreach walks: any IEnumerable but a string; a DataTable walks its rows (as DataRowView).</summary>
        public static IEnumerable Iter(object v)
        {
            if (v == null || v is string) return null;
            if (v is IListSource ls) return ls.GetList();
            if (v is IEnumerable e) return e;
            if (v is IEnumerator en) return Walk(en);
            return null;
        }

        static IEnumerable Walk(IEnumerator en) { while (en.MoveNext()) yield return en.Current; }
    }

    internal static class Reflect
    {
        const BindingFlags Statics = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;
        static readonly ConcurrentDictionary<(Type, string, bool), MemberInfo> members = new ConcurrentDictionary<(Type, string, bool), MemberInfo>();
        static readonly ConcurrentDictionary<Type, MethodInfo[]> methods = new ConcurrentDictionary<Type, MethodInfo[]>();

        public static bool IsNum(Type t)
        {
            if (t.IsEnum) return false;
            TypeCode tc = Type.GetTypeCode(t);
            return tc >= TypeCode.SByte && tc <= TypeCode.Decimal;
        }

        /// <summary>Property or field by name, exact case first, then any case.</summary>
        static MemberInfo Find(Type t, string name, bool staticOnly)
        {
            return members.GetOrAdd((t, name, staticOnly), k =>
            {
                BindingFlags f = staticOnly ? Statics : Statics | BindingFlags.Instance;
                foreach (StringComparison sc in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
                {
                    foreach (PropertyInfo pi in t.GetProperties(f))
                        if (pi.CanRead && pi.GetIndexParameters().Length == 0 && string.Equals(pi.Name, name, sc)) return pi;
                    foreach (FieldInfo fi in t.GetFields(f))
                        if (string.Equals(fi.Name, name, sc)) return fi;
                }
                return null;
            });
        }

        static object Read(MemberInfo m, object o)
        {
            if (m is FieldInfo fi) return fi.GetValue(fi.IsStatic ? null : o);
            PropertyInfo pi = (PropertyInfo)m;
            return pi.GetValue(pi.GetGetMethod(true).IsStatic ? null : o, null);
        }

        /// <summary>$o.name: a Type's static member; a property or field; a DataRow/DataRowView column;
        /// a dictionary key; a string indexer; a Get(string) method. Null when none answers.</summary>
        public static object GetProp(object o, string name)
        {
            MemberInfo m;
            if (o is Type ty && (m = Find(ty, name, true)) != null) return Read(m, null);
            if ((m = Find(o.GetType(), name, false)) != null) return Read(m, o);
            if (o is DataRow row) return row.Table.Columns.Contains(name) ? row[name] : null;
            if (o is DataRowView rv) return rv.Row.Table.Columns.Contains(name) ? rv[name] : null;
            if (o is IDictionary d) return d.Contains(name) ? d[name] : null;
            foreach (string getter in new[] { "get_Item", "Get" })
            {
                MethodInfo mi = o.GetType().GetMethod(getter, BindingFlags.Public | BindingFlags.Instance, null, new[] { typeof(string) }, null);
                if (mi == null) continue;
                try { return mi.Invoke(o, new object[] { name }); }
                catch (TargetInvocationException) { return null; }
            }
            return null;
        }

        /// <summary>#set($o.name = v): a dictionary key, a writable property or field, or Put(string, object).</summary>
        public static void SetProp(object o, string name, object v)
        {
            if (o is IDictionary d) { d[name] = v; return; }
            foreach (StringComparison sc in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
            {
                foreach (PropertyInfo pi in o.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                    if (pi.CanWrite && pi.GetIndexParameters().Length == 0 && string.Equals(pi.Name, name, sc)) { pi.SetValue(o, Conv(v, pi.PropertyType), null); return; }
                foreach (FieldInfo fi in o.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                    if (!fi.IsInitOnly && string.Equals(fi.Name, name, sc)) { fi.SetValue(o, Conv(v, fi.FieldType)); return; }
            }
            Call(o, "Put", new object[] { name, v });
        }

        /// <summary>$o.name(args): the public method of that name and arity whose parameters fit the
        /// arguments best (exact type, then assignable, then numeric conversion, then to string).
        /// On a Type, its static methods come first. Null when none fits; "" for a void method.</summary>
        public static object Call(object o, string name, object[] args)
        {
            MethodInfo m = null;
            if (o is Type ty) m = Pick(ty, name, args, true);
            if (m == null) m = Pick(o.GetType(), name, args, false);
            if (m == null) return null;
            ParameterInfo[] ps = m.GetParameters();
            object[] conv = new object[args.Length];
            for (int i = 0; i < args.Length; i++) conv[i] = Conv(args[i], ps[i].ParameterType);
            object r = m.Invoke(m.IsStatic ? null : o, conv);
            return m.ReturnType == typeof(void) ? "" : r;
        }

        static MethodInfo Pick(Type t, string name, object[] args, bool staticOnly)
        {
            MethodInfo[] all = methods.GetOrAdd(t, k => k.GetMethods(Statics | BindingFlags.Instance));
            foreach (StringComparison sc in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
            {
                MethodInfo best = null; int bestScore = -1;
                foreach (MethodInfo m in all)
                {
                    if ((staticOnly && !m.IsStatic) || m.ContainsGenericParameters || !string.Equals(m.Name, name, sc)) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length != args.Length) continue;
                    int score = 0;
                    for (int i = 0; i < ps.Length && score >= 0; i++)
                    {
                        int s = Fit(ps[i].ParameterType, args[i]);
                        score = s < 0 ? -1 : score + s;
                    }
                    if (score > bestScore) { best = m; bestScore = score; }
                }
                if (best != null) return best;
            }
            return null;
        }

        static int Fit(Type pt, object a)
        {
            if (pt.IsByRef) return -1;
            Type u = Nullable.GetUnderlyingType(pt) ?? pt;
            if (a == null) return !pt.IsValueType || u != pt ? 2 : -1;
            Type at = a.GetType();
            if (u == at) return 4;
            if (pt.IsAssignableFrom(at)) return 3;
            if (IsNum(at) && IsNum(u)) return 2;
            if (u == typeof(string)) return 1;
            return -1;
        }

        static object Conv(object a, Type pt)
        {
            if (a == null || pt.IsInstanceOfType(a)) return a;
            Type u = Nullable.GetUnderlyingType(pt) ?? pt;
            if (u == typeof(string)) return Ops.Str(a);
            return Convert.ChangeType(a, u, CultureInfo.InvariantCulture);
        }
    }

    // ---------------------------------------------------------------- parser

    internal sealed class Parser
    {
        readonly string s, tag; int p;
        public Parser(string s, string tag) { this.s = s; this.tag = tag; }

        public List<Node> ParseTemplate()
        {
            List<Node> nodes = ParseBlock(out string term, out _);
            if (term != null) throw Error("#" + term + " without an open #if or #foreach");
            return nodes;
        }

        VtlException Error(string msg)
        {
            int line = 1, col = 1;
            for (int i = 0; i < p && i < s.Length; i++) if (s[i] == '\n') { line++; col = 1; } else col++;
            return new VtlException((tag ?? "") + ": " + msg + " at line " + line + ", column " + col);
        }

        static bool IsIdStart(char c) { return (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || c == '_'; }
        static bool IsIdChar(char c) { return IsIdStart(c) || (c >= '0' && c <= '9'); }

        string ReadId() { int st = p; while (p < s.Length && IsIdChar(s[p])) p++; return s.Substring(st, p - st); }

        static void Flush(StringBuilder text, List<Node> nodes)
        {
            if (text.Length > 0) { nodes.Add(new TextNode(text.ToString())); text.Length = 0; }
        }

        /// <summary>Nodes up to the end of input or a #else/#elseif/#end (named in term; for #elseif its
        /// condition comes back in elseif).</summary>
        List<Node> ParseBlock(out string term, out Expr elseif)
        {
            var nodes = new List<Node>(); var text = new StringBuilder();
            term = null; elseif = null;
            while (p < s.Length)
            {
                char c = s[p];
                if (c == '\\' && p + 1 < s.Length && (s[p + 1] == '$' || s[p + 1] == '#'))
                {
                    int st = ++p;   // \$ref and \#directive are written as they stand
                    if (s[p] == '$' ? TryRef() != null : DirectiveName() != null) { text.Append(s, st, p - st); continue; }
                    p = st; text.Append('\\'); continue;
                }
                if (c == '$')
                {
                    Ref r = TryRef();
                    if (r != null) { Flush(text, nodes); nodes.Add(new RefNode(r)); }
                    else { text.Append('$'); p++; }
                    continue;
                }
                if (c == '#')
                {
                    if (p + 1 < s.Length && s[p + 1] == '#')
                    {
                        int nl = s.IndexOf('\n', p);
                        p = nl < 0 ? s.Length : nl + 1;
                        continue;
                    }
                    if (p + 1 < s.Length && s[p + 1] == '*')
                    {
                        int e = s.IndexOf("*#", p + 2, StringComparison.Ordinal);
                        p = e < 0 ? s.Length : e + 2;
                        continue;
                    }
                    int ds = p;
                    string name = DirectiveName();
                    if (name == "end" || name == "else")
                    {
                        Gobble(ds, text); Flush(text, nodes); term = name; return nodes;
                    }
                    if ((name == "if" || name == "elseif" || name == "set" || name == "foreach") && OpenParen())
                    {
                        if (name == "elseif")
                        {
                            elseif = ParseParen(); Gobble(ds, text); Flush(text, nodes); term = name; return nodes;
                        }
                        if (name == "if") { Expr cond = ParseParen(); Gobble(ds, text); Flush(text, nodes); nodes.Add(ParseIf(ds, cond)); continue; }
                        p++;
                        Ws();
                        int refAt = p;
                        Ref lhs = p < s.Length && s[p] == '$' ? TryRef() : null;
                        if (lhs == null || (lhs.Segs.Count > 0 && lhs.Segs[lhs.Segs.Count - 1].Args != null) || (name == "foreach" && lhs.Segs.Count > 0))
                        { p = refAt; throw Error("#" + name + " needs a reference to assign"); }
                        Expr rhs;
                        if (name == "set") { Expect("="); rhs = ParseExpr(); }
                        else { Ws(); if (!Word("in")) throw Error("#foreach needs 'in'"); rhs = ParseExpr(); }
                        Expect(")");
                        Gobble(ds, text); Flush(text, nodes);
                        if (name == "set") { nodes.Add(new SetNode(lhs, rhs)); continue; }
                        List<Node> body = ParseBlock(out string t, out _);
                        if (t != "end") { p = ds; throw Error("#foreach without #end"); }
                        nodes.Add(new ForeachNode(lhs.Name, rhs, body));
                        continue;
                    }
                    p = ds + 1; text.Append('#'); continue;
                }
                text.Append(c); p++;
            }
            Flush(text, nodes);
            return nodes;
        }

        Node ParseIf(int ds, Expr cond)
        {
            var conds = new List<Expr> { cond }; var blocks = new List<List<Node>>();
            blocks.Add(ParseBlock(out string t, out Expr ec));
            while (t == "elseif") { conds.Add(ec); blocks.Add(ParseBlock(out t, out ec)); }
            List<Node> other = null;
            if (t == "else") other = ParseBlock(out t, out ec);
            if (t != "end") { p = ds; throw Error("#if without #end"); }
            return new IfNode(conds, blocks, other);
        }

        /// <summary>At '#': reads "name" or "{name}" and moves past it; null (position kept) if none.</summary>
        string DirectiveName()
        {
            int st = p; p++;
            bool brace = p < s.Length && s[p] == '{';
            if (brace) p++;
            int ns = p;
            while (p < s.Length && ((s[p] >= 'a' && s[p] <= 'z') || (s[p] >= 'A' && s[p] <= 'Z'))) p++;
            string name = s.Substring(ns, p - ns);
            if (name.Length == 0 || (brace && (p >= s.Length || s[p++] != '}')) || (!brace && p < s.Length && IsIdChar(s[p])))
            { p = st; return null; }
            return name;
        }

        /// <summary>A directive line holding nothing else loses its indentation and line break.</summary>
        void Gobble(int ds, StringBuilder text)
        {
            int j = ds;
            while (j > 0 && (s[j - 1] == ' ' || s[j - 1] == '\t')) j--;
            if (j > 0 && s[j - 1] != '\n') return;
            int k = p;
            while (k < s.Length && (s[k] == ' ' || s[k] == '\t')) k++;
            if (k < s.Length && s[k] == '\r') k++;
            if (k < s.Length && s[k] != '\n') return;
            if (ds - j <= text.Length) text.Length -= ds - j;
            p = k < s.Length ? k + 1 : k;
        }

        bool OpenParen()
        {
            int q = p;
            while (q < s.Length && (s[q] == ' ' || s[q] == '\t')) q++;
            if (q >= s.Length || s[q] != '(') return false;
            p = q; return true;
        }

        Expr ParseParen() { p++; Expr e = ParseExpr(); Expect(")"); return e; }

        /// <summary>At '$': $x $!x ${x} $!{x} with .prop and .method(args) steps; null (position kept) if
        /// no reference starts here. A step whose arguments do not parse ends the reference before it.</summary>
        Ref TryRef()
        {
            int st = p; p++;
            bool quiet = false, brace = false;
            if (p < s.Length && s[p] == '!') { quiet = true; p++; }
            if (p < s.Length && s[p] == '{') { brace = true; p++; }
            if (p >= s.Length || !IsIdStart(s[p])) { p = st; return null; }
            string name = ReadId();
            var segs = new List<Seg>();
            while (p + 1 < s.Length && s[p] == '.' && IsIdStart(s[p + 1]))
            {
                int save = p; p++;
                string m = ReadId();
                List<Expr> args = null;
                if (p < s.Length && s[p] == '(')
                {
                    try { args = ParseArgs(); }
                    catch (VtlException) { p = save; break; }
                }
                segs.Add(new Seg(m, args));
            }
            if (brace)
            {
                if (p < s.Length && s[p] == '}') p++;
                else { p = st; return null; }
            }
            return new Ref(name, segs, quiet, s.Substring(st, p - st));
        }

        List<Expr> ParseArgs()
        {
            var args = new List<Expr>();
            p++; Ws();
            if (p < s.Length && s[p] == ')') { p++; return args; }
            while (true)
            {
                args.Add(ParseExpr());
                Ws();
                if (p < s.Length && s[p] == ',') { p++; continue; }
                if (p < s.Length && s[p] == ')') { p++; return args; }
                throw Error("expected , or ) in arguments");
            }
        }

        void Ws() { while (p < s.Length && char.IsWhiteSpace(s[p])) p++; }

        void Expect(string tok)
        {
            Ws();
            if (string.CompareOrdinal(s, p, tok, 0, tok.Length) != 0) throw Error("expected '" + tok + "'");
            p += tok.Length;
        }

        bool Op(string tok)
        {
            Ws();
            if (string.CompareOrdinal(s, p, tok, 0, tok.Length) != 0) return false;
            p += tok.Length; return true;
        }

        bool Word(string w)
        {
            Ws();
            if (string.CompareOrdinal(s, p, w, 0, w.Length) != 0 || (p + w.Length < s.Length && IsIdChar(s[p + w.Length]))) return false;
            p += w.Length; return true;
        }

        Expr ParseExpr() { return ParseOr(); }

        Expr ParseOr()
        {
            Expr a = ParseAnd();
            while (Op("||") || Word("or")) a = new Binary("||", a, ParseAnd());
            return a;
        }

        Expr ParseAnd()
        {
            Expr a = ParseEq();
            while (Op("&&") || Word("and")) a = new Binary("&&", a, ParseEq());
            return a;
        }

        Expr ParseEq()
        {
            Expr a = ParseRel();
            while (true)
            {
                if (Op("==") || Word("eq")) a = new Binary("==", a, ParseRel());
                else if (Op("!=") || Word("ne")) a = new Binary("!=", a, ParseRel());
                else return a;
            }
        }

        Expr ParseRel()
        {
            Expr a = ParseAdd();
            while (true)
            {
                string op = Op("<=") || Word("le") ? "<=" : Op(">=") || Word("ge") ? ">=" : Op("<") || Word("lt") ? "<" : Op(">") || Word("gt") ? ">" : null;
                if (op == null) return a;
                a = new Binary(op, a, ParseAdd());
            }
        }

        Expr ParseAdd()
        {
            Expr a = ParseMul();
            while (true)
            {
                Ws();
                if (p < s.Length && (s[p] == '+' || s[p] == '-')) { string op = s[p++].ToString(); a = new Binary(op, a, ParseMul()); }
                else return a;
            }
        }

        Expr ParseMul()
        {
            Expr a = ParseUnary();
            while (true)
            {
                Ws();
                if (p < s.Length && (s[p] == '*' || s[p] == '/' || s[p] == '%')) { string op = s[p++].ToString(); a = new Binary(op, a, ParseUnary()); }
                else return a;
            }
        }

        Expr ParseUnary()
        {
            Ws();
            if (p < s.Length && s[p] == '!' && !(p + 1 < s.Length && s[p + 1] == '=')) { p++; return new Unary('!', ParseUnary()); }
            if (Word("not")) return new Unary('!', ParseUnary());
            if (p < s.Length && s[p] == '-') { p++; return new Unary('-', ParseUnary()); }
            return ParsePrimary();
        }

        Expr ParsePrimary()
        {
            Ws();
            if (p >= s.Length) throw Error("unexpected end of expression");
            char c = s[p];
            if (c == '$') { Ref r = TryRef(); if (r == null) throw Error("bad reference"); return r; }
            if (c == '"' || c == '\'') return ParseString();
            if (c == '(') return ParseParen();
            if (c == '[')
            {
                p++; Ws();
                var items = new List<Expr>();
                if (p < s.Length && s[p] == ']') { p++; return new ListExpr(items); }
                items.Add(ParseExpr());
                if (Op("..")) { Expr to = ParseExpr(); Expect("]"); return new RangeExpr(items[0], to); }
                while (Op(",")) items.Add(ParseExpr());
                Expect("]");
                return new ListExpr(items);
            }
            if (c >= '0' && c <= '9')
            {
                int st = p;
                while (p < s.Length && char.IsDigit(s[p])) p++;
                if (p + 1 < s.Length && s[p] == '.' && char.IsDigit(s[p + 1]))
                {
                    p++;
                    while (p < s.Length && char.IsDigit(s[p])) p++;
                    return new Lit(double.Parse(s.Substring(st, p - st), CultureInfo.InvariantCulture));
                }
                long n = long.Parse(s.Substring(st, p - st), CultureInfo.InvariantCulture);
                return new Lit(n >= int.MinValue && n <= int.MaxValue ? (object)(int)n : n);
            }
            if (Word("true")) return new Lit(true);
            if (Word("false")) return new Lit(false);
            throw Error("unexpected '" + c + "'");
        }

        /// <summary>'text' as written; "text" with references and directives evaluated.</summary>
        Expr ParseString()
        {
            char q = s[p++];
            var sb = new StringBuilder();
            while (p < s.Length && s[p] != q) sb.Append(s[p++]); // a backslash is no escape in VTL
            if (p >= s.Length) throw Error("unterminated string");
            p++;
            string v = sb.ToString();
            if (q == '"' && (v.IndexOf('$') >= 0 || v.IndexOf('#') >= 0)) return new Interp(new Parser(v, tag).ParseTemplate());
            return new Lit(v);
        }
    }
}
