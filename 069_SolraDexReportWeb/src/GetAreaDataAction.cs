/*
 * Returns the area definitions (AbsRow, AbsCol, RowNum, ColNum, RelRid) for a tid, gid and
 * yidType, provided the uid has a unit-submission record in State 0 or 2. The rows are written
 * straight to the response as DataSet XML. The period code yid chooses which pair of year-suffixed
 * tables is queried. Every other input is bound as a SQL parameter.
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
	internal class GetAreaDataAction : SolraDex.ezWeb.Controller.Action
	{
		
		//获取指定ARI的区域
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{      
			//获取用户状态和通用变量
			string tid = request["tid"].ToString();
			// tid, gid and uid must be present: a missing key makes the indexer return null and
			// ToString throws.
			string gid = request["gid"].ToString();
			string uid = request["uid"].ToString();
			
			
			string yid = "05";
			//获取年报周期
			if(request["yid"]!=null)
				yid = request["yid"].ToString();
			// yid is spliced into table names, so only letters and digits are accepted; anything
			// else, including a blank value that fails the "+", falls back to "05".
			if(!Regex.IsMatch(yid, "^[0-9A-Za-z]+$"))
				yid = "05";

			string yidType = "Y";
			//获取报表周期
			if(request["yidType"]!=null)
				yidType = request["yidType"].ToString();
			
			String sql="";
			SqlConnection myConnection = new SqlConnection(ReportConstant.DATASOURCE_CONNECTION);
						
			//构造SQL语句,存在的区域索引。用于权限树结构的加载
			sql="select AbsRow,AbsCol,RowNum,ColNum,RelRid from RptAreaDfnY"+ yid +", RptUnitSubmitY" +yid+ " where " +
				 		" RptAreaDfnY"+ yid +".tid=@tid and RptAreaDfnY"+ yid +".Gid=@gid and RptAreaDfnY"+ yid +".YidType=@yidType and RptUnitSubmitY"+ yid +".tid=@tid and RptUnitSubmitY"+ yid +".Gid=@gid and RptUnitSubmitY"+ yid +".YidType=@yidType and RptUnitSubmitY"+ yid +".uid =@uid and (RptUnitSubmitY"+ yid +".State = 0 or RptUnitSubmitY"+ yid +".State = 2)" ;
			
			// The two tables are filtered separately with no column tying them together, so each
			// area row appears once per qualifying submit row.
			SqlDataAdapter myDataAdapter = new SqlDataAdapter(sql, myConnection); 
			myDataAdapter.SelectCommand.Parameters.AddWithValue("@tid", tid);
			myDataAdapter.SelectCommand.Parameters.AddWithValue("@gid", gid);
			myDataAdapter.SelectCommand.Parameters.AddWithValue("@yidType", yidType);
			myDataAdapter.SelectCommand.Parameters.AddWithValue("@uid", uid);
			DataSet myDataSet = new DataSet();
			// The table name TableInfo becomes the element name of every row in the generated XML.
			myDataAdapter.Fill(myDataSet,"TableInfo");
			
			//采用xmlPackage方式传递数据，方便解析
			string doc= myDataSet.GetXml();
			
			response.Write(doc);

			// End finishes the response, so the forward returned below is not used to render a
			// page.
			response.End();
			
			return mapping.FindForward("success");
			
		}
	}


}
