/*
 * Routes on the Sql request value: an absent or empty value forwards to "success", and any other
 * text forwards to "error" without being run.
 */
using SolraDex.SystemManage.Web;

using SolraDex.ezWeb.Action;
using System;
namespace SolraDex.SystemManage.Web.Sql
{
    class DealAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string flag = "success";
            string sql = request["Sql"] + "";
            if (sql == "")
            { }
            else
            {
                flag = "error";
            }
            return mapping.FindForward(flag);
        }
    }
}
