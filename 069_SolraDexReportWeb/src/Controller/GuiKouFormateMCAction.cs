/*
 * Builds an Excel roster workbook that splits the rows of a template's generated query into one
 * worksheet per group, plus a directory sheet with a hyperlinked line for each group's sheet.
 * Execute finds the template, copies it to a working file, and runs the SQL that
 * MingCeData.CreateSQL builds for the template name. It then walks the rows in order, starting a
 * new sheet whenever the value at column OutputColumns changes. Each finished sheet is styled by
 * MingCeStyle.formate and named from shortunitname, and naming failures are collected into
 * errMessage. When isMShow is "True", GetSingleSheet folds all group sheets into one before the
 * save.
 */
using System;
using System.Web;
using SolraDex.Report.Data;
using Aspose.Cells;
using System.Collections;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using NVelocity.Context;
using System.Data;
using SolraDex.ezWeb;

namespace SolraDex.Report.Web.Controller
{
    /// <summary>
    /// 功能：分单位找人
    /// </summary>
    class GuiKouFormateMCAction : SolraDex.ezWeb.Controller.Action
    {
        public override SolraDex.ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            // Missing rights parameters become empty strings, not null.
            string userRight = HttpUtility.HtmlDecode(request["userRight"] ?? "");
            string unitRight = HttpUtility.HtmlDecode(request["unitRight"] ?? "");

            // GuiKou is split with no null check, so the request must carry it.
            string CondStr = request["GuiKou"];
            char[] cond = { ',' };
            string[] Cs = CondStr.Split(cond);
            // Each piece is quoted and the whole list is put in parentheses, and empty pieces are
            // kept: "a,b" gives ('a','b') and "a,,b" gives ('a','','b').
            CondStr = "(";
            for (int i = 0; i < Cs.GetLength(0); i++)
            {
                if (i == 0)
                    CondStr = CondStr + "'" + Cs[i] + "'";
                else
                    CondStr = CondStr + ",'" + Cs[i] + "'";
            }
            CondStr = CondStr + ")";


            ArrayList noList = new ArrayList();

            // These four parameters are read through ToString() and must be present in the
            // request.
            string template = request["template"].ToString();
            string gbjb03 = request["gbjb03"].ToString();
            string mctreetype = request["mctreetype"].ToString();
            string nodetype = request["clicknode"].ToString();
            // Only the exact text "True" triggers the single-sheet merge further down.
            string IsMShow = request["isMShow"] ?? "";
            string[] tmpStr = gbjb03.Split(new char[] { ',' });
            string p_GuiKou = "";

            // Unlike CondStr, empty pieces are skipped and no parentheses are added: gbjb03
            // "x,,y," yields 'x','y'.
            for (int i = 0; i < tmpStr.Length; i++)
            {
                if (tmpStr[i] != "")
                {
                    if (p_GuiKou == "")
                    {

                        p_GuiKou = "'" + tmpStr[i] + "'";
                    }
                    else
                    {
                        p_GuiKou = p_GuiKou + ",'" + tmpStr[i] + "'";
                    }

                }
            }

            // GUID name for the working copy of the template. The workbook is saved later under a
            // second GUID, and this copy is then deleted.
            string tmpStr1 = System.Guid.NewGuid() + "";

            //找出相应模板文件
            string fileName = SolraDex.ezWeb.Constant.AppPath
                + "modules\\report\\doc\\temp\\" + tmpStr1 + ".xls";
            string tempName = ezWeb.Constant.AppPath + ReportConstant.TEMPLATE_MC_Path + template + ".xls";
            // The template is looked up first under TEMPLATE_MC_Path, then directly under
            // modules\report.
            if (!System.IO.File.Exists(tempName))
            {
                tempName = ezWeb.Constant.AppPath + @"modules\report\" + template + ".xls";
            }
            if (!System.IO.File.Exists(tempName))
            {
                // The error message names the first location tried, not the fallback.
                tempName = SolraDex.ezWeb.Constant.AppPath + ReportConstant.TEMPLATE_MC_Path + template + ".xls";
                throw new System.Exception("找不到模板文件" + tempName);
            }

            System.IO.File.Copy(tempName, fileName);

