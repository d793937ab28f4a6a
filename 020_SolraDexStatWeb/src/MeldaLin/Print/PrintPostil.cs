/*
 * Gathers what the comment-print page needs for the chosen units and style files. The query pairs
 * every requested Uid with every requested styleFile against the unit-template relations. Each
 * result row's fields are appended to parallel lists, sorted by unit, group order, template number
 * and OrderId. Next, cover definitions not yet copied are inserted into Stat_RptDscCoverDfn. When
 * the first unit and catalog ids have GUID length, the description-cover positions for the
 * catalog's first group are added. Failures are logged; only failures outside the cover step also
 * reach the view as "exception".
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
    /// <summary>
    /// 批注打印
    /// </summary>
    class PrintPostil : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// The logger is obtained for the ActionForward type, so entries are reported under that
        /// type's name.
        /// </summary>
        private log4net.ILog log = log4net.LogManager.GetLogger(typeof(ActionForward));

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string Uids = request["Uids"];
            string Fileids = request["Fileids"];
            string _Uids = "";
            string _Unames = "";
            string _Cids = "";
            string _Tids = "";
            string _TFiles = "";
            string _TOrders = "";
            string _TNames = "";
            string _TotalRowIds = "";
            string _TotalColIds = "";
            string _StartRows = "";
            string _CountCols = "";
            string _OrderIds = "";
            string _flags = "";
            if (Uids != null && Fileids != null)
            {
                try
                {
                    string[] uidarr = Uids.Split('|');
                    string[] fileidarr = Fileids.Split('|');
                    if (uidarr.Length != 0 && fileidarr.Length != 0)
                    {
                        // porder is the group name plus "第N表", where N is the leading number of
                        // the template's cmpodr before any '-'. For example, cmpodr "3-1" gives
                        // "第3表". inpfrq holds the same number and is used for sorting.
                        string sql = @"SELECT distinct G.name+'第'+CONVERT(NVARCHAR(4),convert(int,(case charindex('-',S.cmpodr) when  0 then S.cmpodr else left(S.cmpodr,charindex('-',S.cmpodr)-1) end)))+'表' as [porder],  a.*,convert(int,(case charindex('-',S.cmpodr) when  0 then S.cmpodr else left(S.cmpodr,charindex('-',S.cmpodr)-1) end)) as [inpfrq],G.cmpodr as Gorder FROM (  select distinct utr.[Uid],u.[NAME] AS uname,utr.[Cid], t.* from  Stat_RptUnitRptRelate utr  inner join [Stat_RptTemplatesExpDfn] t on t.tid=utr.tid   INNER JOIN Stat_RptUnits u ON u.uid= utr.Uid WHERE ";
                        for (int i = 0; i < uidarr.Length; i++)
                        {
                            for (int j = 0; j < fileidarr.Length; j++)
                            {
                                // Every Uid is paired with every style file. For example, 2 Uids
                                // and 2 files give four OR-ed clauses, each value quote-doubled.
                                sql += " ((utr.Uid = '" + SqlText(uidarr[i]) + "') AND (t.styleFile = '" + SqlText(fileidarr[j]) + "')) OR ";
                            }
                        }
                        sql = sql.TrimEnd(' ');
                        // Dropping the trailing space and then two characters removes the last
                        // "OR" and keeps the space before the closing ") a" of the derived table.
                        sql = sql.Substring(0, sql.Length - 2);
                        sql += ") a  inner join Stat_RptTemplates s on s.tid=a.tid inner join Stat_RptGroups G on G.Gid=s.Gid order by a.[Uid],Gorder,inpfrq,a.OrderId";
                        DataTable dt = DataSource.ExecuteQuery(sql);
                        foreach (DataRow dr in dt.Rows)
                        {
                            // All lists grow in step, so the k-th entry of each one belongs to the
                            // same row.
                            _Uids = _Uids + dr["Uid"].ToString() + "|";
                            _Unames = _Unames + dr["uname"].ToString() + "|";
                            _Cids = _Cids + dr["Cid"].ToString() + "|";
                            _Tids = _Tids + dr["Tid"].ToString() + "|";
                            _TFiles = _TFiles + dr["StyleFile"].ToString() + "|";
                            _TOrders = _TOrders + dr["porder"].ToString() + "|";
                            _TNames = _TNames + dr["name"].ToString() + "|";
                            _TotalRowIds = _TotalRowIds + dr["TotalRowId"].ToString() + "|";
                            // TotalColIds and StartRows use '*' between rows instead of '|', and
                            // are trimmed of '*' to match.
                            _TotalColIds = _TotalColIds + dr["TotalColId"].ToString() + "*";
                            _StartRows = _StartRows + dr["StartRow"].ToString() + "*";
                            _CountCols = _CountCols + dr["CountCol"].ToString() + "|";
                            _OrderIds = _OrderIds + dr["OrderId"].ToString() + "|";
                            _flags = _flags + dr["flag"].ToString() + "|";
                        }

                        _Uids = _Uids.TrimEnd(' ', '|');
                        _Unames = _Unames.TrimEnd(' ', '|');
                        _Cids = _Cids.TrimEnd(' ', '|');
                        _Tids = _Tids.TrimEnd(' ', '|');
                        _TFiles = _TFiles.TrimEnd(' ', '|');
                        _TOrders = _TOrders.TrimEnd(' ', '|');
                        _TNames = _TNames.TrimEnd(' ', '|');
                        _TotalRowIds = _TotalRowIds.TrimEnd(' ', '|');
                        _TotalColIds = _TotalColIds.TrimEnd(' ', '*');
                        _StartRows = _StartRows.TrimEnd(' ', '*');
                        _CountCols = _CountCols.TrimEnd(' ', '|');
                        _OrderIds = _OrderIds.TrimEnd(' ', '|');
                        _flags = _flags.TrimEnd(' ', '|');

                        form.Ctx.Put("Uids", _Uids);
                        // Spaces are removed from the unit names, table labels and template names
                        // before they reach the view.
                        form.Ctx.Put("Unames", _Unames.Replace(" ",""));
                        form.Ctx.Put("Cids", _Cids);
                        form.Ctx.Put("Tids", _Tids);
                        form.Ctx.Put("Files", _TFiles);
                        form.Ctx.Put("TOrders", _TOrders.Replace(" ", ""));
                        form.Ctx.Put("TNames", _TNames.Replace(" ",""));
                        form.Ctx.Put("TotalRowIds", _TotalRowIds);
                        form.Ctx.Put("TotalColIds", _TotalColIds);
                        form.Ctx.Put("StartRows", _StartRows);
                        form.Ctx.Put("CountCols", _CountCols);
                        form.Ctx.Put("OrderIds", _OrderIds);
                        form.Ctx.Put("flags", _flags);
                    }

                    //将资料中的封面按照所属于的组插入表Stat_RptDscCoverDfn
                    try
                    {
                        // Copies each cover definition whose Cid/Gid pair is not yet in
                        // Stat_RptDscCoverDfn, adding "说明" to Title1. Existing pairs are left as
                        // they are, so repeated runs add nothing for them.
                        DataSource.ExecuteNonQuery(@"INSERT INTO dbo.Stat_RptDscCoverDfn   ( Cid , Gid , Title1 , Title2 , scope , Unit1 , Unit2 , Time1 , Time2 , CmtTime , Secret )  select Cover.Cid , Cover.Gid , Cover.Title1+'说明' , Cover.Title2 , Cover.scope , Cover.Unit1 , Cover.Unit2 , Cover.Time1 , Cover.Time2 , Cover.CmtTime , Cover.Secret   from dbo.Stat_RptCoverDfn Cover WHERE NOT EXISTS (SELECT 1 FROM Stat_RptDscCoverDfn DscCover WHERE DscCover.Cid = Cover.Cid AND DscCover.Gid = Cover.Gid)");
                        // Takes the first Cid and Uid of the result. When the query returned no
                        // rows, both are "" and the length test below fails.
                        string Cids = _Cids.Split('|').Length != 0 ? _Cids.Split('|')[0] : Guid.Empty.ToString();
                        string Uid = _Uids.Split('|').Length != 0 ? _Uids.Split('|')[0] : Guid.Empty.ToString();
                        // Continues only when both ids have the length of a default-format GUID
                        // string, 36 characters.
                        if (Cids.Length == Guid.Empty.ToString().Length && Uid.Length == Guid.Empty.ToString().Length)
                        {
                            form.Ctx.Put("uid", Uid);
                            form.Ctx.Put("cid", Cids);

                            if (!string.IsNullOrEmpty(_Tids))
                            {
                                // TOP 1 picks the catalog's first group by cmpodr. The loop below
                                // therefore runs at most once, and gidCount ends up 0 or 1, with
                                // the list under "unitInfoList0".
                                DataTable dtGid = DataSource.ExecuteQuery(string.Format("select TOP 1 Gid from dbo.Stat_RptGroups WHERE Gid IN (select  Gid from dbo.Stat_RptGroupsCatalog_R WHERE Cid = '{0}') ORDER BY cmpodr", SqlText(Cids)));
                                if (dtGid != null && dtGid.Rows.Count > 0)
                                {
                                    for (int j = 0; j < dtGid.Rows.Count; j++)
                                    {
                                        form.Ctx.Put("unitInfoList" + j, SolraDex.Stat.Web.DingZhi.Cover.dlgCoverAction.turnCoverDscPosList(Uid, Cids, string.Concat(dtGid.Rows[j][0])));
                                    }
                                    form.Ctx.Put("gidCount", dtGid.Rows.Count);
                                }
                                else
                                {
                                    form.Ctx.Put("gidCount", 0);
                                }
                            }
                        }
                    }
                    catch(Exception ex)
                    {
                        // A cover-step failure is only logged. The lists already put into the
                        // context stay usable and no "exception" is set.
                        log.Error(ex.Message);
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex.Message);
                    // Logs the message and also hands the exception to the view, while still
                    // forwarding to "success".
                    form.Ctx.Put("exception", ex);
                }
            }
            return mapping.FindForward("success");
        }

        private static string SqlText(string value)
        {
            // Doubles every single quote so the value fits inside a quoted SQL literal. Null
            // becomes "".
            return (value ?? "").Replace("'", "''");
        }
    }
}
