/*
 * Edits one BAP_QUERY_PARAMETER row, identified by the bap_sys_id request value, in two passes.
 * Without an "actionUpdate" key it loads the row and the template-id name and value lists for the
 * "first" view. With the key it parses the posted form, updates the row through the DAO and
 * forwards to "success". A missing or empty bap_sys_id forwards to "error" first.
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
    public class UpdateBAP_QUERY_PARAMETERAction : SolraDex.ezWeb.Controller.Action
    {
        public UpdateBAP_QUERY_PARAMETERAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            String bap_sys_id = request["bap_sys_id"];

            if ((bap_sys_id == null) || (bap_sys_id.Length == 0))
            {
                return mapping.FindForward("error");
            }

            // The action name, a DataSource and the DAO go to the view in both passes.
            form.Ctx.Put("action", "actionUpdate");
            form.Ctx.Put("datasource", new DataSource());

            BAP_QUERY_PARAMETERDAO dao = new BAP_QUERY_PARAMETERDAO();
            form.Ctx.Put("dao", dao);

            if (request["actionUpdate"] == null)
            {
                // Element 0 of the returned pair is stored as TemplateIDnames and element 1 as
                // TemplateIDvals.
                object[] fkTemplateIDpair = dao.GetFkTemplateIDPair();
                form.Ctx.Put("TemplateIDnames", fkTemplateIDpair[0]);
                form.Ctx.Put("TemplateIDvals", fkTemplateIDpair[1]);

                BAP_QUERY_PARAMETER obj = dao.GetBAP_QUERY_PARAMETER(bap_sys_id);
                form.Ctx.Put("object", obj);


                return mapping.FindForward("first");
            }
            else
            {
                // The mapping must bind a BAP_QUERY_PARAMETERForm here, since the as-cast yields
                // null for any other form type.
                BAP_QUERY_PARAMETERForm bap_query_parameterForm = form as BAP_QUERY_PARAMETERForm;
                bap_query_parameterForm.ParseRequest(request);
                dao.Update(bap_query_parameterForm.Data, bap_sys_id);


                return mapping.FindForward("success");
            }
        }
    }
}
