/*
 * Maps a Columns XML element: a list of per-column Column entries plus four comma-separated
 * attribute lists, each applying one setting to many columns. The Get methods parse these lists on
 * every call and return empty results for null or empty text. StyleProcessor applies the lists
 * before the per-column entries. Entries must be plain numbers; a non-numeric entry makes
 * int.Parse or double.Parse throw.
 */
using System;
using System.Collections.Generic;

using System.Xml.Serialization;

namespace SolraDex.Report.ExcelReport.Style
{
    /// <summary>
    /// 列集样式类
    /// </summary>
    [XmlType("Columns")]
    public class ColumnsStyle
    {
        private List<ColumnStyle> _columnStyles = null;

        private string _autoFitColumns = null;
        private string _hiddenColumns = null;
        private string _columnsWidth = null;
        private string _wrapTextColumns = null;

        public ColumnsStyle()
        {
            // Starts with an empty list, so a style built without Column entries has an empty,
            // non-null ColumnStyles.
            _columnStyles = new List<ColumnStyle>();
        }
        public ColumnsStyle(List<ColumnStyle> columnStyles)
        {
            // Keeps the caller's list as given; a null list is stored as null.
            _columnStyles = columnStyles;
        }

        [XmlElement("Column")]
        public List<ColumnStyle> ColumnStyles
        {
            get { return _columnStyles; }
            set { _columnStyles = value; }
        }

        [XmlAttribute]
        public string AutoFitColumns
        {
            get { return _autoFitColumns; }
            set { _autoFitColumns = value; }
        }

        [XmlAttribute]
        public string HiddenColumns
        {
            get { return _hiddenColumns; }
            set { _hiddenColumns = value; }
        }

        [XmlAttribute]
        public string ColumnsWidth
        {
            get { return _columnsWidth; }
            set { _columnsWidth = value; }
        }

        [XmlAttribute]
        public string WrapTextColumns
        {
            get { return _wrapTextColumns; }
            set { _wrapTextColumns = value; }
        }

        public  List<int> GetAutoFitColumns()
        {
            List<int> ret = new List<int>();

            if (!string.IsNullOrEmpty(AutoFitColumns))
            {
                // For example, "0,3,5" gives [0, 3, 5]; empty entries from doubled commas are
                // skipped and duplicates are kept.
                string[] columns = AutoFitColumns.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string column in columns)
                {
                    ret.Add(int.Parse(column));
                }
            }

            return ret;
        }

        public  List<int> GetHiddenColumns()
        {
            List<int> ret = new List<int>();

            if (!string.IsNullOrEmpty(HiddenColumns))
            {
                string[] columns = HiddenColumns.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string column in columns)
                {
                    ret.Add(int.Parse(column));
                }
            }

            return ret;
        }

        /// <summary>
        /// Widths are matched by position, not by column number: "12,20.5" gives {0: 12, 1: 20.5},
        /// so the first listed width always goes to column 0. Parsing follows the current culture's
        /// decimal separator.
        /// </summary>
        public  Dictionary<int, double> GetColulmnsWidth()
        {
            Dictionary<int, double> ret = new Dictionary<int, double>();

            if (!string.IsNullOrEmpty(ColumnsWidth))
            {
                string[] columns = ColumnsWidth.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < columns.Length; i++)
                {
                    ret.Add(i, double.Parse(columns[i]));
                }
            }

            return ret;
        }

        /// <summary>
        /// Parses WrapTextColumns the same way, as column numbers separated by commas.
        /// </summary>
        public  List<int> GetWrapTextColulmns()
        {
            List<int> ret = new List<int>();

            if (!string.IsNullOrEmpty(WrapTextColumns))
            {
                string[] columns = WrapTextColumns.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string column in columns)
                {
                    ret.Add(int.Parse(column));
                }
            }

            return ret;
        }
    }
}
