/*
 * Loads one BAP_CT_QUERY_TEMPLATE_TYPE row, identified by the bap_sys_id request value, and hands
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
    public class ViewBAP_CT_QUERY_TEMPLATE_TYPEAction : SolraDex.ezWeb.Controller.Action
    {
        public ViewBAP_CT_QUERY_TEMPLATE_TYPEAction()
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
            BAP_CT_QUERY_TEMPLATE_TYPEDAO dao = new BAP_CT_QUERY_TEMPLATE_TYPEDAO();
            form.Ctx.Put("dao", dao);
            BAP_CT_QUERY_TEMPLATE_TYPE obj = dao.GetBAP_CT_QUERY_TEMPLATE_TYPE(bap_sys_id);
            form.Ctx.Put("object", obj);
            return mapping.FindForward("success");
        }
    }
}
