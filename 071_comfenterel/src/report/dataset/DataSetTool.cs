/*
 * Copies rows from an OleDbDataReader into the report DataSet type, adding one column per reader
 * field and one row per record. The main populate can skip leading rows, stop after a row index,
 * and rename columns from fieldText. The shorter overloads pass beginRow and endRow 0 (all rows)
 * and a null DataSet or fieldText.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using com.fenterel.bases.util;
using com.fenterel.report.util;

namespace com.fenterel.report.dataset
{
	public class DataSetTool
	{
        /// <summary> 以ResultSet或二维数组创建含有矩阵数据的DataSet</summary>
        public static DataSet populate(DataSet ds, OleDbDataReader rs, int beginRow, int endRow, String dbCharset, IList fieldText, int dbType)
        {
            // A null reader returns null, not an empty set.
            if (rs == null) { return null; }

            // Skips beginRow records by reading past them, without checking whether each Read
            // succeeded.
            if (beginRow > 0)
            {
                // jump
                for (int i = 0; i < beginRow; i++) rs.Read();
            }
            DataTable meta = rs.GetSchemaTable();
            if (ds == null)
            {
                ds = new DataSet();
            }
            // One column per schema row. fieldText names columns by position, and any columns
            // beyond its length fall back to the reader's ColumnName.
            for (int i = 0; i < meta.Rows.Count; i++)
            {
                if (fieldText != null && fieldText.Count > i)
                {
                    ds.addColumn((String)fieldText[i]);
                }
                else
                {
                    ds.addColumn(System.Convert.ToString(meta.Rows[i]["ColumnName"]));
                }
            }
            int curRow = beginRow;
            //因为1.4中 OleDbStatement.GetValue直接取结果会出现乱码所以加此判断
            bool dbCharsetEqualGBK = dbCharset == null || "GBK".ToUpper().Equals(dbCharset.ToUpper());
            // curRow starts at beginRow, and an endRow of 0 or less means no limit. With beginRow
            // 2 and endRow 4, rows 2, 3 and 4 are copied.
            while (rs.Read() && (endRow <= 0 || curRow <= endRow))
            {
                Row crow = ds.addRow();
                // The set's columns are 1-based here while GetValue on the reader is 0-based.
                for (int i = 1; i <= ds.ColumnCount; i++)
                {
                    System.Object value_Renamed = rs.GetValue(i - 1);
                    if (value_Renamed != null && (value_Renamed is System.String) && (!(dbCharsetEqualGBK)))
                    {

                        {
                            try
                            {
                            }
                            catch (System.Exception ex)
                            {
                                throw new ReportError("数据编码：" + dbCharset + " 不正确，请检查数据源的数据编码配置", ex);
                            }
                        }
                    }
                    // Database nulls are stored as plain null.
                    if (value_Renamed is System.DBNull)
                        value_Renamed = null;

                    crow.setData(i, value_Renamed);
                }
                curRow++;
            }

            return ds;
        }

		public static DataSet populate(DataSet ds, OleDbDataReader rs, String dbCharset, IList fieldText, int dbType)
		{
			return populate(ds, rs, 0, 0, dbCharset, fieldText, dbType);
		}

		public static DataSet populate(OleDbDataReader rs, String dbCharset, IList fieldText, int dbType)
		{
			return populate(null, rs, 0, 0, dbCharset, fieldText, dbType);
		}

		public static DataSet populate(DataSet ds, OleDbDataReader rs, String dbCharset, int dbType)
		{
			return populate(ds, rs, 0, 0, dbCharset, null, dbType);
		}

		public static DataSet populate(OleDbDataReader rs, String dbCharset, int dbType)
		{
			return populate(null, rs, 0, 0, dbCharset, null, dbType);
		}
        
	}
}
