/*
 * Wraps a DataTable and rewrites each boolean column as a string column holding "1", "0" or null,
 * keeping the column's name. The caller's table is changed in place and returned.
 */
using System.Data;

namespace SolraDex.DXA.Adapter.JalviRex
{
    public class MyDataTable : DataTable
    {
        private DataTable dt = new DataTable();


        public MyDataTable(DataTable dt)
        {
            this.dt = dt;
        }

        /// <summary>
        /// 获取更新数据库的源表
        /// </summary>
        public DataTable getdatatable()
        {
            // The copy only supplies the columns to loop over, because dt.Columns gains and loses
            // columns inside the loop and enumerating it directly would throw.
            DataTable _datatable = dt.Copy();
            foreach (DataColumn dc in _datatable.Columns)
            {
                if (dc.DataType.Equals(typeof(bool)))
                {
                    string dccopy = "copyed" + dc.ColumnName;
                    DataColumn dclumn = new DataColumn(dccopy);
                    dclumn.DataType = typeof(string);
                    dt.Columns.Add(dclumn);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        if (dt.Rows[i][dc.ColumnName].ToString().ToUpper() == "TRUE")
                        {
                            dt.Rows[i][dccopy] = "1";
                        }
                        else if (dt.Rows[i][dc.ColumnName].ToString().ToUpper() == "FALSE")
                        {
                            dt.Rows[i][dccopy] = "0";
                        }
                        else
                        {
                            // Any other value, such as DBNull, whose text is empty, gets neither 1
                            // nor 0.
                            dt.Rows[i][dccopy] = null;
                        }
                    }
                    // Removing the original and renaming the copy keeps the name but moves the
                    // column to the end of dt's column order.
                    dt.Columns.Remove(dc.ColumnName);
                    dt.Columns[dccopy].ColumnName = dc.ColumnName;
                }
            }
            return dt;
        }

    }
}