            //取得名册单的生成信息
            string SqlWhere = "";
            string SqlOrder = "";
            string SqlInto = "";
            int OutputColumns;
            string ColumnsWidth;
            string ColumnsPlace;
            string wheresql;
            //model name
           
            string mbmc = template;
            // CreateSQL supplies the query, the count of visible output columns, and the width and
            // placement strings that MingCeStyle.formate uses.
            SolraDex.Report.Data.out_SQLInfo infOut = SolraDex.Report.Web.Controller.MingCeData.CreateSQL(mbmc);
            SqlWhere = infOut.strSQL;
            OutputColumns = infOut.OutputColumns;
            ColumnsWidth = infOut.ColumnsWidth;
            ColumnsPlace = infOut.ColumnsPlace;
            wheresql = infOut.WhereSql;

            //将SQL语句分割为有ORDER条件的和无ORDER条件两部分（主要是为了 SELECT INTO 功能）
            int Wherestart = SqlWhere.IndexOf("Order by");


            if (Wherestart > 0)
            {
                SqlOrder = SqlWhere.Substring(0, Wherestart);
                SqlInto = SqlWhere.Substring(Wherestart);
            }
            else
            {
                SqlOrder = SqlWhere;
            }

            // Both parts are joined back in their original order, so the query that runs is the
            // generated text unchanged.
            string StrSql = SqlOrder + SqlInto;
            DataTable dt_Hz = SolraDex.Report.Data.DataSource.ExecuteQuery(StrSql);

            Aspose.Cells.License xllicense = new Aspose.Cells.License();

    // The license is taken from bin first, then from modules\report\bin. If neither file exists,
    // no license is set.
    if(System.IO.File.Exists(SolraDex.ezWeb.Constant.AppPath+@"\bin\cellLic.lic"))
    xllicense.SetLicense(SolraDex.ezWeb.Constant.AppPath+@"\bin\cellLic.lic"); 
                else if(System.IO.File.Exists(SolraDex.ezWeb.Constant.AppPath+@"\modules\report\bin\cellLic.lic"))
                    xllicense.SetLicense(SolraDex.ezWeb.Constant.AppPath+@"\modules\report\\bin\cellLic.lic"); 


            Workbook wk = new Workbook();
            wk.Open(fileName);
            string session = "";
            string gbmc = "";

            bool flag = true;
            int index1 = 0;
            int k;
            // line is the directory row for the next entry, starting at row 2 below the title in
            // row 0. index is the worksheet index of the current data sheet.
            int line = 2;
            int index = 1;
            
            // The added sheet is at index 1 only when the template holds a single sheet, and
            // BuildML formats index 1 as the directory.
            wk.Worksheets.Add();
            this.BuildML(wk);
            Worksheet wkst = wk.Worksheets[1];


            Cells cellstmp = wkst.Cells;
            int s = 1;


            string firstUnitName = "空单位";
            string tableTitle = "";
            int UnitId = 0;
            // The first data sheet is added at index 2, after the template sheet and the
            // directory.
            index = index + 1;
            wk.Worksheets.Add();
            Worksheet wkst1 = wk.Worksheets[index];

            // 处理sheet名称重复问题
            string tempName_2 = "";

            Cells gcells = wkst1.Cells;
            string tmpStr2 = "";


