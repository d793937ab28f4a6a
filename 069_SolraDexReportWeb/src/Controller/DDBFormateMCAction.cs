/*
 * Builds a roster workbook from a configured query and hands it back for download. Execute finds
 * the .xls template inside one of two folders and copies it to a temporary file. It builds the SQL
 * from MingCeData.CreateSQL with request values filled in, runs the query, and writes each run of
 * rows that share a unit value to its own worksheet. A contents sheet made by BuildML gets one
 * hyperlinked entry per run. Sheet indexes are fixed: the template's first sheet is 0, the
 * contents sheet is 1, and unit sheets start at 2 until sheet 0 is removed. GetSingleSheet then
 * folds the unit sheets into one sheet, the result is saved under a new GUID, the first copy is
 * deleted, and the path, GUID and rename errors go to the form context.
 */
using System;
using System.Data;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Util;
using SolraDex.Report.Data;
using System.IO;
using Aspose.Words;
using Aspose.Words.Tables;
using System.Data.OleDb;
using Aspose.Cells;

namespace SolraDex.Report.Web.Controller
{
    class DDBFormateMCAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Expects the request keys template, JB009DmCod and NodeID; a missing key makes the
        /// indexer return null and ToString throw before any file is touched.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            //定义变量
            string TEMPLATE_ID = (request["template"].ToString());
            string JB009DmCod = (request["JB009DmCod"].ToString());//专业技术单列
            string NodeID = (request["NodeID"].ToString());
            // Fixed to "True", so the merge step near the end always runs and the saved file ends
            // with a single sheet.
            string SingleSheet = "True";//是否合并到一个sheet

            //保存目录在用户的Temp目录
            string NewGUID = System.Guid.NewGuid().ToString();
            //配置文件地址写入
            string tempfileurl = ezWeb.Constant.AppPath + "modules\\report\\doc\\temp\\" + NewGUID + ".xls";
            string templateFolder = ezWeb.Constant.AppPath + ReportConstant.TEMPLATE_MC_Path;
            string reportFolder = ezWeb.Constant.AppPath + "modules\\report\\";
            string templateurl = templateFolder + TEMPLATE_ID + ".xls";
            // The MC template folder is tried first and the report folder second. IsInFolder
            // rejects an id whose resolved path leaves the folder, for example one containing
            // "..\". A rejected fallback becomes an empty path, so the File.Exists check below
            // fails.
            if (!IsInFolder(templateurl, templateFolder) || !File.Exists(templateurl))
            {
                templateurl = reportFolder + TEMPLATE_ID + ".xls";
                if (!IsInFolder(templateurl, reportFolder))
                {
                    templateurl = "";
                }
            }
            if (!File.Exists(templateurl))
            {
                // The path is reset to the primary folder only so that the error message names
                // where the template was expected.
                templateurl = ezWeb.Constant.AppPath + ReportConstant.TEMPLATE_MC_Path + TEMPLATE_ID + ".xls";
                throw (new Exception("找不到模板文件" + templateurl));
            }
            //创建模板的复件
            File.Copy(templateurl, tempfileurl);

            //要操作的字符串
            string SQLSTr = "";
            string dqSQlAllStr = "";
            string ResultSQL = "";
            string orderbySql = "";
            string name = TEMPLATE_ID;


            //根据模版名称提取数据库查询语句和名单数据应输出的列
            out_SQLInfo SQLInfo = MingCeData.CreateSQL(name);
            // CreateSQL supplies the base query, the number of leading columns to show, width and
            // placement strings for MingCeStyle.formate, and a WHERE fragment that may hold
            // $NodeID and $JB009DmCod placeholders.
            SQLSTr = SQLInfo.strSQL;
            int OutputColumns = SQLInfo.OutputColumns;
            string ColumnsWidth = SQLInfo.ColumnsWidth;
            string ColumnsPlace = SQLInfo.ColumnsPlace;
            string whereSql = SQLInfo.WhereSql;

