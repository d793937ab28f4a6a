/*
 * Reads and changes the links between tree nodes and scheme point resources by building SQL text
 * from SqlEscape-escaped arguments and running it through DataSource. A row of s_scheme_node_r
 * ties a node to a s_scheme_point_resource_r row by its rid: AddNodeRes creates such links through
 * a stored procedure, DeleteRes removes them for one point, and getResource and GetCheckData read
 * them back. No state is kept between calls.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
namespace SolraDex.SystemManage.Data
{
	/// <summary>
	/// Summary description for SchemePointData.
	/// </summary>
	public class SchemePointData
	{

		//转义SQL字符串中的单引号
		private static string SqlEscape(string value)
		{
			// Null stays null; concatenation and string.Format render it as empty text, so the
			// query then compares against ''.
			if(value==null)
			{
				return null;
			}
			// Doubling quotes keeps the value inside its literal: O'Neil becomes O''Neil.
			return value.Replace("'","''");
		}

		//获得配置点信息
		public DataTable GetSchemePointData()
		{
			string sql="";
			DataTable reval=null;
			sql="select * from s_scheme_point ";
			reval=DataSource.ExecuteQuery(sql);
			return reval;
		}


		//获得约束点信息
		public DataTable GetConstantPointData(string nodeid)
		{
			string sql="";
			DataTable reval=null;
			// The left join keeps rows with no S_NODE_CONSTANT match, leaving their pname null.
			sql="select a.*,b.pname from dbo.S_NODE_CONSTANT_R a left join S_NODE_CONSTANT b on a.nodeconstantid=b.id  where nodeid='"+SqlEscape(nodeid)+"'order by pname ";
			reval=DataSource.ExecuteQuery(sql);
			return reval;
		}


		//通过联合查询获得典型方案资源
		public DataTable GetSchemePointResourceData(string JieDianID, string PeiZhiID)
		{
			string sql="";
			DataTable reval=null;
			// The first half lists the point's resources not yet linked to the node (flag '0',
			// nodeID null); the second lists the linked ones (flag '1') with their
			// POINT_RESOURCENAME and node id.
			sql="select a.RID as PSID,a.POINTID as pointID,a.RESOURCEID as resourceID,[dbo].[SysMana_GetNodeTypeName] (resourceID,';') as nodeTypeName,c.name as resourceNAME,null as nodeID,'0' as flag from S_SCHEME_POINT_RESOURCE_R a left join S_SCHEME_RESOURCE c on a.RESOURCEID=c.id where a.POINTID='"+SqlEscape(PeiZhiID)+"' and a.RESOURCEID not in (select f.RESOURCEID from S_SCHEME_NODE_R b left join S_SCHEME_POINT_RESOURCE_R f on f.RID=b.POINT_RESOURCE where b.NODEID='"+SqlEscape(JieDianID)+"' and f.POINTID='"+SqlEscape(PeiZhiID)+"') union select e.RID as PSID,e.POINTID as pointID,e.RESOURCEID as resourceID,[dbo].[SysMana_GetNodeTypeName] (resourceID,';') as nodeTypeName,d.POINT_RESOURCENAME as resourceNAME,d.NODEID as nodeID,'1' as flag from S_SCHEME_NODE_R d left join S_SCHEME_POINT_RESOURCE_R e on e.RID=d.POINT_RESOURCE where d.NODEID='"+SqlEscape(JieDianID)+"' and e.POINTID='"+SqlEscape(PeiZhiID)+"' order by resourceid";
			reval=DataSource.ExecuteQuery(sql);
			return reval;
		}

		//获得节点名称
		public string GetPointName(string nodeid){
			string sql="";
			DataTable reval=null;
			sql="select Name from Z_NodeTree where nodeid='"+SqlEscape(nodeid)+"'";
			reval=DataSource.ExecuteQuery(sql);
			// When no row matches, Rows[0] throws rather than returning an empty name.
			string name=reval.Rows[0][0].ToString();
			return name;
		}

		//获得已选择的功能
		public DataTable getResource(string nodeid,string pointid)
		{
			string sql="";
			DataTable dt;
			sql ="select distinct ssr.ID,ssr.name from s_scheme_point_resource_R ssprr inner join s_scheme_node_R ssnr on ssprr.rid=ssnr.point_resource and ssnr.nodeid='"+SqlEscape(nodeid)+"' inner join s_scheme_resource ssr on ssprr.resourceid=ssr.id where pointid='"+SqlEscape(pointid)+"'";
			dt=DataSource.ExecuteQuery(sql);
			return dt;
		}

		//添加功能
		public void AddNodeRes(string nodeid,string pointid,string resouceids){
			string sql="";
			// The last split item is skipped, so lists are expected to end with a comma: "a,b,"
			// gives a, b and an empty item, hence two calls; text with no comma after its first
			// character adds nothing.
			if(resouceids.IndexOf(",")>0)
			{
				string [] ss = resouceids.Split(Convert.ToChar(","));
				for(int i =0;i<ss.Length-1;i++)
				{
					sql = string.Format("exec SysMana_AddToNodeConstant '{0}','{1}','{2}'",SqlEscape(nodeid),SqlEscape(ss[i]),SqlEscape(pointid));
					DataSource.ExecuteNonQuery(sql);
				}
			}
		}

		//获得配置点功能的关联ID及名称
		public DataTable getIDaNAME(string pointids,string resources)
		{
			// resources is compared with the link id rid, not with a resource id.
			string sql = string.Format("select ssprr.rid,ssr.name from s_scheme_point_resource_r ssprr inner join s_scheme_resource ssr on ssprr.resourceid=ssr.id where pointid='{0}' and rid='{1}'",SqlEscape(pointids),SqlEscape(resources));
			return DataSource.ExecuteQuery(sql);
		}


		//删除功能
		public void DeleteRes(string nodeid,string pointid)
		{
			string sql="";
			// Removes the node's links to every resource of this point; its links to other points
			// stay.
			sql="delete from s_scheme_node_r where nodeid='"+SqlEscape(nodeid)+"' and point_resource in (select rid from s_scheme_point_resource_r where pointid='"+SqlEscape(pointid)+"')";
			DataSource.ExecuteNonQuery(sql);
		}

		/// <summary>
		/// 获得该配置点功能关联的系统
		/// </summary>
		public DataTable GetSystemOfPoint(string nodeid,string pointid )
		{
			// The result does not depend on nodeid.
			string sql = "select distinct sfg.SystemID from s_function_group sfg inner join s_function_group_r sfgr on sfgr.groupid=sfg.groupid	inner join s_function sf on sf.functionid=sfgr.functionid inner join jb_systemid js on js.systemid=sfg.systemid where sf.functionid in (select distinct ssr.id from s_scheme_resource ssr inner join s_scheme_point_resource_r ssprr on ssprr.resourceid=ssr.id  where ssprr.pointid='"+SqlEscape(pointid)+"')";	
			// Systems come from groups holding a function that is a resource of the point; the
			// inner join drops systems absent from jb_systemid.
			DataTable dt = DataSource.ExecuteQuery(sql);
			return dt;
		}

		/// <summary>
		/// 获得系统所包含的功能，不重复
		/// </summary>
		public DataTable GetCheckData(string nodeid ,string point)
		{
			// Like GetSystemOfPoint, but only resources linked to this node count; ordering by
			// system keeps each system's functions together.
			string sql = "select distinct sf.FunctionID,sf.FunctionName,sfg.SystemID,js.SystemName from s_function_group sfg inner join s_function_group_r sfgr on sfgr.groupid=sfg.groupid inner join s_function sf on sf.functionid=sfgr.functionid inner join jb_systemid js on js.systemid=sfg.systemid where sf.functionid in (select distinct ssr.id from s_scheme_resource ssr inner join s_scheme_point_resource_r ssprr on ssprr.resourceid=ssr.id inner join s_scheme_node_r ssnr on ssnr.point_resource=ssprr.Rid and ssnr.nodeid='"+SqlEscape(nodeid)+"' where ssprr.pointid='"+SqlEscape(point)+"') order by sfg.systemid";
			DataTable dt = DataSource.ExecuteQuery(sql);

			return dt;

		}
	}
}
