// ArgumentTokenizer: splits a string at a delimiter that stands outside quotes ("..." or '...'),
// outside brackets ((), [], {}) and not after the escape '\', so values written by
// Escape.addEscAndQuote come back whole. Tokens keep their quotes and escapes (callers pass them to
// Escape.removeEscAndQuote) and are not trimmed; empty tokens count. null or "" gives no token.
namespace com.fenterel.bases.util
{
	public class ArgumentTokenizer
	{
		private readonly System.Collections.ArrayList tokens = new System.Collections.ArrayList();
		private int pos;

		public ArgumentTokenizer(string s) : this(s, ',') { }

		public ArgumentTokenizer(string s, char delim) : this(s, delim, false, false, false) { }

		/// <summary>Each flag true makes brackets, quotes or escapes plain characters.</summary>
		public ArgumentTokenizer(string s, char delim, bool ignoreBrackets, bool ignoreQuotes, bool ignoreEscape)
		{
			if (string.IsNullOrEmpty(s)) return;
			int depth = 0, start = 0;
			char quote = '\0';
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && !ignoreEscape) { i++; continue; }
				if (quote != '\0') { if (c == quote) quote = '\0'; continue; }
				if ((c == '"' || c == '\'') && !ignoreQuotes) { quote = c; continue; }
				if (c == delim && depth == 0) { tokens.Add(s.Substring(start, i - start)); start = i + 1; continue; }
				if (ignoreBrackets) continue;
				if (c == '(' || c == '[' || c == '{') depth++;
				else if ((c == ')' || c == ']' || c == '}') && depth > 0) depth--;
			}
			tokens.Add(s.Substring(start));
		}

		public bool hasMoreTokens() { return pos < tokens.Count; }
		public bool hasNext() { return hasMoreTokens(); }
		public string nextToken() { return (string) tokens[pos++]; }
		public string next() { return nextToken(); }
		/// <summary>Tokens not yet read.</summary>
		public int countTokens() { return tokens.Count - pos; }
	}
}
