/*
 * Builds an Excel download from one of two sources: two semicolon-separated SQL queries stored in
 * the form context, or an XML table posted in the request. The chosen data becomes one or two
 * DataTables. These are written to a two-sheet workbook, the leading key columns are hidden, and
 * the result is saved under a GUID-named temp file. That file is then streamed back in the HTTP
 * response.
 */
using Aspose.Cells;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Report.Data;
using System;
using System.Data;
using System.IO;
using System.Web;
using System.Xml;


namespace SolraDex.Report.Web.Controller
{
    internal class SQL2toDownLoadAction : global::SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Returns the "fail" forward, with a message put under "error" in form.Ctx, when there is
        /// no SQL or the posted XML yields no table; otherwise it writes the workbook to the
        /// response.
        /// </summary>
        public override global::SolraDex.ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response
            , global::SolraDex.ezWeb.Action.ActionForm form, global::SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            // Appending "" turns a missing value into an empty string.
            string sql = form.Ctx.Get("SQL") + "";
            string[] arry;
            char[] split = ";".ToCharArray();

            // A non-empty excelxml takes precedence over the SQL; then only dt1 is filled, and the
            // history sheet stays empty.
            string excelxml = request["excelxml"] ?? "";
            System.Data.DataTable dt1 = null;
            System.Data.DataTable dt2 = null;

            if (excelxml == "")
            {
                if ((sql ?? "") == "")
                {
                    form.Ctx.Put("error", "请关闭本页，重新点击输出按钮！");
                    return mapping.FindForward("fail");
                }
                // For example, "select a;select b" gives arry[0] as the current-data query and
                // arry[1] as the history query.
                arry = sql.Split(split);
                dt1 = DataSource.ExecuteQuery(arry[0]);
                dt2 = DataSource.ExecuteQuery(arry[1]);
            }
            else
            {
                try
                {
                    //对小于号 大于号 单引号转译 解决导出XML错误的问题
                    excelxml = HttpUtility.UrlDecode(excelxml);
                    excelxml = excelxml.Replace("&lt;", "<").Replace("&gt;", ">");
                    excelxml = excelxml.Replace("<br>", "");

                    XmlDocument doc = new XmlDocument();
                    // With no resolver, LoadXml does not fetch external resources referenced by
                    // the XML.
                    doc.XmlResolver = null;
                    doc.LoadXml(excelxml);
                    XmlNodeReader reader = new XmlNodeReader(doc);
                    System.Data.DataSet ds = new System.Data.DataSet();
                    ds.ReadXml(reader);
                    // ReadXml infers tables from the element structure, and only the first
                    // inferred table is exported.
                    dt1 = (ds.Tables.Count > 0) ? ds.Tables[0] : null;
                    if (dt1 == null)
                    {
                        form.Ctx.Put("error", "输出到excel出错！");
                        return mapping.FindForward("fail");
                    }
                }
                catch (Exception)
                {
                    form.Ctx.Put("error", "输出到excel出错！");
                    return mapping.FindForward("fail");
                }
            }
            string keycount = request["keycount"];

            // 以随机数创建xls
            string randomid = "" + Guid.NewGuid();
            // A GUID file name keeps concurrent downloads from overwriting each other's files.
            string filename = Constant.AppPath + @"modules\report\doc\temp\" + randomid + ".xls";

            // excel Aspose设置
            Aspose.Cells.License license = new Aspose.Cells.License();
            // The license is looked for first under bin, then under modules\report\bin; if neither
            // exists, SetLicense is not called.
            if (System.IO.File.Exists(Constant.AppPath + @"\bin\cellLic.lic"))
                license.SetLicense(Constant.AppPath + @"\bin\cellLic.lic");
            else if (System.IO.File.Exists(Constant.AppPath + @"\modules\report\bin\cellLic.lic"))
                license.SetLicense(Constant.AppPath + @"\modules\report\\bin\cellLic.lic");

            Aspose.Cells.Workbook wk = new Aspose.Cells.Workbook();
            Worksheet sheet1 = wk.Worksheets[0];
            // The sheet is copied before any data is imported, so the second sheet starts empty.
            int sheetIndex = wk.Worksheets.AddCopy(0);
            Worksheet sheet2 = wk.Worksheets[sheetIndex];

            sheet1.Name = "当前数据";
            sheet1.Cells.ImportDataTable(dt1, true, "A1");
            sheet2.Name = "历史数据";
            if (dt2 != null)
                sheet2.Cells.ImportDataTable(dt2, true, "A1");
            // keycount is the number of leading columns hidden on both sheets; for example, 2
            // hides columns A and B.
            for (int i = 0; i < int.Parse(keycount); i++)
            {
                sheet1.Cells.HideColumn(byte.Parse(i.ToString()));
                sheet2.Cells.HideColumn(byte.Parse(i.ToString()));
            }

            wk.Save(filename);

            // Clearing the buffered output first means only the file bytes are sent.
            response.Buffer = true;
            response.Clear();
            // 设置附件头
            response.ContentType = "application/vnd.ms-excel";
            // 文件写入Response，实现流格式下载
            response.WriteFile(filename);
            response.Flush();
            response.End();
            return mapping.FindForward("other");
        }
    }
}
