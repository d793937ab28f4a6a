/*
 * Builds an Excel roster workbook for one request. It turns the request's unit and category lists
 * into SQL IN lists, takes the roster query for the chosen template from MingCeData.CreateSQL, and
 * adds tree, category and user-right filters before running it. Result rows are split into one
 * worksheet per consecutive run of the same unit value, and each sheet gets a hyperlinked entry on
 * a directory sheet that BuildML prepares. When isMShow is "True", GetSingleSheet folds the data
 * sheets into one. The workbook is saved under a fresh GUID name, and its name, path and any
 * sheet-naming errors go into the view context.
 */
using System;
using System.Collections;
using System.Linq;
using System.Web;


using NVelocity;
using NVelocity.Context;

using System.Data;

using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Config;
using ConstantValue = SolraDex.ezWeb.Constant;
using SolraDex.Report.ExcelReport;

using SolraDex.Report;

using log4net;

using System.IO;
using Aspose.Cells;
using SolraDex.Report.Data;
using SolraDex.BAP.Util;

namespace SolraDex.Report.Web.Controller
{
    /// <summary>
    /// Roster export action that produces one workbook per request, working in a temp folder under
    /// ConstantValue.AppPath.
    /// </summary>
    class UnitFormateMCAction_HBGB : SolraDex.ezWeb.Controller.Action
    {