            // Rows must arrive grouped by the group column. A group that reappears after another
            // one gets a second sheet and a second directory line.
            foreach (DataRow dr in dt_Hz.Rows)
            {
                // The value at position OutputColumns is the group name. That column and every
                // later one are hidden on the data sheets.
                gbmc = dr[OutputColumns].ToString();
                UnitId++;
                // flag is true on the first row, so no directory entry or sheet switch happens
                // before any row has been imported.
                if (session != gbmc && !flag)
                {
                    firstUnitName = "空单位";
                    // An empty group name is listed in the directory as "空单位".
                    if (session != "") firstUnitName = session;

                    cellstmp[line, s].PutValue(firstUnitName);
                    cellstmp.Rows[line].Style.IsTextWrapped = true;
                    cellstmp.Columns[byte.Parse("1")].Style.IsTextWrapped = true;
                    cellstmp.Columns[byte.Parse("2")].Style.IsTextWrapped = true;
                    wkst.AutoFitRow(line);//行高
                    wkst.AutoFitColumn(1);//列宽
                    // Columns s+1 to s+7 of the directory row are merged and filled with dots as a
                    // leader after the name.
                    cellstmp.Merge(line, s + 1, 1, 7);
                    cellstmp[line, s + 1].PutValue(".............................................................");
                    cellstmp.SetColumnWidth(1, 20d);
                    // tempName_2 still holds the previous row's shortunitname, which is the name
                    // the finished sheet is about to receive.
                    wkst.Hyperlinks.Add(line, s, 1, 1, tempName_2 + "!A1");

                    session = gbmc;
                    index1 = 0;
                    gcells = wkst1.Cells;
                    // The finished sheet is formatted with its own last data row and sheet index.
                    // Then the group column and any extra query columns are hidden.
                    MingCeStyle.formate(gcells.MaxDataRow, OutputColumns, wk, index, ColumnsWidth, ColumnsPlace);

                    for (k = OutputColumns; k <= int.Parse(gcells.MaxColumn.ToString()); k++)
                    {
                        gcells.HideColumn(byte.Parse(k.ToString()));
                    }
                    for (k = 0; k < gcells.MaxDataRow; k++)
                    {
                        gcells.Rows[k].Style.IsTextWrapped = true;
                    }

                    // The sheet is renamed only when the previous shortunitname differs from the
                    // current row's. Otherwise it keeps the name Aspose gave it.
                    if (tempName_2 != dr["shortunitname"] + "")
                    {
                        try 
                    {
                        wkst1.Name = tempName_2;
                    }
                    catch(System.Exception ex)
                    {
                        // If the name is rejected, the group name plus UnitId (the 1-based count
                        // of rows read so far) is tried instead, e.g. group "X" on the fifth row
                        // gives "X5". The first exception's message is appended to errMessage.
                        tempName_2 = tableTitle;
                        try { wkst1.Name = tempName_2 +UnitId.ToString(); }
                        catch (System.Exception) { }   // the sheet keeps its default name
                            tmpStr2 += ex.Message;
                    }                   
                    }

                    // A fresh sheet is appended for the new group, and the directory moves to its
                    // next row.
                    wk.Worksheets.Add();
                    index = index + 1;
                    line = line + 1;
                    wkst1 = wk.Worksheets[index];

                }



                // index1 is reset at each group break, so every group's rows start at row 0 of its
                // own sheet.
                wkst1.Cells.ImportDataRow(dr, index1, 0);
                tempName_2 = dr["shortunitname"] + "";
                tableTitle = gbmc;
                index1 = index1 + 1;

                // The last row never triggers a group break, so the current sheet is named here.
                // The fallback suffix is index1, the number of rows on this sheet.
                if (UnitId == dt_Hz.Rows.Count)
                {
                    try
                    {
                        wkst1.Name = tempName_2;
                    }
                    catch(System.Exception ex)
                    {
                        tempName_2 = tableTitle;
                        try { wkst1.Name = tempName_2 + index1.ToString(); }
                        catch (System.Exception) { }   // the sheet keeps its default name
                        tmpStr2 += ex.Message;
                    }
                }

                // The first row seeds session with its group, so the break check compares against
                // a real group from the second row on.
                if (flag)
                {
                    session = gbmc;
                    flag = false;
                    tempName_2 = dr["shortunitname"] + "";
                }
            }

            // The last group's sheet is formatted after the loop. Here the trailing columns are
            // also styled before being hidden.
            gcells = wkst1.Cells;
            MingCeStyle.formate(gcells.MaxDataRow, OutputColumns, wk, index, ColumnsWidth, ColumnsPlace);
            for (k = OutputColumns; k <= int.Parse(gcells.MaxColumn.ToString()); k++)
            {
                gcells.Columns[byte.Parse(k.ToString())].Style.IsTextWrapped = true;
                gcells.Columns[byte.Parse(k.ToString())].Style.ShrinkToFit = true;
                gcells.Columns[byte.Parse(k.ToString())].Style.Font.Size = 10;
                gcells.Columns[byte.Parse(k.ToString())].Style.VerticalAlignment = TextAlignmentType.Top;
                gcells.Columns[byte.Parse(k.ToString())].Style.HorizontalAlignment = TextAlignmentType.Left;
                gcells.HideColumn(byte.Parse(k.ToString()));
            }

            for (k = 0; k < gcells.MaxDataRow; k++)
            {
                gcells.Rows[k].Style.IsTextWrapped = true;
            }

