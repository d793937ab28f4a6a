/*
 * Builds a two-level list of template groups for moving templates between groups. It finds the
 * children of the type with codevalue GuDingChaXun in system 1011. For each child it adds one row,
 * then rows for that child's own children, with parentName set to the child's name. The flat table
 * and the passed templates string go to the page, and any exception sends the request to failure.
 */
namespace SolraDex.Query.Web.Controller
{
	using System;
	using System.Web;
	using SolraDex.ezWeb.Controller;
	using SolraDex.ezWeb.Action;
	using SolraDex.Query;
	using System.Data;
	/// <summary>
	/// 查询模板分组变动
	/// </summary>
	public class TemplateChangeGroupAction:SolraDex.ezWeb.Controller.Action
	{
		public TemplateChangeGroupAction()
		{
		}

		public override ActionForward Execute(HttpRequest request,HttpResponse response,ActionForm form,ActionMapping mapping)
		{
			string templates=QueryWebCommon.GetContextValue(form,request,"templates");
			string vSystemid=QueryWebCommon.GetContextValue(form,request,"systemid");
			string sql="";
			string res="";
			try
			{
				sql = @"SELECT  * FROM    bap_ct_query_template_type cct INNER JOIN ( SELECT codeid AS pid,codename AS pname,codevalue AS pvalue FROM   bap_ct_query_template_type WHERE  systemid = '1011' AND ( codevalue = 'GuDingChaXun' ) ) pct ON pct.pid = cct.parentid ORDER BY pindex ";
				DataTable dtp = DataSource.ExecuteQuery(sql);			
				DataTable dt = new DataTable();
				dt.Columns.Add("codeID");
				dt.Columns.Add("codeName");
				dt.Columns.Add("codeDesc");
				dt.Columns.Add("parentName");

				foreach(DataRow row in dtp.Rows)
				{
					DataRow r = dt.NewRow();
					// DataColumn name lookups ignore case, so "CodeID" reaches the column added as
					// "codeID".
					r["CodeID"] = row["CodeID"];
					r["codeName"] = row["codeName"];
					r["codeDesc"] = row["Description"];
					// An empty parentName marks a first-level row.
					r["parentName"] = "";
					dt.Rows.Add(r);
					// One extra query runs per first-level row, and its results are added in the
					// order the database returns them.
					sql = "select * from bap_ct_query_template_type where ParentID='"+row["codeid"].ToString()+"'";
					DataTable dttemp = DataSource.ExecuteQuery(sql);
					foreach(DataRow row1 in dttemp.Rows)
					{
						DataRow rerw = dt.NewRow();
						rerw["CodeID"] = row1["CodeID"];
						rerw["codeName"] = row1["codeName"];
						rerw["codeDesc"] = row1["Description"];
						rerw["parentName"] = row["codeName"];
						dt.Rows.Add(rerw);
					}
				}

				form.Ctx.Put("dt",dt);
				form.Ctx.Put("templates",templates);
			}
			catch(Exception ex)
			{
				res = ex.Message;
			}
			if(res=="")
				return mapping.FindForward("success");
			else
				return mapping.FindForward("failure");
		}
	}
}
