/*
 * Passes the request's utype to the view, using an empty string when it is missing, and forwards
 * to success.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Dyxxgl.Data;
using NVelocity.Context;

namespace SolraDex.Dyxxgl.Web.Unit
{
    class ShowOrgansUnitByUtypeAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            form.Ctx.Put("utype", request["utype"] ?? string.Empty);
            return mapping.FindForward("success");
        }
    }
}