            // With no rows at all, session stays empty, so the only directory entry is "空单位",
            // linking to "!A1".
            if (session != "") firstUnitName = session;
            cellstmp[line, s].PutValue(firstUnitName);
            wkst.Hyperlinks.Add(line, s, 1, 1, tempName_2 + "!A1");
            cellstmp.Rows[line].Style.IsTextWrapped = true;
            cellstmp.Columns[byte.Parse("1")].Style.IsTextWrapped = true;

            wkst.AutoFitRow(line);//行高            
            wkst.AutoFitColumn(1);//列宽
            cellstmp.Merge(line, s + 1, 1, 7);
            cellstmp[line, s + 1].PutValue(".............................................................");
            cellstmp.SetColumnWidth(1, 20d);

            line = line + 1;
            // This removes the template's own sheet, which leaves the directory first.
            wk.Worksheets.RemoveAt(0);
            if (IsMShow == "True")
            {
                GetSingleSheet(ref wk);
            }
            //Data excel information
            string str1 = fileName;
            tmpStr1 = System.Guid.NewGuid() + "";
            fileName = SolraDex.ezWeb.Constant.AppPath +
                "modules\\report\\doc\\temp\\" + tmpStr1 + ".xls";
            wk.Save(fileName);
            // The ReadOnly attribute is cleared first because File.Delete refuses read-only files.
            if (System.IO.File.Exists(str1))
            {
                System.IO.FileInfo tempInfo = new System.IO.FileInfo(str1);
                if (!(tempInfo.Attributes.ToString().IndexOf("ReadOnly") == -1))
                    tempInfo.Attributes = System.IO.FileAttributes.Normal;
                System.IO.File.Delete(str1);
            }
            // guid is the second GUID, the name of the saved result. errMessage concatenates every
            // rejected sheet name message and is empty when all names were accepted.
            form.Ctx.Put("guid", tmpStr1);
            form.Ctx.Put("file", fileName);
            form.Ctx.Put("errMessage", tmpStr2);
            return mapping.FindForward("success");
        }

        /// <summary>
        /// Copies every data sheet into the first data sheet (index 1, just after the directory)
        /// below a bold header row per sheet. It then deletes every other sheet, the directory
        /// included, and leaves one sheet named "名册列表".
        /// </summary>
        private void GetSingleSheet(ref Aspose.Cells.Workbook wk)
        {
            // A random 12-character name marks the combined sheet so the removal loop can
            // recognise it.
            string strSource = System.Guid.NewGuid().ToString().Substring(0, 12);
            if (wk.Worksheets.Count > 0)
            {
                Worksheet first = wk.Worksheets[1];
                Cells fc = first.Cells;
                // The last row entry is dropped, and a blank row is inserted at the top to take
                // the title.
                fc.Rows.RemoveAt(fc.Rows.Count - 1);
                fc.InsertRow(0);
                string name = first.Name;
                // If section 0 of the page header contains the sheet name, the title is the header
                // text from that name onward: header "Roster UnitA list" with name "UnitA" gives
                // "UnitA list". Otherwise the sheet name alone is used.
                string header = first.PageSetup.GetHeader(0);
                if (header.Contains(name))
                {
                    header = header.Substring(header.IndexOf(name));
                }
                else
                {
                    header = name;
                }
                fc[0, 0].PutValue(header);
                fc[0, 0].Style.Font.IsBold = true;
                // Starting one past Rows.Count leaves an empty row before the first appended
                // block.
                int row = first.Cells.Rows.Count + 1;
                int column = first.Cells.Columns.Count;
                first.Name = strSource;
                fc.SetRowHeight(0, 20);
                fc.Merge(0, 0, 1, column);
                if (wk.Worksheets.Count >= 2)
                {
                    // The loop starts at 2 because index 0 is the directory and index 1 is the
                    // target sheet.
                    for (int i = 2; i < wk.Worksheets.Count; i++)
                    {
                        Worksheet wkst = wk.Worksheets[i];
                        name = wkst.Name;
                        header = wkst.PageSetup.GetHeader(0);
                        if (header.Contains(name))
                        {
                            header = header.Substring(header.IndexOf(name));
                        }
                        else
                        {
                            header = name;
                        }
                        Cells vc = wkst.Cells;

                        // Each block's title is merged across the source sheet's column count, and
                        // the source rows are copied directly beneath it.
                        fc[row, 0].PutValue(header);
                        fc[row, 0].Style.Font.IsBold = true;
                        fc[row, 0].Style.Font.Size = 12;
                        fc[row, 0].Style.HorizontalAlignment = TextAlignmentType.Left;
                        fc.SetRowHeight(row, 20);
                        fc.Merge(row, 0, 1, vc.Columns.Count);
                        row++;
                        int vr = vc.Rows.Count;
                        for (int j = 0; j < vr; j++)
                        {
                            fc.CopyRow(vc, j, row);
                            row++;
                        }
                    }
                }
                // Index 0 is removed unless it is the combined sheet, in which case index 1 is
                // removed. This ends with the combined sheet alone.
                while (wk.Worksheets.Count > 1)
                {
                    if (wk.Worksheets[0].Name != strSource)
                    {
                        wk.Worksheets.RemoveAt(0);
                    }
                    else
                    {
                        wk.Worksheets.RemoveAt(1);
                    }
                }
                wk.Worksheets[0].Name = "名册列表";
                // The per-sheet page header and repeated print titles are cleared on the combined
                // sheet.
                wk.Worksheets[0].PageSetup.SetHeader(0, "");
                wk.Worksheets[0].PageSetup.PrintTitleRows = "";


            }
        }

