/*
 * Action that does no work: it ignores the request, response and form and always forwards to the
 * "success" mapping.
 */
namespace SolraDex.User.Web.Controller
{
    using SolraDex.ezWeb.Action;
    using SolraDex.ezWeb.Controller;
    using SolraDex.Security;
    using SolraDex.User.Data;
    using System;
    using System.Runtime.CompilerServices;
    using System.Web;

    public class appointandremove_Role_Action : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            return mapping.FindForward("success");
        }
    }
}
