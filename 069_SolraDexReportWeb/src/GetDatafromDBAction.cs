/*
 * Returns the stored cells (RowId, ColId, Val, v_Type) of one view, chosen by vid, tid, gid and
 * yidType. The cells come from the year table RptViewDataY plus yid and are written to the
 * response as DataSet XML. yid defaults to "05" and must be alphanumeric; yidType defaults to "Y".
 */
using SolraDex.Report.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using System.Data;
using System;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;


namespace SolraDex.Report.Web
{
	internal class GetDatafromDBAction : SolraDex.ezWeb.Controller.Action
	{
		
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{   
			//获取用户状态和通用变量
			string tid = request["tid"].ToString();
			string gid = request["gid"].ToString();
			string vid = request["vid"].ToString();
			
			
			string yid = "05";
			//获取年报周期
			if(request["yid"]!=null)
				yid = request["yid"].ToString();
			// This check is needed because yid becomes part of the table name rather than a bound
			// parameter.
			if(!Regex.IsMatch(yid, "^[0-9A-Za-z]+$"))
				yid = "05";

			string yidType = "Y";
			//获取报表周期
			if(request["yidType"]!=null)
				yidType = request["yidType"].ToString();
			
			
		SqlConnection myConnection = new SqlConnection(ReportConstant.DATASOURCE_CONNECTION);
						
			//构造数据表的视图 
			
			string sqlwhere = " Vid = @vid  and  Tid = @tid and Gid=@gid and YidType=@yidType";
				
			string sql= "select  RowId,ColId,Val,v_Type  " + 
						         " from RptViewDataY" + yid + 
						         " where "+ sqlwhere;
						
			
			SqlDataAdapter myDataAdapter = new SqlDataAdapter(sql, myConnection); 
			myDataAdapter.SelectCommand.Parameters.AddWithValue("@vid", vid);
			myDataAdapter.SelectCommand.Parameters.AddWithValue("@tid", tid);
			myDataAdapter.SelectCommand.Parameters.AddWithValue("@gid", gid);
			myDataAdapter.SelectCommand.Parameters.AddWithValue("@yidType", yidType);
			DataSet myDataSet = new DataSet();
			// Each row becomes a Data element; if nothing matches, the root element has no
			// children.
			myDataAdapter.Fill(myDataSet,"Data");
			
			//采用xmlPackage方式传递数据，方便解析
			string doc= myDataSet.GetXml();
			response.Write(doc);
			// The response ends here, so the returned forward does not render anything.
			response.End();
			
			return mapping.FindForward("success");
			
		}
	}
}
