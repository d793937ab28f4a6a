/*
 * Takes a unit, template and catalog id from the request, reads the export definitions that link
 * them, and hands them to the view as parallel delimited strings. Execute runs one SQL query that
 * joins the unit-template relation, the export definition rows, the unit names and the templates.
 * It then walks the rows in order and appends each column to its own accumulator. Every
 * accumulator gets exactly one entry per row, so the nth entry of every string belongs to the same
 * row. For two specific catalog ids it also looks up extra template ids by cmpodr and adds them to
 * the context with a year label.
 */
using System;
using System.Web;
using System.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;

namespace SolraDex.Stat.Web.MeldaLin.Positil
{
	class ExportPositil : SolraDex.ezWeb.Controller.Action 
	{
        #region Method - public FDat_Result Execute(  )
		/// <summary>
		/// The query runs only when both Uid and Tid are present; otherwise the view gets no values
		/// at all and the action still forwards to success.
		/// </summary>
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
            string Uid = request["Uid"];
            string Tid = request["Tid"];
            string Cid = request["Cid"];

            // Each accumulator collects one column across all rows; most use '|' as the separator,
            // while TotalColIds and StartRows use '*'.
            string strUids = "";
            string strUnames = "";
            string strCids = "";
            string strTids = "";
            string strFiles = "";
            string strTOrders = "";
            string strTNames = "";
            string strTotalRowIds = "";
            string strTotalColIds = "";
            string strStartRows = "";
            string strCountCols = "";
            string strOrderIds = "";
            string strFlags = "";

