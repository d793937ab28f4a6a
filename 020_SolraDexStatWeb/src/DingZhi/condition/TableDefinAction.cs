/*
 * Defines an action that adds nothing of its own: Execute passes the request, response, form and
 * mapping straight to the base Action.Execute and returns the forward it yields.
 */
using System;
using System.Web;
using System.Data.SqlClient;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;

namespace SolraDex.Stat.Web.DingZhi.condition
{
	/// <summary>
	/// TableDefinAction 的摘要说明。
	/// </summary>
	class TableDefinAction : SolraDex.ezWeb.Controller.Action
	{
		public TableDefinAction()
		{
		}

		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{						
			return base.Execute(request,response,form,mapping);
		}	
	}
}
