/*
 * Builds an Excel download from tabular data. The rows come either from a SQL statement saved in
 * session or from XML posted in the request. Execute loads the rows into an Aspose.Cells
 * worksheet, relabels and sizes the header columns, can group rows under merged heading rows by
 * one or two columns, adds an optional title row, saves a temporary .xls file and streams it back
 * as an attachment. The static helpers all work on the same worksheet, and getColumnLocation and
 * insertDefultRow read row 0. Grouping and column hiding therefore have to happen before Execute
 * deletes that header row.
 */
using System;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Data;
using System.IO;
using System.Data.OleDb;
using System.Xml;
using SolraDex.Report.Data;
using Aspose.Cells;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

namespace SolraDex.Report.Web.Controller
{
    /// <summary>
    /// Framework action: Execute reports failures by putting an "error" message in form.Ctx and
    /// returning the "fail" forward.
    /// </summary>
    class SQLtoDownLoadGroupAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            //SQL
            string strSQL = Convert.ToString(HttpContext.Current.Session["SQL_" + request["sqlid"]]);
            //excelxml
            string strExcelXML = request["excelxml"] == null ? "" : request["excelxml"];

            // Stays null only on paths that return early, so every later use of dt has a table.
            DataTable dt = null;
            if (strExcelXML == "")
            {
                // If the SQL saved in session under this sqlid is missing, the user is asked to
                // close the page and press export again.
                if ((strSQL ?? "") == "")
                {
                    form.Ctx.Put("error", "请关闭本页，重新点击输出按钮！");
                    return mapping.FindForward("fail");
                }
                dt = DataSource.ExecuteQuery(strSQL);
            }
            else//转义代码 并生成表格内容
            {
                try
                {
                    // URL-decoding happens first, so the entity replacements below see the literal
                    // escaped markup.
                    strExcelXML = HttpUtility.UrlDecode(strExcelXML);
                    strExcelXML = strExcelXML.Replace("&lt;", "<").Replace("&gt;", ">");
                    // An unclosed <br> tag is not well-formed XML, so it is removed before
                    // LoadXml.
                    strExcelXML = strExcelXML.Replace("<br>", "");
                    XmlDocument doc = new XmlDocument();
                    // With no resolver, LoadXml does not fetch external DTDs or entities.
                    doc.XmlResolver = null;
                    doc.LoadXml(strExcelXML);

                    XmlNodeReader reader = new XmlNodeReader(doc);
                    DataSet ds = new DataSet();
                    // ReadXml infers a schema from the element structure, and only the first
                    // inferred table is exported.
                    ds.ReadXml(reader);
                    dt = ds.Tables.Count > 0 ? ds.Tables[0] : null;
                    if (dt == null)
                    {
                        form.Ctx.Put("error", "输出到excel出错！");
                        return mapping.FindForward("fail");
                    }
                }
                catch (Exception)
                {

                    // Any decode, parse or inference exception ends in the same export-error
                    // forward.
                    form.Ctx.Put("error", "输出到excel出错！");
                    return mapping.FindForward("fail");
                }
            }

            string keycount = request["keycount"];
            // A new GUID per request gives each export its own temporary file name.
            string Guid_dir = Guid.NewGuid() + "";
            //生成excel临时文件
            string pathName = SolraDex.ezWeb.Constant.AppPath +
                                ReportConstant.TEMP_FILE_PATH + Guid_dir + ".xls";
            Aspose.Cells.License l = new Aspose.Cells.License();
            // The license is looked for in the application bin folder first, then in the report
            // module's bin folder. If neither file exists, SetLicense is never called.
            if (System.IO.File.Exists(SolraDex.ezWeb.Constant.AppPath + "\\bin\\cellLic.lic"))
                l.SetLicense(SolraDex.ezWeb.Constant.AppPath + "\\bin\\cellLic.lic");
            else if (System.IO.File.Exists(SolraDex.ezWeb.Constant.AppPath + "\\modules\\report\\bin\\cellLic.lic"))
                l.SetLicense(SolraDex.ezWeb.Constant.AppPath + "\\modules\\report\\\\bin\\cellLic.lic");
            //生成excel
            Workbook workbook = new Workbook();
            workbook.DefaultStyle.Font.Size = 10;
            workbook.DefaultStyle.Font.Name = "宋体";
            Worksheet sheet = workbook.Worksheets[0];

