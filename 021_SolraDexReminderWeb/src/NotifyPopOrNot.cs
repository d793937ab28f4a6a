/*
 * Reads or sets the notify status for the session's User_ID through ReminderNotify. Without a
 * status request value it loads the stored status; with one it writes that value and returns it as
 * given. Either way the result goes to form.Ctx as "Status".
 */
using System;
using System.Web;
using log4net;
using ezWeb = SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.Reminder.Data;
namespace SolraDex.Reminder.Web
{
    public class NotifyPopOrNot : ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string status = "";
            string UserID = HttpContext.Current.Session["User_ID"].ToString();
            ReminderNotify dal = new ReminderNotify();
            if (request["status"] == null)
            {
                // 读取操作

                status = dal.GetNotifyStatus(UserID);

            }
            else
            {
                // 修改操作

                status = request["status"].ToString();  
                dal.WriteNotifyStatus(status,UserID);


            }
            form.Ctx.Put("Status", status);

            return mapping.FindForward("success");

        }
    }
}
