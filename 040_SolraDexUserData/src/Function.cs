/*
 * Reads and writes the links between functions, function groups, roles and users by building SQL
 * text and sending it through DataSource, which returns a DataTable for queries and runs update
 * batches as lists of statements. The group methods walk a tree in which a group whose ParentID
 * equals its own GroupId is a root, and GetFunction_GroupChildren expands one level below it.
 * Rights come from two tables, role grants and per-user grants, and the read methods let a user
 * row override the role rows for the same function. The save, delete and list-difference methods
 * work on ArrayLists of function IDs, some written as "FunctionId=RightValue".
 */
namespace SolraDex.User.Data
{
	using System;
	using System.Collections;
	using System.Data;
	using System.Data.SqlClient;
	/// <summary>
	/// Holds the node ID of the current session, and every query method that takes strNodeID falls
	/// back to it when passed null.
	/// </summary>
	public class Function

		{
			/// <summary>
			/// Holds the session's node ID once the constructor has run.
			/// </summary>
			private string curNodeIDOfUser = "{00000000-0000-0000-0000-000000000000}";

			/// <summary>
			/// Needs a live HttpContext with a session that holds NODE_ID, because ToString on a
			/// missing entry throws and so the object cannot be built outside a web request.
			/// </summary>
			public Function()
		{
			curNodeIDOfUser = System.Web.HttpContext.Current.Session["NODE_ID"].ToString();
		}

		/// <summary>
		/// Doubles each single quote so the value can sit inside a quoted SQL literal, so O'Brien
		/// becomes O''Brien; null comes back as null, which string concatenation then turns into an
		/// empty literal.
		/// </summary>
		private static string EscapeSql(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}


		/// <summary>
		/// Returns the top level of the group tree with two extra columns from database functions
		/// that tell whether each group has child groups and whether it holds functions, sorted by
		/// Porder.
		/// </summary>
		public DataTable GetFunction_GroupRoot(string strNodeID,int intSystemId)
		{
			string strSQL = "";
			System.Data.DataTable objRetDataTable = null;

			if (strNodeID == null)
			{
				strNodeID = curNodeIDOfUser;
			}

			// A system ID of 0 means no system filter, so only groups that are their own parent
			// count as roots.
			if (intSystemId == 0)
			{
				strSQL =
                  @" select  a.* ,dbo.IsExistChildrenOfFunGroup( a.GroupId) as IsExistChildrenOfFunGroup,dbo.IsExistFunctionOfFunGroup( a.GroupId) as IsExistFunctionOfFunGroup from s_Function_Group as a
						 where pubStaus=1 and ParentID = GroupId order by a.Porder";
			}
			else
			{
				// For one system, a group is also treated as a root when its parent belongs to
				// another system, so a subtree is shown from where it enters this system.
				strSQL = @" select  a.* ,dbo.IsExistChildrenOfFunGroup( a.GroupId) as IsExistChildrenOfFunGroup,dbo.IsExistFunctionOfFunGroup( a.GroupId) as IsExistFunctionOfFunGroup from s_Function_Group as a
							  where  pubStaus=1 and ( ParentID not in (select groupid from s_Function_Group where systemid = '" + intSystemId + "' ) or parentid=groupid ) and SystemId = " + intSystemId +" order by a.Porder";
			}
			objRetDataTable = DataSource.ExecuteQuery(strSQL);
			return objRetDataTable;
		}


		

		/// <summary>
		/// Returns the direct children of strParentID; the ParentID &lt;&gt; GroupId test keeps a
		/// root, which is its own parent, from being listed as its own child.
		/// </summary>
		public DataTable GetFunction_GroupChildren(string strNodeID,string strParentID,int intSystemId)
		{
			string strSQL = "";
			System.Data.DataTable objRetDataTable = null;

			if (strNodeID == null)
			{
				strNodeID = curNodeIDOfUser;
			}

			if (intSystemId == 0)
			{
				strSQL = @" select  a.* ,dbo.IsExistChildrenOfFunGroup( a.GroupId) as IsExistChildrenOfFunGroup,dbo.IsExistFunctionOfFunGroup( a.GroupId) as IsExistFunctionOfFunGroup from s_Function_Group as a
						 where  pubStaus=1 and ParentID <> GroupId and ParentID = '" + EscapeSql(strParentID) +"'" + " order by a.Porder";
			}
			else
			{
				strSQL = "select a.* ,dbo.IsExistChildrenOfFunGroup( a.GroupId) as IsExistChildrenOfFunGroup,dbo.IsExistFunctionOfFunGroup( a.GroupId) as IsExistFunctionOfFunGroup from s_Function_Group as a where pubStaus=1 and"
							+"  ParentID <> GroupId and ParentID = '" + EscapeSql(strParentID) + "' and SystemId = " + intSystemId +" order by a.Porder";
			}
			objRetDataTable = DataSource.ExecuteQuery(strSQL);
			return objRetDataTable;
		}


		
		/// <summary>
		/// Returns every row of s_Function in Porder order, with no group, status or rights filter.
		/// </summary>
		public DataTable GetAllFunction(string strNodeID)
		{
			string strSQL = "";
			System.Data.DataTable objRetDataTable = null;

			if (strNodeID == null)
			{
				strNodeID = curNodeIDOfUser;
			}

			 strSQL = "select a.* from s_Function as a order by a.Porder";
			
			objRetDataTable = DataSource.ExecuteQuery(strSQL);
			return objRetDataTable;
		}


