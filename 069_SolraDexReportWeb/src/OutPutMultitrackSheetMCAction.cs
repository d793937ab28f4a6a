/*
 * Fills several worksheets of one template workbook, each from its own SQL, and streams the result
 * to the response as an Excel file. The bind file is evaluated once against sqlCtx and gives
 * SheetCount plus items pairing a SheetOrder with SQL; sheet i runs the item whose order equals i.
 * Each sheet gets the "$" pass from ExectCtxString and then a column-by-column import, where the
 * row above StartRowIndex sets the width and each sheet column takes the table column at the same
 * position.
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
    class OutPutMultitrackSheetMCAction : SolraDex.ezWeb.Controller.Action
    {
         // 动作方法
        public override ActionForward Execute(HttpRequest request,
           HttpResponse response, 
            ActionForm form, 
            ActionMapping mapping)
        {
            string templateName = "";
            string sqlString = "";
            int StartRowIndex = 4;//要插入数据行的起始坐标
            int columnIndex = 50;//要插入数据列数

            if (request["template"] != null)//模板名称
            {
                templateName = request["template"].ToString();
            }
        
            if (request["RowIndex"] != null)
            {
                StartRowIndex = System.Convert.ToInt32(request["RowIndex"].ToString());
            }

            if (request["columnIndex"] != null)
            {
                columnIndex = System.Convert.ToInt32(request["columnIndex"].ToString());
            }
            //初始化参数
            string guid = Guid.NewGuid().ToString(); //每次使用新的随机名称，防止误操作
            string excelPath = SolraDex.ezWeb.Constant.AppPath + ReportConstant.TEMP_FILE_PATH + guid + ".xls"; //初始化输出文件路径
            string templatePath = ReportConstant.OutputTemplateFile(templateName); //初始化模板路径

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

            vctx.Put("dataSource", new DataSource());
            sqlCtx.Put("dataSource", vctx.Get("dataSource"));

            //数据绑定处理
            string BindFile = FileUtil.GetFile(templatePath + ReportConstant.DataBindExt);   //读取绑定文件
            // Request values are placed into the bind file text before parsing, so each item's SQL
            // is later used as loaded, with no second evaluation.
            BindFile = VelocityHelper.EvaluateString(sqlCtx, BindFile); //得到之后的数据文件
            BindData bindFile = new BindData();
            //从绑定对象中得到数据源的sql,有可能有多个
            bindFile.LoadFromString(BindFile);

            //初始化Excel对象
            Aspose.Cells.License license = new Aspose.Cells.License();
            if (File.Exists(SolraDex.ezWeb.Constant.AppPath + @"\bin\cellLic.lic"))
                license.SetLicense(SolraDex.ezWeb.Constant.AppPath + @"\bin\cellLic.lic");
            else if(File.Exists(SolraDex.ezWeb.Constant.AppPath + @"\modules\report\bin\cellLic.lic"))
                license.SetLicense(SolraDex.ezWeb.Constant.AppPath + @"\modules\report\\bin\cellLic.lic");
            Aspose.Cells.Workbook book = new Aspose.Cells.Workbook();
            book.Open(templatePath);

            //循环模板
            for (int i = 0; i < int.Parse(bindFile.SheetCount); i++)
            {
                // When several items share a SheetOrder the last one wins; when none matches,
                // sqlString keeps the previous sheet's query, or stays empty for sheet 0.
                foreach (DataSourceItem smt in bindFile.DataSourceItems)
                {
                    if (int.Parse(smt.SheetOrder) == i)
                    {
                        sqlString = smt.SQL;

                    }
                }
                #region 模板循环
                DataTable dt;
                dt = DataSource.ExecuteQuery(sqlString);
                //得到数据表
                Aspose.Cells.Worksheet tempsheet = book.Worksheets[i];
                //得到模板
                vctx.Put("rowcount", dt.Rows.Count.ToString());//得到数据集行数
                #region 处理自定义输出代码
                ExectCtxString(vctx, tempsheet, StartRowIndex, columnIndex);

                #endregion

                #region 处理数据插入
                //绑定数据 ImportDataColumn(DataTable, ToLower, firstRow, firstColumn, columnIndex, isFieldNameShown)
                Aspose.Cells.Cells cs = tempsheet.Cells;//得到操作cell的对象
                int tempColumn = 0;//得到列的截止地点
                // Width comes from the row above StartRowIndex; with StartRowIndex 4 that is row
                // 3.
                while (cs[StartRowIndex - 1, tempColumn].Value != null)
                    tempColumn += 1;

                for (int p = 0; p <= tempColumn; p++)
                {
                    //得到模板对应指标
                    int ColumnNo = -1;
                    if(cs[StartRowIndex - 1, p].Value != null)
                    {
                        // Only a "$order" cell in row StartRowIndex under a non-empty cell above
                        // it gives running numbers 1, 2, 3 from StartRowIndex down; any other
                        // column with a non-empty cell above imports table column p, the one at
                        // the same position.
                        if (cs[StartRowIndex, p].Value != null && cs[StartRowIndex, p].Value.ToString() == "$order")//序号
                        {
                            ColumnNo = -1;
                            //名称序号替换
                            for (int pcount = StartRowIndex; pcount < dt.Rows.Count + StartRowIndex; pcount++)
                            {
                                cs[pcount, p].PutValue(pcount - StartRowIndex + 1);
                            }
                        }
                        else //得到对应数据
                            ColumnNo = p;
                    }
                    //是需要的数据则向模板里插入 
                    if (ColumnNo >= 0)
                    {
                        // Data is written from StartRowIndex down and replaces whatever text those
                        // cells held.
                        tempsheet.Cells.ImportDataColumn(dt, false, StartRowIndex, p, ColumnNo, false);
                    }
                }
                #endregion
                #endregion
            }

            //处理完之后保存数据
            book.Save(excelPath);
            // The saved file is sent back with the Excel content type; Clear drops any output
            // already buffered.
            response.Buffer = true;
            response.Clear();
            response.ContentType = "application/vnd.ms-excel";
            response.WriteFile(excelPath);
            response.Flush();
            response.End();

            form.Ctx.Put("guid", guid);
            form.Ctx.Put("file", excelPath);
            return mapping.FindForward("success"); ;
        }
        /// <summary>
        /// Same "$" scan as the other report actions: 20 rows by 50 columns by default, rowIndex +
        /// 20 rows once rowIndex reaches 20 and columnsIndex columns once it reaches 50; always
        /// returns true.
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
