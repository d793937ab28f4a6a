/*
 * Builds an Excel report from a .xls template. Execute reads the template name, an optional
 * session SQL and a start row from the request, and rejects template paths outside the
 * OutputTemplate folder. It fills two Velocity contexts from the request values, raw for cell text
 * and passed through SqlText for SQL, and loads an Aspose license file if one exists. When no
 * session SQL is found, it reads the template's binding file and calls BindDataDynamic, which
 * expands placeholders, runs each data source's SQL and writes tempFile. For results with two
 * tables, BindDataByColumn reopens tempFile and fills it column by column. The fields set in
 * Execute are shared by both later methods, so Execute must run first.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using NVelocity;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Template;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Report.Data;
using SolraDex.BAP.Util;
using SolraDex.Report.Web.Controller.WordReport;
using BindData = SolraDex.Report.Web.Controller.WordReport.BindData;
using Aspose.Cells;
using Style = Aspose.Cells.Style;

namespace SolraDex.Report.Web
{
    class DDBSQLtoMCAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Set fresh on each Execute call; it names the temp .xls and is handed on to the forward
        /// as "guid".
        /// </summary>
        string guid; //临时输出单个EXCEL文件的名称
        /// <summary>
        /// Full path of the template workbook. BindDataDynamic opens it, and Execute appends
        /// DataBindExt to it to find the binding file.
        /// </summary>
        string path;  //arg0(模板所在相对路径)路径
        /// <summary>
        /// BindDataDynamic saves here and BindDataByColumn reopens and overwrites the same file, so
        /// the workbook passes between the two steps through disk.
        /// </summary>
        string tempFile; //先提交到内存然后再写到临时文件
        /// <summary>
        /// Holds the request values after ReportConstant.SqlText and is used only to evaluate the
        /// binding file and SQL text. Cell text uses the raw values in ctx instead.
        /// </summary>
        VelocityContext sqlCtx; //绑定文件与SQL用的上下文，请求值的引号成对

        /// <summary>
        /// 列开始行
        /// </summary>
        int StartRowIndex = 4;

        /// <summary>
        /// 关键方法
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string template = "";
            string SQL = "";
            if (request["template"] != null)
            {
                template = request["template"].ToString();  //model名称
            }
            if (request["sqlid"] != null)
            {
                // Convert.ToString gives "" when the session has no entry for this sqlid, which
                // sends the request down the binding-file branch below.
                SQL = Convert.ToString(HttpContext.Current.Session["SQL_" + request["sqlid"]]);  //传入的SQL脚本
            }
            if (request["RowIndex"] != null)
            {
                // Replaces the default start row of 4; a non-numeric value throws FormatException.
                this.StartRowIndex = Convert.ToInt32(request["RowIndex"].ToString());  //行号
            }
            guid = Guid.NewGuid() + "";
            tempFile = Constant.AppPath + ReportConstant.TEMP_FILE_PATH + guid + ".xls";
            string templateDir = System.IO.Path.GetFullPath(Constant.AppPath + "modules\\report\\doc\\OutputTemplate\\");
            // GetFullPath resolves ".." segments in the requested name first, so a name such as
            // "..\\x" ends up outside templateDir and fails the StartsWith test.
            path = System.IO.Path.GetFullPath(templateDir + template + ".xls");
            if (!path.StartsWith(templateDir, StringComparison.OrdinalIgnoreCase))
            {
                throw new HttpException(400, "Invalid template");
            }

            //初始化上下文并增加可能会用到的变量
            VelocityContext ctx = new VelocityContext();
            sqlCtx = new VelocityContext();

            //取所有querystring和param的值到上下文
            foreach (string strparam in request.QueryString)
            {
                ctx.Put(strparam, request.QueryString[strparam]);
                // Request.Params also contains the query string keys, so the second loop runs
                // later and overwrites any same-named entries with the Params value.
                sqlCtx.Put(strparam, ReportConstant.SqlText(request.QueryString[strparam]));
            }
            foreach (string strparam in request.Params)
            {
                ctx.Put(strparam, request.Params[strparam]);
                sqlCtx.Put(strparam, ReportConstant.SqlText(request.Params[strparam]));
            }

            //set aspell license  aspose.cells的授权序列
            Aspose.Cells.License lic = new Aspose.Cells.License();
            //授权文件存放在同一应用程序下，及ASP.NET站点的bin目录下
            string licpath1 = Constant.AppPath + "\\bin\\cellLic.lic";
            string licpath2 = Constant.AppPath + "\\modules\\report\\bin\\cellLic.lic";
            // The bin folder is tried first. If neither file exists, no license is set.
            if (System.IO.File.Exists(licpath1)) lic.SetLicense(licpath1);
            else if (System.IO.File.Exists(licpath2)) lic.SetLicense(licpath2);
            //程序从台账菜单调入的话，查询sql及groupsql是不会作的，所以要从模板中找.属于重载的执行参数。
            if (SQL == "")
            {
                // The binding file is itself a Velocity template; it is evaluated against sqlCtx
                // before parsing, so request values are substituted into its SQL.
                string tmptxt = FileUtil.GetFile(path + ReportConstant.DataBindExt);
                tmptxt = VelocityHelper.EvaluateString(sqlCtx, tmptxt);
                BindData bind = new BindData();
                bind.LoadFromString(tmptxt);
                BindDataDynamic(ctx, bind); //动态绑定
            }

            // The "success" forward reads these two keys to find the generated file. When session
            // SQL was supplied, no file is written by this action.
            form.Ctx.Put("guid", guid);
            form.Ctx.Put("file", tempFile);

            return mapping.FindForward("success");
        }

        /// <summary>
        /// 动态绑定
        /// </summary>
        private void BindDataDynamic(VelocityContext vctx, BindData bd)
        {
            // These keep their last values across data sources. A result with zero tables leaves
            // dt and dt2 as they were.
            DataTable dt = null;
            DataTable dt2 = null;
            //aspose对象
            Workbook wk = new Workbook();
            // The template is opened once per call; all data sources share this workbook.
            wk.Open(path);
            Worksheet ws = wk.Worksheets[0];
            
            // Expands $ placeholders in the first sheet using the raw request values, before any
            // data is bound.
            ExectCtxString(vctx, ws);

            Cells cells = ws.Cells;

            //绑定数据集
            VelocityContext ctx = new VelocityContext();

            foreach (DataSourceItem dsi in bd.DataSourceItems)  //数据集的集合
            {
                // Each data source's SQL is evaluated against sqlCtx again, so placeholders
                // written as Velocity inside dsi.SQL get the SqlText-processed values.
                string strsql = VelocityHelper.EvaluateString(sqlCtx, dsi.SQL);  //处理SQL或者组SQL，查询得到数据集
                DataSet ds = SolraDex.Report.Data.DataSource.ExcuteDataSet(strsql);

                if (ds.Tables.Count == 1) dt = ds.Tables[0];
                else if (ds.Tables.Count > 1)
                {
                    dt = ds.Tables[0];
                    dt2 = ds.Tables[1];
                }

                Cell ct = cells[dsi.Position]; //动态位置
                // Clears all borders on cell A1 and centres it both ways.
                Cell c = cells[0, 0];
                c.Style.Borders.SetStyle(CellBorderType.None);
                c.Style.Borders.DiagonalStyle = CellBorderType.None;//去掉上下左右斜杠边
                c.Style.HorizontalAlignment = TextAlignmentType.Center;//水平居中
                c.Style.VerticalAlignment = TextAlignmentType.Center;  //垂直居中
                // The save must come before BindDataByColumn, which works on the saved file rather
                // than on wk.
                wk.Save(tempFile);

                // Only results with two or more tables reach column binding: the first table
                // supplies titles, the second the data rows.
                if (ds.Tables.Count > 1) BindDataByColumn(vctx, dt, dt2);
            }

        }

        /// <summary>
        /// 动态行
        /// </summary>
        private void BindDataByColumn(VelocityContext vctx, DataTable dt, DataTable dtdata)
        {
            Workbook wk1 = new Workbook();
            wk1.Open(tempFile);
            Worksheet ws = wk1.Worksheets[0];

            // Exposes the data row count as $rowcount to the placeholder pass on the next line.
            vctx.Put("rowcount", dtdata.Rows.Count.ToString()); //将行号传入velocity上下文

            ExectCtxString(vctx, ws);

            Cells cells = ws.Cells;

            int rowcount = dtdata.Rows.Count;//行号

            if (rowcount > 0)
            {
                // Counts consecutive non-empty marker cells in row StartRowIndex, starting from
                // column 0. The first empty cell ends the count.
                int ccount = 0; //计算行转列的列数
                while (cells[StartRowIndex, ccount].Value != null) ccount++;
                int nodelay = 0;

                //样式
                Style style = cells["A5"].Style;
                // Style templates come from fixed cells A5 and B5; column 1 later takes B5's
                // style, and every other column takes A5's.
                Style style2 = cells["B5"].Style;
                for (int i = 0; i < ccount; i++)
                {
                    // This default survives only for $title/$title2 markers. At column 0 or 1 it
                    // is -1, so nothing is imported. From column 2 on it is one past the previous
                    // column's field index, e.g. after a column marked "3" it becomes 4.
                    int mynode = i <= 1 ? -1 : nodelay + 1;
                    if (cells[StartRowIndex, i].Value != null)
                    {
                        if (cells[StartRowIndex, i].Value.ToString() == "$title")
                        {
                            int offset = 0;
                            int index = StartRowIndex;
                            // Each row of dt is read as title in column 0 and span in column 1.
                            // Example with StartRowIndex 4 and rows (A,2),(B,1): rows 4–5 get A
                            // and are merged, then row 6 gets B.
                            for (int j = StartRowIndex; j < dt.Rows.Count + StartRowIndex; j++)
                            {
                                // A span value that is not an integer throws here.
                                int cnt = int.Parse(dt.Rows[offset][1] + "");
                                string title = dt.Rows[offset][0] + "";
                                for (int m = 0; m < cnt; m++)
                                {
                                    int tempindex = index + m;
                                    cells[tempindex, i].PutValue(title);
                                }
                                offset++;
                                if (cnt > 1) ws.Cells.Merge(index, i, cnt, 1);
                                index += cnt;
                            }

                        }
                        else if (cells[StartRowIndex, i].Value.ToString() == "$title2")
                        {
                            int offset = 0;
                            int index = StartRowIndex;
                            for (int j = StartRowIndex; j < dt.Rows.Count + StartRowIndex; j++)
                            {
                                int cnt = int.Parse(dt.Rows[offset][1] + "");
                                // Same spans as $title, but the text comes from column 2 of dt.
                                string title = dt.Rows[offset][2] + "";
                                for (int m = 0; m < cnt; m++)
                                {
                                    int tempindex = index + m;
                                    cells[tempindex, i].PutValue(title);
                                }
                                offset++;
                                if (cnt > 1) ws.Cells.Merge(index, i, cnt, 1);
                                index += cnt;
                            }

                        }
                        else
                        {

                            // A numeric marker is the dtdata column index to import. A non-numeric
                            // marker makes TryParse set mynode to 0, so column 0 is imported.
                            int.TryParse(cells[StartRowIndex, i].Value.ToString(), out mynode);
                        }

                        //通用框线
                        for (int j = 0; j < dtdata.Rows.Count; j++)
                        {
                            // Thin borders and centring cover one cell per data row, starting at
                            // the marker row.
                            Cell ct = cells[StartRowIndex + j, i];
                            ct.Style.Borders.SetStyle(CellBorderType.Thin); //通用框线
                            ct.Style.Borders.DiagonalStyle = CellBorderType.None;
                            ct.Style.HorizontalAlignment = TextAlignmentType.Center;//水平居中
                            ct.Style.VerticalAlignment = TextAlignmentType.Left;
                        }
                    }

                    nodelay = mynode;
                    if (nodelay >= 0)
                    {
                        // Copies field mynode of dtdata into column i from StartRowIndex downward,
                        // without a header row and without inserting rows.
                        ws.Cells.ImportDataColumn(dtdata, false, StartRowIndex, i, mynode, false);
                        if (rowcount > 0)
                        {
                            Style mstyle = ((i == 1) ? style2 : style);
                            Range rg = ws.Cells.CreateRange(StartRowIndex, i, rowcount, 1);//设置样式                
                            rg.Style = mstyle;
                        }
                    }
                }
            }
            else
            {
                // With no data rows, the marker row is removed.
                cells.DeleteRow(StartRowIndex); //没有数据时删除序列行
            }

            wk1.Save(tempFile); //保存成tempfile

        }

        /// <summary>
        /// 解析velocity变量，行/列转换使用的是基于velocity的EvaluateString的解析方法
        /// </summary>
        private bool ExectCtxString(VelocityContext vctx, Worksheet tempsheet)
        {
            //解析velocity变量
            int maxRow = 20;
            // Placeholders are only expanded within rows 0–19 and columns 0–49; text further out
            // keeps its $ unchanged.
            int maxCol = 50;
            string str = "";
            for (int i = 0; i < maxRow; i++)
            {
                for (int j = 0; j < maxCol; j++)
                {
                    str = "";
                    if (tempsheet.Cells[i, j].Value != null)
                    {
                        str = tempsheet.Cells[i, j].Value.ToString();
                    }
                    if (str != "" && str.IndexOf("$") >= 0)
                    {
                        tempsheet.Cells[i, j].PutValue(VelocityHelper.EvaluateString(vctx, str));
                    }
                }
            }
            // Always returns true; callers ignore the result.
            return true;

        }
    }
}
