/*
 * Reads and writes menu permission rows for JB01, keyed by NodeID and Dmcod, for roles
 * (Bap_Role_JB01_R) and for users (Bap_User_JB01_R). Each method builds its SQL by concatenation
 * and passes every value through SqlText first. The query methods return a DataTable from
 * DataSource. The Save and Delete methods turn each list entry into one statement and send the
 * batch once, after the loop. A null node ID in a query falls back to the node read from the
 * session when the object was built, so an instance must be created inside a request.
 */
using System;
using System.Data;
using System.Web;
using System.Collections;

using NHibernate;
using NHibernate.Type;

namespace SolraDex.User.Data
{
	/// <summary>
	/// 菜单权限Dao
	/// </summary>
	public class JB01Dao
	{
		/// <summary>
		/// Node used when a query method gets a null node ID; the constructor always overwrites
		/// this initial value.
		/// </summary>
		private string curNodeIDOfUser = "{00000000-0000-0000-0000-000000000000}";
		
		public JB01Dao()
		{
			// Requires HttpContext.Current and a session entry "NODE_ID"; if either is missing,
			// the dereference throws NullReferenceException and no instance is created.
			curNodeIDOfUser = System.Web.HttpContext.Current.Session["NODE_ID"].ToString();
		}

		private static string SqlText(string strValue)
		{
			// Null becomes an empty string, so a missing role or user ID produces a filter such as
			// UserID = '' rather than an error.
			if (strValue == null) return "";
			// Doubles each apostrophe so the value stays inside a single-quoted SQL literal, e.g.
			// O'Neil becomes O''Neil.
			return strValue.Replace("'", "''");
		}

		#region 查询

		/// <summary>
		/// 获得功能菜单
		/// </summary>
		/// <param name="strNodeID">站点编号</param>
		/// <returns>DataTable</returns>
		public DataTable GetJB01(string strNodeID)
		{
			string sql = "";
			DataTable dt = null;

			// Only null triggers the fallback; an empty string is kept and matches NodeID = ''.
			if (strNodeID == null) strNodeID = curNodeIDOfUser;
			strNodeID = SqlText(strNodeID);

			// All menus of one node in InpFrq order, with no permission filter.
			sql  = "select * from Jb01 where NodeID = '" + strNodeID + "' order by InpFrq";

			dt = DataSource.ExecuteQuery(sql);
			return dt;
		}

		/// <summary>
		/// 获得角色的功能菜单
		/// </summary>
		/// <param name="strNodeID">站点编号</param>
		/// <param name="strRoleID">角色代码</param>
		/// <returns>DataTable</returns>
		public DataTable GetJB01OfRole(string strNodeID,string strRoleID)
		{
			string sql = "";
			DataTable dt = null;

			if (strNodeID == null) strNodeID = curNodeIDOfUser;
			strNodeID = SqlText(strNodeID);
			strRoleID = SqlText(strRoleID);

			// The join on both NodeID and Dmcod keeps only menus linked to this role on this node.
			sql  = "select a.*  from JB01 as a,Bap_Role_JB01_R as b where a.NodeID = b.NodeID and a.Dmcod = b.Dmcod and a.NodeId = '"
				+ strNodeID + "' and b.RoleID = '"
				+ strRoleID + "' order by a.InpFrq";

			dt = DataSource.ExecuteQuery(sql);
			return dt;
		}

		/// <summary>
		/// 获得用户本身的功能菜单
		/// </summary>
		/// <param name="strNodeID">站点编号</param>
		/// <param name="strUserID">用户编码</param>
		/// <returns>DataTable</returns>
		public DataTable GetJB01OfUserSelf(string strNodeID,string strUserID)
		{
			string sql = "";
			DataTable dt = null;

			if (strNodeID == null) strNodeID = curNodeIDOfUser;
			strNodeID = SqlText(strNodeID);
			strUserID = SqlText(strUserID);

			// Same join against the per-user link table; role memberships are not consulted,
			// unlike GetAllJB01OfUser.
			sql = "select a.*  from JB01 as a,Bap_User_JB01_R as b where a.NodeID = b.NodeID and a.Dmcod = b.Dmcod and a.NodeId = '"
				+ strNodeID + "' and b.UserID = '"
				+ strUserID + "' order by a.InpFrq";

			dt = DataSource.ExecuteQuery(sql);
			return dt;
		}

