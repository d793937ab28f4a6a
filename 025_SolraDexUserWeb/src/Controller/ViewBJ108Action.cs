/*
 * Shows one BJ108 record. Execute reads bap_sys_id and forwards to "error" when it is missing or
 * empty. Otherwise it loads the record by that id and puts the record and its DAO into the form
 * context for the "success" page.
 */
namespace SolraDex.User.Web.Controller
{
	using System;
	using SolraDex.User.Data;
	using SolraDex.ezWeb.Controller;
	using SolraDex.ezWeb.Action;
	using System.Web;
	
	public class ViewBJ108Action: SolraDex.ezWeb.Controller.Action
	{
		public ViewBJ108Action()
		{
		}

		/// <summary>
		/// 执行查看显示操作
		/// </summary>
		/// <param name="request">Http Request</param>
		/// <param name="response">Http Response</param>
		/// <param name="form"></param>
		/// <param name="mapping"></param>
		/// <returns></returns>
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			String id = request["bap_sys_id"] ?? "";
			// The check runs before any DAO is created, so an empty id never reaches GetBJ108.
			if (id == "") return mapping.FindForward("error");
			BJ108DAO dao = new BJ108DAO();
			form.Ctx.Put("dao", dao);

			BJ108 object_ = dao.GetBJ108(id);
			form.Ctx.Put("object", object_);

			return mapping.FindForward("success");
		}
	}
}
