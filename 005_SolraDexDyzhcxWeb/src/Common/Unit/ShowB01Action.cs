/*
 * Loads a secondary unit's cover data. unitid and nodeid come from the request or the form
 * context, GetUnitByID fills Units, and a scalar query on the database function GetUnitTypeOfJB005
 * supplies utype. Missing keys store null Units and return success, and any exception returns the
 * error forward.
 */
using System;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyzhcx.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Web;
using System.Data;
using SolraDex.Dyzhcx.Data.Organ;

namespace SolraDex.Dyzhcx.Web.Common.Unit
{
	/// <summary>
	/// 显示二级单位封面的Action
	/// </summary>
	public class ShowB01Action : SolraDex.ezWeb.Controller.Action
	{
		public override ActionForward Execute( HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			try
			{
				DataTable dt;
				string utypeS;

				string unitid=string.Concat(request["unitid"],"");
				string nodeid=string.Concat(request["nodeid"],"");
				
				if (unitid == "")
				{
					unitid = string.Concat(form.Ctx.Get("unitid"), "");
				}
				if (nodeid == "")
				{
					nodeid = string.Concat(form.Ctx.Get("nodeid"), "");
				}
				if (unitid == "" || nodeid == "")
				{
					form.Ctx.Put("Units",null);
					return mapping.FindForward("success");
				}
			
				dt=SolraDex.Dyxxgl.Data.Unit.GetUnitByID(unitid,nodeid);
				form.Ctx.Put("Units",dt);

				// Quotes in unitid are doubled because it is placed inside a string literal of the
				// SQL.
				utypeS = "select dbo.GetUnitTypeOfJB005('"+unitid.Replace("'", "''")+"') as utype";
				dt = SolraDex.Dyzhcx.Data.DataSource.ExecuteQuery(utypeS);
				// utype is put only when the query returns a row, taking that row's first column
				// as text.
				if (dt.Rows.Count > 0)
				{                                             
					form.Ctx.Put("utype", dt.Rows[0].ItemArray[0].ToString());
				}
				
				return mapping.FindForward("success");
			}
			catch (Exception e)
			{
				return mapping.FindForward("error");
			}
		}
	}
}
