/*
 * Maps a Row XML element to its Index attribute, the row number that a row setting refers to.
 */
using System;

using System.Xml.Serialization;

namespace SolraDex.Report.ExcelReport.Style
{
    /// <summary>
    /// 行样式类
    /// </summary>
    [XmlType("Row")]
    public class RowStyle
    {
        private int _rowIndex = 0;

        public RowStyle()
        {
        }

        [XmlAttribute("Index")]
        public int RowIndex
        {
            get { return _rowIndex; }
            set { _rowIndex = value; }
        }
    }
}
