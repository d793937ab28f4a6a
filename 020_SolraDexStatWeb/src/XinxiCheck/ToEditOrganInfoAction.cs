/*
 * Makes sure the session holds a DataSource under "ds", creating one on the first request of a
 * session. It then forwards to "success" without touching the form or the request.
 */
using System;
using NVelocity;
using NVelocity.Context;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Stat.Data;
using System.Web;

using SolraDex.ezWeb.Util;
using SolraDex.Stat.Web.Model;
using System.Data.OleDb;


using ICSharpCode.SharpZipLib.Zip;




namespace SolraDex.Stat.Web.XinxiCheck
{
    class ToEditOrganInfoAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute( System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping )
        {
            // An existing DataSource is reused across requests in the same session. Only a missing
            // entry is replaced.
            if (HttpContext.Current.Session["ds"] == null)
            {
                HttpContext.Current.Session["ds"] = new DataSource();
            }          
            return  mapping.FindForward( "success" );
        }
    }
}
