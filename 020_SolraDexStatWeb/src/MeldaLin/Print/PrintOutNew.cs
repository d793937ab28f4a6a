/*
 * Builds the batch print preview for one unit's reports. In group mode it collects the group's
 * Tids in template order and saves a blank Aspose.Cells workbook under a new GUID name for the
 * page to open. For the "xmldata" forward it assembles an XML workbook string: one or more
 * worksheets per template, holding header notes, numeric data cells mapped from relative to
 * absolute positions, and comment text split across columns. It also records which templates have
 * comment rows beyond their area. Cover files are checked for catalog and group, and the cover
 * position list is always put into the context. The forward follows the "forward" parameter.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;

using NVelocity;
using NVelocity.App;
using NVelocity.Context;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

using SolraDex.Stat.Web.DingZhi.Cover;
using SolraDex.Stat.Web.Util;

using Aspose.Cells;

namespace SolraDex.Stat.Web.MeldaLin.Print
{
    /// <summary>
    /// 批量数据打印预览
    /// </summary>
    class PrintOutNew : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Missing "forward" becomes "", which picks the "success" forward at the end.
            string forward = request["forward"] ?? "";


            try
            {
                // Upper-cased here so the later Contains check on an upper-cased Tid ignores case.
                string TidsHasZhiBiao = WebUtil.GetWebPara(request, form, "TidsHasZhiBiao").ToUpper(); //制度中含指标报表的TID列表
                // A missing parameter makes ToString throw. That skips the rest of the try,
                // including the xmlDoc that the "xmldata" view expects.
                string theKong = request["theKong"].ToString();
                string theCover = request["theCover"].ToString();
                string theZhiBiao = request["theZhiBiao"].ToString();
                string theUid = request["theUid"].ToString();
                string theGid = request["theGid"].ToString();
                string theCid = request["theCid"].ToString();
                string theTid = request["theTid"].ToString();
                string theType = request["theType"].ToString();
                string flag = request["flag"].ToString();
                form.Ctx.Put("pCid", theCid);
                form.Ctx.Put("theKong", theKong);
                form.Ctx.Put("theCover", theCover);
                form.Ctx.Put("theZhiBiao", theZhiBiao);
                form.Ctx.Put("theUid", theUid);
                form.Ctx.Put("theGid", theGid);
                form.Ctx.Put("theCid", theCid);
                form.Ctx.Put("theTid", theTid);
                form.Ctx.Put("theType", theType);
                form.Ctx.Put("flag", flag);

                string pathsStr = "";
                string sql = "";
                if (theType == "G")
                {
                    // orderid is the leading number of cmpodr before any '-' (for example "3-2"
                    // gives 3), and orderid2 is the full text. Templates therefore sort
                    // numerically by that number first.
                    sql = "select utr.Tid,convert(int,(case charindex('-',t.cmpodr) when  0 then t.cmpodr else left(t.cmpodr,charindex('-',t.cmpodr)-1) end)) as orderid,t.cmpodr as orderid2 from dbo.Stat_RptUnitRptRelate utr inner join Stat_RptTemplates t on t.tid=utr.tid where utr.uid='{0}' and utr.cid='{1}' and utr.gid='{2}' order by orderid,orderid2";
                    sql = string.Format(sql, SqlText(theUid), SqlText(theCid), SqlText(theGid));
                    DataTable dt = DataSource.ExecuteQuery(sql);
                    // string.Concat turns a null or DBNull Tid into "", so every row keeps its
                    // slot in the '|' list.
                    pathsStr = string.Join("|", dt.Rows.Cast<DataRow>().Select(r => string.Concat(r["Tid"])).ToArray());
                    string openXls = "";
                    if (dt.Rows.Count > 0)
                    {
                        //创建打开的excel
                        openXls = Guid.NewGuid().ToString();
                        Workbook wb = new Workbook();
                        string openExcelPath = Constant.AppPath + "modules\\stat\\doc\\temp";

                        //设置Excel组件许可证文件
                        Aspose.Cells.License license = new Aspose.Cells.License();
                        // The license is applied only when the file exists, and before Save, so a
                        // licensed workbook is what gets written.
                        if (System.IO.File.Exists(SolraDex.ezWeb.Constant.AppPath + "\\modules\\Stat\\bin\\Aspose.Total.Product.Family.lic")) 
                            license.SetLicense(SolraDex.ezWeb.Constant.AppPath + "\\modules\\Stat\\bin\\Aspose.Total.Product.Family.lic");
                        wb.Save(openExcelPath + "\\open\\" + openXls + ".xls");
                        form.Ctx.Put("openXls", openXls);
                    }
                }
                else
                {
                    pathsStr = theTid;
                }
                form.Ctx.Put("pathsStr", pathsStr);

                //取封面路径
                string coverPath = Constant.AppPath + "modules\\Stat\\doc\\CoverTemp\\" + theCid + ".cll";
                dlgCoverAction.keepCellFileExist(coverPath, theCid);
                //取组号封面ID
                string gidStr = Constant.AppPath + "modules\\Stat\\doc\\CoverTemp\\" + theGid + ".cll";
                dlgCoverAction.keepCellFileExist(gidStr, theGid);

                //返回Xml数据
                if (forward == "xmldata")
                {
                    string mcOutStr = "";
                    string xmlDoc = "<Workbook>";
                    // Worksheets are built only for "noKong". Any other value returns just
                    // "<Workbook></Workbook>".
                    if (theKong == "noKong")
                    {
                        if (theCover == "hasCover")
                        {
                            // With a cover, an empty first worksheet is emitted ahead of the
                            // report sheets.
                            xmlDoc += "<Worksheet><Table></Table></Worksheet>";
                        }

                        string repTemplatesList = SqlText(pathsStr);
                        // A single Replace already changes every '|', so the loop body runs at
                        // most once. For example, "a|b" becomes "'a','b'" after the wrapping
                        // quotes are added.
                        while (repTemplatesList.IndexOf('|') > -1)
                        {
                            repTemplatesList = repTemplatesList.Replace("|", "','");
                        }
                        repTemplatesList = "'" + repTemplatesList + "'";
                        sql = @"
                        SELECT DISTINCT 
                        b.Gid,
                        a.Tid,
                        b.name,
                        a.RelRid AS relrid,
                        a.RowId AS rowid,
                        a.ColId AS colid,
                        dbo.Get_stat_RptDataValue(a.Val,a.v_Type) AS val,
                        b.cmpodr 
                        FROM [Stat_RptData{0}] a 
                        INNER JOIN Stat_RptTemplates b ON a.Tid=b.Tid 
                        WHERE a.uid='{1}' AND a.Tid IN ({2}) 
                        ORDER BY b.cmpodr,a.relrid,a.rowid,a.colid";
                        // The data table name is built from the catalog id inside brackets, so
                        // SqlName doubles any ']'. All data for every template is read once here
                        // and filtered per template in memory below.
                        sql = string.Format(sql, SqlName(theCid), SqlText(theUid), repTemplatesList);
                        DataTable dtData = DataSource.ExecuteQuery(sql);
                        string[] TIDS = pathsStr.Split('|');

                        // Each template adds its worksheets to xmlDoc in pathsStr order, which is
                        // the order the view receives them in.
                        for (int i = 0; i < TIDS.Length; i++)
                        {
                            string singleWorksheet = "";

                            string repTemplates = TIDS[i] ?? "";
                            // Ordering by ShId keeps one sheet's areas together, which the
                            // sheet-switch detection below relies on. RelRid DESC puts the 2xx
                            // comment areas before the data areas of the same sheet.
                            sql = "SELECT * FROM Stat_RptAreaDfn WHERE Tid='{0}' ORDER BY ShId,RelRid DESC,AbsRow,AbsCol";
                            sql = string.Format(sql, SqlText(repTemplates));
                            DataTable dtArea = DataSource.ExecuteQuery(sql);

                            string extendCell = "";

                            //单位名称
                            string filter = "tid='" + repTemplates + "' and relrid='101'";
                            int filterLength = dtArea.Select(filter).Length;
                            if (filterLength > 0)
                            {
                                int AbsRow = Convert.ToInt32(dtArea.Select(filter)[0]["AbsRow"]);
                                int AbsCol = Convert.ToInt32(dtArea.Select(filter)[0]["AbsCol"]);
                                sql = "SELECT RptName FROM Stat_RptUnits WHERE Uid='{0}'";
                                sql = string.Format(sql, SqlText(theUid));
                                // string.Concat turns a missing unit or a DBNull name into "",
                                // leaving just the label.
                                string title = string.Concat(DataSource.ExecuteScalar(sql));
                                title = "填报单位：" + title;
                                extendCell += "<Row Index='" + AbsRow + "'><Cell Index='" + AbsCol + "'><Data Type='String'>" + title + "</Data></Cell></Row>";
                            }

                            //数据起止时间
                            string starttime = "";
                            string endtime = "";
                            // The period comes from the session's "CurrentPid". When it is absent,
                            // string.Concat gives "" and the query finds no period, so both times
                            // stay empty.
                            string pid = string.Concat((HttpContext.Current.Session["CurrentPid"]));
                            // Dates are rendered as year, month and day followed by 年, 月 and 日,
                            // with no zero padding.
                            sql = @"
                            SELECT 
                            CONVERT(NVARCHAR(10),YEAR(StartTime))+'年'+CONVERT(NVARCHAR(10),MONTH(StartTime))+'月'+CONVERT(NVARCHAR(10),DAY(StartTime))+'日' AS starttime,
                            CONVERT(NVARCHAR(10),YEAR(EndTime))+'年'+CONVERT(NVARCHAR(10),MONTH(EndTime))+'月'+CONVERT(NVARCHAR(10),DAY(EndTime))+'日' AS endtime 
                            FROM dbo.Stat_RptPeriodsCatalog_R 
                            WHERE Cid='{0}' AND Pid='{1}'";
                            sql = string.Format(sql, SqlText(theCid), SqlText(pid));
                            DataTable dtTime = DataSource.ExecuteQuery(sql);
                            if (dtTime.Rows.Count > 0)
                            {
                                starttime = string.Concat(dtTime.Rows[0]["starttime"]);
                                endtime = string.Concat(dtTime.Rows[0]["endtime"]);
                            }

                            filter = "tid='" + repTemplates + "' and relrid='102'";
                            filterLength = dtArea.Select(filter).Length;
                            if (filterLength > 0)
                            {
                                int AbsRow = Convert.ToInt32(dtArea.Select(filter)[0]["AbsRow"]);
                                int AbsCol = Convert.ToInt32(dtArea.Select(filter)[0]["AbsCol"]);
                                // relrid 102 gets "start to end" period text, and relrid 103 below
                                // gets the end time alone.
                                string title = "数字起止时间：" + starttime + "至" + endtime;
                                extendCell += "<Row Index='" + AbsRow + "'><Cell Index='" + AbsCol + "'><Data Type='String'>" + title + "</Data></Cell></Row>";
                            }

                            filter = "tid='" + repTemplates + "' and relrid='103'";
                            filterLength = dtArea.Select(filter).Length;
                            if (filterLength > 0)
                            {
                                int AbsRow = Convert.ToInt32(dtArea.Select(filter)[0]["AbsRow"]);
                                int AbsCol = Convert.ToInt32(dtArea.Select(filter)[0]["AbsCol"]);
                                string title = "数字截止时间：" + endtime;
                                extendCell += "<Row Index='" + AbsRow + "'><Cell Index='" + AbsCol + "'><Data Type='String'>" + title + "</Data></Cell></Row>";
                            }

                            filter = "tid='" + repTemplates + "' and relrid='104'";
                            filterLength = dtArea.Select(filter).Length;
                            if (filterLength > 0)
                            {
                                int AbsRow = Convert.ToInt32(dtArea.Select(filter)[0]["AbsRow"]);
                                int AbsCol = Convert.ToInt32(dtArea.Select(filter)[0]["AbsCol"]);

                                // relrid 104 shows the check state read from the catalog's own
                                // Stat_RptCheckState table. A missing row gives "" and so the
                                // "check not yet run" text.
                                sql = "Select state from [Stat_RptCheckState{0}]  where Uid='{1}' and Tid='{2}'";
                                sql = string.Format(sql, SqlName(theCid), SqlText(theUid), SqlText(repTemplates));
                                string checkState = string.Concat(DataSource.ExecuteScalar(sql));
                                string title = "尚未执行校核";
                                if (checkState == "0")
                                {
                                    title = "未通过校核";
                                }
                                else if (checkState == "1")
                                {
                                    title = "仅通过表内校核";
                                }
                                else if (checkState == "2")
                                {
                                    title = "仅通过表间校核";
                                }
                                else if (checkState == "3")
                                {
                                    // State "3" clears the text, and the title != "" test then
                                    // writes no cell at all.
                                    title = "";
                                }

                                if (title != "")
                                {
                                    extendCell += "<Row Index='" + AbsRow + "'><Cell Index='" + AbsCol + "'><Data Type='String'>" + title + "</Data></Cell></Row>";
                                }
                            }

                            // 99 is a sentinel for "no worksheet opened yet" and "no sheet seen
                            // yet". This assumes no real ShId equals 99.
                            int preWorksheetId = 99;
                            int preShId = 99;
                            int count = 0;
                            for (int j = 0; j < dtArea.Rows.Count; j++)
                            {
                                int currentWorksheetId = Convert.ToInt32(dtArea.Rows[j]["shid"]);
                                string relrid = string.Concat(dtArea.Rows[j]["relrid"]);
                                int currRelRow = Convert.ToInt32(dtArea.Rows[j]["RelRow"]);
                                int currRelCol = Convert.ToInt32(dtArea.Rows[j]["RelCol"]);
                                int currAbsRow = Convert.ToInt32(dtArea.Rows[j]["AbsRow"]);
                                int currAbsCol = Convert.ToInt32(dtArea.Rows[j]["AbsCol"]);
                                // matchRow and matchCol are the last relative row and column the
                                // area covers. For example, RelRow 3 with RowNum 5 covers rows 3
                                // to 7.
                                int matchRow = currRelRow + Convert.ToInt32(dtArea.Rows[j]["RowNum"]) - 1;
                                int matchCol = currRelCol + Convert.ToInt32(dtArea.Rows[j]["ColNum"]) - 1;



                                // count tallies the distinct sheets among all area rows, whether
                                // or not they have data. It sizes the empty-sheet fallback below.
                                if (preShId != currentWorksheetId)
                                {
                                    count++;
                                    preShId = currentWorksheetId;
                                }

                                //Data
                                filter = "tid='" + repTemplates + "' AND relrid='" + relrid + "' AND relrid < 200 ";
                                DataRow[] dr = dtData.Select(filter);
                                int length = dr.Length;
                                if (length > 0)
                                {

                                    // A worksheet is opened only when an area with data reaches a
                                    // new ShId. The first one carries the extendCell header rows,
                                    // and later ones close the previous sheet first. Sheets whose
                                    // areas have no data get no worksheet in this path.
                                    if (preWorksheetId != currentWorksheetId)
                                    {
                                        if (preWorksheetId == 99)
                                        {
                                            singleWorksheet += "<Worksheet><Table>" + extendCell;
                                        }
                                        else
                                        {
                                            singleWorksheet += "</Table></Worksheet><Worksheet><Table>";
                                        }
                                        preWorksheetId = currentWorksheetId;
                                    }

                                    // 0 means no Row element is open yet; this assumes data row
                                    // ids start at 1. A new Row is started whenever rowid changes,
                                    // so the cells depend on arriving grouped by rowid, as the
                                    // query sorts them.
                                    int preRowId = 0;
                                    for (int k = 0; k < length; k++)
                                    {
                                        int rowId = Convert.ToInt32(dr[k]["rowid"]);
                                        int colId = Convert.ToInt32(dr[k]["colid"]);
                                        string val = Convert.ToString(dr[k]["val"]);

                                        // Only data inside the area's relative rectangle is
                                        // written.
                                        if (rowId >= currRelRow && rowId <= matchRow && colId >= currRelCol && colId <= matchCol)
                                        {
                                            // Relative positions are shifted onto the sheet. For
                                            // example, RelRow 1, AbsRow 6 and rowid 3 land on
                                            // sheet row 8.
                                            int tmpRowId = rowId - currRelRow + currAbsRow;
                                            int tmpColId = colId - currRelCol + currAbsCol;

                                            if (preRowId != rowId)
                                            {
                                                if (preRowId == 0)
                                                {
                                                    singleWorksheet += "<Row Index='" + tmpRowId + "'>";
                                                }
                                                else
                                                {
                                                    singleWorksheet += "</Row><Row Index='" + tmpRowId + "'>";
                                                }
                                                preRowId = rowId;
                                            }

                                            singleWorksheet += "<Cell Index='" + tmpColId + "'><Data Type='Number'>" + val + "</Data></Cell>";


                                        }
                                    }

                                    // Closes the last open Row, if any cell was written.
                                    if (preRowId != 0)
                                    {
                                        singleWorksheet += "</Row>";
                                    }
                                }
                                else if (relrid == "201")
                                {
                                    //Note（文本批注）
                                    sql = @"
                                    SELECT 
                                    Uid AS Uid,
                                    Tid AS Tid,
                                    RelRid AS RelRid ,
                                    RowId AS RowId,
                                    REPLACE(Comment,CHAR(10),';') AS Comment  
                                    FROM [Stat_RptComment{0}]
                                    WHERE uid='{1}' AND tid='{2}'";
                                    // Comments come from the catalog's Stat_RptComment table for
                                    // this unit and template. Line breaks were already turned into
                                    // ';' by the query.
                                    sql = string.Format(sql, SqlName(theCid), SqlText(theUid), SqlText(repTemplates));
                                    DataTable dtComment = DataSource.ExecuteQuery(sql);
                                    if (dtComment != null)
                                    {

                                        // A comment area opens or switches worksheets by the same
                                        // rule as data areas, with the header rows going only into
                                        // the first worksheet.
                                        if (preWorksheetId != currentWorksheetId)
                                        {
                                            if (preWorksheetId == 99)
                                            {
                                                singleWorksheet += "<Worksheet><Table>" + extendCell;
                                            }
                                            else
                                            {
                                                singleWorksheet += "</Table></Worksheet><Worksheet><Table>";
                                            }
                                            preWorksheetId = currentWorksheetId;
                                        }

                                        int preRowId = 0;
                                        int comRowCount = 0;
                                        for (int c = 0; c < dtComment.Rows.Count; c++)
                                        {
                                            int rowId = Convert.ToInt32(dtComment.Rows[c]["RowId"]);
                                            string val = Convert.ToString(dtComment.Rows[c]["Comment"]);
                                            // Each ';'-separated piece goes into the next column
                                            // from 1. For example, "a;b" fills relative columns 1
                                            // and 2, and only columns within the area's width are
                                            // written.
                                            string[] vals = val.Split(';');
                                            for (int v = 0; v < vals.Length; v++)
                                            {
                                                int colId = v + 1;
                                                // There is no upper row bound here, so comment rows
                                                // below the area are still written, shifted like the
                                                // rest.
                                                if (rowId >= currRelRow && colId >= currRelCol && colId <= matchCol)
                                                {
                                                    int tmpRowId = rowId - currRelRow + currAbsRow;
                                                    int tmpColId = colId - currRelCol + currAbsCol;

                                                    if (preRowId != rowId)
                                                    {
                                                        if (preRowId == 0)
                                                        {
                                                            singleWorksheet += "<Row Index='" + tmpRowId + "'>";
                                                        }
                                                        else
                                                        {
                                                            singleWorksheet += "</Row><Row Index='" + tmpRowId + "'>";
                                                        }
                                                        preRowId = rowId;
                                                    }

                                                    // The comment text is escaped for XML, unlike the
                                                    // numeric data values.
                                                    singleWorksheet += "<Cell Index='" + tmpColId + "'><Data Type='String'>" + System.Security.SecurityElement.Escape(vals[v]) + "</Data></Cell>";

                                                }
                                            }
                                            // Comment rows past the area's last row are counted
                                            // for this template.
                                            if (rowId > matchRow)
                                            {
                                                comRowCount += 1;
                                            }
                                        }
                                        if (comRowCount > 0)
                                        {
                                            // mcOutStr gathers "Tid,count" pairs joined by ';'.
                                            // For example, "T1,2;T5,1" lists two templates whose
                                            // comments overflow the area by 2 and 1 rows.
                                            mcOutStr += (string.IsNullOrEmpty(mcOutStr)?"":";") + repTemplates + "," + comRowCount;
                                        }
                                        if (preRowId != 0)
                                        {
                                            singleWorksheet += "</Row>";
                                        }
                                    }
                                }
                            }




                            // Closes the template's last worksheet. An extra empty worksheet is
                            // added when indicator sheets are requested and this Tid appears in
                            // TidsHasZhiBiao, matched ignoring case.
                            if (preWorksheetId != 99)
                            {
                                singleWorksheet += "</Table></Worksheet>";
                                if (theZhiBiao == "hasZhiBiao" && TidsHasZhiBiao.Contains((repTemplates).ToUpper()))
                                {
                                    singleWorksheet += "<Worksheet><Table></Table></Worksheet>";
                                }
                            }

                            // When no area produced content, the template still gets count empty
                            // worksheets, with the header rows in the first. With no area rows,
                            // count is 0 and only the possible indicator sheet is added.
                            if (singleWorksheet == "")
                            {
                                for (int co = 0; co < count; co++)
                                {
                                    if (co == 0)
                                    {
                                        singleWorksheet = "<Worksheet><Table>" + extendCell + "</Table></Worksheet>";
                                    }
                                    else
                                    {
                                        singleWorksheet += "<Worksheet><Table></Table></Worksheet>";
                                    }
                                }

                                if (theZhiBiao == "hasZhiBiao" && TidsHasZhiBiao.Contains((repTemplates).ToUpper()))
                                {
                                    singleWorksheet += "<Worksheet><Table></Table></Worksheet>";
                                }
                            }

                            xmlDoc += singleWorksheet;
                        }
                    }
                    xmlDoc += "</Workbook>";


                    // The view receives the overflow list and the finished workbook XML only for
                    // the "xmldata" forward.
                    form.Ctx.Put("mcOutStr", mcOutStr);
                    form.Ctx.Put("xmlDoc", xmlDoc);
                }




                //取组号封面单位信息
                form.Ctx.Put("unitInfoList", SolraDex.Stat.Web.DingZhi.Cover.dlgCoverAction.turnCoverPosList(theUid, theCid, theGid));

            }
            catch (Exception ex)
            {
                // A failure is stored under "exception", and a partial xmlDoc is never put into
                // the context.
                form.Ctx.Put("exception", ex);
            }
            if (forward == "xmldata")
            {
                return mapping.FindForward(forward);
            }
            else
            {
                return mapping.FindForward("success");
            }
        }

        private static string SqlText(string value)
        {
            // Doubles every single quote so the value fits inside a quoted SQL literal. Null
            // becomes "".
            return (value ?? "").Replace("'", "''");
        }

        private static string SqlName(string value)
        {
            // Doubles every ']' so the value fits inside a bracketed SQL identifier. Null becomes
            // "".
            return (value ?? "").Replace("]", "]]");
        }
    }
}