		/// <summary>
		/// Lists the published functions of one group that are also linked to the given node as
		/// scheme resources of a fixed type under a fixed point, so the node decides which
		/// functions in the group are visible.
		/// </summary>
		public DataTable GetFunctionOfGroup(string strNodeID,string strFunGroupID)
		{
			string strSQL = "";
			System.Data.DataTable objRetDataTable = null;

			if (strNodeID == null)
			{
				strNodeID = curNodeIDOfUser;
			}

			strSQL = @"select a.* from s_Function as a inner join s_Function_Group_R as b on a.FunctionId = b.FunctionId 
				where   b.GroupId = '"+ EscapeSql(strFunGroupID) +"' and a.functionid  in (select resourceid from S_SCHEME_POINT_RESOURCE_R " +
					" inner join S_SCHEME_RESOURCE  on S_SCHEME_RESOURCE.ID=S_SCHEME_POINT_RESOURCE_R.resourceid  and TYPE='0009' "+
					" inner join S_SCHEME_NODE_R on S_SCHEME_NODE_R.point_resource=S_SCHEME_POINT_RESOURCE_R.rid "+
					" and S_SCHEME_NODE_R.nodeid='"+ EscapeSql(strNodeID) +"'" +
					" where pointid ='A32C497A-821D-4D87-80A4-D5AC89226631' "+
					" )and a.pubstatus=1  order by a.Porder";
			objRetDataTable = DataSource.ExecuteQuery(strSQL);
			return objRetDataTable;
		}

		
		/// <summary>
		/// Lists the functions a role holds with a positive RightValue, limited to functions that
		/// sit in any group of the given system.
		/// </summary>
		public DataTable GetFunctionOfRole(string strNodeID,string strRoleID,string systemid)
		{
			string strSQL = "";
			System.Data.DataTable objRetDataTable = null;

			if (strNodeID == null)
			{
				strNodeID = curNodeIDOfUser;
			}

			strSQL = @"select a.* ,b.RightValue from s_Function as a inner join BAP_Role_Function_R as b on a.FunctionId = b.FunctionId where  a.functionid in (select functionid from  s_Function_Group_R  where GroupId in (  select GroupId from s_Function_Group where  systemid='"+ EscapeSql(systemid) +"'  ))"+
					" and b.RoleID = '"+ EscapeSql(strRoleID) +"'   and b.RightValue > 0    order by a.Porder ";


			objRetDataTable = DataSource.ExecuteQuery(strSQL);
			return objRetDataTable;
		}


		/// <summary>
		/// Reads only the user's direct grants with a positive RightValue, with no role rights and
		/// no system filter.
		/// </summary>
		public DataTable GetFunctionOfUserSelf(string strNodeID,string strUserID)
		{
			string strSQL = "";
			System.Data.DataTable objRetDataTable = null;

			if (strNodeID == null)
			{
				strNodeID = curNodeIDOfUser;
			}

			strSQL = "select a.* ,b.RightValue from s_Function as a inner join BAP_User_Function_R as b on a.FunctionId = b.FunctionId where   b.UserID = '"+ EscapeSql(strUserID) +"' and b.RightValue > 0  order by a.Porder";
			objRetDataTable = DataSource.ExecuteQuery(strSQL);
			return objRetDataTable;
		}

		
		/// <summary>
		/// Merges role rights and direct user rights for one system into one table of functions
		/// with their RightValue.
		/// </summary>
		public DataTable GetAllFunctionOfUser(string strNodeID,string strUserID,string systemid)
		{
			string strSQL = "";
			string strRoleOK = "";
			string strUserOK = "";
			string strUnion = "";
			System.Data.DataTable objRetDataTable = null;

			if (strNodeID == null)
			{
				strNodeID = curNodeIDOfUser;
			}

			// Role rights count only for functions that have no row for this user in
			// BAP_User_Function_R, so any direct row, even one with RightValue 0, hides the role
			// grant for that function.
			strRoleOK = "select FunctionId,RightValue from BAP_Role_Function_R where RoleID in (select Role_ID from Bap_User_Role where user_id = '" + EscapeSql(strUserID) + "') and " +
				"FunctionId not in (select FunctionId from BAP_User_Function_R where UserID = '" + EscapeSql(strUserID) + "')";
			// Direct grants count only when RightValue is above 0, so a direct 0 row takes the
			// function out of the result entirely.
			strUserOK = "select FunctionId,RightValue from BAP_User_Function_R where UserID = '" + EscapeSql(strUserID) + "' and RightValue > 0";
			strUnion = strRoleOK + " union " + strUserOK;

			// UNION drops duplicate pairs but keeps one function twice when two roles give it
			// different RightValues.
			strSQL = "select a.* ,b.RightValue from s_Function as a,(" + strUnion + ") as b where a.FunctionId = b.FunctionId and "+
						 " a.functionid in (select functionid from  s_Function_Group_R  where GroupId in (  select GroupId from s_Function_Group where   systemid='"+ EscapeSql(systemid) +"'  ))  order by a.Porder ";

			objRetDataTable = DataSource.ExecuteQuery(strSQL);
			return objRetDataTable;
		}

		/// <summary>
		/// Returns true when the user holds funcid through a role or a direct grant, using the same
		/// rule as GetAllFunctionOfUser that a direct row overrides roles.
		/// </summary>
		public bool IsHasPrivilege(Guid funcid,string strUserID)
		{
			// Guid.ToString gives the hyphenated form without braces, which is compared as text
			// against FunctionId.
			string strfucID	= funcid.ToString();
			string strSQL	= "";
			string NodeID	= "";
			System.Data.DataTable objRetDataTable = null;

			NodeID = curNodeIDOfUser;

			string strRoleOK = "";
			string strUserOK = "";
			string strUnion = "";

			// Unlike GetAllFunctionOfUser, role rows here also need RightValue > 0.
			strRoleOK = "select FunctionId from BAP_Role_Function_R where RoleID in (select Role_ID from Bap_User_Role where user_id = '" + EscapeSql(strUserID) + "') and " +
				"BAP_Role_Function_R.RightValue>0  and FunctionId = '" + strfucID + "' and FunctionId not in (select FunctionId from BAP_User_Function_R where UserID = '" + EscapeSql(strUserID) + "')";
			strUserOK = "select FunctionId from BAP_User_Function_R where UserID = '" + EscapeSql(strUserID) + "' and FunctionId = '" + strfucID + "' and RightValue > 0";
			strUnion = strRoleOK + " union " + strUserOK;
			strSQL = "select distinct a.FunctionId  from  s_Function as a,(" + strUnion + ") as b where a.FunctionId = b.FunctionId";
			
			objRetDataTable = DataSource.ExecuteQuery(strSQL);
			// Any row at all is enough, since DISTINCT leaves at most one row for the single
			// function ID.
			if(objRetDataTable.Rows.Count > 0) return true;
			else return false;	

		}

		/// <summary>
		/// Builds one DELETE per listed function for the role and sends them together; each element
		/// is turned into text with ToString.
		/// </summary>
		public void DeleteFunctionOfRole(string strRoleID,ref System.Collections.ArrayList arrFunctionLst)
		{
			string strSQL = "";
			string strFunctionID = "";
			System.Collections.ArrayList sqlLst = new ArrayList();
			for(int i =0 ; i< arrFunctionLst.Count; i++)
			{
				strFunctionID = EscapeSql(arrFunctionLst[i].ToString());
				strSQL = "Delete from BAP_Role_Function_R where RoleID = '" + EscapeSql(strRoleID) + "' and FunctionId = '" + strFunctionID + "'";
				sqlLst.Add(strSQL);
			}
			// An empty list sends nothing to the database.
			if( sqlLst.Count > 0 )
			{
				DataSource.ExecuteNonQueryLst(ref sqlLst);
			}
		}

		/// <summary>
		/// Same pattern as DeleteFunctionOfRole, applied to the user's direct grants.
		/// </summary>
		public void DeleteFunctionOfUser(string strUserID,ref System.Collections.ArrayList arrFunctionLst)
		{
			string strSQL = "";
			string strFunctionID = "";
			System.Collections.ArrayList sqlLst = new ArrayList();
			for(int i =0 ; i< arrFunctionLst.Count; i++)
			{
				strFunctionID = EscapeSql(arrFunctionLst[i].ToString());
				strSQL = "Delete from BAP_User_Function_R where UserID = '" + EscapeSql(strUserID) + "' and FunctionId = '" + strFunctionID + "'";
				sqlLst.Add(strSQL);
			}
			if( sqlLst.Count > 0 )
			{
				DataSource.ExecuteNonQueryLst(ref sqlLst);
			}
		}

		/// <summary>
		/// Each element must read "FunctionId=RightValue", for example "F1=3", and becomes an
		/// update of the existing role row or an insert of a new one.
		/// </summary>
		public void SaveFunctionOfRole(string strRoleID, ref System.Collections.ArrayList arrFunctionLst)
		{
			string strSQL = "";
			string strMsg = "";
			string strFunctionID = "";
			string strRightValue = "";
			string strRightID = "";
			string[] arrAuth;
			System.Collections.ArrayList sqlLst = new ArrayList();
			for(int i =0 ; i< arrFunctionLst.Count; i++)
			{
				strMsg = arrFunctionLst[i].ToString();
				// An element with no '=' leaves arrAuth with one entry, and reading arrAuth[1]
				// throws before any statement is sent.
				arrAuth = strMsg.Split('=');
				strFunctionID = EscapeSql(arrAuth[0].ToString());
				strRightValue = EscapeSql(arrAuth[1].ToString());
				// A new GUID is made for every element, but it is used only when the insert branch
				// runs.
				strRightID = System.Guid.NewGuid().ToString();
				// The IF EXISTS test lets the database choose between update and insert, so
				// calling this twice for the same function changes the value and does not add a
				// second row.
				strSQL = "if exists(select * from BAP_Role_Function_R where RoleID = '" + EscapeSql(strRoleID) + "' and FunctionId = '" + strFunctionID + "') ";
				strSQL += " update BAP_Role_Function_R  set RightValue = '" + strRightValue + "' where RoleID = '" + EscapeSql(strRoleID) + "' and FunctionId = '" + strFunctionID + "'";
				strSQL += " else ";
				strSQL += " insert into BAP_Role_Function_R  (Rid,RoleID,FunctionID,RightValue)  values ('" + strRightID + "','" + EscapeSql(strRoleID) + "','" + strFunctionID + "','" + strRightValue + "')";
				sqlLst.Add(strSQL);
			}
			if( sqlLst.Count > 0 )
			{
				DataSource.ExecuteNonQueryLst(ref sqlLst);
			}
		}

		// 用于集合求差
		public ArrayList GetOtherArr1(ArrayList  A1,ArrayList A2)
		{
			ArrayList AList = null;
			string str = "";
			// Set difference A1 minus A2: when A2 is null, A1 is returned as the same instance,
			// and when A1 is null, an empty list is returned.
			if( A2 != null)
			{
				for(int i =0;i < A2.Count; i++)
				{
					// Joins A2 into one comma-separated string, so ["F1","F2"] becomes "F1,F2,".
					str = str+ A2[i].ToString()+",";
				}
				AList = new ArrayList();
				if( A1 != null )
				{
					for(int index = 0;index < A1.Count; index++)
					{
						// An element is kept when its text is not found anywhere in that string,
						// and kept items are added as strings.
						if(str.IndexOf(A1[index].ToString()) == -1)
						{
							AList.Add(A1[index].ToString());
						}
					}
				}
				return AList;
			}
			else
			{
				return A1;
			}
		}

		/// <summary>
		/// Works like GetOtherArr1 but accepts A1 elements written as "FunctionId=RightValue" and
		/// matches on the part before '='.
		/// </summary>
		public ArrayList GetOtherArr(ArrayList  A1,ArrayList A2)
		{
			ArrayList AList = null;
			string str = "";
			if( A2 != null)
			{
				for(int i =0;i < A2.Count; i++)
				{
					str = str+ A2[i].ToString()+",";
				}
				AList = new ArrayList();
				if( A1 != null )
				{
					for(int index = 0;index < A1.Count; index++)
					{
						//功能授权时增加权限值，处理只匹配前面的功能时的问题。
						string fid = "";
						if(A1[index].ToString().IndexOf("=") != -1)
						{
							fid = A1[index].ToString().Split('=')[0].ToString();
						}
						else
						{
							fid = A1[index].ToString();
						}

						// With A2 = ["F1"] and A1 = ["F1=3","F2=1"], "F1" is found in "F1," and
						// only "F2=1" is kept, still carrying its right value.
						if(str.IndexOf(fid) == -1)
						{
							AList.Add(A1[index].ToString());
						}
					}
				}
				return AList;
			}
			else
			{
				return A1;
			}
		}
		

		/// <summary>
		/// Per-user version of SaveFunctionOfRole: the same "FunctionId=RightValue" format, the
		/// same upsert and the same exception when an element has no '='.
		/// </summary>
		public void SaveFunctionOfUser(string strUserID, ref System.Collections.ArrayList arrFunctionLst)
		{
			string strSQL = "";
			string strMsg = "";
			string strFunctionID = "";
			string strRightValue = "";
			string strRightID = "";
			string[] arrAuth;
			System.Collections.ArrayList sqlLst = new ArrayList();
			for(int i =0 ; i< arrFunctionLst.Count; i++)
			{
				strMsg = arrFunctionLst[i].ToString();
				arrAuth = strMsg.Split('=');
				strFunctionID = EscapeSql(arrAuth[0].ToString());
				strRightValue = EscapeSql(arrAuth[1].ToString());
				strRightID = System.Guid.NewGuid().ToString();
				strSQL = "if exists(select * from BAP_User_Function_R where UserID = '" + EscapeSql(strUserID) + "' and FunctionId = '" + strFunctionID + "') ";
				strSQL += " update BAP_User_Function_R  set RightValue = '" + strRightValue + "' where UserID = '" + EscapeSql(strUserID) + "' and FunctionId = '" + strFunctionID + "'";
				strSQL += " else ";
				strSQL += " insert into BAP_User_Function_R  (Rid,UserID,FunctionID,RightValue)  values ('" + strRightID + "','" + EscapeSql(strUserID) + "','" + strFunctionID + "','" + strRightValue + "')";
				sqlLst.Add(strSQL);
			}
			if( sqlLst.Count > 0 )
			{
				DataSource.ExecuteNonQueryLst(ref sqlLst);
			}
		}
		
		/// <summary>
		/// Writes RightValue 1 for every ID in arrfunction and 0 for every ID in oldfunction,
		/// inserting rows that are missing; both lists hold bare IDs, not "id=value" pairs.
		/// </summary>
		public void SaveFunctionOfUser(string strUserID,ref System.Collections.ArrayList arrfunction, ref System.Collections.ArrayList oldfunction)
		{
			string strSQL = "";
			string strRightID = "";
			System.Collections.ArrayList sqlLst = new ArrayList();
			for(int i =0 ; i< arrfunction.Count; i++)
			{
				strRightID = System.Guid.NewGuid().ToString();
				strSQL = "if exists(select * from BAP_User_Function_R where UserID = '" + EscapeSql(strUserID) + "' and FunctionId = '" + EscapeSql(arrfunction[i].ToString()) + "') ";
				strSQL += " update BAP_User_Function_R  set RightValue = " + 1 + " where UserID = '" + EscapeSql(strUserID) + "' and FunctionId = '" + EscapeSql(arrfunction[i].ToString()) + "'";
				strSQL += " else ";
				strSQL += " insert into BAP_User_Function_R  (Rid,UserID,FunctionID,RightValue)  values ('" + strRightID + "','" + EscapeSql(strUserID) + "','" + EscapeSql(arrfunction[i].ToString()) + "',1)";
				sqlLst.Add(strSQL);
			}

			// A 0 row still counts as a direct row, so GetAllFunctionOfUser and IsHasPrivilege
			// will ignore role grants for these functions.
			for(int i =0 ; i< oldfunction.Count; i++)
			{
				strRightID = System.Guid.NewGuid().ToString();
				strSQL = "if exists(select * from BAP_User_Function_R where UserID = '" + EscapeSql(strUserID) + "' and FunctionId = '" + EscapeSql(oldfunction[i].ToString()) + "') ";
				strSQL += " update BAP_User_Function_R  set RightValue = " + 0 + " where UserID = '" + EscapeSql(strUserID) + "' and FunctionId = '" + EscapeSql(oldfunction[i].ToString()) + "'";
				strSQL += " else ";
				strSQL += " insert into BAP_User_Function_R  (Rid,UserID,FunctionID,RightValue)  values ('" + strRightID + "','" + EscapeSql(strUserID) + "','" + EscapeSql(oldfunction[i].ToString()) + "',0)";
				sqlLst.Add(strSQL);
			}			

			if( sqlLst.Count > 0 )
			{
				DataSource.ExecuteNonQueryLst(ref sqlLst);
			}
		}
	}
}
