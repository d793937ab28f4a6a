/*
 * Fills an Excel template with query results and sends the filled workbook to the browser. Request
 * values feed two Velocity contexts: one raw, for placeholders in the sheet, and one with single
 * quotes doubled, for the SQL. The SQL comes from a "<template>.xls.data.xml" binding file next to
 * the template. ExectCtxString fills in placeholders in the upper-left area of the first sheet.
 * Execute then inserts rows, numbers the sequence column, imports table columns, sizes the columns
 * and borders the data block. The result is saved under a GUID name and written as an attachment.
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
using System.Drawing;
using SolraDex.Dyxxgl.Web.Common;
using System.Data;


namespace SolraDex.Dyxxgl.Web.report
{
    class ExportDyxxhzbExcelAction : SolraDex.ezWeb.Controller.Action
    {
        public static string TEMP_FILE_PATH = "modules\\report\\doc\\temp\\";
        /// <summary>
        /// Appended to the template path to find the file that holds the data SQL.
        /// </summary>
        public static string DataBindExt = ".data.xml";
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string templatename = WebCommon.GetContextValue(form,request,"template");
            string dataSQL = "";
            string rowIndexStr =WebCommon.GetContextValue(form,request,"RowIndex");
            string dwname = WebCommon.GetContextValue(form,request,"jcdwName");
            string excelname = WebCommon.GetContextValue(form,request,"excelName");

            string ColumnCountStr = WebCommon.GetContextValue(form,request,"ColumnCount");
            string noteIndexStr = WebCommon.GetContextValue(form,request,"noteIndex");
            // Defaults apply when the value is missing or not an integer. TryParse sets the
            // variable to 0 on a parse failure, so a non-numeric ColumnCount becomes 0, not 1.
            int ColumnCount = 1;
            int noteIndex = 21;
            if (!string.IsNullOrEmpty(ColumnCountStr))
            {
                int.TryParse(ColumnCountStr, out ColumnCount);
            }
            if (!string.IsNullOrEmpty(noteIndexStr))
            {
                int.TryParse(noteIndexStr, out noteIndex);
            }


            // Zero-based row where data starts. The cell in this row also marks the sequence
            // column with "1".
            int rowIndex = 4;
            if (!string.IsNullOrEmpty(rowIndexStr))
            {
                int.TryParse(rowIndexStr, out rowIndex);
            }


            string guid = Guid.NewGuid().ToString();
            string filepath = Constant.AppPath + TEMP_FILE_PATH + guid + ".xls";
            // Path.GetFileName keeps only the file name from the request value, so any directory
            // part is dropped before the name is joined to the template folder.
            string templatefile = Constant.AppPath + "modules\\report\\doc\\OutputTemplate\\" + Path.GetFileName(templatename) + ".xls";


            //Context转换为 VelocityContext
            VelocityContext velocityContext = new VelocityContext();
            VelocityContext sqlContext = new VelocityContext();
            foreach (string key in request.QueryString)
            {
                velocityContext.Put(key, request.QueryString[key]);
                // Single quotes are doubled so the values can sit inside SQL string literals once
                // Velocity inserts them into the data SQL.
                sqlContext.Put(key, (request.QueryString[key] + "").Replace("'", "''"));
            }
            // Params includes the query string, so a key in both loops ends up with the value from
            // Params.
            foreach (string key in request.Params)
            {
                velocityContext.Put(key, request.Params[key]);
                sqlContext.Put(key, (request.Params[key] + "").Replace("'", "''"));
            }

            if (dataSQL == "")
            {
                //如果没有数据表达式，则取导出数据信息文件中的数据表达式
                //取模板文件
                string xmlstring = FileUtil.GetFile(templatefile + DataBindExt);
                xmlstring = VelocityHelper.EvaluateString(sqlContext, xmlstring);
                //绑定数据源
                BindData binddata = new BindData();
                binddata.LoadFromString(xmlstring);
                // Each entry overwrites dataSQL, so only the last data source in the binding file
                // is queried.
                foreach (string dataKey in binddata.DataSource.Keys)
                {
                    dataSQL = "" + binddata.DataSource[dataKey];
                    // 如果有VELOCITY语句进行相关解释
                    dataSQL = VelocityHelper.EvaluateString(sqlContext, dataSQL);
                }
            }
            DataTable table = SolraDex.Report.Data.DataSource.ExecuteQuery(dataSQL);

            Aspose.Cells.License license = new Aspose.Cells.License();

            if (System.IO.File.Exists(Constant.AppPath + "\\bin\\cellLic.lic"))
                license.SetLicense(Constant.AppPath + "\\bin\\cellLic.lic");
            else if (System.IO.File.Exists(Constant.AppPath + "\\modules\\report\\bin\\cellLic.lic"))
                license.SetLicense(Constant.AppPath + "\\modules\\report\\" + "\\bin\\cellLic.lic");

            Workbook wb = new Workbook();
            wb.Open(templatefile);
            Worksheet ws = wb.Worksheets[0];

            ExectCtxString(velocityContext, ws);
            Cells cells;
            cells = ws.Cells;

            int rowcount = table.Rows.Count;
            if (rowcount > 10)
            {
                // Extra rows go in at row 15 once the result has more than 10 rows. For example,
                // 25 rows inserts 15 rows.
                cells.InsertRows(15, rowcount - 10);
            }

            // k is the table column index for the next non-sequence sheet column. It resets to -1
            // at a "1" marker, so the next column takes table column 0. For example, markers "1",
            // x, y in columns 0 to 2 give numbering in column 0 and table columns 0 and 1 in sheet
            // columns 1 and 2.
            int k = -1;
            for (int j = 0; j <= ColumnCount; j++)
            {

                // The marker is read before this column is written. Numbering then replaces it
                // with the value 1, and an import overwrites it with data.
                string Celldata = cells[rowIndex, j].Value + "";

                if (Celldata == "1")
                {
                    k = -1;

                    for (int i = rowIndex; i < (table.Rows.Count + rowIndex); i++)
                    {
                        cells[i, j].PutValue(i - rowIndex + 1);
                    }
                }
                else
                {
                    k = k + 1;
                }

                if (k >= 0)
                {
                    ws.Cells.ImportDataColumn(table, false, rowIndex, j, k, false);
                }

            }
            // Column 0, the sequence column, is not auto-fitted or widened. The other columns are
            // fitted over rows 0 to rowcount + rowIndex and then get 36 pixels of padding.
            for (int i = 1; i <= ColumnCount; i++)
            {
                ws.AutoFitColumn(i, 0, rowcount + rowIndex);
            }

            for (int i = 1; i <= ColumnCount; i++)
            {
                cells.SetColumnWidthPixel(i, cells.GetColumnWidthPixel(i) + 36);
            }

            // Borders cover exactly the imported block: rowcount rows from rowIndex, and columns 0
            // to ColumnCount.
            for (int i = rowIndex; i < rowcount + rowIndex; i++)
            {
                for (int j = 0; j <= ColumnCount; j++)
                {


                    Cell tempCell = cells[i, j];
                    Style s;
                    s = tempCell.Style;
                    s.Borders[BorderType.TopBorder].LineStyle = CellBorderType.Thin;// 设置单元格的边线样式
                    s.Borders[BorderType.TopBorder].Color = Color.Black;
                    s.Borders[BorderType.BottomBorder].LineStyle = CellBorderType.Thin;// 设置单元格的边线样式
                    s.Borders[BorderType.BottomBorder].Color = Color.Black;
                    s.Borders[BorderType.LeftBorder].LineStyle = CellBorderType.Thin;// 设置单元格的边线样式
                    s.Borders[BorderType.LeftBorder].Color = Color.Black;
                    s.Borders[BorderType.RightBorder].LineStyle = CellBorderType.Thin;// 设置单元格的边线样式
                    s.Borders[BorderType.RightBorder].Color = Color.Black;
                    s.HorizontalAlignment = TextAlignmentType.Left;//  左对齐显示单元格
                    // The changed style is assigned back to the cell so the border and alignment
                    // changes are applied.
                    tempCell.Style = s;
                }
            }

            wb.Save(filepath);

            form.Ctx.Put("guid", guid);
            form.Ctx.Put("file", filepath);

            response.Charset = "GB2312";

            response.ContentEncoding = System.Text.Encoding.UTF8;
            response.Buffer = true;
            response.Clear();
            // The format uses hh, a 12-hour clock hour, so morning and afternoon exports at the
            // same clock time get the same stamp.
            string fileName = excelname + "-" + dwname + "-"
            + System.DateTime.Now.ToString("yyyyMMddhhmm");
            response.AddHeader("Content-Disposition", "attachment;filename=" + HttpUtility.UrlEncode(fileName) + ".xls");
            response.ContentType = "application/vnd.ms-excel";
            response.WriteFile(filepath);
            response.Flush();
            response.End();
            return mapping.FindForward("other");
        }

        /// <summary>
        ///转换模板的#if token
        /// </summary>
        private bool ExectCtxString(VelocityContext vctx, Worksheet tempsheet)
        {
            // Only the first 20 rows and 50 columns are scanned. Any cell text containing "$"
            // there is replaced by its Velocity evaluation against the raw context. Placeholders
            // outside this area stay as they are.
            int row = 20;
            int col = 50;

            string str = "";
            for (int i = 0; i < row; i++)
            {
                for (int j = 0; j < col; j++)
                {
                    str = "";
                    if (tempsheet.Cells[i, j].Value != null)
                    {
                        str = tempsheet.Cells[i, j].Value + "";
                    }

                    if (str != "" && str.IndexOf("$") >= 0)
                    {
                        tempsheet.Cells[i, j].PutValue(VelocityHelper.EvaluateString(vctx, str));
                    }
                }
            }
            return true;
        }

    }
}
