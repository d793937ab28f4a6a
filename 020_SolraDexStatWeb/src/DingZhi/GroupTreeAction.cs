/*
 * Loads report groups for the group tree. With no cid, or an empty one, all groups go into the
 * context as "nodes"; otherwise only the groups for that cid are loaded, through
 * GetStat_RptGroupsTableByCid. The DAO is also exposed as "dao".
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;
using SolraDex.Stat.Data;

namespace SolraDex.Stat.Web.DingZhi
{
	/// <summary>
	/// GroupTreeAction 的摘要说明。
	/// </summary>
	class GroupTreeAction : SolraDex.ezWeb.Controller.Action
	{
		public GroupTreeAction()
		{
		}
		
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			// 获取报表体系
			string cId = "";
			// A missing cid and an empty cid both leave cId as the empty string, so both select
			// the unfiltered table.
			if(request["cid"] != null)
				cId=request["cid"].ToString();

			Stat_RptGroupsDAO dao = new Stat_RptGroupsDAO();

			IContext context = form.Ctx;	
			if (cId == "")
			{
				context.Put("nodes", dao.GetStat_RptGroupsTable());
			} else context.Put("nodes", dao.GetStat_RptGroupsTableByCid(cId));

			context.Put("dao", dao);

			return mapping.FindForward("success");
		}
	}
}
