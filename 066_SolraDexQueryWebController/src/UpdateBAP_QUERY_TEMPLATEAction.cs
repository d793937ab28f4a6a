/*
 * Edits one BAP_QUERY_TEMPLATE row, identified by the bap_sys_id request value, in two passes.
 * Without an "actionUpdate" key it loads the row and the type-id name and value lists for the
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
    public class UpdateBAP_QUERY_TEMPLATEAction : SolraDex.ezWeb.Controller.Action
    {
        public UpdateBAP_QUERY_TEMPLATEAction()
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

            BAP_QUERY_TEMPLATEDAO dao = new BAP_QUERY_TEMPLATEDAO();
            form.Ctx.Put("dao", dao);

            if (request["actionUpdate"] == null)
            {
                // Element 0 of the returned pair is stored as TypeIDnames and element 1 as
                // TypeIDvals.
                object[] fkTypeIDpair = dao.GetFkTypeIDPair();
                form.Ctx.Put("TypeIDnames", fkTypeIDpair[0]);
                form.Ctx.Put("TypeIDvals", fkTypeIDpair[1]);

                BAP_QUERY_TEMPLATE obj = dao.GetBAP_QUERY_TEMPLATE(bap_sys_id);
                form.Ctx.Put("object", obj);


                return mapping.FindForward("first");
            }
            else
            {
                // The mapping must bind a BAP_QUERY_TEMPLATEForm here, since the as-cast yields
                // null for any other form type.
                BAP_QUERY_TEMPLATEForm bap_query_templateForm = form as BAP_QUERY_TEMPLATEForm;
                bap_query_templateForm.ParseRequest(request);
                dao.Update(bap_query_templateForm.Data, bap_sys_id);


                return mapping.FindForward("success");
            }
        }
    }
}
