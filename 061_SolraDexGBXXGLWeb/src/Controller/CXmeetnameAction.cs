/*
 * Fetches the meetings that feed a meeting-time selection list. It keeps only meetings whose begin
 * time falls in the request's begintime/endtime window and only people the current user's rights
 * allow, then stores the rows in the form context under "resultDataTable" and forwards to
 * "success".
 */
using System;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Data;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// 查询 谈话时间的下拉列表
    /// </summary>
    class CXmeetnameAction : ezWeb.Controller.Action
    {
        public override ezWeb.Action.ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ezWeb.Action.ActionForm form, ezWeb.Action.ActionMapping mapping)
        {
            //获取权限
            string sSql = SolraDex.GBXXGL.Web.UserRight.GetPersonRight();



            String endtime = request["endtime"];
			
            String begintime = request["begintime"];
			
            // A missing parameter becomes an empty string, and each single quote is doubled so the
            // value stays inside its literal, e.g. a'b becomes a''b; with both parameters absent
            // the clause is BETWEEN '' AND ''.
            string time = String.Format(" AND MBeginTime BETWEEN '{0}' AND '{1}'", (begintime ?? String.Empty).Replace("'", "''"), (endtime ?? String.Empty).Replace("'", "''"));


            // {0} appears twice, so the time window filters both the inner flow subquery `t` and
            // the outer meeting rows; {1} is the rights subquery. Style 23 renders dates as
            // yyyy-mm-dd, so the first column reads like date(meeting name).
            string strSQL = "SELECT  DISTINCT CONVERT(NVARCHAR, MBeginTime, 23) + '(' + MeetName + ')' ,BJQEMeet.MeetID,CONVERT(VARCHAR(20), dbo.BJQEMeet.MeetTime, 23) AS MeetTime FROM    dbo.BJQE06 INNER JOIN ({1}) ur ON ur.a00 = bjqe06.a00 INNER JOIN dbo.BJQEBatch ON dbo.BJQE06.BatchId = dbo.BJQEBatch.BatchID INNER JOIN dbo.BJQEMeet ON dbo.BJQEMeet.MeetID = dbo.BJQEBatch.MeetID LEFT JOIN A01 ON A01.A00 = BJQE06.A00 LEFT JOIN dbo.BJZB12 ON dbo.BJQE06.bJQE0603A = dbo.BJZB12.dmcod INNER JOIN ( SELECT DISTINCT a.a00 ,d.batchid FROM   dbo.BJQEDutyFlow d INNER JOIN bjqe05 a ON a.RecordID = d.RecordID INNER JOIN dbo.BJQEBatch b ON b.BatchID = d.BatchID INNER JOIN dbo.BJQEMeet m ON m.MeetID = b.MeetID WHERE  d.mtype IN ( '01', '04' ) AND d.FlID = '03' AND d.IsEnd = 1 AND d.Idea = '4' {0} ) t ON t.a00 = bjqe06.a00 AND t.batchid = bjqe06.BatchID WHERE   BJQEMeet.MeetType IN ( '01', '04' ) {0} ORDER BY MeetTime DESC";
            strSQL = String.Format(strSQL, time, sSql);

            DataTable dt = DataSource.ExecuteQuery(strSQL);
            form.Ctx.Put("resultDataTable", dt);
            return mapping.FindForward("success");
        }
    }
}
