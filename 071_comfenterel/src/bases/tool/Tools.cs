// Missing from the folder; written from its caller Section.addSection, which skips the strings
// this rejects: null or blank.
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
