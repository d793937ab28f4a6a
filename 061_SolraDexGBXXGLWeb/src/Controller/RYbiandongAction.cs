/*
 * Builds a list of personnel changes linked to meetings and hands it to the view. It reads an
 * optional meeting id and a date range from the request and turns them into extra WHERE fragments.
 * These are spliced, together with the text returned by UserRight.GetPersonRight, into one SQL
 * statement. The statement runs through DataSource.ExecuteQuery, and the table goes into the form
 * context under "resultDataTable" before the "success" forward.
 */
using System;
using System.Web;
using System.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>人员变动数据</summary>
    class RYbiandongAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // The returned text is placed as a derived table joined on a00, so only people it
            // yields can appear in the result; it must therefore return an a00 column.
            string proName = UserRight.GetPersonRight();
            // 会议名称  
            string meeting = request["meetname"];
            //结束日期
            string sEndTime = (request["endtime"] ?? "").Replace("'", "''");
            //开始日期
            string sBeginTime = (request["begintime"] ?? "").Replace("'", "''");
            
            string wheresql1 = "";
            string wheresql2 = "";
            // An empty meeting id, or "0", means no meeting filter: both fragments stay empty and
            // rows from every meeting pass.
            if (!string.IsNullOrEmpty(meeting) && meeting != "0")
            {
                wheresql1 = string.Format(" AND BJQEMeet.meetid = '{0}'", meeting.Replace("'", "''"));
                wheresql2 = string.Format(" AND m.MeetID= '{0}'", meeting.Replace("'", "''"));
            }
            // The date range is always added, even when neither date was sent, and it is used
            // twice: in the inner subquery and in the outer WHERE.
            string wheresql3 = string.Format(" AND MBeginTime BETWEEN '{0}' AND '{1}'", sBeginTime, sEndTime);
            string sql = @"SELECT  DISTINCT A01.A0101 AS PersonName , ISNULL(BJQE06.BJQE0603, '') AS NiRenZW ,
        ISNULL(BJQE06.BJQE0604, '') AS NiMianZW , ISNULL(BJQE06.BJQE0602, '') AS XianRenZW ,
        ISNULL(dbo.BJZB12.DmCpt, '免职及免职退休') AS RMLX ,dbo.BJQEMeet.MeetName ,CONVERT(VARCHAR(20), dbo.BJQEMeet.MeetTime , 23) AS MeetTime ,'' ,'' ,dbo.bjqe06.A00
   FROM     dbo.BJQE06 INNER JOIN ({1}) ur ON ur.a00 = bjqe06.a00 INNER JOIN dbo.BJQEBatch ON dbo.BJQE06.BatchId = dbo.BJQEBatch.BatchID
        INNER JOIN dbo.BJQEMeet ON dbo.BJQEMeet.MeetID = dbo.BJQEBatch.MeetID   LEFT JOIN A01 ON A01.A00 = BJQE06.A00 LEFT JOIN dbo.BJZB12 ON dbo.BJQE06.bJQE0603A = dbo.BJZB12.dmcod  INNER JOIN ( SELECT DISTINCT  a.a00  ,d.batchid
                              FROM   dbo.BJQEDutyFlow d
                                        INNER JOIN bjqe05 a ON a.RecordID = d.RecordID
                                        INNER JOIN dbo.BJQEBatch b ON b.BatchID = d.BatchID
                                        INNER JOIN dbo.BJQEMeet m ON m.MeetID = b.MeetID
                              WHERE  d.mtype IN ( '01', '04' ) AND d.FlID = '03'  AND d.IsEnd = 1   AND d.Idea = '4' {3} {0}             
                            ) t ON t.a00 = bjqe06.a00  AND t.batchid = bjqe06.BatchID
 WHERE    BJQEMeet.MeetType IN ( '01' , '04' ) {2} {0} ORDER BY MeetTime DESC";
            // The argument order fixes the placeholders: {0} is the date fragment, {1} the
            // permission subquery, {2} the outer meeting filter on BJQEMeet and {3} the inner one
            // on alias m. Each meeting fragment must keep the table alias of the place it lands.
            DataTable dt = DataSource.ExecuteQuery(string.Format(sql, wheresql3, proName, wheresql1, wheresql2));

            form.Ctx.Put("resultDataTable", dt);
            return mapping.FindForward("success");
        }
    }
}
