/*
 * Reads and writes operation-right assignments for B01 items, scoped to a node and a system ID,
 * using the tables that link items to systems, roles and users. The constructor takes the node
 * from the current session and stores the system ID. Every query falls back to that node when the
 * caller passes null. Each method builds SQL text by concatenation, passing caller values through
 * EscapeSql first. Reads go to DataSource.ExecuteQuery; saves and deletes build one statement per
 * list entry and run the batch through DataSource.ExecuteNonQueryLst. GetAllB01OfUser merges
 * role-level and user-level rights, and a user's own entry overrides the role value for that item.
 */
using System;
using System.Data;
using System.Web;
using System.Collections;

namespace SolraDex.User.Data
{
	/// <summary>
	/// B01Dao 的摘要说明。
	/// </summary>
	public class B01Dao
	{		
		/// <summary>
		/// Overwritten in the constructor from the session; queries use it whenever the caller
		/// passes a null node ID.
		/// </summary>
		private string curNodeIDOfUser = "{00000000-0000-0000-0000-000000000000}";
		/// <summary>
		/// Holds an already escaped value once set, so the queries embed it directly without
		/// calling EscapeSql again.
		/// </summary>
		private string curSystemID = "1013";

		/// <summary>
		/// B01Dao的构造函数，strSystemID 是传入的系统代码。
		/// </summary>
		/// <param name="strSystemID"></param>
		public B01Dao(string strSystemID)
		{
			// Needs a live HTTP request whose session holds NODE_ID; without either, this chained
			// access throws before the system ID is set.
			curNodeIDOfUser = HttpContext.Current.Session["NODE_ID"].ToString();	

			// Null and empty both fall back to the same default as the field initializer.
			if(strSystemID == null || strSystemID == "")
			{
				curSystemID = "1013";
			}
			else
			{
				curSystemID = EscapeSql(strSystemID);
			}		
		}

		/// <summary>
		/// 转义SQL字符串中的单引号
		/// </summary>
		/// <param name="strValue"></param>
		/// <returns></returns>
		private static string EscapeSql(string strValue)
		{
			// Doubles each single quote so the value can sit inside a single-quoted SQL literal,
			// e.g. O'Neil becomes O''Neil; null passes through as null, which concatenates as an
			// empty string.
			return strValue == null ? null : strValue.Replace("'", "''");
		}

		/// <summary>
		/// 获取权限项目，包含权限的值
		/// </summary>
		/// <param name="strNodeID"></param>
		/// <param name="strBJ108_DmCod"></param>
		/// <returns></returns>
		public System.Data.DataTable GetB01(string strNodeID,string strBJ108_DmCod)
		{
			string strSql = "";
			DataTable dt = null;

			// Only null triggers the fallback; an empty string is kept as is and goes into the
			// query unchanged.
			if(strNodeID == null)
			{
				strNodeID = curNodeIDOfUser ;
			}

			strNodeID = EscapeSql(strNodeID);

			// With no category code this returns every item linked to the node and system;
			// otherwise it keeps only items whose BJXB0101 equals the code. Both branches order by
			// ZB02.InpFrq.
			if(strBJ108_DmCod == null || strBJ108_DmCod == "")
			{
				strSql = "select a.BJXB0101 as BJ108,b.DmCod,b.DmLevCod,b.DmCpt,b.DmHnd,b.InpFrq " +
							"from B01 as a inner join ZB02 as b " +
							"on a.B00 = b.DmCod " +
							"inner join s_SystemID_B01_R as c " +
							"on a.B00 = c.B00 " +
							"WHERE c.NodeID = '" + strNodeID +
							"' and c.SystemID = '" + curSystemID +
							"' order by b.InpFrq"; 
			}
			else
			{
				strSql = "select a.BJXB0101 as BJ108,b.DmCod,b.DmLevCod,b.DmCpt,b.DmHnd,b.InpFrq " +
						"from B01 as a inner join ZB02 as b " +	
						"on a.B00 = b.DmCod " +
						"inner join s_SystemID_B01_R as c " +
						"on a.B00 = c.B00 " +
						"WHERE c.NodeID = '" + strNodeID +
						"' and c.SystemID = '" + curSystemID +						
						"' and a.BJXB0101 = '" + EscapeSql(strBJ108_DmCod) +
						"' order by b.InpFrq"; 
			}

			dt = DataSource.ExecuteQuery(strSql);

			return dt;								
		}

