/*
 * Tells the tree page whether any report catalog exists. It loads the catalog list through
 * Stat_RptCatalogDAO, sets HaveChild to "1" when the list has entries and to "0" when it is empty,
 * then forwards to "success".
 */
using System;
using System.Web;
using System.Collections;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;
using SolraDex.Stat.Data;

namespace SolraDex.Stat.Web.DingZhi
{
	/// <summary>
	/// TreeAction 的摘要说明。
	/// </summary>
	class TreeAction : SolraDex.ezWeb.Controller.Action
	{
		public TreeAction()
		{
		}
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			//得到域上下文对象
			IContext context = form.Ctx;

			Stat_RptCatalogDAO rptDao = new Stat_RptCatalogDAO();
			// Only the count is used, and the list itself is not put into the context.
			IList list = rptDao.GetStat_RptCatalog();

			if(list.Count>0)
				context.Put("HaveChild","1");
			else
				context.Put("HaveChild","0");
			return mapping.FindForward("success");
		}
	}
}