            if (Uid != null && Tid != null)
            {
                try
                {

                    // cmpodr may hold a value such as '3-1'. The CASE keeps the part before the
                    // first dash, or the whole value when there is no dash, and converts it to
                    // int. That number is used as the inpfrq sort key and inside the porder label,
                    // so '3-1' gives inpfrq 3 and porder '第3表'. A non-numeric prefix makes CONVERT
                    // fail, and the error ends up in the catch block.
                    string tsql = @"SELECT DISTINCT
                                                '第'
                                                + CONVERT(NVARCHAR(4), CONVERT(INT, ( CASE CHARINDEX('-', S.cmpodr)
                                                                                        WHEN 0 THEN S.cmpodr
                                                                                        ELSE LEFT(S.cmpodr,
                                                                                                    CHARINDEX('-',
                                                                                                        S.cmpodr) - 1)
                                                                                        END ))) + '表' AS [porder] ,
                                                a.* ,
                                                CONVERT(INT, ( CASE CHARINDEX('-', S.cmpodr)
                                                                    WHEN 0 THEN S.cmpodr
                                                                    ELSE LEFT(S.cmpodr, CHARINDEX('-', S.cmpodr) - 1)
                                                                END )) AS [inpfrq]
                                        FROM    ( SELECT DISTINCT
                                                            utr.[Uid] ,
                                                            u.[NAME] AS uname ,
                                                            utr.[Cid] ,
                                                            t.*
                                                    FROM      Stat_RptUnitRptRelate utr
                                                            INNER JOIN [Stat_RptTemplatesExpDfn] t ON t.tid = utr.tid
                                                            INNER JOIN Stat_RptUnits u ON u.uid = utr.Uid
                                                    WHERE     utr.Uid = '{0}'
                                                            AND utr.Tid = '{1}'
                                                            AND utr.Cid = '{2}'
                                                ) a
                                                INNER JOIN Stat_RptTemplates s ON s.tid = a.tid
                                        ORDER BY a.[Uid] ,
                                                inpfrq ,
                                                a.OrderId ";

                    // SqlText doubles single quotes before each value is placed inside its quoted
                    // literal; a null value becomes an empty string, so a missing Cid matches only
                    // rows whose Cid is empty text.
                    tsql = string.Format(tsql, SqlText(Uid), SqlText(Tid), SqlText(Cid));

                    // Rows come back ordered by unit, then by the numeric cmpodr prefix, then by
                    // OrderId, and that order fixes the position of each entry in every delimited
                    // string.
                    DataTable dt = DataSource.ExecuteQuery(tsql);

                    // With no rows the loop never runs, and every string put into the context
                    // below is empty.
                    foreach (DataRow dr in dt.Rows)
                    {
                        strUids += dr["Uid"].ToString() + "|";
                        strUnames += dr["uname"].ToString() + "|";
                        strCids += dr["Cid"].ToString() + "|";
                        strTids += dr["Tid"].ToString() + "|";
                        strFiles += dr["StyleFile"].ToString() + "|";
                        strTOrders += dr["porder"].ToString() + "|";
                        strTNames += dr["name"].ToString() + "|";
                        strTotalRowIds += dr["TotalRowId"].ToString() + "|";
                        // TotalColIds and StartRows are joined with '*' instead of '|', so the
                        // view has to split those two strings on a different character from the
                        // rest.
                        strTotalColIds +=dr["TotalColId"].ToString() + "*";
                        strStartRows +=dr["StartRow"].ToString() + "*";
                        strCountCols+=dr["CountCol"].ToString() + "|";
                        strOrderIds += dr["OrderId"].ToString() + "|";
                        strFlags += dr["flag"].ToString() + "|";
                    }
                    // TrimEnd strips every trailing space and separator, not only the last
                    // separator. With values a, b and an empty last value, 'a|b||' becomes 'a|b',
                    // so trailing empty entries drop out of the count.
                    strUids = strUids.TrimEnd(new char[] { ' ', '|' });
                    strUnames = strUnames.TrimEnd(new char[] { ' ', '|' });
                    strCids = strCids.TrimEnd(new char[] { ' ', '|' });
                    strTids = strTids.TrimEnd(new char[] { ' ', '|' });
                    strFiles = strFiles.TrimEnd(new char[] { ' ', '|' });
                    strTOrders = strTOrders.TrimEnd(new char[] { ' ', '|' });
                    strTNames = strTNames.TrimEnd(new char[] { ' ', '|' });
                    strTotalRowIds = strTotalRowIds.TrimEnd(new char[] { ' ', '|' });
                    strTotalColIds = strTotalColIds.TrimEnd(new char[] { ' ', '*' });
                    strStartRows = strStartRows.TrimEnd(new char[] { ' ', '*' });
                    strCountCols = strCountCols.TrimEnd(new char[] { ' ', '|' });
                    strOrderIds = strOrderIds.TrimEnd(new char[] { ' ', '|' });
                    strFlags = strFlags.TrimEnd(new char[] { ' ', '|' });

                    form.Ctx.Put("Uids", strUids);
                    // Spaces are removed from the unit names, table labels and template names
                    // only; the other strings keep their inner spaces.
                    form.Ctx.Put("Unames", strUnames.Replace(" ",""));
                    form.Ctx.Put("Cids", strCids);
                    form.Ctx.Put("Tids", strTids);
                    form.Ctx.Put("Files", strFiles);
                    form.Ctx.Put("TOrders", strTOrders.Replace(" ", ""));
                    form.Ctx.Put("TNames", strTNames.Replace(" ", ""));
                    form.Ctx.Put("TotalRowIds", strTotalRowIds);
                    form.Ctx.Put("TotalColIds", strTotalColIds);
                    form.Ctx.Put("StartRows", strStartRows);
                    form.Ctx.Put("CountCols", strCountCols);
                    form.Ctx.Put("OrderIds", strOrderIds);
                    form.Ctx.Put("Flags", strFlags);
                    // The comparison goes through ToUpper, so the Cid is matched without regard to
                    // case. Only these two catalog ids add a yearly label and extra template ids;
                    // for any other Cid the view gets none of these keys.
                    if (Cid.ToUpper() == "6053DDC0-9E32-4C28-ACC7-6865EA517A0F")
                    {
                        form.Ctx.Put("yearly", "2019年度");
                        // Picks the first template in this catalog's groups whose cmpodr is
                        // exactly '31'. TOP 1 has no ORDER BY, so when several templates match,
                        // any one of them may be returned.
                        object tid31temp = DataSource.ExecuteScalar(string.Format(@"
                        SELECT TOP 1 rt.Tid FROM dbo.Stat_RptGroupsCatalog_R rgcr LEFT JOIN dbo.Stat_RptTemplates rt ON rt.Gid = rgcr.Gid 
                        WHERE Cid = '{0}' AND rt.cmpodr = '{1}'", SqlText(Cid),"31"));
                        // When the scalar result is null, the id falls back to the fixed all-zero
                        // GUID text, so the view always receives a tid31 value.
                        string tid31 = tid31temp == null ? "00000000-0000-0000-0000-000000000000" : tid31temp.ToString();
                        form.Ctx.Put("tid31", tid31);
                    }
                    else if (Cid.ToUpper() == "D9D5956F-29E8-495C-A084-2099B85C2FCB")
                    {
                        form.Ctx.Put("yearly", "2020年度");
                        //2020年度
                        #region 不同的报表 不同的地市记录的batchyear(用于填充模板生成固定的年份值)
                        //工业企业温室气体排放核算与报告
                        object tid30temp = DataSource.ExecuteScalar(string.Format(@"
                        SELECT TOP 1 rt.Tid FROM dbo.Stat_RptGroupsCatalog_R rgcr LEFT JOIN dbo.Stat_RptTemplates rt ON rt.Gid = rgcr.Gid 
                        WHERE Cid = '{0}' AND rt.cmpodr = '{1}'", SqlText(Cid), "30"));
                        string tid30 = tid30temp == null ? "00000000-0000-0000-0000-000000000000" : tid30temp.ToString();
                        form.Ctx.Put("tid30", tid30);

                        //火力发电企业温室气体排放核算与报告
                        object tid32temp = DataSource.ExecuteScalar(string.Format(@"
                        SELECT TOP 1 rt.Tid FROM dbo.Stat_RptGroupsCatalog_R rgcr LEFT JOIN dbo.Stat_RptTemplates rt ON rt.Gid = rgcr.Gid 
                        WHERE Cid = '{0}' AND rt.cmpodr = '{1}'", SqlText(Cid), "32"));
                        string tid32 = tid32temp == null ? "00000000-0000-0000-0000-000000000000" : tid32temp.ToString();
                        form.Ctx.Put("tid32", tid32);
                        #endregion
                    }

                }
                catch (Exception ee)
                {
                    // A failure in the queries or in building the strings is only placed in the
                    // context as exception; the action still forwards to success.
                    form.Ctx.Put("exception", ee);
                }
            }
            return mapping.FindForward("success");
		}
		#endregion

        /// <summary>
        /// Doubles single quotes so that the value fits inside a quoted SQL string literal; null
        /// yields an empty string.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }
	}
}
