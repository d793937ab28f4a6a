/*
 * Two helpers that find the first element with a given tag name under a parent element, one
 * returning its text and one the element itself.
 */
using System.Xml;

namespace SolraDex.Query.Web.Controller
{
    public class XmlCommon
    {
        /// <summary>
        /// 获取父节点下的单个文本
        /// </summary>
        /// <param name="pnode"></param>
        /// <param name="tagname"></param>
        /// <returns></returns>
        public static string GetSingleElementText(XmlElement pnode, string tagname)
        {
            // GetElementsByTagName searches all descendants in document order, not only direct
            // children, so the first match may be nested deeper; no match gives "".
            XmlNodeList tagnodes = pnode.GetElementsByTagName(tagname);
            if (tagnodes.Count > 0)
            {
                return tagnodes[0].InnerText;
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// 获取单个节点element
        /// </summary>
        /// <param name="pnode"></param>
        /// <param name="tagname"></param>
        /// <returns></returns>
        public static XmlElement GetSingleElement(XmlElement pnode, string tagname)
        {
            // Same descendant search; no match returns null, so callers must check before use.
            XmlNodeList tagnodes = pnode.GetElementsByTagName(tagname);
            if (tagnodes.Count > 0)
            {
                return (XmlElement)tagnodes[0];
            }
            else
            {
                return null;
            }
        }
    }
}
