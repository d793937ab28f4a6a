/*
 * Puts a new DataSource and the id parameter, or an empty string if it is absent, into the
 * template context. It then forwards to the mapping named by the forward parameter.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Log;
using SolraDex.ezWeb.Util;
using NVelocity;
using NVelocity.App;
using NVelocity.Context;

namespace SolraDex.User.Web.Controller
{
	public class SelectNodeAction : Action
	{
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			form.Ctx.Put("dataSource", new SolraDex.User.DataSource());

			form.Ctx.Put("id", request.Params["id"] ?? "");

			// The forward name is taken straight from the request with no default.
			string forward
				= request["forward"];

			return mapping.FindForward(forward);
		}
	}
}
