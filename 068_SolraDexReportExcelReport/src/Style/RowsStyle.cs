/*
 * Describes row styling for a sheet in XML form: RowStyle entries written as Row elements under
 * Rows, plus AutoFit and AutoFitStartRow attributes. ReportConfig turns AutoFit on for the single
 * sheet it builds from SQL or a DataTable.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SolraDex.Report.ExcelReport.Style
{
    [XmlType("Rows")]
    public class RowsStyle
    {
        /// <summary>
        /// 存储多行样式
        /// </summary>
        private List<RowStyle> _rowStyles = null;

        /// <summary>
        /// 是否自动调整
        /// </summary>
        private bool _autoFit = false;

        /// <summary>
        /// 自动调整开始行
        /// </summary>
        private int _autoFitStartRow = 0;

        /// <summary>
        /// 无参构造 函数
        /// </summary>
        public RowsStyle() 
        {
            _rowStyles = new List<RowStyle>();
        }

        /// <summary>
        /// 带参构造函数
        /// </summary>
        /// <param name="columnStyles">多行样式列表</param>
        public RowsStyle(List<RowStyle> columnStyles)
        {
            // The caller's list is kept as given, so passing null leaves RowStyles null.
            _rowStyles = columnStyles;
        }

        [XmlElement("Row")]
        public List<RowStyle> RowStyles
        {
            get { return _rowStyles; }
            set { _rowStyles = value; }
        }

        /// <summary>
        /// 是否自动调整
        /// </summary>
        [XmlAttribute]
        public bool AutoFit
        {
            get { return _autoFit; }
            set { _autoFit = value; }
        }

        /// <summary>
        /// 自动调整开始行
        /// </summary>
        [XmlAttribute]
        public int AutoFitStartRow
        {
            get { return _autoFitStartRow; }
            set { _autoFitStartRow = value; }
        }
    }
}
