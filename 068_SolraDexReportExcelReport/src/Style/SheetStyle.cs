/*
 * Maps a Sheet XML element to settings for one worksheet, found by its Index attribute. Title is
 * used as the sheet name, and the Columns and Rows elements are optional. StyleProcessor renames
 * the sheet only when Title is not the empty string, then applies the column settings and the row
 * settings, skipping either one when it is null.
 */
using System;

using System.Xml.Serialization;

namespace SolraDex.Report.ExcelReport.Style
{
    /// <summary>
    /// 工作表样式
    /// </summary>
    [XmlType("Sheet")]
    public class SheetStyle
    {
        private int _sheetIndex = 0;
        /// <summary>
        /// The default "" leaves the sheet name unchanged.
        /// </summary>
        private string _title = "";

        private ColumnsStyle _columnsStyle = null;
        private RowsStyle _rowsStyle = null;

        public SheetStyle() { }
        public SheetStyle(int sheetIndex, string title, ColumnsStyle columnsStyle, RowsStyle rowsStyle)
        {
            _sheetIndex = sheetIndex;
            _title = title;
            _columnsStyle = columnsStyle;
            _rowsStyle = rowsStyle;
        }

        [XmlAttribute("Index")]
        public int SheetIndex
        {
            get { return _sheetIndex; }
            set { _sheetIndex = value; }
        }

        [XmlAttribute]
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        [XmlElement("Columns")]
        public ColumnsStyle ColumnsStyle
        {
            get { return _columnsStyle; }
            set { _columnsStyle = value; }
        }

        [XmlElement("Rows")]
        public RowsStyle RowsStyle
        {
            get { return _rowsStyle; }
            set { _rowsStyle = value; }
        }
    }
}