            #region add and update
            //查询语句分段
            int wn = SQLSTr.IndexOf("Order by");
            // The query is split at the first case-sensitive "Order by" so that the WHERE fragment
            // can go in front of the ordering. A match at position 0 is treated as having no
            // ordering clause.
            if (wn > 0)
            {
                dqSQlAllStr = SQLSTr.Substring(0, wn);
                orderbySql = SQLSTr.Substring(wn);
            }
            else
            {
                dqSQlAllStr = SQLSTr;
            }
            //替换名胊表中配置的NodeID
            if (dqSQlAllStr.IndexOf("$NodeID") >= 0)
            {
                // Placeholders are replaced with single quotes doubled, so a value a'b enters a
                // quoted SQL literal as a''b.
                dqSQlAllStr = dqSQlAllStr.Replace("$NodeID", NodeID.Replace("'", "''"));
            }
            //名胊表中where语句中附加NodeID
            if (whereSql.IndexOf("$NodeID") >= 0)
            {
                whereSql = whereSql.Replace("$NodeID", NodeID.Replace("'", "''"));
            }
            if (whereSql.IndexOf("$JB009DmCod") >= 0)
            {
                whereSql = whereSql.Replace("$JB009DmCod", JB009DmCod.Replace("'", "''"));
            }
            // The WHERE fragment is pasted between the select part and the ordering, so it must
            // carry its own keyword and spacing.
            ResultSQL = dqSQlAllStr + whereSql + orderbySql;
            #endregion -->end

            DataTable dtCopy = DataSource.ExecuteQuery(ResultSQL);

            #region  加载Aspose许可
            // The Aspose.Cells license is looked for in the application bin folder, then in the
            // report module's bin folder; if neither file exists, no license is set.
            Aspose.Cells.License lics = new Aspose.Cells.License();
            if (File.Exists(ezWeb.Constant.AppPath + "\\bin\\cellLic.lic"))
                lics.SetLicense(ezWeb.Constant.AppPath + "\\bin\\cellLic.lic");
            else if (File.Exists(ezWeb.Constant.AppPath + "\\modules\\report\\bin\\cellLic.lic"))
                lics.SetLicense(ezWeb.Constant.AppPath + "\\modules\\report\\\\bin\\cellLic.lic");
            #endregion -->end 加载Aspose许可

            //打开模板
            Workbook wk = new Workbook();
            // The workbook is opened from the temporary copy, so the template file itself stays
            // unchanged.
            wk.Open(tempfileurl);

            #region 逐条读取数据表中数据并写入Excel中
            //处理列
            string tmpunit = "";    //单位零时存储串
            string unit;            //单位串
            // True until the first row has been read. It keeps the unit-change block from running
            // on the first row, when tmpunit is still empty.
            bool isfs = true;       //首次

            int rowIndex = 0;       //行计数器
            // Index of the sheet that receives the current unit's rows. It goes to 1 and then 2
            // below, in step with the two sheets added.
            int pIndex = 0;         // 输出sheet计数器
            // Next free row on the contents sheet; entries start at row 2, below the title that
            // BuildML puts in row 0.
            int startRow = 2;       //表格输出起始行
            string unitName = "空单位";
            // Short name from the previous row. It becomes the finished sheet's name and the
            // target of its contents link.
            string oldShorUnitName = "";
            // Counts rows read, 1-based after the increment. It detects the last row and serves as
            // a suffix for fallback sheet names.
            int sheetIndex = 0;
            // After this increment and the Add, sheet 1 exists and BuildML turns it into the
            // contents sheet.
            pIndex++;
            //新加页
            wk.Worksheets.Add();
            //生成目录
            BuildML(wk);

            Worksheet mlsheet = wk.Worksheets[1];
            Cells mlCells = mlsheet.Cells;
            #region 加入目录
            // Contents entries go in column 1, and the dotted leader goes in the merged columns 2
            // through 8.
            int markIndex = 1;

            #endregion
            pIndex++;
            //新加页
            wk.Worksheets.Add();

