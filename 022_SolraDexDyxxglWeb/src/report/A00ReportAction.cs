/*
 * Exports query results or posted XML to an Excel workbook built with Aspose.Cells, and streams
 * the file to the browser as a download. The single action pages the rows counted in tempTableA00
 * into worksheets of 20000 rows each. For each page it fills in the page bounds of a SQL template
 * held in the session. Each imported sheet gets its code headers replaced by Chinese labels,
 * per-column widths and alignment, leading key columns removed and data rows wrapped. The workbook
 * is saved under a GUID-named temp file, and that file is written to the response.
 */
using System;
using System.Text;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb;
using SolraDex.Report.Data;
using System.Web;
using System.IO;
using NVelocity;
using SolraDex.ezWeb.Template;
using SolraDex.BAP.Util;
using Aspose.Cells;
using SolraDex.Dyxxgl.Web.Common;
using System.Data;


namespace SolraDex.Dyxxgl.Web.report
{
    class A00ReportAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Relative to Constant.AppPath. Each export adds a new GUID file name here, so concurrent
        /// requests write separate files.
        /// </summary>
        public string TEMP_FILE_PATH = "modules\\report\\doc\\temp\\";


        /// <summary>
        /// 输出到excel的参考：
        /// 需要的字段：sqlid(Session里保存的SQL)或excelxml, keycount(姓名前隐藏列的数量);
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            // One workbook collects every page; each loop pass fills one worksheet and the
            // workbook is saved once after the loop.
            Workbook wb = new Workbook();

            //设置默认的样式为宋体，10号字体
            wb.DefaultStyle.Font.Size = 10;
            wb.DefaultStyle.Font.Name = "宋体";

            string guid = Guid.NewGuid().ToString();
            string filepath = Constant.AppPath + TEMP_FILE_PATH + guid + ".xls";

            string sqlName = "SQL";
            string excelName = "excelxml";
            // The row count decides how many sheets are produced, even when the data later comes
            // from posted XML.
            int exportCount = Convert.ToInt32(SolraDex.Report.Data.DataSource.ExecuteScalar("select count(1) from tempTableA00"));
            int exportPageSize = 20000;
            int worksheetNum;

