/*
 * Runs reminders for each user returned by GetUsefulUserIDs, one UserID at a time in row order
 * through the same Reminder data object, then forwards to "success".
 */
using System;
using System.Web;
using System.Data;
using log4net;
using ezWeb = SolraDex.ezWeb;
using SolraDex.ezWeb.Action;

namespace SolraDex.Reminder.Web
{
	public class ReminderDispatchAction : ezWeb.Controller.Action
	{
		private static ILog logger = LogManager.GetLogger(typeof(ReminderDispatchAction));
		
		public ReminderDispatchAction()
		{
		}

		public override ActionForward Execute(HttpRequest request,HttpResponse response,ActionForm form,ActionMapping mapping)
		{
			SolraDex.Reminder.Data.Reminder dal = new SolraDex.Reminder.Data.Reminder();
			DataTable dt = dal.GetUsefulUserIDs();

			for (int i = 0; i < dt.Rows.Count; i++) {
				// An exception from one user's run ends the loop, so later users are not
				// processed.
				dal.ExecuteReminderByUserID(dt.Rows[i]["UserID"].ToString());
			}

			return mapping.FindForward("success");
		}
	}
}
