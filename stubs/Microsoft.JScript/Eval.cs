// Stand-in for Microsoft.JScript.Eval.JScriptEvaluate (JScript .NET's eval), as 006's
// Evaluator calls it; its callers pass arithmetic over numbers built by string concatenation ("12*100",
// "3+-2", "(1.5+2)/1E-05"). It evaluates JScript's numeric expression grammar: number literals
// (decimal point, exponent), unary + and -, * / %, binary + and -, parentheses. The result is a
// double, as JScript numbers are. Anything else raises JScriptException, as a JScript syntax error does.
using System;
using System.Globalization;
using Microsoft.JScript.Vsa;

namespace Microsoft.JScript
{
    public class JScriptException : Exception
    {
        public JScriptException(string message) : base(message) { }
    }

    public class Eval
    {
        public static object JScriptEvaluate(object source, VsaEngine engine)
        {
            string s = Convert.ToString(source, CultureInfo.InvariantCulture);
            int pos = 0;
            double v = Additive(s, ref pos);
            Skip(s, ref pos);
            if (pos != s.Length)
                throw new JScriptException("Syntax error at " + pos + ": " + s);
            return v;
        }

        private static void Skip(string s, ref int pos)
        {
            while (pos < s.Length && char.IsWhiteSpace(s[pos])) pos++;
        }

        private static double Additive(string s, ref int pos)
        {
            double v = Multiplicative(s, ref pos);
            while (true)
            {
                Skip(s, ref pos);
                if (pos >= s.Length || (s[pos] != '+' && s[pos] != '-')) return v;
                char op = s[pos++];
                double r = Multiplicative(s, ref pos);
                v = op == '+' ? v + r : v - r;
            }
        }

        private static double Multiplicative(string s, ref int pos)
        {
            double v = Unary(s, ref pos);
            while (true)
            {
                Skip(s, ref pos);
                if (pos >= s.Length || (s[pos] != '*' && s[pos] != '/' && s[pos] != '%')) return v;
                char op = s[pos++];
                double r = Unary(s, ref pos);
                v = op == '*' ? v * r : op == '/' ? v / r : v % r;
            }
        }

        private static double Unary(string s, ref int pos)
        {
            Skip(s, ref pos);
            if (pos < s.Length && s[pos] == '-') { pos++; return -Unary(s, ref pos); }
            if (pos < s.Length && s[pos] == '+') { pos++; return Unary(s, ref pos); }
            if (pos < s.Length && s[pos] == '(')
            {
                pos++;
                double v = Additive(s, ref pos);
                Skip(s, ref pos);
                if (pos >= s.Length || s[pos] != ')') throw new JScriptException("Expected ')': " + s);
                pos++;
                return v;
            }
            int start = pos;
            while (pos < s.Length && char.IsDigit(s[pos])) pos++;
            if (pos < s.Length && s[pos] == '.') { pos++; while (pos < s.Length && char.IsDigit(s[pos])) pos++; }
            if (pos == start || (pos == start + 1 && s[start] == '.'))
                throw new JScriptException("Syntax error at " + start + ": " + s);
            if (pos < s.Length && (s[pos] == 'e' || s[pos] == 'E'))
            {
                int e = pos + 1;
                if (e < s.Length && (s[e] == '+' || s[e] == '-')) e++;
                if (e < s.Length && char.IsDigit(s[e]))
                {
                    pos = e;
                    while (pos < s.Length && char.IsDigit(s[pos])) pos++;
                }
            }
            return double.Parse(s.Substring(start, pos - start), NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
