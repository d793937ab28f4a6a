/*
 * Makes sure the session holds a DataSource under "ds", then passes the request's utype to the
 * view and forwards to success.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;
using SolraDex.Dyxxgl.Data;

namespace SolraDex.Dyxxgl.Web.Unit
{
    public class EditUnitInfoAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // The instance is created only on the first request of a session and reused
            // afterwards.
            if (HttpContext.Current.Session["ds"] == null)
            {
                HttpContext.Current.Session["ds"] = new SolraDex.Dyxxgl.Data.DataSource();
            }

            string utype = request["utype"];
            form.Ctx.Put("utype", utype);
            return mapping.FindForward("success");
        }
    }
}
