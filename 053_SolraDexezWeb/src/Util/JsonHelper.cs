/*
 * Serialises objects to JSON strings with JavaScriptSerializer and builds the output for ADO.NET
 * tables by hand. The ToJson extension checks the runtime type: a DataTable or DataRowCollection
 * is written row by row, and anything else goes straight to the serializer. The table writers call
 * ToJson again for every column name and cell, so each name becomes a quoted JSON string and each
 * value follows the same rules, including nested tables.
 */
using System.Text;
using System.Web.Script.Serialization;
using System.Web;
using System.Web.SessionState;
using System.Data;

namespace SolraDex.ezWeb.Util
{
    /// <summary> JSON帮助类
    /// </summary>
    public static class JsonHelper
    {
        /// <summary>  将对象序列化为JSON格式
        /// 
        /// </summary>
        /// <param name="obj">要序列化的对象
        /// </param>
        /// <returns> json string
        /// </returns>
        private static string _ToJson(object obj)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            return serializer.Serialize(obj);
        }

        /// <summary>
        /// Works like the one-argument form but sets RecursionLimit, the nesting depth past which
        /// the serializer throws instead of writing deeper objects.
        /// </summary>
        private static string _ToJson(object obj, int recursionDepth)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            serializer.RecursionLimit = recursionDepth;
            return serializer.Serialize(obj);
        }

        /// <summary>
        /// 将对象转换为Json格式
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public static string ToJson(this object o)
        {
            // As an extension on object it can be called on any value, and null fails both type
            // tests and reaches the serializer.
            if (o is DataTable)
            {
                return ToJson4DataTable((DataTable)o);
            }
            else if (o is DataRowCollection)
            {
                return ToJson4DataRowCollection((DataRowCollection)o);
            }
            else
                return _ToJson(o);
        }
        /// <summary>
        /// DataTable转换为Json格式
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        private static string ToJson4DataTable(DataTable dt)
        {
            StringBuilder  jsonBuilder = new StringBuilder();
            // The Rows key is written without quotes. A table with columns Id and Name and one row
            // 1, a gives {Rows:[{"Id":1,"Name":"a"}]}, and an empty table gives {Rows:[]}.
            jsonBuilder.Append("{Rows:[");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // A comma goes before every row except the first, and the same is done between
                // columns, so no trailing comma is written.
                if (i > 0)
                {
                    jsonBuilder.Append(",");
                }
                jsonBuilder.Append("{");
                for (int j = 0; j <dt.Columns.Count; j++)
                {
                    DataColumn column = dt.Columns[j];
                    if (j > 0)
                    {
                        jsonBuilder.Append(",");
                    }
                    string strCol = column.ColumnName.ToJson();
                    jsonBuilder.Append(strCol);
                    jsonBuilder.Append(":");
                    string strRow = dt.Rows[i][column].ToJson();
                    jsonBuilder.Append(strRow);
                }
                jsonBuilder.Append("}");
            }
            jsonBuilder.Append("]}");
            return jsonBuilder.ToString();
        }

        /// <summary>
        /// DataRowCollection转换为Json格式
        /// </summary>
        /// <param name="drc"></param>
        /// <returns></returns>
        private static string ToJson4DataRowCollection(DataRowCollection  drc)
        {
            StringBuilder jsonBuilder = new StringBuilder();
            // Unlike the DataTable form, the result is a bare array of row objects with no Rows
            // wrapper.
            jsonBuilder.Append("[");
            for (int i = 0; i < drc.Count; i++)
            {
                if (i > 0)
                {
                    jsonBuilder.Append(",");
                }
                jsonBuilder.Append("{");

                // Columns are taken from each row's owning table, so names and order follow that
                // table's schema.
                for (int j = 0; j < drc[i].Table.Columns.Count; j++)
                {
                    DataColumn column = drc[i].Table.Columns[j];
                    if (j > 0)
                    {
                        jsonBuilder.Append(",");
                    }
                    string strCol = column.ColumnName.ToJson();
                    jsonBuilder.Append(strCol);
                    jsonBuilder.Append(":");
                    string strRow = drc[i].Table.Rows[i][column].ToJson();
                    jsonBuilder.Append(strRow);
                    
                }
                jsonBuilder.Append("}");
            }
            jsonBuilder.Append("]");
            return jsonBuilder.ToString();
        }
    }
}
