namespace SolraDex.Stat.Web.MeldaLin.CompareCell
{
    using SolraDex.ezWeb.Action;
    using SolraDex.ezWeb.Controller;
    using SolraDex.Stat.Data.RptCompareCell;
    using SolraDex.Stat.Web.Util;
    using System;
    using System.Web;

    /// <summary>
    /// Links cells of the current template (tid) to cells of the previous template (lastTid),
    /// either area by area or as one cell pair, and reports the outcome through the "result"
    /// context value.
    /// </summary>
    internal class SetCompareCellAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string str = "完成匹配数据";
            string webPara = SolraDex.Stat.Web.Util.WebUtil.GetWebPara(request, form, "type");
            string strTid = SolraDex.Stat.Web.Util.WebUtil.GetWebPara(request, form, "tid");
            string strLastTid = SolraDex.Stat.Web.Util.WebUtil.GetWebPara(request, form, "lastTid");
            if (webPara == "Template")
            {
                string str4 = string.Empty;
                // Only area definitions with relrid below 100 take part in template matching.
                string originalString = "Select * from stat_RptAreaDfn where Relrid <100 and Tid = '{0}'";
                // Single quotes are doubled because the id is placed directly into the SQL text.
                originalString = string.Format(originalString, (strTid ?? string.Empty).Replace("'", "''"));
                System.Data.DataTable table2 = DataSource.ExecuteQuery(originalString);
                string str6 = string.Empty;
                if (table2.Rows.Count > 0)
                {
                    try
                    {
                        foreach (System.Data.DataRow row3 in table2.Rows)
                        {
                            str6 = "Select * from stat_RptAreaDfn where Relrid <100 and Tid = '{0}' and Relrid = '{1}' and Shid='{2}'";
                            int num17 = Convert.ToInt32(row3["relrid"]);
                            int num18 = Convert.ToInt32(row3["shid"]);
                            int num19 = Convert.ToInt32(row3["absrow"]);
                            int num20 = Convert.ToInt32(row3["abscol"]);
                            int num21 = Convert.ToInt32(row3["relrow"]);
                            int num22 = Convert.ToInt32(row3["relcol"]);
                            int num23 = Convert.ToInt32(row3["rownum"]);
                            int num24 = Convert.ToInt32(row3["colnum"]);
                            // The previous template is searched for the same relrid and shid as
                            // the current area, so areas pair up by identity as well as by layout.
                            str6 = string.Format(str6, (strLastTid ?? string.Empty).Replace("'", "''"), num17, num18);
                            System.Data.DataTable table3 = DataSource.ExecuteQuery(str6);
                            if (table3.Rows.Count > 0)
                            {
                                // This count covers every matching row of the previous template
                                // for this area, so duplicate rows add to it.
                                int num25 = 0;
                                foreach (System.Data.DataRow row4 in table3.Rows)
                                {
                                    int num26 = Convert.ToInt32(row4["relrid"]);
                                    int num27 = Convert.ToInt32(row4["shid"]);
                                    int num28 = Convert.ToInt32(row4["absrow"]);
                                    int num29 = Convert.ToInt32(row4["abscol"]);
                                    int num30 = Convert.ToInt32(row4["relrow"]);
                                    int num31 = Convert.ToInt32(row4["relcol"]);
                                    int num32 = Convert.ToInt32(row4["rownum"]);
                                    int num33 = Convert.ToInt32(row4["colnum"]);
                                    // An area is matched only when its relative origin and its
                                    // size agree in both templates, so each offset inside it maps
                                    // to exactly one cell on the other side.
                                    if (((num21 == num30) && (num22 == num31)) && ((num23 == num32) && (num24 == num33)))
                                    {
                                        // A rownum or colnum of zero or less skips the loops, so
                                        // no cells are linked and that area reports 0.
                                        for (int num34 = 0; num34 < num23; num34++)
                                        {
                                            for (int num35 = 0; num35 < num24; num35++)
                                            {
                                                // Both sides use the same offset. For example,
                                                // relrow 2, relcol 1, rownum 3, colnum 2 link rows 2
                                                // to 4 and columns 1 to 2, which is 6 cells.
                                                int num36 = num21 + num34;
                                                int num37 = num30 + num34;
                                                int num38 = num22 + num35;
                                                int num39 = num31 + num35;
                                                int num40 = num17;
                                                int num41 = num26;
                                                SolraDex.Stat.Data.RptCompareCell.Common.Set(strTid, num36, num38, num40, strLastTid, num37, num39, num41);
                                                num25++;
                                            }
                                        }
                                    }
                                }
                                // Each report is prefixed with "^" so the list of areas can be
                                // split apart again.
                                str4 = str4 + "^完成匹配区域(" + num17 + ")部分(" + num25 + ")个单元格的数据";
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        str = "匹配过程中出现错误,原因是" + exception.Message;
                    }
                    // If an exception is thrown, the error text replaces the default message, but
                    // the area reports gathered before the failure are still appended after it.
                    str = str + str4;
                }
                else
                {
                    str = "stat_RptAreaDfn表中没有找到对应的记录,无法完成匹配";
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
                // The single-pair path runs only when Check accepts all eight parameters.
                // Otherwise the missing-parameter message is returned and nothing is written.
                if (SolraDex.Stat.Data.RptCompareCell.Common.Check(strTid, strRelrid, strRowId, strColId, strLastTid, strLastRelrid, strLastRowId, strLastColId))
                {
                    try
                    {
                        SolraDex.Stat.Data.RptCompareCell.Common.Set(strTid, strRowId, strColId, strRelrid, strLastTid, strLastRowId, strLastColId, strLastRelrid);
                    }
                    catch (Exception exception2)
                    {
                        str = "设置失败，原因是" + exception2.Message;
                    }
                }
                else
                {
                    str = "参数不全";
                }
            }
            form.Ctx.Put("result", str);
            // The forward is always "success". Failures are reported only through the message
            // text.
            return mapping.FindForward("success");
        }
    }
}
