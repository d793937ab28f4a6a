/*
 * Forwards straight to "success" without reading the request or setting any context values.
 */
using System;
using System.Web;

using SolraDex.GBXXGL.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

namespace SolraDex.GBXXGL.Web.Controller
{
    public class ListBJ76Action : Action
    {
        public ListBJ76Action()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response,
                   ActionForm form, ActionMapping mapping)
        {
            return mapping.FindForward("success");
        }
    }
}
