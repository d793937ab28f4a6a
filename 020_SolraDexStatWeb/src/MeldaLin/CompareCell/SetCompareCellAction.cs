/*
 * Pairs cells of one report template (tid) with cells of another (lastTid) and records each pair
 * through RptCompareCell.Common.Set. When type is "Template" it reads both templates' area
 * definitions from stat_RptAreaDfn, pairs areas that share relrid and shid and have the same
 * position and size, and sets every cell inside them. Otherwise it sets one cell pair taken
 * straight from request parameters, after Common.Check accepts them. Either way the outcome text
 * goes into the form context under "result" and the "success" forward is returned.
 */
namespace SolraDex.Stat.Web.MeldaLin.CompareCell
{
    using SolraDex.ezWeb.Action;
    using SolraDex.ezWeb.Controller;
    using SolraDex.Stat.Data.RptCompareCell;
    using SolraDex.Stat.Web.Util;
    using System;
    using System.Web;

    internal class SetCompareCellAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // The message starts as the success text and is replaced only on an exception, missing
            // area rows or rejected parameters.
            string message = "完成匹配数据";
            string strType = SolraDex.Stat.Web.Util.WebUtil.GetWebPara(request, form, "type");
            string strTid = SolraDex.Stat.Web.Util.WebUtil.GetWebPara(request, form, "tid");
            string strLastTid = SolraDex.Stat.Web.Util.WebUtil.GetWebPara(request, form, "lastTid");
            // The comparison is exact and case-sensitive, so any other value, including a missing
            // parameter, takes the single-cell path.
            if (strType == "Template")
            {
                string areaReports = string.Empty;
                string areaSql = "Select * from stat_RptAreaDfn where Relrid <100 and Tid = '{0}'";
                // Doubling single quotes keeps the tid inside the quoted SQL literal, and a null
                // tid becomes an empty string.
                areaSql = string.Format(areaSql, (strTid ?? string.Empty).Replace("'", "''"));
                System.Data.DataTable areaTable = DataSource.ExecuteQuery(areaSql);
                string lastAreaSql = string.Empty;
                if (areaTable.Rows.Count > 0)
                {
                    // One try covers the whole loop, so an exception stops processing at the
                    // current area. Reports for areas finished before it are still appended after
                    // the error text.
                    try
                    {
                        foreach (System.Data.DataRow areaRow in areaTable.Rows)
                        {
                            // This looks up the previous template's area with the same relrid and
                            // shid as the current area row.
                            lastAreaSql = "Select * from stat_RptAreaDfn where Relrid <100 and Tid = '{0}' and Relrid = '{1}' and Shid='{2}'";
                            int relrid = Convert.ToInt32(areaRow["relrid"]);
                            int shid = Convert.ToInt32(areaRow["shid"]);
                            int absRow = Convert.ToInt32(areaRow["absrow"]);
                            int absCol = Convert.ToInt32(areaRow["abscol"]);
                            int relRow = Convert.ToInt32(areaRow["relrow"]);
                            int relCol = Convert.ToInt32(areaRow["relcol"]);
                            int rowNum = Convert.ToInt32(areaRow["rownum"]);
                            int colNum = Convert.ToInt32(areaRow["colnum"]);
                            lastAreaSql = string.Format(lastAreaSql, (strLastTid ?? string.Empty).Replace("'", "''"), relrid, shid);
                            System.Data.DataTable lastAreaTable = DataSource.ExecuteQuery(lastAreaSql);
                            if (lastAreaTable.Rows.Count > 0)
                            {
                                // cellCount adds up cells over every matching previous-template
                                // row for this area.
                                int cellCount = 0;
                                foreach (System.Data.DataRow lastAreaRow in lastAreaTable.Rows)
                                {
                                    int lastRelrid = Convert.ToInt32(lastAreaRow["relrid"]);
                                    int lastShid = Convert.ToInt32(lastAreaRow["shid"]);
                                    int lastAbsRow = Convert.ToInt32(lastAreaRow["absrow"]);
                                    int lastAbsCol = Convert.ToInt32(lastAreaRow["abscol"]);
                                    int lastRelRow = Convert.ToInt32(lastAreaRow["relrow"]);
                                    int lastRelCol = Convert.ToInt32(lastAreaRow["relcol"]);
                                    int lastRowNum = Convert.ToInt32(lastAreaRow["rownum"]);
                                    int lastColNum = Convert.ToInt32(lastAreaRow["colnum"]);
                                    // Only areas with the same relative origin and the same row
                                    // and column counts are paired. Because the origins are equal,
                                    // row equals lastRow and col equals lastCol for every cell set
                                    // below.
                                    if (((relRow == lastRelRow) && (relCol == lastRelCol)) && ((rowNum == lastRowNum) && (colNum == lastColNum)))
                                    {
                                        // For example, relRow 2, relCol 3, rowNum 2 and colNum 2
                                        // set cells (2,3), (2,4), (3,3) and (3,4), giving
                                        // cellCount 4. A rowNum or colNum of zero sets nothing.
                                        for (int rowOffset = 0; rowOffset < rowNum; rowOffset++)
                                        {
                                            for (int colOffset = 0; colOffset < colNum; colOffset++)
                                            {
                                                int row = relRow + rowOffset;
                                                int lastRow = lastRelRow + rowOffset;
                                                int col = relCol + colOffset;
                                                int lastCol = lastRelCol + colOffset;
                                                SolraDex.Stat.Data.RptCompareCell.Common.Set(strTid, row, col, relrid, strLastTid, lastRow, lastCol, lastRelrid);
                                                cellCount++;
                                            }
                                        }
                                    }
                                }
                                // This report is added whenever the previous template has the
                                // area, even when no area matched and the count is 0. Each report
                                // starts with ^ as its separator.
                                areaReports = areaReports + "^完成匹配区域(" + relrid + ")部分(" + cellCount + ")个单元格的数据";
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        message = "匹配过程中出现错误,原因是" + exception.Message;
                    }
                    // The area reports are appended both after success and after an exception.
                    message = message + areaReports;
                }
                else
                {
                    message = "stat_RptAreaDfn表中没有找到对应的记录,无法完成匹配";
                }
            }
            else
            {
                string strRelrid = SolraDex.Stat.Web.Util.WebUtil.GetWebPara(request, form, "relrid");
                string strLastRelrid = SolraDex.Stat.Web.Util.WebUtil.GetWebPara(request, form, "lastRelrid");
                string strRowId = SolraDex.Stat.Web.Util.WebUtil.GetWebPara(request, form, "rowid");
                string strColId = SolraDex.Stat.Web.Util.WebUtil.GetWebPara(request, form, "colid");
                string strLastRowId = SolraDex.Stat.Web.Util.WebUtil.GetWebPara(request, form, "lastRowid");
                string strLastColId = SolraDex.Stat.Web.Util.WebUtil.GetWebPara(request, form, "lastColid");
                // Set runs only when Check accepts all eight raw string parameters, and those
                // strings are passed to Set without conversion.
                if (SolraDex.Stat.Data.RptCompareCell.Common.Check(strTid, strRelrid, strRowId, strColId, strLastTid, strLastRelrid, strLastRowId, strLastColId))
                {
                    try
                    {
                        SolraDex.Stat.Data.RptCompareCell.Common.Set(strTid, strRowId, strColId, strRelrid, strLastTid, strLastRowId, strLastColId, strLastRelrid);
                    }
                    catch (Exception exception)
                    {
                        message = "设置失败，原因是" + exception.Message;
                    }
                }
                else
                {
                    message = "参数不全";
                }
            }
            // The "success" forward is returned in every case, so callers learn the outcome only
            // from the "result" text.
            form.Ctx.Put("result", message);
            return mapping.FindForward("success");
        }
    }
}
