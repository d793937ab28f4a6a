/*
 * Lists the systems and their permission items that are defined for roles or for users, with one
 * query method per list. Each method runs one SQL query through DataSource and returns its
 * DataTable, with only the flag = 1 rows.
 */
using System;
using System.Data;
using System.Web;
using System.Security.Cryptography;

using NHibernate;
using NHibernate.Type;

namespace SolraDex.User.Data
{
	/// <summary>
	/// 系统代码对应权限表数据操作类
	/// </summary>
	public class PurviewDao
	{
		private static string SqlText(string strValue)
		{
			if (strValue == null) return "";
			return strValue.Replace("'", "''");
		}

		#region 查询

		/// <summary>
		/// 角色权限菜单
		/// </summary>
		/// <param name="Systemid">系统代码</param>
		/// <returns>DataTable</returns>
		public DataTable GetPurviewListRole(string Systemid)
		{
			// Joins the role permission table with jb_purviewid on PurviewID for one system, keeps
			// flag = 1 and sorts by porder ascending; a null Systemid becomes ''.
			string sql = "";
			DataTable dt = null;

			//角色权限有效的
			sql = "select * from JB_SystemID_Purview_Role,jb_purviewid where jb_purviewid.purviewid= JB_SystemID_Purview_Role.PurviewID " +
					" and systemid= '" + SqlText(Systemid) + "' and flag =1 order  by porder asc ";

			dt = DataSource.ExecuteQuery(sql);
			return dt;
		}

		public DataTable GetPurviewListUser(string Systemid)
		{
			// Same join and filters as GetPurviewListRole, but over JB_SystemID_Purview_User.
			string sql = "";
			DataTable dt = null;

			//个人权限定义的
			sql = "select * from JB_SystemID_Purview_User,jb_purviewid where jb_purviewid.purviewid= JB_SystemID_Purview_User.PurviewID " +
					" and systemid= '" + SqlText(Systemid) + "'  and flag =1 order  by porder asc ";

			dt = DataSource.ExecuteQuery(sql);
			return dt;
		}


		public DataTable GetSystemListRole()
		{
			string sql = "";
			DataTable dt = null;

			// Returns jb_systemid rows for systems that have at least one role permission with
			// flag = 1; DISTINCT in the subquery does not change the IN result.
			sql = "select * from jb_systemid where systemid in ( select distinct systemid from JB_SystemID_Purview_Role  where flag =1 ) order by porder asc";
		    
			dt = DataSource.ExecuteQuery(sql);
			return dt;
		}

		public DataTable GetSystemListUser()
		{
			string sql = "";
			DataTable dt = null;

			// User counterpart of GetSystemListRole, based on JB_SystemID_Purview_User.
			sql = "select * from jb_systemid where systemid in ( select distinct systemid from JB_SystemID_Purview_User  where flag =1 ) order by porder asc ";
			dt = DataSource.ExecuteQuery(sql);
			return dt;
		}

		#endregion

	}
}
