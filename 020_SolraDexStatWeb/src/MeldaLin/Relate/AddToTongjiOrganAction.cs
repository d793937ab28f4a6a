/*
 * Adds the organisations listed in B00s to the statistics organisation set. It does this through
 * the stored procedure stat_SelectOrgansAsStat, passing the current period and node from session.
 * The result goes into the context as "emessage", which is "success" or "fail", and both outcomes
 * forward to "success".
 */
using System;
using System.Web;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

namespace SolraDex.Stat.Web.MeldaLin.Relate
{
    /// <summary>
    /// 将机构增加为统计组织
    /// </summary>
    class AddToTongjiOrganAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string Uid = request["Uid"];
            string b00s = request["B00s"];
            string unitType = request["unitType"];
            // Both session values must already be set. These reads come before the try block, so a
            // missing entry throws here instead of reporting "fail".
            string pid = HttpContext.Current.Session["CurrentPid"].ToString();
            string nodeid = HttpContext.Current.Session["NODE_ID"].ToString();

            try
            {
                string strSql = string.Empty;
                strSql = "EXEC stat_SelectOrgansAsStat '{0}','{1}','{2}'";

                // Only B00s comes from the request, so only B00s gets its quotes doubled. A
                // missing B00s is sent as an empty string.
                strSql = string.Format(strSql, (b00s ?? "").Replace("'", "''"), pid, nodeid);

                DataSource.ExecuteNonQuery(strSql);
            }
            catch (Exception ex) 
            { 
                //增加失败
                form.Ctx.Put("emessage", "fail");
                string s = ex.StackTrace;
                // The failure is reported only through emessage. The exception itself is not
                // logged or shown.
                return mapping.FindForward("success");
            }
            //增加成功
            form.Ctx.Put("emessage", "success");

            return mapping.FindForward("success");
        }

        
    }
}
