/*
 * Builds the group list for the condition-query result page. A QueryGroupID from the request or
 * form context selects the joined template type row, which becomes the single item of the
 * context's all list. InfoQueryAction.PutLists then fills the page's other lists, and strD00 is
 * passed to the context unchanged.
 */
using System;
using System.Collections;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyzhcx.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Web;
using System.Data;

namespace SolraDex.Dyzhcx.Web.Common.Query
{
	public class InfoQueryListAction : SolraDex.ezWeb.Controller.Action
	{
		/// <summary>
		/// 执行条件查询结果集页面的action
		/// </summary>
		public override ActionForward Execute( 
            HttpRequest request, 
            HttpResponse response, 
            ActionForm form, 
            ActionMapping mapping)
		{
            string groupid = string.Concat(request["QueryGroupID"], "");
			string strD00 = request["strD00"];
			
			form.Ctx.Put("strD00", strD00);
			
			if (groupid == "")
			{
				groupid = string.Concat(form.Ctx.Get("QueryGroupID"), "");
			}
			// groupid cannot be null after string.Concat, so only the empty test matters here; an
			// empty id yields an empty all list.
			if (groupid != null && groupid != "")
			{
				string strSQL = "select * from BAP_CT_QUERY_TEMPLATE_TYPE  inner join s_LeadAttention_Group on s_LeadAttention_Group.QueryGroupID ="
					+ "BAP_CT_QUERY_TEMPLATE_TYPE.CodeID "
					+ " where s_LeadAttention_Group.QueryGroupID "
					+ " = '" + groupid.Replace("'", "''") + "' order by pindex";
				DataTable dt = SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery(strSQL);
				SolraDex.Dyxxgl.Data.BAP_CT_QUERY_TEMPLATE_TYPE bp = new SolraDex.Dyxxgl.Data.BAP_CT_QUERY_TEMPLATE_TYPE();
				// When the join returns no row, an unfilled BAP_CT_QUERY_TEMPLATE_TYPE is still
				// added, so all then holds one default item rather than none.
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
			
			InfoQueryAction.PutLists(form);
			return mapping.FindForward("success");
		}
	}
}