		/// <summary>
		/// 取得用户（角色）的功能菜单
		/// </summary>
		/// <param name="strNodeID">站点编号</param>
		/// <param name="strUserID">用户编码</param>
		/// <returns>DataTable</returns>
		public DataTable GetAllJB01OfUser(string strNodeID,string strUserID)
		{
			//该用户所具有的角色的菜单
			string sql = "";
			//取角色具有的菜单权限,其中对这些菜单都有编辑权限
			string sql1 = "";
			//取用户具有的菜单权限
			string sql2 = "";
			//有角色具有的菜单权限和用户具有的菜单权限级联得产生的数据集,调整于2006-04-15
			string sql3 = "";
			DataTable dt = null;

			if (strNodeID == null) strNodeID = curNodeIDOfUser;
			strNodeID = SqlText(strNodeID);
			strUserID = SqlText(strUserID);

			//该用户所具有的角色的菜单,并且对这些菜单拥有编辑权限
			sql1 = "select distinct NodeID,Dmcod,RightValue = 1 from Bap_Role_JB01_R where NodeID = '"
				+ strNodeID + "' and RoleID in (select RoleID from Bap_User_Role where userid = '"
				+ strUserID + "') and Dmcod not in (select Dmcod from Bap_User_JB01_R where NodeID = '"
				+ strNodeID + "' and UserID = '"+ strUserID + "')";

			//该用户所具有的个人菜单权限
			sql2 = "select NodeID,Dmcod,RightValue from Bap_User_JB01_R where UserID = '"
				+ strUserID + "' and NodeID = '" + strNodeID + "' and RightValue > 0";

			// Example: the user's roles grant M1 and M2, and the user's own rows are M2 with
			// RightValue 0 and M3 with 2. The first part yields M1 with 1, and M2 is dropped
			// because any user row overrides the roles. The second part yields M3 with 2, while M2
			// fails RightValue > 0. The user therefore gets M1 and M3, so a user row can both
			// grant and revoke. UNION also removes duplicate rows.
			sql3 = sql1 + " union " + sql2;

			// Joins the merged set back to JB01 so each menu row carries its RightValue as an
			// extra column.
			sql  = "select a.* ,b.RightValue from JB01 as a,("
				+ sql3 + ") as b where a.NodeID = b.NodeID and a.DmCod = b.DmCod and a.NodeId = '"
				+ strNodeID + "' order by a.InpFrq";

			dt = DataSource.ExecuteQuery(sql);
			return dt;
		}

		#endregion

		#region 设置菜单

