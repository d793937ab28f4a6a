/*
 * Loads one BAP_QUERY_PARAMETER row, identified by the bap_sys_id request value, and hands it with
 * its DAO to the "success" view through form.Ctx.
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
    public class ViewBAP_QUERY_PARAMETERAction : SolraDex.ezWeb.Controller.Action
    {
        public ViewBAP_QUERY_PARAMETERAction()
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
            BAP_QUERY_PARAMETERDAO dao = new BAP_QUERY_PARAMETERDAO();
            form.Ctx.Put("dao", dao);
            BAP_QUERY_PARAMETER obj = dao.GetBAP_QUERY_PARAMETER(bap_sys_id);
            form.Ctx.Put("object", obj);
            return mapping.FindForward("success");
        }
    }
}
