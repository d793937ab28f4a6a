/*
 * Loads a worksheet from an .xls workbook into a SQL Server table named by the caller, using the
 * connection string in the DBConStr app setting. Both import methods take the database name from
 * that string, drop any user table with the given name and build it again.
 * ImportTableFromExcelOLEDB reads the sheet through GetDtFromExcel, creates nvarchar(256) columns
 * and sends every row as one batch of INSERT statements. ImportTableFromExcelOPDataSource has the
 * server read the file through OpenDataSource, turning on ad hoc distributed queries for the
 * duration, and then adds extra columns with defaults. Each returns true only when every step ran,
 * and sets mess on failure.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Configuration;
using System.Data.SqlClient;

namespace SolraDex.GBXXGL.Data.DataMoveObbevik
{
    public class ExcelImport

    {
        /// <summary>
        /// Read once, when the class is first used, and shared by both import methods for parsing
        /// and connecting.
        /// </summary>
        public static string DBConstr = System.Configuration.ConfigurationSettings.AppSettings["DBConStr"];
        public DataTable GetDtFromExcel(string filenameurl, string sheetName)
        {
            // The Jet 4.0 provider with Excel 8.0 reads .xls workbooks. HDR=YES takes the first
            // sheet row as column names, and IMEX=1 reads mixed columns as text.
            String constr = "Provider=Microsoft.Jet.OleDb.4.0;data source=" + filenameurl + ";Extended Properties='Excel 8.0; HDR=YES; IMEX=1'";
            OleDbConnection objConn = new OleDbConnection(constr);
            objConn.Open();
            // A sheet is addressed as "[Name$]", so sheetName is passed without the dollar sign.
            OleDbDataAdapter adapter = new OleDbDataAdapter("select * from [" + sheetName + "$]", objConn);
            DataTable ds = new DataTable();
            adapter.Fill(ds);
            objConn.Close();
            objConn.Dispose();

            return ds;
        }
        /// <summary>
        /// 从Excel导入数据到表(采用直接复杂填充方式)
        /// </summary>
        /// <param name="table">表名</param>
        /// <param name="filenameurl">Excel文件</param>
        /// <param name="sheetname">Excel表名</param>
        /// <param name="startrow">起始行</param>
        /// <param name="mess">错误说明</param>
        /// <returns>执行情况</returns>
        public bool ImportTableFromExcelOLEDB(string table, string filenameurl, string sheetname, string consumercolumns, int startrow, ref string mess)
        {
            bool flag = false;
            // The connection string is split on ';', and the first part containing "database="
            // gives the name in lower case, so "Server=s;Database=Msg" yields "msg". A string that
            // uses "Initial Catalog" instead yields nothing, and the import fails with mess set.
            string[] constr = DBConstr.Split(new char[] { ';' });
            string DBName = "";
            string strArgument1="";
            
            for (int i = 0; i < constr.Length; i++)
            {
                string item = constr[i];
                if (item.ToLower().IndexOf("database=") >= 0)
                {
                    DBName = item.ToLower().Replace("database=", "");
                    break;
                }
            }
            if (DBName != "")
            {
                SqlConnection ConnDownComm = new SqlConnection(DBConstr);
                ConnDownComm.Open();
                SqlCommand dcmd = new SqlCommand();
                dcmd.Connection = ConnDownComm;
                dcmd.CommandType = CommandType.Text;               

                try
                {
                    #region 从Excel导入数据到表
                    
                    DataTable dt = GetDtFromExcel(filenameurl, sheetname); //实际保存的有效数据
                    // The drop and create run in the named database. consumercolumns is placed
                    // verbatim before the sheet's columns, so a non-empty value must end with a
                    // comma.
                    string sql = " USE [" + DBName + "] if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[" + table + "]') and OBJECTPROPERTY(id, N'IsUserTable') = 1) drop table [dbo].[" + table + "]  ;  CREATE TABLE " + table + " (";
                    sql += consumercolumns;

                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        // Doubling "]" keeps each column name inside its brackets; strArgument1
                        // collects the same names for the INSERT column list.
                        sql = sql + "[" + dt.Columns[i].ColumnName.Replace("]", "]]") + "] [nvarchar](256) ";
                        strArgument1 = strArgument1 + "[" + dt.Columns[i].ColumnName.Replace("]", "]]") + "]";
                        if (i < dt.Columns.Count - 1)
                        {
                            sql = sql + ",";
                            strArgument1 = strArgument1 + ",";
                        }
                    }
                    sql += " ) ; ";
                                       
                    dcmd.CommandText = sql;
                    dcmd.ExecuteNonQuery();

                    sql = "";
                    string tmp = "";
                    // startrow counts data rows, because HDR=YES has already consumed the header
                    // row, so a value of 0 imports from the first data row.
                    for (int j =startrow;  j < dt.Rows.Count; j++)
                    {
                        tmp = "";
                        for (int n = 0; n < dt.Columns.Count; n++)
                        {
                            tmp = tmp + "'" + dt.Rows[j][n].ToString().Replace("'", "''") + "',";
                        }
                        // Removes the trailing comma from the value list.
                        tmp = tmp.Substring(0, tmp.Length - 1);
                        // A row whose values are all empty ends the import. For two columns, tmp
                        // is "'',''", and removing "''," leaves "''", so the loop stops and later
                        // rows are ignored.
                        if (tmp.Replace("'',", "") != "''" && tmp.Replace("'',", "") != "")
                        {
                            sql = sql + " Insert into " + table + " (" + strArgument1 + ") values (" + tmp + "); ";
                        }
                        else
                        {
                            break;
                        }
                    }
                    // All INSERTs go to the server as one batch, so a single failing row fails the
                    // call after the table has already been recreated.
                    dcmd.CommandText = sql;
                    dcmd.ExecuteNonQuery();

                    flag = true;
                        #endregion
                }
                catch (System.Exception ex)
                {
                    // Any failure, including a failure to read the workbook, leaves flag false
                    // with a generic message, and the exception detail is discarded.
                    mess = "导入Excel数据失败！";
                }
                finally
                {
                   
                    ConnDownComm.Close();
                    ConnDownComm.Dispose();
                   
                }
            }
            else mess = "导入Excel数据失败！";
           
            return flag;
        }
        /// <summary>
        /// 从Excel导入数据到表(采用OPENDATASOURCE方式)
        /// </summary>
        /// <param name="table">表名</param>
        /// <param name="filenameurl">Excel文件</param>
        /// <param name="sheetname">Excel表名</param>
        /// <param name="consumercolumns">在附加生成列的格式：列名:字段类型:默认值,列名:字段类型:默认值（示例:"创建人行政区划:nvarchar(6):610303001001"）</param>
        /// <param name="mess">错误说明</param>
        /// <returns>执行情况</returns>
        public bool ImportTableFromExcelOPDataSource(string table, string filenameurl, string sheetname, string consumercolumns, ref string mess)
        {
            bool flag = false;
            string[] constr = DBConstr.Split(new char[] { ';' });
            string DBName = "";
            // mess is preset to the success text and is overwritten only on failure.
            mess = "导入Excel数据成功！";
            string strArgument1 = string.Empty;
            for (int i = 0; i < constr.Length; i++)
            {
                string item = constr[i];
                if (item.ToLower().IndexOf("database=") >= 0)
                {
                    DBName = item.ToLower().Replace("database=", "");
                    break;
                }
            }
            if (DBName != "")
            {
                SqlConnection ConnDownComm = new SqlConnection(DBConstr);
                ConnDownComm.Open();
                // Starting as true means the finally block leaves the server setting alone if the
                // check itself fails.
                bool adHocWasOn = true;
                try
                {
                    #region 从Excel导入数据到表

                    SqlCommand dcmd = new SqlCommand();
                    dcmd.Connection = ConnDownComm;
                    dcmd.CommandText = "select convert(int, value_in_use) from sys.configurations where name = 'Ad Hoc Distributed Queries'";
                    // Records whether the option was already on, so finally turns it off only when
                    // this call turned it on.
                    adHocWasOn = Convert.ToInt32(dcmd.ExecuteScalar()) == 1;

                    //打开高级配置
                    //打开Ad Hoc Distributed Queries
                    //创建临时导入表中间件
                    string[] strSQL = new string[6] {" sp_configure 'show advanced options', 1; "
                                                      ," RECONFIGURE "
                                                      ," sp_configure 'Ad Hoc Distributed Queries', 1; "
                                                      ," RECONFIGURE "
                                                      ," if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].["+ table + "]') and OBJECTPROPERTY(id, N'IsUserTable') = 1) drop table [dbo].["+ table + "]; "
                                                      ," SELECT * into " + table + " FROM OpenDataSource ('Microsoft.Jet.OLEDB.4.0','Data Source=" + filenameurl.Replace("'", "''") + "; Extended properties=Excel 8.0')...[" + sheetname.Replace("]", "]]") + "$];"};

                    // The statements run in order because the option must be enabled and
                    // reconfigured before SELECT INTO can use OpenDataSource. SELECT INTO creates
                    // the table with column types taken from the sheet.
                    for (int i = 0; i < strSQL.Length; i++)
                    {
                        string item = strSQL[i];
                        dcmd.CommandText = item;
                        dcmd.ExecuteNonQuery();
                    }

                    if (consumercolumns != "")
                    {
                        // Each item has the form name:type:default, and items without exactly
                        // three parts are skipped. "Maker:nvarchar(6):'A'" becomes ADD Maker
                        // nvarchar(6) CONSTRAINT [DF_t_Maker] DEFAULT ('A'); the default is
                        // inserted unquoted, so string defaults must carry their own quotes.
                        string[] columns = consumercolumns.Split(new char[] { ',' });
                        string col = "";
                        string type = "";
                        string def = "";
                        string item = "";
                        string strArgument = "";
                        string sqlTmp = "";
                        // {0} is the table, {1} the column, {2} the type, and {3} the constraint
                        // or an empty string. A column that already exists is left unchanged.
                        string strSql = " if not exists   (select   *   from   dbo.syscolumns where id=object_id(N'[dbo].[{0}]') and name='{1}')   ALTER TABLE {0} ADD {1} {2} {3} ; ";
                        for (int i =0; i < columns.Length; i++)
                        {
                             item = columns[i];
                             if (item != "" && item.Split(':').Length == 3)
                             {
                                 col = item.Split(':')[0];
                                 type = item.Split(':')[1];
                                 def = item.Split(':')[2];
                                 
                                 //SQl格式CONSTRAINT [DF_dc_avenue_ARCHIVE_CODE]  DEFAULT ('610303001001')
                                 def = def == "" ? "" : "CONSTRAINT [DF_" + table + "_" + col + "]  DEFAULT (" + def + ") ";
                                 //添加新列
                                 sqlTmp = string.Format(strSql, table, col, type, def);
                                 strArgument += sqlTmp;
                             }
                            
                        }
                        // All the ALTER statements run as a single batch.
                        dcmd.CommandText = strArgument;
                        dcmd.ExecuteNonQuery();
                    }
                    
                        

                    flag = true;
                    #endregion
                }
                catch (System.Exception ex)
                {
                    mess = "同步Excel到数据库失败！";
                }
                finally
                {
                    // Only the ad hoc option is restored, and 'show advanced options' stays at 1.
                    // Errors during the restore are swallowed so the connection is still closed.
                    if (!adHocWasOn)
                    {
                        try
                        {
                            SqlCommand rcmd = new SqlCommand(" EXEC sp_configure 'Ad Hoc Distributed Queries', 0; RECONFIGURE ", ConnDownComm);
                            rcmd.ExecuteNonQuery();
                        }
                        catch (System.Exception) { }
                    }

                    ConnDownComm.Close();
                    ConnDownComm.Dispose();
                }
            }
            else mess = "同步Excel到数据库失败！";

            return flag;
        }
    }
}
