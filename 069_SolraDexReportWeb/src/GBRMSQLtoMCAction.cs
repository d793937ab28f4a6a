/*
 * Builds an Excel report from a template workbook and one SQL query, saves it under a new GUID
 * name in the temp folder, and forwards to "success" with the guid and file path in the form
 * context. Execute takes the query from the session or, failing that, from the template's bind
 * file evaluated through NVelocity, then runs it on one of three connections. It fills the first
 * worksheet in two passes: ExectCtxString replaces "$" text in a fixed range, and a marker row at
 * StartRowIndex decides which table column or running number goes into each sheet column.
 * GetRownum sizes the merged blocks used by two named templates.
 */
using System;
using System.Web;
using System.Data;
using NVelocity;
using NVelocity.Context;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Template;
using SolraDex.Report.Data;
using SolraDex.Report.Web.Controller.WordReport;
using BindData = SolraDex.Report.Web.Controller.WordReport.BindData;
using SolraDex.BAP.Util;
using System.Configuration;
using System.IO;

namespace SolraDex.Report.Web
{
    /// <summary>
    /// Holds no fields; every value is built per call inside Execute.
    /// </summary>
    class GBRMSQLtoMCAction : SolraDex.ezWeb.Controller.Action
    {
        // 动作方法
        public override ActionForward Execute(System.Web.HttpRequest request,
            System.Web.HttpResponse response, 
            ActionForm form, 
            ActionMapping mapping)
        {

            string templateName = "";
            string sqlString = ""; //sql语句
            // Zero-based row of the marker row in the template, so 4 is the fifth sheet row; it
            // also widens the ExectCtxString scan once it reaches 20.
            int StartRowIndex = 4;//要插入数据行的起始坐标
            // Number of columns ExectCtxString scans; values below 50 still scan 50.
            int columnIndex = 50;//要插入数据列数

            if (request["template"] != null)//模板名称
            {
                templateName = request["template"].ToString();
            }

            if (request["sqlid"] != null)//sql语句
            {
                // A query stored in the session under "SQL_" plus sqlid takes precedence over the
                // bind file; Convert.ToString turns a missing session entry into an empty string,
                // which falls back to the bind file below.
                sqlString = Convert.ToString(HttpContext.Current.Session["SQL_" + request["sqlid"]]);
            }

            if (request["RowIndex"] != null)
            {
                // Convert.ToInt32 throws on non-numeric text, so a bad RowIndex ends the request
                // with an exception.
                StartRowIndex = System.Convert.ToInt32(request["RowIndex"].ToString());
            }

            if (request["columnIndex"] != null)
            {
                columnIndex = System.Convert.ToInt32(request["columnIndex"].ToString());
            }

            
            //初始化参数
            string guid = Guid.NewGuid().ToString(); //每次使用新的随机名称，防止误操作
            // A fresh GUID per call keeps concurrent requests from writing to the same output
            // file.
            string excelPath = SolraDex.ezWeb.Constant.AppPath + ReportConstant.TEMP_FILE_PATH + guid + ".xls"; //初始化输出文件路径
            string templatePath = ReportConstant.OutputTemplateFile(templateName); //初始化模板路径

            // vctx fills cell text with raw request values; sqlCtx gets the same keys passed
            // through ReportConstant.SqlText and is used only where text becomes SQL.
            VelocityContext vctx = new VelocityContext(); //得到数据的模板
            VelocityContext sqlCtx = new VelocityContext();

            foreach (string key in request.QueryString)
            {
                vctx.Put(key, request.QueryString[key]);
                sqlCtx.Put(key, ReportConstant.SqlText(request.QueryString[key]));
            }
            // Params also includes the query string, and Put replaces an existing key, so for keys
            // present in both the Params value is the one kept.
            foreach (string key in request.Params)
            {
                vctx.Put(key, request.Params[key]);
                sqlCtx.Put(key, ReportConstant.SqlText(request.Params[key]));
            }

            
            //得到参数
            string uname = request["uname"] ?? "";
            string relman = request["relman"] ?? "";
            string tel = request["tel"] ?? "";
            string parentrelman = request["parentrelman"] ?? "";
            string parenttel = request["parenttel"] ?? "";

            
            // These five values reach the view through form.Ctx; only uname is trimmed.
            form.Ctx.Put("uname", uname.Trim());
            form.Ctx.Put("relman", relman);
            form.Ctx.Put("tel", tel);
            form.Ctx.Put("parentrelman", parentrelman);
            form.Ctx.Put("parenttel", parenttel);

            // Both contexts share the same DataSource and ViewHelper objects, so bind files and
            // cell templates can call them.
            vctx.Put("dataSource", new DataSource());
            vctx.Put("vh", new ezWeb.Util.ViewHelper());
            vctx.Put("ctx", form.Ctx);
            sqlCtx.Put("dataSource", vctx.Get("dataSource"));
            sqlCtx.Put("vh", vctx.Get("vh"));
            sqlCtx.Put("ctx", form.Ctx);



            if (sqlString == "")
            {
                //数据绑定处理
                string BindFile = FileUtil.GetFile(templatePath + ReportConstant.DataBindExt);   //读取绑定文件
                // The bind file is evaluated with sqlCtx before parsing, so request values are
                // placed into its SQL text first.
                BindFile = VelocityHelper.EvaluateString(sqlCtx, BindFile); //得到之后的数据文件
                BindData bindFile = new BindData();
                //从绑定对象中得到数据源的sql,有可能有多个
                bindFile.LoadFromString(BindFile);
                // Each pass overwrites sqlString, so only the SQL of the last key is run; with no
                // keys the query stays empty.
                foreach (string key in bindFile.DataSource.Keys)
                {
                    sqlString = bindFile.DataSource[key] + "";
                    sqlString = VelocityHelper.EvaluateString(sqlCtx, sqlString);
                }
            }

            string isBJ = "false";
            string isDangAn = "false";
            if (request["isBJ"] != null)
            {
                isBJ = request["isBJ"];
            }
            if (request["isDangAn"] != null)
            {
                isDangAn = request["isDangAn"];
            }

            DataTable dt;

            // Only the exact text "true" selects another database; isBJ is checked first and wins
            // when both are set.
            if (isBJ == "true")
            {
                //从考试数据库中查询
                string obj = ConfigurationSettings.AppSettings["SWExamineConStr"];
                dt = DataSource.ExecuteQuery(sqlString, obj);
            }
            else if (isDangAn == "true")
            {
                //从人事档案数据库取值
                string examinePath = SolraDex.ezWeb.Constant.AppPath + @"/modules/DangAn/config/config.xml";
                DataSet DsDbCon = new DataSet();
                if (File.Exists(examinePath))
                    DsDbCon.ReadXml(examinePath);

                // The connection string is the value column of the first row whose key is dangan
                // in the first table read from config.xml.
                string DbCon = DsDbCon.Tables[0].Select("key='dangan'")[0]["value"].ToString();

                dt = DataSource.ExecuteQuery(sqlString, DbCon);
            }
            else
                dt = DataSource.ExecuteQuery(sqlString);
            //得到数据表

            //初始化Excel对象
            Aspose.Cells.License license = new Aspose.Cells.License();
            // The license is looked for under bin first, then under modules\report\bin; with
            // neither present SetLicense is not called.
            if (File.Exists(SolraDex.ezWeb.Constant.AppPath + @"\bin\cellLic.lic"))
                license.SetLicense(SolraDex.ezWeb.Constant.AppPath + @"\bin\cellLic.lic");
            else if (File.Exists(SolraDex.ezWeb.Constant.AppPath + @"\modules\report\bin\cellLic.lic"))
                license.SetLicense(SolraDex.ezWeb.Constant.AppPath + @"\modules\report\\bin\cellLic.lic");
            Aspose.Cells.Workbook book = new Aspose.Cells.Workbook();
            book.Open(templatePath);
            // Only the first worksheet is filled and merged; any other sheets in the template are
            // saved as they are.
            Aspose.Cells.Worksheet tempsheet = book.Worksheets[0]; //得到模板
            //输出任免表报表所需的日期
            if (request["template"] == "DDBGL_DDBYGQKTJ_Stat" && request["BatchID"] != null)
            {
                //得到当前日期
                string curtime = DataSource.ExecuteScalar("SELECT dbo.DateFmt5(GETDATE())").ToString();
                //得到去年日期
                string lastyear = DataSource.ExecuteScalar("SELECT DISTINCT TOP 1 year(j.startdate) as pindex FROM jb009 j INNER JOIN jb009 j2 ON j2.meettype=j.MeetType WHERE j2.dmcod='" + request["BatchID"].ToString().Replace("'", "''") + "' AND j.dmcod<>j2.dmcod ORDER BY pindex desc") + "";
                // These are put into vctx before ExectCtxString runs, so "$curtime" and
                // "$lastyear" cells in the template can show them.
                vctx.Put("curtime", curtime);
                vctx.Put("lastyear", lastyear);
            }
            //外聘专家评审纪录单标题插入
            if (templateName == "YWXZ_GBRM_PJJPD")
            {
                string title = "";
                if (dt.Rows.Count > 0)
                {
                    // Example: three rows whose first row holds "X" in column 1 give "X等3"; a
                    // single row gives "X1".
                    title = dt.Rows[0][1] + (dt.Rows.Count > 1 ? "等" : "") + dt.Rows.Count.ToString();
                }
                vctx.Put("title", title);
            }
            // Set before the "$" pass so template cells can print the number of data rows.
            vctx.Put("rowcount", dt.Rows.Count.ToString());//得到数据集行数
            #region 处理自定义输出代码
            // Runs before data import, so imported values that contain "$" are never evaluated as
            // templates.
            ExectCtxString(vctx, tempsheet, StartRowIndex, columnIndex);

            #endregion

            #region 处理数据插入
            //绑定数据 ImportDataColumn(DataTable, ToLower, firstRow, firstColumn, columnIndex, isFieldNameShown)
            Aspose.Cells.Cells cs = tempsheet.Cells;//得到操作cell的对象
            // tempRow is StartRowIndex - 1, so pcount - tempRow numbers data rows from 1.
            int tempRow = StartRowIndex - 1;//得到行的截止地点
            int tempColumn = 0;//得到列的截止地点
            // Counts the contiguous non-empty marker cells from column 0; the for loop below goes
            // one column past them, where the empty cell imports nothing.
            while (cs[StartRowIndex, tempColumn].Value != null)
                tempColumn += 1;

            for (int p = 0; p <= tempColumn; p++)
            {
                //得到模板对应指标
                int ColumnNo = -1;
                if(cs[StartRowIndex, p].Value != null)
                {
                    // "$order" makes a running-number column: with StartRowIndex 4 and three rows,
                    // rows 5, 6 and 7 get 1, 2 and 3.
                    if (cs[StartRowIndex, p].Value.ToString() == "$order")//序号
                    {
                        ColumnNo = -1;
                        //名称序号替换
                        for (int pcount = StartRowIndex; pcount < dt.Rows.Count + StartRowIndex; pcount++)
                        {
                            cs[pcount + 1, p].PutValue(pcount - tempRow);
                        }
                    }
                    else
                        int.TryParse(cs[StartRowIndex, p].Value.ToString(), out ColumnNo);//得到对应数据
                }
                //是需要的数据则向模板里插入
                if (ColumnNo >= 0)
                {
                    // A marker holding a number n copies table column n into this sheet column,
                    // starting one row below the marker so data and markers do not overlap.
                    tempsheet.Cells.ImportDataColumn(dt, false, StartRowIndex + 1, p, ColumnNo, false);
                }
            }
            // Removing the marker row shifts every filled row up by one, so the first data row
            // ends up at StartRowIndex.
            cs.DeleteRow(StartRowIndex);

            //如果是干部任免表，合并此列
            if (templateName == "QTFX" || templateName == "ZZFX_ZB")
            {
                int count = book.Worksheets[0].Cells.Rows.Count;//获取总行数
                int rowcount = 1;
                if (templateName == "QTFX")
                    rowcount = GetRownum(dt, "姓名");
                if (templateName == "ZZFX_ZB")
                    rowcount = GetRownum(dt, "a0101");
                // Starts at row 4 regardless of StartRowIndex and steps by the group size; the
                // rowcount > 0 check keeps an empty table from looping forever. Example: groups of
                // 3 merge column 0 over rows 4-6, 7-9 and so on.
                for (int i = 4; rowcount > 0 && i < count; i = i + rowcount)
                {
                    //合并
                    book.Worksheets[0].Cells.Merge(i, 0, rowcount, 1);
                }

                
            }
            //外聘专家评审纪录单
            if (templateName == "YWXZ_GBRM_PJJPD")
            {
                string sql = "      监票人：                 计票人：";
                // With StartRowIndex 4 and 3 rows, data fills rows 4-6 after the marker row is
                // deleted, so this signature line lands on row 8 and the date on row 10, each
                // merged across columns 0 to 4.
                book.Worksheets[0].Cells.Merge(dt.Rows.Count + StartRowIndex + 1, 0, 1, 5);
                cs[dt.Rows.Count + StartRowIndex + 1, 0].PutValue(sql);
                cs[dt.Rows.Count + StartRowIndex + 1, 0].Style.IsTextWrapped = true;
                cs[dt.Rows.Count + StartRowIndex + 1, 0].Style.Borders.SetStyle(Aspose.Cells.CellBorderType.None); //设置没边框
                cs[dt.Rows.Count + StartRowIndex + 1, 0].Style.Font.Name = "仿宋_GB2312";
                cs[dt.Rows.Count + StartRowIndex + 1, 0].Style.Font.Size = 20;

                book.Worksheets[0].Cells.Merge(dt.Rows.Count + StartRowIndex + 3, 0, 1, 5);
                // Uses the server's current date, padded with leading spaces to push it right
                // inside the merged cell.
                sql = System.DateTime.Now.ToString("yyyy-MM-dd");
                sql = "                           " + sql ;
                cs[dt.Rows.Count + StartRowIndex + 3, 0].PutValue(sql);
                cs[dt.Rows.Count + StartRowIndex + 3, 0].Style.IsTextWrapped = true;
                cs[dt.Rows.Count + StartRowIndex + 3, 0].Style.Borders.SetStyle(Aspose.Cells.CellBorderType.None); //设置没边框
                cs[dt.Rows.Count + StartRowIndex + 3, 0].Style.Font.Name = "仿宋_GB2312";
                cs[dt.Rows.Count + StartRowIndex + 3, 0].Style.Font.Size = 20;
                cs[dt.Rows.Count + StartRowIndex + 3, 0].Style.VerticalAlignment = Aspose.Cells.TextAlignmentType.Bottom;
            }

            //处理完之后保存数据
            book.Save(excelPath);
            // guid and file let the success view locate the saved workbook.
            form.Ctx.Put("guid", guid);
            form.Ctx.Put("file", excelPath);
            #endregion
            return mapping.FindForward("success"); ;
        }
        /// <summary>
        /// Counts how many leading rows share the first row's value in colname, stopping at the
        /// first different value; an empty table gives 0. Example: A, A, B, A gives 2.
        /// </summary>
        private int GetRownum(DataTable dt, string colname)
        {
            string val = "";
            int num = 0;
            foreach (DataRow dr in dt.Rows)
            {
                if (num == 0)
                {
                    val = dr[colname].ToString();
                    num++;
                }
                else
                {
                    if (val == dr[colname].ToString())
                        num++;
                    else
                        break;
                }
            }
            return num;
        }
        /// <summary>
        /// Replaces each cell in the scan range whose text contains "$" with its NVelocity
        /// evaluation against vctx. The range is 20 rows by 50 columns, widened to columnsIndex
        /// columns when that is 50 or more and to rowIndex + 20 rows when rowIndex is 20 or more;
        /// rowIndex 4 scans 20 rows, rowIndex 30 scans 50. Always returns true, and callers ignore
        /// the result.
        /// </summary>
        private bool ExectCtxString(VelocityContext vctx, Aspose.Cells.Worksheet tempsheet, int rowIndex, int columnsIndex)
        {
            //自定义输出方法
            //设置输出范围   
            int intRowCount = 20;
            int intColumnsCount = 50;

            if (columnsIndex >= 50)
            {
                intColumnsCount = columnsIndex;
            }
            if (rowIndex >= 20)
            {
                intRowCount = rowIndex + 20;
            }

            String text = "";
            for (int iRow = 0; iRow < intRowCount; iRow++)
            {
                for (int iCol = 0; iCol < intColumnsCount; iCol++)
                {

                    text = "";
                    if (tempsheet.Cells[iRow, iCol].Value != null)
                    {
                        text = tempsheet.Cells[iRow, iCol].Value.ToString();
                    }

                    if (text != "" && text.IndexOf("$") >= 0)
                    {
                        tempsheet.Cells[iRow, iCol].PutValue(VelocityHelper.EvaluateString(vctx, text));
                    }

                }
            }
            return true;
        }
    }
}
