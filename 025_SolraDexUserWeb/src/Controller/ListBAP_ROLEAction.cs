/*
 * Lists one page of roles. Execute reads the page number and sort from the request and the page
 * size from the session, and queries BAP_ROLEDAO in every mode. It derives paging values for the
 * view, then picks the forward from the single sign-on mode and the IsShowIframe parameter.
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
	///  角色 Action
	/// </summary>
	public class ListBAP_ROLEAction : SolraDex.ezWeb.Controller.Action
	{
		public ListBAP_ROLEAction()
		{

		}

		/// <summary>
		/// 执行列出角色操作
		/// </summary>
		/// <param name="request">Http Request</param>
		/// <param name="response">Http Response</param>
		/// <param name="form"></param>
		/// <param name="mapping"></param>
		/// <returns></returns>
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			BAP_ROLEDAO objectdao = new BAP_ROLEDAO();
			int pageSize = int.Parse(HttpContext.Current.Session["PageSize"].ToString());
			IList objects;
			int pageno = 0;
			int recodeCount = 0;
			if (request.Params["pageno"] != null)
				pageno = int.Parse(request.Params["pageno"]);
			string sort = request.QueryString["sort"];
			form.Ctx.Put("sort", "desc");
			// Without a sort the plain GetPage runs. With a sort, the sorted query runs and the
			// context gets the opposite direction as the next sort.
			if (sort == null)
				objects = objectdao.GetPage(pageno, pageSize, ref recodeCount);
			else
			{
				if (sort.EndsWith("asc"))
					form.Ctx.Put("sort", "desc");
				else
					form.Ctx.Put("sort", "asc");
				objects = objectdao.GetPageBAP_ROLESort(pageno, pageSize, ref recodeCount, sort);

			}
			// The SSO mode only sets the SSOFlag string here; the role query above runs the same
			// way in both modes.
			string isSSO = "";
			if (new Root.LogonAction().CheckIsSSOMode())
			{
				isSSO = "true";
			}
			else
			{
				isSSO = "false";
			}
			form.Ctx.Put("SSOFlag", isSSO);
			// The paging arithmetic matches the other list actions: 7 rows at 5 per page give 7 /
			// 5 + 1 = 2 pages and pageLast 1.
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
			form.Ctx.Put("menuList", "true");
			//单点登录
			if (new Root.LogonAction().CheckIsSSOMode())
			{
				// initURI points back at this action with IsShowIframe=true, so that follow-up
				// request passes the check below and takes the "success" forward.
				form.Ctx.Put("initURI", "/user/ListBAP_ROLE.do?IsShowIframe=true");
				if (request["IsShowIframe"] != null)
				{
					// Only on this path is the location id taken from session OPP_LOCATION_ID, and
					// it is put as the raw session object.
					form.Ctx.Put("locationid", HttpContext.Current.Session["OPP_LOCATION_ID"]);
					return mapping.FindForward("success");
				}
				else
					return mapping.FindForward("first");
			}
			else
				return mapping.FindForward("success");
		}
	}
}
