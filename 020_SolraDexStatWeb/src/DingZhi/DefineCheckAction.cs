/*
 * Prepares the custom-validation page. The requested curTid goes into the template context as
 * curTid, and every row of Stat_RptCheckScope and Stat_RptCheckType goes in as objects and Types.
 * The Stat_RptCheckCdt rows whose tid matches go in as Checks, and the success forward renders
 * them all. Rows are copied one by one from each DataTable into an ArrayList.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Data;

using NVelocity;
using NVelocity.App;
using NVelocity.Runtime;
using NVelocity.Context;


using SolraDex.ezWeb.Controller;

using SolraDex.ezWeb.Action;
using System.Collections;

namespace SolraDex.Stat.Web.DingZhi
{
	/// <summary>
	/// 自定义验证
	/// </summary>
	internal class DefineCheckAction : SolraDex.ezWeb.Controller.Action
	{
		public DefineCheckAction()
		{
	
		}

		public override   SolraDex.ezWeb.Action.ActionForward Execute(HttpRequest request, 
			HttpResponse response, 
			SolraDex.ezWeb.Action.ActionForm form,
			SolraDex.ezWeb.Action.ActionMapping mapping) 
		{
			string tid=request["curTid"];

			form.Ctx.Put("curTid" ,tid);

			DataTable stable=DataSource.ExecuteQuery("SELECT * FROM Stat_RptCheckScope");
			int len=stable.Rows.Count;
			IList objects=new ArrayList();
			for(int i=0;i<len;i++)
			{
				objects.Add(stable.Rows[i]);
			}
			form.Ctx.Put("objects" ,objects);

			DataTable stabletype=DataSource.ExecuteQuery("SELECT * FROM Stat_RptCheckType");
			len=stabletype.Rows.Count;
			IList Types=new ArrayList();
			for(int i=0;i<len;i++)
			{
				Types.Add(stabletype.Rows[i]);
			}
			form.Ctx.Put("Types" ,Types);


			// Single quotes are doubled so the value stays inside the SQL literal; for example,
			// O'X becomes O''X. A missing curTid matches rows whose tid is the empty string.
			string safeTid=tid==null?"":tid.Replace("'","''");
			DataTable stablechkTab=DataSource.ExecuteQuery("SELECT * from Stat_RptCheckCdt where tid ='"+safeTid+"'");
			len=stablechkTab.Rows.Count;
			IList Checks=new ArrayList();
			for(int i=0;i<len;i++)
			{
				string t=stablechkTab.Rows[i]["CheckCdt"].ToString();
				Checks.Add(stablechkTab.Rows[i]);
			}
			form.Ctx.Put("Checks" ,Checks);

			return mapping.FindForward("success");
		}

	}

}
