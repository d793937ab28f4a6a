/*
 * Stores which report templates a unit uses within a catalog. str lists template ids separated by
 * commas, and each template's group is looked up in Stat_RptTemplates. The unit's existing
 * Stat_RptUnitRptRelate rows for every such group are removed, and then one row per listed
 * template is inserted. Nothing happens unless uid, cid and str are all non-empty.
 */
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Stat.Data;
using System;
using System.Data;
using System.Web;

namespace SolraDex.Stat.Web.MeldaLin
{
	/// <summary>
	/// 上报表
	/// </summary>
	class SaveReportAction : SolraDex.ezWeb.Controller.Action
	{
		public SaveReportAction()
		{

		}

		public override ActionForward Execute(HttpRequest request, HttpResponse response,
			ActionForm form, ActionMapping mapping)
		{
			string str = (request["str"] ?? "").Replace("'", "''");
			string uid = (request["uid"] ?? "").Replace("'", "''");
			string cid = (request["cid"] ?? "").Replace("'", "''");

			if (uid != "" && cid != "" && str != "")
			{
				string[] arr = str.Split( new char[] {','});
				// All affected groups are cleared first, in a separate pass, so that two listed
				// templates from the same group both survive. Clearing inside the insert loop
				// would delete the row just inserted for the earlier template.
				foreach (string s in arr)
				{
					string sql = "select gid from Stat_RptTemplates where tid='" + s + "'";
					DataTable dt = DataSource.ExecuteQuery(sql);
					if (dt.Rows.Count == 0)
						continue;
					string gid = dt.Rows[0][0].ToString();
					string sql1 = "select * from Stat_RptUnitRptRelate where uid='" + uid + "' and gid='" + gid + "'";
					DataTable dt1 = DataSource.ExecuteQuery(sql1);
					if (dt1.Rows.Count > 0)
					{
						string sql11 = "delete from Stat_RptUnitRptRelate where uid='" + uid + "' and gid='" + gid + "'";
						DataSource.ExecuteNonQuery(sql11);

					}
				}
				foreach (string s in arr)
				{
					string sql = "select gid from Stat_RptTemplates where tid='" + s + "'";
						DataTable dt = DataSource.ExecuteQuery(sql);
					if(dt.Rows.Count > 0)
					{
						string gid = dt.Rows[0][0].ToString();
						string ss = "insert into Stat_RptUnitRptRelate values('" + uid + "','" + cid + "','" + gid + "','" + s + "','')";
						DataSource.ExecuteNonQuery(ss);
					}
				}
			}
            return mapping.FindForward("success");
		}
	}
}
