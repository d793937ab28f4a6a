/*
 * Sets the log type for the log list page: it uses input_log_type when the request has one and
 * database otherwise, puts the result in form.Ctx as logtype and forwards to success.
 */
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System;
using System.Web;

namespace SolraDex.DBLog.Web.Controller
{
    /// <summary>
    ///日志查询、日志类别判断
    /// </summary>
    public class ListBAP_OP_LOGAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// 日志查询、日志类别判断
        /// </summary>
        public ListBAP_OP_LOGAction()
        {

        }
        public override SolraDex.ezWeb.Action.ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            string logtype = "database";
            // The check looks only at posted form fields, while the read uses the combined request
            // collection.
            if (request.Form["input_log_type"] != null)
            {
                logtype = request["input_log_type"].ToString();
            }
            form.Ctx.Put("logtype", logtype);
            return mapping.FindForward("success");

        }
    }
}
