/*
 * Builds one Excel workbook out of several templates and forwards to "success" with the guid in
 * the form context. Execute splits the template parameter on commas, has OneTemplate fill and save
 * each template to its own temp file, and appends each saved workbook to an initially empty book
 * with Combine, in the order the templates are named. OneTemplate repeats the single-template
 * flow: request values and uid go into two Velocity contexts, the bind file yields the SQL,
 * ExectCtxString fills "$" text, and marker cells in row StartRowIndex choose table columns or
 * running numbers.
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
using System.IO;

namespace SolraDex.Report.Web
{
    class MoreTemplateToOneExcelMoreSheetToMCAction : SolraDex.ezWeb.Controller.Action
    {
        // 动作方法
        public override ActionForward Execute(HttpRequest request,
            HttpResponse response, 
            ActionForm form, 
            ActionMapping mapping)
        {

            string templatename = "";   //模板名字串
            string uid = "";                //外聘专家主键

            int StartRowIndex = 4;//要插入数据行的起始坐标
            int columnIndex = 50;//要插入数据列数

            templatename = request["template"] ?? "";
            // uid is later put into both contexts after the request values, replacing any request
            // value of that name.
            uid = request["uid"] ?? "";

            if (request["RowIndex"] != null)
            {
                StartRowIndex = Convert.ToInt32(request["RowIndex"].ToString());
            }

            if (request["columnIndex"] != null)
            {
                columnIndex = Convert.ToInt32(request["columnIndex"].ToString());
            }


            //初始化参数
            string guid = Guid.NewGuid().ToString(); //每次使用新的随机名称，防止误操作
            string excelPath = SolraDex.ezWeb.Constant.AppPath + ReportConstant.TEMP_FILE_PATH + guid + ".xls"; //初始化输出文件路径


            //初始化Excel对象
            Aspose.Cells.License license = new Aspose.Cells.License();
            if (File.Exists(SolraDex.ezWeb.Constant.AppPath + @"\bin\cellLic.lic"))
                license.SetLicense(SolraDex.ezWeb.Constant.AppPath + @"\bin\cellLic.lic");
            else if (File.Exists(SolraDex.ezWeb.Constant.AppPath + @"\modules\report\bin\cellLic.lic"))
                license.SetLicense(SolraDex.ezWeb.Constant.AppPath + @"\modules\report\\bin\cellLic.lic");
            Aspose.Cells.Workbook book = new Aspose.Cells.Workbook();

            //根据当前形成了一个模板，然后删除第一个模板
            book.Save(excelPath);
            book.Open(excelPath);
            book.Worksheets.RemoveAt(0);
            string[] titelsl = templatename.Split(',');
            for (int i = 0; i < titelsl.Length; i++)
            {
                // Each template gets its own GUID and file; StartRowIndex, columnIndex and uid are
                // shared by all of them.
                string tpath = OneTemplate(request, titelsl[i], StartRowIndex, columnIndex, uid);
                Aspose.Cells.Workbook tempbook = new Aspose.Cells.Workbook();
                tempbook.Open(tpath);
                book.Combine(tempbook);
            }
            // Overwrites the empty workbook saved earlier under the same path.
            book.Save(excelPath);
            // Only guid is passed to the view here; the file path is not put into the context.
            form.Ctx.Put("guid", guid);
            return mapping.FindForward("success"); ;
        }


        //通过数据绑定形成一个模板
        private string OneTemplate(HttpRequest request, string templateName, int StartRowIndex, int columnIndex, string uid)
        {
            string guid = System.Guid.NewGuid().ToString(); //每次使用新的随机名称，防止误操作
            string excelPath = SolraDex.ezWeb.Constant.AppPath + ReportConstant.TEMP_FILE_PATH + guid + ".xls"; //初始化输出文件路径
            string templatePath = ReportConstant.OutputTemplateFile(templateName); //初始化模板路径
            string sqlString = ""; //sql语句

            //初始化上下文数据
            VelocityContext vctx = new VelocityContext(); //得到数据的模板
            VelocityContext sqlCtx = new VelocityContext();
            foreach (string key in request.QueryString)
            {
                vctx.Put(key, request.QueryString[key]);
                sqlCtx.Put(key, ReportConstant.SqlText(request.QueryString[key]));
            }
            foreach (string key in request.Params)
            {
                vctx.Put(key, request.Params[key]);
                sqlCtx.Put(key, ReportConstant.SqlText(request.Params[key]));
            }
            vctx.Put("uid", uid);
            vctx.Put("dataSource", new DataSource());
            sqlCtx.Put("uid", ReportConstant.SqlText(uid));
            sqlCtx.Put("dataSource", vctx.Get("dataSource"));

            //初始化以及绑定数据
            string BindFile = FileUtil.GetFile(templatePath + ReportConstant.DataBindExt);   //读取绑定文件
            BindFile = VelocityHelper.EvaluateString(sqlCtx, BindFile); //得到之后的数据文件
            BindData bindFile = new BindData(); //从绑定对象中得到数据源的sql,有可能有多个
            bindFile.LoadFromString(BindFile);
            // Each pass overwrites sqlString, so only the last key's SQL is run.
            foreach (string key in bindFile.DataSource.Keys)
            {
                sqlString = bindFile.DataSource[key] + "";
                sqlString = VelocityHelper.EvaluateString(sqlCtx, sqlString);
            }
            DataTable dt;
            dt = DataSource.ExecuteQuery(sqlString);

            //初始化Excel对象
            Aspose.Cells.License license = new Aspose.Cells.License();
            if (File.Exists(SolraDex.ezWeb.Constant.AppPath + @"\bin\cellLic.lic"))
                license.SetLicense(SolraDex.ezWeb.Constant.AppPath + @"\bin\cellLic.lic");
            else if (File.Exists(SolraDex.ezWeb.Constant.AppPath + @"\modules\report\bin\cellLic.lic"))
                license.SetLicense(SolraDex.ezWeb.Constant.AppPath + @"\modules\report\\bin\cellLic.lic");
            Aspose.Cells.Workbook book = new Aspose.Cells.Workbook();
            book.Open(templatePath);
            Aspose.Cells.Worksheet tempsheet = book.Worksheets[0]; //得到模板


            vctx.Put("rowcount", dt.Rows.Count.ToString());//得到数据集行数

            #region 处理自定义输出代码
            ExectCtxString(vctx, tempsheet, StartRowIndex, columnIndex);
            #endregion

            #region 处理数据插入
            //绑定数据 ImportDataColumn(DataTable, ToLower, firstRow, firstColumn, columnIndex, isFieldNameShown)
            Aspose.Cells.Cells cs = tempsheet.Cells;
            int tempColumn = 0;//得到列的截止地点
            // Counts contiguous marker cells; the loop below visits one more, empty, column that
            // imports nothing.
            while (cs[StartRowIndex, tempColumn].Value != null)
                tempColumn += 1;

            for (int p = 0; p <= tempColumn; p++)
            {
                //得到模板对应指标
                int ColumnNo = -1;
                if(cs[StartRowIndex, p].Value != null)
                {
                    // Numbering starts on the marker row itself: StartRowIndex 4 and three rows
                    // write 1, 2, 3 into rows 4, 5, 6, replacing the marker.
                    if (cs[StartRowIndex, p].Value.ToString() == "$order")//序号
                    {
                        ColumnNo = -1;
                        //名称序号替换
                        for (int pcount = StartRowIndex; pcount < dt.Rows.Count + StartRowIndex; pcount++)
                        {
                            cs[pcount, p].PutValue(pcount - StartRowIndex + 1);
                        }
                    }
                    else
                        int.TryParse(cs[StartRowIndex, p].Value.ToString(), out ColumnNo);//得到对应数据
                }
                //是需要的数据则向模板里插入
                if (ColumnNo >= 0)
                {
                    // Import starts at StartRowIndex, so the first data row replaces this column's
                    // marker; other columns are unaffected because each p reads its own marker
                    // before its column is written.
                    tempsheet.Cells.ImportDataColumn(dt, false, StartRowIndex, p, ColumnNo, false);
                }
            }

            //处理完之后保存数据
            book.Save(excelPath);

            return excelPath;
            #endregion
        }

        //自定义输出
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
