/*
 * Builds SQL Server query text listing the ids a session user may reach (field tblcod values,
 * query and display templates, functions, a00 and B00 rows, JB01/JB02/JB03 codes and input
 * templates), scoped by the USER_ID, NODE_ID and SYSTEM_ID held in the ASP.NET session. Most
 * methods only return a SELECT string that callers embed as a subquery or join, and several nest
 * each other's output: GetInfsetRight wraps GetFieldsRight, which wraps GetFieldSysIDRight, and
 * the a00 and B00 builders wrap the JB01 and JB03 code sets. The node-constant lookups,
 * GetNodeChildren, GetJB01Dmcod and the A00 overload of GetInputTempRight run queries through
 * DataSource while the text is being built. Without a user in session, most builders fall back to
 * a 'where 1<>1' query that keeps the expected column but returns no rows.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Text;
using System.Data;
using System.Data.SqlClient;

namespace SolraDex.Reminder.Data
{
	/// <summary>
	/// All members are static and the constructor is empty, so no state is kept per instance; every
	/// value comes from the current HTTP session each time it is read.
	/// </summary>
	public class UserRight
	{
		/// <summary>
		/// Each read takes USER_ID from the current session. A missing value becomes "" through the
		/// string concatenation, and the builders treat "" as no user. Quotes are doubled so the
		/// value can sit inside a SQL string literal.
		/// </summary>
		private static string userid
		{
			get { return EscapeLiteral(HttpContext.Current.Session["USER_ID"] + ""); }
		}
		/// <summary>
		/// Session NODE_ID, quote-doubled like userid and reread on every access.
		/// </summary>
		private static string nodeid
		{
			get { return EscapeLiteral(HttpContext.Current.Session["NODE_ID"] + ""); }
		}
   
		/// <summary>
		/// Session SYSTEM_ID, quote-doubled. The template builders compare it with "1020".
		/// </summary>
		private static string sysid
		{
			get { return EscapeLiteral(HttpContext.Current.Session["SYSTEM_ID"] + ""); }
		}

		/// <summary>
		/// Doubles every single quote, so ab'c becomes ab''c, which T-SQL reads back as ab'c inside
		/// '...'. A null input becomes "" first.
		/// </summary>
		private static string EscapeLiteral(string value)
		{
			return (value + "").Replace("'", "''");
		}
		public UserRight()
		{

		}

		/// <summary>
		/// Reads the first cvalue (by PORDER) of a fixed node constant for the session node. A null
		/// scalar becomes "" through the concatenation, so a node without the row reads as not "1"
		/// in GetPersonRight and GetUnitRight.
		/// </summary>
		public static string GetNodeHaveJb01()
		{
			string sql = "select top 1 cvalue from S_NODE_CONSTANT_R where nodeconstantid='{9128AF02-96E5-4DCE-866A-58EB4E5455B2}' and nodeid='"+nodeid+"' ORDER BY PORDER";
			string isHaveJb01 = DataSource.ExecuteScalar(sql) + "";
			return isHaveJb01;
		}
		/// <summary>
		/// Same lookup for another constant. isnull maps a stored null cvalue to '0', but a node
		/// with no matching row still yields "".
		/// </summary>
		public static string GetNodeHaveJb03()
		{
			string sql = "select top 1 isnull(cvalue,'0') from S_NODE_CONSTANT_R where nodeconstantid='{64D08F36-AE27-448D-8CC2-643BB2C1E15E}' and nodeid='"+nodeid+"' ORDER BY PORDER";
			string isHaveJb03 = DataSource.ExecuteScalar(sql) + "";
			return isHaveJb03;
		}
		/// <summary>
		/// GetPersonRight and GetUnitRight handle node types "1" and "2" specially. Any other
		/// value, including "" when no row exists, falls through to the flag-based queries.
		/// </summary>
		public static string GetNodeNodetype()
		{
			string sql="select top 1 cvalue from s_node_constant_r where nodeconstantid='C3836BAE-55AC-4C74-B03C-9BEFFEF394C4' and nodeid='" + nodeid + "' order by porder";
			string nodeNodetype=DataSource.ExecuteScalar(sql) + "";
			return nodeNodetype;
		}
		
		/// <summary>
		/// Returns the distinct tblcod values of s_fieldsdefine rows whose id appears as sfdid in
		/// GetFieldsRight.
		/// </summary>
		public static string GetInfsetRight()
		{
			// Empty-result fallback with the same column name, so a caller can still join or union
			// the text when no user is set.
			string sql = "select   s_fieldsdefine.tblcod from s_fieldsdefine where 1<>1";						
			if(userid!="")
				sql = "select distinct s_fieldsdefine.tblcod from s_fieldsdefine "+
					" inner join (" + GetFieldsRight() + ") s_infset_temp on s_fieldsdefine.id = s_infset_temp.sfdid " +
					" ";
			return sql;
		}
		/// <summary>
		/// The id set is made of three parts. First, field-system rows in the session system
		/// granted to any of the user's roles with RightValue '1 ' (SQL Server ignores trailing
		/// spaces in '=', so this also matches '1'). Second, any rows the user has explicitly
		/// denied with rightvalue '0' are removed from that set. Third, rows granted to the user
		/// directly with rightvalue '1' in the same system are added by UNION, which also removes
		/// duplicate ids.
		/// </summary>
		public static string GetFieldSysIDRight()
		{
			string sql="select s_fielddefine_sysid.id from s_fielddefine_sysid where 1<>1";		
			if(userid!="")
				sql = " select s_fielddefine_sysid.id as id from s_fielddefine_sysid "+
						" inner join (" +
						"  select bap_role_fieldsdefine_r.fieldid from bap_role_fieldsdefine_r "+
						"  inner join bap_user_role on bap_role_fieldsdefine_r.roleid=Bap_User_Role.Role_ID and Bap_User_Role.User_ID='" + userid + "' and bap_role_fieldsdefine_r.RightValue='1 ' "+
						" ) r1 on s_fielddefine_sysid.id= r1.fieldid " +
						" and s_fielddefine_sysid.systemid='" +sysid+"'"+
						 " where  s_fielddefine_sysid.id not in "+
						 " (select fieldid from bap_user_fieldsdefine_r where " +
						 " userid='"+userid+"' and rightvalue ='0') "+
						 " union "+
						 " select s_fielddefine_sysid.id from s_fielddefine_sysid "+
						" inner join bap_user_fieldsdefine_r "+
						"  on s_fielddefine_sysid.id= bap_user_fieldsdefine_r.fieldid and bap_user_fieldsdefine_r.userid = '"+userid+"' " +
						 " and bap_user_fieldsdefine_r.rightvalue='1' "+
						 " and   s_fielddefine_sysid.systemid='"+sysid+"'";
						

			return sql;
		}
		/// <summary>
		/// Maps each permitted field-system id to its S_FieldDefineID, exposed as sfdid, which is
		/// the column GetInfsetRight joins on.
		/// </summary>
		public static string GetFieldsRight()
		{
			string sql = "select s_fieldsdefine.id from s_fieldsdefine where 1<>1";						
			if(userid!="")
				sql = "select distinct s_fielddefine_sysid.S_FieldDefineID as sfdid from s_fielddefine_sysid "+
					" inner join ( " +GetFieldSysIDRight() + " ) " + 
					" s_fieldsysid_R on s_fielddefine_sysid.id = s_fieldsysid_R.id ";
				
			return sql;
		}
		/// <summary>
		/// Query templates the user may use: role grants limited to templates in a group of the
		/// selected system and not denied by the user (RightValue '0'), unioned with templates
		/// granted to the user directly (RightValue '1').
		/// </summary>
		public static string GetTemplateRight()
		{
			string sql="select TemplateID from BAP_Query_template where 1<>1";		
			if(userid!="")
			{	
				// When the session system is "1020", the role branch filters template groups by
				// the fixed system id '1011'. Every other system uses its own id. Apart from that,
				// the two strings are the same.
				if(sysid == "1020")
				{
					// The direct-grant branch after UNION has no group or system filter, so a
					// template granted to the user appears whatever the session system is.
					sql = "select distinct BAP_Query_template.TemplateID from BAP_Query_template "+
						"  inner join(  select bap_role_Query_template_R.QueryTemplateID from bap_role_Query_template_R "+
						"  inner join bap_user_role on bap_role_Query_template_R.RoleID=Bap_User_Role.Role_ID and Bap_User_Role.User_ID='" +userid+ "'" +				
						" ) r on BAP_Query_template.TemplateID = r.QueryTemplateID "+
						" inner join(  select bap_query_template_group_r.QueryTemplateID from bap_query_template_group_r "+
						" inner join BAP_CT_QUERY_TEMPLATE_TYPE on bap_query_template_group_r.groupid=BAP_CT_QUERY_TEMPLATE_TYPE.codeid " +
						" and BAP_CT_QUERY_TEMPLATE_TYPE.systemid='1011' "+
						" ) s on BAP_Query_template.TemplateID = s.QueryTemplateID "+
						" where  BAP_Query_template.TemplateID not in(  select bap_user_Query_template_R.QueryTemplateID from bap_user_Query_template_R "+
						" where RightValue='0' and userid='"+userid+"' "+
						" )"+
						" union "+
						" select BAP_Query_template.TemplateID from BAP_Query_template "+
						" inner join bap_user_Query_template_R "+
						" on BAP_Query_template.TemplateID=bap_user_Query_template_R.QueryTemplateID "+
						" where bap_user_Query_template_R.RightValue='1' and bap_user_Query_template_R.userid='"+userid+"' " +
						"";
				}
				else
				{
					sql = "select distinct BAP_Query_template.TemplateID from BAP_Query_template "+
						"  inner join(  select bap_role_Query_template_R.QueryTemplateID from bap_role_Query_template_R "+
						"  inner join bap_user_role on bap_role_Query_template_R.RoleID=Bap_User_Role.Role_ID and Bap_User_Role.User_ID='" +userid+ "'" +				
						" ) r on BAP_Query_template.TemplateID = r.QueryTemplateID "+
						" inner join(  select bap_query_template_group_r.QueryTemplateID from bap_query_template_group_r "+
						" inner join BAP_CT_QUERY_TEMPLATE_TYPE on bap_query_template_group_r.groupid=BAP_CT_QUERY_TEMPLATE_TYPE.codeid " +
						" and BAP_CT_QUERY_TEMPLATE_TYPE.systemid='" +sysid+ "'" +
						" ) s on BAP_Query_template.TemplateID = s.QueryTemplateID "+
						" where  BAP_Query_template.TemplateID not in(  select bap_user_Query_template_R.QueryTemplateID from bap_user_Query_template_R "+
						" where RightValue='0' and userid='"+userid+"' "+
						" )"+
						" union "+
						" select BAP_Query_template.TemplateID from BAP_Query_template "+
						" inner join bap_user_Query_template_R "+
						" on BAP_Query_template.TemplateID=bap_user_Query_template_R.QueryTemplateID "+
						" where bap_user_Query_template_R.RightValue='1' and bap_user_Query_template_R.userid='"+userid+"' " +
						"";
				}
			}
			return sql;
		}
	
		/// <summary>
		/// Same role-minus-denial-plus-grant shape as GetTemplateRight, applied to display
		/// templates and their own group table, with the same "1020" to '1011' switch.
		/// </summary>
		public static string GetDisplayTemplateRight()
		{
			string sql="select DisplayTemplateID from BAP_Query_Display_template where 1<>1";		
			if(userid!="")
			{
				if(sysid == "1020")
				{
					// The role branch has no DISTINCT, but UNION removes duplicate
					// DisplayTemplateID values anyway.
					sql = "select BAP_Query_Display_template.DisplayTemplateID from BAP_Query_Display_template "+
						" inner join( select bap_role_Query_Display_template_R.DisplayTemplateID from bap_role_Query_Display_template_R "+
						" inner join bap_user_role on bap_role_Query_Display_template_R.RoleID=Bap_User_Role.Role_ID "+
						" and Bap_User_Role.User_ID='"+userid+"'"+
						") r on BAP_Query_Display_template.DisplayTemplateID = r.DisplayTemplateID "+
						" inner join(select BAP_Query_Display_template_group_r.DisplayTemplateID from BAP_Query_Display_template_group_r "+
						" inner join BAP_CT_QUERY_TEMPLATE_TYPE on BAP_Query_Display_template_group_r.groupid=BAP_CT_QUERY_TEMPLATE_TYPE.codeid "+
						" and BAP_CT_QUERY_TEMPLATE_TYPE.systemid='1011') s on BAP_Query_Display_template.DisplayTemplateID = s.DisplayTemplateID "+
						" where BAP_Query_Display_template.DisplayTemplateID not in(select bap_user_Query_Display_template_R.DisplayTemplateID from bap_user_Query_Display_template_R "+
						" where RightValue='0' and userid='"+userid+"') "+
						" union select BAP_Query_Display_template.DisplayTemplateID from BAP_Query_Display_template "+
						" inner join bap_user_Query_Display_template_R "+
						" on BAP_Query_Display_template.DisplayTemplateID=bap_user_Query_Display_template_R.DisplayTemplateID "+
						" where bap_user_Query_Display_template_R.RightValue='1' " +
						" and bap_user_Query_Display_template_R.userid='"+userid+"' ";
				}
				else
				{
					sql =" select BAP_Query_Display_template.DisplayTemplateID from BAP_Query_Display_template "+
						" inner join( select bap_role_Query_Display_template_R.DisplayTemplateID from bap_role_Query_Display_template_R "+
						" inner join bap_user_role on bap_role_Query_Display_template_R.RoleID=Bap_User_Role.Role_ID "+
						" and Bap_User_Role.User_ID='"+userid+"'"+
						") r on BAP_Query_Display_template.DisplayTemplateID = r.DisplayTemplateID "+
						" inner join(select BAP_Query_Display_template_group_r.DisplayTemplateID from BAP_Query_Display_template_group_r "+
						" inner join BAP_CT_QUERY_TEMPLATE_TYPE on BAP_Query_Display_template_group_r.groupid=BAP_CT_QUERY_TEMPLATE_TYPE.codeid "+
						" and BAP_CT_QUERY_TEMPLATE_TYPE.systemid='" + sysid+ "') s on BAP_Query_Display_template.DisplayTemplateID = s.DisplayTemplateID "+
						" where BAP_Query_Display_template.DisplayTemplateID not in(select bap_user_Query_Display_template_R.DisplayTemplateID from bap_user_Query_Display_template_R "+
						" where RightValue='0' and userid='"+userid+"') "+
						" union select BAP_Query_Display_template.DisplayTemplateID from BAP_Query_Display_template "+
						" inner join bap_user_Query_Display_template_R "+
						" on BAP_Query_Display_template.DisplayTemplateID=bap_user_Query_Display_template_R.DisplayTemplateID "+
						" where bap_user_Query_Display_template_R.RightValue='1' " +
						" and bap_user_Query_Display_template_R.userid='"+userid+"' ";
				}
			}
			return sql;
		}

		/// <summary>
		/// The role branch needs rightvalue '1' on the role link and a s_Qry_Function_SystemID_R
		/// row for the session system. User denials ('0') remove ids, and the unioned user branch
		/// adds direct grants ('1') without any system check. This builder has no "1020" switch.
		/// </summary>
		public static string GetFunRight()
		{
			string sql="select FntID from s_Qry_Function where 1<>1";		
			if(userid!="")
				sql = "select s_Qry_Function.FntID from s_Qry_Function "+
					" inner join(  select bap_role_Qry_Function_R.FntID from bap_role_Qry_Function_R "+
					" inner join bap_user_role on bap_role_Qry_Function_R.roleid=Bap_User_Role.Role_ID and Bap_User_Role.User_ID='"+userid+"' " +
					" and bap_role_Qry_Function_R.rightvalue='1' "+
					") r on s_Qry_Function.FntID=r.FntID "+
					" inner join(  select s_Qry_Function_SystemID_R.FntID from s_Qry_Function_SystemID_R " + 
					" where SystemID='"+sysid+"' "+
					" ) s on s_Qry_Function.FntID=s.FntID "+
					" where s_Qry_Function.FntID not in(  select FntID from bap_User_Qry_Function_R "+
					" where RightValue='0' and userid='"+userid+"' "+
					" )"+
					"union   "+
					"select s_Qry_Function.FntID from s_Qry_Function "+
					"inner join bap_user_Qry_Function_R "+
					" on s_Qry_Function.FntID=bap_user_Qry_Function_R.FntID"+
					" where bap_user_Qry_Function_R.RightValue='1'"+
					" and bap_user_Qry_Function_R.userid='"+userid+"' ";
			return sql;
		}

		/// <summary>
		/// Unions the node-scoped ids from GetPersonRight with a00 values from A01_JB01_HuaZhuan_R
		/// rows that have status 1, a dmcod among the user's JB01 codes, and an endtime that,
		/// passed through dbo.DateFmt4, is not below today's date passed the same way.
		/// </summary>
		public static string  GetPersonRight_All()
		{
			string sql="select a00 from a01_JB01_r where 1<>1";		
			if(userid!="")
			{
				sql=GetPersonRight();
			}
			// sql1 is added even without a user. In that case GetJB01Right returns its empty
			// fallback, so the inner join yields no rows and only the first part contributes.
			string sql1="select distinct a00 as a00 from A01_JB01_HuaZhuan_R inner join (" + GetJB01Right() + ") tbl_jb01 on  A01_JB01_HuaZhuan_R.dmcod = tbl_jb01.dmcod  and A01_JB01_HuaZhuan_R.status = 1 where dbo.DateFmt4(A01_JB01_HuaZhuan_R.endtime) >= dbo.DateFmt4(getdate()) ";
			// UNION rather than UNION ALL, so an a00 found by both parts appears once.
			return sql + " union " + sql1;
		}

		public static string  GetPersonRight()
		{
			string retValue = "select a00 from a01_JB01_r where 1<>1";	
			// All three node lookups run before the node-type branch, even when that branch
			// returns early, so each call costs three scalar queries.
			string isHaveJb01 = GetNodeHaveJb01();
			string isHaveJb03 = GetNodeHaveJb03();
			string nodeNodetype = GetNodeNodetype();

			// Node type "1" returns every a01 row with bjxa0198 '1' or '3', with no node limit and
			// no user check.
			if(nodeNodetype=="1")
			{
				retValue="select distinct A00 from a01  where (a01.bjxa0198='1' or a01.bjxa0198='3') ";
				return retValue;
			}
			else if(nodeNodetype=="2")
			{
				// Node type "2" covers the session node and all its descendants. Example: node A
				// with children B and C, where B has child D, gives "A,B,D,C", which becomes
				// 'A','B','D','C' for the IN list.
				string str="";
				str=GetNodeChildren(GetNodeId(),true);
				// Quotes are doubled before each comma is wrapped in quotes, because GetNodeId and
				// GetNodeChildren return raw, unescaped ids.
				str="'"+EscapeLiteral(str).Replace(",","','")+"'";
				retValue="select distinct a01.A00 from a01 "+
					" inner join a01_node_r ar on ar.a00=a01.a00"+
					" where ar.nodeid in ("+str+") and (a01.bjxa0198='1' or a01.bjxa0198='3') ";
				return retValue;
			}
			else
			{
				// Other node types need a user; without one the empty fallback is returned. With a
				// user, the result is limited to a01 rows linked to the session node with bjxa0198
				// '1' or '3', and is narrowed further by the JB01 and/or JB03 code sets when the
				// matching node flag is "1".
				if(userid!="")
				{
					if(isHaveJb01=="1")
					{
						if(isHaveJb03=="1")
						{

							// Both flags on: the row must hold an a01_JB01_r code and an
							// a01_jb03_r code, each recorded for this node and each among the
							// user's permitted codes.
							retValue="select distinct a01.a00 from a01 "+
								" inner join A01_Node_r on A01.A00 = A01_node_r.A00 "+
								" and A01_Node_r.nodeid ='"+nodeid+"' "+
								" inner join (select a01_JB01_r.a00 from a01_JB01_r "+
								" inner join   ("+GetJB01Right()+") JB01_Right "+
								" on A01_JB01_R.Dmcod=JB01_Right.Dmcod " +
								" and A01_JB01_R.nodeid ='"+nodeid+"' "+
								" ) A01_JB01_Right on A01.A00=A01_JB01_Right.a00 and (a01.bjxa0198='1' or a01.bjxa0198='3') "+
								" inner join ( select a01_jb03_r.A00 from a01_jb03_r  inner join "+
								" ("+GetJB03Right()+") JB03_Right" +
								" on A01_JB03_R.dmcod = JB03_right.dmcod" +
								" and A01_JB03_R.nodeid ='"+nodeid+"' "+
								" ) A01_JB03_Right  on A01.a00= A01_JB03_Right.a00  ";
						}
						else
						{
							// Only the JB01 flag is "1", so only the JB01 code set narrows the
							// node members.
							retValue="select distinct a01.a00 from a01 "+
								" inner join A01_Node_r on A01.A00 = A01_node_r.A00 "+
								" and A01_Node_r.nodeid ='"+nodeid+"' "+
								" inner join (select a01_JB01_r.a00 from a01_JB01_r "+
								" inner join   ("+GetJB01Right()+") JB01_Right "+
								" on A01_JB01_R.Dmcod=JB01_Right.Dmcod " +
								" and A01_JB01_R.nodeid ='"+nodeid+"' "+
								" ) A01_JB01_Right on A01.A00=A01_JB01_Right.a00 and (a01.bjxa0198='1' or a01.bjxa0198='3')";
						}
					}
					else
					{
						if(isHaveJb03=="1")
						{
							// Only the JB03 flag is "1", so only the JB03 code set narrows the
							// node members.
							retValue="select distinct a01.a00 from a01 "+
								" inner join a01_node_r on "+
								" a01_node_r.a00 = a01.a00 and (a01.bjxa0198='1' or a01.bjxa0198='3') "+
								" and  a01_node_r.nodeid ='"+nodeid+"' "+
								" inner join ( select a01_jb03_r.A00 from a01_jb03_r  inner join "+
								" ("+GetJB03Right()+") JB03_Right" +
								" on A01_JB03_R.dmcod = JB03_right.dmcod" +
								" and A01_JB03_R.nodeid ='"+nodeid+"' "+
								" ) A01_JB03_Right  on A01.a00= A01_JB03_Right.a00 "; 
						}
						else
						{
							// Neither flag is "1" (this includes ""), so node membership alone
							// decides.
							retValue="select distinct a01_node_r.a00 from a01_node_r "+
								"inner join a01 "+
								" on a01_node_r.a00 = a01.a00 and (a01.bjxa0198='1' or a01.bjxa0198='3') "+
								" and  a01_node_r.nodeid ='"+nodeid+"' ";
						}
					}
				}
			
				return retValue;
			}
		}
		/// <summary>
		/// Same node-type split as GetPersonRight, applied to B01 rows with BJXB0199 '1'. Only the
		/// JB01 flag is consulted.
		/// </summary>
		public static string GetUnitRight()
		{
			// The fallback keeps the B00 column, so the join inside GetJB02Right still works and
			// matches nothing.
			string retValue="select B00 from B01_JB01_r where 1<>1";		
			string isHaveJb01 = GetNodeHaveJb01();			
			string nodeNodetype = GetNodeNodetype();
			if(nodeNodetype=="1")
			{
				retValue="select distinct B00 from B01 where b01.BJXB0199='1' ";
				return retValue;
			}
			else if(nodeNodetype=="2")
			{
				string str="";
				str=GetNodeChildren(GetNodeId(),true);
				str="'"+EscapeLiteral(str).Replace(",","','")+"'";
				retValue="select distinct b01.B00 from B01 "+
					" inner join b01_node_r br on br.b00=b01.b00"+
					" where br.nodeid in ("+str+") and b01.BJXB0199='1' ";
				return retValue;
			}
			else
			{
				
				if(userid!="")
				{
					if(isHaveJb01=="1")
					{
						// The row must hold a permitted JB01 code recorded at this node and must
						// also be linked to the node in b01_node_r.
						retValue="select distinct B01_JB01_r.B00 from B01_JB01_r inner join " +
							"  (" + GetJB01Right() + ") JB01_Right on B01_JB01_R.Dmcod=JB01_Right.Dmcod" +
							" and B01_JB01_R.nodeid ='"+nodeid+"'" +
							" inner join b01 on b01.b00=B01_JB01_r.b00 and b01.BJXB0199='1' "+
							" inner join b01_node_r on b01.b00=b01_node_r.b00 and b01_node_r.nodeid='"+nodeid+"' ";
					}
					else
					{
						// Unlike GetPersonRight, the node-only query is used only when the flag is
						// exactly "0". Any other value, such as "" when the node has no constant
						// row, keeps the empty fallback.
						if(isHaveJb01=="0")
						{
							retValue="select distinct b01_node_r.b00 from b01_node_r "+
							" inner join b01 on b01.b00=b01_node_r.b00 and b01.BJXB0199='1' "+
							" where b01_node_r.nodeid='"+nodeid+"'";
						}
					}
				}
				return retValue;
			}
		}

		/// <summary>
		/// Returns a comma-separated list of nodeid and all its descendants from Z_Node_ZENVEREX_R,
		/// depth first: each node is followed by its own subtree before its next sibling. It runs
		/// one query per node visited, and the parentid links must contain no cycle, because every
		/// child is expanded recursively.
		/// </summary>
		public static string GetNodeChildren(string nodeid,bool isIncludeParent)
		{	
			string retValue=nodeid;

			string sql="select * from Z_Node_ZENVEREX_R where parentid = '" + (nodeid + "").Replace("'", "''") + "'";			
			DataTable dt=DataSource.ExecuteQuery(sql);
			if(  dt.Rows.Count > 0)
			{
				for(int i=0;i<dt.Rows.Count ;i++)
				{
					DataRow dr=dt.Rows[i];
					// The recursion always passes true, so child contains the child plus its whole
					// subtree. The empty check matters only if a NodeID value is empty.
					string child=GetNodeChildren(dr["NodeID"].ToString(),true);
					retValue=child!=""?retValue+ "," + child:retValue;
				}

			}
			string chl=retValue + ",";
			// With isIncludeParent false, a trailing comma is added so Replace can strip the
			// leading node entry, and then the trailing comma is trimmed. Example: "A,B,D,C"
			// becomes "A,B,D,C,", then "B,D,C,", then "B,D,C". A node with no children gives "".
			retValue=!isIncludeParent? chl.Replace(nodeid+",","").TrimEnd(','):retValue;
			return retValue;
		}

		/// <summary>
		/// Returns JB01 codes of the session node in three parts. It starts with codes granted
		/// through the user's roles for this node. It then removes codes the user denies with
		/// RightValue '0'; this denial list is not filtered by node. Finally it adds codes granted
		/// directly to the user for this node.
		/// </summary>
		public static string GetJB01Right()
		{
			// The fallback keeps the Dmcod column that GetPersonRight, GetUnitRight and
			// GetPersonRight_All join on.
			string sql=" select JB01.Dmcod from JB01 where 1<>1";
			if(userid!="")
			{
				sql=" select JB01.Dmcod from JB01 " +
					" inner join ( " +
					" select Bap_Role_JB01_R.Dmcod from Bap_Role_JB01_R " +
					" inner join Bap_User_Role on Bap_Role_JB01_R.RoleID=Bap_User_Role.Role_ID" +
					" and  Bap_User_Role.User_ID='"+userid+"' and Bap_Role_JB01_R.NodeID='"+nodeid+"' " +
					" ) JB01_User_right on JB01.Dmcod=JB01_User_right.Dmcod where JB01.NodeID='"+nodeid+"' and JB01.Dmcod not in(select Dmcod from Bap_User_JB01_R where RightValue='0' and userid='"+userid+"' "+
					" )" +
					" union " +
					" select JB01.Dmcod from JB01 " +
					" inner join Bap_User_JB01_R " +
					" on JB01.Dmcod=Bap_User_JB01_R.Dmcod and JB01.NodeID='"+nodeid+"' and Bap_User_JB01_R.NodeID='"+nodeid+"' " +
					" and Bap_User_JB01_R.RightValue='1' and Bap_User_JB01_R.userid='"+userid+"' " ;
			}
			return sql;
		}
		/// <summary>
		/// Runs the same code query as GetJB01Right and returns the codes as a ready quoted list,
		/// with quotes inside each code doubled; rows X and Y give 'X','Y'. No user or no rows
		/// gives "", not a SQL fragment, so callers must check for "" before placing the result in
		/// an IN list.
		/// </summary>
		public static string GetJB01Dmcod()
		{
			string sql="";
			string dmcod="";
			if(userid!="")
			{
				// This differs from the GetJB01Right text only by the isnull on the first select,
				// and UNION merges both branches.
				sql=" select  isnull(JB01.Dmcod,'') from JB01 " +
					" inner join ( " +
					" select Bap_Role_JB01_R.Dmcod from Bap_Role_JB01_R " +
					" inner join Bap_User_Role on Bap_Role_JB01_R.RoleID=Bap_User_Role.Role_ID" +
					" and  Bap_User_Role.User_ID='"+userid+"' and Bap_Role_JB01_R.NodeID='"+nodeid+"' " +
					" ) JB01_User_right on JB01.Dmcod=JB01_User_right.Dmcod where JB01.NodeID='"+nodeid+"' and JB01.Dmcod not in(select Dmcod from Bap_User_JB01_R where RightValue='0' and userid='"+userid+"' "+
					" )" +
					" union " +
					" select JB01.Dmcod from JB01 " +
					" inner join Bap_User_JB01_R " +
					" on JB01.Dmcod=Bap_User_JB01_R.Dmcod and JB01.NodeID='"+nodeid+"' and Bap_User_JB01_R.NodeID='"+nodeid+"' " +
					" and Bap_User_JB01_R.RightValue='1' and Bap_User_JB01_R.userid='"+userid+"' " ;
				DataTable dt=DataSource.ExecuteQuery(sql);
				if(dt.Rows.Count>0)
				{
					foreach(DataRow dr in dt.Rows)
					{
						string cod=EscapeLiteral(dr[0].ToString());
						if(dmcod=="")
						{
							dmcod=cod;
						}	
						else
						{
							// Codes are separated by ',' with quotes on each side, and the outer
							// quotes are added once after the loop.
							dmcod=dmcod+"','" +cod;
						}
					}
				}
				if(dmcod!="")
				{
					dmcod="'"+dmcod +"'";
				}
				
			}
			return dmcod;
		}
		/// <summary>
		/// Returns b01_jb02_r codes at the session node for the B00 rows from GetUnitRight, so it
		/// inherits that method's node-type rules and lookups.
		/// </summary>
		public static string GetJB02Right()
		{
			string sql="select Dmcod from b01_jb02_r where 1<>1";
			if(userid!="")
			{
				sql="select b01_jb02_r.Dmcod from b01_jb02_r "+
					" inner join ("+GetUnitRight()+") JB02_Right on b01_jb02_r.b00=JB02_Right.b00 "+
					" where b01_jb02_r.NodeID='"+nodeid+"'";
			}
			return sql;
		}
		/// <summary>
		/// Same pattern as GetJB01Right over the JB03 tables, except that the user's denial list is
		/// limited to the session node and the direct-grant branch matches on UserID.
		/// </summary>
		public static string GetJB03Right()
		{
			string sql=" select JB03.Dmcod from JB03 where 1<>1";
			if(userid!="")
			{
				sql=" select JB03.Dmcod from JB03 " +
					" inner join ( " +
					" select Bap_Role_JB03_R.Dmcod from Bap_Role_JB03_R " +
					" inner join Bap_User_Role on Bap_Role_JB03_R.RoleID=Bap_User_Role.Role_ID" +
					" and  Bap_User_Role.User_ID='"+userid+"' and Bap_Role_JB03_R.NodeID='"+nodeid+"' " +
					" ) JB03_Role_Right on JB03.Dmcod=JB03_Role_Right.Dmcod where JB03.NodeID='"+nodeid+"' and JB03.Dmcod not in(select Dmcod from Bap_User_JB03_R where RightValue='0' and userid='"+userid+"' and nodeid ='"+nodeid+"'"+
					" )" +
					" union " +
					" select JB03.Dmcod from JB03 " +
					" inner join Bap_User_JB03_R " +
					" on JB03.Dmcod=Bap_User_JB03_R.Dmcod and JB03.NodeID='"+nodeid+"' and Bap_User_JB03_R.NodeID='"+nodeid+"' " +
					" and Bap_User_JB03_R.UserID ='"+userid+"' and  Bap_User_JB03_R.RightValue='1' " ;
			}
			return sql;
		}
		/// <summary>
		/// Here the grant logic sits inside R: role templates not denied by the user (numeric
		/// RightValue 0), unioned with templates that have any non-zero user RightValue. The group
		/// join G applies to R as a whole, so direct user grants are also limited to groups of the
		/// selected system, which is '1011' when the session system is "1020".
		/// </summary>
		public static string GetInputTempRight()
		{
			string sql="select s_Input_Template.InputTemplateID from s_Input_Template where 1<>1";		
			if(userid!="")
			{
				if(sysid == "1020")
				{
					sql = " select s_Input_Template.InputTemplateID from s_Input_Template "+
						" inner join "+
						" ( "+
						" select InputTemplateID from BAP_Role_Input_Template_R " +
						" where  BAP_Role_Input_Template_R.RoleID in (select Role_ID from BAP_User_Role where [User_ID]='" + userid +"') "+
						" and  BAP_Role_Input_Template_R.InputTemplateID not in (select InputTemplateID from BAP_User_Input_Template_R where [UserID]='" + userid + "' and RightValue=0) "+
						" union " +
						" select InputTemplateID from BAP_User_Input_Template_R where [UserID]='" + userid + "' and RightValue<>0 " +
						" ) R "+ 
						" on R.InputTemplateID=s_Input_Template.InputTemplateID "+
						" inner join "+
						" ( "+
						" select InputTemplateID from s_Input_Template_Group_R " +
						" where GroupID in (select GroupID from s_Input_Template_Group where [SystemID]='1011') " +
						" ) G " +
						" on G.InputTemplateID=s_Input_Template.InputTemplateID ";
				}
				else
				{
					sql = " select s_Input_Template.InputTemplateID from s_Input_Template "+
						" inner join "+
						" ( "+
						" select InputTemplateID from BAP_Role_Input_Template_R " +
						" where  BAP_Role_Input_Template_R.RoleID in (select Role_ID from BAP_User_Role where [User_ID]='" + userid +"') "+
						" and  BAP_Role_Input_Template_R.InputTemplateID not in (select InputTemplateID from BAP_User_Input_Template_R where [UserID]='" + userid + "' and RightValue=0) "+
						" union " +
						" select InputTemplateID from BAP_User_Input_Template_R where [UserID]='" + userid + "' and RightValue<>0 " +
						" ) R "+ 
						" on R.InputTemplateID=s_Input_Template.InputTemplateID "+
						" inner join "+
						" ( "+
						" select InputTemplateID from s_Input_Template_Group_R " +
						" where GroupID in (select GroupID from s_Input_Template_Group where [SystemID]='" + sysid + "') " +
						" ) G " +
						" on G.InputTemplateID=s_Input_Template.InputTemplateID ";
				}
				
			}
			return sql;
		}

		/// <summary>
		/// Runs sql1 immediately to see whether any input template is linked, at this node, to a
		/// JB03 code held by the given a00. If so, the result is role-granted templates that are in
		/// that JB03 set and in a group of the session system, with no "1020" switch. If not, the
		/// result is all role-granted templates with no system filter. User-level grants and
		/// denials are not read in either case.
		/// </summary>
		public static string GetInputTempRight(string A00)
		{
			string sql = "select  s_Input_Template.InputTemplateID from s_Input_Template where 1<>1";
			string sql1="";
			// a00 comes from the caller rather than the session, so its quotes are doubled here.
			string a00 = (A00 + "").Replace("'", "''");
			if(userid != "")
			{
				sql1= "select distinct s_Input_Temlate_JB03_R.InputTemplateID from s_Input_Temlate_JB03_R "+
					" inner join a01_jb03_r " +
					" on s_Input_Temlate_JB03_R.dmcod = a01_jb03_r.dmcod and a01_jb03_r.A00='"+a00+"' and s_Input_Temlate_JB03_R.NodeID='" + nodeid + "' ";
				// Building this text needs a database round trip, because the branch depends on
				// whether sql1 returns rows.
				if(DataSource.ExecuteQuery(sql1).Rows.Count > 0)
				{
					sql = " select distinct s_Input_Template.InputTemplateID from s_Input_Template "+
						" inner join "+
						" ( "+
						" select distinct InputTemplateID from BAP_Role_Input_Template_R " +
						" inner join BAP_User_Role on  BAP_Role_Input_Template_R.RoleID = BAP_User_Role.Role_ID and BAP_User_Role.User_ID='" + userid + "' " +
						" ) "+ 
						" Role_InputTemplate_Right "+
						" on  s_Input_Template.InputTemplateID =Role_InputTemplate_Right.InputTemplateID "+
						" inner join "+
						" (select distinct s_Input_Temlate_JB03_R.InputTemplateID from s_Input_Temlate_JB03_R "+
						" inner join a01_jb03_r " +
						" on s_Input_Temlate_JB03_R.dmcod = a01_jb03_r.dmcod and a01_jb03_r.A00='"+a00+"' and s_Input_Temlate_JB03_R.NodeID='" + nodeid + "' ) " +
						" A01_Jb03_InputTemplate " +
						" on  A01_Jb03_InputTemplate.InputTemplateID =  s_Input_Template.InputTemplateID "+
						" inner join "+
						" ( "+
						" select distinct InputTemplateID from s_Input_Template_Group_R " +
						" inner join s_Input_Template_Group on  s_Input_Template_Group.groupid = s_Input_Template_Group_R.groupid " +
						" and s_Input_Template_Group.SystemID='" + sysid + "' " +
						" ) " +
						" Group_InputTemplate " +
						" on Group_InputTemplate.InputTemplateID=s_Input_Template.InputTemplateID ";
				}
				else
				{
					sql = " select distinct s_Input_Template.InputTemplateID from s_Input_Template "+
						" inner join "+
						" ( "+
						" select distinct InputTemplateID from BAP_Role_Input_Template_R " +
						" inner join BAP_User_Role on  BAP_Role_Input_Template_R.RoleID = BAP_User_Role.Role_ID and BAP_User_Role.User_ID='" + userid + "' " +
						" ) "+ 
						" Role_InputTemplate_Right "+
						" on  s_Input_Template.InputTemplateID =Role_InputTemplate_Right.InputTemplateID ";
				}				
			}
			return sql;
		}

		/// <summary>
		/// Raw session value without the quote doubling done by the private properties, so callers
		/// that put it into SQL must escape it, as GetPersonRight and GetUnitRight do.
		/// </summary>
		public static string GetNodeId()
		{
			return HttpContext.Current.Session["NODE_ID"] + "";
		}

		public static string GetUserId()
		{
			return HttpContext.Current.Session["USER_ID"] + "";
		}

		public static string  GetSysID()
		{
			return HttpContext.Current.Session["SYSTEM_ID"] + "";
		}

		/// <summary>
		/// Returns codes of query template types that contain at least one template the user can
		/// use, linked through BAP_Query_Template_Group_R. The inner set repeats the non-"1020"
		/// text of GetTemplateRight, so its role branch filters groups by the session system even
		/// when that system is "1020".
		/// </summary>
		public static string  GetTemplateTypeRight()
		{
			string sql="select codeid from BAP_CT_QUERY_TEMPLATE_TYPE where 1<>1";		
			if(userid!="")
			{	
				sql = "select distinct BAP_CT_QUERY_TEMPLATE_TYPE.codeid from BAP_CT_QUERY_TEMPLATE_TYPE  " +
					" inner join  BAP_Query_Template_Group_R " +
					" on BAP_Query_Template_Group_R.groupid=BAP_CT_QUERY_TEMPLATE_TYPE.codeid " +
					" inner join (select distinct BAP_Query_template.TemplateID from BAP_Query_template "+
					"  inner join(  select bap_role_Query_template_R.QueryTemplateID from bap_role_Query_template_R "+
					"  inner join bap_user_role on bap_role_Query_template_R.RoleID=Bap_User_Role.Role_ID and Bap_User_Role.User_ID='" +userid+ "'" +				
					" ) r on BAP_Query_template.TemplateID = r.QueryTemplateID "+
					" inner join(  select bap_query_template_group_r.QueryTemplateID from bap_query_template_group_r "+
					" inner join BAP_CT_QUERY_TEMPLATE_TYPE on bap_query_template_group_r.groupid=BAP_CT_QUERY_TEMPLATE_TYPE.codeid " +
					" and BAP_CT_QUERY_TEMPLATE_TYPE.systemid='" +sysid+ "'" +
					" ) s on BAP_Query_template.TemplateID = s.QueryTemplateID "+
					" where  BAP_Query_template.TemplateID not in(  select bap_user_Query_template_R.QueryTemplateID from bap_user_Query_template_R "+
					" where RightValue='0' and userid='"+userid+"' "+
					" )"+
					" union "+
					" select BAP_Query_template.TemplateID from BAP_Query_template "+
					" inner join bap_user_Query_template_R "+
					" on BAP_Query_template.TemplateID=bap_user_Query_template_R.QueryTemplateID "+
					" where bap_user_Query_template_R.RightValue='1' and bap_user_Query_template_R.userid='"+userid+"' " +
					" )  as rightTemplate on rightTemplate.TemplateID=BAP_Query_Template_Group_R.QueryTemplateid ";				
			}
			return sql;		
		}
		/// <summary>
		/// Returns Base64 of the string's bytes in Encoding.Default (the platform's default code
		/// page), then writes "+" as "%2B" so it stays a literal plus inside a URL query; "/" and
		/// "=" are left unchanged. This is an encoding, not encryption: undoing the replacement and
		/// Base64-decoding with the same encoding restores the text.
		/// </summary>
		public static string encryptString(string str)
		{
			return System.Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(str)).Replace("+","%2B");
		}		
	}
}
