/*
 * Deletes one or several BAP_QUERY_TEMPLATE_RELATION records named by the bap_sys_id request
 * field, then forwards to success. A missing or empty id goes to the error forward instead.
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
	public class DeleteBAP_QUERY_TEMPLATE_RELATIONAction : Action
	{
		public DeleteBAP_QUERY_TEMPLATE_RELATIONAction()
		{
		}

		#region Execute
		
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			String bap_sys_id = request["bap_sys_id"];

			// The null-coalescing turns both a missing and an empty bap_sys_id into the error case
			// before any DAO is created.
			if("" == (bap_sys_id ?? ""))
				return mapping.FindForward("error");

			BAP_QUERY_TEMPLATE_RELATIONDAO dao = new BAP_QUERY_TEMPLATE_RELATIONDAO();
			// Only a comma after the first character selects DeleteArray, as in "a,b". A single
			// id, or a value that starts with a comma, is passed unchanged to Delete.
			if(bap_sys_id.IndexOf(",")>0)
				dao.DeleteArray(bap_sys_id);
			else
				dao.Delete(bap_sys_id);

			return mapping.FindForward("success");
		}
		
		#endregion
		
		
	}
}
