/*
 * Loads one BAP_QUERY_DISPLAY_TEMPLATE row, identified by the bap_sys_id request value, and hands
 * it with its DAO to the "success" view through form.Ctx.
 */
using System;
using System.Web;
using log4net;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Util;
using SolraDex.Query.Web.Model;


using SolraDex.Query.Data;


namespace SolraDex.Query.Web.Controller
{
    public class ViewBAP_QUERY_DISPLAY_TEMPLATEAction : SolraDex.ezWeb.Controller.Action
    {
        public ViewBAP_QUERY_DISPLAY_TEMPLATEAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            String bap_sys_id = request["bap_sys_id"];
            // A missing or empty id forwards to "error" without creating the DAO or touching the
            // context.
            if ((bap_sys_id == null) || (bap_sys_id.Length == 0))
            {
                return mapping.FindForward("error");
            }
            BAP_QUERY_DISPLAY_TEMPLATEDAO dao = new BAP_QUERY_DISPLAY_TEMPLATEDAO();
            form.Ctx.Put("dao", dao);
            BAP_QUERY_DISPLAY_TEMPLATE obj = dao.GetBAP_QUERY_DISPLAY_TEMPLATE(bap_sys_id);
            form.Ctx.Put("object", obj);
            return mapping.FindForward("success");
        }
    }
}
