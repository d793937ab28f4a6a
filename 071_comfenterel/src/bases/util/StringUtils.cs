// StringUtils: plain text replacement of every occurrence.
namespace com.fenterel.bases.util
{
	public class StringUtils
	{
		public static string replace(string s, string find, string with)
		{
			if (s == null || string.IsNullOrEmpty(find)) return s;
			return s.Replace(find, with ?? "");
		}
	}
}
