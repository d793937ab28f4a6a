/*
 * Puts a new DataMoveObbevik DataSource object into the context under DataSource and always
 * forwards to success, without reading the request.
 */
using System;
using System.Web;


using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

using SolraDex.GBXXGL.Data.DataMoveObbevik;



namespace SolraDex.GBXXGL.Web.DataMoveObbevik
{
    class ExportPanel : SolraDex.ezWeb.Controller.Action
    {
        public override SolraDex.ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response,
          SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            form.Ctx.Put("DataSource", new SolraDex.GBXXGL.Data.DataMoveObbevik.DataSource());
            return mapping.FindForward("success");
        }
    }

   
}
