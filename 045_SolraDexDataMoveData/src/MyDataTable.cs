/*
 * Turns every Boolean column of the wrapped table into a String column holding "1", "0" or "",
 * working in place on the table that was passed in and then returning it.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace SolraDex.DataMove.Data
{
    /// <summary>
    /// 现重写DataTable的bool类型——方便替换为string类型
    /// </summary>
    public class MyDataTable : DataTable
    {
        private DataTable dt = new DataTable();

        /// <summary>
        /// 构造函数
        /// <param name="dt">原始数据</param>
        /// </summary>
        public MyDataTable(DataTable dt)
        {
            this.dt = dt;
        }

        /// <summary>
        /// 重写bool类型为string类型
        /// </summary>
        public DataTable getdatatable()
        {
            // The loop walks the copy's columns, because adding and removing columns on dt during
            // a foreach over dt.Columns would throw.
            DataTable copy = dt.Copy();
            foreach (DataColumn i in copy.Columns)
            {
                if (i.DataType.Equals(typeof(System.Boolean)) == true)
                {
                    string str = "copyed" + i.ColumnName;
                    DataColumn column = new DataColumn(str);
                    column.DataType = typeof(System.String);
                    dt.Columns.Add(column);
                    for (int j = 0; j < dt.Rows.Count; j++)
                    {
                        // For example, true becomes "1" and false becomes "0"; DBNull turns into
                        // an empty string, so it gets "".
                        if (dt.Rows[j][i.ColumnName].ToString().ToUpper() == "TRUE")
                        {
                            dt.Rows[j][str] = "1";
                        }
                        else if (dt.Rows[j][i.ColumnName].ToString().ToUpper() == "FALSE")
                        {
                            dt.Rows[j][str] = "0";
                        }
                        else
                        {
                            dt.Rows[j][str] = "";
                        }

                    }
                    // Removing the old column and renaming the new one keeps the original name,
                    // but the column now sits last in the column order.
                    dt.Columns.Remove(i.ColumnName);
                    dt.Columns[str].ColumnName = i.ColumnName;
                }

            }


            return dt;
        }
    }
}
