/*
 * Loads report templates for the template tree. With no gid, or an empty one, every template goes
 * into the context as "nodes"; otherwise only that group's templates are loaded, through
 * GetStat_RptTemplatesTableByGid. The DAO is exposed as "dao" and the action forwards to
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
	/// TemplatesTreeAction 的摘要说明。
	/// </summary>
	class TemplatesTreeAction : SolraDex.ezWeb.Controller.Action
	{
		public TemplatesTreeAction()
		{
		}
		
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			//报表分组Id:为空时查询所有的模板,否则查询指定分组下的报表
			string gId = "";
			if(request["gid"] != null)
				gId=request["gid"].ToString();

			Stat_RptTemplatesDAO dao = new Stat_RptTemplatesDAO();

			IContext context = form.Ctx;
			
			// A missing gid and an empty gid are treated alike and select all templates.
			if (gId == "")
			{
				context.Put("nodes", dao.GetStat_RptTemplatesTable());
			} 
			else context.Put("nodes", dao.GetStat_RptTemplatesTableByGid(gId));

			context.Put("dao", dao);

			return mapping.FindForward("success");
		}
	}
}
