/*
 * Prepares the top list page of a condition query. GroupID, top and PartyFlag are read from the
 * request, with the form context as fallback. The first template type row of the group, ordered by
 * pindex, is placed as the single item of the all list. The resolved PartyFlag, top and GroupID
 * are written back to the context before InfoQueryAction.PutLists fills the remaining lists.
 */
using System;
using System.Collections;
using SolraDex.Dyxxgl.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Web;
using System.Data;

namespace SolraDex.Dyzhcx.Web.Common.Query
{
	/// <summary>
	/// 选择条件查询结果集的列表页面
	/// </summary>
	public class InfoQueryListtopAction : SolraDex.ezWeb.Controller.Action
	{
		/// <summary>
		/// Action的执行
		/// </summary>
		public override ActionForward Execute( HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			string groupid = string.Concat(request["GroupID"], "");
			string top = string.Concat(request["top"], "");
			string strD00 = request["strD00"];
			
			form.Ctx.Put("strD00", strD00);

			if (groupid == "")
			{
				groupid = string.Concat(form.Ctx.Get("GroupID"), "");
			}
			if (top == "")
			{
				top = string.Concat(form.Ctx.Get("top"), "");
			}
			string partyFlag = string.Concat(request["PartyFlag"],"");
			if (partyFlag == "")
			{
				partyFlag = string.Concat(form.Ctx.Get("PartyFlag"), "");
			}
			form.Ctx.Put("PartyFlag", partyFlag);
			if (groupid != null && groupid != "")
			{
				// This filters on s_LeadAttention_Group.GroupID, whereas the result-list action
				// filters on QueryGroupID. Single quotes in the id are doubled before it is
				// concatenated into the SQL.
				string strSQL = "select * from BAP_CT_QUERY_TEMPLATE_TYPE "
								+ " inner join s_LeadAttention_Group on s_LeadAttention_Group.QueryGroupID ="
								+ "BAP_CT_QUERY_TEMPLATE_TYPE.CodeID "
								+ " where s_LeadAttention_Group.GroupID "
								+ " = '" + groupid.Replace("'", "''") + "' order by pindex";
				DataTable dt = SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery(strSQL);
				BAP_CT_QUERY_TEMPLATE_TYPE bp = new BAP_CT_QUERY_TEMPLATE_TYPE();
				// With no matching row, the added item keeps its default CodeID and CodeName.
				if (dt.Rows.Count > 0)
				{
					bp.CodeID = new Guid(dt.Rows[0]["CodeID"].ToString());
					bp.CodeName = dt.Rows[0]["CodeName"].ToString();
				}
				IList list = new ArrayList();
				list.Add(bp);
				form.Ctx.Put("all", list);
			}
			else
			{
				IList list = new ArrayList();
				form.Ctx.Put("all", list);
			}

			// An empty top is stored as the text "all", so the view never receives an empty top
			// value.
			if (top != null && top != "")
			{
				form.Ctx.Put("top", top);
			}
			else
			{
				form.Ctx.Put("top", "all");
			}
			form.Ctx.Put("GroupID", groupid);
			InfoQueryAction.PutLists(form);
			return mapping.FindForward("success");
		}
	}
}
