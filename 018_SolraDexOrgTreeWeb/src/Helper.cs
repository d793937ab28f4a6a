/*
 * Reads the level, id, desc, parentid and type attributes of a tree XML element.
 * XmlElement.GetAttribute yields an empty string for a missing attribute, so GetLevel then throws
 * FormatException from int.Parse.
 */
using System.Xml;
namespace SolraDex.OrgTree.Web
{
	/// <summary>
	/// Summary description for Helper.
	/// </summary>
	public class Helper
	{
		public int ParseInt(string val)
		{
			return int.Parse(val);
		}

		public int GetLevel(XmlElement ele)
		{
			return int.Parse(ele.GetAttribute("level"));					
		}
		public string GetTempID(XmlElement ele)
		{
			return ele.GetAttribute("id")+"";					
		}
		public string GetDesc(XmlElement ele)
		{
			return ele.GetAttribute("desc")+"";					
		}
		public string GetParentID(XmlElement ele)
		{
			return ele.GetAttribute("parentid")+"";					
		}
		public string GetType(XmlElement ele)
		{
			return ele.GetAttribute("type")+"";					
		}
	}
}