            // 每个工作表导出的最大行数
            string DG_sql = "";
            // Ceiling division. For example, 45000 rows gives 45000 / 20000 = 2 with remainder
            // 5000, so 3 sheets. With 0 rows the loop never runs and the workbook is saved without
            // imported data.
            worksheetNum = exportCount / exportPageSize;
            if (exportCount % exportPageSize != 0)
            {
                worksheetNum = worksheetNum + 1;
            }
            for (int i = 1; i <= worksheetNum; i++)
            {
                int numNow = exportPageSize;
                int numCountNow = i * exportPageSize;
                // The last page is clipped. With 45000 rows and i = 3, numCountNow drops from
                // 60000 to 45000 and numNow becomes 45000 - 40000 = 5000.
                if (numCountNow > exportCount)
                {
                    numCountNow = exportCount;
                    numNow = exportCount - (i - 1) * exportPageSize;
                }
                // The template is looked up under "SQL_" plus the sqlid request value. It is
                // formatted with {0} as the row count of this page and {1} as the cumulative upper
                // row bound.
                string sql = Convert.ToString(HttpContext.Current.Session[sqlName + "_" + request["sqlid"]]);
                DG_sql = sql == null ? "" : string.Format(sql, numNow, numCountNow);

                string currentSql = DG_sql;

                string strXml = request[excelName] ?? "";
                DataTable dtTest = null;

                // Posted excelxml takes priority over the session SQL. The SQL path fails only
                // when no XML was posted and no SQL template is found.
                if (strXml == "")
                {
                    if ((currentSql ?? "") == "")
                    {
                        form.Ctx.Put("error", "请关闭本页，重新点击输出按钮！");
                        return mapping.FindForward("fail");
                    }
                    dtTest = SolraDex.Report.Data.DataSource.ExecuteQuery(currentSql);
                }
                else
                {
                    try
                    {
                        strXml = HttpUtility.UrlDecode(strXml);
                        // The posted markup arrives URL-encoded with escaped angle brackets and
                        // may contain <br> tags, which would stop LoadXml from parsing it.
                        strXml = strXml.Replace("&lt;", "<").Replace("&gt;", ">");
                        strXml = strXml.Replace("<br>", "");
                        System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                        // With no resolver, LoadXml does not fetch external DTDs or entities.
                        doc.XmlResolver = null;
                        doc.LoadXml(strXml);
                        System.Xml.XmlNodeReader read = new System.Xml.XmlNodeReader(doc);
                        System.Data.DataSet ds = new System.Data.DataSet();
                        ds.ReadXml(read);
                        // DataSet.ReadXml infers tables from the element structure; only the first
                        // inferred table is exported.
                        dtTest = ds.Tables.Count > 0 ? ds.Tables[0] : null;
                        if (dtTest == null)
                        {
                            form.Ctx.Put("error", "输出到excel出错！");
                            return mapping.FindForward("fail");
                        }

                    }
                    catch (Exception ex)
                    {
                        form.Ctx.Put("error", "输出到excel出错！");
                        return mapping.FindForward("fail");
                    }
                }



                string keycount = request["keycount"];

                Aspose.Cells.License license = new Aspose.Cells.License();

                // The license file is searched first under bin and then under modules\report\bin.
                // If neither exists, no license is set.
                if (System.IO.File.Exists(Constant.AppPath + "\\bin\\cellLic.lic"))
                    license.SetLicense(Constant.AppPath + "\\bin\\cellLic.lic");
                else if (System.IO.File.Exists(Constant.AppPath + "\\modules\\report\\bin\\cellLic.lic"))
                    license.SetLicense(Constant.AppPath + "\\modules\\report\\" + "\\bin\\cellLic.lic");

                Worksheet cws = wb.Worksheets[0];

                // A new workbook already has one sheet, so a sheet is added only from the second
                // page on, and sheet i - 1 then receives page i.
                if (i != 1)
                {
                    wb.Worksheets.Add();
                }

                cws = wb.Worksheets[i - 1];

                // With true, the column names land in row 0 and data starts at row 1. The header
                // loop below and the row loop later depend on that layout.
                cws.Cells.ImportDataTable(dtTest, true, "A1");

                // Column styles are set first and the header cell style last, so the bold centred
                // header overrides the column's left alignment.
                for (int n = 0; n <= int.Parse(cws.Cells.MaxColumn.ToString()); n++)
                {
                    Cell cell = cws.Cells[0, n];
                    string cellval = cell.Value + "";
                    string cellval_ch = "";
                    switch (cellval)
                    {

                        case "name":
                            cellval_ch = "姓名";
                            break;

                        case "dmcpt":
                            cellval_ch = "处室";
                            break;

                        case "part":
                            cellval_ch = "单位";
                            break;

                        case "job":
                            cellval_ch = "职务";
                            break;

                        case "errdsc":
                            cellval_ch = "错误描述";
                            break;

                        default:
                            cellval_ch = cellval;
                            break;

                    }

                    cws.Cells.Columns[(byte)n].Style.IsTextWrapped = true;
                    cws.Cells.Columns[(byte)n].Style.VerticalAlignment = TextAlignmentType.Top;
                    cws.Cells.Columns[(byte)n].Style.HorizontalAlignment = TextAlignmentType.Left;

                    if (cellval_ch == "姓名")
                    {
                        cellval_ch = "姓　名";

                        cws.Cells.SetColumnWidthPixel(n, 56);
                        cws.Cells.Columns[(byte)n].Style.HorizontalAlignment = TextAlignmentType.Center;
                    }
                    else if (cellval_ch.Contains("职务") && !cellval_ch.Contains("专业技术"))
                    {

                        cws.Cells.SetColumnWidthPixel(n, 109);
                    }
                    else if (cellval_ch == "出生年月")
                    {
                        cws.Cells.SetColumnWidthPixel(n, 64);
                        cws.Cells.Columns[(byte)n].Style.HorizontalAlignment = TextAlignmentType.Center;
                    }
                    else if (cellval_ch.Replace(" ", "") == "籍贯")
                    {
                        cellval_ch = "籍贯";
                        cws.Cells.SetColumnWidthPixel(n, 41);
                    }
                    else if (cellval_ch == "文化程度")
                    {
                        // An embedded line break, together with IsTextWrapped, splits the header
                        // across two lines so the column can stay narrow.
                        cellval_ch = "文化\r\n程度";
                        cws.Cells.SetColumnWidthPixel(n, 81);
                    }
                    else if (cellval_ch == "毕业院校及专业")
                    {
                        cellval_ch = "毕业院校\r\n及专业";
                        cws.Cells.SetColumnWidth(n, 9.5);
                        cws.Cells.Columns[(byte)n].Style.HorizontalAlignment = TextAlignmentType.Left;
                    }
                    else if (cellval_ch == "专业技术职务")
                    {
                        cellval_ch = "专业技术\r\n职务";
                        cws.Cells.SetColumnWidthPixel(n, 75);

                    }
                    else if (cellval_ch == "入党时间")
                    {
                        cellval_ch = "入党\r\n时间";
                        cws.Cells.SetColumnWidthPixel(n, 63);
                        cws.Cells.Columns[(byte)n].Style.HorizontalAlignment = TextAlignmentType.Center;
                    }
                    else if (cellval_ch == "参加工作时间")
                    {
                        cellval_ch = "参加工\r\n作时间";
                        cws.Cells.SetColumnWidthPixel(n, 64);
                        cws.Cells.Columns[(byte)n].Style.HorizontalAlignment = TextAlignmentType.Center;
                    }
                    else if (cellval_ch == "任现职时间")
                    {
                        cellval_ch = "任现职\r\n时间";
                        cws.Cells.SetColumnWidthPixel(n, 66);

                        cws.Cells.Columns[(byte)n].Style.HorizontalAlignment = TextAlignmentType.Center;
                    }
                    else if (cellval_ch == "任现职级时间" || cellval_ch == "任现级时间")
                    {
                        cellval_ch = "任现职\r\n级时间";
                        cws.Cells.SetColumnWidthPixel(n, 66);
                        cws.Cells.Columns[(byte)n].Style.HorizontalAlignment = TextAlignmentType.Center;
                    }
                    else if (cellval_ch == "备注")
                    {
                        cellval_ch = "备　　注";
                        cws.Cells.SetColumnWidthPixel(n, 133);
                    }
                    else if (cellval_ch == "年龄" || cellval_ch =="性别" || cellval_ch =="民族" || cellval_ch.EndsWith("年月") || cellval_ch.EndsWith("时间") || cellval_ch.EndsWith("日期"))
                    {
                        cws.Cells.Columns[(byte)n].Style.HorizontalAlignment = TextAlignmentType.Center;
                        cws.AutoFitColumn(n);
                    }
                    else
                    {
                        cws.AutoFitColumn(n);
                    }





                    cell.PutValue(cellval_ch);
                    cell.Style.Font.Size = 10;
                    cell.Style.Font.Name = "黑体";
                    cell.Style.Font.IsBold = true;
                    cell.Style.HorizontalAlignment = TextAlignmentType.Center;
                    cell.Style.VerticalAlignment = TextAlignmentType.Top;
                    cell.Style.IsTextWrapped = true;
                    cell.Style.Borders[BorderType.BottomBorder].LineStyle = CellBorderType.Thin;
                }

                // The header row height is fitted only after every label, with its line breaks,
                // has been written. The 8 extra pixels are added on top of the fitted height.
                cws.AutoFitRow(0, byte.Parse("0"), byte.Parse(cws.Cells.Columns.Count.ToString()));

                cws.Cells.SetRowHeightPixel(0, cws.Cells.GetRowHeightPixel(0) + 8);
                // keycount must be a numeric request value, or int.Parse throws. Column 0 is
                // deleted that many times, so each deletion shifts the remaining columns, and
                // their widths, one place left. For example, keycount = 2 removes the first two
                // imported columns.
                for (int j = 0; j < int.Parse(keycount); j++)
                {
                    cws.Cells.DeleteColumn(0);
                }


                int rowcount = dtTest.Rows.Count;

                // The loop starts at 1 because row 0 holds the header. rowcount data rows
                // therefore end at row index rowcount.
                for (int j = 1; j <= rowcount; j++)
                {
                    cws.Cells.Rows[j].Style.Font.Name = "宋体";
                    cws.Cells.Rows[j].Style.Font.Size = 10;

                    cws.Cells.Rows[j].Style.IsTextWrapped = true;

                    cws.AutoFitRow(j, byte.Parse("0"), byte.Parse(cws.Cells.Columns.Count.ToString()));
                }

                cws.PageSetup.Orientation = PageOrientationType.Landscape;

                // Posted XML is not paged by the SQL bounds, so only the first sheet is built from
                // it.
                if (strXml != "")
                {
                    break;
                }
            }
            wb.Save(filepath);

            response.Charset = "GB2312";
            response.ContentEncoding = System.Text.Encoding.UTF8;
            response.Buffer = true;
            response.Clear();
            // Every download from this action gets the same URL-encoded name with an .xls
            // extension.
            string fileName = System.Web.HttpUtility.UrlEncode("输出文件");
            // excel，word，ppt的ContentType 分别为"application/vnd.ms-excel","application/msword","application/vnd.ms-powerpoint"
            response.AddHeader("Content-Disposition", "attachment;filename=" + fileName + ".xls");
            response.ContentType = "application/vnd.ms-excel";
            // The file content is written from the saved temp file, so wb.Save must finish before
            // this call.
            response.WriteFile(filepath);
            response.Flush();
            response.End();
            return mapping.FindForward("other");
        }

    }
}
