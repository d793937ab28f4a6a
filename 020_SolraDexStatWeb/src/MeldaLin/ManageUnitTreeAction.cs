/*
 * Supplies one level of the unit tree to the view. The session's node and system ids select the
 * top units when parentid is missing, empty or the fixed root id; otherwise the children of
 * parentid are loaded. When a uid is given, its Stat_RptUnitRel rows are also put in the context
 * as "ds", but only if there are any.
 */
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Stat.Data;
using System.Web;
using System;

namespace SolraDex.Stat.Web.MeldaLin
{
	/// <summary>
	/// 管理角度上报数据
	/// </summary>
	class ManageUnitTreeAction:SolraDex.ezWeb.Controller.Action
	{
		public ManageUnitTreeAction()
		{

		}
        // ezWeb 会调用这个方法，由此可以找到调用类
		public override ActionForward Execute(HttpRequest request, HttpResponse response, 
			ActionForm form, ActionMapping mapping)
		{
			string nodeID = System.Web.HttpContext.Current.Session["NODE_ID"] + "";
			string sysid = System.Web.HttpContext.Current.Session["SYSTEM_ID"] + "";
			// An empty uid is handled the same way as a missing one.
			string uid = ((request["uid"] ?? "").Equals("")) ? null : (request["uid"].ToString());
			if (uid != null)
			{
				uid = request["uid"].ToString().Replace("'", "''");

				string sql22 = "select * from Stat_RptUnitRel where uid='" + uid + "'";
				System.Data.DataTable dt = DataSource.ExecuteQuery(sql22);
				if (dt.Rows.Count > 0)
				{
					form.Ctx.Put("ds", dt);
				}

			}
			string parentid = ((request["parentid"] ?? "").Equals("")) ? null : (request["parentid"].ToString());

			Stat_RptUnitsDAO page = new Stat_RptUnitsDAO();

			if ((parentid == "" || parentid == "{00000000-0000-0000-0000-000000000000}") || parentid == null)
			{
				
				form.Ctx.Put("nodes", page.GetUnitRel(nodeID, sysid));
			}
			else
			{
				form.Ctx.Put("nodes", page.GetChildUnitRel(parentid));
				
			}
			form.Ctx.Put("dao", page);
			return mapping.FindForward("success");
		}
	}
}
