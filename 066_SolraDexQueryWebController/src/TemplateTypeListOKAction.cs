/*
 * Forwards straight to "success" without reading the request or putting anything into the form
 * context. The mapping alone decides which page is shown.
 */
using System;
using System.Web;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

namespace SolraDex.Query.Web.Controller
{
    public class TemplateTypeListOKAction : SolraDex.ezWeb.Controller.Action
    {
        public TemplateTypeListOKAction() { }
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            return mapping.FindForward("success");
        }
    }
}
