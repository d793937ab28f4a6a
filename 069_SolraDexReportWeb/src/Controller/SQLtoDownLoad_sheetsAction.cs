/*
 * Exports several database tables into one multi-sheet .xls file, using a template workbook as the
 * list of what to export. Each template sheet name is a table name, and its leading non-empty
 * cells name the columns. GetSqlFromWorkSheet turns that into a query that adds a row_number
 * "rowid". Execute splits the results into pages of ipagesize rows, each written to its own sheet
 * by one of the ImportDataTable overloads. Those overloads skip the rowid column. The finished
 * workbook is saved straight into the HTTP response.
 */
using System;
using Aspose.Cells;
using System.IO;
using System.Data;
using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.ezWeb;
using SolraDex.Report.Data;


namespace SolraDex.Report.Web.Controller
{
    class SQLtoDownLoad_sheetsAction : SolraDex.ezWeb.Controller.Action
    {
        public override SolraDex.ezWeb.Action.ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            string xlsfilename = "基础数据包.xls";
            string filePath = SolraDex.ezWeb.Constant.AppPath + ReportConstant.TEMP_FILE_PATH + xlsfilename;
            string 模版文件 = SolraDex.ezWeb.Constant.AppPath + ReportConstant.TEMPLATE_MD_Path + "ValbeLix_DangYuan.xls";

            System.IO.DirectoryInfo tempFolder = new DirectoryInfo(SolraDex.ezWeb.Constant.AppPath + ReportConstant.TEMP_FILE_PATH);

            string strMsg = string.Empty;

            // ipagesize falls back to 5000 when the query string value is missing, not an integer
            // or below 1.
            int ipagesize = 5000;
            try
            {
                ipagesize = int.Parse(request.QueryString["ipagesize"] ?? "");
            }
            catch
            {
                ipagesize = 5000;
            }
            if (ipagesize < 1)
            {
                ipagesize = 5000;
            }

            Aspose.Cells.License License = new Aspose.Cells.License();
            if (System.IO.File.Exists(SolraDex.ezWeb.Constant.AppPath + "\\bin\\cellLic.lic"))
                License.SetLicense(SolraDex.ezWeb.Constant.AppPath + "\\bin\\cellLic.lic");
            else if (System.IO.File.Exists(SolraDex.ezWeb.Constant.AppPath + "\\modules\\report\\bin\\cellLic.lic"))
                License.SetLicense(SolraDex.ezWeb.Constant.AppPath + "\\modules\\report\\" + "\\bin\\cellLic.lic");

            // If the template file is missing, the empty workbook created here is used as the
            // template.
            Aspose.Cells.Workbook tempWorkbook = new Aspose.Cells.Workbook();
            try
            {
                // A failure to open the template is only added to strMsg, and the export goes on
                // with whatever tempWorkbook holds.
                if (System.IO.File.Exists(模版文件))
                {
                    tempWorkbook.Open(模版文件);
                }
            }
            catch (Exception ex)
            {
                strMsg += "打开模板文件失败！" + ex.Message;
            }


            // A new workbook is trimmed to a single sheet; that placeholder is removed once the
            // data sheets have been appended.
            Aspose.Cells.Workbook workbook = new Aspose.Cells.Workbook();
            workbook.DefaultStyle.Font.Size = 10;
            workbook.DefaultStyle.Font.Name = "宋体";

            // Removes sheets from the end until only one remains.
            for (; workbook.Worksheets.Count > 1; )
            {
                workbook.Worksheets.RemoveAt(workbook.Worksheets.Count - 1);
            }
            Aspose.Cells.Worksheet wkst = null;