            //导入表头和数据
            sheet.Cells.ImportDataTable(dt, true, "A1");
            // With headers imported, row 0 holds the column names. MaxColumn is the zero-based
            // index of the last used column, so the bound is inclusive.
            for (int i = 0; i <= int.Parse(sheet.Cells.MaxColumn.ToString()); i++)
            {
                Cell cell = sheet.Cells[0, i];
                string strName = cell.Value + "";
                string strColumnName = "";
                // Only these five raw field names are translated to display labels. Any other
                // header keeps its text so the label rules below can still match it.
                switch (strName)
                {
                    case "name":
                        strColumnName = "姓名";
                        break;
                    case "dmcpt":
                        strColumnName = "处室";
                        break;
                    case "part":
                        strColumnName = "单位";
                        break;
                    case "job":
                        strColumnName = "职务";
                        break;
                    case "errdsc":
                        strColumnName = "错误描述";
                        break;
                    default:
                        {
                            strColumnName = strName;
                        }
                        break;
                }
                //优先处理姓名，然后生辰.然后简单日期格式化
                //添加自动换行及顶端对齐，左对齐
                sheet.Cells.Columns[(byte)i].Style.IsTextWrapped = true;
                sheet.Cells.Columns[(byte)i].Style.VerticalAlignment = TextAlignmentType.Top;
                sheet.Cells.Columns[(byte)i].Style.HorizontalAlignment = TextAlignmentType.Left;
                // First match wins. Specific date labels such as the birth year-month get fixed
                // widths here before the generic year-month/time/date suffix rule near the end can
                // auto-fit them.
                if (strColumnName == "姓名")
                {
                    // Full-width spaces spread the short label across the fixed 56-pixel column.
                    strColumnName = "姓　名";
                    sheet.Cells.SetColumnWidthPixel(i, 56);
                    sheet.Cells.Columns[(byte)i].Style.HorizontalAlignment = TextAlignmentType.Center;
                }
                else if (strColumnName.Contains("职务") && !strColumnName.Contains("专业技术"))
                {
                    sheet.Cells.SetColumnWidthPixel(i, 109);
                }
                else if (strColumnName =="出生年月")
                {
                    sheet.Cells.SetColumnWidthPixel(i, 64);
                    sheet.Cells.Columns[(byte)i].Style.HorizontalAlignment = TextAlignmentType.Center;
                }
                else if (strColumnName.Replace(" ", "") == "籍贯")
                {
                    strColumnName = "籍贯";
                    sheet.Cells.SetColumnWidthPixel(i, 41);
                }
                else if (strColumnName == "文化程度")
                {
                    // The embedded line break splits the label over two lines, which shows because
                    // the header cell is set to wrap further down.
                    strColumnName = "文化\r\n程度";
                    sheet.Cells.SetColumnWidthPixel(i, 81);
                }
                else if (strColumnName == "毕业院校及专业")
                {
                    strColumnName = "毕业院校\r\n及专业";
                    // Unlike the other branches, this width is in character units rather than
                    // pixels.
                    sheet.Cells.SetColumnWidth(i, 9.5);
                    sheet.Cells.Columns[(byte)i].Style.HorizontalAlignment = TextAlignmentType.Left;
                }
                else if (strColumnName == "专业技术职务")
                {
                    strColumnName = "专业技术\r\n职务";
                    sheet.Cells.SetColumnWidthPixel(i, 75);
                }
                else if (strColumnName=="入党时间")
                {
                    strColumnName = "入党\r\n时间";
                    sheet.Cells.SetColumnWidthPixel(i, 63);
                    sheet.Cells.Columns[(byte)i].Style.HorizontalAlignment = TextAlignmentType.Center;
                }
                else if (strColumnName=="参加工作时间")
                {
                    strColumnName = "参加工\r\n作时间";
                    sheet.Cells.SetColumnWidthPixel(i, 64);
                    sheet.Cells.Columns[(byte)i].Style.HorizontalAlignment = TextAlignmentType.Center;
                }
                else if (strColumnName=="任现职时间")
                {
                    strColumnName = "任现职\r\n时间";
                    sheet.Cells.SetColumnWidthPixel(i, 66);
                    sheet.Cells.Columns[(byte)i].Style.HorizontalAlignment = TextAlignmentType.Center;
                }
                else if (strColumnName== "任现职级时间" || strColumnName=="任现级时间")
                {
                    strColumnName = "任现职\r\n级时间";
                    sheet.Cells.SetColumnWidthPixel(i, 66);
                    sheet.Cells.Columns[(byte)i].Style.HorizontalAlignment = TextAlignmentType.Center;
                }
                else if (strColumnName=="备注")
                {
                    strColumnName = "备　　注";
                    sheet.Cells.SetColumnWidthPixel(i, 133);
                }
                else if (strColumnName=="年龄"|| strColumnName=="性别"|| strColumnName=="民族" || strColumnName.EndsWith("年月") || strColumnName.EndsWith("时间") || strColumnName.EndsWith("日期"))
                {
                    sheet.Cells.Columns[(byte)i].Style.HorizontalAlignment = TextAlignmentType.Center;
                    sheet.AutoFitColumn(i);
                }
                else
                {
                    sheet.AutoFitColumn(i);
                }
                // Row 0 now holds the display labels, not the raw field names. Group column names
                // passed to getColumnLocation must therefore match these labels.
                cell.PutValue(strColumnName);
                cell.Style.Font.Size = 10;
                cell.Style.Font.Name = "黑体";
                cell.Style.Font.IsBold = true;
                cell.Style.HorizontalAlignment = TextAlignmentType.Center;
                cell.Style.VerticalAlignment = TextAlignmentType.Top;
                cell.Style.IsTextWrapped = true;
                // The thin bottom border marks the header, and insertDefultRow later copies this
                // row's styling as well.
                cell.Style.Borders[BorderType.BottomBorder].LineStyle = CellBorderType.Thin;
            }

