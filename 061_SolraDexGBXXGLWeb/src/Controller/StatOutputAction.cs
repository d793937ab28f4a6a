/*
 * Builds an Excel report from a template and either streams it to the browser or leaves it as a
 * temporary file. Posted cell data becomes a content table, and optional header text becomes a
 * table of row labels. The named template is copied under a new GUID name, and its $ placeholders
 * are filled from the query string. Both tables are then written into the first sheet at places
 * chosen by the isSWGLLDGB mode and the "row:col" value in "index". Borders, merges and wrapping
 * follow, and the workbook is saved.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Aspose.Cells;
using System.Data;
using NVelocity;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Template;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>Excel导出</summary>
    public class StatOutputAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // The "value" form field is URL-decoded; when it is missing it is treated as empty,
            // which later leaves the content table null.
            string Coldata = System.Web.HttpUtility.UrlDecode(request.Form["value"] == null ? "" : request.Form["value"] );
            string Headdata = WebCommon.GetContextValue(form, request, "colValue");
            string TemName = WebCommon.GetContextValue(form, request, "temName");
            string isSWGLLDGB = WebCommon.GetContextValue(form, request, "isSWGLLDGB");
            string index = WebCommon.GetContextValue(form, request, "index");
            string hastotal = WebCommon.GetContextValue(form, request, "hastotal");
            string hashtml = WebCommon.GetContextValue(form, request, "hashtml");
            // An absent hastotal counts as "1", so the header text is trimmed and gets a total row
            // first unless the caller sends another value.
            hastotal = hastotal == "" ? "1" : hastotal;
            //是否生成文件
            string iswenjian = WebCommon.GetContextValue(form, request, "iswenjian");
            // iswenjian also decides the output. When it is empty, the file is written under the
            // gbxxgl folder and streamed in the response. Any other value writes it under the
            // report folder and forwards to "tempfile".
            string filetype = iswenjian == "" ? "gbxxgl" : "report";
            string citydesc = "";
            // temName may carry a unit description after '^'. For example, "abc^City" gives
            // template "abc" and citydesc "City", and citydesc is later written to row 0, column
            // 5. Any other number of parts keeps only the first part and leaves citydesc empty.
            string templetname = TemName.Split('^')[0];
            if (TemName.Split('^').Length == 2)
            {
                citydesc = TemName.Split('^')[1];
                templetname = TemName.Split('^')[0];
            }
            //去除html标记
            if (hashtml == "1") 
            {
               Coldata =  StatOutputAction.RemoveHtml(Coldata);
            }


            // Every query-string pair becomes a template variable for the $ cells that
            // ExectCtxString fills.
            VelocityContext ctx = new VelocityContext();
            foreach (string key in request.QueryString)
            {
                ctx.Put(key, request.QueryString[key]);
            }

            DataTable contentcol = new DataTable();
            int m_col = 0;
            //先拆出行转成表
            if (Coldata != "")
            {
                // Rows are split on '#' and cells on '|'. The first row's cell count fixes the
                // column count, so later rows must not have more cells than the first.
                string[] new_rows = Coldata.Split('#');
                int new_row = new_rows.Length;
                System.Collections.IList ilist = new System.Collections.ArrayList();
                string[] new_csplit = null;
                new_csplit = new_rows[0].Split('|');
                m_col = new_csplit.Length;
                for (int i = 0; i < m_col; i++)
                {
                    DataColumn dc1 = new DataColumn();
                    contentcol.Columns.Add(dc1);
                }
                for (int n = 0; n < new_row; n++)
                {
                    DataRow dr = contentcol.NewRow();
                    new_csplit = new_rows[n].Split('|');
                    int new_col = new_csplit.Length;
                    for (int j = 0; j < new_col; j++)
                    {
                        // A cell holding "0" is written as empty.
                        if (new_csplit[j].ToString() == "0")
                        {
                            dr[j] = "";
                            continue;
                        }
                        if (new_csplit[j].ToString() != "")
                        {
                            dr[j] = new_csplit[j].ToString();
                            continue;
                        }
                        else
                        {                            
                            for (int m = j; m < new_col - 1; m++)
                            {
                                new_csplit[m] = new_csplit[m + 1];
                            }
                            new_col--;
                            if (new_csplit[j].ToString() != "0") dr[j] = new_csplit[j].ToString();
                            else { dr[j] = ""; }
                        }
                    }
                    contentcol.Rows.Add(dr);
                }
            }else
            {
                // With no posted data the table is null, and every writing branch below checks for
                // that before importing.
                contentcol = null;
            }

            //数据个数         
            int ncount = contentcol == null ? 0 : contentcol.Rows.Count;
            // Without header text, the number of rows to write is the data row count; with headers
            // it becomes the header entry count below.
            int m_row = Headdata.Trim() == "" ? ncount : 0;

            DataTable colsaixs = new DataTable();
            if (Headdata.Trim() != "")
            {
                // In total mode only the text before the first ';' is kept, its last character is
                // cut off, and "总数" is put first. For example, "A|B|;x" becomes "总数|A|B".
                if (hastotal == "1")
                {
                    Headdata = Headdata.Split(';')[0];
                    Headdata = "总数|" + Headdata.Substring(0, Headdata.Length - 1);
                }
                string[] new_cells = Headdata.Split('|');
                m_row = new_cells.Length;
                //行展开的
                if (isSWGLLDGB == "4")
                {
                    for (int i = 0; i < new_cells[0].Split(',').Length; i++)
                    {
                        DataColumn dc1 = new DataColumn();
                        colsaixs.Columns.Add(dc1);
                    }
                    for (int n = 0; n < m_row; n++)
                    {
                        DataRow dr = colsaixs.NewRow();
                        string[] c = new_cells[n].Split(',');
                        for (int i = 0; i < c.Length; i++)
                        {


                            if (c[i].ToString() == "0")
                            {
                                dr[i] = "";
                                continue;
                            }
                            else
                            {
                                dr[i] = c[i].ToString();
                            }
                        }
                        colsaixs.Rows.Add(dr);
                    }
                }
                else
                {
                    // In the other modes there is one label column with one row per header entry.
                    // An empty entry is removed by shifting the rest up, and m_row shrinks with
                    // it, so "总数|A||B" yields three label rows and the later writing loops also
                    // write three rows.
                    DataColumn dc1 = new DataColumn();
                    colsaixs.Columns.Add(dc1);
                    for (int n = 0; n < m_row; n++)
                    {
                        DataRow dr = colsaixs.NewRow();
                        if (new_cells[n].ToString() == "0")
                        {
                            dr[0] = "";
                        }
                        else if (new_cells[n].ToString() != "")
                        {
                            dr[0] = new_cells[n].ToString();
                        }
                        else
                        {                            
                            for (int j = n; j < m_row - 1; j++)
                            {
                                new_cells[j] = new_cells[j + 1];
                            }
                            m_row--;
                            dr[0] = new_cells[n].ToString();
                        }
                        colsaixs.Rows.Add(dr);
                    }
                }
            }
            
            
             //导出唯一标识
            string guidname = System.Guid.NewGuid().ToString();
            // The GUID gives each export its own file, and {0} is filled with the folder chosen by
            // iswenjian.
            string exportexceptionurl = SolraDex.ezWeb.Constant.AppPath + "modules\\{0}\\doc\\temp\\" + guidname + ".xls";
            exportexceptionurl = string.Format(exportexceptionurl, filetype);
            string sfilename = templetname;
            // Both paths are made absolute before comparing. A template name with ".." or a rooted
            // path that points outside the template folder is refused with HTTP 400 before
            // anything is copied.
            string templetdir = System.IO.Path.GetFullPath(SolraDex.ezWeb.Constant.AppPath + "modules\\gbxxgl\\temp\\");
            string newfilename = System.IO.Path.GetFullPath(templetdir + sfilename + ".xls");
            if (!newfilename.StartsWith(templetdir, StringComparison.OrdinalIgnoreCase))
            {
                throw new HttpException(400, "无效的模板名称");
            }
            // The template is copied and only the copy is edited and saved, so the template file
            // itself never changes.
            System.IO.File.Copy(newfilename, exportexceptionurl);
            //解决aspose许可证问题
            Aspose.Cells.License accesLicense = new Aspose.Cells.License();
            // The license file is looked for first in the application bin folder and then in the
            // module bin folder; if neither exists, no license is set.
            if (System.IO.File.Exists(SolraDex.ezWeb.Constant.AppPath + "\\bin\\cellLic.lic"))
                accesLicense.SetLicense(SolraDex.ezWeb.Constant.AppPath + "\\bin\\cellLic.lic");
            else if (System.IO.File.Exists(SolraDex.ezWeb.Constant.AppPath + "\\modules\\gbxxgl\\bin\\cellLic.lic"))
            { 
                accesLicense.SetLicense(SolraDex.ezWeb.Constant.AppPath + "\\modules\\gbxxgl\\\\bin\\cellLic.lic");
            }

            //aspose.cell生成报表
            Aspose.Cells.Workbook newwk1 = new Aspose.Cells.Workbook();
            newwk1.Open(exportexceptionurl);
            Aspose.Cells.Worksheet ws = newwk1.Worksheets[0];
            //替换报表头尾
            ExectCtxString(ctx, ws, 0, 0);
            Cells sheetcell = ws.Cells;
         
            //替换统计单位
            DataTable newcol = new DataTable();
            
            DataColumn dc4 = new DataColumn();
            newcol.Columns.Add(dc4);
            DataRow drt = newcol.NewRow();
            drt[0] = citydesc;
            newcol.Rows.Add(drt);

            ws.Cells.ImportDataRow(newcol.Rows[0], 0, 5);
           
            //生成表头
            if (isSWGLLDGB == "1" || isSWGLLDGB == "3")
            {
                string[] n = index.Split(':');
                int nRow = int.Parse(n[0]);
                int nCol = int.Parse(n[1]);
                if (contentcol != null)
                {
                    for (int i = 0; i < contentcol.Rows.Count; i++)
                    {
                        ws.Cells.ImportDataRow(contentcol.Rows[i], i + nRow, nCol);
                    }
                }
            }
            else if (isSWGLLDGB == "2" || isSWGLLDGB == "4")
            {
                string[] n = index.Split(':');
                int nRow = int.Parse(n[0]);
                int nCol = int.Parse(n[1]);
                int span = isSWGLLDGB == "2" ? 1 : colsaixs.Columns.Count;
                if (contentcol != null)
                {
                    for (int i = 0; i < contentcol.Rows.Count; i++)
                    {
                        ws.Cells.ImportDataRow(contentcol.Rows[i], i + nRow, nCol + span);
                        ws.Cells.ImportDataRow(colsaixs.Rows[i], i + nRow, nCol);
                    }
                }
            }
            else if (isSWGLLDGB == "5")
            {
                string[] n = index.Split(':');
                int nRow = int.Parse(n[0]);
                int nCol = int.Parse(n[1]);
                string addcol = WebCommon.GetContextValue(form, request, "addcol");
                int addcarh = addcol == "" ? 1 : int.Parse(addcol);
                int rowhead = colsaixs.Rows.Count;
                int allrowcol = contentcol == null ? 0 : contentcol.Rows.Count;
                if (contentcol != null)
                {
                    for (int i = 0; i < rowhead; i++)
                    {                        
                       ws.Cells.InsertRow(i + nRow);
                       ws.Cells.ImportDataRow(colsaixs.Rows[i], i + nRow, nCol);
                       if (addcarh > 1) ws.Cells.Merge(i + nRow, nCol, 1, addcarh);
                        ws.Cells.ImportDataRow(contentcol.Rows[i], i + nRow, nCol + addcarh);
                        // The outlined cell is the last data column: for example, nCol 0, addcarh
                        // 2 and 4 data columns give column 5.
                        Range range = sheetcell.CreateRange(i + nRow, nCol + contentcol.Columns.Count + addcarh -1, 1, 1);
                        range.SetOutlineBorder(Aspose.Cells.BorderType.TopBorder, Aspose.Cells.CellBorderType.Thin, System.Drawing.Color.Black);
                        range.SetOutlineBorder(Aspose.Cells.BorderType.BottomBorder, Aspose.Cells.CellBorderType.Thin, System.Drawing.Color.Black);
                        range.SetOutlineBorder(Aspose.Cells.BorderType.LeftBorder, Aspose.Cells.CellBorderType.Thin, System.Drawing.Color.Black);
                        range.SetOutlineBorder(Aspose.Cells.BorderType.RightBorder, Aspose.Cells.CellBorderType.Thin, System.Drawing.Color.Black);
                    }
                    for (int i = rowhead; i < allrowcol; i++)
                    {
                        ws.Cells.ImportDataRow(contentcol.Rows[i], i + nRow, nCol + addcarh);
                    }
                }
            }
            else
            {
                // With no mode, data starts at row 3, column 1 and labels sit in column 0, for
                // m_row rows; at least m_row data rows must exist.
                if (contentcol != null)
                {
                    for (int i = 0; i < m_row; i++)
                    {
                        ws.Cells.ImportDataRow(contentcol.Rows[i], i + 3, 1);
                        if (i < colsaixs.Rows.Count) ws.Cells.ImportDataRow(colsaixs.Rows[i], i + 3, 0);
                    }
                }
            }
           
           
            //为所有表格加上边框
            Aspose.Cells.Styles st = newwk1.Styles;
            // One workbook style with thin borders on every side and no diagonal is added and
            // shared by the whole data block below.
            int styleIndex = st.Add();
            Aspose.Cells.Style s = st[styleIndex];
            s.Borders.SetStyle(CellBorderType.Thin);
            //去除对角线
            s.Borders.DiagonalStyle = CellBorderType.None;
                           
            //辅助列跟不需要来边框
             if (isSWGLLDGB != "1")
            {             
            // Without a mode the block starts at row 3, matching the default placement; otherwise
            // it starts at the index row. It always starts at column 0, and its width is the data
            // columns plus the label columns, except in mode "3". For example, index "4:0", 5 data
            // columns and 1 label column give a block 6 wide from row 4.
            int m = isSWGLLDGB.Trim() == "" ? 3 : int.Parse(index.Split(':')[0]);
            int len = isSWGLLDGB == "3" ? m_col : m_col + colsaixs.Columns.Count;
                if (m_row > 0)
                {
                    Range r = ws.Cells.CreateRange(m, 0, m_row, len);
                    r.Style = s;
                }
            
            // In mode "4", runs of equal values in the first label column are merged vertically
            // and centred. For example, labels X, X, Y merge the two X rows and leave Y alone.
            if (isSWGLLDGB == "4")
            {
                string[] n = index.Split(':');
                int nRow = int.Parse(n[0]);
                int nCol = int.Parse(n[1]);
                string last = "";
               int count=0;
               int cr=0;
                for (int i = 0; i < colsaixs.Rows.Count; i++)
                {
                    string a=colsaixs.Rows[i][0] + "";
                    if (a!=last)
                    {
                        if(count>1) 
                        {
                            ws.Cells.Merge(cr + nRow, nCol, count,1);
                            Cell cell=sheetcell[cr + nRow, nCol];
                            cell.Style.Borders.DiagonalStyle = CellBorderType.None;
                            cell.Style.HorizontalAlignment = TextAlignmentType.Center;
                            cell.Style.VerticalAlignment = TextAlignmentType.Center;
                        }
                        last = a;
                        count = 1;
                        cr = i;
                        continue;
                    }
                    count++;
                }
                 // The last run has to be closed after the loop, because inside it a merge happens
                 // only when a new value starts.
                 if(count>1) 
                {
                    ws.Cells.Merge(cr + nRow, nCol, count,1);
                    Cell cell = sheetcell[cr + nRow, nCol];
                    cell.Style.Borders.DiagonalStyle = CellBorderType.None;
                    cell.Style.HorizontalAlignment = TextAlignmentType.Center;
                    cell.Style.VerticalAlignment = TextAlignmentType.Center;
                }
            }
            // Wrapping is switched on for every row from 0 up to, but not including, the last row
            // that holds data.
            for (int i = 0; i < sheetcell.MaxDataRow; i++)
            {
                sheetcell.Rows[i].Style.IsTextWrapped = true;            
            }
            }
            //文档保持
            newwk1.Save(exportexceptionurl);
            string returntype = "success";
            // In stream mode the file is written into a cleared, buffered response as an Excel
            // content type, and Response.End stops the request. The forward below is therefore
            // used only in file mode.
            if (iswenjian == "")
            {
                response.Buffer = true;
                response.Clear();
                response.ContentType = "application/vnd.ms-excel";

                response.WriteFile(exportexceptionurl);
                response.Flush();
                response.End();
            }
            else
            {
                // In file mode the path and the GUID go into the context for the "tempfile" view.
                form.Ctx.Put("file", exportexceptionurl);
                form.Ctx.Put("guid", guidname);
                returntype = "tempfile";
            }
            return mapping.FindForward(returntype);
        }

        /// <summary>简单的将输入字符串中的html标签及控制符去掉。</summary>
        /// <param name="htmlString">要处理的字符串</param>
        /// <returns>处理后的字符串</returns>
        public static string RemoveHtml(string htmlString)
        {
            // The steps run in order: script blocks, then any tag, then line breaks with the
            // whitespace after them, then comment markers. Next, a few named and numeric entities
            // become characters, nbsp becomes three spaces, and any other numeric entity is
            // dropped. The result is HTML-encoded and trimmed, and HttpContext.Current is needed,
            // so the method only works inside a request.
            htmlString = System.Text.RegularExpressions.Regex.Replace(htmlString, @"<script[^>]*?>.*?</script>", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            htmlString = System.Text.RegularExpressions.Regex.Replace(htmlString, @"<(.[^>]*)>", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            // Whitespace is removed only together with the line break before it: "a\r\n  b"
            // becomes "ab", while "a\nb" is left as it is.
            htmlString = System.Text.RegularExpressions.Regex.Replace(htmlString, @"([\r\n])[\s]+", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            htmlString = System.Text.RegularExpressions.Regex.Replace(htmlString, "-->", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            htmlString = System.Text.RegularExpressions.Regex.Replace(htmlString, "<!--.*", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            htmlString = System.Text.RegularExpressions.Regex.Replace(htmlString, "&(quot|#34);", "\"", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            htmlString = System.Text.RegularExpressions.Regex.Replace(htmlString, "&(amp|#38);", "&", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            htmlString = System.Text.RegularExpressions.Regex.Replace(htmlString, "&(lt|#60);", "<", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            htmlString = System.Text.RegularExpressions.Regex.Replace(htmlString, "&(gt|#62);", ">", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            htmlString = System.Text.RegularExpressions.Regex.Replace(htmlString, "&(nbsp|#160);", "   ", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            htmlString = System.Text.RegularExpressions.Regex.Replace(htmlString, "&(iexcl|#161);", "\xa1", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            htmlString = System.Text.RegularExpressions.Regex.Replace(htmlString, "&(cent|#162);", "\xa2", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            htmlString = System.Text.RegularExpressions.Regex.Replace(htmlString, "&(pound|#163);", "\xa3", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            htmlString = System.Text.RegularExpressions.Regex.Replace(htmlString, "&(copy|#169);", "\xa9", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            htmlString = System.Text.RegularExpressions.Regex.Replace(htmlString, "&#(\\d+);", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            htmlString.Replace("<", "");
            htmlString.Replace(">", "");
            htmlString.Replace("\r\n", "");

            // HtmlEncode turns the <, >, & and quote characters produced above back into entities.
            htmlString = System.Web.HttpContext.Current.Server.HtmlEncode(htmlString).Trim();

            return htmlString;
        }
        /// <summary>直接填写以$开始表示需要传入模型替换相应的内容的单元格</summary>
        /// <param name="vctx">模型</param>
        /// <param name="tempsheet">需要被解译的EXCEL</param>
        /// <param name="rowIndex">起始行</param>
        /// <param name="columnsIndex">起始列</param>
        /// <returns>如果处理成功，返程true。</returns>
        private bool ExectCtxString(VelocityContext vctx, Worksheet tempsheet, int rowIndex, int columnsIndex)
        {
            // The scan always starts at row 0, column 0 and covers 20 rows by 50 columns by
            // default. A start column of 50 or more replaces the width with that column, and a
            // start row of 20 or more is added to the height, so rowIndex 25 scans 45 rows. Each
            // cell containing "$" is replaced by VelocityHelper.EvaluateString's result, and true
            // is always returned.
            int row = 20;
            int col = 50;
            if (columnsIndex >= 50)
            {
                col = columnsIndex;
            }
            if (rowIndex >= 20)
            {
                row += rowIndex;
            }
            string readCell = "";
            for (int i = 0; i < row; i++)
            {
                for (int j = 0; j < col; j++)
                {
                    readCell = "";
                    if (tempsheet.Cells[i, j].Value != null)
                    {
                        readCell = tempsheet.Cells[i, j].Value.ToString();
                    }
                    if (readCell != "" && readCell.IndexOf("$") >= 0)
                    {
                        tempsheet.Cells[i, j].PutValue(VelocityHelper.EvaluateString(vctx, readCell));
                    }
                }
            }
            return true;
           
        }

    }
}
