/*
 * Prepares the report-catalog tree page: it builds a Stat_RptCatalogDAO, puts the full catalog
 * table into the NVelocity context as "nodes" and the DAO itself as "dao", then forwards to
 * "success".
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;
using SolraDex.Stat.Data;

namespace SolraDex.Stat.Web.DingZhi
{
	/// <summary>
	/// CatalogTreeAction 的摘要说明。
	/// </summary>
	class CatalogTreeAction : SolraDex.ezWeb.Controller.Action
	{
		public CatalogTreeAction()
		{
		}
		
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			Stat_RptCatalogDAO dao = new Stat_RptCatalogDAO();

			IContext context = form.Ctx;			
			context.Put("nodes", dao.GetStat_RptCatalogTable());
			context.Put("dao", dao);

			return mapping.FindForward("success");
		}
	}
}