		/// <summary>
		/// 删除角色菜单记录
		/// </summary>
		/// <param name="strRoleID">角色代码</param>
		/// <param name="arrJB01Lst">功能菜单信息数组</param>
		public void DeleteJB01OfRole(string strRoleID,ref ArrayList arrJB01Lst)
		{
			string strJB01Info="";
			string sql="";
			string strNodeID = "";
			string strDmcod = "";
			string[] arrTmp;
			// Statements are collected first and run together after the loop.
			ArrayList arrSQL = new ArrayList();

			strRoleID = SqlText(strRoleID);

			for(int i=0;i<arrJB01Lst.Count;i++)
			{
				strJB01Info = arrJB01Lst[i].ToString();
				// Entries are read as "NodeID=Dmcod", and extra parts are ignored. An entry
				// without '=' makes arrTmp[1] throw IndexOutOfRangeException, and because nothing
				// runs before the loop ends, no row is deleted then.
				arrTmp = strJB01Info.Split('=');

				// Each entry's own NodeID is used, not the session node.
				strNodeID = SqlText(arrTmp[0].ToString());
				strDmcod = SqlText(arrTmp[1].ToString());

				sql  =  "Delete from Bap_Role_JB01_R where RoleID = '" 
					+ strRoleID + "' and NodeID = '" + strNodeID + "' and Dmcod = '" + strDmcod + "' ";

				arrSQL.Add(sql);
			}

			// An empty list sends nothing to DataSource.
			if(arrSQL.Count > 0) 
				DataSource.ExecuteNonQueryLst(ref arrSQL);
		}
		/// <summary>
		/// 删除用户菜单记录
		/// </summary>
		/// <param name="strUserID">用户代码</param>
		/// <param name="arrJB01Lst">功能菜单信息数组</param>
		public void DeleteJB01OfUser(string strUserID,ref ArrayList arrJB01Lst)
		{
			string strJB01Info="";
			string sql="";
			string strNodeID = "";
			string strDmcod = "";
			string[] arrTmp;
			ArrayList arrSQL = new ArrayList();

			// Mirrors DeleteJB01OfRole on the user link table; removing a user row lets
			// role-granted menus apply again in GetAllJB01OfUser.
			strUserID = SqlText(strUserID);

			for(int i=0;i<arrJB01Lst.Count;i++)
			{
				strJB01Info = arrJB01Lst[i].ToString();
				arrTmp = strJB01Info.Split('=');

				strNodeID = SqlText(arrTmp[0].ToString());
				strDmcod = SqlText(arrTmp[1].ToString());

				sql  =  "Delete from Bap_User_JB01_R where UserID = '" 
					+ strUserID + "' and NodeID = '" + strNodeID + "' and Dmcod = '" + strDmcod + "' ";

				arrSQL.Add(sql);
			}

			if(arrSQL.Count > 0) 
				DataSource.ExecuteNonQueryLst(ref arrSQL);
		}
		/// <summary>
		/// 保存角色菜单权限
		/// </summary>
		/// <param name="strRoleID">角色代码</param>
		/// <param name="arrJB01Lst">功能菜单信息数组</param>
		public void SaveJB01OfRole(string strRoleID,ref ArrayList arrJB01Lst)
		{			
			string strJB01Info="";
			string sql="";
			string sqlwhere1="",sqlwhere2="";
			string strNodeID = "";
			string strDmcod = "";
			string [] arrTmp;
			string strRid = "";
			ArrayList arrSQL = new ArrayList();

			strRoleID = SqlText(strRoleID);

			for(int i=0;i<arrJB01Lst.Count;i++)
			{
				strJB01Info = arrJB01Lst[i].ToString();
				arrTmp = strJB01Info.Split('=');

				strNodeID = SqlText(arrTmp[0].ToString());
				strDmcod = SqlText(arrTmp[1].ToString());

				// A fresh GUID per entry becomes the Rid of the inserted row.
				strRid = System.Guid.NewGuid().ToString();

				// The insert runs only when the role, node and menu triple is missing, so an entry
				// already stored, or listed twice, still leaves one row.
				sqlwhere1  = "if not exists(select * from Bap_Role_JB01_R where RoleID = '" + strRoleID + "' and NodeID = '" + strNodeID
					+ "' and Dmcod = '" + strDmcod + "') ";

				sqlwhere2    = " insert into Bap_Role_JB01_R (Rid,RoleID,NodeID,Dmcod)  values ('" + strRid + "'" 
					+ ",'" + strRoleID + "','" + strNodeID + "','" + strDmcod + "')";
				
				sql = sqlwhere1 + sqlwhere2;
				
				arrSQL.Add(sql);
			}

			if(arrSQL.Count > 0) 
				DataSource.ExecuteNonQueryLst(ref arrSQL);
		
		}
		/// <summary>
		/// 保存用户菜单权限
		/// </summary>
		/// <param name="strUserID">用户代码</param>
		/// <param name="arrJB01Lst">功能菜单信息数组</param>
		public void SaveJB01OfUser(string strUserID,ref ArrayList arrJB01Lst)
		{			
			string strJB01Info="";
			string sql="";
			string sqlwhere1="",sqlwhere2="",sqlwhere3="",sql3 ="";
			string strNodeID = "";
			string strDmcod = "";
			string strTmp = "";
			string[] arrTmp;
			string strRid = "";
			ArrayList arrSQL = new ArrayList();

			strUserID = SqlText(strUserID);

			for(int i=0;i<arrJB01Lst.Count;i++)
			{
				strJB01Info = arrJB01Lst[i].ToString();
				arrTmp = strJB01Info.Split('=');

				strNodeID = SqlText(arrTmp[0].ToString());
				strDmcod = SqlText(arrTmp[1].ToString());
				// User entries need a third part, "NodeID=Dmcod=RightValue" (e.g. "N1=M5=2" gives
				// NodeID N1, Dmcod M5, RightValue 2); a two-part entry throws at arrTmp[2].
				strTmp = SqlText(arrTmp[2].ToString());

				strRid = System.Guid.NewGuid().ToString();
			
				//更新操作
				sqlwhere1  = "if exists(select * from Bap_User_JB01_R where UserID = '" + strUserID + "' and NodeID = '" + strNodeID
					+ "' and Dmcod = '" + strDmcod + "') ";

				sqlwhere2   = " update Bap_User_JB01_R  set RightValue = '" + strTmp + "' where UserID = '" + strUserID + "' and NodeID = '" + strNodeID
					+ "' and Dmcod = '" + strDmcod + "' ";

				//插入操作

				sql3        = " else ";

				sqlwhere3   = " insert into Bap_User_JB01_R  (Rid,UserID,NodeID,Dmcod,RightValue)  values ('" + strRid + "'" 
					+ ",'" + strUserID + "','" + strNodeID + "','" + strDmcod + "','" + strTmp + "')";

				// Update-or-insert: an existing row only gets its RightValue changed and keeps its
				// Rid, so the new GUID is used only on insert. Saving RightValue 0 keeps a row
				// that hides the menu in GetAllJB01OfUser even when a role grants it.
				sql = sqlwhere1 + sqlwhere2 + sql3 + sqlwhere3;
			
				arrSQL.Add(sql);
			}

			if(arrSQL.Count > 0) 
				DataSource.ExecuteNonQueryLst(ref arrSQL);
		
		}
		#endregion

	}
}
