/*
 * Builds an Excel (.xls) download with Aspose.Cells from one of two sources: a posted, URL-encoded
 * XML table, or SQL text stored in the session under "SQL_" plus the request's sqlid. The
 * resulting DataTable is written to the first worksheet with its column names as row 0. Each
 * header is relabelled, sized and styled, and a number of leading columns given by "keycount" is
 * then removed. For the "UnitMC" template, extra per-cell font sizing and page setup are applied
 * through setMargin, which is called only after all formatting. The workbook is saved under a GUID
 * name in the report temp folder and streamed back as an attachment.
 */
using System;
using Aspose.Cells;
using System.IO;
using System.Data;
using System.Text;
using SolraDex.ezWeb.Action;
using System.Web;
using System.Xml;
using SolraDex.ezWeb;
using SolraDex.Report.Data;


namespace SolraDex.Report.Web.Controller
{
    /// <summary>
    /// Action for the ezWeb controller; the framework calls Execute with the current request,
    /// response, form and mapping.
    /// </summary>
    class SQLtoDownLoadAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Failures put an "error" entry into form.Ctx and return the "fail" forward. On success
        /// the file is written straight into the response, which is then ended, and "other" is
        /// returned.
        /// </summary>
        public override SolraDex.ezWeb.Action.ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            // The user agent is only read near the end, where it decides whether the download file
            // name is URL-encoded.
            string sys = request.Headers["USER-AGENT"] ?? "";

            // Convert.ToString turns a missing session entry into an empty string, which the check
            // below treats as "no query".
            string sSQL = Convert.ToString(HttpContext.Current.Session["SQL_" + request["sqlid"]]);
            // 获取excel字符串
            string excelxml = request["excelxml"] ?? "";

            string templateName = request["template"] ?? "";

            DataTable dbData = null;

