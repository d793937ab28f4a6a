/*
 * Runs a query filtered by the param request value, with single quotes doubled and null treated as
 * empty. The resulting DataTable goes to the view as Div1 before the action forwards to "success".
 */
using System;
using System.Web;
using System.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;


namespace SolraDex.Stat.Web.DingZhi.condition
{
	/// <summary>
	/// Div1 的摘要说明。
	/// </summary>
	class Div1Action : SolraDex.ezWeb.Controller.Action
	{
		public Div1Action()
		{
		}

		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			//传递客户端传上来的表代码
			string paramvalue =request["param"];

			//获取模型文件记录
			string strsql ="select fntname,fntdesc,fntyp where fnttyp = '"+(paramvalue ?? "").Replace("'", "''")+"'";

			// No rows are checked here; whatever ExecuteQuery returns goes to the view.
			DataTable tbls = DataSource.ExecuteQuery(strsql);

			//传递得到的表代码.
			IContext context = form.Ctx;
			context.Put("Div1",tbls);
			
			return mapping.FindForward("success");
		}
	}
}
