/*
 * Holds eight read-only view actions, one per stat table, all built to the same pattern. Each
 * reads the key from bap_sys_id and forwards to "error" when it is missing or empty. Otherwise it
 * creates the matching DAO and loads one record by that key. It puts the DAO under "dao" and the
 * record under "object" in form.Ctx, then forwards to "success". These are the same context keys
 * the unit update action uses, so the units view and edit pages see entries with matching names.
 */
using RO=SolraDex.ezWeb.Controller;
using RA=SolraDex.ezWeb.Action;
using System;
using System.Security;
using System.Security.Permissions;

namespace SolraDex.Stat.Web.Controller
{
	#region 
	/// <summary>
	/// Shows one report catalog record found by its key.
	/// </summary>
	public class ViewStat_RptCatalogAction:RO.Action
	{
		public ViewStat_RptCatalogAction()
		{
		}
		public override RA.ActionForward Execute(System.Web.HttpRequest request,System.Web.HttpResponse response,RA.ActionForm form,RA.ActionMapping mapping)
		{
			string pKey=request["bap_sys_id"];
			// The ?? "" folds an absent parameter and an empty one into the same check, so both
			// reach the error forward.
			if((pKey??"")=="")
				return mapping.FindForward("error");
			else
			{
				SolraDex.Stat.Data.Stat_RptCatalogDAO dao=new SolraDex.Stat.Data.Stat_RptCatalogDAO();
				// The DAO is stored before the lookup, so it is already in the context when the
				// record is loaded.
				form.Ctx.Put("dao",dao);
				// No null check follows, so what the page receives when no row matches depends on
				// the DAO.
				SolraDex.Stat.Data.Stat_RptCatalog dataObject=dao.GetStat_RptCatalog(pKey);
				form.Ctx.Put("object",dataObject);
				return mapping.FindForward("success");
			}
		}
	}
	#endregion
	#region 
	/// <summary>
	/// Shows one cover definition record, with the same key check and context entries as the
	/// catalog view.
	/// </summary>
	public class ViewStat_RptCoverDfnAction:RO.Action
	{
		public ViewStat_RptCoverDfnAction()
		{
		}
		public override RA.ActionForward Execute(System.Web.HttpRequest request,System.Web.HttpResponse response,RA.ActionForm form,RA.ActionMapping mapping)
		{
			string pKey=request["bap_sys_id"];
			// A whitespace-only key is not empty, so it passes this check and goes on to the
			// lookup.
			if((pKey??"")=="")
				return mapping.FindForward("error");
			else
			{
				SolraDex.Stat.Data.Stat_RptCoverDfnDAO dao=new SolraDex.Stat.Data.Stat_RptCoverDfnDAO();
				form.Ctx.Put("dao",dao);
				SolraDex.Stat.Data.Stat_RptCoverDfn dataObject=dao.GetStat_RptCoverDfn(pKey);
				form.Ctx.Put("object",dataObject);
				return mapping.FindForward("success");
			}
		}
	}
	#endregion
	#region 
	/// <summary>
	/// Shows one cover position record by key.
	/// </summary>
	public class ViewStat_RptCoverPosAction:RO.Action
	{
		public ViewStat_RptCoverPosAction()
		{
		}
		public override RA.ActionForward Execute(System.Web.HttpRequest request,System.Web.HttpResponse response,RA.ActionForm form,RA.ActionMapping mapping)
		{
			string pKey=request["bap_sys_id"];
			if((pKey??"")=="")
				return mapping.FindForward("error");
			else
			{
				SolraDex.Stat.Data.Stat_RptCoverPosDAO dao=new SolraDex.Stat.Data.Stat_RptCoverPosDAO();
				form.Ctx.Put("dao",dao);
				SolraDex.Stat.Data.Stat_RptCoverPos dataObject=dao.GetStat_RptCoverPos(pKey);
				form.Ctx.Put("object",dataObject);
				return mapping.FindForward("success");
			}
		}
	}
	#endregion
	#region 
	/// <summary>
	/// Shows one report group record by key.
	/// </summary>
	public class ViewStat_RptGroupsAction:RO.Action
	{
		public ViewStat_RptGroupsAction()
		{
		}
		public override RA.ActionForward Execute(System.Web.HttpRequest request,System.Web.HttpResponse response,RA.ActionForm form,RA.ActionMapping mapping)
		{
			string pKey=request["bap_sys_id"];
			if((pKey??"")=="")
				return mapping.FindForward("error");
			else
			{
				SolraDex.Stat.Data.Stat_RptGroupsDAO dao=new SolraDex.Stat.Data.Stat_RptGroupsDAO();
				form.Ctx.Put("dao",dao);
				SolraDex.Stat.Data.Stat_RptGroups dataObject=dao.GetStat_RptGroups(pKey);
				form.Ctx.Put("object",dataObject);
				return mapping.FindForward("success");
			}
		}
	}
	#endregion
	#region 
	/// <summary>
	/// Shows one node-period record by key.
	/// </summary>
	public class ViewStat_RptNodePeriodsAction:RO.Action
	{
		public ViewStat_RptNodePeriodsAction()
		{
		}
		public override RA.ActionForward Execute(System.Web.HttpRequest request,System.Web.HttpResponse response,RA.ActionForm form,RA.ActionMapping mapping)
		{
			string pKey=request["bap_sys_id"];
			if((pKey??"")=="")
				return mapping.FindForward("error");
			else
			{
				SolraDex.Stat.Data.Stat_RptNodePeriodsDAO dao=new SolraDex.Stat.Data.Stat_RptNodePeriodsDAO();
				form.Ctx.Put("dao",dao);
				SolraDex.Stat.Data.Stat_RptNodePeriods dataObject=dao.GetStat_RptNodePeriods(pKey);
				form.Ctx.Put("object",dataObject);
				return mapping.FindForward("success");
			}
		}
	}
	#endregion
	#region 
	/// <summary>
	/// Shows one report template record by key.
	/// </summary>
	public class ViewStat_RptTemplatesAction:RO.Action
	{
		public ViewStat_RptTemplatesAction()
		{
		}
		public override RA.ActionForward Execute(System.Web.HttpRequest request,System.Web.HttpResponse response,RA.ActionForm form,RA.ActionMapping mapping)
		{
			string pKey=request["bap_sys_id"];
			if((pKey??"")=="")
				return mapping.FindForward("error");
			else
			{
				SolraDex.Stat.Data.Stat_RptTemplatesDAO dao=new SolraDex.Stat.Data.Stat_RptTemplatesDAO();
				form.Ctx.Put("dao",dao);
				SolraDex.Stat.Data.Stat_RptTemplates dataObject=dao.GetStat_RptTemplates(pKey);
				form.Ctx.Put("object",dataObject);
				return mapping.FindForward("success");
			}
		}
	}
	#endregion
	#region 
	/// <summary>
	/// Shows one template file record by key.
	/// </summary>
	public class ViewStat_RptTemplate_FilesAction:RO.Action
	{
		public ViewStat_RptTemplate_FilesAction()
		{
		}
		public override RA.ActionForward Execute(System.Web.HttpRequest request,System.Web.HttpResponse response,RA.ActionForm form,RA.ActionMapping mapping)
		{
			string pKey=request["bap_sys_id"];
			if((pKey??"")=="")
				return mapping.FindForward("error");
			else
			{
				SolraDex.Stat.Data.Stat_RptTemplate_FilesDAO dao=new SolraDex.Stat.Data.Stat_RptTemplate_FilesDAO();
				form.Ctx.Put("dao",dao);
				SolraDex.Stat.Data.Stat_RptTemplate_Files dataObject=dao.GetStat_RptTemplate_Files(pKey);
				form.Ctx.Put("object",dataObject);
				return mapping.FindForward("success");
			}
		}
	}
	#endregion
	#region 
	/// <summary>
	/// Shows one report unit. Unlike the unit update action, it does no UnitType lookup and always
	/// forwards to "success" for a non-empty key.
	/// </summary>
	public class ViewStat_RptUnitsAction:RO.Action
	{
		public ViewStat_RptUnitsAction()
		{
		}
		public override RA.ActionForward Execute(System.Web.HttpRequest request,System.Web.HttpResponse response,RA.ActionForm form,RA.ActionMapping mapping)
		{
			string pKey=request["bap_sys_id"];
			if((pKey??"")=="")
				return mapping.FindForward("error");
			else
			{
				SolraDex.Stat.Data.Stat_RptUnitsDAO dao=new SolraDex.Stat.Data.Stat_RptUnitsDAO();
				form.Ctx.Put("dao",dao);
				SolraDex.Stat.Data.Stat_RptUnits dataObject=dao.GetStat_RptUnits(pKey);
				// Only "dao" and "object" are set here, with no Uid, datasource or ds entries, so
				// a page that needs those gets nothing from this action.
				form.Ctx.Put("object",dataObject);
				return mapping.FindForward("success");
			}
		}
	}
	#endregion
}
