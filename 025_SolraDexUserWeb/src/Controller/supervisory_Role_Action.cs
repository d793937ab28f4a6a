/*
 * Forwards every request straight to "success" without reading the request or changing the form
 * context.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.User.Data;

namespace SolraDex.User.Web.Controller
{
	public class supervisory_Role_Action:Action
    {
		public override ActionForward Execute(System.Web.HttpRequest request,System.Web.HttpResponse response,ActionForm form,ActionMapping mapping)
        {
			return mapping.FindForward("success");
        }
	}
}
