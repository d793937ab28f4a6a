/*
 * Reads and writes which input templates ("s_Input_Template") each role or user may use, and how
 * those templates sit in a group tree that is scoped by system ID. Each method builds one SQL
 * string by joining text, escapes quoted values with SqlText, and hands the string to DataSource
 * for a query or a batch of statements. The read methods return a DataTable sorted by Porder.
 * Several methods merge role grants with per-user grants so that a direct user row takes
 * precedence. The save methods expect list items of the form "templateId=rightValue" and run one
 * upsert per item. An instance needs an HTTP session, because the constructor reads the current
 * node from it.
 */
using System;
using System.Web;
using System.Data;
using System.Collections;
namespace SolraDex.User.Data
{
	/// <summary>
	/// Input_Template 的摘要说明。
	/// </summary>
	public class Input_Template
	{
        /// <summary>
        /// Fallback node ID, used when a caller passes null for strNodeID; the constructor always
        /// replaces this start value with the session's node.
        /// </summary>
        private string curNodeIDOfUser = "{00000000-0000-0000-0000-000000000000}";
		/// <summary>
		/// Throws NullReferenceException when there is no current HTTP context or session, or when
		/// the session has no "NODE_ID" entry, because ToString is called on the result.
		/// </summary>
		public Input_Template()
		{
            curNodeIDOfUser = HttpContext.Current.Session["NODE_ID"].ToString();
		}

