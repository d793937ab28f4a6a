/*
 * Copies the itemid and itemxml query-string values unchanged into form.Ctx as ParameterItemId and
 * ParameterItemXml, then forwards to success. A missing value becomes an empty string.
 */
using System;
using System.Web;
using NVelocity.Context;
using System.Data.SqlClient;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Util;
using SolraDex.ezWeb.Template;

using SolraDex.Query.Data;
using SolraDex.BAP.Util;

namespace SolraDex.Query.Web.Controller
{
    public class ParameterItemEditAction : SolraDex.ezWeb.Controller.Action
    {
        public ParameterItemEditAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Only the query string is read here, not posted form fields.
            string Itemid = request.QueryString["itemid"] ?? ""; ; 
            string Itemxml = request.QueryString["itemxml"] ?? ""; ; 
            form.Ctx.Put("ParameterItemId", Itemid);
            form.Ctx.Put("ParameterItemXml", Itemxml);
            return mapping.FindForward("success");
        }
    }
}
