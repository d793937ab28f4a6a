/*
 * Builds a downloadable roster workbook. It checks the Excel template and copies it to a temporary
 * file. It then builds a query from the template's SQL, the request filters and the user's person
 * and unit permission fragments, and runs it. Execute splits the result rows into one worksheet
 * per value of the grouping column that follows the output columns, plus a directory sheet with a
 * hyperlinked line per group. BuildML runs after the first extra sheet is added, GetSingleSheet
 * runs before titles are added, and setMargin runs before the result is saved under a second GUID
 * name and the first copy is deleted.
 */
using System;
using System.Data;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;

using NVelocity.Context;

using System.Web;
using System.Collections;

using Aspose.Cells;

using System.IO;
using SolraDex.Report.Data;

namespace SolraDex.Report.Web.Controller
{
    /// <summary>
    /// Action handler whose work all happens in one Execute call per request; the class declares no
    /// fields, so nothing is shared between requests.
    /// </summary>
    internal class UnitFormateMCsecondAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// The template, GuiKou, gbjb03, mctreetype and clicknode parameters must be present, since
        /// ToString and Split on a missing value throw. After the workbook is saved, the output
        /// file details go into form.Ctx and the "success" forward is returned.
        /// </summary>
        public override ActionForward Execute(
             System.Web.HttpRequest request,
             System.Web.HttpResponse response,
             ActionForm form,
             ActionMapping mapping)
        {

            // Both rights values are SQL fragments spliced in as derived tables further down,
            // joined on b00 for units and a00 for persons.
            string personRight = SolraDex.SystemRight.GBXXGL.UserRight.GetPersonRight();//用户可授权的人员节点权限限制
            string unitRight = SolraDex.SystemRight.GBXXGL.UserRight.GetUnitRight();//用户可授权的单位节点权限限制
            string sysid = request["sysid"] ?? "";//系统编码  500版服务模式下特殊参数
            //花名册模板生成
            string userNode = request["userNode"] ?? "";//用户节点权限控制
            string GuiKou = request["GuiKou"];//归口代码"1151,1152,1153,1154,1155,1099,"
            char[] charSeparator = new char[] { ',' };
            // tempstrGuiKou stays in use after GuiKou is rewritten, because the title loop near
            // the end reads codes from it by sheet position.
            string[] tempstrGuiKou = GuiKou.Split(charSeparator);
            GuiKou = "(";

            // Builds a parenthesised SQL IN list with quotes doubled; Split keeps empty pieces, so
            // "1151,1152," becomes ('1151','1152','').
            for (int index = 0; index < tempstrGuiKou.GetLength(0); index++)
            {
                if (index == 0)
                    GuiKou += "'" + tempstrGuiKou[index].Replace("'", "''") + "'";
                else
                    GuiKou += ",'" + tempstrGuiKou[index].Replace("'", "''") + "'";

            }

            GuiKou += ")";

            ArrayList sqlList = new ArrayList();//电子花名册存储的的sql信息
            string tempName = request["template"].ToString();
            string gbjb03 = request["gbjb03"].ToString();//非公党员     
            string mctreetype = request["mctreetype"].ToString();
            string clicknode = request["clicknode"].ToString();
            string isMShow = request["isMShow"] ?? "";
            string[] _dmcod = gbjb03.Split(',');
            string _gbjb03 = "";
            string personmodel = "";
            // Unlike GuiKou, empty pieces are dropped and no parentheses are added, so "01,,02"
            // becomes '01','02' and the callers wrap it in "in (...)".
            foreach (string __dmcod in _dmcod)
            {
                if (__dmcod != "")
                {
                    _gbjb03 = _gbjb03 == "" ? "'" + __dmcod.Replace("'", "''") + "'" : _gbjb03 + ",'" + __dmcod.Replace("'", "''") + "'"; ;
                }
            }
            // The GUID name keeps requests from colliding on the same temporary file; a second
            // GUID name is made later for the saved result.
            string tempFile = System.Guid.NewGuid() + "";
            string sourceFile = Constant.AppPath + "modules\\report\\doc\\temp\\" + tempFile + ".xls";
            string templetName = Constant.AppPath + ReportConstant.TEMPLATE_MC_Path + tempName + ".xls";
            // Template names containing ".." are refused before any file access, so the joined
            // path stays under the template folders.
            if (tempName.Contains(".."))
            {
                throw new Exception("找不到模板文件" + templetName);
            }

            // Falls back to the modules\report folder when the template is not in the roster
            // template folder.
            if (!System.IO.File.Exists(templetName))
            {
                templetName = Constant.AppPath + "modules\\report\\" + tempName + ".xls";
            }
            // The path is reset to the primary location so the error message names that expected
            // file rather than the fallback.
            if (!System.IO.File.Exists(templetName))
            {
                templetName = Constant.AppPath + ReportConstant.TEMPLATE_MC_Path + tempName + ".xls";
                throw new Exception("找不到模板文件" + templetName);
            }
            // Work happens on a copy, leaving the template file itself unchanged; File.Copy throws
            // if the target already exists, which the fresh GUID name avoids.
            System.IO.File.Copy(templetName, sourceFile);

            string sql = "";
            string sqlSafe = "";
            string sqlWhere = "";
            int _position;
            int outputColumns;
            string columnsWidth;
            string columnsPlace;
            string OrderbySQL = "";
            string RealsqlWhere = "";

            #region 查询sql

            // CreateSQL supplies the base SELECT, the count of visible columns, comma-separated
            // pixel widths and placements, a WHERE clause, and the page settings that setMargin
            // reads later.
            out_SQLInfo SQLInfo = MingCeData.CreateSQL(tempName);
            sql = SQLInfo.strSQL;
            outputColumns = SQLInfo.OutputColumns;
            columnsWidth = SQLInfo.ColumnsWidth;
            columnsPlace = SQLInfo.ColumnsPlace;
            sqlWhere = SQLInfo.WhereSql;

            // The ORDER BY tail is cut off so joins and WHERE can be added to the body, and the
            // tail is re-added last. The match is case-sensitive and needs a position above zero;
            // otherwise the whole text counts as the body.
            _position = sql.IndexOf("Order by");
            if (_position > 0)
            {
                sqlSafe = sql.Substring(0, _position);
                OrderbySQL = sql.Substring(_position);
            }
            else
            {
                sqlSafe = sql;
            }

            // ${nodeid} in the template SQL is replaced with the clicked tree node, with its
            // quotes doubled.
            if (sqlSafe.IndexOf("${nodeid}") >= 0)
            {
                sqlSafe = sqlSafe.Replace("${nodeid}", clicknode.Replace("'", "''"));
            }

            // The ar alias used here belongs to the a01_jb03_r join that personmodel adds further
            // down.
            if (_gbjb03 != "")
            {
                sqlWhere = sqlWhere == "" ? " where ar.dmcod in (" + _gbjb03 + ") " : sqlWhere + " and  ar.dmcod in (" + _gbjb03 + ") ";

            }

            // With sysid 1051, persons are filtered directly by the GuiKou codes, with no unit
            // joins and no default filter; other systems restrict by unit according to the tree
            // type.
            if (sysid == "1051")
            {
                sqlWhere = sqlWhere == "" ? " where a01.bjxa0118 in " + GuiKou : sqlWhere + " and  a01.bjxa0118 in " + GuiKou;
            }
            else
            {
                // For tree type 1, units come from the node's b01_jb02_r links to the GuiKou
                // codes, intersected with the unit rights. For type 0, units come from the unit
                // rights and a0201b must be one of the codes. Any other value adds neither.
                if (mctreetype == "1")
                {
                    sqlSafe = sqlSafe + " inner join (select distinct b00,jb02.inpfrq as jorder from b01_jb02_r br inner join jb02 on jb02.dmcod=br.dmcod where br.dmcod in " + GuiKou + " and br.nodeid='" + clicknode.Replace("'", "''") + "') as rdw on rdw.b00=a02_function.a0201b inner join (" + unitRight + ") as bur on bur.b00=rdw.b00 ";
                }
                else if (mctreetype == "0")
                {
                    sqlSafe = sqlSafe + " inner join (" + unitRight + ") as bur on bur.b00=a02_function.a0201b ";
                    sqlWhere = sqlWhere == "" ? " where A02_Function.a0201b in " + GuiKou : sqlWhere + " and  A02_Function.a0201b in " + GuiKou;
                }

                // This fixed filter applies only when no filter has been set so far.
                if (sqlWhere == "")
                {
                    sqlWhere = "where A01.BJXA0109=1 and ((A02.BJXA0202=0 and A02.A0255<>'0') or A02.BJXA0225=1) ";
                }
                if (_gbjb03 != "")
                {
                    personmodel = " inner join a01_jb03_r ar on ar.a00=a01.a00 ";
                }
            }

            // The query is assembled as body, unit joins, person-rights join, optional ar join,
            // WHERE, then ORDER BY; every join must come before the WHERE for the SQL to be valid.
            RealsqlWhere = sqlSafe + " inner join (" + personRight + ") as rp on rp.a00 = a01.a00 " + personmodel + sqlWhere;
            RealsqlWhere += OrderbySQL;

            DataTable MCtable = DataSource.ExecuteQuery(RealsqlWhere);

            #endregion

            #region excel设置

            //设置许可证
            License lic = new License();

            // The licence file is looked up in two bin folders; when neither exists, no licence is
            // set.
            if (System.IO.File.Exists(Constant.AppPath + "\\bin\\cellLic.lic"))
                lic.SetLicense(Constant.AppPath + "\\bin\\cellLic.lic");
            else if (System.IO.File.Exists(Constant.AppPath + "\\modules\\report\\bin\\cellLic.lic"))
                lic.SetLicense(Constant.AppPath + "\\modules\\report\\\\bin\\cellLic.lic");


            Workbook workbook = new Workbook();
            workbook.Open(sourceFile);

            //目录
            string bigTableOrder = "";//拆分整体工作表的依据，如单位序号列（由于xaser3.8系列的excel合并的行数超过2048行时想外同步数据时数据源会出错）
            string lastbigTableOrder = "";
            bool isfirst = true;
            // i is the next row on the current group's sheet. n is the next directory row,
            // starting at 2 so that rows 0 and 1 stay free for the heading BuildML writes.
            int i = 0;
            int n = 2;

            int currlink = 1;
            // BuildML formats sheet index 1 as the directory, and index 0 is dropped after the
            // loop.
            workbook.Worksheets.Add();
            BuildML(workbook);
            //获取第二个工作表
            Worksheet worksheet = workbook.Worksheets[1];

            // _row is the directory column holding the group name; the dotted leader goes in the
            // merged columns after it.
            Cells cells = worksheet.Cells;
            int _row = 1;
            string SName = "空单位";
            int rowsOrder = 0;
            // currlink is the index of the sheet being filled, starting at 2, right after the
            // directory.
            currlink++;
            workbook.Worksheets.Add();
            Worksheet currworksheet = workbook.Worksheets[currlink];
            currworksheet.AutoFitRows();

            string currSName = "";
            Cells currCells = currworksheet.Cells;
            string errmsg = "";
            string errSname = "";
            // Rows should arrive sorted by the grouping column: a value that reappears after
            // another group starts a second sheet and a second directory line.
            foreach (DataRow dr in MCtable.Rows)
            {
                // The grouping value sits in the column just past the output columns. For example,
                // with 8 output columns it is dr[8], and columns from 8 on are hidden later.
                bigTableOrder = dr[outputColumns].ToString();
                rowsOrder++;
                // A change of grouping value closes the current sheet: its directory line is
                // written, the sheet is formatted and renamed, and a new sheet is added for the
                // incoming row. The first row never closes a sheet.
                if (bigTableOrder != lastbigTableOrder && !isfirst)
                {
                    SName = "空单位";
                    // An empty grouping value is shown in the directory as 空单位.
                    if (lastbigTableOrder != "")
                        SName = lastbigTableOrder;
                    worksheet.Cells[n, _row].PutValue(SName);
                    cells.Rows[n].Style.IsTextWrapped = true;
                    cells.Columns[byte.Parse("1")].Style.IsTextWrapped = true;
                    cells.Columns[byte.Parse("2")].Style.IsTextWrapped = true;
                    worksheet.AutoFitRow(n);
                    worksheet.AutoFitColumn(1);
                    cells.Merge(n, 1 + _row, 1, 7);
                    cells[n, 1 + _row].PutValue(".............................................................");
                    cells.SetColumnWidth(1, 20.0);
                    // The link points to A1 of the sheet named by the previous row's
                    // shortunitname, which is the name the rename below tries to give it.
                    worksheet.Hyperlinks.Add(n, _row, 1, 1, currSName + "!A1");

                    lastbigTableOrder = bigTableOrder;
                    i = 0;
                    currCells = currworksheet.Cells;

                    //格式化
                    MingCeStyle.formate(currCells.MaxDataRow, outputColumns, workbook, currlink, columnsWidth, columnsPlace);
                    // Columns from outputColumns to the last used one hold the grouping value and
                    // other extra fields, so they are hidden; byte.Parse throws above 255.
                    for (int hideindex = outputColumns; hideindex <= int.Parse(currCells.MaxColumn.ToString()); hideindex++)
                    {
                        currCells.HideColumn(byte.Parse(hideindex.ToString()));
                    }
                    for (int irowindex = 0; irowindex < currCells.MaxDataRow; irowindex++)
                    {
                        currCells.Rows[irowindex].Style.IsTextWrapped = true;
                    }

                    // The rename is skipped when the outgoing name equals the incoming row's
                    // shortunitname; in that case the outgoing sheet keeps its default name.
                    if (currSName != dr["shortunitname"] + "")
                    {
                        try
                        {
                            currworksheet.Name = currSName;
                        }
                        catch (Exception ex)
                        {
                            // A rejected name falls back to the grouping value plus the running
                            // row count, so group X at row 37 becomes X37, and the message is
                            // collected for the page.
                            currSName = errSname;
                            currworksheet.Name = currSName + rowsOrder.ToString();
                            errmsg += ex.Message;
                        }

                    }

                    // currlink and n advance with the new sheet, so the next group gets the next
                    // sheet and the next directory row.
                    workbook.Worksheets.Add();
                    currlink++;
                    n++;
                    currworksheet = workbook.Worksheets[currlink];

                }
                // ImportDataRow copies the whole row, hidden extra columns included, into row i
                // starting at column 0.
                currworksheet.Cells.ImportDataRow(dr, i, 0);
                currSName = dr["shortunitname"] + "";
                errSname = bigTableOrder;
                i++;
                // The last row names its own sheet because no later group change will do it; its
                // fallback suffix is the row count within that sheet.
                if (rowsOrder == MCtable.Rows.Count)
                {
                    try
                    {
                        currworksheet.Name = currSName;
                    }
                    catch (Exception ex)
                    {
                        currSName = errSname;
                        currworksheet.Name = currSName + i.ToString();
                        errmsg += ex.Message;
                    }

                }
                // The first row only records its grouping value and name, so the change test
                // compares against them from the second row on.
                if (isfirst)
                {
                    lastbigTableOrder = bigTableOrder;
                    isfirst = false;
                    currSName = dr["shortunitname"] + "";
                }
            }
            // The last group's sheet is formatted after the loop, and its extra columns get style
            // settings before they are hidden.
            currCells = currworksheet.Cells;
            MingCeStyle.formate(currCells.MaxDataRow, outputColumns, workbook, currlink, columnsWidth, columnsPlace);

            for (int hideindex = outputColumns; hideindex <= int.Parse(currCells.MaxColumn.ToString()); hideindex++)
            {
                currCells.Columns[byte.Parse(hideindex.ToString())].Style.IsTextWrapped = true;
                currCells.Columns[byte.Parse(hideindex.ToString())].Style.ShrinkToFit = true;
                currCells.Columns[byte.Parse(hideindex.ToString())].Style.Font.Size = 10;
                currCells.Columns[byte.Parse(hideindex.ToString())].Style.VerticalAlignment = TextAlignmentType.Top;
                currCells.Columns[byte.Parse(hideindex.ToString())].Style.HorizontalAlignment = TextAlignmentType.Left;
                currCells.HideColumn(byte.Parse(hideindex.ToString()));
            }
            for (int irowindex = 0; irowindex < currCells.MaxDataRow; irowindex++)
            {
                currCells.Rows[irowindex].Style.IsTextWrapped = true;
            }
            // The final directory line uses the last grouping value; with no result rows it shows
            // 空单位 and links to "!A1".
            if (lastbigTableOrder != "")
                SName = lastbigTableOrder;
            worksheet.Cells[n, _row].PutValue(SName);
            worksheet.Hyperlinks.Add(n, _row, 1, 1, currSName + "!A1");
            cells.Rows[n].Style.IsTextWrapped = true;
            cells.Columns[byte.Parse("1")].Style.IsTextWrapped = true;
            worksheet.AutoFitRow(n);
            worksheet.AutoFitColumn(1);
            cells.Merge(n, 1 + _row, 1, 7);
            cells[n, 1 + _row].PutValue(".............................................................");
            cells.SetColumnWidth(1, 20.0);
            n++;

            // Drops the template's original first sheet, leaving the directory at index 0 and the
            // group sheets after it.
            workbook.Worksheets.RemoveAt(0);

            // Merging leaves a single sheet, so the per-sheet title loop below makes no passes in
            // that mode.
            if (isMShow == "True")
            {
                GetSingleSheet(ref workbook); //合并所有sheet
            }

            // The opened copy is kept aside so it can be deleted, and the result is saved to a
            // second GUID file whose name is reported.
            string sourceFile_old = sourceFile;
            tempFile = System.Guid.NewGuid() + "";
            sourceFile = Constant.AppPath + "modules\\report\\doc\\temp\\" + tempFile + ".xls";
            setMargin(workbook, SQLInfo);

            //审批表标题加粗
            for (int _i = 1; _i < workbook.Worksheets.Count; _i++)
            {
                // Data sheets are paired with GuiKou codes by position: sheet 1 takes the first
                // code, sheet 2 the second. The code's Dmcpt from zb02 becomes the title, or the
                // sheet name if no row is found.
                string _titleName = tempstrGuiKou[_i - 1];
                string _title_sql = "select Dmcpt from zb02 where dmcod = '" + _titleName.Replace("'", "''") + "'";
                DataTable _table = DataSource.ExecuteQuery(_title_sql);
                string _title_Name = workbook.Worksheets[_i].Name;
                if (_table.Rows.Count > 0)
                {
                    _title_Name = _table.Rows[0][0].ToString();
                }
                Cells _currCell = workbook.Worksheets[_i].Cells;
                // Inserting a row shifts the data down. The merge width comes from currCells, the
                // last group's sheet, and is used for every sheet.
                _currCell.InsertRow(0);
                _currCell.Merge(0, 0, 1, currCells.MaxDataColumn);
                _currCell[0, 0].PutValue(_title_Name);
                _currCell.SetRowHeightPixel(0, 26);


                // Row 1 is the former first row and gets a fixed 52-pixel height. The autofit
                // below skips rows 0 and 1 so that both fixed heights are kept.
                _currCell.SetRowHeightPixel(1, 52);
                _currCell[0, 0].Style.VerticalAlignment = TextAlignmentType.Top;

                //加粗
                _currCell[0, 0].Style.HorizontalAlignment = TextAlignmentType.Left;
                _currCell[0, 0].Style.Font.IsBold = true;

                workbook.Worksheets[_i].PageSetup.SetHeader(0, "");

                // Widths are pixels taken from the comma list in SQLInfo, one per output column;
                // Convert.ToInt16 throws on non-numeric or out-of-range text.
                for (int colIndex = 0; colIndex < SQLInfo.OutputColumns; colIndex++)
                {
                    int colWidth = Convert.ToInt16(SQLInfo.ColumnsWidth.Split(',')[colIndex]);
                    _currCell.SetColumnWidthPixel(colIndex, colWidth);
                }

                #region  字体大小

                // Column 0 may hold two lines: the first shrinks when it is long, and the second
                // shrinks according to its length and whether the cell text contains a comma.
                for (int _rowIndex = 1; _rowIndex <= _currCell.MaxDataRow; _rowIndex++)
                {
                    if (_currCell[_rowIndex, 0].Value != null)
                    {
                        string cellValue = _currCell[_rowIndex, 0].Value.ToString();

                        // By first-line length: 4 characters gives 8 pt, 5 or more gives 6 pt, and
                        // 3 or fewer keeps the size.
                        int _commIndex = cellValue.Split('\n')[0].Length;
                        if (_commIndex > 3)
                        {
                            if (_commIndex == 4)
                                _currCell[_rowIndex, 0].Style.Font.Size = 8;
                            else if (_commIndex > 4)
                                _currCell[_rowIndex, 0].Style.Font.Size = 6;
                        }
                        if (cellValue.Split('\n').Length > 1)
                        {
                            int degreecharIsNum_length = cellValue.Split('\n')[1].Length;
                            bool isXueWeiCell = false;
                            if (cellValue.IndexOf(',') > -1)
                            {
                                isXueWeiCell = true;
                            }
                            int degreecharIsNum_size = 10;
                            if (degreecharIsNum_length == 5)
                            {
                                if (isXueWeiCell)
                                    degreecharIsNum_size = 7;
                                else
                                    degreecharIsNum_size = 7;
                            }
                            else if (degreecharIsNum_length == 6)
                            {
                                if (isXueWeiCell)
                                    degreecharIsNum_size = 6;
                                else
                                    degreecharIsNum_size = 5;
                            }
                            else if (degreecharIsNum_length == 7)
                            {
                                degreecharIsNum_size = 5;
                            }
                            else if (degreecharIsNum_length == 8)
                            {
                                degreecharIsNum_size = 4;
                            }
                            else if (!isXueWeiCell && degreecharIsNum_length == 4)
                            {
                                degreecharIsNum_size = 7;
                            }
                            else if (isXueWeiCell && degreecharIsNum_length == 13)
                            {
                                degreecharIsNum_size = 5;
                            }
                            else if (!isXueWeiCell && degreecharIsNum_length == 11)
                            {
                                degreecharIsNum_size = 5;
                            }

                            // Characters starts just past the first line and its newline, and
                            // lengths not listed above keep 10 pt. Example: "ABCDE\nFGHIJK" has a
                            // first line of 5 (6 pt) and a 6-character second line with no comma,
                            // so Characters(6, 6) is set to 5 pt.
                            _currCell[_rowIndex, 0].Characters(_commIndex + 1, degreecharIsNum_length).Font.Size = degreecharIsNum_size;
                        }
                    }

                    // From row 2 on, column 4 text longer than three characters is justified and
                    // shorter text is left-aligned.
                    if (_currCell[_rowIndex, 4].Value != null && _rowIndex > 1)
                    {
                        if (_currCell[_rowIndex, 4].Value.ToString().Length > 3 && _rowIndex > 0)
                        { //民族文本两端对齐
                            _currCell[_rowIndex, 4].Style.HorizontalAlignment = TextAlignmentType.Justify;
                        }
                        else if (_currCell[_rowIndex, 4].Value.ToString().Length < 4 && _rowIndex > 0)
                        {//民族文本左对齐
                            _currCell[_rowIndex, 4].Style.HorizontalAlignment = TextAlignmentType.Left;
                        }
                    }
                    // Row autofit covers columns 0 to MaxDataColumn and leaves rows 0 and 1 at
                    // their fixed heights.
                    if (_rowIndex > 1)
                    {
                        workbook.Worksheets[_i].AutoFitRow(_rowIndex, byte.Parse("0"), byte.Parse(workbook.Worksheets[_i].Cells.MaxDataColumn.ToString()));
                    }
                }

                #endregion
            }

            //保存整体工作表
            workbook.Save(sourceFile);

            // The read-only attribute is cleared first because File.Delete throws on a read-only
            // file.
            if (File.Exists(sourceFile_old))
            {
                FileInfo info = new FileInfo(sourceFile_old);
                if (info.Attributes.ToString().IndexOf("ReadOnly") != -1)
                    info.Attributes = FileAttributes.Normal;
                File.Delete(sourceFile_old);

            }
            // guid is the result file's base name; errMessage holds any collected rename messages
            // and is empty when no rename failed.
            form.Ctx.Put("guid", tempFile);
            form.Ctx.Put("file", sourceFile);//历史遗留的问题
            form.Ctx.Put("errMessage", errmsg);

            #endregion


            return mapping.FindForward("success");

        }

