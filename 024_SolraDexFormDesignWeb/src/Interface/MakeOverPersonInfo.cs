/*
 * Takes comma-separated person ids and template ids from the request and stores the request's
 * systemid in the session. It then queries the selected persons from a01 joined to A02_function
 * and exposes the quoted template id list as inputtemplateID.
 */
using System;
using System.Web;
using NVelocity;
using NVelocity.App;
using NVelocity.Context;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.FormDesign.Data;


namespace SolraDex.FormDesign.Web.Interface
{
	public class MakeOverPersonInfo:Action
	{
		public MakeOverPersonInfo()
		{
		}

		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{

			string selectedPersonID = request["personid"]+"";
			string gridContextParam = request["param"]+"";

			string systemId = request["systemid"]+"";
			HttpContext.Current.Session["SYSTEM_ID"] = systemId;

			string inputTemplateIDs = "'40EDD6D9-07F4-4DE9-B5AF-A4CA17930D2D'";
			// Each entry is appended in quotes after the fixed first id, so param "A,B" yields the
			// fixed id followed by ,'A','B'.
			string[] ids = gridContextParam.Split(new char[]{','});

			for(int i=0;i<ids.Length;i++)
			{
				inputTemplateIDs = inputTemplateIDs+",'"+ids[i]+"'";
			}

			string sql = "select distinct a01.a00,a01.a0101,a02_function.a02_order from a01 \r\n                            inner join A02_function on A02_function.A00=a01.A00 \r\n                            where a01.a00 in ({0}) order by a02_function.a02_order";

			string[] personIds = selectedPersonID.Split(new char[]{','});
			for(int i=0;i<personIds.Length;i++)
			{
				// Whitespace and surrounding quotes are stripped and inner quotes doubled before
				// requoting, so " 'p1' " becomes 'p1'.
				personIds[i] = "'"+personIds[i].Trim().Trim('\'').Replace("'","''")+"'";
			}

			sql = string.Format(sql,string.Join(",",personIds));
			System.Data.DataTable dt = DataSource.ExecuteQuery(sql);

			form.Ctx.Put("inputtemplateID",inputTemplateIDs);
			return mapping.FindForward(SR.f_Success);
		}
	}
}