        /// <summary>
        /// Reads GuiKou, template, gbjb03, mctreetype and clicknode from the request; if any of
        /// them is absent, the indexer returns null and the Split or ToString call throws
        /// NullReferenceException before any file is touched.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form,ActionMapping mapping)
        {
            #region 权限
            //1.管理员 2.普通用户 3.制表人
            string userRight = SolraDex.SystemRight.GBXXGL.UserRight.GetPersonRight();
            //获得制表人权限(1：有权限，0：没有权限)
            string unitRight = SolraDex.SystemRight.GBXXGL.UserRight.GetUnitRight();
            //登录选择的单位
            string userNode = request["userNode"] ?? "";
            #endregion
            //员工名册单位，多选
            string GuiKou = request["GuiKou"];
            //此处将参数进行拼接
            string[] strs = GuiKou.Split(',');
            // Builds a parenthesized list of quoted values with quotes doubled, e.g. "a,b" becomes
            // "('a','b')"; empty entries are kept, so "a," gives "('a','')".
            GuiKou = "(";
            for (int i = 0; i < strs.GetLength(0); i++)
            {
                if (i == 0)
                    GuiKou = GuiKou + "'" + strs[i].Replace("'", "''") + "'";
                else
                    GuiKou = GuiKou + ",'" + strs[i].Replace("'", "''") + "'";
            }
            GuiKou += ")";

            ArrayList arrayList = new ArrayList();
            string strTemplate = request["template"].ToString();
            string gbjb03 = request["gbjb03"].ToString();
            string mctreetypes = request["mctreetype"].ToString();
            string clicknodes = request["clicknode"].ToString().Replace("'", "''");
            string isMShow = request["isMShow"] ?? "";

            #region 获取人员范围待添加

            // Unlike GuiKou, empty entries are skipped and no parentheses are added, e.g. "x,,y"
            // gives "'x','y'"; cons stays empty when gbjb03 has no values, and that later turns
            // off both the category join and its filter.
            string[] gbjb03s = gbjb03.Split(',');
            string cons = "";
            string te = "";
            for (int i = 0; i < gbjb03s.Length; i++)
            {
                if (gbjb03s[i] != "")
                {
                    if (cons == "")
                    { cons = "'" + gbjb03s[i].Replace("'", "''") + "'"; }
                    else
                    {
                        cons += ",'" + gbjb03s[i].Replace("'", "''") + "'";
                    }
                }

            }

            #endregion

            //取得guid用于临时文件访问
            string guid = Guid.NewGuid() + "";
            //生成临时文件名
            string CurFile = ConstantValue.AppPath + "modules\\report\\doc\\temp\\" + guid + ".xls";
            //首先查找自定义名册模板，若未找到判断是否是自带模板
            string templateFile = ConstantValue.AppPath + ReportConstant.TEMPLATE_MC_Path + strTemplate+".xls";
            // A template name containing ".." is rejected before either folder is probed.
            if (strTemplate.Contains("..")) throw new Exception("找不到模板文件"+templateFile);
            // Falls back from the custom roster folder to the built-in templates under
            // modules\report.
            if (!System.IO.File.Exists(templateFile))
            {
                templateFile = ConstantValue.AppPath + "modules\\report\\"+strTemplate+".xls";
            }
            if (!System.IO.File.Exists(templateFile))
            {
                // The error message names the custom-template path, not the fallback path that was
                // last tried.
                templateFile = ConstantValue.AppPath + ReportConstant.TEMPLATE_MC_Path + strTemplate+".xls";
                throw new Exception("找不到模板文件"+templateFile);
            }
            //复制到工作文档
            System.IO.File.Copy(templateFile, CurFile);
            string sb = "";
            string sbs = "";
            string mcsort = "";
            string where = "";
            string knew = strTemplate;
            SolraDex.Report.Data.out_SQLInfo oSQLInfo = MingCeData.CreateSQL(knew);
            //可以输出的sql语句
            sb = oSQLInfo.strSQL;
            // count is the number of output columns; column index count of each result row is read
            // as the unit name for grouping, and columns from count onward are hidden on every
            // data sheet.
            int count = oSQLInfo.OutputColumns;
            string tdw = oSQLInfo.ColumnsWidth;
            string tdzz = oSQLInfo.ColumnsPlace;
            string strWhere = oSQLInfo.WhereSql;
            //截取最后的排序
            int i_div = 0;
            string sb0 = "";
            // The search is case-sensitive. A trailing "Order by" clause is cut off and put back
            // after the joins and WHERE are added, so they land before it; a match at position 0,
            // or no match, leaves the whole text in sb0.
            i_div = sb.IndexOf("Order by");
            if (i_div > 0)
            {
                sb0 = sb.Substring(0, i_div);
                sbs = sb.Substring(i_div);
            }
            else
            {
                sb0 = sb;
            }
            // The template's ${nodeid} placeholder takes the clicked tree node, with its quotes
            // already doubled.
            if (!(sb0.IndexOf("${nodeid}") < 0))
            {
                sb0 = sb0.Replace("${nodeid}", clicknodes);
            }
            //添加人员查询条件
            if (cons != "")
            {
                // Refers to alias ar, which exists only through the join te that is added below
                // when cons is not empty.
                strWhere = strWhere == "" ? " where ar.dmcod in (" + cons + ") " : strWhere + " and  ar.dmcod in (" + cons + ") ";
            }
            //添加模板关联单位
            if (mctreetypes == "1")
            {
                // Tree type "1" restricts rows to units linked to the GuiKou codes under the
                // clicked node and to units the user may see; jorder is exposed for the template's
                // ordering.
                sb0 = sb0 + " inner join (select distinct b00,jb02.inpfrq as jorder from b01_jb02_r br inner join jb02 on jb02.dmcod=br.dmcod where br.dmcod in " + GuiKou + " and br.nodeid='" + clicknodes + "') as rdw on rdw.b00=a02_function.a0201b inner join (" + unitRight + ") as bur on bur.b00=rdw.b00 ";
            }
            //B01为hbgbunit为视图
            else if (mctreetypes == "0")
            {
                // Tree type "0" filters the hbgbunit view directly by the GuiKou unit ids.
                strWhere = strWhere == "" ? " where hbgbunit.B00 in " + GuiKou : strWhere + " and  hbgbunit.B00 in " + GuiKou;
            }
            //默认名册
            if (strWhere == "")
            {
                // The default person filter applies only when neither the template nor the steps
                // above produced any WHERE text.
                strWhere = "where A01.BJXA0109=1 and ((A02.BJXA0202=0 and A02.A0255<>'0') or A02.BJXA0225=1) ";
            }

            if (cons != "")
            {
                te = " inner join a01_jb03_r ar on ar.a00=a01.a00 ";
            }
            // Final order is template body, tree join, user-right join, category join, WHERE, then
            // the saved ORDER BY tail.
            sb = sb0 + " inner join ("+ userRight + ") as rp on rp.a00 = a01.a00 " + te + strWhere;
            sb += sbs;

            //执行返回数据集
            DataTable dt = DataSource.ExecuteQuery(sb);
            Aspose.Cells.License sa = new Aspose.Cells.License();
            //设置操作上限
            if (System.IO.File.Exists(ConstantValue.AppPath + "\\bin\\cellLic.lic"))
                sa.SetLicense(ConstantValue.AppPath + "\\bin\\cellLic.lic");
            else if (System.IO.File.Exists(ConstantValue.AppPath + "\\modules\\report\\bin\\cellLic.lic"))
                sa.SetLicense(ConstantValue.AppPath + "\\modules\\report\\"+"\\bin\\cellLic.lic");

            Workbook workbook = new Workbook();
            //打开工作文档
            workbook.Open(CurFile);
            string orgName = "";
            string tempOrgName = "";
            bool first = true;
            int icontposition = 0;
            // count_h is the directory row for the next entry, starting at the third row, and
            // rIndex is its column.
            int count_h = 2;
            int index = 1;
            // With a one-sheet template, the added sheet is index 1, which BuildML and mainSh both
            // use as the directory; sheet 0 from the template stays until it is removed after the
            // loop.
            workbook.Worksheets.Add();
            BuildML(workbook);
            Worksheet mainSh = workbook.Worksheets[1];
            Aspose.Cells.Cells mcells = mainSh.Cells;
            int rIndex = 1;
            string mlMc = "空单位";
            string lastName = "";
            // newSh counts the rows processed so far, which lets the loop spot the last row.
            int newSh = 0;
            index++;
            workbook.Worksheets.Add();
            // index always points at the data sheet now being filled; it starts at 2, after the
            // template sheet and the directory.
            Worksheet currentSh = workbook.Worksheets[index];
            string newName = "";
            Aspose.Cells.Cells ncells = currentSh.Cells;
            string oInf = "";
            foreach (DataRow dr in dt.Rows)
            {
                tempOrgName = dr[count].ToString();
                newSh++;
                // A change of unit closes the current sheet. newName still holds the previous
                // row's shortunitname here, so the directory link and the rename both target the
                // sheet being closed.
                if (orgName != tempOrgName && !first)
                {
                    mlMc = "空单位";
                    if (orgName != "")
                        mlMc = orgName;
                    mainSh.Cells[count_h, rIndex].PutValue(mlMc);
                    mcells.Rows[count_h].Style.IsTextWrapped = true;
                    mcells.Columns[byte.Parse("1")].Style.IsTextWrapped = true;
                    mcells.Columns[byte.Parse("2")].Style.IsTextWrapped = true;
                    mainSh.AutoFitRow(count_h);
                    mainSh.AutoFitColumn(1);
                    // Merges the seven cells to the right of the unit name and fills them with a
                    // dot leader.
                    mcells.Merge(count_h, 1 + rIndex, 1, 7);
                    mcells[count_h, 1 + rIndex].PutValue(".............................................................");
                    mcells.SetColumnWidth(1, 20);
                    mainSh.Hyperlinks.Add(count_h, rIndex, 1, 1, newName + "!A1");

                    orgName = tempOrgName;
                    icontposition = 0;
                    ncells = currentSh.Cells;
                    //设置格式
                    MingCeStyle.formate(ncells.MaxDataRow, count, workbook, index, tdw, tdzz);
                    //格式化工作表
                    int k;
                    // Hides every column from count to the last used column, including the
                    // grouping column.
                    for (k = count; k <= int.Parse(ncells.MaxColumn+""); k++)
                    {
                        ncells.HideColumn(byte.Parse(k+""));
                    }
                    for(k=0;k<ncells.MaxDataRow;k++)
                    {
                        ncells.Rows[k].Style.IsTextWrapped = true;
                    }
                    // If the rename fails, the name falls back to lastName (the previous row's
                    // unit value) plus newSh, e.g. a failure on row 15 gives that unit name
                    // followed by 15; the exception text is collected in oInf for the view.
                    if(newName!=""+dr["shortunitname"])
                    {
                        try
                        {
                            currentSh.Name = newName;
                        }
                        catch (Exception ex)
                        {
                            newName = lastName;
                            currentSh.Name = newName+newSh;
                            
                            oInf = oInf + ex.Message;
                        }
                    }
                    // Opens a fresh sheet for the new unit; icontposition was reset above, so its
                    // rows start at row 0.
                    workbook.Worksheets.Add();
                    index++;
                    count_h++;
                    currentSh = workbook.Worksheets[index];
                }
                // Writes the row at the sheet's next free row, starting from column 0.
                currentSh.Cells.ImportDataRow(dr, icontposition, 0);
                newName = "" + dr["shortunitname"];
                lastName = dr[count] + "";
                icontposition++;
                // The last row names the still-open sheet, because no unit change will close it;
                // the fallback name adds the sheet's row count.
                if (newSh == dt.Rows.Count)
                { 
                    try
                    {
                        currentSh.Name = newName;
                    }
                    catch (Exception ex)
                    {
                        newName = lastName;
                        currentSh.Name = newName + icontposition;
                        oInf = oInf + ex.Message;
                    }
                }


                // The first row only seeds orgName and newName, so it never triggers a sheet
                // close.
                if (first)
                {
                    orgName = tempOrgName;
                    first = false;
                    newName = ""+dr["shortunitname"];
                }
            }
            // Closes the final sheet the same way, and also gives the trailing columns wrapping,
            // shrink-to-fit, 10-point font and top-left alignment before hiding them.
            ncells = currentSh.Cells;
            //设置格式
            MingCeStyle.formate(ncells.MaxDataRow, count, workbook, index, tdw, tdzz);
            //格式化工作表
            int m;
            for (m = count; m <= int.Parse(ncells.MaxColumn+""); m++)
            {
                ncells.Columns[byte.Parse(m + "")].Style.IsTextWrapped = true;
                ncells.Columns[byte.Parse(m + "")].Style.ShrinkToFit = true;
                ncells.Columns[byte.Parse(m + "")].Style.Font.Size = 10;
                ncells.Columns[byte.Parse(m + "")].Style.VerticalAlignment = TextAlignmentType.Top;
                ncells.Columns[byte.Parse(m + "")].Style.HorizontalAlignment = TextAlignmentType.Left;
                ncells.HideColumn(byte.Parse(m + ""));
            }
            for (m = 0; m < ncells.MaxDataRow; m++)
            {
                ncells.Rows[m].Style.IsTextWrapped = true;
            }
            //设置名称
            if (orgName != "")
                mlMc = orgName;
            // Directory entry for the last unit; with no result rows the loop is skipped, and a
            // single "空单位" entry is still written.
            mainSh.Cells[count_h, rIndex].PutValue(mlMc);
            mainSh.Hyperlinks.Add(count_h, rIndex, 1, 1, newName + "!A1");
            mcells.Rows[count_h].Style.IsTextWrapped = true;
            mcells.Columns[byte.Parse("1")].Style.IsTextWrapped = true;
            mainSh.AutoFitRow(count_h);
            mainSh.AutoFitColumn(1);
            mcells.Merge(count_h, 1 + rIndex, 1, 7);
            mcells[count_h, 1 + rIndex].PutValue(".............................................................");
            mcells.SetColumnWidth(1, 20);
            count_h++;
            // Removes the template's sheet, so the directory moves to index 0 and the data sheets
            // start at 1, the positions GetSingleSheet relies on.
            workbook.Worksheets.RemoveAt(0);

            if (isMShow == "True")
            { GetSingleSheet(ref workbook); }

            // Saves under a second GUID name, then deletes the working copy; the read-only
            // attribute is cleared first because File.Delete refuses read-only files.
            string willDelFile = CurFile;
            guid = Guid.NewGuid() + "";
            CurFile = ConstantValue.AppPath + "modules\\report\\doc\\temp\\" + guid + ".xls";
            //保存文档
            workbook.Save(CurFile);
            if (System.IO.File.Exists(willDelFile))
            {
                FileInfo fi = new FileInfo(willDelFile);
                if (fi.Attributes.ToString().IndexOf("ReadOnly") != -1)
                    fi.Attributes = FileAttributes.Normal;
                File.Delete(willDelFile);
            }

            //设置返回值为临时文件名
            form.Ctx.Put("guid", guid);
            form.Ctx.Put("file", CurFile);
            form.Ctx.Put("errMessage", oInf);
            return mapping.FindForward("success");
        }

