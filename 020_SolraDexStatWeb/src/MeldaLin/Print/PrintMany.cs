/*
 * Loads the units and templates picked for batch printing and passes them to the view as parallel
 * '|'-separated lists. The query pairs every requested Uid with every requested Tid, keeps only
 * pairs that exist in Stat_RptUnitRptRelate, and sorts them by unit order, group order and
 * template order. After that, each requested Tid that is a plain file name is passed, with its
 * .cll path in the temp folder, to dlgCoverAction.keepCellFileExist.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;

using NVelocity;
using NVelocity.App;
using NVelocity.Context;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Stat.Web.DingZhi.Cover;



namespace SolraDex.Stat.Web.MeldaLin.Print
{
    class PrintMany : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Both parameters are '|'-separated id lists. If either one is missing, nothing is
            // queried and the page is forwarded with an empty context.
            string Uids = request["Uids"];
            string Tids = request["Tids"];
            string _Uids = "";
            string _Cids = "";
            string _Tids = "";
            string _UNames = "";
            if (Uids != null && Tids != null)
            {
                try
                {
                    string[] uidarr = Uids.Split('|');
                    string[] tidarr = Tids.Split('|');
                    if (uidarr.Length != 0 && tidarr.Length != 0)
                    {
                        // orderid is the part of the template's cmpodr before the first '-',
                        // converted to int: "12-3" gives 12 and "7" gives 7. orderid2 is the raw
                        // cmpodr, so it only breaks ties. name joins the unit name and the group
                        // name.
                        string sql = "select distinct utr.[Uid],utr.[Cid],utr.[Tid],Stat_RptUnits.[name]+dbo.Stat_RptGroups.[name] as name ,convert(int,(case charindex('-',T.cmpodr) when  0 then T.cmpodr else left(t.cmpodr,charindex('-',t.cmpodr)-1) end)) as orderid,t.cmpodr as orderid2,Stat_RptUnits.Uorder,Stat_RptGroups.cmpodr from [Stat_RptUnitRptRelate] utr inner join Stat_RptTemplates t on t.tid=utr.tid  INNER JOIN dbo.Stat_RptUnits ON utr.Uid=dbo.Stat_RptUnits.uid INNER JOIN dbo.Stat_RptGroups ON t.Gid = dbo.Stat_RptGroups.Gid WHERE ";
                        for (int i = 0; i < uidarr.Length; i++)
                        {
                            for (int j = 0; j < tidarr.Length; j++)
                            {
                                // Every Uid is paired with every Tid. For example, 2 Uids and 3
                                // Tids give six OR-ed clauses, each value quote-doubled by
                                // SqlText.
                                sql += " ((utr.Uid = '" + SqlText(uidarr[i]) + "') AND (utr.Tid = '" + SqlText(tidarr[j]) + "')) OR ";
                            }
                        }
                        // Removing the trailing space and then two more characters drops the final
                        // "OR" and leaves "...')) ". That keeps a space before the ORDER BY added
                        // next.
                        sql = sql.TrimEnd(' ');
                        sql = sql.Substring(0, sql.Length - 2);

                        sql += "order by Stat_RptUnits.Uorder,utr.[Uid],Stat_RptGroups.cmpodr,orderid,orderid2";

                        DataTable dt = DataSource.ExecuteQuery(sql);

                        foreach (DataRow dr in dt.Rows)
                        {
                            // The four strings grow in step, so the k-th entry of each one
                            // describes the same result row.
                            _Uids = _Uids + dr["Uid"].ToString() + "|";
                            _UNames = _UNames + dr["name"].ToString() + "|";
                            _Cids = _Cids + dr["Cid"].ToString() + "|";
                            _Tids = _Tids + dr["Tid"].ToString() + "|";
                        }

                        _Uids = _Uids.TrimEnd(' ', '|');
                        _Cids = _Cids.TrimEnd(' ', '|');
                        _Tids = _Tids.TrimEnd(' ', '|');

                        form.Ctx.Put("Uids", _Uids);
                        form.Ctx.Put("Cids", _Cids);
                        form.Ctx.Put("Tids", _Tids);
                        form.Ctx.Put("UNames", _UNames);

                        string[] tidsList = Tids.Split('|');
                        string coverPath ="";
                        for(int k = 0;k< tidsList.Length;k++)
                        {
                            string tmpTid = tidsList[k];
                            // This loop runs over the requested Tids, not the ones returned by the
                            // query. Empty ids, ids with characters invalid in file names, and ids
                            // containing ".." are skipped, so each Tid is used only as one file
                            // name in the temp folder.
                            if (tmpTid != "" && tmpTid.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) < 0 && !tmpTid.Contains(".."))
                            {
                                coverPath = Constant.AppPath + "modules\\Stat\\doc\\temp\\" + tidsList[k] + ".cll";
                                dlgCoverAction.keepCellFileExist(coverPath, tidsList[k]);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure is stored under "exception" for the view, and the forward is
                    // still "success".
                    form.Ctx.Put("exception", ex);
                }
            }
            return mapping.FindForward("success");
        }

        private static string SqlText(string value)
        {
            // Doubles every single quote so the value fits inside a quoted SQL literal. A null
            // value becomes an empty string.
            return (value ?? "").Replace("'", "''");
        }
    }
}
