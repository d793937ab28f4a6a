/*
 * Action that does no work of its own and always forwards to the "success" mapping.
 */
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace SolraDex.Report.Web 
{
	/// <summary>
	/// HomeAction 的摘要说明。
	/// </summary>
	internal class HomeAction : SolraDex.ezWeb.Controller.Action
	{
	

		public HomeAction()
		{
		}


		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			return mapping.FindForward("success");
		}
	}
}
