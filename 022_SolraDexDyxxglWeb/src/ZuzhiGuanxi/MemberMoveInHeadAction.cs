/*
 * Does no work of its own: every request is forwarded straight to the mapping's "success" target,
 * so only the view configured for that forward is shown.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Data.Person;
using SolraDex.Dyxxgl.Data.Common;
using SolraDex.ezWeb.Log;
using SolraDex.DXA.Adapter.JalviRex;
using SolraDex.Dyxxgl.Data.ZuzhiGuanxi;

namespace SolraDex.Dyxxgl.Web.ZuzhiGuanxi
{
    public class MemberMoveInHeadAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {       
            return mapping.FindForward("success");
        }

    }
}
