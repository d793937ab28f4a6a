/*
 * Decides which of three maintenance tabs the current user sees. For each of three function IDs it
 * asks Function.IsHasPrivilege about the session's USER_ID; each grant sets a flag name and adds
 * one to a count. The count picks the tab image, and the flags, a DataSource and the node organ
 * list go into the view context.
 */
using System;
using NVelocity.Context;
using SolraDex.ezWeb.Controller;

namespace SolraDex.Dyzhcx.Web.Default2014.InfoBrowse
{
	public class InfoBrowseAction : SolraDex.ezWeb.Controller.Action
	{
		public override SolraDex.ezWeb.Action.ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response,SolraDex.ezWeb.Action.ActionForm form,SolraDex.ezWeb.Action.ActionMapping mapping)
		{
			// The session keeps a DataSource under "ds", created only when it is missing.
			if(System.Web.HttpContext.Current.Session["ds"] == null)
			{
				System.Web.HttpContext.Current.Session["ds"]=new SolraDex.Dyzhcx.Data.DataSource();
			}
			// USER_ID must already be in session for this to succeed.
			string userID=System.Web.HttpContext.Current.Session["USER_ID"].ToString();
			string functionPartyManage = "";
			string functionOrganizationBuild = "";
			string functionIdeologyBuild = "";
			int finalCount = 0;

			#region "党组织建设信息维护"
			//党组织建设信息维护
			string privilegeManageFunctionID = "62A9A151-197C-4E81-B177-27D205E8893C";
			SolraDex.Dyzhcx.Data.Function uf = new SolraDex.Dyzhcx.Data.Function();
			bool hasOnePrivilege = uf.IsHasPrivilege(privilegeManageFunctionID,userID);

			if(hasOnePrivilege)
			{
				functionPartyManage = "partymanage";
				finalCount = finalCount + 1;
			}
			#endregion

			#region "组织检查（组织建设信息维护）"
			//组织检查（组织建设信息维护）
			string privilegeOrganizationBuildFunctionID = "A9F0631F-BCF3-48EA-AD34-B461ECDE1E7F";
			uf = new SolraDex.Dyzhcx.Data.Function();
			hasOnePrivilege = uf.IsHasPrivilege(privilegeOrganizationBuildFunctionID,userID);

			if(hasOnePrivilege)
			{
				functionOrganizationBuild = "zuzhijianshe";
				finalCount = finalCount + 1;
			}
			#endregion

			#region "两项建设（组织建设信息维护）"
			//两项建设（组织建设信息维护）
			string privilegeIdeologyBuildFunctionID = "8ABDD9AA-6B80-4649-9A08-C6566289EAD0";
			uf = new SolraDex.Dyzhcx.Data.Function();
			hasOnePrivilege = uf.IsHasPrivilege(privilegeIdeologyBuildFunctionID,userID);

			if(hasOnePrivilege)
			{
				functionIdeologyBuild = "liangxinjianshe";
				finalCount = finalCount + 1;
			}
			#endregion

			// finalCount ranges from 0 to 3; two grants give functionNum "2.gif" and an image path
			// ending in tab-2.gif.
			form.Ctx.Put("functionNum",finalCount+".gif");
			form.Ctx.Put("flagPM", functionPartyManage);
			form.Ctx.Put("flagZZ", functionOrganizationBuild);
			form.Ctx.Put("flagLX", functionIdeologyBuild);
			form.Ctx.Put("imgUrl", "/modules/dyzhcx/images/tab-"+finalCount+".gif");
			form.Ctx.Put("dataSource", new SolraDex.Dyzhcx.Data.DataSource());
			form.Ctx.Put("organs", SolraDex.Dyzhcx.Web.Common.Query.InfoQueryAction.NodeOrgans());

			return mapping.FindForward("success");
		}
	}
}
