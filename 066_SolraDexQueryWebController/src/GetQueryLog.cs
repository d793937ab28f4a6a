/*
 * Shows the current user's query log. It counts all of that user's BAP_QUERY_LOG rows, loads the
 * newest 200 by LOG_DATE, and hands the count, the table and two fixed labels to the view before
 * forwarding to "success".
 */
using System;

using NVelocity.Context;
using System.Data;

using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Util;
using SolraDex.ezWeb.Controller;
using SolraDex.Query.Data;
using SolraDex.GBXXGL.Web;

namespace SolraDex.Query.Web.Controller
{
    class GetQueryLog : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// 获取查询日志
        /// </summary>
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string userid = UserRight.GetUserId();
            string sql = "select count(*) FROM BAP_QUERY_LOG where OP_USER_ID='" + userid + "'";
            // The count covers every row for the user, so logcount can exceed the 200 rows listed.
            // This query runs outside the try, so its failures are not caught here.
            int logcount = int.Parse(DataSource.ExecuteScalar(sql).ToString());
            sql = @"
                                                    SELECT TOP 200 LOG_ID
                                                                  ,LOG_DATE
                                                                  ,OP_TYPE
                                                                  ,OP_USER_ID
                                                                  ,OP_USER_NAME
                                                                  ,OP_SQL
                                                                  ,SYSTEMID
                                                                  ,USERIP
                                                                  ,NODEID
                                                                  ,OP_CONDITION
                                                    FROM BAP_QUERY_LOG 
                                                    where OP_USER_ID='{0}'
                                                    ORDER BY LOG_DATE DESC 
                                                ";
            sql = string.Format(sql, userid);
            DataTable dt = null;
            // A failing list query is swallowed and dt stays null, so the view receives a null
            // table in that case.
            try
            {
                dt = DataSource.ExecuteQuery(sql);
            }
            catch (Exception)
            {
            }
            form.Ctx.Put("logcount", logcount);
            form.Ctx.Put("Dt_getQueryLog", dt);
            // objName and TemplateName are fixed labels, the same on every request.
            form.Ctx.Put("objName", "系统");
            form.Ctx.Put("TemplateName", "查询操作");
            return mapping.FindForward("success");
        }
    }
}
