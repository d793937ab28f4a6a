/*
 * Prepares the user list page. In single sign-on mode it asks the user-center web service for the
 * current user's systems and keeps one of the selected rows per location. It puts those rows into
 * the form context with the node and location. In every mode it adds the departments of the
 * session node from NodeGroups and forwards to "success".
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
	using System.Configuration;
	using System.Data;

	/// <summary>
	/// 用户 Action
	/// </summary>
	public class ListBAP_USERAction : SolraDex.ezWeb.Controller.Action
	{
		public ListBAP_USERAction()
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
			//如果启用单点登录，绑定该角色下的用户从业务系统获得
			//如果没有打开单点登录开关使用普通登录
			if (new Root.LogonAction().CheckIsSSOMode())
			{
				UserCenterService objectdao = new UserCenterService();
				// The service URL comes from the SSO_ServicePath app setting, and a missing
				// setting makes ToString throw. The empty proxy sends the call directly, without
				// the system proxy.
				string strWebServicePath = ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
				objectdao.Proxy = System.Net.GlobalProxySelection.GetEmptyWebProxy();
				objectdao.Url = strWebServicePath;
				DataTable allSys = objectdao.GET_USER_SYSTEM(string.Concat(HttpContext.Current.Session["USER_ID"])).Tables[0];
				// Select sorts the matching rows by locationid. The loop below depends on this
				// order, because it drops a row only when its locationid equals that of the last
				// kept row.
				DataRow[] msdr = allSys.Select("systemid=4011", "locationid");
				IList settedLocation = new ArrayList();
				string SSOAgencyID = "";
				// Example: sorted locationids A, A, B keep the first A row and the B row.
				// SSOAgencyID starts empty, so the first row is always kept unless its locationid
				// is empty.
				for (int i = 0; i < msdr.Length; i++)
				{
					if (SSOAgencyID != msdr[i]["locationid"].ToString())
					{
						settedLocation.Add(msdr[i]);
						SSOAgencyID = msdr[i]["locationid"].ToString();
					}
				}
				form.Ctx.Put("SSOFlag", "true");
				form.Ctx.Put("a", settedLocation);
				// This reads session OPPNODE, not the OPP_NODE used by the group actions, and a
				// missing or empty value falls back to NODE_ID. ListBAP_USER_DIVAction removes
				// OPPNODE.
				if (string.Concat(HttpContext.Current.Session["OPPNODE"]) != "")
					form.Ctx.Put("OppNodeID", string.Concat(System.Web.HttpContext.Current.Session["OPPNODE"]));
				else
					form.Ctx.Put("OppNodeID", string.Concat(System.Web.HttpContext.Current.Session["NODE_ID"]));
				if (string.Concat(HttpContext.Current.Session["LOCATION_ID"]) != "")
					form.Ctx.Put("LocationID", string.Concat(HttpContext.Current.Session["LOCATION_ID"]));
			}
			// The raw session NODE_ID is passed, so a missing one still runs the query, with an
			// empty NodeID.
			form.Ctx.Put("groups", NodeGroups(HttpContext.Current.Session["NODE_ID"]));
			return mapping.FindForward("success");
		}

		/// <summary>
		/// The node's departments (GroupID, GroupName) in their order, for the department selects of the user and department pages
		/// </summary>
		public static DataTable NodeGroups(object nodeid)
		{
			// nodeid + "" turns null into an empty string. The value is sent as a SQL parameter
			// rather than placed in the query text, and rows come back ordered by sequence.
			return SolraDex.BAP.Util.DB.DataSource.ExecuteQuery("select GroupID, GroupName from BAP_GROUPS where NodeID = @NodeID order by sequence",
				CommandType.Text, new[] { new System.Data.SqlClient.SqlParameter("@NodeID", nodeid + "") });
		}
	}
}
