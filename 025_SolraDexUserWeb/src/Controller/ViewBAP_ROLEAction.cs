/*
 * Loads one role by the id in the query string and hands the template the role, the DAO that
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
    public class ViewBAP_ROLEAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
        

            
            BAP_ROLEDAO objectdao = new BAP_ROLEDAO();
            form.Ctx.Put("objectdao", objectdao);

            
            // The id is read from the query string only, so an id sent in a form post is not seen.
            BAP_ROLE obj = objectdao.GetBAP_ROLE(request.QueryString["id"]);
            form.Ctx.Put("object", obj);
            
            form.Ctx.Put("datasource", new DataSource());
            return mapping.FindForward("success");
        }
    }
}
