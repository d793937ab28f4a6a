/*
 * Builds one Excel information sheet per selected party organization from a template, then returns
 * either that single workbook or a zip of all of them. Execute splits the posted selection into
 * 36-character IDs and turns them into a SQL row list. It renders the template's companion
 * data-binding file with escaped request values to get the query, then runs it. For each result
 * row it opens the template, fills "$" placeholders through ExectCtxString and writes fixed cells.
 * It also calls GetB01sByD00 for the linked units, whose placement depends on the organization's
 * unit situation. Workbooks go into a timestamped folder under TEMP_FILE_PATH, and the outcome is
 * handed on through form.Ctx under "fileName".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Dyxxgl.Data;
using System.Data;
using NVelocity;
using SolraDex.ezWeb.Template;
using SolraDex.ezWeb;
using Aspose.Cells;
using System.IO;
using SolraDex.DataMove.Data;
using SolraDex.BAP.Util;

namespace SolraDex.Dyxxgl.Web.report
{
    class ExportDzzxxcjInfo2ExcelAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Relative to Constant.AppPath; both the per-request output folder and the zip archive are
        /// created under it.
        /// </summary>
        public static string TEMP_FILE_PATH = "modules\\report\\doc\\temp\\";
        /// <summary>
        /// Appended to the full template file name, which already ends in ".xls", so template "X"
        /// reads its binding from "X.xls.data.xml".
        /// </summary>
        public static string DataBindExt = ".data.xml";
        /// <summary>
        /// Returns the "fail" forward when nothing is selected or any step throws, and "other" once
        /// the files are written.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            // vctx holds raw request values for rendering cell text, while sqlCtx holds the same
            // values passed through SqlGuard.Escape for rendering SQL text.
            VelocityContext vctx = new VelocityContext();
            VelocityContext sqlCtx = new VelocityContext();
            List<string> fileNames = new List<string>(); ;
            try
            {
                //模板名称
                string reportTemplate = WebCommon.GetContextValue(form, request, "template");
                //取得数据SQL语句
                string dataSql = "";
                // The selection is expected as IDs concatenated back to back, each exactly 36
                // characters; an empty value stops the export before any folder or file is
                // created.
                string selectedIds = WebCommon.GetContextValue(form, request, "selectedId");
                if (selectedIds == "")
                {
                    vctx.Put("error", "请选择要输出信息采集表的党组织");
                    vctx.Put("errInfo", "请选择要输出信息采集表的党组织");
                    return mapping.FindForward("fail");
                }

                #region 传递报表总参数
                //通过各个范围得到组成where子句的化身列表
                //之所以放在这里写而不放入Javascript中写是为了添加查询sql语句中where字句的灵活性
                int selectedCount = selectedIds.Length / 36;
                // Integer division drops trailing characters that do not complete a chunk, so an
                // 80-character selection yields 2 IDs.
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                for (int i = 0; i < selectedCount; i++)
                {
                    // Each chunk becomes a one-row SELECT aliased D00, joined by UNION ALL, so two
                    // IDs give " select 'id1' D00 union all select 'id2' D00 "; doubling quotes
                    // keeps an embedded apostrophe inside the literal.
                    string curId = selectedIds.Substring(36 * i, 36).Replace("'", "''");
                    if (i != selectedCount - 1)
                    { sb.Append(" select '").Append(curId).Append("' D00 union all"); }
                    else
                    { sb.Append(" select '").Append(curId).Append("' D00 "); }
                }
                string sqlWhereD00 = sb.ToString();
                vctx.Put("sqlWhereD00", sqlWhereD00);
                #endregion 传递报表总参数

                // reportFileName starts as a GUID-named path and is reassigned for every result
                // row, so after the loop it names the last workbook saved.
                string fileName = System.Guid.NewGuid() + "";
                string reportFileName = Constant.AppPath + TEMP_FILE_PATH + fileName + ".xls";
                // Per-request output folder named by a second-resolution timestamp; every workbook
                // of this request is saved here, and this whole folder is what gets zipped.
                string filePath = Constant.AppPath + TEMP_FILE_PATH +"xxcjb"+ DateTime.Now.ToString("yyyyMMddhhmmss");
                // Path.GetFileName strips any directory part from the requested template name, so
                // only files directly in OutputTemplate can be chosen.
                string reportTemplateFileName = Constant.AppPath + "modules\\report\\doc\\OutputTemplate\\" + Path.GetFileName(reportTemplate) + ".xls"; //模板位置
                if (!Directory.Exists(filePath))
                {
                    Directory.CreateDirectory(filePath);
                }
                foreach (string key in request.QueryString)
                {
                    vctx.Put(key, request.QueryString[key]);
                    sqlCtx.Put(key, SqlGuard.Escape(request.QueryString[key]));
                }

                // Request.Params also contains the query string plus form, cookie and server
                // values, and it is copied second, so a key present in both ends up with the
                // Params value.
                foreach (string key in request.Params)
                {
                    vctx.Put(key, request.Params[key]);
                    sqlCtx.Put(key, SqlGuard.Escape(request.Params[key]));
                }
                // Set again after the request copy so that a request parameter named sqlWhereD00
                // cannot replace the generated list; the list goes into sqlCtx unescaped because
                // its quotes are already doubled.
                vctx.Put("sqlWhereD00", sqlWhereD00);
                sqlCtx.Put("sqlWhereD00", sqlWhereD00);

                if (dataSql == "")
                {
                    // The binding file is rendered with sqlCtx as a whole, then each data-source
                    // entry is rendered again; when several entries exist, the query of the last
                    // one enumerated is the one executed.
                    string templateBind = FileUtil.GetFile(reportTemplateFileName + DataBindExt);
                    templateBind = VelocityHelper.EvaluateString(sqlCtx, templateBind);
                    BindData bind = new BindData();
                    bind.LoadFromString(templateBind);
                    foreach (string key in bind.DataSource.Keys)
                    {
                        dataSql = bind.DataSource[key] + "";
                        dataSql = VelocityHelper.EvaluateString(sqlCtx, dataSql);
                    }
                }
                //执行SQL获取报表数据
                DataTable dt = SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery(dataSql);
                int rowCount = dt.Rows.Count;
                // The license file is looked for in bin first and then in modules\report\bin; if
                // neither exists, no license is set.
                License xlsLicense = new License();
                if (File.Exists(Constant.AppPath + "\\bin\\cellLic.lic")) xlsLicense.SetLicense(Constant.AppPath + "\\bin\\cellLic.lic");
                else if (File.Exists(Constant.AppPath + "\\modules\\report\\bin\\cellLic.lic")) xlsLicense.SetLicense(Constant.AppPath + "\\modules\\report\\" + "\\bin\\cellLic.lic");
                for (int i = 0; i < rowCount; i++)
                {
                    DataRow row = dt.Rows[i];
                    // Combines the organization name with the current timestamp; the same text is
                    // the saved workbook's base name inside filePath.
                    string rowName = "党组织信息采集表-" + row["党组织名称"] + DateTime.Now.ToString("yyyyMMddhhmmss");
                    fileNames.Add(rowName);
                    reportFileName = filePath + "\\" + rowName + ".xls";
                    Workbook book1 = new Workbook();
                    // The template is reopened for every row so each workbook starts from the
                    // untouched placeholders.
                    book1.Open(reportTemplateFileName);
                    Worksheet sheet1= book1.Worksheets[0];
                    // Placeholders are rendered before the fixed cell writes below, so those
                    // writes overwrite any rendered text in the same cells.
                    this.ExectCtxString(vctx, sheet1);
                    Cells cells1 = sheet1.Cells;
                    cells1[3, 7].PutValue(row["党组织名称"]);
                    cells1[4, 4].PutValue(row["党组织书记"]);
                    cells1[5, 4].PutValue(row["党组织联系人"]);
                    cells1[5, 10].PutValue(row["联系电话"]);
                    cells1[6, 3].PutValue(row["组织类别"]);
                    cells1[7, 6].PutValue(row["党组织所在单位情况"]);
                    DataTable dtB01s = new DataTable();
                    // The empty table passed in is discarded; the variable receives the query
                    // result returned by the method.
                    dtB01s = GetB01sByD00(row,dtB01s);
                    string cellB01SqZk = row["党组织所在单位情况"] + "";
                    // The unit situation text selects the layout. "Same as parent" writes no unit
                    // data, and "joint branch" spreads units over two sheets. Any other value
                    // writes a unit only when exactly one is linked.
                    if (cellB01SqZk.Trim() == "与上级党组织相同")
                    {//与上级相同
                    }
                    else if (cellB01SqZk.Trim() == "联合支部")
                    {//联合支部
                        int cellB01Count = dtB01s.Rows.Count;
                        if (dtB01s != null && cellB01Count > 0)
                        {
                            // The first linked unit fills the main sheet; the remaining units are
                            // listed on the second worksheet.
                            DataRow rowB01 = dtB01s.Rows[0];
                            cells1[11, 6].PutValue(rowB01["单位名称"]);
                            cells1[12, 3].PutValue(rowB01["单位类别"]);
                            cells1[13, 7].PutValue(rowB01["单位建立党组织情况"]);
                            cells1[15, 2].PutValue(rowB01["党组织所在单位代码"]);
                            Worksheet sheetB01 = book1.Worksheets[1];
                            Cells cells2 = sheetB01.Cells;
                            // The second sheet's heading, with the organization name and today's
                            // date, is filled only when there are further units to list.
                            if (cellB01Count > 1)
                            {
                                cells2[1, 2].PutValue(row["党组织名称"]);
                                cells2[1, 5].PutValue(DateTime.Now.ToString(" yyyy 年 MM 月 dd 日"));
                            }
                            for (int j = 1; j < cellB01Count; j++)
                            {
                                // The listing starts at row index 3 for the second unit, so with
                                // three units the second and third land on rows 3 and 4.
                                int curRowIndex = j + 2;
                                rowB01 = dtB01s.Rows[j];
                                cells2[curRowIndex, 1].PutValue(rowB01["单位名称"]);
                                cells2[curRowIndex, 3].PutValue(rowB01["单位类别"]);
                                cells2[curRowIndex, 4].PutValue(rowB01["党组织所在单位代码"]);
                            }
                        }
                    }
                    else
                    {//其他情况
                        // Because the lookup LEFT JOINs from D01, an organization with no linked
                        // unit still returns one row whose unit columns are DBNull, so this branch
                        // runs for it as well.
                        if (dtB01s != null && dtB01s.Rows.Count == 1)
                        {
                            DataRow rowB01 = dtB01s.Rows[0];
                            cells1[11, 6].PutValue(rowB01["单位名称"]);
                            cells1[12, 3].PutValue(rowB01["单位类别"]);
                            cells1[13, 7].PutValue(rowB01["单位建立党组织情况"]);
                            cells1[15, 2].PutValue(rowB01["党组织所在单位代码"]);
                        }
                    }
                    book1.Save(reportFileName);
                }
                // A single result passes the workbook's path relative to the application root; any
                // other count, including zero, zips the whole output folder.
                if (rowCount == 1)
                {
                    form.Ctx.Put("fileName", reportFileName.Replace(Constant.AppPath, ""));
                    return mapping.FindForward("other");
                }
                else
                {
                    string zipfileName = "党组织信息采集表-" + DateTime.Now.ToString("yyyyMMddhhmmss");
                    string[] strZipfileNames = new string[2];
                    strZipfileNames[0] = filePath;
                    // The first entry is the folder to compress and the second is the target
                    // archive path under TEMP_FILE_PATH.
                    strZipfileNames[1] = Constant.AppPath + TEMP_FILE_PATH + zipfileName + ".zip";
                    CompressData compressData = new CompressData();
                    compressData.ZipFileMain(strZipfileNames);

                    // Only the archive's base name, without folder or ".zip", is passed on here.
                    form.Ctx.Put("fileName", zipfileName);
                }

            }
            catch (Exception ex)
            {
                // Any exception from the steps above ends in the fail forward; workbooks already
                // saved remain in the output folder.
                vctx.Put("error", ex.Message);
                vctx.Put("errInfo", ex.Message);
                return mapping.FindForward("fail");
            }

            return mapping.FindForward("other");
        }
        /// <summary>
        /// Fetches every unit linked to the organization in dr["D00"]. Category and
        /// party-organization status are built as code plus caption from ZB_Output_Standard groups
        /// ZB04 and ZB91, and the unit code comes from ZB02. The query runs through
        /// SolraDex.DataMove.Data.DataSource, not the source used for the main report query.
        /// </summary>
        private static DataTable GetB01sByD00(DataRow dr, DataTable dtB01s)
        {
            string sql = @"
                                          SELECT    B01.B0101 [单位名称] ,
                                                    zb04_2.OutDmcod + ' ' + zb04_2.OutDmCpt [单位类别] ,
                                                    ZB91.OutDmcod + ' ' + ZB91.OutDmCpt [单位建立党组织情况] ,
                                                    ZB02.DmLevCod [党组织所在单位代码]
                                          FROM      dbo.D01 D01
                                                    LEFT JOIN dbo.D01_B01_R ON D01_B01_R.D00 = D01.D00
                                                    LEFT JOIN dbo.B01 ON B01.B00 = D01_B01_R.B00
                                                    LEFT JOIN dbo.ZB_Output_Standard zb04_2 ON zb04_2.Dmcod = B01.B0131
                                                                                               AND zb04_2.DmGrp = 'ZB04'
                                                    LEFT JOIN ZB02 ON ZB02.DmCod = B01.B00
                                                    LEFT JOIN B99 ON B99.B00 = B01.B00
                                                    LEFT JOIN dbo.ZB_Output_Standard ZB91 ON ZB91.Dmcod = B99.B9911
                                                                                             AND ZB91.DmGrp = 'ZB91'
                                            WHERE   D01.D00 = '" + (dr["D00"] + "").Replace("'", "''") + "'";
            dtB01s = SolraDex.DataMove.Data.DataSource.ExecuteQuery(sql);
            return dtB01s;
        }
        /// <summary>
        /// Scans the fixed block of rows 0–19 and columns 0–49 and replaces any cell whose text
        /// contains "$" with its Velocity rendering under vctx. Placeholders outside that block
        /// stay as typed. Values are compared through ToString and are written back as strings, and
        /// the method returns true in every case.
        /// </summary>
        bool ExectCtxString(VelocityContext vctx, Worksheet tempsheet)
        {
            int rowNum = 20;
            int colNum = 50;
            string colValue = "";
            for (int i = 0; i < rowNum; i++)
            {
                for (int j = 0; j < colNum; j++)
                {
                    colValue = "";
                    if (tempsheet.Cells[i, j].Value != null)
                    {
                        colValue = tempsheet.Cells[i, j].Value.ToString();
                    }
                    if (colValue != "" && colValue.IndexOf("$") >= 0)
                    {
                        tempsheet.Cells[i, j].PutValue(VelocityHelper.EvaluateString(vctx, colValue));//给各单元格赋值
                    }
                }
            }
            return true;
        }

    }
}
