/*
 * Edits one BAP_QUERY_TEMPLATE_RELATION row, identified by the bap_sys_id request value, in two
 * passes. Without an "actionUpdate" key it loads the row plus two name and value lists, one for
 * template ids and one for display-template ids, for the "first" view. With the key it parses the
 * posted form, updates the row through the DAO and forwards to "success". A missing or empty
 * bap_sys_id forwards to "error" first.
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
    public class UpdateBAP_QUERY_TEMPLATE_RELATIONAction : SolraDex.ezWeb.Controller.Action
    {
        public UpdateBAP_QUERY_TEMPLATE_RELATIONAction()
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

            BAP_QUERY_TEMPLATE_RELATIONDAO dao = new BAP_QUERY_TEMPLATE_RELATIONDAO();
            form.Ctx.Put("dao", dao);

            if (request["actionUpdate"] == null)
            {
                // Each pair is split the same way: element 0 becomes the names entry and element 1
                // the values entry.
                object[] fkTemplateIDpair = dao.GetFkTemplateIDPair();
                form.Ctx.Put("TemplateIDnames", fkTemplateIDpair[0]);
                form.Ctx.Put("TemplateIDvals", fkTemplateIDpair[1]);
                object[] fkDisplayTemplateIDpair = dao.GetFkDisplayTemplateIDPair();
                form.Ctx.Put("DisplayTemplateIDnames", fkDisplayTemplateIDpair[0]);
                form.Ctx.Put("DisplayTemplateIDvals", fkDisplayTemplateIDpair[1]);

                BAP_QUERY_TEMPLATE_RELATION obj = dao.GetBAP_QUERY_TEMPLATE_RELATION(bap_sys_id);
                form.Ctx.Put("object", obj);


                return mapping.FindForward("first");
            }
            else
            {
                // The mapping must bind a BAP_QUERY_TEMPLATE_RELATIONForm here, since the as-cast
                // yields null for any other form type.
                BAP_QUERY_TEMPLATE_RELATIONForm bap_query_template_relationForm = form as BAP_QUERY_TEMPLATE_RELATIONForm;
                bap_query_template_relationForm.ParseRequest(request);
                dao.Update(bap_query_template_relationForm.Data, bap_sys_id);


                return mapping.FindForward("success");
            }
        }
    }
}
