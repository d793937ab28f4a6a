/*
 * Copies each CName/CValue row of dbo.s_Constant into the current session as strings; any failure
 * is only logged, and entries stored before it stay in place.
 */
using System;
using System.Web;
using System.Data;
using log4net;
using log4net.Config;

namespace SolraDex.User.Web.Common
{
	internal class S_Constant : ZENVEREX.Common.SessionUtil
	{
		public static ILog log = log4net.LogManager.GetLogger(typeof(S_Constant));

		public static void Init()
		{
			try
			{
				DataTable sc = DataSource.ExecuteQuery("SELECT CName,CValue FROM dbo.s_Constant");
				for (int i = 0; i < sc.Rows.Count; i++)
				{
					// Concatenating with an empty string turns DBNull into empty text; when a
					// CName repeats, the last row's value is kept.
					HttpContext.Current.Session["" + sc.Rows[i]["CName"]] = "" + sc.Rows[i]["CValue"];
				}
			}
			catch(Exception e)
			{
				log.Error(e.Message);
				log.Error(e.StackTrace);
			}
		}
	}
}
