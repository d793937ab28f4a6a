/*
 * Does no work of its own: every request goes to the view mapped as success, with nothing put into
 * the form context.
 */
namespace SolraDex.User.Web.Controller
{
    using System;
    using System.Web;
    using SolraDex.ezWeb.Action;
    using SolraDex.ezWeb.Controller;
    using SolraDex.User.Data;

    public class education_Role_Action : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            return mapping.FindForward("success");
        }
    }
}
