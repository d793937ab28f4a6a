/*
 * Only forwards to "success" without reading the request, so the page behind that mapping is shown
 * as is.
 */
using System;
using NVelocity;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Util;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Web;


namespace SolraDex.GBDataMove.Web.ExportData
{
    class PersonSelectAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            return mapping.FindForward("success");
        }
    }
}
