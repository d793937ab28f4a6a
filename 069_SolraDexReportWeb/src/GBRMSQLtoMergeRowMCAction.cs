/*
 * Fills the first worksheet of a template workbook from a query result, and can insert bold
 * group-heading rows above blocks of rows that share a value in a named DataTable field. The SQL
 * comes from the session by sqlid or from the template's data-bind file, evaluated with request
 * values passed through ReportConstant.SqlText. ExectCtxString fills "$" expressions in the top
 * area before the marker row is read to bind DataTable columns. Heading rows are then inserted,
 * the data area is bordered, and one template name gets a fixed footnote row. The result is saved
 * under a new GUID name, and guid and path go to the "success" forward.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.Report.Data;
using System.Data;
using Aspose.Cells;
using System.Drawing;
using SolraDex.ezWeb;
using NVelocity;
using SolraDex.ezWeb.Template;
using SolraDex.BAP.Util;
using System.IO;
namespace SolraDex.Report.Web
{
    class GBRMSQLtoMergeRowMCAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string template = "";
            string sql = "";
            int rowStartIndex = 4;
            string mergecols = request["collist"] ?? "";
            // Here collist holds DataTable field names, not sheet indexes. The leading comma makes
            // the first split element "", which the field-name check below skips.
            mergecols = (mergecols != "")?","+mergecols:mergecols;
            if (request["template"] != null)
            {
                template = request["template"].ToString();
            }


            if (request["sqlid"] != null)
            {

                sql = Convert.ToString(HttpContext.Current.Session["SQL_" + request["sqlid"]]);


            }
            if (request["RowIndex"] != null)
            {

                rowStartIndex = Convert.ToInt32(request["RowIndex"].ToString());

            }
            string newGuid = Guid.NewGuid().ToString();//新产生的文件名
            string newPath = Constant.AppPath + ReportConstant.TEMP_FILE_PATH + newGuid + ".xls";
            // The bind file is this template path with DataBindExt appended.
            string orginalPath = ReportConstant.OutputTemplateFile(template);

            VelocityContext ctx = new VelocityContext();
            VelocityContext sqlCtx = new VelocityContext();
            // QueryString values go in first and Params values after, so a repeated key ends with
            // the Params value in both contexts.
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
                string bindDoc = FileUtil.GetFile(orginalPath + ReportConstant.DataBindExt);
                bindDoc = VelocityHelper.EvaluateString(sqlCtx, bindDoc);//解析模板里的变量
                SolraDex.Report.Web.Controller.WordReport.BindData bindData = new SolraDex.Report.Web.Controller.WordReport.BindData();
                bindData.LoadFromString(bindDoc);//解析出绑定文件
                // The last data source key enumerated supplies the query.
                foreach (string key in bindData.DataSource.Keys)
                {
                    sql = bindData.DataSource[key] + "";
                    sql = VelocityHelper.EvaluateString(sqlCtx, sql);//处理SQL里的变量

                }
            }

            //执行sql
            DataTable dt = DataSource.ExecuteQuery(sql);

            License licence = new License();
            if(File.Exists(Constant.AppPath + "\\bin\\cellLic.lic"))
                licence.SetLicense(Constant.AppPath + "\\bin\\cellLic.lic");
                else if(File.Exists(Constant.AppPath + "\\modules\\report\\bin\\cellLic.lic"))
                    licence.SetLicense(Constant.AppPath + "\\modules\\report\\\\bin\\cellLic.lic");

            //准备未绑定的表格的信息
            Workbook workbook = new Workbook();


            workbook.Open(orginalPath);
            Worksheet worksheet = workbook.Worksheets[0];


            ctx.Put("rowcount", dt.Rows.Count.ToString());
            //执行context
            ExectCtxString(ctx, worksheet);



            Cells cells = worksheet.Cells;
            //根据查询的输出表的列绘制EXCEL
            //查找该行第0列开始的所有单元格的数据列
            int maxCol = 0;
            // maxCol counts contiguous marker cells from column 0, and heading rows are later
            // merged across that many columns.
            while (cells[rowStartIndex, maxCol].Value != null)
            {
                maxCol++;
            }

            for (int i = 0; i <= maxCol; i++)
            {
                //查找第i列的数据
                //先查找绑定列
                int getcol = -1;
                if (cells[rowStartIndex, i].Value != null)
                {
                    // "$order" numbers rows 1..n from the start row, replacing the marker.
                    if (cells[rowStartIndex, i].Value.ToString() == "$order")
                    {
                        getcol = -1;
                        //自动排号
                        for (int rowNum = rowStartIndex; rowNum < dt.Rows.Count +rowStartIndex; rowNum++)
                        {
                            cells[rowNum, i].PutValue(rowNum - rowStartIndex + 1);
                        }
                    }
                    else
                    {
                        int.TryParse(cells[rowStartIndex, i].Value.ToString(), out getcol);
                    }
                }
                //绑定单元格<0或者～nodefind就不绑定
                if (getcol < 0)
                {
                    continue;
                }
                // Imports without header and without inserting rows, overwriting cells from the
                // marker row down.
                worksheet.Cells.ImportDataColumn(dt, false, rowStartIndex, i, getcol, false);

            }
            // Last data row before any heading rows are inserted; for example, start row 4 with 3
            // rows gives 6.
            int footStartRow = dt.Rows.Count + rowStartIndex - 1;
            //record the rows required align
            if (mergecols != "")
            {
                //Merge the rows
                string[] srcColArray = mergecols.Split(',');
                string curfiledName = "";
                string curValue = "";
                int rowNumOfval = 0;
                // curRowIndex is the sheet row where the next heading goes, and checkRowIndex is
                // the zero-based DataTable row being examined. Both persist across fields in the
                // list.
                int curRowIndex = rowStartIndex;
                int checkRowIndex = 0;
                //Merge the rows group by a special column
                bool isMerged = false;
                for (int srcArrayCount = 0; srcArrayCount < srcColArray.Length; srcArrayCount++)
                {
                    curfiledName = srcColArray[srcArrayCount];
                    curValue = "";
                    rowNumOfval = 0;

                    if (curfiledName != "")
                    {
                        //Find rows need to merge
                        while (checkRowIndex < dt.Rows.Count)
                        {
                            // DBNull or null values become "" through the string concatenation.
                            curValue = dt.Rows[checkRowIndex][curfiledName] + "";
                            // Counts every row in the table with this value, doubling single
                            // quotes so the value stays inside the filter literal. The layout
                            // matches the sheet only when rows sharing a value are adjacent in the
                            // result.
                            rowNumOfval = dt.Select(curfiledName + "='" + curValue.Replace("'", "''") + "'").Length;
                            if (rowNumOfval > 0)
                            {
                                // Inserting a row shifts the data at and below curRowIndex down by
                                // one, and the heading is written into the freed row across
                                // columns 0 to maxCol-1.
                                cells.InsertRow(curRowIndex);
                                worksheet.Cells.Merge(curRowIndex, 0, 1, maxCol); 
                                cells[curRowIndex, 0].Style.VerticalAlignment = TextAlignmentType.Left;

                                cells[curRowIndex, 0].PutValue(curValue);
                                cells[curRowIndex, 0].Style.Font.IsBold = true;
                                cells[curRowIndex, 0].Style.Font.Size = cells[rowStartIndex, 0].Style.Font.Size;

                                // Start row 4 with values X, X, Y: a heading goes in at row 4, the
                                // X data moves to rows 5-6, and curRowIndex becomes 7 while
                                // checkRowIndex becomes 2. Next, the Y heading goes in at row 7, Y
                                // moves to row 8, and curRowIndex becomes 9.
                                curRowIndex = curRowIndex + rowNumOfval + 1;
                                checkRowIndex += rowNumOfval;
                                isMerged = true;
                            }
                            else
                            {
                                // When the filter matches no rows, the scan moves on one row and
                                // inserts no heading.
                                checkRowIndex += 1;

                            }
                        }
                    }
                }
                // After insertions, the border area ends at the row just above curRowIndex; in the
                // X, X, Y example that is row 8.
                if (isMerged) footStartRow = curRowIndex-1;
            }

            //add footer
            if (template == "YWXZ_GBRM_BJP")
            {
                // One template name gets this fixed footnote, merged across maxCol columns in the
                // row after footStartRow; it lies outside the bordered rows.
                string footNote = "  注：请用签字笔，在相应人选的“同意”、“不同意”、“弃权”栏内画“○”，不得填写其他内容。";
                worksheet.Cells.Merge(footStartRow + 1, 0, 1, maxCol);
                cells[footStartRow + 1, 0].PutValue(footNote);
                cells[footStartRow + 1, 0].Style.VerticalAlignment = TextAlignmentType.Left;
            }




            //add boder fot the export data area
            for (int i = rowStartIndex; i <= footStartRow; i++)
            {

                for (int j = 0; j < maxCol; j++)
                {
                    Range onecell = cells.CreateRange(i, j, 1, 1);
                    onecell.SetOutlineBorder(BorderType.TopBorder, CellBorderType.Thin, System.Drawing.Color.Black); // Sepecify the border style of top line
                    onecell.SetOutlineBorder(BorderType.BottomBorder, CellBorderType.Thin, System.Drawing.Color.Black); // Sepecify the border style of bottom line
                    onecell.SetOutlineBorder(BorderType.RightBorder, CellBorderType.Thin, System.Drawing.Color.Black); // Sepecify the border style of right line
                    onecell.SetOutlineBorder(BorderType.LeftBorder, CellBorderType.Thin, System.Drawing.Color.Black); // Sepecify the border style of left line
                }
            }
            //新建EXCEL文档
            workbook.Save(newPath);


            ((VelocityContext)form.Ctx).Put("guid", newGuid);
            ((VelocityContext)form.Ctx).Put("file", newPath);
            return mapping.FindForward("success");
        }
        /// <summary>
        /// Replaces each cell in rows 0-19 and columns 0-49 whose text contains "$" with its
        /// Velocity evaluation against vctx; always returns true.
        /// </summary>
        private bool ExectCtxString(VelocityContext vctx, Worksheet worksheet)
        {
            int nMaxRow = 20;
            int nMaxCol = 50;

            string strTmp = "";
            for (int i = 0; i < nMaxRow; i++)
            {
                for (int j = 0; j < nMaxCol; j++)
                {
                    strTmp = "";
                    if (worksheet.Cells[i, j].Value != null)
                    {
                        strTmp = worksheet.Cells[i, j].Value.ToString();
                    }
                    if (strTmp != "" && strTmp.IndexOf("$") >= 0)
                    {
                        worksheet.Cells[i, j].PutValue(VelocityHelper.EvaluateString(vctx, strTmp));
                    }

                }
            }
            return true;
        }

    }
}
