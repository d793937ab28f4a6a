/*
 * Builds an Excel report from a query result and a template workbook. When a "template" value is
 * sent, no query runs: the view is simply pointed at an existing file in the temp folder.
 * Otherwise the SQL is taken from the session or from the template's data-bind file and run. The
 * first worksheet is then filled and saved under a new GUID file name. Request values go into two
 * Velocity contexts: a raw one for worksheet text and one passed through ReportConstant.SqlText
 * for SQL text. Both branches return the "success" forward with "guid" and "file" put into
 * form.Ctx.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.Report.Data;
using System.Data;
using Aspose.Cells;
using SolraDex.ezWeb;
using NVelocity;
using SolraDex.ezWeb.Template;
using SolraDex.BAP.Util;
using System.IO;
using System.Configuration;
namespace SolraDex.Report.Web
{
    class GBRMSQLtoMCAction2 : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string template = "";
            string sql = "";
            // Zero-based worksheet row that holds the binding markers and where data rows start;
            // it defaults to 4 and can be replaced by the RowIndex request value.
            int rowIndex = 4;
            if (request["template"] != null)
            {
                template = request["template"].ToString();
            }
            // With a template value, guid is that value and file is the temp folder plus only its
            // file name (Path.GetFileName drops any directory part) plus ".xls".
            if (template != "")//使用预设模板
            {
                ((VelocityContext)form.Ctx).Put("guid", template == null ? "" : template);
                string reqESPath = Constant.AppPath + ReportConstant.TEMP_FILE_PATH + Path.GetFileName(template) + ".xls";
                ((VelocityContext)form.Ctx).Put("file", reqESPath);
                return mapping.FindForward("success");

            }
            else
            {

                if (request["sqlid"] != null)
                {

                    // The session key is "SQL_" plus the sqlid value; a missing entry converts to
                    // "", which sends control to the bind-file path below.
                    sql = Convert.ToString(HttpContext.Current.Session["SQL_" + request["sqlid"]]);


                }
                if (request["RowIndex"] != null)
                {

                    rowIndex = Convert.ToInt32(request["RowIndex"].ToString());

                }
                string newTempGuid = Guid.NewGuid().ToString();//新产生的文件名
                string newTempPath = Constant.AppPath + ReportConstant.TEMP_FILE_PATH + newTempGuid + ".xls";
                string orginalTempPath = Constant.AppPath + @"modules\report\doc\OutputTemplate\" + template + ".xls";

                VelocityContext ctx = new VelocityContext();
                VelocityContext sqlCtx = new VelocityContext();
                // QueryString keys are put first and then Params keys, so for the same key a later
                // Put replaces the earlier value.
                foreach (string key in request.QueryString)
                {
                    ctx.Put(key, request.QueryString[key]);
                    sqlCtx.Put(key, ReportConstant.SqlText(request.QueryString[key]));
                }
                foreach (string key in request.Params)
                {
                    ctx.Put(key, request.Params[key]);
                    sqlCtx.Put(key, ReportConstant.SqlText(request.Params[key]));
                }
                if (sql == "")//如果没有指定查询sql，使用自动生成的
                {
                    //生成SQL
                    string bindDoc = FileUtil.GetFile(orginalTempPath + ReportConstant.DataBindExt);
                    // The whole bind document is evaluated as a Velocity template against sqlCtx
                    // before BindData parses it.
                    bindDoc = VelocityHelper.EvaluateString(sqlCtx, bindDoc);//解析模板里的变量
                    SolraDex.Report.Web.Controller.WordReport.BindData bindData = new SolraDex.Report.Web.Controller.WordReport.BindData();
                    bindData.LoadFromString(bindDoc);//解析出绑定文件
                    // Each data source entry overwrites sql, so the last key enumerated supplies
                    // the query; with no entries sql stays "".
                    foreach (string key in bindData.DataSource.Keys)
                    {
                        sql = bindData.DataSource[key] + "";
                        sql = VelocityHelper.EvaluateString(sqlCtx, sql);//处理SQL里的变量

                    }
                }

                string isBJ = "false";
                if (request["isBJ"] != null)
                {
                    isBJ = request["isBJ"];
                 }
                DataTable dt=null;
                // Only the exact, case-sensitive text "true" selects the connection string stored
                // under SWExamineConStr in appSettings; any other value uses DataSource's default
                // connection.
                if (isBJ == "true")
                {
                    //执行sql
                    string strCon = System.Configuration.ConfigurationSettings.AppSettings["SWExamineConStr"];
                   dt = DataSource.ExecuteQuery(sql, strCon);
                }
                else
                {
                    dt = DataSource.ExecuteQuery(sql);
                }

                License licence = new License();
                // The license file is looked for first under bin and then under
                // modules\report\bin; if neither exists, no license is set.
                if(File.Exists(Constant.AppPath + "\\bin\\cellLic.lic"))
                licence.SetLicense(Constant.AppPath + "\\bin\\cellLic.lic");
                else if(File.Exists(Constant.AppPath + "\\modules\\report\\bin\\cellLic.lic"))
                    licence.SetLicense(Constant.AppPath + "\\modules\\report\\\\bin\\cellLic.lic");

                //准备未绑定的表格的信息
                Workbook workbook = new Workbook();


                workbook.Open(orginalTempPath);
                Worksheet worksheet = workbook.Worksheets[0];


                // rowcount is added before ExectCtxString runs, so "$rowcount" in the top area of
                // the sheet shows the number of result rows.
                ctx.Put("rowcount", dt.Rows.Count.ToString());

                //执行context
                ExectCtxString(ctx, worksheet);

                Cells cells = worksheet.Cells;
                
                //根据查询的输出表的列绘制EXCEL
                    //查找该行第0列开始的所有单元格的数据列
                int maxCol = 0;
                // Counts the unbroken run of non-empty marker cells from column 0. For example,
                // markers in columns 0 to 3 with column 4 empty give maxCol 4. The loop below goes
                // to i <= maxCol, so that empty column is visited and skipped.
                while (cells[rowIndex, maxCol].Value != null)
                {
                    maxCol++;
                }
                
                for (int i = 0; i <= maxCol; i++)
                {
                    //查找第i列的数据
                    //先查找绑定列
                    int getcol = -1;
                    if (cells[rowIndex, i].Value != null)
                    {
                        // A "$order" marker numbers the rows from 1 downward, overwriting the
                        // marker itself. With rowIndex 4 and 3 result rows, rows 4, 5 and 6 get 1,
                        // 2 and 3.
                        if (cells[rowIndex, i].Value.ToString() == "$order")
                        {
                            getcol = -1;
                            //自动排号
                            for (int rowNum = rowIndex; rowNum < dt.Rows.Count + rowIndex; rowNum++)
                            {
                                cells[rowNum, i].PutValue(rowNum - rowIndex + 1);
                            }
                        }
                        else
                        {
                            // Any other marker is read as a zero-based DataTable column index; a
                            // negative integer leaves the sheet column unbound.
                            int.TryParse(cells[rowIndex, i].Value.ToString(), out getcol);
                        }
                    }
                    //绑定单元格<0或者～nodefind就不绑定
                    if (getcol < 0)
                    {
                        continue;
                    }

                    // Writes DataTable column getcol into sheet column i from rowIndex down, with
                    // no header (first false) and without inserting rows (last false), so existing
                    // cells are overwritten starting with the marker cell.
                    worksheet.Cells.ImportDataColumn(dt, false, rowIndex, i, getcol, false);

                }

                //新建EXCEL文档
                workbook.Save(newTempPath);


                ((VelocityContext)form.Ctx).Put("guid", newTempGuid);
                ((VelocityContext)form.Ctx).Put("file", newTempPath);
                return mapping.FindForward("success");
            }
        }
        /// <summary>
        /// Scans the fixed area of rows 0-19 and columns 0-49, and replaces the text of any cell
        /// containing "$" with its Velocity evaluation against vctx; cells outside that area are
        /// left untouched. It always returns true, and the result is not used here.
        /// </summary>
        private bool ExectCtxString(VelocityContext vctx, Worksheet tempsheet)
        {
            int nMaxRow = 20;
            int nMaxCol = 50;

            string strTmp = "";
            for (int i = 0; i < nMaxRow; i++)
            {
                for (int j = 0; j < nMaxCol; j++)
                {
                    strTmp = "";
                    if (tempsheet.Cells[i, j].Value != null)
                    {
                        strTmp = tempsheet.Cells[i, j].Value.ToString();
                    }
                    if (strTmp != "" && strTmp.IndexOf("$") >= 0)
                    {
                        tempsheet.Cells[i, j].PutValue(VelocityHelper.EvaluateString(vctx, strTmp));
                    }

                }
            }
            return true;
        }

    }
}
