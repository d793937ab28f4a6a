/*
 * Prepares the shared template context for a success page and forwards to the mapping named
 * "success". It puts the request, a ViewHelper, the context itself, the current time and a new
 * DataSource into form.Ctx for the view.
 */
using System;
using System.Web;
using NVelocity;
using NVelocity.Context;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Util;
using SolraDex.Stat.Data;
namespace SolraDex.Stat.Web
{
    public class SuccessAction : SolraDex.ezWeb.Controller.Action
    {
        public SuccessAction( )
        {
        }

        public override ActionForward Execute( HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping )
        {
            form.Ctx.Put( "request" , request );
            form.Ctx.Put( "vh" , new ViewHelper() );
            // Putting the context under its own key makes it reachable from templates as ctx.
            form.Ctx.Put( "ctx" , form.Ctx );
            form.Ctx.Put( "now" , DateTime.Now );
            form.Ctx.Put( "dataSource" , new DataSource() );
            // A missing SYSTEM_ID becomes an empty string through the concatenation, so only a
            // stored value whose text is exactly "2000" redirects. Response.Redirect(url) ends the
            // response, so the success forward is not used in that case.
            if(HttpContext.Current.Session["SYSTEM_ID"]+""=="2000")
            {
                response.Redirect("/stat/statIndex.do?SystemId=2015");
            }
            return mapping.FindForward( "success" );
        }
    }
}