        /// <summary>
        /// Copies page settings from SQLInfo to every sheet. A negative value leaves that setting
        /// unchanged; other values are cast directly to the Aspose enum or double.
        /// </summary>
        private void setMargin(Workbook workbook, out_SQLInfo SQLInfo)
        {
            foreach (Worksheet sheet in workbook.Worksheets)
            {
                PageSetup _pageSetup = sheet.PageSetup;

                if (SQLInfo.Orientation >= 0)
                {
                    _pageSetup.Orientation = (PageOrientationType)SQLInfo.Orientation;
                }
                if (SQLInfo.PaperSize >= 0)
                {
                    _pageSetup.PaperSize = (PaperSizeType)SQLInfo.PaperSize;
                }

                if (SQLInfo.HeaderMargin >= 0)
                {
                    _pageSetup.HeaderMargin = (double)SQLInfo.HeaderMargin;
                }
                if (SQLInfo.TopMargin >= 0)
                {
                    _pageSetup.TopMargin = (double)SQLInfo.TopMargin;
                }
                if (SQLInfo.LeftMargin >= 0)
                {
                    _pageSetup.LeftMargin = (double)SQLInfo.LeftMargin;
                }
            }
        }

        //将花名册下的所有工作表合并为一个sheet
        private void GetSingleSheet(ref Workbook wk)
        {
            // The temporary name marks the merged sheet so the cleanup loop can tell it apart from
            // the sheets being removed.
            string _Newname = System.Guid.NewGuid().ToString().Substring(0, 12);
            if (wk.Worksheets.Count > 0)
            {
                // Index 1 is the first group sheet, since index 0 is the directory; the other
                // group sheets are appended below it.
                Worksheet ws1 = wk.Worksheets[1];
                Cells cells = ws1.Cells;
                // The last row is removed and a blank row is inserted at the top to hold the
                // heading.
                cells.Rows.RemoveAt(cells.Rows.Count - 1);
                cells.InsertRow(0);
                string name = ws1.Name;
                string header = ws1.PageSetup.GetHeader(0);
                // The heading is the page header from the sheet name onward when the header
                // contains the name; otherwise it is just the sheet name.
                if (header.Contains(name))
                {
                    header = header.Substring(header.IndexOf(name));
                }
                else
                {
                    header = name;
                }
                cells[0, 0].PutValue(header);
                cells[0, 0].Style.Font.IsBold = true;
                // Copying starts one row past the current row count, which leaves a gap before the
                // next sheet's heading.
                int Row_index = ws1.Cells.Rows.Count + 1;
                int column_index = ws1.Cells.Columns.Count;
                ws1.Name = _Newname;
                cells.SetRowHeight(0, 20);
                cells.Merge(0, 0, 1, column_index);
                //添加子sheet表格
                if (wk.Worksheets.Count >= 2)
                {
                    // Each further sheet adds a bold 12 pt heading row merged across its column
                    // count, followed by its rows copied one at a time.
                    for (int i = 2; i < wk.Worksheets.Count; i++)
                    {
                        Worksheet currws = wk.Worksheets[i];
                        name = currws.Name;
                        header = currws.PageSetup.GetHeader(0);
                        if (header.Contains(name))
                        {
                            header = header.Substring(header.IndexOf(name));
                        }
                        else
                        {
                            header = name;
                        }
                        Cells currcell = currws.Cells;
                        cells[Row_index, 0].PutValue(header);
                        cells[Row_index, 0].Style.Font.IsBold = true;
                        cells[Row_index, 0].Style.Font.Size = 12;
                        cells[Row_index, 0].Style.HorizontalAlignment = TextAlignmentType.Left;
                        cells.SetRowHeight(Row_index, 20);
                        cells.Merge(Row_index, 0, 1, currcell.Columns.Count);
                        Row_index++;
                        int rowcount = currcell.Rows.Count;
                        for (int rowIndex = 0; rowIndex < rowcount; rowIndex++)
                        {
                            cells.CopyRow(currcell, rowIndex, Row_index);
                            Row_index++;
                        }


                    }
                }
                //删除其他sheet
                while (wk.Worksheets.Count > 1)
                {
                    // Sheets are removed from the front until only the marked one is left; once it
                    // sits at index 0, removal moves to index 1. The directory sheet is removed
                    // too.
                    if (wk.Worksheets[0].Name != _Newname)
                    {
                        wk.Worksheets.RemoveAt(0);
                    }
                    else
                    {
                        wk.Worksheets.RemoveAt(1);
                    }
                }
                wk.Worksheets[0].Name = "名册列表";
                wk.Worksheets[0].PageSetup.SetHeader(0, "");
                wk.Worksheets[0].PageSetup.PrintTitleRows = "";
            }
        }

