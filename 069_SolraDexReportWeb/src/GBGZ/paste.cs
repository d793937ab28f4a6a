/*
 * Prepares the context for a page view. It puts the requested page path, a new DataSource instance
 * and a freshly generated GUID into the form context, then always forwards to "success".
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using NVelocity;
using SolraDex.Report.Data;
using System.Web;


namespace SolraDex.Report.Web.GBGZ
{
    class paste : SolraDex.ezWeb.Controller.Action 
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string pagepath = request["pagepath"] ?? "";
           
            form.Ctx.Put("DataSource", new DataSource());
            form.Ctx.Put("DataPage", pagepath);
            form.Ctx.Put("GUID", Guid.NewGuid());
            return mapping.FindForward("success");
        }
    }
}