            // The first unit sheet is index 2, the one added just above.
            Worksheet ws = wk.Worksheets[pIndex];

            // Full unit value from the previous row, used as a fallback when the short name cannot
            // be set as a sheet name.
            string preSinlgeSheetName = "";
            Cells wsCells = ws.Cells;
            // Collects messages from failed first-choice renames and is returned to the view as
            // errMessage.
            string errText = "";
            foreach (DataRow row in dtCopy.Rows)
            {
                // The unit that groups rows sits in the column right after the OutputColumns shown
                // columns. DBNull becomes an empty string through the concatenation.
                unit = row[OutputColumns] + "";

                sheetIndex++;
                //单位发生变化时
                if (tmpunit != unit && isfs == false)
                {
                    // The unit changed, so the sheet just filled is closed. Its contents entry
                    // gets the previous unit's name, or "空单位" when that name was empty.
                    unitName = "空单位";
                    if (tmpunit != "")
                        unitName = tmpunit;

                    mlsheet.Cells[startRow, markIndex].PutValue(unitName);
                    mlCells.Rows[startRow].Style.IsTextWrapped = true;
                    mlCells.Columns[(byte)1].Style.IsTextWrapped = true;
                    mlCells.Columns[(byte)2].Style.IsTextWrapped = true;
                    mlsheet.AutoFitRow(startRow);
                    mlsheet.AutoFitColumn(1);
                    // Columns 2 through 8 of the entry row are merged to hold a dotted leader
                    // after the unit name in column 1.
                    mlCells.Merge(startRow, 1 + markIndex, 1, 7);//合并几个单元格为一个单元格
                    mlCells[startRow, 1 + markIndex].PutValue(".............................................................");
                    // The width is set after AutoFitColumn(1), so the fixed width of 20 overrides
                    // the auto-fit each time.
                    mlCells.SetColumnWidth(1, 20);
                    // The link targets the short name the sheet is about to receive below; the
                    // link is made before the rename is tried.
                    mlsheet.Hyperlinks.Add(startRow, markIndex, 1, 1, oldShorUnitName + "!A1");

                    // tmpunit moves to the new unit, and rowIndex restarts so the next sheet fills
                    // from row 0.
                    tmpunit = unit;
                    rowIndex = 0;

                    wsCells = ws.Cells;

                    MingCeStyle.formate(wsCells.MaxDataRow, OutputColumns, wk, pIndex,
                        ColumnsWidth, ColumnsPlace);


                    // Columns from OutputColumns to the last used column are hidden, including the
                    // unit column, so only the configured output columns show.
                    for (int col = OutputColumns; col <= int.Parse(wsCells.MaxColumn.ToString()); col++)
                    {
                        wsCells.HideColumn(byte.Parse(col.ToString()));
                    }
                    for (int rff = 0; rff < wsCells.MaxDataRow; rff++)
                    {
                        wsCells.Rows[rff].Style.IsTextWrapped = true;
                    }

                    // The sheet is renamed only when the short name differs from the current
                    // row's. When two consecutive units share a short name, the finished sheet
                    // keeps its default name.
                    if (oldShorUnitName != row["shortunitname"] + "")
                    {
                        try
                        {
                            // If the library rejects the name, the sheet is tried again with the
                            // previous unit's full name plus sheetIndex. If that also fails, the
                            // default name stays, and only the first error message is recorded.
                            ws.Name = (oldShorUnitName);
                        }
                        catch (Exception ex)
                        {
                            oldShorUnitName = preSinlgeSheetName; 
                            try
                            {
                                ws.Name = (oldShorUnitName + sheetIndex.ToString());
                            }
                            catch (Exception)
                            {
                                // The sheet keeps its default name when the full unit name is not usable either.
                            }
                            errText += ex.Message;
                        }
                    }
                    //新加页
                    wk.Worksheets.Add();
                    //表格总行数增加1
                    pIndex++;
                    // The next contents entry goes one row lower, and ws moves to the sheet just
                    // added, whose index matches the incremented pIndex.
                    startRow++;
                    ws = wk.Worksheets[pIndex];
                }

                #region 将数据表中数据写入报表中

                // The whole DataRow, hidden columns included, is written from column 0; a unit's
                // first row lands in row 0.
                ws.Cells.ImportDataRow(row, rowIndex, 0);

                #endregion

                // These record the row just written, so that at the next unit change they name the
                // sheet that was filled.
                oldShorUnitName = row["shortunitname"] + "";
                preSinlgeSheetName = unit;
                rowIndex++;
                // The last row has no later unit change to trigger a rename, so the final sheet is
                // named here. Its fallback suffix is rowIndex, which is that sheet's row count.
                if (sheetIndex == dtCopy.Rows.Count)
                {
                    try
                    {
                        ws.Name = (oldShorUnitName);//为了防止sheet名称超出字符限制
                    }
                    catch (Exception ex)
                    {
                        oldShorUnitName = preSinlgeSheetName;
                        try
                        {
                            ws.Name = (oldShorUnitName + rowIndex.ToString());
                        }
                        catch (Exception)
                        {
                            // The sheet keeps its default name when the full unit name is not usable either.
                        }
                        errText += ex.Message;
                    }
                }
                //已经进行过一次标志
                if (isfs)
                {
                    // Only on the first row: tmpunit is set so the second row has something to
                    // compare against.
                    tmpunit = unit;
                    isfs = false;
                    oldShorUnitName = row["shortunitname"] + "";
                }
            }

