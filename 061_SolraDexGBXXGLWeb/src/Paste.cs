/*
 * Sends requests whose session has no User to the login page with the lowercased request path in
 * ret. Otherwise it places the action itself, a new DataSource, the platform newline and a fresh
 * GUID string into the form context, then forwards to "success".
 */
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb;
using System.Web;
using System;

namespace SolraDex.GBXXGL.Web
{
	public class Paste : SolraDex.ezWeb.Controller.Action
	{
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
            if (System.Web.HttpContext.Current.Session["User"] == null)
            {
                string _loginPage = "/logon.do";
                string returnUrl = request.Path.ToLower();
                response.Redirect(_loginPage + "?ret=" + returnUrl);
                response.End();
            }

			form.Ctx.Put("this", this);
			form.Ctx.Put("dataSource", new DataSource());
			form.Ctx.Put("Line", Environment.NewLine);
			form.Ctx.Put("newGUID", System.Guid.NewGuid().ToString());

			return mapping.FindForward("success");
		}

	}
}
