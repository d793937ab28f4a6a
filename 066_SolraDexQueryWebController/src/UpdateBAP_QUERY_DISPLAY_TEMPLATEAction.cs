/*
 * Edits one BAP_QUERY_DISPLAY_TEMPLATE row, identified by the bap_sys_id request value, in two
 * passes. A request without an "actionUpdate" key loads the row for the "first" view. A request
 * that carries the key parses the posted form, writes it back through the DAO and forwards to
 * "success". A missing or empty bap_sys_id forwards to "error" before any context is filled.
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
    public class UpdateBAP_QUERY_DISPLAY_TEMPLATEAction : SolraDex.ezWeb.Controller.Action
    {
        public UpdateBAP_QUERY_DISPLAY_TEMPLATEAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            String bap_sys_id = request["bap_sys_id"];

            if ((bap_sys_id == null) || (bap_sys_id.Length == 0))
            {
                return mapping.FindForward("error");
            }

            // The view receives the action name, a DataSource and the DAO in both passes.
            form.Ctx.Put("action", "actionUpdate");
            form.Ctx.Put("datasource", new DataSource());

            BAP_QUERY_DISPLAY_TEMPLATEDAO dao = new BAP_QUERY_DISPLAY_TEMPLATEDAO();
            form.Ctx.Put("dao", dao);

            if (request["actionUpdate"] == null)
            {

                BAP_QUERY_DISPLAY_TEMPLATE obj = dao.GetBAP_QUERY_DISPLAY_TEMPLATE(bap_sys_id);
                form.Ctx.Put("object", obj);


                return mapping.FindForward("first");
            }
            else
            {
                // The mapping must bind a BAP_QUERY_DISPLAY_TEMPLATEForm here, since the as-cast
                // yields null for any other form type.
                BAP_QUERY_DISPLAY_TEMPLATEForm bap_query_display_templateForm = form as BAP_QUERY_DISPLAY_TEMPLATEForm;
                bap_query_display_templateForm.ParseRequest(request);
                dao.Update(bap_query_display_templateForm.Data, bap_sys_id);


                return mapping.FindForward("success");
            }
        }
    }
}
