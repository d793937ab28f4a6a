/*
 * Reads and writes permission rows for JB03 work menus, keyed by NodeID and Dmcod, for roles
 * (Bap_Role_JB03_R) and for users (Bap_User_JB03_R). Each method concatenates SQL from values
 * escaped by SqlText. Queries return a DataTable from DataSource, while Save and Delete turn each
 * list entry into one statement and run the batch after the loop. A null node ID falls back to a
 * fixed field value. The user-level queries also keep only menus linked to one fixed system ID.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;

namespace SolraDex.User.Data
{
	/// <summary>
	/// 工作菜单Dao
	/// </summary>
	public class JB03Dao
	{
		#region 属性

		/// <summary>
		/// The constructor leaves this unchanged, so a null node ID in a query always resolves to
		/// this constant.
		/// </summary>
		private string curNodeIDOfUser = "{00000000-0000-0000-0000-000000000000}";
		/// <summary>
		/// Matched against s_SystemID_JB03_R.SystemID in GetJB03OfUserSelf and GetAllJB03OfUser;
		/// GetJB03 and GetJB03OfRole do not filter by system.
		/// </summary>
		private string curSystemID = "1011";

		#endregion

		/// <summary>
		/// Needs no HTTP context or session, so instances can be built outside a request.
		/// </summary>
		public JB03Dao()
		{
		}

		private static string SqlText(string strValue)
		{
			// Null becomes an empty string, so a missing ID filters on '' instead of failing.
			if (strValue == null) return "";
			// Doubles apostrophes so the value stays inside a single-quoted SQL literal, e.g. a'b
			// becomes a''b.
			return strValue.Replace("'", "''");
		}

		#region 查询

		/// <summary>
		/// 获得功能菜单
		/// </summary>
		/// <param name="strNodeID">站点编号</param>
		/// <returns>DataTable</returns>
		public DataTable GetJB03(string strNodeID)
		{
			string sql = "";
			DataTable dt = null;

			// Only null triggers the fallback; an empty string matches NodeID = ''.
			if (strNodeID == null) strNodeID = curNodeIDOfUser;
			strNodeID = SqlText(strNodeID);

			sql  = "select a.*  from JB03 as a  where   a.NodeId = '" + strNodeID + "' order by a.InpFrq";

			dt = DataSource.ExecuteQuery(sql);
			return dt;
		}

		/// <summary>
		/// 获得角色的功能菜单
		/// </summary>
		/// <param name="strNodeID">站点编号</param>
		/// <param name="strRoleID">角色代码</param>
		/// <returns>DataTable</returns>
		public DataTable GetJB03OfRole(string strNodeID,string strRoleID)
		{
			string sql = "";
			DataTable dt = null;

			if (strNodeID == null) strNodeID = curNodeIDOfUser;
			strNodeID = SqlText(strNodeID);
			strRoleID = SqlText(strRoleID);

			// Matches on both NodeID and Dmcod and has no system filter, so role menus of every
			// system appear.
			sql  = "select a.*  from JB03 as a,Bap_Role_JB03_R as b  where a.NodeID = b.NodeID and a.Dmcod = b.Dmcod and a.NodeId = '"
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
		public DataTable GetJB03OfUserSelf(string strNodeID,string strUserID)
		{
			string sql = "";
			DataTable dt = null;

			if (strNodeID == null) strNodeID = curNodeIDOfUser;
			strNodeID = SqlText(strNodeID);
			strUserID = SqlText(strUserID);

			// The third join drops any user-linked menu that has no s_SystemID_JB03_R row for
			// curSystemID.
			sql = "select a.*  from JB03 as a,Bap_User_JB03_R as b,s_SystemID_JB03_R as c where a.NodeID = b.NodeID and a.Dmcod = b.Dmcod and a.NodeID = c.NodeID and a.Dmcod = c.Dmcod and a.NodeId = '"
				+ strNodeID + "' and b.UserID = '" + strUserID + "' and c.SystemID = '" + curSystemID + "' order by a.InpFrq";

			dt = DataSource.ExecuteQuery(sql);
			return dt;
		}

		/// <summary>
		/// 取得用户（角色）的功能菜单
		/// </summary>
		/// <param name="strNodeID">站点编号</param>
		/// <param name="strUserID">用户编码</param>
		/// <returns>DataTable</returns>
		public DataTable GetAllJB03OfUser(string strNodeID,string strUserID)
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
			sql1 = "select distinct NodeID,Dmcod,RightValue = 1 from Bap_Role_JB03_R where NodeID = '"
				+ strNodeID + "' and RoleID in (select RoleID from Bap_User_Role where userid = '"
				+ strUserID + "') and Dmcod not in (select Dmcod from Bap_User_JB03_R where NodeID = '"
				+ strNodeID + "' and UserID = '" + strUserID + "')";

			//该用户所具有的个人菜单权限
			sql2 = "select NodeID,Dmcod,RightValue from Bap_User_JB03_R where UserID = '"
				+ strUserID + "' and NodeID = '" + strNodeID + "' and RightValue > 0";

			// Role menus count with RightValue 1 unless the user has any own row for that Dmcod on
			// this node. User rows count only when RightValue > 0. Example: roles give W1 and W2,
			// and user rows are W2 with 0 and W3 with 3; the result is W1 with 1 and W3 with 3.
			// UNION removes duplicates.
			sql3 = sql1 + " union " + sql2;

			// The merged set is joined to JB03 and then narrowed to menus linked to curSystemID,
			// so a granted menu of another system is not returned.
			sql  = "select a.* ,b.RightValue from JB03 as a,("
				+ sql3 + ") as b,s_SystemID_JB03_R as c where a.NodeID = b.NodeID and a.DmCod = b.DmCod and a.NodeID = c.NodeID and a.Dmcod = c.Dmcod and a.NodeId = '"
				+ strNodeID + "' and c.SystemID = '" + curSystemID + "' order by a.InpFrq";

			dt = DataSource.ExecuteQuery(sql);
			return dt;
		}

		#endregion

		#region 设置菜单

		/// <summary>
		/// 删除角色菜单记录
		/// </summary>
		/// <param name="strRoleID">角色代码</param>
		/// <param name="arrJB03Lst">工作菜单信息数组</param>
		public void DeleteJB03OfRole(string strRoleID,ref ArrayList arrJB03Lst)
		{
			string strJB03Info="";
			string sql="";
			string strNodeID = "";
			string strDmcod = "";
			string[] arrTmp;
			ArrayList arrSQL = new ArrayList();

			strRoleID = SqlText(strRoleID);

			for(int i=0;i<arrJB03Lst.Count;i++)
			{
				strJB03Info = arrJB03Lst[i].ToString();
				// Entries are read as "NodeID=Dmcod"; a missing '=' throws at arrTmp[1] before any
				// statement is sent.
				arrTmp = strJB03Info.Split('=');

				// The entry's own NodeID is used, not curNodeIDOfUser.
				strNodeID = SqlText(arrTmp[0].ToString());
				strDmcod = SqlText(arrTmp[1].ToString());

				sql  =  "Delete from Bap_Role_JB03_R where RoleID = '" 
					+ strRoleID + "' and NodeID = '" + strNodeID + "' and Dmcod = '" + strDmcod + "' ";

				arrSQL.Add(sql);
			}

			// Empty input sends nothing; otherwise all deletes go to DataSource in one call.
			if(arrSQL.Count > 0) 
				DataSource.ExecuteNonQueryLst(ref arrSQL);


		}
		/// <summary>
		/// 删除用户菜单记录
		/// </summary>
		/// <param name="strUserID">用户代码</param>
		/// <param name="arrJB03Lst">工作菜单信息数组</param>
		public void DeleteJB03OfUser(string strUserID,ref ArrayList arrJB03Lst)
		{
			string strJB03Info="";
			string sql="";
			string strNodeID = "";
			string strDmcod = "";
			string[] arrTmp;
			ArrayList arrSQL = new ArrayList();

			// Same as DeleteJB03OfRole on the user table; once a user row is gone, role grants
			// apply again in GetAllJB03OfUser.
			strUserID = SqlText(strUserID);

			for(int i=0;i<arrJB03Lst.Count;i++)
			{
				strJB03Info = arrJB03Lst[i].ToString();
				arrTmp = strJB03Info.Split('=');

				strNodeID = SqlText(arrTmp[0].ToString());
				strDmcod = SqlText(arrTmp[1].ToString());

				sql  =  "Delete from Bap_User_JB03_R where UserID = '" 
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
		/// <param name="arrJB03Lst">工作菜单信息数组</param>
		public void SaveJB03OfRole(string strRoleID,ref ArrayList arrJB03Lst)
		{			
			string strJB03Info="";
			string sql="";
			string sqlwhere1="",sqlwhere2="";
			string strNodeID = "";
			string strDmcod = "";
			string [] arrTmp;
			string strRid = "";
			ArrayList arrSQL = new ArrayList();

			strRoleID = SqlText(strRoleID);

			for(int i=0;i<arrJB03Lst.Count;i++)
			{
				strJB03Info = arrJB03Lst[i].ToString();
				arrTmp = strJB03Info.Split('=');

				strNodeID = SqlText(arrTmp[0].ToString());
				strDmcod = SqlText(arrTmp[1].ToString());

				// New GUID per entry, used as Rid only when the row is inserted.
				strRid = System.Guid.NewGuid().ToString();

				// Inserts only a missing role, node and menu triple, so existing or repeated
				// entries leave a single row.
				sqlwhere1  = "if not exists(select * from Bap_Role_JB03_R where RoleID = '" + strRoleID + "' and NodeID = '" + strNodeID
					+ "' and Dmcod = '" + strDmcod + "') ";

				sqlwhere2    = " insert into Bap_Role_JB03_R (Rid,RoleID,NodeID,Dmcod)  values ('" + strRid + "'" 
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
		/// <param name="arrJB03Lst">工作菜单信息数组</param>
		public void SaveJB03OfUser(string strUserID,ref ArrayList arrJB03Lst)
		{			
			string strJB03Info="";
			string sql="";
			string sqlwhere1="",sqlwhere2="",sqlwhere3="",sql3 ="";
			string strNodeID = "";
			string strDmcod = "";
			string strTmp = "";
			string[] arrTmp;
			string strRid = "";
			ArrayList arrSQL = new ArrayList();

			strUserID = SqlText(strUserID);

			for(int i=0;i<arrJB03Lst.Count;i++)
			{
				strJB03Info = arrJB03Lst[i].ToString();
				arrTmp = strJB03Info.Split('=');

				strNodeID = SqlText(arrTmp[0].ToString());
				strDmcod = SqlText(arrTmp[1].ToString());
				// User entries need "NodeID=Dmcod=RightValue", e.g. "N1=W3=3"; without the third
				// part arrTmp[2] throws.
				strTmp = SqlText(arrTmp[2].ToString());

				strRid = System.Guid.NewGuid().ToString();
			
				//更新操作
				sqlwhere1  = "if exists(select * from Bap_User_JB03_R where UserID = '" + strUserID + "' and NodeID = '" + strNodeID
					+ "' and Dmcod = '" + strDmcod + "') ";

				sqlwhere2   = " update Bap_User_JB03_R  set RightValue = '" + strTmp + "' where UserID = '" + strUserID + "' and NodeID = '" + strNodeID
					+ "' and Dmcod = '" + strDmcod + "' ";

				//插入操作

				sql3        = " else ";

				sqlwhere3   = " insert into Bap_User_JB03_R  (Rid,UserID,NodeID,Dmcod,RightValue)  values ('" + strRid + "'" 
								+ ",'" + strUserID + "','" + strNodeID + "','" + strDmcod + "','" + strTmp + "')";

				// Updates RightValue when the user, node and menu row exists and inserts it
				// otherwise. Saving 0 keeps a row that hides the menu from GetAllJB03OfUser
				// despite role grants.
				sql = sqlwhere1 + sqlwhere2 + sql3 + sqlwhere3;
			
				arrSQL.Add(sql);
			}

			if(arrSQL.Count > 0) 
				DataSource.ExecuteNonQueryLst(ref arrSQL);
		
		}
		#endregion

	}
}
