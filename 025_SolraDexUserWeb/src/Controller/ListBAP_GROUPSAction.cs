/*
 * Prepares the group list page. Execute only delegates to the static ListBAP_GROUPS, which in
 * single sign-on mode copies the node and location from the session into the form context and then
 * always forwards to "success". Outside that mode the context receives nothing.
 */
namespace SolraDex.User.Web.Controller
{
	using System;
	using System.Web;
	using SolraDex.ezWeb.Controller;
	using SolraDex.ezWeb.Action;
	using SolraDex.User.Data;
	using SolraDex.User.Web.SSOWebService;

	/// <summary>
	/// 用户组 Action
	/// </summary>
	public class ListBAP_GROUPSAction : SolraDex.ezWeb.Controller.Action
	{
		public ListBAP_GROUPSAction()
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
			//如果没有打开单点登录开关使用普通登录
			if (new Root.LogonAction().CheckIsSSOMode())
			{
				// string.Concat turns a missing session value into an empty string, so a null
				// OPP_NODE falls back to NODE_ID. OPP_NODE stays in the session here;
				// ListBAP_GROUPSActionDIV reads it and removes it.
				if (string.Concat(HttpContext.Current.Session["OPP_NODE"]) != "")
					form.Ctx.Put("OPP_NODE", string.Concat(HttpContext.Current.Session["OPP_NODE"]));
				else
					form.Ctx.Put("OPP_NODE", string.Concat(HttpContext.Current.Session["NODE_ID"]));
				form.Ctx.Put("SSOFlag", "true");
				// LocationID is put only when the session holds a non-empty value, so the page may
				// get no LocationID at all.
				if (string.Concat(HttpContext.Current.Session["LOCATION_ID"]) != "")
					form.Ctx.Put("LocationID", string.Concat(HttpContext.Current.Session["LOCATION_ID"]));
			}

			return mapping.FindForward("success");
		}
	}
}
