/*
 * Builds an Excel workbook with one sheet per group, starting from a template workbook. Execute
 * takes its SQL fragments from the form context, or, when no main SQL is given, from the
 * template's data-bind file rendered with request values. GroupSQL yields the groups, and each row
 * supplies a sheet name and an id. Every sheet is a copy of the template's first sheet and gets
 * its own query, made by splicing the group id into GroupWhere. Its $ placeholders are rendered by
 * ExectCtxString, and it is then filled column by column from a marker row, with optional merging
 * and borders.
 */
using System;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.ezWeb.Template;
using SolraDex.Report.Data;
using SolraDex.BAP.Util;
using NVelocity;
using System.Data;
using System.IO;
using SolraDex.Report.Web.Controller.WordReport;
using BindData = SolraDex.Report.Web.Controller.WordReport.BindData;
using Aspose.Cells;

namespace SolraDex.Report.Web
{
    class GBRMSQLtoMultiSheetMCAction : Action
    {

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            //定义参数类型变量
            string Template = "";
            string SQL = "";
            string GroupWhere = "";
            string GroupSQL = "";
            string SQLOrder = "";

            //从前台接收参数
            int rowIndex = 4;
            // columnIndex is only passed to ExectCtxString as the width of its placeholder scan,
            // while rowIndex is the marker row where the data starts.
            int columnIndex = 50;
            string strCollist = request["collist"] ?? "";
            // A leading comma lets each column be matched later as ",n,", and each listed index
            // must also be followed by a comma: collist=1,3, becomes ",1,3," and matches both
            // ",1," and ",3,".
            strCollist = strCollist != "" ? "," + strCollist : strCollist;
            if (request["template"] != null)
            {
                Template = request["template"].ToString();
            }
            if (form.Ctx.Get("SQL") != null) 
            {
                SQL = form.Ctx.Get("SQL").ToString();
            }
            if (form.Ctx.Get("SQLOrder") != null)
            {
                SQLOrder = form.Ctx.Get("SQLOrder").ToString();
            }
            if (form.Ctx.Get("GroupSQL") != null)
            {
                GroupSQL = form.Ctx.Get("GroupSQL").ToString();
            }
            if (form.Ctx.Get("GroupWhere") != null)
            {
                GroupWhere = form.Ctx.Get("GroupWhere").ToString();
            }
            if (request["RowIndex"] != null) 
            {
                rowIndex = Convert.ToInt32(request["RowIndex"].ToString());
            }
            if (request["columnIndex"] != null)
            {
                columnIndex = Convert.ToInt32(request["columnIndex"].ToString());
            }