            sheet.AutoFitRow(0, Byte.Parse("0"), Byte.Parse(sheet.Cells.Columns.Count + ""));
            // Eight pixels of padding are added to the auto-fitted header height.
            sheet.Cells.SetRowHeightPixel(0, sheet.Cells.GetRowHeightPixel(0) + 8);
            //删除多余列
            for (int i = 0; i < int.Parse(keycount); i++)
            {
                // Deleting column 0 shifts the rest left, so repeating it keycount times removes
                // the first keycount columns. For example, keycount 2 drops the original A and B.
                // keycount must be numeric, or int.Parse throws.
                sheet.Cells.DeleteColumn(0);
            }
            int iRows = dt.Rows.Count;
            // The header sits at row 0, so data rows run from 1 to the DataTable row count
            // inclusive.
            for (int r = 1; r <= iRows; r++)
            {
                sheet.Cells.Rows[r].Style.Font.Name = "宋体";
                sheet.Cells.Rows[r].Style.Font.Size = 10;
                sheet.Cells.Rows[r].Style.IsTextWrapped = true;
                sheet.AutoFitRow(r, Byte.Parse("0"), Byte.Parse(sheet.Cells.Columns.Count + ""));
            }
            string groupColumn1 = request["groupColumn1"] ?? "";
            string groupColumn2 = request["groupColumn2"] ?? "";
            //分组相同列
            if (sheet.Cells.MaxRow > 1)
            {
                // Two-level grouping needs both names. A second group column given without a first
                // one is ignored.
                if (groupColumn1 != "" && groupColumn2 != "")
                {
                    dealDoubleGroup(groupColumn1, groupColumn2, sheet);
                }
                else if (groupColumn1 != "")
                {
                    dealSingleGroup(groupColumn1, sheet);
                }
                string hidden1 = request["hidden1"] ?? "";
                if (hidden1 != "")
                {
                    // The column is looked up again by its label, not by a stored index, because
                    // deleting columns shifts positions. This also lets the second lookup below
                    // see the shifted layout.
                    sheet.Cells.DeleteColumn(getColumnLocation(sheet, groupColumn1));
                }
                string hidden2 = request["hidden2"] ?? "";
                if (hidden2 != "")
                {
                    sheet.Cells.DeleteColumn(getColumnLocation(sheet, groupColumn2));
                }
                // Row 0 is deleted whenever this branch runs. After grouping, each group already
                // carries its own header copy.
                sheet.Cells.DeleteRow(0);
            }
            string title = request["title"] ?? "";
            if (title != "")
            {
                try
                {
                    // The Guid constructor throws on text that is not a GUID. The catch then
                    // leaves the title as typed; otherwise the template name is looked up.
                    Guid gu = new Guid(title);
                    title = DataSource.ExecuteScalar("SELECT TemplateName FROM dbo.BAP_QUERY_TEMPLATE WHERE TemplateID = '" + gu.ToString() + "'").ToString();
                }
                catch
                {
                    //用户输多标题的时候
                }
                sheet.Cells.InsertRow(0);
                // Copying the unused row just past MaxRow gives the new top row blank contents
                // before it is styled.
                sheet.Cells.CopyRow(sheet.Cells, sheet.Cells.MaxRow + 1, 0);
                sheet.Cells.Rows[0].Style.VerticalAlignment = TextAlignmentType.Center;
                sheet.Cells.Rows[0].Style.HorizontalAlignment = TextAlignmentType.Center;
                sheet.Cells.Rows[0].Style.Font.Name = "黑体";
                sheet.Cells.Rows[0].Style.Font.Size = 24;
                sheet.Cells.SetRowHeight(0, 33);
                sheet.Cells.Rows[0].Style.IsTextWrapped = false;
                sheet.Cells[0, 0].PutValue(title);
                // The merge spans every remaining column, so the title is centred over the full
                // table width.
                sheet.Cells.Merge(0, 0, 1, sheet.Cells.MaxColumn + 1);
            }
            sheet.PageSetup.Orientation = PageOrientationType.Landscape;
            // The file is written under the application's temp path and sent from disk below.
            workbook.Save(pathName);

