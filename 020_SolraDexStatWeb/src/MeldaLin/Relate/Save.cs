/*
 * Saves the pairing between units of the current period and units of a previous period. The pairs
 * go into Stat_RptCompareUnit, and the display order is copied across. Uids and lastUids are comma
 * lists matched by position. Each unit's old pairing for this period pair is deleted, and a new
 * one is inserted when its counterpart is non-empty. The context receives result "ok" or "error",
 * and on a failed statement also the SQL text as errorSQL.
 */
using System;
using System.Web;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Stat.Data;
using System.Data;
using SolraDex.BAP.Util;

namespace SolraDex.Stat.Web.MeldaLin.Relate
{
    class Save : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string Uids = "";
            string lastUids = "";
            string Pid = "";
            string lastPid = "";
            string sql = "";
            string Cid = "";
            string lastCid = "";
            DataTable resultdt = null;

            Uids = (request["Uids"] ?? "").Replace("'", "''");
            lastUids = (request["lastUids"] ?? "").Replace("'", "''");
            Pid = (request["Pid"] ?? "").Replace("'", "''");
            lastPid = (request["lastPid"] ?? "").Replace("'", "''");

            // The catalog of each period is looked up first, because every stored pair also
            // records both catalog ids.
            Cid = GetCidByPeriod(Pid);
            lastCid = GetCidByPeriod(lastPid);

            string[] arcUids = Uids.Split(',');
            // The lists are aligned by index. If lastUids has fewer entries, reading it throws
            // inside the try, result becomes "error", and the pairs already processed stay
            // written.
            string[] arc_lastUids = lastUids.Split(',');

            try
            {
                for (int x = 0; x < arcUids.Length; x++)
                {
                    string Uid = arcUids[x];
                    string lastUid = arc_lastUids[x];

                    // Empty entries, for example from a trailing comma, are skipped entirely.
                    if (Uid != "")
                    {
                        // The delete runs even when no counterpart follows. For example, Uids
                        // "a,b" with lastUids "x," pairs a with x and only clears b's pairing.
                        sql = "delete from Stat_RptCompareUnit where Pid='" + Pid + "' and lastPid='" + lastPid + "' and Cid='" + Cid + "' and lastCid='" + lastCid + "' and Uid='" + Uid + "'";
                        try
                        {
                            DataSource.ExecuteNonQuery(sql);
                        }
                        catch (Exception e)
                        {
                            form.Ctx.Put("errorSQL", sql);
                            throw e;
                        }
                        if (lastUid != "")
                        {
                            sql = "insert into Stat_RptCompareUnit (Pid,Cid,Uid,lastPid,lastCid,lastUid) values('" + Pid + "','" + Cid + "','" + Uid + "','" + lastPid + "','" + lastCid + "','" + lastUid + "')";
                            // Both statements go in one batch, so the current unit takes on the
                            // display order of the unit it is paired with.
                            sql = sql
                             + "update stat_rptunits set uorder =  (select uorder from stat_rptunits\r\n                                     where uid='" + lastUid + "') where uid='" + Uid + "'";

                            try
                            {
                                DataSource.ExecuteNonQuery(sql);
                            }
                            catch (Exception e)
                            {
                                form.Ctx.Put("errorSQL", sql);
                                // Rethrowing reaches the outer catch, which stops the loop and
                                // sets the result to "error".
                                throw e;
                            }
                        }
                    }
                }
                form.Ctx.Put("result", "ok");
            }
            catch
            {
                form.Ctx.Put("result", "error");
            }
            return mapping.FindForward("success");
        }
        /// <summary>
        /// Returns the first catalog id linked to the period, or an empty string when none is
        /// linked. The caller passes a Pid with its quotes already doubled.
        /// </summary>
        private string GetCidByPeriod(string Pid)
        {
            string reval = "";
            string qlstr = "Select cid from stat_RptPeriodsCatalog_R where pid='" + Pid + "'";
            DataTable dt = DataSource.ExecuteQuery(qlstr);
            if (dt.Rows.Count > 0)
            {
                reval = dt.Rows[0][0].ToString();
            }
            return reval;
        }
    }
}