            //输出文件路径
            string guid = Guid.NewGuid().ToString();
            string outFile = Constant.AppPath + ReportConstant.TEMP_FILE_PATH + guid + ".xls";
            //模板文件路径
            string templateFile = ReportConstant.OutputTemplateFile(Template);
            //创建模板文件处理对象
            VelocityContext ctx = new VelocityContext();
            // ctx holds raw request values for rendering cell text, and sqlCtx holds the same
            // values passed through ReportConstant.SqlText for rendering SQL fragments.
            VelocityContext sqlCtx = new VelocityContext();
            //从请求参数读入变量
            foreach (string key in request.QueryString)
            {
                    ctx.Put(key, request.QueryString[key]);
                    sqlCtx.Put(key, ReportConstant.SqlText(request.QueryString[key]));
            }
            // Params is read after QueryString, so for a key found in both, the Params value is
            // the one kept.
            foreach (string key in request.Params)
            {
                ctx.Put(key, request.Params[key]);
                sqlCtx.Put(key, ReportConstant.SqlText(request.Params[key]));
            }
            ctx.Put("dataSource", new DataSource());
            sqlCtx.Put("dataSource", ctx.Get("dataSource"));
            //自动把模板与对应统计类别对应,取的SQL和表头字段
            if (SQL == "") 
            {
                // Runs only when the form context gave no main SQL. The data-bind file beside the
                // template is rendered with sqlCtx before parsing, and each fragment picked from
                // it is rendered again.
                string databind = FileUtil.GetFile(templateFile + ReportConstant.DataBindExt);
                databind = SolraDex.ezWeb.Template.VelocityHelper.EvaluateString(sqlCtx, databind);

                BindData bindData = new BindData();
                bindData.LoadFromString(databind);
                foreach (string key in bindData.DataSource.Keys)
                {
                    // Keys are matched by substring, so any key containing main qualifies, and
                    // when several keys match the same fragment the last one enumerated wins.
                    if (key.IndexOf("main") >= 0)
                    {
                        SQL = "" + bindData.DataSource[key];
                        SQL = SolraDex.ezWeb.Template.VelocityHelper.EvaluateString(sqlCtx, SQL);
                    }
                    if (key.IndexOf("sqlorder") >= 0) 
                    {
                        SQLOrder = "" + bindData.DataSource[key];
                        SQLOrder = SolraDex.ezWeb.Template.VelocityHelper.EvaluateString(sqlCtx, SQLOrder);
                    }
                    if (key.IndexOf("groupsql") >= 0) 
                    {
                        GroupSQL = "" + bindData.DataSource[key];
                        GroupSQL = SolraDex.ezWeb.Template.VelocityHelper.EvaluateString(sqlCtx, GroupSQL);
                    }
                    if (key.IndexOf("groupwhere") >= 0) 
                    {
                        GroupWhere = "" + bindData.DataSource[key];
                        GroupWhere = SolraDex.ezWeb.Template.VelocityHelper.EvaluateString(sqlCtx, GroupWhere);
                    }
                }
            }
            //按模板生成数据
            DataTable dt = DataSource.ExecuteQuery(GroupSQL);
            // One sheet per group row, and each row must have groupname and groupid columns. With
            // zero rows, the template's first sheet is saved alone and unfilled.
            int iCutSheet = dt.Rows.Count;
            //获取Excel模板文件
            Aspose.Cells.License cellLic = new Aspose.Cells.License();
            // Looks for the license in bin first, then under modules\report\bin; if neither file
            // exists, no license is set.
            if (File.Exists(Constant.AppPath + "\\bin\\cellLic.lic")) cellLic.SetLicense(Constant.AppPath + "\\bin\\cellLic.lic");
            else if (File.Exists(Constant.AppPath + "\\modules\\report\\bin\\cellLic.lic")) cellLic.SetLicense(Constant.AppPath + "\\modules\\report\\\\bin\\cellLic.lic");
            Aspose.Cells.Workbook swb = new Aspose.Cells.Workbook();
            swb.Open(templateFile);
            int sheetCount = swb.Worksheets.Count;
            // Removes from the end so the remaining indexes stay valid, leaving only the first
            // sheet as the pattern.
            for (int i = sheetCount - 1; i >= 1; i--)
            {
                swb.Worksheets.RemoveAt(i);
            }
            Aspose.Cells.Worksheet tempsheet = swb.Worksheets[0];

            // Sheet 0 serves the first group, so only iCutSheet - 1 copies are added.
            for (int i = 1; i < iCutSheet; i++)
            {
                swb.Worksheets.Add();//添加sheet
                swb.Worksheets[i].Copy(tempsheet);
            }

