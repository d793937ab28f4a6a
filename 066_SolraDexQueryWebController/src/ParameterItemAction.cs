/*
 * Forwards straight to the "success" mapping without reading the request or touching form.Ctx, so
 * the view renders with whatever context it already has.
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
    public class ParameterItemAction : SolraDex.ezWeb.Controller.Action
    {
        public ParameterItemAction()
        { }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            return mapping.FindForward("success");
        }
    }
}