        /// <summary>
        /// 建立光盘目录
        /// </summary>
        /// <param name="workbook"></param>
        private void BuildML(Workbook workbook)
        {
            // Works on sheet index 1, so Execute must add that sheet before calling this.
            Worksheet worksheet = workbook.Worksheets[1];
            Cells cells = worksheet.Cells;
            int _row = 1;
            // The heading goes in row 0, with columns 5 and 6 merged.
            cells.Merge(0, 4 + _row, 1, 2);
            cells[0, 4 + _row].PutValue("目   录");
            cells[0, 4 + _row].Style.HorizontalAlignment = TextAlignmentType.Center;

            worksheet.Name = "目录";

            PageSetup mlpagesetup = workbook.Worksheets[1].PageSetup;
            mlpagesetup.Orientation = PageOrientationType.Landscape;
        }

        /// <summary>
        /// Returns a quoted IN list of A02.A00 values for people in units with b0127 = '105' that
        /// are linked to the given codes. GuiKou must already be a parenthesised list; an empty
        /// string returns an empty string.
        /// </summary>
        private string GetPersons(string GuiKou, string personRight)
        {
            if (GuiKou == "")
            {
                return "";
            }
            else
            {
                //先找到内设机构
                string sql_NeiSheJiGou = "select B01_JB02_R.B00 from B01_JB02_R  left join B01 on B01.B00=B01_JB02_R.B00  where B01_JB02_R.dmcod in  " + GuiKou + " and b01.b0127='105'";
                DataTable DT_NeiSheJiGou = DataSource.ExecuteQuery(sql_NeiSheJiGou);

                string GuiKouB00 = "(";
                // Unit ids are quoted as read, without doubling any quotes.
                for (int i = 0; i < DT_NeiSheJiGou.Rows.Count; i++)
                {
                    if (i == 0)
                        GuiKouB00 += "'" + DT_NeiSheJiGou.Rows[i][0] + "'";
                    else
                        GuiKouB00 += ",'" + DT_NeiSheJiGou.Rows[i][0] + "'";
                }
                GuiKouB00 += ")";

                //然后找这个内设机构下的人员
                string sql_NeiSheJiGou_Person = "select A02.A00 from A02 LEFT JOIN  ZB02  on A02.A0201b=ZB02.Dmcod   WHERE ZB02.DmCod in " + GuiKouB00;
                DataTable DT_NeiSheJiGou_Person = DataSource.ExecuteQuery(sql_NeiSheJiGou_Person);

                string GuiKouPerson = "";
                for (int i = 0; i < DT_NeiSheJiGou_Person.Rows.Count; i++)
                {
                    if (i == 0)
                        GuiKouPerson += DT_NeiSheJiGou_Person.Rows[i][0];
                    else
                        GuiKouPerson += "," + DT_NeiSheJiGou_Person.Rows[i][0];
                }

                //组织数据加到防止sql注入里面
                GuiKouPerson = GuiKouPerson.Replace(",", "','");
                // Joining with commas and then replacing each comma with ',' quotes every id, so
                // "1,2" becomes ('1','2'); the final Replace collapses doubled quotes.
                GuiKouPerson = "('" + GuiKouPerson + "') ";
                GuiKouPerson = GuiKouPerson.Replace("''", "'");

                return GuiKouPerson;
            }
        }
    }
}
