/*
 * Loads the notifications for the session's User_ID through ReminderNotify.getAllUsefulNotify and
 * publishes the table as "notify" with its row count as "RowNum".
 */
using System;
using System.Web;
using System.Data;
using log4net;
using ezWeb = SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.Reminder.Data;
namespace SolraDex.Reminder.Web
{
    class Reminder_NotifyAction : ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string UserID = HttpContext.Current.Session["User_ID"].ToString();
            int rowNum = 0;

            DataTable dt = ReminderNotify.getAllUsefulNotify(UserID);
            
            // RowNum stays 0 for an empty table and otherwise equals the row count.
            if (dt.Rows.Count>0)
                rowNum = dt.Rows.Count;
            form.Ctx.Put("RowNum", rowNum);
            form.Ctx.Put("notify", dt);


            return mapping.FindForward("success");

        }
    }
}
