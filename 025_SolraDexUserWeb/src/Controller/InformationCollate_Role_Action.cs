/*
 * Forwards every request straight to the "success" mapping without reading the request, the form
 * or the session, so the mapped page gets no prepared context values.
 */
namespace SolraDex.User.Web.Controller
{
	using System;
	using SolraDex.User.Data;
	using SolraDex.ezWeb.Controller;
	using SolraDex.ezWeb.Action;
	using System.Web;


	public class informationCollate_Role_Action : SolraDex.ezWeb.Controller.Action
	{

		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{

			return mapping.FindForward("success");
		}
	}
}
