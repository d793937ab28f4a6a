/*
 * Forwards straight to the "success" mapping without reading the request or touching the form
 * context.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Query.Data;

namespace SolraDex.Query.Web.Controller
{
    public class BlankAction : SolraDex.ezWeb.Controller.Action
    {
        public BlankAction()
        {
        }

        public override ActionForward Execute
            (HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            return mapping.FindForward("success");
        }
    }
}
