/*
 * Deletes one person's A01 row, with the person id taken from the request or, failing that, from
 * the form context. Before deleting, it checks that exactly one A01 row has bjxa0198=2 and that
 * the row is linked to the session's node_id in a01_node_r. It then sets the AppVariable
 * connection and paths, and asks a NodeRule whether the delete passes the rule check. The delete
 * runs either way, and the check's result only decides whether obbevikOperation reports it. Every
 * refusal or exception becomes an errInfo message with the "error" forward.
 */
using System;
using System.Web ;
using SolraDex.Dyxxgl.Data.Person ;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Dyxxgl.Data;
using System.Configuration;
using SolraDex.DataMove.Data;
using SolraDex.DXA.Adapter.JalviRex;
using SolraDex.DXA.Adapter.JalviRex.DYGL;
using DataSource = SolraDex.Dyxxgl.Data.DataSource;

namespace SolraDex.Dyxxgl.Web.AllayPerson
{
	/// <summary>
	/// 文件名： 按ID删除A01人员信息ACTION类.
	/// 时间： 2006-05-15
	/// 描述： 按ID删除A01人员信息.
	/// </summary>
	public class DeleteA01ByIDAction : ezWeb.Controller.Action
	{
		#region Action创建的地方
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			string sql = "";
			// The request value wins, and the form context is read only when the request gives
			// none.
			string personid = request["personid"]==null?"":request["personid"];
			
			if(personid=="")
			{
				// Appending "" turns a null context value into an empty string, so the next test
				// still catches it.
				personid = form.Ctx.Get("personid")+"";
			}
			if(personid=="")
			{
				// With no id at all nothing is deleted, yet the "success" forward is returned.
				return mapping.FindForward("success");
			}
			// Single quotes are doubled because the id is placed inside quoted literals in every
			// SQL string below.
			personid = personid.Replace("'", "''");
			try
			{
				// Exactly one matching row is required, so zero rows and duplicate rows both end
				// with the shared-person error.
				if( !(SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery("select * from a01 where a00='"+ personid +"' and bjxa0198=2").Rows.Count ==1) )
				{
					form.Ctx.Put("errInfo","不能删除共享人员");
					return mapping.FindForward("error");
				}
				string sql_tmp = "select PK from a01_node_r where a00='" + personid+ "' and nodeid='" + System.Web.HttpContext.Current.Session["node_id"].ToString() +"'";
				string qqq = SolraDex.Dyxxgl.Data.DataSource.ExecuteScalar( sql_tmp ).ToString();
				// The scalar is compared as text, so only a link row whose PK renders as "True"
				// lets the delete go on.
				if( qqq != "True" )
				{
					form.Ctx.Put("errInfo","不是本节点创建！");
					return mapping.FindForward("error");
				}
				if(DataSource.ExecuteQuery("select * from a01 where a00='"+ personid +"' and bjxa0198=2").Rows.Count ==1
					&& DataSource.ExecuteQuery("select * from a01_node_r where a00='" + personid + "' and nodeid='" + System.Web.HttpContext.Current.Session["node_id"].ToString() + "'").Rows.Count>0)
				{
					
					sql = "delete from A01 where A00 ='"+personid+"'";

					//动态消息目录
					AppVariable.conn = new System.Data.SqlClient.SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);
					AppVariable.LogPath = System.Web.HttpContext.Current.Request.PhysicalApplicationPath + "MessageLog\\Dy\\";
					//照片地址
					AppVariable.PicPath = ezWeb.Constant.AppPath + "照片";
					SolraDex.DXA.Adapter.JalviRex.DYGL.NodeRule nodeRule = new SolraDex.DXA.Adapter.JalviRex.DYGL.NodeRule(personid, "A01", EnumCommon.HandleTypes.Delete);
					
					//设置进行比较的规则版本
					nodeRule.CheckRuleVersion = true;
					
					//判断此操作是否满足服务中心规则
					bool result = nodeRule.checkRule();

					// The rule result was taken before this line, and the delete runs whether or
					// not the rule passed.
					DataSource.ExecuteNonQuery(sql);
					
					if (result)
					{
						// Only a delete that passed the rule check is reported, using the
						// session's node_id.
						DataSource.obbevikOperation("a01", personid, EnumCommon.HandleTypes.Delete, System.Web.HttpContext.Current.Session["node_id"].ToString(), "", false);
					}
					return mapping.FindForward("success");
				}
				else
				{
					form.Ctx.Put("errInfo","不能删除共享人员");
					return mapping.FindForward("error");
				}
			}
			catch(Exception e)
			{
				// Any exception, including a missing node_id in the session, is reported through
				// its message.
				form.Ctx.Put("errInfo", e.Message);
				return mapping.FindForward("error");
			}
		}
		#endregion Action创建的地方
			
	}
}