		/// <summary>
		/// Doubles each single quote so the value can sit inside a single-quoted SQL literal, e.g.
		/// O'Neil becomes O''Neil. A null input returns null, which string concatenation then
		/// writes as nothing.
		/// </summary>
		private static string SqlText(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

        /// <summary>
		/// 获取信息采集模板根节点
		/// </summary>
		/// <param name="strNodeID">用户的管理范围</param>
		/// <param name="intSystemId">系统编号</param>
		public DataTable GetTemplate_GroupRoot(string strNodeID,
		 int intSystemId)
		{
			string strSql = "";
			DataTable dtData = null;
			if(strNodeID == null)
				strNodeID = curNodeIDOfUser;

			// A system ID of 0 means no system filter. Root groups are the rows whose ParentID
			// equals their own GroupId.
			if (intSystemId == 0)
			{
                // The two dbo functions add one column each per group row, and the caller can read
                // them to tell whether the group has child groups or templates.
                strSql = @"select a.* ,dbo.IsExistChildrenOfInput_TmpGroup(a.GroupId) as IsExistChildrenOfInput_TmpGroup,dbo.IsExistTemplateOfInput_TmpGroup(a.GroupId) as IsExistTemplateOfInput_TmpGroup from s_Input_Template_Group as a where 1=1  and ParentID = GroupId order by a.Porder";
			}
			else
			{
                // The system ID is an int, so it goes into the SQL unquoted and without SqlText.
                strSql = @"select a.* ,dbo.IsExistChildrenOfInput_TmpGroup(a.GroupId) as IsExistChildrenOfInput_TmpGroup,dbo.IsExistTemplateOfInput_TmpGroup(a.GroupId) as IsExistTemplateOfInput_TmpGroup from s_Input_Template_Group as a where  ParentID = GroupId and SystemId = " + intSystemId.ToString() + " order by a.Porder";
			}
			dtData = SolraDex.User.DataSource.ExecuteQuery(strSql);
			return dtData;
		}
        /// <summary>
        /// Returns the scheme point ID for a system. Systems "2000" and "1011" map to fixed IDs
        /// without a query. Any other value looks up a point of that system that carries a resource
        /// of type '0001'; "top 1" has no ORDER BY, so when several rows match, whichever one the
        /// database returns first is used.
        /// </summary>
        public static string GetPoint(string systemid)
        {
            if (systemid == "2000")
            {
                return "{7E6559E8-E0F8-4713-8A57-A6496DC916CF}";
            }
            else if (systemid == "1011")
            {
                return "{3F3B9CCE-2D61-4860-89FB-BB31B97DB585}";
            }
            else
            {
                string sql = "select top 1 pointid from s_scheme_point_resource_r pr inner join s_scheme_resource r on r.id = pr.resourceid inner join s_scheme_point p on p.id=pr.pointid where p.systemid='" + SqlText(systemid) + "' and r.type='0001'";
                // string.Concat turns a null or DBNull scalar into a string instead of null, so a
                // system with no matching point yields an empty ID rather than an exception.
                string pointid = string.Concat(DataSource.ExecuteScalar(sql));
                return pointid;
            }
        }
        /// <summary>
		/// 获取信息采集模板组子节点
		/// </summary>
		/// <param name="strNodeID">用户的管理范围</param>
		/// <param name="strParentID">父节点ID</param>
		/// <param name="intSystemId">系统编号</param>
		public DataTable GetTemplate_GroupChildren(string strNodeID ,string strParentID,
			 int intSystemId)
		{
			string strSql = "";
			DataTable dtData = null;
			if(strNodeID == null)
				strNodeID = curNodeIDOfUser;
			if (intSystemId == 0)
			{
                // "ParentID <> GroupId" drops root rows, whose parent is themselves, so a root is
                // never listed as its own child.
                strSql = "select a.* ,dbo.IsExistChildrenOfInput_TmpGroup(a.GroupId) as IsExistChildrenOfInput_TmpGroup,dbo.IsExistTemplateOfInput_TmpGroup(a.GroupId) as IsExistTemplateOfInput_TmpGroup from s_Input_Template_Group as a where   ParentID <> GroupId and ParentID = '" + SqlText(strParentID) + "' order by a.Porder";
			}
			else
			{
                strSql = "select a.* ,dbo.IsExistChildrenOfInput_TmpGroup(a.GroupId) as IsExistChildrenOfInput_TmpGroup,dbo.IsExistTemplateOfInput_TmpGroup(a.GroupId) as IsExistTemplateOfInput_TmpGroup from s_Input_Template_Group as a where  ParentID <> GroupId and ParentID = '" + SqlText(strParentID) + "' and SystemId = " + intSystemId.ToString() + " order by a.Porder";
			}
			dtData = SolraDex.User.DataSource.ExecuteQuery(strSql);
			return dtData;
		}


		/// <summary>
		/// Returns every template whose NodeId is the given node, or the session node when
		/// strNodeID is null.
		/// </summary>
		public DataTable GetAllTemplate(string strNodeID)
		{
			string strSql = "";
			DataTable dtData = null;
			if(strNodeID == null)
				strNodeID = curNodeIDOfUser;
			
			strSql	=	"select a.* from s_Input_Template as a where a.NodeId = '" + SqlText(strNodeID) + "' order by a.Porder" ;
			
			dtData = SolraDex.User.DataSource.ExecuteQuery(strSql);
			return dtData;
		}
		/// <summary>
		/// Lists the templates at the node that are linked to the group through
		/// s_Input_Template_Group_R.
		/// </summary>
		public DataTable GetFunctionOfGroup(string strNodeID ,string strTmpGroupID)
		{
			string strSql = "";
			DataTable dtData = null;
			if(strNodeID == null)
				strNodeID = curNodeIDOfUser;
			strSql	=	"select a.* from s_Input_Template as a inner join s_Input_Template_Group_R as b on a.InputTemplateID = b.InputTemplateID where a.NodeId = '"+SqlText(strNodeID) + "' and b.GroupId = '" + SqlText(strTmpGroupID) + "' order by a.Porder";
			dtData = SolraDex.User.DataSource.ExecuteQuery(strSql);
			return dtData;
		}
		/// <summary>
		/// Unlike the two-argument overload, this one filters by scheme rather than by the
		/// template's NodeId column. A template qualifies only when it is a type '0001' resource on
		/// the point that GetPoint gives for the system, and that point-resource row is bound to
		/// the node in S_SCHEME_NODE_R.
		/// </summary>
		public DataTable GetFunctionOfGroup(string strNodeID ,string strTmpGroupID,int systemid)
		{
			string strSql = "";
			DataTable dtData = null;
			if (strNodeID == null)
				strNodeID = curNodeIDOfUser;
            // GetPoint runs first, and for systems other than 2000 and 1011 it issues its own
            // query, so each call makes two round trips to the database.
            strSql = "select a.* from s_Input_Template as a inner join s_Input_Template_Group_R as b on a.InputTemplateID = b.InputTemplateID where b.GroupId = '" + SqlText(strTmpGroupID) + "' and a.InputTemplateID in (select resourceid from S_SCHEME_POINT_RESOURCE_R   inner join S_SCHEME_RESOURCE  on S_SCHEME_RESOURCE.ID=S_SCHEME_POINT_RESOURCE_R.resourceid  " + " and TYPE='0001'" + " inner join S_SCHEME_NODE_R on S_SCHEME_NODE_R.point_resource=S_SCHEME_POINT_RESOURCE_R.rid " + " and S_SCHEME_NODE_R.nodeid='" + SqlText(strNodeID) + "' where pointid ='" + GetPoint(systemid.ToString()) + "'   )  order by a.Porder";
			
			dtData = SolraDex.User.DataSource.ExecuteQuery(strSql);
			return dtData;
		} 

		/// <summary>
		/// Returns the templates granted to the role with RightValue above 0, together with that
		/// RightValue. Rows with 0 or less count as not granted.
		/// </summary>
		public DataTable GetTemplateOfRole(string strNodeID ,string strRoleID)
		{
			string strSql = "";
			DataTable dtData = null;
			if(strNodeID == null)
				strNodeID = curNodeIDOfUser;
			strSql	=	"select a.* ,b.RightValue from s_Input_Template as a inner join BAP_Role_Input_Template_R as b on a.InputTemplateID = b.InputTemplateID where   b.RoleID = '" + SqlText(strRoleID) + "' and b.RightValue > 0  order by a.Porder";
			dtData = SolraDex.User.DataSource.ExecuteQuery(strSql);
			return dtData;
		}
		/// <summary>
		/// Keeps a role-granted template only when it belongs to a group of the given system and is
		/// a type '0001' resource on that system's scheme point. Unlike GetFunctionOfGroup, this
		/// point filter is not bound to a node.
		/// </summary>
		public DataTable GetTemplateOfRole(string strNodeID ,string strRoleID,string systemid)
		{
			string strSql = "";
			DataTable dtData = null;
			if(strNodeID == null)
				strNodeID = curNodeIDOfUser;
			strSql	=	"select a.* ,b.RightValue from s_Input_Template as a " +
            " inner join (select distinct InputTemplateID from s_Input_Template_Group as p,s_Input_Template_Group_R as q where p.GroupID = q.GroupID and p.SystemID = '" + SqlText(systemid) + "') as  n ON a.InputTemplateID = n.InputTemplateID  "+
               " inner join BAP_Role_Input_Template_R as b on a.InputTemplateID = b.InputTemplateID where   a.InputTemplateID in (select resourceid from S_SCHEME_POINT_RESOURCE_R   inner join S_SCHEME_RESOURCE  on S_SCHEME_RESOURCE.ID=S_SCHEME_POINT_RESOURCE_R.resourceid "
                + " and TYPE='0001' "
                + " where pointid ='" + GetPoint(systemid.ToString()) + "'   )  and b.RoleID = '" + SqlText(strRoleID) + "' and b.RightValue > 0  order by a.Porder";
			dtData = SolraDex.User.DataSource.ExecuteQuery(strSql);
			return dtData;
		}
		/// <summary>
		/// Same as the three-argument GetTemplateOfRole without the scheme-point condition, so it
		/// returns every role-granted template found in any group of the system.
		/// </summary>
		public DataTable GetTemplateOfRoleAll(string strNodeID ,string strRoleID,string systemid)
		{
			string strSql = "";
			DataTable dtData = null;
			if(strNodeID == null)
				strNodeID = curNodeIDOfUser;
			strSql	=	"select a.* ,b.RightValue from s_Input_Template as a " +
				" inner join (select distinct InputTemplateID from s_Input_Template_Group as p,s_Input_Template_Group_R as q where p.GroupID = q.GroupID and p.SystemID = '" + SqlText(systemid) + "') as  n ON a.InputTemplateID = n.InputTemplateID  " +
				" inner join BAP_Role_Input_Template_R as b on a.InputTemplateID = b.InputTemplateID where   b.RoleID = '" + SqlText(strRoleID) + "' and b.RightValue > 0  order by a.Porder";
			dtData = SolraDex.User.DataSource.ExecuteQuery(strSql);
			return dtData;
		}
		
		/// <summary>
		/// Only direct per-user grants with RightValue above 0 are returned here, and role grants
		/// are not included.
		/// </summary>
		public DataTable GetTemplateOfUserSelf(string strNodeID ,string strUserID)
		{
			string strSql = "";
			DataTable dtData = null;
			if(strNodeID == null)
				strNodeID = curNodeIDOfUser;
			strSql	=	"select a.* ,b.RightValue from s_Input_Template as a inner join BAP_User_Input_Template_R as b on a.InputTemplateID = b.InputTemplateID where a.NodeId = '" + SqlText(strNodeID) + "' and b.UserID = '" + SqlText(strUserID) + "' and b.RightValue > 0  order by a.Porder";
			dtData = SolraDex.User.DataSource.ExecuteQuery(strSql);
			return dtData;
		}
		/// <summary>
		/// Merges role grants and direct grants into one effective RightValue per template at the
		/// node.
		/// </summary>
		public DataTable GetAllTemplateOfUser(string strNodeID ,string strUserID)
		{
			string strSql = "";
			string strRole = "";
			string strSelf = "";
			string strSome = "";
			DataTable dtData = null;
			if(strNodeID == null)
				strNodeID = curNodeIDOfUser;

			// For the user's roles this takes the highest RightValue per template, but it skips
			// any template that has a BAP_User_Input_Template_R row for the user, whatever that
			// row's value. Example: roles grant T values 1 and 2 with no user row, so T gets 2. If
			// the user has a row for T with 0, T is left out of both parts and does not appear.
			strRole = "select inputtemplateid ,max(rightvalue) RightValue from (" +
			" select InputTemplateID,RightValue from BAP_Role_Input_Template_R " +
			" where RoleID in (select Role_ID from Bap_User_Role where user_id = '" + SqlText(strUserID) + "')" + 
			" and InputTemplateID not in (select InputTemplateID from BAP_User_Input_Template_R " +
			" where UserID = '" + SqlText(strUserID) + "')" +
			" ) aaa " +
			" group by aaa.inputtemplateid";

			// Direct grants count only when they are above 0. The role part has no such check, so
			// a template granted only by roles, all at 0, comes back with RightValue 0.
			strSelf = "select InputTemplateID,RightValue from BAP_User_Input_Template_R where UserID = '" + SqlText(strUserID) + "' and RightValue > 0";
			
			// The role part excludes templates that have a user row, so the two parts never share
			// a template and each template appears at most once.
			strSome = strRole + " union " + strSelf;

			strSql	=	"select a.* ,b.RightValue from s_Input_Template as a,(" + strSome + ") as b where a.InputTemplateID = b.InputTemplateID and a.NodeId = '" + SqlText(strNodeID) + "' order by a.Porder";
			dtData = SolraDex.User.DataSource.ExecuteQuery(strSql);
			return dtData;
		}
        /// <summary>
        /// Returns a fixed set of templates chosen only by object type and class, with no user or
        /// node check. Every row gets RightValue 2 and constant groupid and groupname columns. Type
        /// "A" selects one label and ID; any other type, null included, selects the other.
        /// </summary>
        public DataTable GetAllPartyTemplateOfGather(string strObjectType, string strObjectClass, bool haveUnit)
        {
            // The starting value is overwritten before use.
            string strSql = "2000";
            string strRole = "";
            string strSelf = "";
            string strSome = "";
            string strOrder = "";
            DataTable dtData = null;
            if (strObjectType == "A")
            {
                strSelf = "人员组";
                strRole = "C6CE2EF9-7D93-4534-A12E-5690A7B5C813";
                // A null class is not equal to "", so it takes the last branch.
                if (strObjectClass == "")
                {
                    strOrder = " where a.InputTemplateID = 'DB233358-83AB-480F-A5C1-31E09E16735A'";
                }
                else if (strObjectClass == "P1" || strObjectClass == "P3")
                {
                    strOrder = " where a.InputTemplateID in ('DB233358-83AB-480F-A5C1-31E09E16735A','85DECB53-438E-4464-97C4-0863EB716015','14AF2FA3-737C-4CC7-9891-B713FE7D4612','9FDCCFBE-F613-4642-8CF0-3D907E289330','E02AA281-3F8C-4495-9A32-98E0EDE681C8','553E48AA-B18B-43CA-B3E4-40F75BA6E5B8','CB3844AA-8B2B-4CF7-90F9-4DE0A7D82B4D','08353E4A-9B0E-4F13-BA50-B098E4686973','05FC6D5A-0F0A-4CF5-945A-90C40DA7266E','E3CA0154-61AE-4C81-AA23-70B8FE510CE9','957A2B1F-5B2D-4AA1-A7B6-1D7E8AFF1E0A')";
                }
                else
                {
                    strOrder = " where a.InputTemplateID in ('B36AFE42-CEDC-4AD6-9924-F618C416186A','3B6F164E-AE93-451F-96C3-A111CDFB170C','14AF2FA3-737C-4CC7-9891-B713FE7D4612','05FC6D5A-0F0A-4CF5-945A-90C40DA7266E','9FDCCFBE-F613-4642-8CF0-3D907E289330','957A2B1F-5B2D-4AA1-A7B6-1D7E8AFF1E0A')";
                }
            }
            else
            {
                strSelf = "组织信息集";
                strRole = "D00927D5-639C-4D45-9159-872FCA8F65A3";
                if (strObjectClass == "")
                {
                    strOrder = " where a.InputTemplateID = '8B6BEB7C-1A73-4DA5-A7F4-417ECEAB5B67'";
                }
                else if (haveUnit)
                {
                    strOrder = " where a.InputTemplateID in ('8B6BEB7C-1A73-4DA5-A7F4-417ECEAB5B67','62260C33-10D6-44C1-8A5E-E332BFE48459','563228BA-8828-418B-B0A7-27913947F81A','ED69068B-FAC2-492D-B185-267244209073','5003AB2C-5230-4F0B-B475-A4771895CA64')";
                }
                else
                {
                    strOrder = " where a.InputTemplateID in ('8B6BEB7C-1A73-4DA5-A7F4-417ECEAB5B67','62260C33-10D6-44C1-8A5E-E332BFE48459')";
                }
            }

            // "RightValue = 2" and the similar pieces are T-SQL alias syntax, so the constants
            // come back as columns with those names.
            strSql = "select a.* ,RightValue = 2, groupid = '" + strRole + "',groupname = '" + strSelf + "' from s_Input_Template as a " + strOrder + " order by a.Porder";
            dtData = SolraDex.User.DataSource.ExecuteQuery(strSql);
            return dtData;
        }
		/// <summary>
		/// Same role-and-user merge as the node overload, but with no node filter, so templates
		/// from every node are returned.
		/// </summary>
		public DataTable GetAllTemplateOfUser(string strUserID)
		{
			string strSql = "";
			string strRole = "";
			string strSelf = "";
			string strSome = "";
			DataTable dtData = null;

			strRole = "select inputtemplateid ,max(rightvalue) RightValue from (" +
			" select InputTemplateID,RightValue from BAP_Role_Input_Template_R " +
			" where RoleID in (select Role_ID from Bap_User_Role where user_id = '" + SqlText(strUserID) + "')" + 
			" and InputTemplateID not in (select InputTemplateID from BAP_User_Input_Template_R " +
			" where UserID = '" + SqlText(strUserID) + "')" +
			" ) aaa " +
			" group by aaa.inputtemplateid";

			strSelf = "select InputTemplateID,RightValue from BAP_User_Input_Template_R where UserID = '" + SqlText(strUserID) + "' and RightValue > 0";
			
			strSome = strRole + " union " + strSelf;

			strSql	=	"select a.* ,b.RightValue from s_Input_Template as a,(" + strSome + ") as b where a.InputTemplateID = b.InputTemplateID order by a.Porder";
			dtData = SolraDex.User.DataSource.ExecuteQuery(strSql);
			return dtData;
		}

		/// <summary>
		/// Adds a group filter to the merged grants: only templates in some group of the given
		/// system are kept. The derived table is DISTINCT, so one template in several groups is not
		/// repeated.
		/// </summary>
		public DataTable GetAllTemplateOfUser(string strNodeID ,string strUserID ,string systemid)
		{
			string strSql = "";
			string strRole = "";
			string strSelf = "";
			string strSome = "";
			DataTable dtData = null;
			if(strNodeID == null)
				strNodeID = curNodeIDOfUser;

			strRole = "select inputtemplateid ,max(rightvalue) RightValue from (" +
				" select InputTemplateID,RightValue from BAP_Role_Input_Template_R " +
				" where RoleID in (select Role_ID from Bap_User_Role where user_id = '" + SqlText(strUserID) + "')" + 
				" and InputTemplateID not in (select InputTemplateID from BAP_User_Input_Template_R " +
				" where UserID = '" + SqlText(strUserID) + "')" +
				" ) aaa " +
				" group by aaa.inputtemplateid";

			strSelf = "select InputTemplateID,RightValue from BAP_User_Input_Template_R where UserID = '" + SqlText(strUserID) + "' and RightValue > 0";
			
			strSome = strRole + " union " + strSelf;

			strSql	=	"select a.* ,b.RightValue from s_Input_Template as a " +
                " inner join (select distinct InputTemplateID from s_Input_Template_Group as p,s_Input_Template_Group_R as q where p.GroupID = q.GroupID and p.SystemID = '" + SqlText(systemid) + "') as  n ON a.InputTemplateID = n.InputTemplateID  "+
				" ,(" + strSome + ") as b where a.InputTemplateID = b.InputTemplateID  order by a.Porder";
			dtData = SolraDex.User.DataSource.ExecuteQuery(strSql);
			return dtData;
		}

		/// <summary>
		/// Returns the user's effective templates within one group of a system, narrowed by object
		/// type and class, with groupid and groupname added to each row.
		/// </summary>
		public DataTable GetAllTemplateOfUser(string strNodeID ,string strUserID ,string systemid,string strObjectType,string strObjectClass,string strGroupID)
		{
			string strSql = "";
			string strRole = "";
			string strSelf = "";
			string strSome = "";
			string strOrder = "";
			string strOrderType = "";
			string strTemp = "";
			DataTable dtData = null;
			if(strNodeID == null)
				strNodeID = curNodeIDOfUser;

			// Unlike the other overloads, the role rows are not reduced with MAX here. They are
			// merged with the direct rows first, and the single MAX happens in strSome.
			strRole = " select InputTemplateID,RightValue from BAP_Role_Input_Template_R " +
				" where RoleID in (select Role_ID from Bap_User_Role where user_id = '" + SqlText(strUserID) + "')" + 
				" and InputTemplateID not in (select InputTemplateID from BAP_User_Input_Template_R " +
				" where UserID = '" + SqlText(strUserID) + "') ";

			strSelf = " select InputTemplateID,RightValue from BAP_User_Input_Template_R where UserID = '" + SqlText(strUserID) + "' and RightValue > 0 ";
			
			strTemp = "";
			// Type "B" and type "D" each use their own table code or mapping table. Any other
			// type, null included, uses the A01 rules.
			if(strObjectType == "B")
			{
				if(strObjectClass == "")
				{
					// With no class, the template is joined to itself again so that only templates
					// whose TblCod is 'B01' are kept.
					strOrder = " inner join s_Input_Template as m ON a.InputTemplateID = m.InputTemplateID  and m.TblCod = 'B01' ";
				}
				else
				{
					// With a class, the template must be mapped to that Dmcod in the JB005 table.
					strOrder = " inner join  s_Input_Template_JB005_R as m ON a.InputTemplateID = m.InputTemplateID  and m.Dmcod = '" + SqlText(strObjectClass) + "' ";
				}
			}
			else if(strObjectType == "D")
			{
				if(strObjectClass == "")
				{
					strOrder = " inner join s_Input_Template as m ON a.InputTemplateID = m.InputTemplateID  and m.TblCod = 'D01'";
				}
				else
				{
					strOrder = " inner join s_Input_Template_JB006_R as m ON a.InputTemplateID = m.InputTemplateID  and m.Dmcod = '" + SqlText(strObjectClass) + "' ";
				}
			}
			else
			{
				strTemp = "人员组" ;

				if(strObjectClass == "")
				{
					// The A01 branch with no class also requires TemplateName to contain the
					// literal text in the LIKE pattern.
					strOrder = " inner join s_Input_Template as m ON a.InputTemplateID = m.InputTemplateID  and m.TblCod = 'A01' and m.TemplateName  like '%党员%'";
				}
				else
				{
					// In this branch the mapping is filtered by node as well as by class, so the
					// node ID, or the session node when it is null, matters only here.
					strOrder = " inner join s_Input_Temlate_JB03_R as m ON a.InputTemplateID = m.InputTemplateID  and m.NodeID = '" + SqlText(strNodeID) + "' and m.Dmcod = '" + SqlText(strObjectClass) + "'";
				}				
			}

			// This inner join keeps only templates in strGroupID when that group belongs to the
			// system, and it supplies the n.groupid and n.groupname columns used in the select
			// list.
			strOrderType =" inner join (select InputTemplateID ,p.groupname ,p.groupid  from s_Input_Template_Group as p,s_Input_Template_Group_R as q where p.GroupID = q.GroupID and p.SystemID = '" + SqlText(systemid) + "' and p.groupid = '" + SqlText(strGroupID) + "') as  n ON a.InputTemplateID = n.InputTemplateID " ;
			
			// Direct rows carry over only when above 0, and role rows for templates that have a
			// user row are already excluded. So MAX picks a direct value when one exists and
			// otherwise the highest role value.
			strSome = " select InputTemplateID,max(RightValue) as RightValue from (" + strRole + " union " + strSelf + ") as u group by InputTemplateID ";

			// All three joins are inner joins, so a template must pass the grant, type/class and
			// group checks to appear.
			strSql	=	"select a.* ,b.RightValue,n.groupid,n.groupname  from s_Input_Template as a  inner join (" + strSome + ") as b on a.InputTemplateID = b.InputTemplateID " + strOrder + strOrderType + " order by a.Porder";
			dtData = SolraDex.User.DataSource.ExecuteQuery(strSql);
			return dtData;
		}

		/// <summary>
		/// Matches the six-argument GetAllTemplateOfUser except in the last branch, where a class
		/// is matched through the JB007 mapping with no node condition. strNodeID is not used and
		/// gets no null default.
		/// </summary>
		public DataTable GetAllPartyTemplateOfUser(string strNodeID ,string strUserID ,string systemid,string strObjectType,string strObjectClass,string strGroupID)
		{
			string strSql = "";
			string strRole = "";
			string strSelf = "";
			string strSome = "";
			string strOrder = "";
			string strOrderType = "";
			string strTemp = "";
			DataTable dtData = null;

			strRole = " select InputTemplateID,RightValue from BAP_Role_Input_Template_R " +
				" where RoleID in (select Role_ID from Bap_User_Role where user_id = '" + SqlText(strUserID) + "')" + 
				" and InputTemplateID not in (select InputTemplateID from BAP_User_Input_Template_R " +
				" where UserID = '" + SqlText(strUserID) + "') ";

			strSelf = " select InputTemplateID,RightValue from BAP_User_Input_Template_R where UserID = '" + SqlText(strUserID) + "' and RightValue > 0 ";
			
			strTemp = "";
			if(strObjectType == "B")
			{
				if(strObjectClass == "")
				{
					strOrder = " inner join s_Input_Template as m ON a.InputTemplateID = m.InputTemplateID  and m.TblCod = 'B01' ";
				}
				else
				{
					strOrder = " inner join  s_Input_Template_JB005_R as m ON a.InputTemplateID = m.InputTemplateID  and m.Dmcod = '" + SqlText(strObjectClass) + "' ";
				}
			}
			else if(strObjectType == "D")
			{
				if(strObjectClass == "")
				{
					strOrder = " inner join s_Input_Template as m ON a.InputTemplateID = m.InputTemplateID  and m.TblCod = 'D01'";
				}
				else
				{
					strOrder = " inner join s_Input_Template_JB006_R as m ON a.InputTemplateID = m.InputTemplateID  and m.Dmcod = '" + SqlText(strObjectClass) + "' ";
				}
			}
			else
			{
				strTemp = "人员组" ;

				if(strObjectClass == "")
				{
					strOrder = " inner join s_Input_Template as m ON a.InputTemplateID = m.InputTemplateID  and m.TblCod = 'A01' and m.TemplateName  like '%党员%'";
				}
				else
				{
					strOrder = " inner join s_Input_Template_JB007_R as m ON a.InputTemplateID = m.InputTemplateID  and m.Dmcod = '" + SqlText(strObjectClass) + "' ";
				}
			}

			strOrderType =" inner join (select InputTemplateID ,p.groupname ,p.groupid  from s_Input_Template_Group as p,s_Input_Template_Group_R as q where p.GroupID = q.GroupID and p.SystemID = '" + SqlText(systemid) + "' and p.groupid = '" + SqlText(strGroupID) + "') as  n ON a.InputTemplateID = n.InputTemplateID " ;
			
			strSome = " select InputTemplateID,max(RightValue) as RightValue from (" + strRole + " union " + strSelf + ") as u group by InputTemplateID ";

			strSql	=	"select a.* ,b.RightValue,n.groupid,n.groupname  from s_Input_Template as a  inner join (" + strSome + ") as b on a.InputTemplateID = b.InputTemplateID " + strOrder + strOrderType + " order by a.Porder";
			dtData = SolraDex.User.DataSource.ExecuteQuery(strSql);
			return dtData;
		}

		/// <summary>
		/// 清除角色的信息采集的权限
		/// </summary>
		/// <param name="strRoleID">角色ID</param>
		/// <param name="arrTemplateLst">不授权的信息采集的列表</param>
		public void DeleteTemplateOfRole(string strRoleID , ref ArrayList arrTemplateLst)
		{
			string strSql = "";
			string strTemplateID = "";
			ArrayList lstSql = new ArrayList();
			
			for(int i = 0 ; i < arrTemplateLst.Count ; i++)
			{
				strTemplateID = arrTemplateLst[i].ToString();
				strSql = "Delete from BAP_Role_Input_Template_R where RoleID = '" + SqlText(strRoleID) + "' and InputTemplateID = '" + SqlText(strTemplateID) + "'";
				lstSql.Add(strSql);
			}

			if(lstSql.Count > 0)
				SolraDex.User.DataSource.ExecuteNonQueryLst(ref lstSql);
		}
		/// <summary>
		/// 清除用户的信息采集的权限
		/// </summary>
		/// <param name="strUserID">用户ID</param>
		/// <param name="arrTemplateLst">不授权的信息采集的列表</param>
		public void DeleteTemplateOfUser(string strUserID , ref ArrayList arrTemplateLst)
		{
			string strSql = "";
			string strTemplateID = "";
			ArrayList lstSql = new ArrayList();
			
			for(int i = 0 ; i < arrTemplateLst.Count ; i++)
			{
				strTemplateID = arrTemplateLst[i].ToString();
				strSql = "Delete from BAP_User_Input_Template_R where UserID = '" + SqlText(strUserID) + "' and InputTemplateID = '" + SqlText(strTemplateID) + "'";
				lstSql.Add(strSql);
			}

			if(lstSql.Count > 0)
				SolraDex.User.DataSource.ExecuteNonQueryLst(ref lstSql);
		}

		/// <summary>
		/// 保存角色的信息采集的权限
		/// </summary>
		/// <param name="strRoleID">角色ID</param>
		/// <param name="arrTemplateLst">授权的信息采集的列表</param>
		public void SaveTemplateOfRole(string strRoleID , ref ArrayList arrTemplateLst)
		{
			string strSql = "";
			string strTemplateID = "";
			string strRightValue = "";
			string strTmp  = "";
			string[] strTmps;
			string strRid = "";

			ArrayList lstSql = new ArrayList();
			if(arrTemplateLst != null)
			{
				for(int i = 0 ; i < arrTemplateLst.Count ; i++)
				{
					strTmp = arrTemplateLst[i].ToString();
					strTmps = strTmp.Split('=');

					strTemplateID = strTmps[0].ToString();
					strRightValue = strTmps[1].ToString();
					// A new Rid is made for every item but is used only when the row does not
					// exist and the INSERT branch runs.
					strRid = System.Guid.NewGuid().ToString();

					// The T-SQL IF EXISTS ... UPDATE ... ELSE INSERT makes each statement an
					// upsert on the (RoleID, InputTemplateID) pair, so saving the same list twice
					// does not add rows.
					strSql = "if exists(select * from BAP_Role_Input_Template_R where RoleID = '" +SqlText(strRoleID)  + "' and InputTemplateID = '" + SqlText(strTemplateID) +  "') ";
					strSql = strSql + " update BAP_Role_Input_Template_R  set RightValue = '" + SqlText(strRightValue) + "' where RoleID = '" + SqlText(strRoleID) + "' and InputTemplateID = '" + SqlText(strTemplateID) + "'" ;
					strSql = strSql + " else ";
					strSql = strSql + " insert into BAP_Role_Input_Template_R  (Rid,RoleID,InputTemplateID,RightValue)  values ('" + strRid +  "','" + SqlText(strRoleID) + "','" + SqlText(strTemplateID) + "','" + SqlText(strRightValue) + "')";

					lstSql.Add(strSql);
				}
			}			
		
			if(lstSql.Count > 0)
				SolraDex.User.DataSource.ExecuteNonQueryLst(ref lstSql);
		}
		/// <summary>
		/// 保存用户的信息采集的权限
		/// </summary>
		/// <param name="strUserID">用户ID</param>
		/// <param name="arrTemplateLst">授权的信息采集的列表</param>
		public void SaveTemplateOfUser(string strUserID , ref ArrayList arrTemplateLst)
		{
			string strSql = "";
			string strTemplateID = "";
			string strRightValue = "";
			string strTmp  = "";
			string[] strTmps;
			string strRid = "";

			ArrayList lstSql = new ArrayList();
			if(arrTemplateLst != null)
			{
				for(int i = 0 ; i < arrTemplateLst.Count ; i++)
				{
					strTmp = arrTemplateLst[i].ToString();
					strTmps = strTmp.Split('=');

					strTemplateID = strTmps[0].ToString();
					strRightValue = strTmps[1].ToString();
					strRid = System.Guid.NewGuid().ToString();

					strSql = "if exists(select * from BAP_User_Input_Template_R where UserID = '" +SqlText(strUserID)  + "' and InputTemplateID = '" + SqlText(strTemplateID) +  "') ";
					strSql = strSql + " update BAP_User_Input_Template_R  set RightValue = '" + SqlText(strRightValue) + "' where UserID = '" + SqlText(strUserID) + "' and InputTemplateID = '" + SqlText(strTemplateID) + "'" ;
					strSql = strSql + " else ";
					strSql = strSql + " insert into BAP_User_Input_Template_R  (Rid,UserID,InputTemplateID,RightValue)  values ('" + strRid +  "','" + SqlText(strUserID) + "','" + SqlText(strTemplateID) + "','" + SqlText(strRightValue) + "')";

					lstSql.Add(strSql);
				}
			}			
		
			if(lstSql.Count > 0)
				SolraDex.User.DataSource.ExecuteNonQueryLst(ref lstSql);
		}

		/// <summary>
		/// arrfunction holds "templateId=rightValue" items that are upserted with their value.
		/// oldfunction holds bare template IDs that are upserted with RightValue 0, which in the
		/// merge queries makes them unavailable to the user whatever the roles grant.
		/// </summary>
		public void SaveTemplateOfUser(string strUserID ,ref ArrayList arrfunction,ref ArrayList oldfunction)
		{
			string strSql = "";
			string strTemplateID = "";
			ArrayList lstSql = new ArrayList();
			string strRightValue = "";
			string strTmp  = "";

			if(arrfunction != null)
			{
				for(int i = 0 ; i < arrfunction.Count ; i++)
				{
					// Same split as in the two-argument overload, done once for each part: index 1
					// is the right value and index 0 is the template ID.
					strTmp = arrfunction[i].ToString();
					strRightValue = strTmp.Split('=')[1].ToString();
					strTmp = arrfunction[i].ToString();
					strTemplateID = strTmp.Split('=')[0].ToString();
					string strRid = System.Guid.NewGuid().ToString();

					strSql = "if exists(select * from BAP_User_Input_Template_R where UserID = '" +SqlText(strUserID)  + "' and InputTemplateID = '" + SqlText(strTemplateID) +  "') ";
					strSql = strSql + " update BAP_User_Input_Template_R  set RightValue = '" + SqlText(strRightValue) + "' where UserID = '" + SqlText(strUserID) + "' and InputTemplateID = '" + SqlText(strTemplateID) + "'" ;
					strSql = strSql + " else ";
					strSql = strSql + " insert into BAP_User_Input_Template_R  (Rid,UserID,InputTemplateID,RightValue)  values ('" + strRid +  "','" + SqlText(strUserID) + "','" + SqlText(strTemplateID) + "','" + SqlText(strRightValue) + "')";

					lstSql.Add(strSql);
				}
			}

			// These statements are added after the arrfunction ones, so an ID present in both
			// lists has its 0 statement later in the batch.
			if(oldfunction != null)
			{
				for(int i = 0 ; i < oldfunction.Count ; i++)
				{
					string strRid = System.Guid.NewGuid().ToString();

					strSql = "if exists(select * from BAP_User_Input_Template_R where UserID = '" +SqlText(strUserID)  + "' and InputTemplateID = '" + SqlText(oldfunction[i].ToString()) +  "') ";
					strSql = strSql + " update BAP_User_Input_Template_R  set RightValue = 0 where UserID = '" + SqlText(strUserID) + "' and InputTemplateID = '" + SqlText(oldfunction[i].ToString()) + "'";
					strSql = strSql + " else ";
					strSql = strSql + " insert into BAP_User_Input_Template_R  (Rid,UserID,InputTemplateID,RightValue)  values ('" + strRid +  "','" + SqlText(strUserID) + "','" + SqlText(oldfunction[i].ToString()) + "',0)";

					lstSql.Add(strSql);
				}
			}
		
			// Nothing is sent when both lists are null or empty.
			if(lstSql.Count > 0)
				SolraDex.User.DataSource.ExecuteNonQueryLst(ref lstSql);
		}
	}
}
