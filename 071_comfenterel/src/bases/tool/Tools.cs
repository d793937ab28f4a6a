// Tools: Section.addSection skips the strings this rejects: null or blank.
namespace com.fenterel.bases.tool
{
	public class Tools
	{
		public static bool isValidString(string s)
		{
			return s != null && s.Trim().Length > 0;
		}
	}
}
