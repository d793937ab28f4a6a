/*
 * Puts a "UserID" entry into the form context, set from a local value and not from the request or
 * session, then forwards to "success".
 */
using System;
using System.Web;
using log4net;
using ezWeb = SolraDex.ezWeb;
using SolraDex.ezWeb.Action;

namespace SolraDex.Reminder.Web
{
    class ModReminderNotify : ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string UserID = "";
            form.Ctx.Put("UserID", UserID);
            return mapping.FindForward("success");
        }
    }
}
