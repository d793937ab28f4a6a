/*
 * Forwards to the "success" view without reading the request, only placing a new DataSource in the
 * context for the template to query.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using NVelocity.Context;
using System.Web;
using SolraDex.Dyzhcx.Data;

namespace SolraDex.Dyzhcx.Web.Paster
{
	/// <summary>
	/// 空列表跳转
	/// </summary>
	public class NullAction:SolraDex.ezWeb.Controller.Action
	{
		public NullAction()
		{
		}
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			string target = "success";

            form.Ctx.Put("dataSource", new DataSource());
			return mapping.FindForward(target);
		}
	}
}
