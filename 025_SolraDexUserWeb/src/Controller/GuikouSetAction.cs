/*
 * Lists all BJ108 records for the page. The list from GetBJ108 goes under objects, and the same
 * DAO instance is put under dao for the view.
 */
using System;
using System.Web;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.User.Data;
using System.Collections;

namespace SolraDex.User.Web.Controller
{
	/// <summary>
	/// 列出归口 GuikouSetAction 的摘要说明。
	/// </summary>
	public class GuikouSetAction : SolraDex.ezWeb.Controller.Action
	{
		//构造函数
		public GuikouSetAction()
		{
		}

		/// <summary>
		/// 查询方法
		/// </summary>
		/// <param name="request">Http请求</param>
		/// <param name="response">Http响应</param>
		/// <param name="form">表单对象</param>
		/// <param name="mapping">映射对象</param>
		/// <returns>返回值</returns>
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
            BJ108DAO thedao = new  BJ108DAO();
			// GetBJ108 takes no filter here, so the page receives every record the DAO returns.
			IList sqllist=thedao.GetBJ108();
			form.Ctx.Put("objects",sqllist);
			form.Ctx.Put("dao",thedao);
			return mapping.FindForward("success");
		}
	}
}
