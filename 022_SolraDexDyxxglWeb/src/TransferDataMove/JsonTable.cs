/*
 * Turns DataRow sets into the paged JSON text that GetFileData and GetTransferOutData put in
 * jsondata. Every overload ends in GetJsonTable over a DataRow array. That method reports the full
 * row count as totalRecords and writes only the requested page under Row, with each value as a
 * quoted string.
 */
using System;
using Aspose.Cells;
using System.Data;
using System.Text;
using SolraDex.DataMove.Data;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Util;
using SolraDex.Dyxxgl.Data;
using System.Collections;
using DataSource = SolraDex.Dyxxgl.Data.DataSource;

namespace SolraDex.Dyxxgl.Web.TransferDataMove
{
    class JsonTable
    {

        /// 根据指定SQL语句返回DataSet拼成的JSON格式字符串
        public string GetTableJson(string sql, string start, string limit)
        {
            DataTable Source = DataSource.ExecuteQuery(sql);
            return GetJsonTable(Source, null, false, int.Parse(start), int.Parse(limit));
        }

        /// 根据指定的Columns个数返回DataSet拼成的JSON格式字符串
        ///参数：datarows,Columns,DisplayFlag(true:显示;false:不显示)
        public string GetJsonTable(DataRow[] datarows, string[] Columns, bool DisplayFlag, int start, int limit)
        {
            // limit becomes the end index, one past the last row. For example, start 20 and limit
            // 20 give rows 20 to 39, cut to 20 to 29 when only 30 rows exist below.
            limit = start + limit;
            if (datarows.Length > 0)
            {
                DataTable table = datarows[0].Table;
                // With no Columns, every column name is used. The array, given or built, is
                // uppercased in place, so a caller's array is changed.
                if (Columns == null)
                {
                    Columns = new string[table.Columns.Count];
                    for (int i = 0; i < table.Columns.Count; i++)
                    {
                        Columns[i] = table.Columns[i].ColumnName;
                    }

                }

                for (int i = 0; i < Columns.Length; i++)
                {
                    Columns[i] = Columns[i].ToUpper();
                }
                ArrayList arr = new ArrayList(Columns);
                StringBuilder jsonBuilder = new StringBuilder();
                jsonBuilder.Append("{totalRecords:");
                jsonBuilder.Append(datarows.Length.ToString() + ",");
                jsonBuilder.Append("Row:[");
                if (datarows.Length < limit) limit = datarows.Length;
                for (int i = start; i < limit; i++)
                {
                    DataRow row = datarows[i];
                    jsonBuilder.Append("{");
                    for (int k = 0; k < table.Columns.Count; k++)
                    {
                        string colName = table.Columns[k].ColumnName;
                        // Columns filters only when DisplayFlag is true; with false, every column
                        // is written.
                        if (!arr.Contains(colName.ToUpper()) && DisplayFlag) { continue; }
                        string str = table.Columns[k].DataType.Name;
                        // Int32, Int16 and Decimal values are written without escaping, Booleans
                        // as lower-case true or false, and nulls in these types as empty strings.
                        if (str == "Int32" || str == "Int16" || str == "Decimal")
                        {
                            jsonBuilder.AppendFormat("\"{0}\":\"{1}\"", colName, row.IsNull(colName) ? "" : row[colName]);
                        }
                        else if (str == "Boolean")
                        {
                            jsonBuilder.AppendFormat("\"{0}\":\"{1}\"", colName, (row.IsNull(colName) ? "" : row[colName].ToString().ToLower()));
                        }
                        else
                        {
                            // All other types go through EscapeJson, where a DBNull becomes an
                            // empty string.
                            jsonBuilder.AppendFormat("\"{0}\":\"{1}\"", colName, EscapeJson(row[colName]));
                        }
                        if (k < table.Columns.Count - 1)
                            jsonBuilder.Append(",");
                    }
                    jsonBuilder.Append("}");
                    if (i < limit - 1)
                        jsonBuilder.Append(",");
                }
                jsonBuilder.Append("]");
                jsonBuilder.Append("}");
                return jsonBuilder.ToString();
            }
            // No rows gives a zero total and an empty Row list.
            return "{totalRecords:0,Row:[]}";
        }

        /// 根据指定的Columns个数返回DataSet拼成的JSON格式字符串
        ///参数：table,Columns,DisplayFlag(true:显示;false:不显示)
        public string GetJsonTable(DataTable table, string[] Columns, bool DisplayFlag, int start, int limit)
        {
            // Select with an empty filter returns all rows of the table.
            return GetJsonTable(table.Select(""), Columns, DisplayFlag, start, limit);
        }

        private static string EscapeJson(object value)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in Convert.ToString(value))
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ') sb.AppendFormat("\\u{0:x4}", (int)c);
                        else sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }
    }
}
