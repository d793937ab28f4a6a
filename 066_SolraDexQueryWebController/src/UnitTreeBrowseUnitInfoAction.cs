/*
 * Forwards to "success" without reading the request or adding anything to the form context. The
 * mapping decides the page.
 */
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System;
using System.Web;

namespace SolraDex.Query.Web.Controller
{
    class UnitTreeBrowseUnitInfoAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            return mapping.FindForward("success");
        }
    }
}
