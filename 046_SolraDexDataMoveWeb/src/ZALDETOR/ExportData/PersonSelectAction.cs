/*
 * Forwards every request straight to the "success" mapping, without reading the request or putting
 * anything into the view context.
 */
using System;
       
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;
using SolraDex.DataMove.Data;

namespace SolraDex.DataMove.Web.ZALDETOR.ExportData
{
    class PersonSelectAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            return mapping.FindForward("success");
        }
    }
}
