/*
 * Root of the XML style description: a Style element holding one Sheets element for StyleProcessor
 * to read. Without Sheets the property stays null and no styling is applied.
 */
using System.Xml.Serialization;

namespace SolraDex.Report.ExcelReport.Style
{
    /// <summary>
    /// 报表样式类
    /// </summary>
    [XmlType("Style")]
    public class ReportStyle
    {
        private SheetsStyle _sheetsStyle = null;

        public ReportStyle() { }
        public ReportStyle(SheetsStyle sheetsStyle)
        {
            _sheetsStyle = sheetsStyle;
        }

        [XmlElement("Sheets")]
        public SheetsStyle ReportSheetsStyle
        {
            get { return _sheetsStyle; }
            set { _sheetsStyle = value; }
        }
    }
}
