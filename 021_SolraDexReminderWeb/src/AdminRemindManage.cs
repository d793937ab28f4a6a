/*
 * Forwards to "success" after adding a "Status" session entry and then removing it, so the session
 * ends the request with no "Status" key.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Collections.Generic;
using log4net;
using ezWeb = SolraDex.ezWeb;
using SolraDex.ezWeb.Action;


namespace SolraDex.Reminder.Web
{
    class AdminRemindManage : ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            HttpSessionState session = HttpContext.Current.Session;
            session.Add("Status", "on");

            session.Remove("Status");
            return mapping.FindForward("success");
        }
    }
}
