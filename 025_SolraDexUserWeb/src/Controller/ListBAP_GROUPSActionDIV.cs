/*
 * Builds one page of groups for the group list. The static ListBAP_GROUPS reads the page number
 * and sort from the request and the page size from the session. It queries SSOBAP_GROUPSDAO in
 * single sign-on mode and BAP_GROUPSDAO otherwise, then derives paging values and puts them into
 * the form context with the rows. The sort value put in context is the opposite of the requested
 * one, so the page can offer the reversed order. Execute only delegates, and other code can call
 * the static method directly.
 */
namespace SolraDex.User.Web.Controller
{
	using System;
	using System.Web;
	using SolraDex.ezWeb.Controller;
	using SolraDex.ezWeb.Action;
	using SolraDex.User.Data;
	using System.Collections;
	using SolraDex.User.Web.SSOWebService;

	/// <summary>
	/// 用户组 Action
	/// </summary>
	public class ListBAP_GROUPSActionDIV: SolraDex.ezWeb.Controller.Action
	{
		public ListBAP_GROUPSActionDIV()
		{
		}

		/// <summary>
		/// 执行列出用户组操作
		/// </summary>
		/// <param name="request">Http Request</param>
		/// <param name="response">Http Response</param>
		/// <param name="form"></param>
		/// <param name="mapping"></param>
		/// <returns></returns>
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			return ListBAP_GROUPS(request, response, form, mapping);
		}

		public static ActionForward ListBAP_GROUPS(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			BAP_GROUPSDAO objectdao = new BAP_GROUPSDAO();
			// Session PageSize must be present and numeric; otherwise ToString or int.Parse throws
			// before any query runs.
			int pageSize = int.Parse(HttpContext.Current.Session["PageSize"].ToString());
			IList objects;
			int pageno = 0;
			int recodeCount = 0;
			// pageno is zero-based, and a missing value means the first page. A non-numeric value
			// makes int.Parse throw.
			if (request.Params["pageno"] != null)
				pageno = int.Parse(request.Params["pageno"]);
			string sort = request.QueryString["sort"];
			// This is the default sort hint when no sort was requested; it is overwritten below
			// when one was.
			form.Ctx.Put("sort", "desc");

			//如果没有打开单点登录开关使用普通登录
			if (new Root.LogonAction().CheckIsSSOMode())
			{
				SSOBAP_GROUPSDAO SSOObjectdao = new SSOBAP_GROUPSDAO();
				form.Ctx.Put("SSOFlag", "true");
				// Request values win. Empty ones fall back to session LOCATION_ID and NODE_ID,
				// whose ToString throws if those keys are missing.
				string nodeID = request["nodeid"] ?? "";
				string locationID = request["locationid"] ?? "";
				if (locationID == string.Empty || locationID == null)
				{
					locationID = HttpContext.Current.Session["LOCATION_ID"].ToString();
				}
				form.Ctx.Put("locationid", locationID);
				if (nodeID == "") nodeID = HttpContext.Current.Session["NODE_ID"].ToString();
				// A non-empty session OPP_NODE overrides even a nodeid given in the request.
				if (string.Concat(HttpContext.Current.Session["OPP_NODE"]) != "")
				{
					nodeID = HttpContext.Current.Session["OPP_NODE"].ToString();
				}
				// Both branches call the same SSO method with the requested sort, which is null
				// here; only the sort hint they put in context differs.
				if (sort == null)
					objects = SSOObjectdao.SSOGetPageBAP_GROUPSSort(pageno, pageSize, ref recodeCount, sort, nodeID, locationID);
				else
				{
					// For example, a requested "name asc" gives the hint "desc", and any value not
					// ending in "asc" gives "asc".
					if (sort.EndsWith("asc"))
						form.Ctx.Put("sort", "desc");
					else
						form.Ctx.Put("sort", "asc");
					objects = SSOObjectdao.SSOGetPageBAP_GROUPSSort(pageno, pageSize, ref recodeCount, sort, nodeID, locationID);
				}
				// Removing OPP_NODE makes its override apply to this one listing only.
				HttpContext.Current.Session.Remove("OPP_NODE");
			}
			else
			{
				if (sort == null)
					objects = objectdao.GetPageBAP_GROUPS(pageno, pageSize, ref recodeCount);
				else
				{
					if (sort.EndsWith("asc"))
						form.Ctx.Put("sort", "desc");
					else
						form.Ctx.Put("sort", "asc");
					objects = objectdao.GetPageBAP_GROUPSSort(pageno, pageSize, ref recodeCount, sort);
				}
			}
			// Example: 25 rows at 10 per page give 25 % 10 = 5, so 2 + 1 = 3 pages and pageLast 2.
			// With 10 rows or fewer, including none, pageCount stays 1.
			int pageCount = 1;
			if (recodeCount > pageSize)
				pageCount = recodeCount % pageSize == 0 ? recodeCount / pageSize : recodeCount / pageSize + 1;
			form.Ctx.Put("currentPageno", pageno + 1);
			// prePageno and nextPageno are put only when such a page exists. On page 0 of 3 the
			// context gets nextPageno 1 and no prePageno.
			if (pageno > 0)
				form.Ctx.Put("prePageno", pageno - 1);
			if (pageno < pageCount - 1)
				form.Ctx.Put("nextPageno", pageno + 1);
			form.Ctx.Put("pageCount", pageCount);
			form.Ctx.Put("pageLast", pageCount - 1);
			form.Ctx.Put("objects", objects);
			// The non-SSO DAO is put even in SSO mode, together with a new DataSource, for the
			// view to use.
			form.Ctx.Put("objectdao", objectdao);
			form.Ctx.Put("datasource", new DataSource());
			form.Ctx.Put("pageno", pageno);

			return mapping.FindForward("success");
		}
	}
}
