/*
 * Maps one Column XML element to settings for a single sheet column, identified by its Index
 * attribute. StyleProcessor applies each flag that is set. Merge merges from MergeStartRow down to
 * the workbook's last row; AutoFit, Hidden and WrapText act on the whole column. Width is applied
 * only when it is above zero. Every default is off, so an element with only Index changes nothing.
 */
using System;

using System.Xml.Serialization;

namespace SolraDex.Report.ExcelReport.Style
{
    /// <summary>
    /// 列样式类
    /// </summary>
    [XmlType("Column")]
    public class ColumnStyle
    {
        private int _columnIndex = 0;//列索引
        private bool _merge = false;
        private int _mergeStartRow = 0;
        private bool _autoFit = false;
        private bool _hidden = false;
        private double _width = 0.0;
        private bool _wrapText = false;

        public ColumnStyle() { }

        [XmlAttribute("Index")]
        public int ColumnIndex
        {
            get { return _columnIndex; }
            set { _columnIndex = value; }
        }

        [XmlAttribute]
        public bool Merge
        {
            get { return _merge; }
            set { _merge = value; }
        }

        [XmlAttribute]
        public int MergeStartRow
        {
            get { return _mergeStartRow; }
            set { _mergeStartRow = value; }
        }

        [XmlAttribute]
        public bool AutoFit
        {
            get { return _autoFit; }
            set { _autoFit = value; }
        }

        [XmlAttribute]
        public bool Hidden
        {
            get { return _hidden; }
            set { _hidden = value; }
        }

        [XmlAttribute]
        public bool WrapText
        {
            get { return _wrapText; }
            set { _wrapText = value; }
        }

        [XmlAttribute]
        public double Width
        {
            get { return _width; }
            set { _width = value; }
        }
    }
}
