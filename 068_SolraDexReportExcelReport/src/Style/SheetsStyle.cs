/*
 * Holds sheet styles for XML serialization, each written as a Sheet element under a Sheets
 * element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SolraDex.Report.ExcelReport.Style
{
    [XmlType("Sheets")]
    public class SheetsStyle
    {
        /// <summary>
        /// 声明Sheet样式的集合
        /// </summary>
        private List<SheetStyle> _sheetStyles = null;

        /// <summary>
        /// 无参构造函数
        /// </summary>
        public SheetsStyle() 
        {
            // Starts with an empty list, so callers such as ReportConfig can add to SheetStyles
            // directly.
            _sheetStyles = new List<SheetStyle>();
        }

        /// <summary>
        /// 带参构造函数
        /// </summary>
        /// <param name="sheetStyles">Sheet样式的集合</param>
        public SheetsStyle(List<SheetStyle> sheetStyles) 
        {
            _sheetStyles = sheetStyles;
        }

        [XmlElement("Sheet")]
        public List<SheetStyle> SheetStyles
        {
            get { return _sheetStyles; }
            set { _sheetStyles = value; }
        }
    }
}
