/*
 * Loads one group by the id in the query string and hands the template the group, the DAO that
 * loaded it and a new DataSource, then forwards to "success".
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using NVelocity.App;
using NVelocity.Context;
using NVelocity.Runtime;
using System.Web;
using SolraDex.User.Data;

namespace SolraDex.User.Web.Controller
{
    public class ViewBAP_GROUPSAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
        

            
            BAP_GROUPSDAO objectdao = new BAP_GROUPSDAO();
            form.Ctx.Put("objectdao", objectdao);

            
            // The id is read from the query string only, so an id sent in a form post is not seen.
            BAP_GROUPS obj = objectdao.GetBAP_GROUPS(request.QueryString["id"]);
            form.Ctx.Put("object", obj);
            
            form.Ctx.Put("datasource", new DataSource());
            return mapping.FindForward("success");
        }
    }
}