            // The last sheet gets the same styling as in the loop. With an empty result this still
            // styles the empty sheet 2 and writes one "空单位" entry linking to "!A1".
            wsCells = ws.Cells;

            MingCeStyle.formate(wsCells.MaxDataRow, OutputColumns, wk, pIndex,
                ColumnsWidth, ColumnsPlace);
            //自动调整行宽，列宽
            for (int col = OutputColumns; col <= int.Parse(wsCells.MaxColumn.ToString()); col++)
            {
                wsCells.Columns[byte.Parse(col.ToString())].Style.IsTextWrapped = true;
                wsCells.Columns[byte.Parse(col.ToString())].Style.ShrinkToFit = true;
                wsCells.Columns[byte.Parse(col.ToString())].Style.Font.Size = 10;
                wsCells.Columns[byte.Parse(col.ToString())].Style.VerticalAlignment = TextAlignmentType.Top;
                wsCells.Columns[byte.Parse(col.ToString())].Style.HorizontalAlignment = TextAlignmentType.Left;
                wsCells.HideColumn(byte.Parse(col.ToString()));
            }
            for (int rff = 0; rff < wsCells.MaxDataRow; rff++)
            {
                wsCells.Rows[rff].Style.IsTextWrapped = true;
            }
            if (tmpunit != "")
                unitName = tmpunit;

            mlsheet.Cells[startRow, markIndex].PutValue(unitName);
            mlsheet.Hyperlinks.Add(startRow, markIndex, 1, 1, oldShorUnitName + "!A1");
            mlCells.Rows[startRow].Style.IsTextWrapped = true;
            mlCells.Columns[(byte)1].Style.IsTextWrapped = true;
            mlsheet.AutoFitRow(startRow);
            mlsheet.AutoFitColumn(1);
            mlCells.Merge(startRow, 1 + markIndex, 1, 7);//合并几个单元格为一个单元格
            mlCells[startRow, 1 + markIndex].PutValue(".............................................................");
            mlCells.SetColumnWidth(1, 20);

            startRow++;
            #endregion -->end 逐条读取数据表

            #region 收尾工作
            // Removes the template's original first sheet. The contents sheet becomes index 0 and
            // the first unit sheet index 1, which GetSingleSheet relies on.
            wk.Worksheets.RemoveAt(0);
            // 修改下载功能
            if (SingleSheet == "True")
            {
                GetSingleSheet(ref wk,name, JB009DmCod);
            }
            // The variable is reused to remember the first temporary copy, so it can be deleted
            // after the result is saved under a fresh GUID.
            dqSQlAllStr = tempfileurl;
            #endregion -->end 收尾工作