		/// <summary>
		/// 取得角色的操作权限
		/// </summary>
		/// <param name="strNodeID"></param>
		/// <param name="strRoleID"></param>
		/// <returns></returns>
		public System.Data.DataTable GetB01OfRole(string strNodeID,string strRoleID)
		{
			string strSql = "";
			DataTable dt = null;

			if(strNodeID == null)
			{
				strNodeID = curNodeIDOfUser ;
			}

			// The inner join on Bap_Role_B01_R drops items the role has no row for, and RightValue
			// comes back as stored, including zero.
			strSql = "select a.BJXB0101 as BJ108,b.DmCod,b.DmLevCod,b.DmCpt,b.DmHnd,b.InpFrq,d.RightValue " +
				"from B01 as a inner join ZB02 as b " +	
				"on a.B00 = b.DmCod " +
				"inner join s_SystemID_B01_R as c " +
				"on a.B00 = c.B00 " +
				"inner join Bap_Role_B01_R as d " +
				"on a.B00 = d.B00 " +
				"WHERE c.NodeID = '" + EscapeSql(strNodeID) +
				"' and c.SystemID = '" + curSystemID +						
				"' and d.RoleID = '" + EscapeSql(strRoleID) +
				"' order by b.InpFrq";

			dt = DataSource.ExecuteQuery(strSql);

			return dt;	
		}

		/// <summary>
		/// 取得用户自己单独具有的操作权限
		/// </summary>
		/// <param name="strNodeID"></param>
		/// <param name="strUserID"></param>
		/// <returns></returns>
		public System.Data.DataTable GetB01OfUserSelf(string strNodeID,string strUserID)
		{
			string strSql = "";
			DataTable dt = null;

			if(strNodeID == null)
			{
				strNodeID = curNodeIDOfUser ;
			}

			// Same shape as GetB01OfRole, but it reads only the user's own rows in Bap_User_B01_R,
			// not rights inherited through roles.
			strSql = "select a.BJXB0101 as BJ108,b.DmCod,b.DmLevCod,b.DmCpt,b.DmHnd,b.InpFrq,d.RightValue " +
				"from B01 as a inner join ZB02 as b " +	
				"on a.B00 = b.DmCod " +
				"inner join s_SystemID_B01_R as c " +
				"on a.B00 = c.B00 " +
				"inner join Bap_User_B01_R as d " +
				"on a.B00 = d.B00 " +
				"WHERE c.NodeID = '" + EscapeSql(strNodeID) +
				"' and c.SystemID = '" + curSystemID +						
				"' and d.UserID = '" + EscapeSql(strUserID) +
				"' order by b.InpFrq";

			dt = DataSource.ExecuteQuery(strSql);

			return dt;	
		}

		/// <summary>
		/// 取得用户具有的操作权限，包括其从属角色所具有的，去掉已单独设置的 2005-08-22 修改过，去掉了重复项目
		/// </summary>
		/// <param name="strNodeID"></param>
		/// <param name="strUserID"></param>
		/// <returns></returns>
		public System.Data.DataTable GetAllB01OfUser(string strNodeID,string strUserID)
		{
			string strSql = "";
			string strSqlR = "";
			string strSqlU = "";
			string strSql_Result = "";
			DataTable dt = null;

			if(strNodeID == null)
			{
				strNodeID = curNodeIDOfUser ;
			}

			strNodeID = EscapeSql(strNodeID);
			strUserID = EscapeSql(strUserID);

			// Takes role rights for every role the user holds, but skips any item the user has an
			// own row for, whatever its value, so the user's row always wins. DISTINCT on (B00,
			// RightValue) still lets an item appear twice when two roles give it different values.
			strSqlR = "select distinct B00,RightValue from Bap_Role_B01_R " +
				"where RoleID in (select RoleID from Bap_User_Role where userid = '"+ strUserID +"') " +
				"and B00 not in " +
				"(select B00 from Bap_User_B01_R where UserID = '"+ strUserID +"')";
			
			// User rows count only when RightValue > 0, and the role branch has already excluded
			// those items, so a user row of 0 revokes the item. Example: a role grants item X
			// value 1 and the user row for X is 0, so X is in neither branch and disappears.
			strSqlU = "select B00,RightValue from Bap_User_B01_R where UserID = '"+ strUserID +"' and RightValue > 0";

			// UNION only removes rows that match in both columns. The two branches never share a
			// B00, so no item is lost here.
			strSql_Result = strSqlR + " union " + strSqlU;

			// Joins the merged rights back to the item, ZB02 and system-link tables, so only items
			// enabled for this node and system remain, each with its effective RightValue.
			strSql = "select a.BJXB0101 as BJ108,b.DmCod,b.DmLevCod,b.DmCpt,b.DmHnd,b.InpFrq,d.RightValue " +
				"from B01 as a inner join ZB02 as b " +	
				"on a.B00 = b.DmCod " +
				"inner join s_SystemID_B01_R as c " +
				"on a.B00 = c.B00 " +
				"inner join (" + strSql_Result + ") as d " +
				"on a.B00 = d.B00 " +
				"WHERE c.NodeID = '" + strNodeID +
				"' and c.SystemID = '" + curSystemID +						
				"' order by b.InpFrq";

			dt = DataSource.ExecuteQuery(strSql);

			return dt;	
		}
		
