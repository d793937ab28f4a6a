/*
 * Forwards every request straight to the mapping's "success" target, without reading the request,
 * the response or the form.
 */
using System;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
namespace SolraDex.GBDataMove.Web.ExportData
{
    class DanweiSelectAction : SolraDex.ezWeb.Controller.Action
    {

        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            return mapping.FindForward("success");
        }
    }
   

}
