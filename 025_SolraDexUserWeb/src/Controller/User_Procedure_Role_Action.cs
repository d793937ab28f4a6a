/*
 * Handles its request by forwarding straight to the "success" mapping, without reading the request
 * or putting anything into the template context.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using NVelocity.App;
using NVelocity.Context;
using NVelocity.Runtime;
using System.Web;
using SolraDex.User.Data;

using System.Data.OleDb;


namespace SolraDex.User.Web.Controller
{
    public class User_Procedure_Role_Action : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            return mapping.FindForward("success");
        }
    }
}
