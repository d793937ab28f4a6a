/*
 * Extension methods that page a DataTable, reduce it to distinct value combinations, and convert
 * its rows to a List<T> or a JSON-like string. ToExcel hands the whole table to a spreadsheet
 * helper that creates, fills and saves a file at the given path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using SolraDex.Framework.Collections;
using SolraDex.Framework.Office.Excel;

namespace SolraDex.Framework.Data
{
    public static class DataTableExtension
    {
        #region 分页
        /// <summary>
        /// 取得指定页面数据
        /// </summary>
        /// <param name="p_dtToPaging"></param>
        /// <param name="pageSize">页面数量</param>
        /// <param name="pageIndex">页码</param>
        /// <returns></returns>
        public static DataTable Get(this DataTable p_dtToPaging, int pageSize,
                                      int pageIndex)
        {
            DataTable dt = p_dtToPaging.Clone();
            // Pages start at 1. With pageSize 10 and pageIndex 3 on 25 rows, rows 20 to 24 are
            // copied, because rowend is capped at the row count. A page past the end gives an
            // empty table with the same columns.
            int rowbegin = (pageIndex - 1) * pageSize;
            int rowend = Math.Min(pageIndex * pageSize, p_dtToPaging.Rows.Count);
            for (int i = rowbegin; i < rowend; i++)
            {
                dt.ImportRow(p_dtToPaging.Rows[i]);
            }
            return dt;
        }
        #endregion

        #region GroupBy
        /// <summary>
        /// 分组
        /// </summary>
        /// <param name="p_dtToFilter"></param>
        /// <param name="fileds">要根据哪些列进行分组</param>
        /// <returns></returns>
        public static DataTable Distinct(this DataTable p_dtToFilter, string[] fileds)
        {
            // ToTable with true keeps only the named columns and one row per distinct combination
            // of their values. It reads through DefaultView, so any filter or sort set on that
            // view applies.
            DataTable dt = p_dtToFilter.DefaultView.ToTable(true, fileds);    //不重复
            return dt;
        }
        #endregion

        #region DataTable转List<T>
        static public List<T> ToList<T>(this DataTable p_dtToConvert)
        {
            if (null == p_dtToConvert)
            {
                return null;
            }
            // Rows are gathered into a List<DataRow> for CollectionUtil.ConvertTo<T>. A null table
            // returns null rather than an empty list.
            List<DataRow> rows = new List<DataRow>();
            foreach (DataRow row in p_dtToConvert.Rows)
            {
                rows.Add(row);
            }
            return CollectionUtil.ConvertTo<T>(rows);
        }
        #endregion

        #region 转换为JSON
        public static string ToJson(this DataTable p_dtToConvert)
        {
            StringBuilder l_sbJson = new StringBuilder();

            foreach (DataRow l_rowRecord in p_dtToConvert.Rows)
            {
                l_sbJson.Append("{");
                foreach (DataColumn col in p_dtToConvert.Columns)
                {
                    // A row with columns A and B becomes {A:"1",B:"2"}. The comma after the last
                    // column is cut below, and the one after the last row is cut after the loop,
                    // so rows join as {..},{..} with no enclosing brackets.
                    l_sbJson.AppendFormat("{0}:\"{1}\",", col.ColumnName, l_rowRecord[col.ColumnName]);
                }
                l_sbJson.Remove(l_sbJson.ToString().Length - 1, 1);
                l_sbJson.Append("},");
            }

            if (l_sbJson.Length > 0)
            {
                l_sbJson.Remove(l_sbJson.ToString().Length - 1, 1);
            }

            return l_sbJson.ToString();
        }
        #endregion

        #region 转换为Excel
        public static void ToExcel(this DataTable p_dtToConvert, string path)
        {
            AsposeCells cells = new AsposeCells();
            cells.Create(path);
            if (p_dtToConvert.TableName != "")
            {
                cells.SetSheetName(p_dtToConvert.TableName);
            }
            cells.setCellsValue(0, 0,p_dtToConvert, true);
            cells.Save(path);
        }
        #endregion
    }
}