        /// <summary>
        /// 建立目录
        /// </summary>
        /// <param name="workbook"></param>
        private void BuildML(Workbook workbook)
        {
            // Turns sheet 1 into the directory: the title is merged over columns 5–6 of row 0, the
            // sheet is renamed, and printing is set to landscape A4.
            Worksheet wks = workbook.Worksheets[1];
            Cells cells = wks.Cells;
            int left = 1;
            cells.Merge(0, 4 + left, 1, 2);
            cells[0, 4 + left].PutValue("目   录");
            cells[0, 4 + left].Style.HorizontalAlignment = TextAlignmentType.Center;
            wks.Name = "目录";

            PageSetup ps = workbook.Worksheets[1].PageSetup;

            ps.Orientation = PageOrientationType.Landscape;
            ps.PaperSize = PaperSizeType.PaperA4;
        }



        private string GetPersons(string GuiKou, string personRight)
        {
            // An empty GuiKou returns an empty string without querying. Otherwise GuiKou must
            // already be a parenthesised quoted list in the form CondStr produces.
            if (GuiKou == "")
            {
                return "";
            }
            else
            {
                // B00 values are taken from B01_JB02_R for the given dmcod list, filtered on
                // b01.b0127 as written.
                string DataSql = "select B01_JB02_R.B00 from B01_JB02_R  left join B01 on B01.B00=B01_JB02_R.B00  where B01_JB02_R.dmcod in  " + GuiKou + " and b01.b0127='105'";
                DataTable PersonData = DataSource.ExecuteQuery(DataSql);      //得到的b01的数据集
                // The B00 values become a list such as ('x','y') for the next query's IN clause.
                string temppersonstr = "(";
                for (int i = 0; i < PersonData.Rows.Count; i++)
                {
                    if (i == 0)
                        temppersonstr += "'" + PersonData.Rows[i][0] + "'";
                    else
                        temppersonstr += ",'" + PersonData.Rows[i][0] + "'";
                }
                temppersonstr += ")";



                // A02.A00 values are fetched for the A0201b codes in that list.
                string PeopleDataSql = "select A02.A00 from A02 LEFT JOIN  ZB02  on A02.A0201b=ZB02.Dmcod   WHERE ZB02.DmCod in " + temppersonstr;
                DataTable dt = DataSource.ExecuteQuery(PeopleDataSql);



                string queryPerson = "";
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (i == 0)
                        queryPerson = queryPerson + dt.Rows[i][0];
                    else
                        queryPerson = queryPerson + "," + dt.Rows[i][0];
                }
                // Values p1 and p2 give "p1,p2", then "p1','p2", then "('p1','p2') ".
                queryPerson = queryPerson.Replace(",", "','");
                queryPerson = "('" + queryPerson + "') ";
                queryPerson = queryPerson.Replace("''", "'");

                return queryPerson;
            }
        }
    }
}
