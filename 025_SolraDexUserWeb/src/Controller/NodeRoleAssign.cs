/*
 * Prepares the role assignment page for one user. Execute stores a given userid in the form
 * context and the session. In single sign-on mode it then reads the user's existing role relations
 * from the user-center web service; otherwise it loads all roles and the user's role ids from the
 * data layer. It adds the SSO flag, the div URL and fixed paging values, then forwards to
 * "success".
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
	using System.Data;

	public class NodeRoleAssign : SolraDex.ezWeb.Controller.Action
	{
		/// <summary>
		/// divURL
		/// </summary>
		private string url = "/user/RoleAssign.do";

		public NodeRoleAssign()
		{
		}

		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{

			Z_NodeTreeDAO objectdao = new Z_NodeTreeDAO();

			int pageSize = 100000;
			int recodeCount = 0;

			int pageno = 0;
			if (request.Params["pageno"] != null)
				pageno = int.Parse(request.Params["pageno"]);
			string sort = request.QueryString["sort"];
			form.Ctx.Put("sort", "desc");
			string boolSSOOrNot;
			// Session CurrentUser is set only when a non-empty userid arrives; otherwise the value
			// from an earlier request stays.
			if (request["userid"] != null && (request["userid"] ?? "") != "")
			{
				form.Ctx.Put("userid", request["userid"].ToString());
				HttpContext.Current.Session["CurrentUser"] = request["userid"].ToString();
			}
			if (new Root.LogonAction().CheckIsSSOMode())
			{
				boolSSOOrNot = "true";
				UserCenterService SSOObjectdao = new UserCenterService();
				string strWebServicePath = System.Configuration.ConfigurationManager.AppSettings["SSO_ServicePath"].ToString();
				SSOObjectdao.Proxy = System.Net.GlobalProxySelection.GetEmptyWebProxy();
				SSOObjectdao.Url = strWebServicePath;
				if (request["userid"] != null && (request["userid"] ?? "") != "")
				{
					// existNRLN is put only when a userid is given, as the row collection of the
					// first returned table.
					DataTable existNRLN = SSOObjectdao.GetALLUserRelationOfRole(request["userid"] ?? "").Tables[0];
					form.Ctx.Put("existNRLN", existNRLN.Rows);
				}
			}
			else
			{
				BAP_ROLEDAO roleDAO = new BAP_ROLEDAO();
				BAP_USER_ROLEDAO userRoleDao = new BAP_USER_ROLEDAO();
				// GetPage, called without paging arguments, loads the role list. roleidList below
				// holds the user's role ids as the single string returned by MakeRoleIDsByUserID.
				IList objects = roleDAO.GetPage();
				form.Ctx.Put("objects", objects);
				boolSSOOrNot = "false";
				if (request["userid"] != null && (request["userid"] ?? "") != "")
				{
					string UserRoleIDs = userRoleDao.MakeRoleIDsByUserID(request["userid"].ToString());
					form.Ctx.Put("roleidList", UserRoleIDs);
				}

			}
			form.Ctx.Put("IsSSO", boolSSOOrNot);
			form.Ctx.Put("divurl", url);
			// recodeCount stays 0 in this method, so pageCount is always 1 and pageLast 0, and the
			// pageSize of 100000 never takes part in the arithmetic.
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
			form.Ctx.Put("objectdao", objectdao);
			form.Ctx.Put("datasource", new DataSource());
			form.Ctx.Put("pageno", pageno);



			return mapping.FindForward("success");
		}
	}
}