            for (int i = 0; i < iCutSheet; i++)
            {
                Aspose.Cells.Worksheet worksheetcs = swb.Worksheets[i];
                string shtname = "" + dt.Rows[i]["groupname"];
                string GroupId = "" + dt.Rows[i]["groupid"];
                worksheetcs.Name = shtname;

                // Fragments are joined with no separator, so GroupWhere and SQLOrder must carry
                // their own leading spaces and keywords.
                string tempSQL = SQL;
                if (GroupWhere != "")
                    tempSQL = SQL + GroupWhere.Replace("{groupid}", GroupId);
                if (SQLOrder != "")
                    tempSQL = tempSQL + SQLOrder;

                DataTable ctxdt = DataSource.ExecuteQuery(tempSQL);
                ctx.Put("rowcount", "" + ctxdt.Rows.Count);
                ctx.Put("groupname", "" + shtname);
                // rowcount and groupname are overwritten for each sheet before rendering. The
                // marker row lies inside the scanned area, so a $order marker must still read
                // $order afterwards to be recognised below.
                ExectCtxString(ctx, worksheetcs, rowIndex, columnIndex);

                Cells mcells = worksheetcs.Cells; 
                int mergeRow = rowIndex - 1;                                        //合并单元格的结束开始行
                int columnHeaderCount = 0;                                          //表头个数
                // Counts marker cells from column 0 up to the first empty one, so a gap ends the
                // count.
                while (mcells[rowIndex, columnHeaderCount].Value != null)
                {
                    columnHeaderCount++;
                }
                for (int iC = 0; iC <= columnHeaderCount; iC++)
                {
                    int colorder = -1;
                    if (mcells[rowIndex, iC].Value != null)
                    {
                        if (("" + mcells[rowIndex, iC].Value) == "$order")
                        {
                            colorder = -1;
                            for (int j = rowIndex; j < ctxdt.Rows.Count + rowIndex; j++)
                            {
                                // mergeRow is rowIndex - 1, so with rowIndex 4, rows 4, 5 and 6
                                // get 1, 2 and 3, and the marker is overwritten by the first
                                // number.
                                mcells[j, iC].PutValue(j - mergeRow);
                            }
                        }
                        else
                        {
                            int.TryParse("" + mcells[rowIndex, iC].Value, out colorder);
                        }
                    }
                    if (colorder >= 0)
                    {
                        // Data starts at rowIndex itself, so the marker row becomes the first data
                        // row.
                        worksheetcs.Cells.ImportDataColumn(ctxdt, false, rowIndex, iC, colorder, false);
                    }
               
                    //合并单元格
                    string iii = "," + iC + ",";
                    // This runs after the column was filled, so merging compares imported values.
                    // mi is the first row of the current run and mj the row compared against it: a
                    // match merges mi through mj and moves mj down, and a mismatch starts a new
                    // run at mj. For A, A, B from row 4, rows 4 and 5 merge and the run restarts
                    // at row 6.
                    if (iC < columnHeaderCount && strCollist != "" && strCollist.IndexOf(iii) >= 0)
                    {
                        string sm = "";
                        int mi = rowIndex;
                        int mj = mi + 1;
                        string mcom = "";
                        for (int j = 1; j < ctxdt.Rows.Count; j++)
                        {
                            sm = worksheetcs.Cells[mi, iC].Value == null ? "" : "" + worksheetcs.Cells[mi, iC].Value;
                            mcom = worksheetcs.Cells[mj, iC].Value == null ? "" : "" + worksheetcs.Cells[mj, iC].Value;
                            if (mcom == sm)
                            {
                                int mk = mj - mi + 1;
                                worksheetcs.Cells.Merge(mi, iC, mk, 1);
                                mcells[mi, iC].Style.HorizontalAlignment = TextAlignmentType.CenterAcross;
                                mj = mi + mk;
                                mj = mj - rowIndex < ctxdt.Rows.Count ? mj : ctxdt.Rows.Count - 1;

                            }
                            else
                            {
                                mi = mj;
                                mj = mi + 1;
                                mj = mj - rowIndex < ctxdt.Rows.Count ? mj : ctxdt.Rows.Count - 1;
                            }
                        }
                    }

                }
                // t is the last data row; with no data rows, t is rowIndex - 1 and no borders are
                // drawn.
                int t = ctxdt.Rows.Count + rowIndex - 1;

                for (int iR = rowIndex; iR <= t; iR++)
                {
                    for (int iC = 0; iC < columnHeaderCount; iC++)
                    {
                        // Thin black outlines go on every data cell, but only across the columns
                        // that had markers.
                        Aspose.Cells.Range range1 = mcells.CreateRange(iR, iC, 1, 1);
                        range1.SetOutlineBorder(BorderType.LeftBorder, CellBorderType.Thin, System.Drawing.Color.Black);
                        range1.SetOutlineBorder(BorderType.RightBorder, CellBorderType.Thin, System.Drawing.Color.Black);
                        range1.SetOutlineBorder(BorderType.TopBorder, CellBorderType.Thin, System.Drawing.Color.Black);
                        range1.SetOutlineBorder(BorderType.BottomBorder, CellBorderType.Thin, System.Drawing.Color.Black);
                    }
                }
          }

            swb.Save(outFile);
            form.Ctx.Put("guid", guid);
            form.Ctx.Put("file", outFile);
            return mapping.FindForward("success");
        }

        /// <summary>
        /// Renders every cell containing $ in a top-left area through Velocity with vctx and writes
        /// the result back as text. The area is at least 20 rows by 50 columns. Columns widen to
        /// columnsIndex when it is 50 or more, and rows become rowIndex + 20 once rowIndex reaches
        /// 20, so rowIndex 4 scans rows 0 to 19 and rowIndex 25 scans rows 0 to 44. It always
        /// returns true.
        /// </summary>
        private bool ExectCtxString(VelocityContext vctx, Worksheet tempsheet,int rowIndex,int columnsIndex)
         {
             int mrow = 20;
             int mcolumn = 50;
             if (columnsIndex >= 50)
             {
                 mcolumn = columnsIndex;
             }
             if (rowIndex >= 20)
             {
                 mrow = rowIndex + 20;
             }
             string cellstr = "";
             for (int i = 0; i < mrow; i++)
             {
                 for (int j = 0; j < mcolumn; j++)
                 {
                     cellstr = "";
                     if (tempsheet.Cells[i, j].Value != null)
                     {
                         cellstr = "" + tempsheet.Cells[i, j].Value;
                     }
                     if (cellstr != "" && cellstr.IndexOf("$") >= 0)
                    {
                        tempsheet.Cells[i, j].PutValue(SolraDex.ezWeb.Template.VelocityHelper.EvaluateString(vctx, cellstr));
                    }
                }
            }
            return true;
        }

    }

}
