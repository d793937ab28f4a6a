/*
 * Does no work of its own: Execute ignores the request and the form and always forwards to
 * success, leaving everything to the view mapped to that forward.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;
using SolraDex.BAP.Util;

namespace SolraDex.Query.Web.Controller
{
    public class ConditionQueryAction : SolraDex.ezWeb.Controller.Action
    {
        public ConditionQueryAction() { }
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            return mapping.FindForward("success");
        }
    }
}
