using System.IO;
using System.Text;
using System.Xml;

namespace SolraDex.Framework.IO
{
    /// <summary>
    /// XML 文本辅助：Logger 写 log.config 前用它把拼好的 XML 排版。
    /// </summary>
    public static class XML
    {
        /// <summary>
        /// 把一段 XML 文本按缩进重新排版
        /// </summary>
        public static string XmlFormate(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            StringBuilder sb = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings { Indent = true, OmitXmlDeclaration = xml.TrimStart().StartsWith("<?") == false };
            using (XmlWriter writer = XmlWriter.Create(new StringWriter(sb), settings))
            {
                doc.Save(writer);
            }
            return sb.ToString();
        }
    }
}