            // Posted XML takes precedence, so the session SQL is only used when no excelxml
            // parameter was sent.
            if (excelxml == "")
            {
                // The SQL is probably gone from the session, so the user is told to reopen the
                // page and click output again.
                if ((sSQL ?? "") == "")
                {
                    form.Ctx.Put("error", "请关闭本页，重新点击输出按钮！");
                    return mapping.FindForward("fail");
                }

                // The result table from DataSource.ExecuteQuery is exported as is; its column
                // names become the header row.
                dbData = DataSource.ExecuteQuery(sSQL);
            }
            else
            {
                try
                {
                    // 解码字符串
                    excelxml = System.Web.HttpUtility.UrlDecode(excelxml);
                    
                    // 解码缺陷处理
                    excelxml = excelxml.Replace("&lt;", "<").Replace("&gt;", ">");
                    // After &lt; and &gt; are unescaped, escaped tags become real markup. A bare
                    // <br> would then be an unclosed element and make the XML load fail, so it is
                    // stripped.
                    excelxml = excelxml.Replace("<br>", "");
                    
                    byte[] mybyte = System.Text.Encoding.UTF8.GetBytes(excelxml);
                    System.IO.MemoryStream mystream = new System.IO.MemoryStream(mybyte);

                    // 验证是否有非法字符格式
                    XmlDocument myxml = new XmlDocument();
                    // With a null resolver, external DTDs and entities referenced in the posted
                    // XML are not fetched.
                    myxml.XmlResolver = null;
                    // Malformed XML throws here, and the catch below turns that into the "fail"
                    // forward.
                    myxml.Load(mystream);
                    // The parsed document is serialised again and reloaded below, so the DataSet
                    // reads the normalised markup.
                    excelxml = myxml.InnerXml;

                    // 读取到dataset
                    XmlDocument xml = new XmlDocument();
                    xml.XmlResolver = null;
                    xml.LoadXml(excelxml);
                    XmlNodeReader reader = new XmlNodeReader(xml);
                    DataSet set = new DataSet();
                    // ReadXml infers the schema from the markup. For example,
                    // <root><row><name>A</name></row><row><name>B</name></row></root> gives a
                    // table "row" with a column "name" and two rows.
                    set.ReadXml(reader);

                    // Only the first inferred table is exported; XML that yields no table is
                    // reported as an export error.
                    dbData = set.Tables.Count > 0 ? set.Tables[0] : null;

                    if (dbData == null)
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


            // Number of leading columns to drop after formatting; it is parsed with int.Parse
            // later, so it must be numeric.
            string keycount = request["keycount"];


            // A fresh GUID per request keeps concurrent exports from overwriting each other's temp
            // file.
            string filename = Guid.NewGuid() + "";

            // The path is AppPath plus ReportConstant.TEMP_FILE_PATH, so that constant has to end
            // with a path separator.
            string newfile = SolraDex.ezWeb.Constant.AppPath + ReportConstant.TEMP_FILE_PATH + filename + ".xls";

            Aspose.Cells.License License = new Aspose.Cells.License();
            // The license file is looked for first under bin, then under modules\report\bin; if
            // neither exists, no license is set.
            if (System.IO.File.Exists(SolraDex.ezWeb.Constant.AppPath + "\\bin\\cellLic.lic"))
                License.SetLicense(SolraDex.ezWeb.Constant.AppPath + "\\bin\\cellLic.lic");
            else if (System.IO.File.Exists(SolraDex.ezWeb.Constant.AppPath + "\\modules\\report\\bin\\cellLic.lic"))
                License.SetLicense(SolraDex.ezWeb.Constant.AppPath + "\\modules\\report\\" + "\\bin\\cellLic.lic");

            // The default style (10 pt) applies to cells that get no explicit style below.
            Aspose.Cells.Workbook workbook = new Aspose.Cells.Workbook();
            workbook.DefaultStyle.Font.Size = 10;
            workbook.DefaultStyle.Font.Name = "宋体";
            Aspose.Cells.Worksheet wkst = workbook.Worksheets[0];


            // With the header flag set to true, column names land in row 0 starting at A1, and
            // data rows start at row 1.
            wkst.Cells.ImportDataTable(dbData, true, "A1");


            // 调整列宽
            for (int i = 0; i <= int.Parse(wkst.Cells.MaxColumn.ToString()); i++)
            {
                // Row 0 holds the imported column names; each one is relabelled and its column
                // sized in this pass.
                Aspose.Cells.Cell header = wkst.Cells[0, i];
                string columnname = header.Value + "";
                string columnname2 = "";
                // Translates a few raw field names into Chinese labels; any other name passes
                // through unchanged to the width rules below.
                switch (columnname)
                {
                    case "name":
                        columnname2 = "姓名";
                        break;
                    case "dmcpt":
                        columnname2 = "处室";
                        break;
                    case "part":
                        columnname2 = "单位";
                        break;
                    case "job":
                        columnname2 = "职务";
                        break;
                    case "errdsc":
                        columnname2 = "错误描述";
                        break;
                    default:
                        columnname2 = columnname;
                        break;
                }


                // Column-wide defaults are set first so that the branches below can override only
                // the horizontal alignment.
                wkst.Cells.Columns[(byte)i].Style.IsTextWrapped = true;
                wkst.Cells.Columns[(byte)i].Style.VerticalAlignment = TextAlignmentType.Top;
                wkst.Cells.Columns[(byte)i].Style.HorizontalAlignment = TextAlignmentType.Left;
                // The if-chain stops at the first match, so order matters. For example, "专业技术职务"
                // contains "职务" but is excluded from the second branch and reaches its own branch
                // further down.
                if (columnname2 == "姓名")
                {
                    columnname2 = "姓 名";
                    wkst.Cells.SetColumnWidthPixel(i, 56);
                    wkst.Cells.Columns[(byte)i].Style.HorizontalAlignment = TextAlignmentType.Center;
                }
                else if (columnname2.Contains("职务") && !columnname2.Contains("专业技术"))
                {
                    columnname2 = "现任职务";
                    wkst.Cells.SetColumnWidthPixel(i, 109);
                }
                else if (columnname2 == "出生年月")
                {
                    wkst.Cells.SetColumnWidthPixel(i, 75);
                    wkst.Cells.Columns[(byte)i].Style.HorizontalAlignment = TextAlignmentType.Center;
                }
                else if (columnname2.Replace(" ", "") == "籍贯")
                {
                    columnname2 = "籍贯";
                    wkst.Cells.SetColumnWidthPixel(i, 41);
                    wkst.Cells.Columns[(byte)i].Style.HorizontalAlignment = TextAlignmentType.Center;
                }
                else if (columnname2 == "文化程度")
                {
                    // The embedded \r\n together with text wrapping forces a two-line header so
                    // the fixed narrow width still fits.
                    columnname2 = "文化\r\n程度";
                    wkst.Cells.SetColumnWidthPixel(i, 81);
                }
                else if (columnname2 == "毕业院校及专业")
                {
                    columnname2 = "毕业院校\r\n及专业";
                    wkst.Cells.SetColumnWidthPixel(i, 93);
                    wkst.Cells.Columns[(byte)i].Style.HorizontalAlignment = TextAlignmentType.Left;
                }
                else if (columnname2 == "专业技术职务")
                {
                    columnname2 = "专业技\r\n术职务";
                    wkst.Cells.SetColumnWidthPixel(i, 68);
                    wkst.Cells.Columns[(byte)i].Style.HorizontalAlignment = TextAlignmentType.Center;
                }
                else if (columnname2 == "入党时间")
                {
                    columnname2 = "入党\r\n时间";
                    wkst.Cells.SetColumnWidthPixel(i, 64);
                    wkst.Cells.Columns[(byte)i].Style.HorizontalAlignment = TextAlignmentType.Center;
                }
                else if (columnname2 == "参加工作时间")
                {
                    columnname2 = "参加工\r\n作时间";
                    wkst.Cells.SetColumnWidthPixel(i, 64);
                    wkst.Cells.Columns[(byte)i].Style.HorizontalAlignment = TextAlignmentType.Center;
                }
                else if (columnname2 == "任现职时间" || columnname2 == "任现职的时间")
                {
                    columnname2 = "任现职\r\n时\u3000间";
                    wkst.Cells.SetColumnWidthPixel(i, 66);
                    wkst.Cells.Columns[(byte)i].Style.HorizontalAlignment = TextAlignmentType.Center;
                }
                else if (columnname2 == "任现职级时间" || columnname2 == "任现级时间" || columnname2 == "任现级的时间" || columnname2 == "任现职级的时间" || columnname2 == "任现级别的时间" || columnname2 == "任现级别时间")
                {
                    columnname2 = "任现级\r\n别时间";
                    wkst.Cells.SetColumnWidthPixel(i, 66);
                    wkst.Cells.Columns[(byte)i].Style.HorizontalAlignment = TextAlignmentType.Center;
                }
                else if (columnname2.Replace(" ", "") == "备注")
                {
                    // Full-width spaces spread the two characters across the wide column.
                    columnname2 = "备\u3000\u3000注";
                    wkst.Cells.SetColumnWidthPixel(i, 133);
                }
                else if (columnname2 == "年龄" || columnname2 == "性别" || columnname2 == "民族" || columnname2.EndsWith("年月") || columnname2.EndsWith("时间") || columnname2.EndsWith("日期"))
                {
                    wkst.Cells.Columns[(byte)i].Style.HorizontalAlignment = TextAlignmentType.Center;
                    wkst.AutoFitColumn(i);
                }
                else if (columnname2 == "认定类别" || columnname2 == "熟悉领域" || columnname2 == "培养方向" || columnname2 == "培养措施")
                {
                    wkst.Cells.SetColumnWidthPixel(i, 75);
                }
                else
                {
                    // AutoFitColumn measures the column while row 0 still holds the original
                    // heading, because the new label is only written just below.
                    wkst.AutoFitColumn(i);
                }
                // The relabelled text replaces the raw column name only after the width has been
                // decided.
                header.PutValue(columnname2);
                header.Style.Font.Size = 10;
                header.Style.Font.Name = "黑体";
                header.Style.Font.IsBold = true;
                header.Style.HorizontalAlignment = TextAlignmentType.Center;
                header.Style.VerticalAlignment = TextAlignmentType.Center;
                
                header.Style.IsTextWrapped = true;
                header.Style.Borders[BorderType.BottomBorder].LineStyle = CellBorderType.Thin;
            }
            // The header row is auto-fitted to its wrapped labels, and 8 pixels are then added as
            // padding.
            wkst.AutoFitRow(0, byte.Parse("0"), byte.Parse(wkst.Cells.Columns.Count.ToString()));
            wkst.Cells.SetRowHeightPixel(0, wkst.Cells.GetRowHeightPixel(0) + 8);
            // Each deletion shifts the columns left, so deleting column 0 keycount times removes
            // the first keycount columns. For example, keycount 2 removes the original A and B.
            // Widths and styles set above move with the remaining columns.
            for (int i = 0; i < int.Parse(keycount); i++)
            {
                wkst.Cells.DeleteColumn(0);
            }


            // Data rows are 1 to Rows.Count because row 0 is the header.
            int iEnd = dbData.Rows.Count;
            for (int index3 = 1; index3 <= iEnd; index3++)
            {
                wkst.Cells.Rows[index3].Style.Font.Name = "宋体";
                wkst.Cells.Rows[index3].Style.Font.Size = 10;
                wkst.Cells.Rows[index3].Style.IsTextWrapped = true;
                wkst.AutoFitRow(index3, byte.Parse("0"), byte.Parse(wkst.Cells.Columns.Count.ToString()));
            }

            // Landscape is the default; for UnitMC, setMargin may replace it with the template's
            // orientation.
            wkst.PageSetup.Orientation = PageOrientationType.Landscape;

            if (templateName == "UnitMC")
            {
                // The template settings carry a comma-separated list of column widths in pixels,
                // used by position.
                out_SQLInfo info = MingCeData.CreateSQL(templateName);
                string[] cw = info.ColumnsWidth.Split(',');

                Cells cells = wkst.Cells;

                // Drops columns whose header marks a sort key (排序, pIndex, order), so they are not
                // printed.
                for (int index2 = 0; index2 <= cells.MaxDataColumn; index2++)
                {
                    if (cells[0, index2].Value != null)
                    {
                        if (cells[0, index2].Value.ToString().IndexOf("排序") > -1 || cells[0, index2].Value.ToString().IndexOf("pIndex") > -1 || cells[0, index2].Value.ToString().IndexOf("order") > -1)
                        {
                            wkst.Cells.DeleteColumn(index2);
                        }
                    }
                }

                for (int i = 0; i < cw.Length; i++)
                {
                    // Widths apply to positions after the deletions above. Each entry minus 3 is
                    // used, so "60" sets 57 px; a non-numeric entry makes Convert.ToInt16 throw.
                    cells.SetColumnWidthPixel(i, Convert.ToInt16(cw[i]) - 3);
                }

                // The bound includes row 0, so the header row is visited too; the name rules skip
                // it by its label "姓 名".
                for (int j = 0; j < dbData.Rows.Count + 1; j++)
                {
                    // The first column may hold a name, then a newline, then a native-place
                    // segment, and each part is sized separately.
                    string name = cells[j, 0].Value == null ? null : cells[j, 0].Value.ToString();

                    if (name != null && name != "姓 名")
                    {
                        // The length of the part before the first newline decides its size: 3 or
                        // fewer characters stay at 10 pt, 4 characters become 7 pt, and 5 or more
                        // become 5 pt.
                        int len = name.Split('\n')[0].Length;

                        if (len > 3)
                        {
                            if (len == 4)
                            {
                                cells[j, 0].Characters(0, len).Font.Size = 7;
                            }
                            else if (len > 4)
                            {
                                cells[j, 0].Characters(0, len).Font.Size = 5;
                            }
                        }

                        // 处理籍贯
                        if (name.Split('\n').Length > 1)
                        {
                            // The second segment starts at len + 1, just after the newline, and
                            // spans jglen characters.
                            int jglen = name.Split('\n')[1].Length;

                            bool bz = false;

                            // A comma anywhere in the cell text, not just in the second segment,
                            // selects the comma variant of the sizes.
                            if (name.IndexOf(',') > -1)
                            {
                                bz = true;
                            }

                            // Lengths not matched below keep 10 pt. For example, jglen 6 gives 6
                            // pt with a comma and 5 pt without, while jglen 9 stays at 10.
                            int font = 10;
                            if (jglen == 5)
                            {
                                if (bz)
                                {
                                    font = 7;
                                }
                                else
                                {
                                    font = 6;
                                }
                            }
                            else if (jglen == 6)
                            {
                                if (bz)
                                {
                                    font = 6;
                                }
                                else
                                {
                                    font = 5;
                                }
                            }
                            else if (jglen == 7)
                            {
                                font = 5;
                            }
                            else if (jglen == 8)
                            {
                                font = 4;
                            }
                            else if (!bz && jglen == 4)
                            {
                                font = 7;
                            }
                            else if (bz && jglen == 13)
                            {
                                font = 5;
                            }
                            else if (!bz && jglen == 11)
                            {
                                font = 5;
                            }

                            cells[j, 0].Characters(len + 1, jglen).Font.Size = font;
                        }
                    }

                    // The fifth column of data rows (j > 0) is justified when longer than 3
                    // characters and left-aligned otherwise; the header is left alone.
                    if (cells[j, 4].Value != null)
                    {
                        if (cells[j, 4].Value.ToString().Length > 3 &&  j > 0)
                        {
                            cells[j, 4].Style.HorizontalAlignment = TextAlignmentType.Justify;
                        }
                        else if(cells[j, 4].Value.ToString().Length < 4 && j > 0)
                        {
                            cells[j, 4].Style.HorizontalAlignment = TextAlignmentType.Left;
                        }
                    }
                }

                // Applied after the loop; only non-negative template values override the page
                // settings.
                setMargin(workbook, info);

                // setMargin never sets the right margin, so this fixed value applies for every
                // UnitMC export.
                wkst.PageSetup.RightMargin = 0.7;
            }

            //工作簿另存为
            workbook.Save(newfile);

            #region 下载保存方式

            response.Charset = "GB2312";
            response.ContentEncoding = System.Text.Encoding.UTF8;
            response.Buffer = true;
            response.Clear();
            // Non-Firefox browsers get the URL-encoded file name, while Firefox gets the raw text.
            string fn = System.Web.HttpUtility.UrlEncode("输出文件");
            //get  the  utf8  encoding  file  name

            if (sys.ToLower().IndexOf("firefox") != -1)
                fn = "输出文件";

            response.AddHeader("Content-Disposition", "attachment;filename=" + fn + ".xls");
            response.ContentType = "application/vnd.ms-excel";
            // The saved temp file is streamed into the buffered response, and Flush and End send
            // it and finish the request.
            response.WriteFile(newfile);


            response.Flush();
            response.End();

            #endregion

            // The caller only receives this forward if execution continues past response.End.
            return mapping.FindForward("other");
        }

        /// <summary>
        /// Copies page settings from the template to every worksheet; a negative value in any field
        /// means "keep the current setting". Orientation and PaperSize are cast directly to Aspose
        /// enums, so they must hold valid enum numbers.
        /// </summary>
        private void setMargin(Aspose.Cells.Workbook workbook, SolraDex.Report.Data.out_SQLInfo SQLInfo)
        {
            foreach (Worksheet ws in workbook.Worksheets)
            {
                PageSetup pageSetup = ws.PageSetup;

                if (SQLInfo.Orientation >= 0)
                {
                    pageSetup.Orientation = (PageOrientationType)SQLInfo.Orientation;
                }

                if (SQLInfo.PaperSize >= 0)
                {
                    pageSetup.PaperSize = (PaperSizeType)SQLInfo.PaperSize;
                }

                if (SQLInfo.HeaderMargin >= 0)
                {
                    pageSetup.HeaderMargin = SQLInfo.HeaderMargin;
                }

                if (SQLInfo.TopMargin >= 0)
                {
                    pageSetup.TopMargin = SQLInfo.TopMargin;
                }

                if (SQLInfo.LeftMargin >= 0)
                {
                    pageSetup.LeftMargin = SQLInfo.LeftMargin;
                }
            }
        }
    }
}
