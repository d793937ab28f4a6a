/*
 * Builds one page of users for the user list. The static ListBAP_User gathers the group, search
 * text, node, location, page, sort and copy-user values from the request, with session fallbacks.
 * It queries SSOBAP_USERDAO in single sign-on mode and BAP_USERDAO otherwise, puts the paging
 * values and rows into the form context, and then picks the "first" or "success" forward.
 */
namespace SolraDex.User.Web.Controller
{
	using System;
	using System.Web;
	using SolraDex.ezWeb.Controller;
	using SolraDex.ezWeb.Action;
	using System.Collections;
	using SolraDex.User.Data;
	using SolraDex.User.Web.SSOWebService;


	/// <summary>
	/// 用户 Action
	/// </summary>
	public class ListBAP_USER_DIVAction : SolraDex.ezWeb.Controller.Action
	{
		public ListBAP_USER_DIVAction()
		{
		}

		/// <summary>
		/// 执行列出用户操作
		/// </summary>
		/// <param name="request">Http Request</param>
		/// <param name="response">Http Response</param>
		/// <param name="form"></param>
		/// <param name="mapping"></param>
		/// <returns></returns>
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			return ListBAP_User(request, response, form, mapping);
		}

		public static ActionForward ListBAP_User(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			BAP_USERDAO objectdao = new BAP_USERDAO();
			int pageSize = int.Parse(HttpContext.Current.Session["PageSize"].ToString());
			IList objects = new ArrayList();
			int pageno = 0;
			int recodeCount = 0;
			string groupid = "";
			string name = "";
			string NodeId = "";
			string LocationID = "";
			if (request["CurrentGroupID"] != null)
				groupid = request["CurrentGroupID"].ToString();
			if (request["searchDetail"] != null)
				name = request["searchDetail"].ToString();
			// An empty or missing CurrentNodeID falls back to session NODE_ID, and LocationID
			// below falls back to LOCATION_ID in the same way. Either ToString throws if its
			// session key is missing.
			if ((request["CurrentNodeID"] ?? "") != "")
				NodeId = request["CurrentNodeID"].ToString();
			else
				NodeId = HttpContext.Current.Session["NODE_ID"].ToString();
			if (request["LocationID"] != null && (request["LocationID"] ?? "") != "")
				LocationID = request["LocationID"].ToString();
			else
				LocationID = HttpContext.Current.Session["LOCATION_ID"].ToString();
			if (request["pageno"] != null)
				pageno = int.Parse(request["pageno"]);
			string sort = request.QueryString["sort"];
			form.Ctx.Put("sort", "desc");
			// The all-zero GUID is cleared to an empty group id before any DAO call.
			if (groupid.Trim() == "00000000-0000-0000-0000-000000000000")
			{
				groupid = "";
			}
			string copyUserId = "";
			if (request["copyUserId"] != null)
			{
				copyUserId = request["copyUserId"] ?? "";
			}
			// A non-empty UserID overrides copyUserId.
			if ((request["UserID"] ?? "") != "")
			{
				copyUserId = request["UserID"] ?? "";
			}
			if (new Root.LogonAction().CheckIsSSOMode())
			{
				SSOBAP_USERDAO SSOObjectdao = new SSOBAP_USERDAO();
				// A non-empty session OPPNODE overrides the node from the request. It is removed
				// after the query, so it applies only once.
				if (string.Concat(HttpContext.Current.Session["OPPNODE"]) != "")
				{
					NodeId = HttpContext.Current.Session["OPPNODE"].ToString();
				}
				if (sort == null)
					objects = SSOObjectdao.GetPageUserByGroupID(pageno, pageSize, ref recodeCount, groupid, NodeId, name, null, copyUserId, LocationID);
				else
				{
					if (sort.EndsWith("asc"))
						form.Ctx.Put("sort", "desc");
					else
						form.Ctx.Put("sort", "asc");
					objects = SSOObjectdao.GetPageUserByGroupID(pageno, pageSize, ref recodeCount, groupid, NodeId, name, sort, copyUserId, LocationID);
				}
				HttpContext.Current.Session.Remove("OPPNODE");
			}
			else
			{
				// The non-SSO queries take only the group and name, so NodeId, LocationID and
				// copyUserId have no effect on this path.
				if (sort == null)
					objects = objectdao.GetPageUserByGroupID(pageno, pageSize, ref recodeCount, groupid, name);
				else
				{
					if (sort.EndsWith("asc"))
						form.Ctx.Put("sort", "desc");
					else
						form.Ctx.Put("sort", "asc");
					objects = objectdao.GetPageUserByGroupIDByorder(pageno, pageSize, ref recodeCount, sort, groupid, name);
				}

			}
			// Example: 0 rows leave pageCount at 1, so the view gets pageLast 0 and no nextPageno.
			int pageCount = 1;
			if (recodeCount > pageSize)
				pageCount = recodeCount % pageSize == 0 ? recodeCount / pageSize : recodeCount / pageSize + 1;
			form.Ctx.Put("currentPageno", pageno + 1);
			if (pageno > 0)
				form.Ctx.Put("prePageno", pageno - 1);
			if (pageno < pageCount - 1)
				form.Ctx.Put("nextPageno", pageno + 1);
			form.Ctx.Put("pageCount", pageCount);
			form.Ctx.Put("pageLast", pageCount - 1);
			form.Ctx.Put("objects", objects);
			form.Ctx.Put("objectdao", objectdao);
			form.Ctx.Put("datasource", new DataSource());
			form.Ctx.Put("pageno", pageno);
			// A copy-user id or an AddUserToRole parameter selects "first". This also holds when
			// the id came from UserID.
			if (copyUserId != "" || request["AddUserToRole"] != null)
			{
				return mapping.FindForward("first");
			}
			else
			{
				return mapping.FindForward("success");
			}
		}
	}
}
