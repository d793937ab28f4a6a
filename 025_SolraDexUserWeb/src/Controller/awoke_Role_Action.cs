/*
 * Action with an empty body: whatever the request, response or form hold, Execute always forwards
 * to the "success" mapping unchanged.
 */
namespace SolraDex.User.Web.Controller
{
    using SolraDex.ezWeb.Action;
    using SolraDex.ezWeb.Controller;
    using SolraDex.ezWeb.Log;
    using SolraDex.Security;
    using SolraDex.User.Data;
    using SolraDex.User.Web.Controller.Root;
    using System;
    using System.Web;

    public class awoke_Role_Action : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            return mapping.FindForward("success");
        }
    }
}