		/// <summary>
		/// 取得用户具有的操作权限,数据有可能重复
		/// </summary>
		/// <param name="strNodeID"></param>
		/// <param name="strUserID"></param>
		/// <returns></returns>
		public System.Data.DataTable GetAllBJ108OfUser(string strNodeID,string strUserID)
		{
			string strSql = "";
			string strSqlR = "";
			string strSqlU = "";
			string strSql_Result = "";
			DataTable dt = null;
			
			if(strNodeID == null)
			{
				strNodeID = curNodeIDOfUser ;
			}

			strNodeID = EscapeSql(strNodeID);
			strUserID = EscapeSql(strUserID);
			
			// Uses the same override rule as GetAllB01OfUser but keeps only item codes, because no
			// rights values are returned.
			strSqlR = "select distinct B00 from Bap_Role_B01_R " +
				"where RoleID in (select RoleID from Bap_User_Role where userid = '"+ strUserID +"') " +
				"and B00 not in " +
				"(select B00 from Bap_User_B01_R where UserID = '"+ strUserID +"')";
			
			strSqlU = "select B00 from Bap_User_B01_R where UserID = '"+ strUserID +"' and RightValue > 0";
			
			strSql_Result = strSqlR + " union " + strSqlU;			
			
			// Maps each granted item to its BJ108 category row through BJXB0101. DISTINCT
			// collapses a category that holds several granted items into one row.
			strSql = "select distinct b.* " +
				"from B01 as a inner join BJ108 as b " +
				"on a.BJXB0101 = b.DmCod " +
				"inner join s_SystemID_B01_R as c " +
				"on a.B00 = c.B00 " +
				"inner join (" + strSql_Result + ") as d " +
				"on a.B00 = d.B00 " +
				"WHERE c.NodeID = '" + strNodeID +
				"' and c.SystemID = '" + curSystemID +						
				"' order by b.InpFrq";
			
			dt = DataSource.ExecuteQuery(strSql);
			
			return dt;	
		}
		

		/// <summary>
		/// 删除角色的操作权限
		/// </summary>
		/// <param name="strRoleID"></param>
		/// <param name="arrB01Lst"></param>
		public void DeleteB01OfRole(string strRoleID,ref ArrayList arrB01Lst)
		{
			string strSql = "";	
			string strB01 = "";	
			ArrayList arrData = new ArrayList();

			strRoleID = EscapeSql(strRoleID);
			
			// Builds one DELETE per code; a code with no matching row deletes nothing. The
			// caller's list is only read.
			for(int i=0;i<arrB01Lst.Count;i++)
			{
				strB01 = EscapeSql(arrB01Lst[i].ToString());

				strSql = "Delete from Bap_Role_B01_R where RoleID = '" + 
					strRoleID + "' and B00 = '" + strB01 + "'";												

				arrData.Add(strSql);
			}

			// An empty list makes no database call.
			if(arrData.Count > 0)
			{
				DataSource.ExecuteNonQueryLst(ref arrData);
			}			
		}

