/*
 * Makes sure the session holds a DataSource under "ds", creating one only when absent. It then
 * copies the request's utype, which may be null, into the context and forwards to "success".
 */
using System;
using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.Dyxxgl.Data;

namespace SolraDex.Dyxxgl.Web.Unit
{
    class ToEditUnitInfoAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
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
