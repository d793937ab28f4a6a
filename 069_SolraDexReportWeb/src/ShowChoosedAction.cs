/*
 * Lists every file name in s_System_Files and splits the rows into two lists for the view. Rows
 * whose name contains "表单" go to TempsD; all others go to TempsX. Each list holds the DataRow
 * objects themselves, in query order.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Report.Data;
using NVelocity.Context;



namespace SolraDex.Report.Web 
{
	/// <summary>
	/// ShowChoosedAction 的摘要说明。
	/// </summary>
	
	public class ShowChoosedAction : SolraDex.ezWeb.Controller.Action
	{
		
		public override ActionForward Execute(HttpRequest request, HttpResponse response,ActionForm form, ActionMapping mapping)
		{

			SqlConnection myConnection = new SqlConnection(ReportConstant.DATASOURCE_CONNECTION);
			SqlDataAdapter myDataAdapter = new SqlDataAdapter("select fileName from s_System_Files", myConnection);
			DataSet myDataSet = new DataSet();
			myDataAdapter.Fill(myDataSet,"TempName");
			DataTable dt = new DataTable();
			dt = myDataSet.Tables["TempName"];
			int a =dt.Rows.Count;
			
			ArrayList ar1 = new ArrayList();
			ArrayList ar2 = new ArrayList();

			for (int i=0;i<a;i++)
			{
				string temp = dt.Rows[i][0].ToString();
				// The marker can appear anywhere in the name, not only at the start, and the row
				// still goes to the second list.
				if(temp.Contains("表单"))
				{
					ar2.Add(dt.Rows[i]);	
				}
				
				else{
						ar1.Add(dt.Rows[i]);  //存储数据
					}
			}
			
			form.Ctx.Put("TempsX",ar1);
			form.Ctx.Put("TempsD",ar2);
			return mapping.FindForward("success");
		
		}


		


	}
}
