// XmlDocumentTable: the .lrmx form reader UploadFileAction (its only caller) uses.
// GetXmlData reads an .lrmx (XML) form and returns its values the way WordDocumentTable.ExtractTableData
// returns a Word form's: the text of each leaf element in document order, each followed by "\",\"";
// the caller puts a quote in front and trims the trailing quote and comma.
using System.Text;
using System.Xml;

namespace SolraDex.GBDataMove.Web.ImportData
{
    public class XmlDocumentTable
    {
        public string GetXmlData(string xmlPath)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(xmlPath);
            StringBuilder sb = new StringBuilder();
            foreach (XmlNode node in doc.DocumentElement.SelectNodes("//*[not(*)]"))
                sb.Append(node.InnerText.Replace("\"", "“")).Append("\",\"");
            return sb.ToString();
        }
    }
}
