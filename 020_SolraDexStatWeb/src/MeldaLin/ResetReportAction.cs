/*
 * Deletes every Stat_RptUnitRptRelate row for the uid given in the request and then forwards to
 * "success". A missing or empty uid skips the delete, and quotes in the uid are doubled so it
 * stays inside the SQL literal.
 */
using System;
using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.ezWeb.Controller;

namespace SolraDex.Stat.Web.MeldaLin
{
    /// <summary>
    /// ResetReportAction 的摘要说明。
    /// </summary>
    class ResetReportAction : SolraDex.ezWeb.Controller.Action
    {
        public ResetReportAction()
        {
          
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string uid = request["uid"] ?? "";
            if (uid !="") 
            {
                uid = request["uid"];
                string sql = "delete from Stat_RptUnitRptRelate where uid='"+uid.Replace("'", "''")+"'";
                DataSource.ExecuteNonQuery(sql);
            }
            return mapping.FindForward("success");
        }
    }
}
