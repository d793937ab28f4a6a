/*
 * Handles two request types. "person" puts the result of checking one person against a template
 * into "TemplateCheck" and forwards to "success". "init" calls InitWhere.Init and forwards to
 * "null". Any other type forwards to "success" with nothing added.
 */
using System;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Web;
using SolraDex.Query.Data;
using SolraDex.Query.Web.Model;
using System.Web.SessionState;
using SolraDex.Query.Web.Model.Template;
namespace SolraDex.Query.Web.Controller.TemplateDesign
{
    public class getIncludeReasonAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string action = request["type"];
            if (action == "person")
            {
                string a00 = request["personA00"];
                string templateId = request["templateId"];
                form.Ctx.Put("TemplateCheck", QueryInclude.personCheck(a00, templateId));
            } 
            else if (action == "init")
            {
                InitWhere.Init();
                return mapping.FindForward("null");
            }
            return mapping.FindForward("success");
        }
    }
}
