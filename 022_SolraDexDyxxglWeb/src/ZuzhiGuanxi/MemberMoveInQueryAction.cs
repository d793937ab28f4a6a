/*
 * Does no work of its own: every request forwards directly to the mapping's "success" entry, and
 * the view supplies the page.
 */
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using NVelocity.Context;
using SolraDex.Dyxxgl.Data.ZuzhiGuanxi;
using System;

namespace SolraDex.Dyxxgl.Web.ZuzhiGuanxi
{
    class MemberMoveInQueryAction : Action
    {

        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            return mapping.FindForward("success");
        }


    }
}
