/*
 * Reads the comma-separated group list from Constant.StatGrop, builds a quoted SQL IN list, and
 * puts the matching Daily_RptGroups rows, ordered by cmpodr, into the view context as "table"
 * before forwarding to success.
 */
using System;
using NVelocity;
using NVelocity.App;
using NVelocity.Context;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Util;
using System.Web;
using SolraDex.Daily.Data;

namespace SolraDex.Daily.Web
{
	internal class CellListAction: SolraDex.ezWeb.Controller.Action
	{
		public override ActionForward Execute(HttpRequest request,  HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			Constant constant = new Constant();

			string temp = constant.StatGrop;

			string[] tempArray = temp.Split(',');

			string tempStr = string.Empty;

			for(int i = 0;i<tempArray.Length;i++)
			{
				// Each id is quoted and its apostrophes are doubled, so "a,b'c" becomes
				// 'a','b''c',.
				tempStr = tempStr + "'"+tempArray[i].Replace("'", "''") +"',";
			}

			// Strips the trailing comma so the IN list is valid.
			tempStr = tempStr.TrimEnd(',');

			form.Ctx.Put("table", SolraDex.Daily.Data.DataSource.ExecuteQuery(string.Format("select * from Daily_RptGroups where gid in({0}) order by cmpodr", tempStr)));

			return mapping.FindForward("success");
		}
	}
}