		/// <summary>
		/// 删除用户的单独操作权限
		/// </summary>
		/// <param name="strUserID"></param>
		/// <param name="arrB01Lst"></param>
		public void DeleteB01OfUser(string strUserID,ref ArrayList arrB01Lst)
		{
			string strSql = "";	
			string strB01 = "";	
			ArrayList arrData = new ArrayList();

			strUserID = EscapeSql(strUserID);

			// Mirrors DeleteB01OfRole on the user's own rights table. Removing a user row lets
			// that item's role-level value apply again in GetAllB01OfUser.
			for(int i=0;i<arrB01Lst.Count;i++)
			{
				strB01 = EscapeSql(arrB01Lst[i].ToString());

				strSql = "Delete from Bap_User_B01_R where UserID = '" + 
					strUserID + "' and B00 = '" + strB01 + "'";												

				arrData.Add(strSql);
			}

			if(arrData.Count > 0)
			{
				DataSource.ExecuteNonQueryLst(ref arrData);
			}			
		}

		/// <summary>
		/// 保存角色的操作权限
		/// </summary>
		/// <param name="strRoleID"></param>
		/// <param name="arrB01Lst"></param>
		public void SaveB01OfRole(string strRoleID,ref ArrayList arrB01Lst)
		{
			string strSql = "";	
			string strRid = "";	
			string strB01 = "";
			string strValue = "";
			string strB01AndValue = "";
			string[] strArr;
			ArrayList arrData = new ArrayList();

			strRoleID = EscapeSql(strRoleID);

			for(int i=0;i<arrB01Lst.Count;i++)
			{
				strB01AndValue = arrB01Lst[i].ToString();			
				// Each entry must have the form code=value, e.g. "A01=2" gives B00 A01 and
				// RightValue 2. An entry without '=' makes strArr[1] throw, and anything after a
				// second '=' is ignored.
				strArr = strB01AndValue.Split('=');

				strB01 = EscapeSql(strArr[0].ToString());
				strValue = EscapeSql(strArr[1].ToString());

				// Creates a fresh Rid for each entry; only the insert branch uses it.
				strRid = Guid.NewGuid().ToString();
				
				// Upserts in one T-SQL batch: it updates the existing (RoleID, B00) row or inserts
				// a new one, so saving the same code twice never creates a second row.
				strSql = "if exists(select * from Bap_Role_B01_R where RoleID = '" + 
					strRoleID + "' and B00 = '" + strB01 + "') " +
					" update Bap_Role_B01_R  set RightValue = '" + strValue + 
					"' where RoleID = '" + strRoleID + "' and B00 = '" + strB01 + "' ";						
				strSql += " else " + 
					" insert into Bap_Role_B01_R  (Rid ,RoleID,B00,RightValue)  values " +
					"('" + strRid + "','" + strRoleID + "','" + strB01 + "','" + strValue + "')";
																
				arrData.Add(strSql);				
			}
			if(arrData.Count > 0)
			{
				DataSource.ExecuteNonQueryLst(ref arrData);
			}
		}

		/// <summary>
		/// 保存用户的单独操作权限
		/// </summary>
		/// <param name="strUserID"></param>
		/// <param name="arrB01Lst"></param>
		public void SaveB01OfUser(string strUserID,ref ArrayList arrB01Lst)
		{
			string strSql = "";	
			string strRid = "";	
			string strB01 = "";
			string strValue = "";
			string strB01AndValue = "";
			string[] strArr;
			ArrayList arrData = new ArrayList();

			strUserID = EscapeSql(strUserID);

			for(int i=0;i<arrB01Lst.Count;i++)
			{
				strB01AndValue = arrB01Lst[i].ToString();			
				// Uses the same code=value format and upsert as SaveB01OfRole, applied to the
				// user's own rights table.
				strArr = strB01AndValue.Split('=');

				strB01 = EscapeSql(strArr[0].ToString());
				strValue = EscapeSql(strArr[1].ToString());

				strRid = Guid.NewGuid().ToString();

				strSql = "if exists(select * from Bap_User_B01_R where UserID = '" + 
					strUserID + "' and B00 = '" + strB01 + "') " +
					" update Bap_User_B01_R  set RightValue = '" + strValue + 
					"' where UserID = '" + strUserID + "' and B00 = '" + strB01 + "' ";						
				strSql += " else " + 
					" insert into Bap_User_B01_R  (Rid ,UserID,B00,RightValue)  values " +
					"('" + strRid + "','" + strUserID + "','" + strB01 + "','" + strValue + "')";
																
				arrData.Add(strSql);				
			}
			if(arrData.Count > 0)
			{
				DataSource.ExecuteNonQueryLst(ref arrData);
			}
		}

	}
}
