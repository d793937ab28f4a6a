/*
 * Puts a new DataSource into the Velocity context under the key ds and always forwards to success.
 * The view then runs its own queries through it.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Util;
using SolraDex.Query.Data;
using SolraDex.Query.Web.Model;
using Vf = NVelocity.VelocityContext;


namespace SolraDex.Query.Web.Controller
{
	class QueryBaseAction : Action
	{
		#region Execute
		
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			((Vf)(form.Ctx)).Put("ds", new DataSource());
			return mapping.FindForward("success");
		}
		
		#endregion
		
	}
}