            if (tempWorkbook.Worksheets.Count > 0)
            {
                foreach (Worksheet sheet in tempWorkbook.Worksheets)
                {
                    try
                    {
                        // An empty SQL string means the sheet names no columns, so that template
                        // sheet produces no output sheet.
                        string tableSql = GetSqlFromWorkSheet(sheet);

                        if (tableSql != "")
                        {
                            DataTable table = DataSource.ExecuteQuery(tableSql);
                            int iCount = table.Rows.Count;
                            // Page count is rows divided by ipagesize, rounded up, e.g. 12001 rows
                            // with 5000 per page gives 2 full pages plus 2001 left over, so 3
                            // pages.
                            int iPage = table.Rows.Count / ipagesize;
                            int iExcept = table.Rows.Count % ipagesize;
                            iPage = iExcept > 0 ? iPage + 1 : iPage;
                            if (iPage > 1)
                            {
                                for (int ipageindex = 1; ipageindex <= iPage; ipageindex++)
                                {
                                    int iIndex = 0;
                                    // Page 2 with ipagesize 5000 selects rowid 5001 to 10000;
                                    // rowid starts at 1 because it comes from row_number().
                                    int iBeginIndex = (ipageindex - 1) * ipagesize + 1;
                                    int iEndIndex = ipageindex * ipagesize;
                                    iIndex = workbook.Worksheets.Add();
                                    wkst = workbook.Worksheets[iIndex];
                                    wkst.Name = sheet.Name + "#" + ipageindex;
                                    // Needs the rowid column that GetSqlFromWorkSheet always puts
                                    // first in the query.
                                    DataRow[] rowsc = table.Select("rowid >= " + iBeginIndex + " and rowid <= " + iEndIndex);

                                    DataColumnCollection columnsc = table.Columns;
                                    ImportDataTable(wkst, rowsc, columnsc, true, 0, 0);
                                }
                            }
                            else if (iPage <= 1)
                            {
                                // A table with one page or no rows gets a single sheet named after
                                // the template sheet, with no "#n" suffix.
                                int index = 0;
                                index = workbook.Worksheets.Add();
                                wkst = workbook.Worksheets[index];
                                wkst.Name = sheet.Name;
                                ImportDataTable(wkst, table, true, 0, 0);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        strMsg += "导入数据表：" + sheet.Name + " 错误！" + ex.Message;
                    }


                }


                // Removes the placeholder sheet that was kept while adding the data sheets.
                workbook.Worksheets.RemoveAt(0);

                // Writes the workbook straight into the response as an Excel 97-2003 file, so no
                // temp file is created on this path.
                workbook.Save(HttpUtility.UrlEncode(xlsfilename), FileFormatType.Excel97To2003, SaveType.OpenInExcel, response);
                response.Flush();
                response.Close();
                tempWorkbook = null;
                workbook = null;

                response.End();
            }

            // Reached when the template workbook has no worksheets; the success view receives a
            // URL built from the request host, the temp path with forward slashes, and the file
            // name.
            form.Ctx.Put("block", "http://" + request.ServerVariables["HTTP_HOST"] + "/" + ReportConstant.TEMP_FILE_PATH.Replace("\\", "/") + xlsfilename);
            return mapping.FindForward("success");
        }

        /// <summary>
        /// Returns "select row_number() over(order by first) as rowid,&lt;fields&gt; from &lt;sheet
        /// name&gt;", or an empty string when no field names are found. For example, cells "A" and
        /// "B" on sheet T give "select row_number() over(order by A) as rowid,A,B from T".
        /// </summary>
        public static string GetSqlFromWorkSheet(Worksheet ws)
        {
            string tablename = ws.Name;

            string fields = string.Empty;
            string orderfields = string.Empty;
            string strSql = string.Empty;

            // Cells.Count is the number of cells in the collection, used as the upper bound of the
            // scan.
            int count = ws.Cells.Count;

            if (count > 0)
            {
                int index = 0;
                while (index < count)
                {
                    try
                    {
                        // Cells are read in collection order until the first empty value or
                        // exception; only that leading run becomes the field list.
                        if (ws.Cells[index].Value + "" != "")
                        {
                            if (fields == string.Empty)
                            {
                                fields = ws.Cells[index].Value + "";
                                orderfields = fields;
                            }
                            else
                            {
                                fields = fields + "," + ws.Cells[index].Value + "";
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                    catch
                    {
                        break;
                    }
                    index++;
                }

                // Only the first field is used for ordering, so the numbering follows that column.
                if ((fields ?? "") != "" && (orderfields ?? "") != "")
                {
                    // rowid is placed first, which is why both ImportDataTable overloads start
                    // from column index 1.
                    strSql = "select row_number() over(order by " + orderfields + ") as rowid," + fields + " from " + tablename;
                }
                else
                {
                    strSql = "";
                }
            }
            else
            {
                strSql = "";
            }

            return strSql;
        }

        /// <summary>
        /// 写入客户端
        /// </summary>
        /// <param name="wk">工作表</param>
        /// <param name="dt">数据表</param>
        /// <param name="isFieldShown">是否显示字段名(Caption)</param>
        /// <param name="firstRow">数据开始行</param>
        /// <param name="firstColumn">数据开始列</param>
        public static void ImportDataTable(Worksheet wk, DataTable dt, bool isFieldShown, int firstRow, byte firstColumn)
        {
            // Column 0 (rowid) is never written, so DataTable column k lands in sheet column k -
            // 1.
            int index = firstRow;
            int ColumnIndex = firstRow;
            if (isFieldShown)  // 是否导出字段名称
            {
                // With isFieldShown, captions fill the first row and the data starts on the row
                // below.
                for (int k = 1; k < dt.Columns.Count; k++)
                {
                    wk.Cells[index, ColumnIndex + k - 1].PutValue(dt.Columns[k].Caption);
                }

                index++;
            }


            //根据 Column 判断数据类型 
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                for (int j = 1; j < dt.Columns.Count; j++)
                {
                    // Null or empty values, including DBNull whose ToString is empty, leave the
                    // cell blank.
                    if (dt.Rows[i][j] != null && string.Empty != dt.Rows[i][j].ToString())
                    {
                        // DateTime values are written as "yyyy-MM-dd HH:mm:ss" text; every other
                        // value is written as its ToString text.
                        if (dt.Columns[j].DataType == typeof(DateTime))
                        {
                            wk.Cells[index + i, ColumnIndex + j - 1].PutValue(((DateTime)dt.Rows[i][j]).ToString("yyyy-MM-dd HH:mm:ss"));
                        }
                        else
                        {
                            wk.Cells[index + i, ColumnIndex + j - 1].PutValue(dt.Rows[i][j].ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 写入客户端
        /// </summary>
        /// <param name="wk">工作表</param>
        /// <param name="dr">数据表每一行</param>
        /// <param name="isFieldShown">是否显示字段名(Caption)</param>
        /// <param name="firstRow">数据开始行</param>
        /// <param name="firstColumn">数据开始列</param>
        public static void ImportDataTable(Worksheet wk, DataRow[] dr, DataColumnCollection dc, bool isFieldShown, int firstRow, byte firstColumn)
        {
            // Same layout as the DataTable overload, but it writes a selected page of rows with
            // the column set passed in separately.
            int index = firstRow;
            int ColumnIndex = firstRow;
            if (isFieldShown)  // 是否导出字段名称
            {
                for (int k = 1; k < dc.Count; k++)
                {
                    wk.Cells[index, ColumnIndex + k - 1].PutValue(dc[k].Caption);
                }

                index++;
            }


            //根据 Column 判断数据类型 
            for (int i = 0; i < dr.Length; i++)
            {
                for (int j = 1; j < dc.Count; j++)
                {
                    // Values are looked up by caption, which works only while each caption equals
                    // its column name, as it does when no caption was set.
                    string field = dc[j].Caption;
                    if (dr[i][field] != null && string.Empty != dr[i][field].ToString())
                    {
                        if (dc[j].DataType == typeof(DateTime))
                        {
                            wk.Cells[index + i, ColumnIndex + j - 1].PutValue(((DateTime)dr[i][field]).ToString("yyyy-MM-dd HH:mm:ss"));
                        }
                        else
                        {
                            wk.Cells[index + i, ColumnIndex + j - 1].PutValue(dr[i][field].ToString());
                        }
                    }
                }
            }
        }
    }
}
