// Escape: addEscAndQuote puts the escape character before itself, before '"' and before each given
// special character, then (when asked) wraps the text in double quotes; removeEscAndQuote undoes it:
// strips one pair of enclosing quotes ("..." or '...') and drops each escape character, keeping the
// character after it.
namespace com.fenterel.bases.util
{
	public class Escape
	{
		public static string addEscAndQuote(string s) { return addEscAndQuote(s, true, "", '\\'); }

		public static string addEscAndQuote(string s, bool quote) { return addEscAndQuote(s, quote, "", '\\'); }

		public static string addEscAndQuote(string s, bool quote, char esc) { return addEscAndQuote(s, quote, "", esc); }

		public static string addEscAndQuote(string s, bool quote, string specials, char esc)
		{
			if (s == null) return null;
			System.Text.StringBuilder sb = new System.Text.StringBuilder(s.Length + 8);
			if (quote) sb.Append('"');
			foreach (char c in s)
			{
				if (c == esc || c == '"' || specials.IndexOf(c) >= 0) sb.Append(esc);
				sb.Append(c);
			}
			if (quote) sb.Append('"');
			return sb.ToString();
		}

		public static string removeEscAndQuote(string s) { return removeEscAndQuote(s, '\\'); }

		public static string removeEscAndQuote(string s, char esc)
		{
			if (s == null) return null;
			if (s.Length >= 2 && (s[0] == '"' || s[0] == '\'') && s[s.Length - 1] == s[0])
				s = s.Substring(1, s.Length - 2);
			System.Text.StringBuilder sb = new System.Text.StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == esc && i + 1 < s.Length) i++;
				sb.Append(s[i]);
			}
			return sb.ToString();
		}
	}
}
