/*
 * Action that reads nothing from the request, session or form and always forwards to "success", so
 * the mapped page is shown as is.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Log;
using SolraDex.User.Data;

namespace SolraDex.User.Web.Controller
{
    class User_cadre_Manage_Action : SolraDex.ezWeb.Controller.Action
    {
        public User_cadre_Manage_Action()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            return mapping.FindForward("success");
        }
    }
}
