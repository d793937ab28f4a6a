/*
 * Handles the home request without reading the request or the form, and always returns the
 * mapping's "success" forward so the view configured for it is shown.
 */
using System;
using System.Web;

using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Util;

using SolraDex.Stat.Data;

namespace SolraDex.Stat.Web
{
	/// <summary>
	/// HomeAction 的摘要说明
	/// </summary>
	internal class HomeAction:SolraDex.ezWeb.Controller.Action
	{
		public HomeAction ()
		{
		}

		public override ActionForward Execute(HttpRequest request, HttpResponse response,ActionForm form,ActionMapping mapping)
		{
			return mapping .FindForward ("success");
		}
	}
}