            NewGUID = System.Guid.NewGuid().ToString();
            tempfileurl = ezWeb.Constant.AppPath + "modules\\report\\doc\\temp\\" + NewGUID + ".xls";
            wk.Save(tempfileurl);

            if (File.Exists(dqSQlAllStr))
            {
                FileInfo fitmp = new FileInfo(dqSQlAllStr);
                // A read-only attribute makes File.Delete fail, so it is cleared before deleting.
                if (fitmp.Attributes.ToString().IndexOf("ReadOnly") != -1)//判断文件是否为只读
                    fitmp.Attributes = FileAttributes.Normal;//设置文件值为空
                File.Delete(dqSQlAllStr);
            }
            //设置输出变量,直接显示下载
            form.Ctx.Put("guid", NewGUID);
            // The view reads guid, file and errMessage from here to offer the download; errMessage
            // is empty when no first-choice rename threw.
            form.Ctx.Put("file", tempfileurl);
            form.Ctx.Put("errMessage", errText);
            return mapping.FindForward("success");
        }



        /// <summary>
        /// 获取统一sheet页
        /// </summary>
        /// <param name="wk"></param>
        /// <param name="templateName"></param>
        /// <param name="JB009DmCod"></param>
        private void GetSingleSheet(ref Workbook wk,string templateName, string JB009DmCod)
        {
            //定义
            string GUID = System.Guid.NewGuid().ToString().Substring(0, 12);
            // sheetTitle is rebuilt for each unit block; lastSheetTitle is the document title, set
            // only for the three named templates.
            string sheetTitle = "";
            string lastSheetTitle = "";
            //根据专业技术代码查询姓名
            string name = DataSource.ExecuteScalar("select dmcpt from jb009 where dmcod='" + JB009DmCod.Replace("'", "''") + "'") + "";
            //memberCount为名册总人数
            int memberCount = 0;

            // Sheet 1, the first unit sheet, becomes the merged sheet. It is renamed to the GUID
            // prefix so the cleanup loop at the end can tell it apart from the other sheets.
            if (wk.Worksheets.Count > 0)
            {
                //将excel算作数据源
                Worksheet singleSheet = wk.Worksheets[1];
                Cells cells = singleSheet.Cells;

                #region 修改单列页名称中“空专业技术职务不入列”，获取页面title标题
                //删除最后一行(职数统计)
                cells.Rows.RemoveAt(cells.Rows.Count - 1);
                // After the last row is dropped, an empty row is inserted at the top to hold this
                // unit's title.
                cells.InsertRow(0);
                string sheetName = singleSheet.Name;
                //获取header，设置标题，修改标题
                string headerTemp = singleSheet.PageSetup.GetHeader(0);
                // The left header section is cut to the text from the sheet name onward: header
                // "Roster of A1 list" with sheet name A1 gives "A1 list". A header without the
                // name gives the name alone.
                if (headerTemp.Contains(sheetName))
                {
                    headerTemp = headerTemp.Substring(headerTemp.IndexOf(sheetName));
                }
                else
                {
                    headerTemp = sheetName;
                }
                //获取当前页人数
                int countTemp = singleSheet.Cells.Rows.Count - 1;
                memberCount += countTemp;
                //修改列头
                if (templateName == "DBDHDBMCFQ")
                {
                    // For example, 13 rows give countTemp 12 and the title "A1（共计12名）".
                    sheetTitle = headerTemp + "（共计" + countTemp + "名）";
                    cells[0, 0].Style.HorizontalAlignment = TextAlignmentType.Center;
                }
                else if (templateName == "QGDBDHDBMC" || templateName == "QGDBDHDBMCZWDB")
                {
                    sheetTitle = headerTemp + countTemp + "名（按姓氏笔划为序）";
                    cells[0, 0].Style.HorizontalAlignment = TextAlignmentType.Left;
                }
                else
                {
                    sheetTitle = headerTemp;
                    cells[0, 0].Style.HorizontalAlignment = TextAlignmentType.Left;
                }
                
                cells[0, 0].PutValue(sheetTitle);
                cells[0, 0].Style.Font.IsBold = true;
                cells[0, 0].Style.Font.Size = 12;

                //行开始位置
                int SheetBeginPos = singleSheet.Cells.Rows.Count + 2;
                //名册宽度
                int copyRangeColumnsCount = singleSheet.Cells.Columns.Count;
                //新名页面名称
                singleSheet.Name = GUID;
                cells.SetRowHeight(0, 20);
                //合并单元格
                cells.Merge(0, 0, 1, copyRangeColumnsCount);
                #endregion -->end 修改标题

                // SheetBeginPos starts two rows past the current row count (13 rows give row 15).
                // Each further unit sheet then gets a title row followed by all of its rows.
                if (wk.Worksheets.Count >= 2)
                {
                    //将后面所有sheet中的数据单元行拷入
                    for (int sheetIndex = 2; sheetIndex < wk.Worksheets.Count; sheetIndex++)
                    {
                        #region 逐页读取
                        Worksheet tempWS = wk.Worksheets[sheetIndex];

                        #region 修改单列页名称中“空专业技术职务不入列”，获取页面title标题
                        sheetName = tempWS.Name;
                        //获取header，设置标题，修改标题
                        headerTemp = tempWS.PageSetup.GetHeader(0);
                        if (headerTemp.Contains(sheetName))
                        {
                            headerTemp = headerTemp.Substring(headerTemp.IndexOf(sheetName));
                        }
                        else
                        {
                            headerTemp = sheetName;
                        }
                        //第二页数据起
                        Cells copyCells = tempWS.Cells;

                        //取得要拷贝行数
                        int copyRowCount = copyCells.Rows.Count - 2;

                        //结果表中总行数
                        memberCount += copyRowCount;

                        //拷贝过来要加个标题
                        if (templateName == "DBDHDBMCFQ")
                        {
                            // copyRowCount is the sheet's row count less two; it is both added to
                            // memberCount and shown in this title.
                            sheetTitle = headerTemp + "（共计" + copyRowCount + "名）";
                            cells[SheetBeginPos, 0].Style.HorizontalAlignment = TextAlignmentType.Center;
                        }
                        else if (templateName == "QGDBDHDBMC" || templateName == "QGDBDHDBMCZWDB")
                        {
                            sheetTitle = headerTemp + copyRowCount + "名（按姓氏笔划为序）";
                            cells[SheetBeginPos, 0].Style.HorizontalAlignment = TextAlignmentType.Left;
                        }
                        else
                        {
                            sheetTitle = headerTemp;
                            cells[SheetBeginPos, 0].Style.HorizontalAlignment = TextAlignmentType.Left;
                        }
                        cells[SheetBeginPos, 0].PutValue(sheetTitle);
                        cells[SheetBeginPos, 0].Style.Font.IsBold = true;
                        cells[SheetBeginPos, 0].Style.Font.Size = 12;
                        cells.SetRowHeight(SheetBeginPos, 20);
                        //合并单元格
                        cells.Merge(SheetBeginPos, 0, 1, copyCells.Columns.Count);
                        // The title occupies SheetBeginPos, so copying starts on the next row.
                        SheetBeginPos++;
                        #endregion -->end 修改单列页名称中“空专业技术职务不入列”，获取页面title标题

                        #region 正式copy数据
                        // Rows are copied in order to consecutive free rows, so a 10-row sheet
                        // moves SheetBeginPos forward by 10 after its title.
                        int rowcoutTemp = copyCells.Rows.Count;
                        for (int i = 0; i < rowcoutTemp; i++)
                        {
                            cells.CopyRow(copyCells, i, SheetBeginPos);
                            SheetBeginPos++;
                        }
                        #endregion -->end 正式copy数据
                        #endregion -->end 逐页读取
                    }

                    #region 增加文档标题

                    //增名册标题，处理重复行和copy行都取判断条件
                    if (templateName == "DBDHDBMCFQ" || templateName == "QGDBDHDBMC" || templateName == "QGDBDHDBMCZWDB")
                    {
                        // The document title uses the name looked up from jb009 by JB009DmCod and
                        // the total memberCount. It is inserted as row 0, pushing every title and
                        // copied row down by one.
                        if (templateName == "DBDHDBMCFQ")
                        {
                            lastSheetTitle = "中共北京市" + name + "代表大会代表名册\r\n（共计" + memberCount + "名）";
                        }
                        if (templateName == "QGDBDHDBMC" || templateName == "QGDBDHDBMCZWDB")
                        {
                            lastSheetTitle = "北京市出席中国共产党" + name + "全国代表大会代表名册\r\n（共计" + memberCount + "名）";
                        }
                        //将名册插入到结果表第一行，因为存在重复列头代码
                        int cellstr = 0; ;
                        // cellstr 0 serves both as the inserted row and as the column of the title
                        // cell.
                        cells.InsertRow(cellstr);
                        cells[0, cellstr].PutValue(lastSheetTitle);
                        cells[0, cellstr].Style.Font.IsBold = true;
                        cells[0, cellstr].Style.Font.Size = 16;
                        cells[0, cellstr].Style.HorizontalAlignment = TextAlignmentType.Center;
                        cells.SetRowHeight(0, 50);
                        //合并单元格
                        cells.Merge(0, 0, 1, copyRangeColumnsCount);
                    }
                    #endregion -->end 增加文档标题
                }

                //循环删除
                while (wk.Worksheets.Count > 1)
                {
                    //这里主要是将存放数据的表删除为止
                    if (wk.Worksheets[0].Name != GUID)
                    {
                        // Index 0 is removed until it is the merged sheet, then index 1 until only
                        // one sheet is left. [目录, GUID, s2, s3] loses 目录, then s2, then s3, so the
                        // contents sheet is removed too.
                        wk.Worksheets.RemoveAt(0);
                    }
                    else
                    {
                        wk.Worksheets.RemoveAt(1);
                    }
                }
                wk.Worksheets[0].Name = "名册列表";
                //页眉处理
                wk.Worksheets[0].PageSetup.SetHeader(0, "");
                // The header and repeating print rows carried over from the unit sheet are
                // cleared; the titles now live in the cells.
                wk.Worksheets[0].PageSetup.PrintTitleRows = "";
            }
        }

        /// <summary>
        /// 判断路径是否位于指定目录内
        /// </summary>
        private static bool IsInFolder(string path, string folder)
        {
            // An empty folder means the current directory. The trailing separator keeps a sibling
            // such as "templates2" from passing as inside "templates", and the comparison ignores
            // case.
            string root = Path.GetFullPath(folder.Length == 0 ? "." : folder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 创建WorkSheet
        /// </summary>
        /// <param name="workbook"></param>
        private void BuildML(Workbook workbook)
        {
            // Needs at least two sheets. Sheet 1 is titled in merged columns 5 and 6 of row 0,
            // named 目录, and set to landscape B5; Execute writes its entries from row 2.
            Worksheet mlsheet = workbook.Worksheets[1];
            Cells mlCells = mlsheet.Cells;
            int markIndex = 1;
            mlCells.Merge(0, 4 + markIndex, 1, 2);//合并几个单元格为一个单元格
            mlCells[0, 4 + markIndex].PutValue("目   录");
            mlCells[0, 4 + markIndex].Style.HorizontalAlignment = TextAlignmentType.Center;
            mlsheet.Name = "目录";

            Aspose.Cells.PageSetup pagesetup = workbook.Worksheets[1].PageSetup;
            pagesetup.Orientation = PageOrientationType.Landscape;
            pagesetup.PaperSize = PaperSizeType.PaperB5;
        }
    }
}