        /// <summary>
        /// 合并成一个sheet页
        /// </summary>
        /// <param name="wk"></param>
        private void GetSingleSheet(ref Workbook wk)
        {
            // The first 12 characters of a GUID act as a unique marker, so the removal loop below
            // can pick out the merged sheet.
            string MergeSheetName = Guid.NewGuid().ToString().Substring(0, 12);
            if (wk.Worksheets.Count > 0)
            {
                // The first data sheet becomes the merge target: its last row is dropped and a
                // heading row is inserted at the top.
                Worksheet ws = wk.Worksheets[1];
                Aspose.Cells.Cells cs = ws.Cells;
                cs.Rows.RemoveAt(cs.Rows.Count - 1);
                cs.InsertRow(0);
                string orgname = ws.Name;
                string pageheader = ws.PageSetup.GetHeader(0);
                // The heading is the page header from the sheet name onward, or just the sheet
                // name when the header doesn't contain it.
                if (pageheader.Contains(orgname))
                {
                    pageheader = pageheader.Substring(pageheader.IndexOf(orgname));
                }
                else
                { pageheader = orgname; }
                cs[0, 0].PutValue(pageheader);
                cs[0, 0].Style.Font.IsBold = true;
                // Appending starts at the row count plus one, which leaves a gap before the next
                // unit's block.
                int dic = ws.Cells.Rows.Count + 1;
                int maxColumn = ws.Cells.Columns.Count;
                ws.Name = MergeSheetName;
                cs.SetRowHeight(0, 20);
                cs.Merge(0, 0, 1, maxColumn);
                if (wk.Worksheets.Count >= 2)
                {
                    // Each further data sheet adds a bold heading row, merged over its own column
                    // count, followed by copies of all its rows, with dic advancing past each one.
                    for (int i = 2; i < wk.Worksheets.Count; i++)
                    {
                        Worksheet ws1 = wk.Worksheets[i];
                        //获取需要的信息
                        orgname = ws1.Name;
                        pageheader = ws1.PageSetup.GetHeader(0);
                        if (pageheader.Contains(orgname))
                        {
                            pageheader = pageheader.Substring(pageheader.IndexOf(orgname));
                        }
                        else
                        { pageheader = orgname; }
                        //插入部门名和部门信息
                        Aspose.Cells.Cells cs1 = ws1.Cells;
                        cs[dic, 0].PutValue(pageheader);
                        cs[dic, 0].Style.Font.IsBold = true;
                        cs[dic, 0].Style.Font.Size = 12;
                        cs[dic, 0].Style.HorizontalAlignment = TextAlignmentType.Left;
                        cs.SetRowHeight(dic, 20);
                        cs.Merge(dic, 0, 1, cs1.Columns.Count);
                        dic++;
                        int orgRowMax = cs1.Rows.Count;
                        for (int j = 0; j < orgRowMax; j++)
                        {
                            cs.CopyRow(cs1, j, dic);
                            dic++;
                        }
                    }
                }
                // Deletes every sheet except the merged one, the directory included, by always
                // removing whichever of the first two sheets isn't the marker.
                while (wk.Worksheets.Count > 1)
                {
                    if (wk.Worksheets[0].Name != MergeSheetName)
                    {
                        wk.Worksheets.RemoveAt(0);
                    }
                    else
                    {
                        wk.Worksheets.RemoveAt(1);
                    }
                }
                // Per-unit headings now sit in cells, so the inherited page header and print title
                // rows are cleared.
                wk.Worksheets[0].Name = "名册列表";
                wk.Worksheets[0].PageSetup.SetHeader(0, "");
                wk.Worksheets[0].PageSetup.PrintTitleRows = "";
            }
        }
        //生成目录  
        private void BuildML(Workbook workbook)
        {
            //第一个工作表  
            Worksheet currs = workbook.Worksheets[1];
            Aspose.Cells.Cells currsCells = currs.Cells;
            int maxDateTemp = 1;
            // Merges two cells in the top row at column 4 + maxDateTemp, i.e. columns 5 and 6, for
            // the centered directory title.
            currsCells.Merge(0, 4 + maxDateTemp, 1, 2);
            currsCells[0, 4 + maxDateTemp].PutValue("目   录");
            currsCells[0, 4 + maxDateTemp].Style.HorizontalAlignment = TextAlignmentType.Center;
            // Names the directory sheet and sets it to print landscape on A4.
            currs.Name = "目录";  
            //目录工作表  
            PageSetup pageSetup = workbook.Worksheets[1].PageSetup;
            //横向打印  
            pageSetup.Orientation = PageOrientationType.Landscape;
            //A4纸  
            pageSetup.PaperSize = PaperSizeType.PaperA4;  
        }

