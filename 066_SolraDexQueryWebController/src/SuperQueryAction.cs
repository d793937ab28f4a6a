/*
 * Prepares the advanced query page by putting the user id, system id, the database's current date,
 * the logical operator table and the issg flag into the context. All database reads share one try
 * block that swallows errors, so a failure leaves the defaults and any values already read.
 */
namespace SolraDex.Query.Web.Controller
{
	using System;
	using System.Data;
	using SolraDex.ezWeb.Controller;
	using SolraDex.ezWeb.Action;
	using System.Web;
	using SolraDex.GBXXGL.Web;
	using SolraDex.Query.Data;
	/// <summary>
	/// QueryView 的摘要说明。
	/// </summary>
	class SuperQueryAction : SolraDex.ezWeb.Controller.Action 
	{
		public SuperQueryAction()
		{
		}
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping) 
		{
            // Session User_ID must be present; a missing value throws here, outside the try block.
            form.Ctx.Put("userid",HttpContext.Current.Session["User_ID"].ToString());
			// Each operator value packs id|name|operator|element into one string for the page.
			string seloperator = "SELECT LTRIM(RTRIM(STR(Id))) as id, LTRIM(RTRIM(STR(Id))) + '|' + Name + '|' + Operator + '|' + LTRIM(RTRIM(STR(Element))) AS [value], name ,fortype FROM QueryOperator where usetyp ='查询' and type ='逻辑' order by id";
			DataTable dt=null;
			string strdate="select getdate() ";
			string GetNodeType="select NodeType from z_nodetree where nodeid='"+UserRight.GetNodeId()+"'";
			
			string strgetIssg="select cvalue from s_node_constant_r where nodeconstantid='763AF4F4-24A4-4C83-93E1-E78D8FF93585' and nodeid='"+UserRight.GetNodeId()+"'";
			string sysid=UserRight.GetSysID();
			string Currentdate="";
			string strtp="";
			string strNodeType="";
			string ISSG="0";//判断是否显示户籍人员属性
			try
			{
				dt=DataSource.ExecuteQuery(seloperator);
				Currentdate=DateTime.Parse(DataSource.ExecuteScalar(strdate) + "").ToString("yyyy-MM-dd");
				strNodeType=DataSource.ExecuteScalar(GetNodeType) + "";
				strtp=DataSource.ExecuteScalar(strgetIssg) + "";
				// ISSG becomes "1" only when all three values match; otherwise it stays "0".
				if(sysid=="1011"&&strNodeType=="1"&&strtp=="01")
					ISSG="1";
			}
			catch(Exception){}

			form.Ctx.Put("systemid",HttpContext.Current.Session["SYSTEM_ID"] + "");
			form.Ctx.Put("dtOperate",dt);
			form.Ctx.Put("currentdate",Currentdate);
			form.Ctx.Put("issg",ISSG);
			return mapping.FindForward("success");       
		}
	}
}
