/*
 * Shows the user-group view without any data of its own: Execute always returns the success
 * forward and puts nothing into the context.
 */
using System;
using System.Web;
using NVelocity.Context;
using System.Web.SessionState;
using SolraDex.ezWeb.Util;
using SolraDex.Security;
using SolraDex.ezWeb.Util;
using SolraDex.User.Data;
using log4net;
using SolraDex.ezWeb.Log;
using SolraDex.ezWeb.Action;

namespace SolraDex.User.Web.Controller
{
    public class bap_user_group_viewAction :SolraDex.ezWeb.Controller.Action
    {
        public override SolraDex.ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            return mapping.FindForward("success");
        }
    }
}