        /// <summary>
        /// Returns "" for an empty GuiKou. Otherwise it runs two queries, one for the unit ids
        /// linked to the GuiKou codes whose b0127 is '105' and one for the A02.A00 values whose
        /// ZB02 code is among those ids, and returns the second set as a quoted IN list.
        /// </summary>
        private string GetPersons(string GuiKou, string personRight)
        {
            if (GuiKou == "")
            {
                return "";
            }
            else
            {
                //用于限制人员范围
                string sql = "select B01_JB02_R.B00 from B01_JB02_R  left join B01 on B01.B00=B01_JB02_R.B00  where B01_JB02_R.dmcod in  " + GuiKou + " and b01.b0127='105'";
                // Collects the matching B00 ids into a parenthesized list of quoted values for the
                // second query.
                DataTable dt = DataSource.ExecuteQuery(sql);
                string a00s = "(";
                //目的单位的范围是机关的单位
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (i == 0)
                        a00s = a00s + "'" + dt.Rows[i][0] + "'";
                    else
                        a00s = a00s + ",'" + dt.Rows[i][0] + "'";
                }
                a00s += ")";

                sql = "select A02.A00 from A02 LEFT JOIN  ZB02  on A02.A0201b=ZB02.Dmcod   WHERE ZB02.DmCod in " + a00s;
                DataTable dts=DataSource.ExecuteQuery(sql);
                string s23 = "";
                for (int j = 0; j < dts.Rows.Count; j++)
                {
                    if (j == 0)
                        s23 = s23 + dts.Rows[j][0];
                    else
                        s23 = s23 + "," + dts.Rows[j][0];
                }
                // Turns the comma-joined ids into a quoted list, e.g. "X,Y" becomes "X','Y" and
                // then "('X','Y') ".
                s23 = s23.Replace(",", "','");
                s23 = "('" + s23 + "') ";
                s23 = s23.Replace("''", "'");
                return s23;
            }
        }

       

    }
}
