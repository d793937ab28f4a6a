/*
 * Builds one Excel information sheet per selected party member from a template, then returns
 * either that single workbook or a zip of all of them. Fixed-width IDs become a UNION ALL row
 * list. The template's binding file, rendered with escaped request values, supplies the query, and
 * each result row becomes a workbook saved in a timestamped folder under TEMP_FILE_PATH. Cells are
 * filled first from "$" placeholders through ExectCtxString and then from fixed positions, with
 * the landline split into area code and number.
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
    class ExportXxcjInfo2ExcelAction : SolraDex.ezWeb.Controller.Action
    {
        public static string TEMP_FILE_PATH = "modules\\report\\doc\\temp\\";
        public static string DataBindExt = ".data.xml";
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            // vctx carries raw values for cell placeholders, while sqlCtx carries SqlGuard-escaped
            // values for rendering SQL.
            VelocityContext vctx = new VelocityContext();
            VelocityContext sqlCtx = new VelocityContext();
            List<string> fileNames = new List<string>(); ;
            try
            {
                //模板名称
                string reportTemplate = WebCommon.GetContextValue(form, request, "template");
                //取得数据SQL语句
                string dataSql = "";
                // IDs arrive concatenated, 36 characters each; an empty selection returns "fail"
                // before any folder is created.
                string selectedIds = WebCommon.GetContextValue(form, request, "selectedId");
                // Defaults to "P1" when absent and goes into both contexts, escaped in the SQL
                // one, so binding SQL and cell placeholders can both reference $pClass.
                string pclass = WebCommon.GetContextValue(form, request, "pclass");
                if (string.IsNullOrEmpty(pclass))
                {
                    pclass = "P1";
                }
                vctx.Put("pClass", pclass); //正式、预备党员区分
                sqlCtx.Put("pClass", SqlGuard.Escape(pclass));
                if (selectedIds == "")
                {
                    vctx.Put("error", "请选择要输出信息采集表的人员");
                    vctx.Put("errInfo", "请选择要输出信息采集表的人员");
                    return mapping.FindForward("fail");
                }

                #region  传递报表总参数
                //通过各个范围得到组成where子句的化身列表
                //之所以放在这里写而不放入Javascript中写是为了添加查询sql语句中where字句的灵活性
                int selectedCount = selectedIds.Length / 36;
                // Integer division ignores a trailing partial chunk: 100 characters give 2 IDs,
                // and two IDs produce " select 'a' a00 union all select 'b' a00 ".
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                for (int i = 0; i < selectedCount; i++)
                {
                    string curId = selectedIds.Substring(36 * i, 36).Replace("'", "''");
                    if (i != selectedCount - 1)
                    { sb.Append(" select '").Append(curId).Append("' a00 union all"); }
                    else
                    { sb.Append(" select '").Append(curId).Append("' a00 "); }
                }
                string sqlWhereA00 = sb.ToString();
                vctx.Put("sqlWhereA00", sqlWhereA00);
                #endregion 传递报表总参数

                // reportFileName is reassigned per row, so after the loop it names the last
                // workbook saved.
                string fileName = System.Guid.NewGuid() + "";
                string reportFileName = Constant.AppPath + TEMP_FILE_PATH + fileName + ".xls";
                // Every workbook of this request is saved in this timestamped folder, which is
                // later zipped as a whole.
                string filePath = Constant.AppPath + TEMP_FILE_PATH +"xxcjb"+ DateTime.Now.ToString("yyyyMMddhhmmss");
                // Path.GetFileName restricts the template choice to files directly inside
                // OutputTemplate.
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

                // Params includes the query string and is copied second, so its value wins for
                // duplicate keys.
                foreach (string key in request.Params)
                {
                    vctx.Put(key, request.Params[key]);
                    sqlCtx.Put(key, SqlGuard.Escape(request.Params[key]));
                }
                // Re-put after the request copy so a request parameter of the same name cannot
                // override it; no escaping is applied because the quotes are already doubled.
                vctx.Put("sqlWhereA00", sqlWhereA00);
                sqlCtx.Put("sqlWhereA00", sqlWhereA00);

                if (dataSql == "")
                {
                    // Rendered once whole, then per data-source entry; with several entries, the
                    // last one enumerated supplies the executed query.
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
                // Checks bin first, then modules\report\bin; with neither present no license is
                // set.
                License xlsLicense = new License();
                if (File.Exists(Constant.AppPath + "\\bin\\cellLic.lic")) xlsLicense.SetLicense(Constant.AppPath + "\\bin\\cellLic.lic");
                else if (File.Exists(Constant.AppPath + "\\modules\\report\\bin\\cellLic.lic")) xlsLicense.SetLicense(Constant.AppPath + "\\modules\\report\\" + "\\bin\\cellLic.lic");
                for (int i = 0; i < rowCount; i++)
                {
                    DataRow row = dt.Rows[i];
                    string rowName = "党员信息采集表-" + row["姓名"] + DateTime.Now.ToString("yyyyMMddhhmmss");
                    fileNames.Add(rowName);
                    reportFileName = filePath + "\\" + rowName + ".xls";
                    Workbook book1 = new Workbook();
                    // Reopened per row so placeholders are intact for each member.
                    book1.Open(reportTemplateFileName);
                    Worksheet sheet = book1.Worksheets[0];
                    // Placeholders render before the fixed writes, which then overwrite those
                    // cells.
                    this.ExectCtxString(vctx, sheet);
                    Cells cells = sheet.Cells;
                    cells[2, 1].PutValue(row["姓名"]);
                    cells[2, 7].PutValue(row["性别"]);
                    cells[2, 9].PutValue(row["民族"]);
                    cells[3, 3].PutValue(row["公民身份证号"]);
                    cells[4, 2].PutValue(row["出生日期"]);
                    cells[5, 2].PutValue(row["学历"]);
                    cells[6, 2].PutValue(row["人员类别"]);
                    cells[7, 5].PutValue(row["所在党支部"]);
                    cells[8, 4].PutValue(row["加入党组织日期"]);
                    cells[9, 4].PutValue(row["转为正式党员日期"]);
                    cells[10, 2].PutValue(row["工作岗位"]);
                    cells[11, 4].PutValue(row["手机号"]);
                    // Cleared first so the area-code cell ends blank, rather than holding template
                    // text, when the number is not split into it.
                    cells[12, 3].PutValue("");
                    var dhm = row["固定电话"] + "";
                    // An en dash is normalized to a hyphen so both separators split the same way.
                    dhm = dhm.Replace("–", "-");
                    if (dhm.IndexOf("-") != -1)
                    {
                        var dhms = dhm.Split('-');
                        // Only a single separator splits; "010-1234-5678" has three parts and
                        // writes neither part.
                        if (dhms.Length == 2)
                        {
                            cells[12, 3].PutValue(dhms[0]);
                            cells[12, 7].PutValue(dhms[1]);
                        }
                    }
                    else if (dhm.Length > 8)
                    {
                        // Without a separator, a string longer than 8 characters is split with the
                        // last 8 as the number and the rest as the area code, so "01012345678"
                        // gives "010" and "12345678".
                        cells[12, 3].PutValue(dhm.Substring(0,dhm.Length-8));
                        cells[12, 7].PutValue(dhm.Substring(dhm.Length - 8));
                    }
                    else if (dhm.Length<9)
                    {
                        // The remaining case, 8 characters or fewer including empty, goes entirely
                        // into the number cell.
                        cells[12, 7].PutValue(dhm);
                    }
                    cells[13, 5].PutValue(row["家庭住址"]);
                    cells[14, 3].PutValue(row["党籍状态"]);
                    cells[15, 3].PutValue(row["是否为失联党员"]);
                    cells[15, 9].PutValue(row["失去联系日期"]);
                    cells[16, 9].PutValue(row["是否为流动党员"]);
                    cells[17, 4].PutValue(row["外出流向"]);
                    book1.Save(reportFileName);
                }
                // One result passes the workbook's path relative to the application root; any
                // other count, including zero, zips the output folder.
                if (rowCount == 1)
                {
                    form.Ctx.Put("fileName", reportFileName.Replace(Constant.AppPath, ""));
                    return mapping.FindForward("other");
                }
                else
                {
                    string zipfileName = "党员信息采集表-" + DateTime.Now.ToString("yyyyMMddhhmmss");
                    string[] strZipfileNames = new string[2];
                    strZipfileNames[0] = filePath;
                    strZipfileNames[1] = Constant.AppPath + TEMP_FILE_PATH + zipfileName + ".zip";
                    CompressData compressData = new CompressData();
                    compressData.ZipFileMain(strZipfileNames);

                    // Passes the archive's path relative to the application root, including the
                    // ".zip" extension.
                    form.Ctx.Put("fileName", strZipfileNames[1].Replace(Constant.AppPath, ""));
                }

            }
            catch (Exception ex)
            {
                // Any exception above leads to the fail forward; workbooks already saved stay in
                // the folder.
                vctx.Put("error", ex.Message);
                vctx.Put("errInfo", ex.Message);
                return mapping.FindForward("fail");
            }

            return mapping.FindForward("other");
        }

        /// <summary>
        /// Rewrites each cell in rows 0–19 and columns 0–49 whose text contains "$" with its
        /// Velocity rendering under vctx, storing the result as a string. Cells outside that block
        /// are not rendered, and the method returns true in every case.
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
