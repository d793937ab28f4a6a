/*
 * Prepares the data-import page for the node whose id UserRight.GetNodeId() returns. A "back" flag
 * first blanks the dsXMLData session entry. The action then puts three dmcod/dmcpt tables into the
 * form context: usable BJ015 codes, the node's JB03 rows and the node's jb01 rows. It adds two
 * node flags from UserRight and forwards to "success".
 */
using System; 
using System.Data; 
using System.Data.SqlClient;   
using SolraDex.GBDataMove.Web;
using SolraDex.DataMove.Data;
using SolraDex.GBXXGL.Web;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using System.Web;
namespace SolraDex.GBDataMove.Web.DataJH.ImportData
{
	/// <summary>
	/// 导入数据界面
	/// </summary>
	internal class ImportDataJH : SolraDex.ezWeb.Controller.Action
	{
		#region 执行
		public override ActionForward Execute(HttpRequest request,
			HttpResponse response,
			ActionForm form,
			ActionMapping mapping)
		{
			string nodeId = UserRight.GetNodeId();


			// A missing flag becomes "", so the comparison never sees null.
			string flag = request["flag"] ?? "";

			if (flag == "back")
			{
				// The key is set to an empty string rather than removed.
				HttpContext.Current.Session["dsXMLData"] = "";
			}

			#region 
			string sql="SELECT " +
				" dmcod ,dmcpt " +
				"FROM  " +
				"BJ015 " +
				"WHERE IsCanUse='1' " +
				" ORDER BY Dmcod";

			DataTable dt1=DataSource.ExecuteQuery(sql);
			form.Ctx.Put("dt1",dt1) ; 
			//取得当前节点上的job1
			string job1="select " +
				"dmcod ,dmcpt " +
				"from JB03 " +
				"where nodeid='"+ nodeId +"' " +
				"order by dmcod";
			DataTable dt2=DataSource.ExecuteQuery(job1);	
			form.Ctx.Put("dt2",dt2) ; 

			//取得当前节点上的数据集定义信息
			string job="select " +
				"dmcod ,dmcpt " +
				"from jb01 " +
				"where nodeid='"+ nodeId +"' " +
				"order by inpfrq";

			// This list is ordered by inpfrq, unlike the other two, which are ordered by dmcod.
			DataTable dt=DataSource.ExecuteQuery(job);	

			form.Ctx.Put("dt",dt) ; 
			//取得当前节点的管理层是否为最底层的管理层
			//取出管理层节点的标记
			String isHaveJB01 = UserRight.GetNodeHaveJb01();
			//取出管理层节点的标记
			String isHaveJB03 = UserRight.GetNodeHaveJb03();

			form.Ctx.Put("isHaveJB01",isHaveJB01) ; 
			form.Ctx.Put("isHaveJB03",isHaveJB03) ; 
			#endregion

			return mapping.FindForward("success");
		}
		#endregion


	}
}