            response.Charset = "GB2312";
            response.ContentEncoding = System.Text.Encoding.UTF8;
            response.Buffer = true;
            // Clear discards any buffered output so only the file bytes are sent.
            response.Clear();
            // The name is URL-encoded so the non-ASCII file name survives in the header.
            string ouputName = System.Web.HttpUtility.UrlEncode("输出文件");
            response.AddHeader("Content-Disposition", "attachment;filename=" + ouputName + ".xls");

            response.ContentType = "application/vnd.ms-excel";
            response.WriteFile(pathName);//输出文件
            response.Flush();
            // In ASP.NET, End normally aborts the request thread, so the forward below is usually
            // not reached.
            response.End();
            return mapping.FindForward("other");
        }

        /// <summary>
        /// Returns the first column in row 0 whose text equals GroupString exactly, or -1 if none
        /// matches.
        /// </summary>
        public static int getColumnLocation(Worksheet worksheet, string GroupString)
        {
            for (int i = 0; i <= int.Parse(worksheet.Cells.MaxColumn.ToString()); i++)
            {
                Cell cell2 = worksheet.Cells[0, i];

                if (cell2.Value.ToString() == GroupString)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Inserts a level-one group heading at row i. The blank row copied in clears it, the label
        /// goes in column 0, and the row is merged across all columns. It returns i + 1, the index
        /// of the row that was at i before the insert.
        /// </summary>
        public static int insertRow(Worksheet worksheet, string groupTemp, int i)
        {
            worksheet.Cells.InsertRow(i);
            worksheet.Cells.CopyRow(worksheet.Cells, worksheet.Cells.MaxRow + 1, i);
            worksheet.Cells.Rows[i].Style.Font.Name = "黑体";
            worksheet.Cells.Rows[i].Style.IsTextWrapped = false;
            worksheet.Cells.Rows[i].Style.Font.Size = 20;
            worksheet.Cells.SetRowHeight(i, 26);
            worksheet.Cells[i, 0].PutValue(groupTemp);
            worksheet.Cells.Merge(i, 0, 1, worksheet.Cells.MaxColumn + 1);
            return i = i + 1;
        }
        /// <summary>
        /// Same as insertRow but for a second-level heading, with a smaller font and row height.
        /// </summary>
        public static int insertSecondRow(Worksheet worksheet, string groupTemp, int i)
        {
            worksheet.Cells.InsertRow(i);
            worksheet.Cells.CopyRow(worksheet.Cells, worksheet.Cells.MaxRow + 1, i);
            worksheet.Cells.Rows[i].Style.Font.Name = "黑体";
            worksheet.Cells.Rows[i].Style.IsTextWrapped = false;
            worksheet.Cells.Rows[i].Style.Font.Size = 15;
            worksheet.Cells.SetRowHeight(i, 20);
            worksheet.Cells[i, 0].PutValue(groupTemp);
            worksheet.Cells.Merge(i, 0, 1, worksheet.Cells.MaxColumn + 1);
            return i = i + 1;
        }
        /// <summary>
        /// Inserts a copy of row 0 at i and returns i + 1. Row 0 must still be the header, which is
        /// why Execute deletes it only after grouping.
        /// </summary>
        public static int insertDefultRow(Worksheet worksheet, int i)
        {
            worksheet.Cells.InsertRow(i);
            worksheet.Cells.CopyRow(worksheet.Cells, 0, i);
            return i = i + 1;
        }

        /// <summary>
        /// 处理单项分组
        /// </summary>
        /// <param name="groupColumn1"></param>
        /// <param name="worksheet"></param>
        public static void dealSingleGroup(string groupColumn1, Worksheet worksheet)
        {
            // The first data row (row 1) fixes the first group's value before any rows are
            // inserted.
            int id1 = getColumnLocation(worksheet, groupColumn1);
            //处理表内容头两行
            string groupTemp = ((worksheet.Cells[1, id1]).Value) + "";

            //处室++
            int i = insertRow(worksheet, groupTemp, 1);//处室目录
            i = insertDefultRow(worksheet, i);//插入表内容头
            // Rows.Count is read on every pass, so inserted rows extend the scan. Example with
            // values A, A, B in rows 1–3: after the first inserts, A, A and B sit at 3, 4 and 5.
            // At r=5, a heading goes to 5 and a header copy to 6, B moves to 7, r becomes 7, and
            // the loop's increment moves past B.
            for (int r = i; r < worksheet.Cells.Rows.Count; r++)
            {
                //修改判断null的问题
                if ((worksheet.Cells[r, id1]).Value != null &&
                    ((worksheet.Cells[r, id1]).Value) + "" != groupTemp)
                {
                    // Rows with an empty group cell never start a new group, so they stay under
                    // the current heading.
                    groupTemp = ((worksheet.Cells[r, id1]).Value) + "";
                    //处室++
                    r = insertRow(worksheet, groupTemp, r);//插入处室
                    r = insertDefultRow(worksheet, r);//插入表头
                }
            }
        }

        /// <summary>
        /// 处理双项分组
        /// </summary>
        /// <param name="groupColumn1"></param>
        /// <param name="worksheet"></param>
        public static void dealDoubleGroup(string groupColumn1, string groupColumn2, Worksheet worksheet)
        {
            // Both columns are located by their header labels in row 0 before any rows are
            // inserted.
            int id1 = getColumnLocation(worksheet, groupColumn1);
            int id2 = getColumnLocation(worksheet, groupColumn2);
            //处理表内容头两行
            string groupTemp1 = ((worksheet.Cells[1, id1]).Value) + "";
            string groupTemp2 = ((worksheet.Cells[1, id2]).Value) + "";

            //处室++
            int i = insertRow(worksheet, groupTemp1, 1);//插入处室
            // The second-level heading is prefixed with "--" to set it apart from the first level.
            i = insertSecondRow(worksheet, "--" + groupTemp2, i);//插入处室二级标题
            i = insertDefultRow(worksheet, i);//插入表头
            // Rows.Count is re-read on every pass here too, and each helper returns the index of
            // the data row that was pushed down.
            for (int r = i; r < worksheet.Cells.Rows.Count; r++)
            {

                //修改判断null的问题
                if ((worksheet.Cells[r, id1]).Value != null &&
                    ((worksheet.Cells[r, id1]).Value) + "" != groupTemp1)
                {
                    // After the level-one heading is inserted, r points at the same data row
                    // again, so the second-level check below runs against it.
                    groupTemp1 = ((worksheet.Cells[r, id1]).Value) + "";
                    r = insertRow(worksheet, groupTemp1, r);//插入处室
                    // Setting this marker makes the second-level comparison on the same row
                    // differ, so every new first-level group gets its own subheading and header
                    // copy.
                    groupTemp2 = "我要你就是不等于我";//需要保证进入第二个判断
                }
                // When only the second column changes, the scan adds just a subheading and a
                // header copy under the current first-level group.
                if ((worksheet.Cells[r, id2]).Value != null &&
                    ((worksheet.Cells[r, id2]).Value) + "" != groupTemp2)
                {
                    groupTemp2 = ((worksheet.Cells[r, id2]).Value) + "";
                    r = insertSecondRow(worksheet, "--" + groupTemp2, r);//插入处室二级标题
                    // The increment after this skips the data row that caused the insert, which
                    // already matches both current group values.
                    r = insertDefultRow(worksheet, r);//插入表头
                }
            }
        }
    }
}
