/*
 * Reads and writes query-template data by building SQL strings and running them through
 * DataSource. It covers the group tree (root groups and child groups), the templates in a group,
 * and the grant rows that link templates to roles and users. Read methods return a DataTable
 * ordered by PIndex. Write methods build one statement per list entry and pass the whole list to
 * DataSource.ExecuteNonQueryLst in a single call, which they skip when the list is empty. Every
 * caller-supplied string placed inside quotes passes through SqlText, and the constructor captures
 * the session's NODE_ID, which is substituted when a node argument is null.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Xml.Serialization;
using log4net;


namespace SolraDex.User.Data
{
	/// <summary>
	/// Query_TemplateDao 的摘要说明。
	/// </summary>
	public class Query_TemplateDao
	{
        /// <summary>
        /// Node ID of the current session user. The constructor overwrites this initial value
        /// before any method can read it, and methods that take a strNodeID use it when that
        /// argument is null.
        /// </summary>
        private string curNodeIDOfUser = "{00000000-0000-0000-0000-000000000000}";

		/// <summary>
		/// Must be created inside a web request whose session has a NODE_ID entry. With no current
		/// HttpContext, or no such entry, the ToString call throws a NullReferenceException and no
		/// instance is created.
		/// </summary>
		public Query_TemplateDao()
		{
			curNodeIDOfUser = System.Web.HttpContext.Current.Session["NODE_ID"].ToString();
		}

        /// <summary>
        /// Returns the top-level template groups, limited to the two code values set below. Each
        /// row gets two extra columns that dbo functions compute from the group's CodeID; the
        /// columns are named for whether the group has child groups and whether it has templates.
        /// </summary>
        public DataTable GetTemplate_GroupRoot(int intSystemId)
        {
            string strSql = "";
            DataTable dt = null;

            string strwhere = "";
            // This filter is applied in both branches. A system id of 0 returns groups of all
            // systems, and any other id adds a SystemId condition.
            strwhere = " and  codevalue in ('GuDingChaXun','ChangYongChaXun') ";
            if (intSystemId == 0)
            {
                strSql = "select a.* ,dbo.IsExistChildrenOfQuery_TmpGroup( a.CodeID) as IsExistChildrenOfQuery_TmpGroup,dbo.IsExistTemplateOfQuery_TmpGroup( a.CodeID) as IsExistTemplateOfQuery_TmpGroup from BAP_CT_QUERY_TEMPLATE_TYPE as a where 1=1 " + strwhere +" order by a.PIndex";
            }
            else
            {
                // intSystemId is an int, so it is appended without quotes or escaping. The
                // SystemId filter comes after the code-value filter and before the ordering.
                strSql = "select a.* ,dbo.IsExistChildrenOfQuery_TmpGroup( a.CodeID) as IsExistChildrenOfQuery_TmpGroup,dbo.IsExistTemplateOfQuery_TmpGroup( a.CodeID) as IsExistTemplateOfQuery_TmpGroup from BAP_CT_QUERY_TEMPLATE_TYPE as a where  1=1 " + strwhere + " and SystemId = " + intSystemId + " order by a.PIndex";
            }
            dt = DataSource.ExecuteQuery(strSql);
            return dt;
        }

        /// <summary>
        /// 根据系统编码查询到回显的系统名称
        /// </summary>
        /// <param Name="Systemid"></param>
        /// <returns></returns>
        public DataTable GetSystemBySystemID(string Systemid)
        {
            DataTable dt = null;
            string sql = "select * from JB_SystemID where Systemid='" + SqlText(Systemid) + "'";//查询语句
            dt = DataSource.ExecuteQuery(sql);
            return dt;
        }
        /// <summary>
        /// 查询系统名称编码
        /// </summary>
        /// <returns></returns>
        public DataTable GetSystem()
        {
            DataTable dt = null;
            // Returns every row of JB_SystemID, unfiltered and in no set order.
            string sql = "select * from JB_SystemID";//查询语句
            dt = DataSource.ExecuteQuery(sql);
            return dt;
        }


		/// <summary>
		/// 展开模板组
		/// </summary>
		/// <param name="strNodeID">用户当前节点ID</param>
		/// <param name="strParentID">父节点ID</param>
		/// <returns></returns>
        public DataTable GetTemplate_GroupChildren(string strNodeID, string strParentID, int intSystemId)
        {

            string strSql = "";
            DataTable dt = null;
            if (strNodeID == null)
            {
                strNodeID = curNodeIDOfUser;
            }
            // Returns the direct child groups of strParentID, with the same two flag columns as
            // the root query. ParentID <> CodeID drops any row that names itself as its parent, so
            // a group with CodeID 'G1' and ParentID 'G1' is not listed as its own child when 'G1'
            // is expanded. A system id of 0 skips the SystemId filter.
            if (intSystemId == 0)
            {
                strSql = "select a.* ,dbo.IsExistChildrenOfQuery_TmpGroup( a.CodeID) as IsExistChildrenOfQuery_TmpGroup,dbo.IsExistTemplateOfQuery_TmpGroup( a.CodeID) as IsExistTemplateOfQuery_TmpGroup from BAP_CT_QUERY_TEMPLATE_TYPE as a where  1=1  and ParentID <> CodeID and ParentID = '" + SqlText(strParentID) + "' order by a.PIndex";
            }
            else
            {
                strSql = "select a.* ,dbo.IsExistChildrenOfQuery_TmpGroup( a.CodeID) as IsExistChildrenOfQuery_TmpGroup,dbo.IsExistTemplateOfQuery_TmpGroup( a.CodeID) as IsExistTemplateOfQuery_TmpGroup from BAP_CT_QUERY_TEMPLATE_TYPE as a where 1=1  and ParentID <> CodeID and ParentID = '" + SqlText(strParentID) + "' and SystemId = " + intSystemId + " order by a.PIndex";
            }
            dt = DataSource.ExecuteQuery(strSql);

            return dt;
        }
		
		/// <summary>
		/// 取得所有模板功能
		/// </summary>
		/// <param name="strNodeID">用户当前节点ID</param>
		/// <returns></returns>
		public DataTable GetAllTemplate(string strNodeID)
		{
			string strSql = "";		
			DataTable dt = null;

			if (strNodeID == null)
			{
				strNodeID = curNodeIDOfUser;
			}

            // Lists every template whose NodeId matches. When strNodeID was null, the session node
            // captured by the constructor is used, so GetAllTemplate(null) returns the templates
            // of the current user's node.
            strSql = "select a.* from BAP_QUERY_TEMPLATE as a where a.NodeId = '" + SqlText(strNodeID) + "' order by a.PIndex"; 
            dt = DataSource.ExecuteQuery(strSql);

			return dt;
		}
		
		/// <summary>
		/// 取得模板组下的所有模板功能
		/// </summary>
		/// <param name="strNodeID">用户当前节点ID</param>
		/// <param name="strTmpGroupID">组ID</param>
		/// <returns></returns>
        public DataTable GetFunctionOfGroup(string strNodeID, string strTmpGroupID)
		{
			string strSql = "";		
			DataTable dt = null;

			if (strNodeID == null)
			{
				strNodeID = curNodeIDOfUser;
			}

            // The inner join with the group relation table means a template linked to the same
            // group twice appears twice in the result.
            strSql = "select a.* from BAP_QUERY_TEMPLATE as a inner join BAP_Query_Template_Group_R as b on a.TemplateID = b.QueryTemplateID where 1=1  and b.GroupId = '" + SqlText(strTmpGroupID) + "' order by a.PIndex";  
			dt = DataSource.ExecuteQuery(strSql);

			return dt;
		}

		/// <summary>
		/// 取得模板组下的所有模板功能，带控制点
		/// </summary>
		/// <param name="strNodeID">用户当前节点ID</param>
		/// <param name="strTmpGroupID">组ID</param>
		/// <returns></returns>
        public DataTable GetFunctionOfGroup(string strNodeID, string strTmpGroupID,string CodeValue)
        {
            string  strSql = "";
            DataTable dt = null;
            int intSysid=0;
            // Looks up the group's SystemID first. int.Parse throws if the scalar's text is not an
            // integer, so the group must exist with a numeric SystemID before the template query
            // runs.
            string strSql2="SELECT SystemID FROM dbo.BAP_CT_QUERY_TEMPLATE_TYPE WHERE CodeID='" + SqlText(strTmpGroupID) + "'";
            intSysid=int.Parse(DataSource.ExecuteScalar(strSql2).ToString());
            string strPoint = "";
            // CodeValue is compared after upper-casing, so 'gudingchaxun' and 'GuDingChaXun' take
            // the same branch. Each branch picks a scheme point ID and replaces it with a second
            // ID when the group's SystemID is 1024. Any other CodeValue throws before the template
            // query is built.
            if (CodeValue.ToUpper() == "GUDINGCHAXUN")
            {
                strPoint= "{42B07EEA-19B8-441F-8873-DEC8AB786544}";
                if (intSysid ==1024  )
                    strPoint = "{E3D05BE0-EA6E-4880-9237-9F5F5FDE673C}";
            }
            else if(CodeValue.ToUpper() == "CHANGYONGCHAXUN")
            {
                strPoint = "{93E39E34-21F3-4CFE-B98B-7281A4A6AA30}";
                if (intSysid ==1024 )
                    strPoint = "{638C4288-0EB8-45EC-A502-6991E86E9945}";
            }
            else
            {
                throw new Exception("固定查询或者常用查询资源点配置不正确");
            }

            
            // Keeps only the group's templates whose ID, converted to varchar(50) text, appears as
            // value1 of a scheme resource of TYPE '0004' that is linked to the chosen point and to
            // strNodeID. strPoint is concatenated without SqlText because it is always one of the
            // fixed values set above.
            strSql = "select a.* from BAP_QUERY_TEMPLATE as a inner join BAP_Query_Template_Group_R as b on a.TemplateID = b.QueryTemplateID where 1=1  and b.GroupId = '" + SqlText(strTmpGroupID) + "' and Convert(varchar(50) ,a.templateid ) in (select value1   from    S_SCHEME_RESOURCE  inner join S_SCHEME_POINT_RESOURCE_R    on S_SCHEME_RESOURCE.ID=S_SCHEME_POINT_RESOURCE_R.resourceid  and TYPE='0004'     inner join S_SCHEME_NODE_R on S_SCHEME_NODE_R.point_resource=S_SCHEME_POINT_RESOURCE_R.rid  and S_SCHEME_NODE_R.nodeid='" + SqlText(strNodeID) + "'   where pointid ='" + strPoint + "'     )  order by a.PIndex";
            dt = DataSource.ExecuteQuery(strSql);

            return dt;
        }

		/// <summary>
		/// 取得某角色下的所有模板功能
		/// </summary>
		/// <param name="strNodeID">用户当前节点ID</param>
		/// <param name="strRoleID">角色ID</param>
		/// <returns></returns>
		public DataTable GetTemplateOfRole(string strNodeID, string strRoleID,string systemid)
		{
			string strSql = "";		
			DataTable dt = null;

			if (strNodeID == null)
			{
				strNodeID = curNodeIDOfUser;
			}

            // Returns templates granted to the role with a positive RightValue, limited to
            // templates linked to at least one group whose systemid equals the given value. The
            // group check uses IN, so a template in several matching groups is listed once per
            // grant row, not once per group.
            strSql = "select a.* ,b.RightValue from BAP_QUERY_TEMPLATE as a inner join BAP_Role_Query_Template_R as b on a.TemplateID = b.QueryTemplateID where  a.TemplateID in (select QueryTemplateID from  BAP_Query_Template_Group_R  where GroupId in (  select CodeID from BAP_CT_QUERY_TEMPLATE_TYPE where 1=1   and systemid='"+SqlText(systemid)+"'  ))  and b.RoleID = '" + SqlText(strRoleID) + "' and b.RightValue > 0  order by a.PIndex"; 

			dt = DataSource.ExecuteQuery(strSql);
			return dt;
		}

		/// <summary>
		/// 取得某用户已授权的所有模板功能
		/// </summary>
		/// <param name="strNodeID">用户当前节点ID</param>
		/// <param name="strUserID">要查询的用户ID</param>
        /// <returns></returns>
        public DataTable GetTemplateOfUserSelf(string strNodeID, string strUserID, string systemid)
		{
			string strSql = "";		
			DataTable dt = null;

			if (strNodeID == null)
			{
				strNodeID = curNodeIDOfUser;
            }

            // Same shape as the role query, but reads direct user grants from
            // BAP_User_Query_Template_R.
            strSql = "select a.* ,b.RightValue from BAP_QUERY_TEMPLATE as a inner join BAP_User_Query_Template_R as b on a.TemplateID = b.QueryTemplateID where  a.TemplateID in (select QueryTemplateID from  BAP_Query_Template_Group_R  where GroupId in (  select CodeID from BAP_CT_QUERY_TEMPLATE_TYPE where 1=1 and systemid='" + SqlText(systemid) + "'  ))  and b.UserID = '" + SqlText(strUserID) + "' and b.RightValue > 0  order by a.PIndex";  

			dt = DataSource.ExecuteQuery(strSql);
			return dt;
		}

		/// <summary>
		/// 取得某用户所有授权信息（通过角色授予的和通过用户特有授予的）
		/// </summary>
		/// <param name="strNodeID">用户当前节点ID</param>
		/// <param name="strUserID">要查询的用户ID</param>
        /// <returns></returns>
        public DataTable GetAllTemplateOfUser(string strNodeID, string strUserID, string systemid)
		{
			string strSql = "";
			string strByRoleID = "";
			string strByUserID = "";
			string strRid = "";

			DataTable dt = null;

			if (strNodeID == null)
			{
				strNodeID = curNodeIDOfUser;  
			}

			// Role grants come from every role of the user but skip any template that has a user
			// grant row at all, whatever its RightValue. A user row therefore overrides roles:
			// role grant T1=2 plus user row T1=0 yields no T1 row, because the role row is
			// excluded and the user row fails RightValue > 0.
			strByRoleID = "select QueryTemplateID,RightValue from BAP_Role_Query_Template_R where RoleID in (select Role_ID from Bap_User_Role where user_id = '" + SqlText(strUserID) + "') and QueryTemplateID not in (select QueryTemplateID from BAP_User_Query_Template_R where UserID = '" + SqlText(strUserID) + "') and RightValue > 0"; 
			strByUserID = "select QueryTemplateID,RightValue from BAP_User_Query_Template_R where UserID = '" + SqlText(strUserID) + "' and RightValue > 0"; 
			
			// UNION removes only duplicate (QueryTemplateID, RightValue) pairs. Two roles granting
			// T1 with values 1 and 1 give one row, but values 1 and 2 give two rows, and the final
			// join then lists T1 twice with different RightValues.
			strRid =  strByRoleID + " union " + strByUserID;
            // The combined grants are joined to templates, limited to templates in groups of the
            // given systemid, and ordered by PIndex.
            strSql = "select a.* ,b.RightValue from BAP_QUERY_TEMPLATE as a,(" + strRid + ") as b where a.TemplateID = b.QueryTemplateID and  a.TemplateID in (select QueryTemplateID from  BAP_Query_Template_Group_R  where GroupId in (  select CodeID from BAP_CT_QUERY_TEMPLATE_TYPE where 1=1   and systemid='" + SqlText(systemid) + "'  ))  order by a.PIndex"; 
			dt = DataSource.ExecuteQuery(strSql);
			return dt;
		}

		/// <summary>
		/// 删除角色的多个功能项授权
		/// </summary>
		/// <param name="strRoleID">授权的角色ID</param>
		/// <param name="arrTemplateLst">所有授权的ID集合</param>
		public void DeleteTemplateOfRole(string strRoleID, ref ArrayList arrTemplateLst)
		{
			string strSql = "";
			string strTemplateID = "";
			ArrayList arrSql = new ArrayList();

			// Queues one DELETE per template ID, read with ToString. An empty list sends nothing
			// to DataSource.
			for(int i=0; i<arrTemplateLst.Count; i++)
			{								
				strTemplateID = arrTemplateLst[i].ToString();				
				strSql = "Delete from BAP_Role_Query_Template_R where RoleID = '" +SqlText(strRoleID)+ "' and QueryTemplateID = '" +SqlText(strTemplateID)+ "'";
				arrSql.Add(strSql);
			}

			if(arrSql.Count>0)
				DataSource.ExecuteNonQueryLst(ref arrSql);
		}

		/// <summary>
		/// 删除用户的多个功能项授权
		/// </summary>
		/// <param name="strUserID">授权的用户ID</param>
		/// <param name="arrTemplateLst">所有授权的ID集合</param>
		public void DeleteTemplateOfUser(string strUserID, ref ArrayList arrTemplateLst)
		{
			string strSql = "";
			string strTemplateID = "";
			ArrayList arrSql = new ArrayList();

			// Same per-ID delete as the role version, applied to the user's direct grant rows.
			for(int i=0; i<arrTemplateLst.Count; i++)
			{								
				strTemplateID = arrTemplateLst[i].ToString();				
				strSql = "Delete from BAP_User_Query_Template_R where UserID = '" +SqlText(strUserID)+ "' and QueryTemplateID = '" +SqlText(strTemplateID)+ "'";

				arrSql.Add(strSql);
			}

			if(arrSql.Count>0)
				DataSource.ExecuteNonQueryLst(ref arrSql);
		}

		/// <summary>
		/// 保存角色的多个功能项授权
		/// </summary>
		/// <param name="strRoleID">授权的角色ID</param>
		/// <param name="arrTemplateLst">授权的功能项ID与权限值列表(以=分隔)</param>
		public void SaveTemplateOfRole(string strRoleID, ref ArrayList arrTemplateLst)
		{
			string strSql = "";
			string strNewID = "";
			string strTemplateID = "";
			string strRightValue = "";
			string strRightValueLst = "";
			string[] arrLine;			

			ArrayList arrSql = new ArrayList();

			for(int i=0; i<arrTemplateLst.Count; i++)
			{	
				strRightValueLst = arrTemplateLst[i].ToString();

				// Each entry has the form "templateId=rightValue"; for example, "T1=3" gives
				// template T1 with right value 3. An entry with no '=' throws
				// IndexOutOfRangeException at arrLine[1], and any text after a second '=' is
				// dropped.
				arrLine = strRightValueLst.Split('=');
				strTemplateID = arrLine[0].ToString();
				strRightValue = arrLine[1].ToString();
				// A fresh Rid is generated for every entry but is used only when the insert branch
				// of the batch runs.
				strNewID = System.Guid.NewGuid().ToString();


				// Builds one T-SQL batch that updates the role row's RightValue if the row exists
				// and inserts a new row otherwise. Saving the same role and template twice
				// therefore leaves one row holding the latest value.
				strSql = "if exists(select * from BAP_Role_Query_Template_R where RoleID = '" +SqlText(strRoleID)+ "' and QueryTemplateID = '" + SqlText(strTemplateID) + "') ";
				strSql = strSql + " update BAP_Role_Query_Template_R  set RightValue = '" + SqlText(strRightValue) + "' where RoleID = '" +SqlText(strRoleID)+ "' and QueryTemplateID = '" + SqlText(strTemplateID) + "'";
				strSql = strSql + " else ";
				strSql = strSql + " insert into BAP_Role_Query_Template_R  (Rid,RoleID,QueryTemplateID,RightValue)  values ('" + strNewID + "','" +SqlText(strRoleID)+ "','" + SqlText(strTemplateID) + "','" + SqlText(strRightValue) + "')";                    
			  				
				arrSql.Add(strSql);
			}

			if(arrSql.Count>0)
				DataSource.ExecuteNonQueryLst(ref arrSql);
		}

		/// <summary>
		/// 保存用户的多个功能项授权
		/// </summary>
		/// <param name="strUserID">授权的用户ID</param>
		/// <param name="arrTemplateLst">授权的功能项ID与权限值列表(以=分隔)</param>
		public void SaveTemplateOfUser(string strUserID, ref ArrayList arrTemplateLst)
		{
			string strSql = "";
			string strNewID = "";
			string strTemplateID = "";
			string strRightValue = "";
			string strRightValueLst = "";
			string[] arrLine;			

			ArrayList arrSql = new ArrayList();

			for(int i=0; i<arrTemplateLst.Count; i++)
			{	
				strRightValueLst = arrTemplateLst[i].ToString();

				// Parses entries exactly as SaveTemplateOfRole does, with the same exception for
				// an entry lacking '='.
				arrLine = strRightValueLst.Split('=');
				strTemplateID = arrLine[0].ToString();
				strRightValue = arrLine[1].ToString();
				strNewID = System.Guid.NewGuid().ToString();


				// Same update-or-insert batch as the role version, keyed on UserID and
				// QueryTemplateID.
				strSql = "if exists(select * from BAP_User_Query_Template_R where UserID = '" +SqlText(strUserID)+ "' and QueryTemplateID = '" + SqlText(strTemplateID) + "') ";
				strSql = strSql + " update BAP_User_Query_Template_R  set RightValue = '" + SqlText(strRightValue) + "' where UserID = '" +SqlText(strUserID)+ "' and QueryTemplateID = '" + SqlText(strTemplateID) + "'";
				strSql = strSql + " else ";
				strSql = strSql + " insert into BAP_User_Query_Template_R  (Rid,UserID,QueryTemplateID,RightValue)  values ('" + strNewID + "','" +SqlText(strUserID)+ "','" + SqlText(strTemplateID) + "','" + SqlText(strRightValue) + "')";                    
			  				
				arrSql.Add(strSql);
			}

			if(arrSql.Count>0)
				DataSource.ExecuteNonQueryLst(ref arrSql);
		}

		/// <summary>
		/// Upserts direct user grants with fixed values: IDs in arrfunction get RightValue 1 and
		/// IDs in oldfunction get 0. All statements go into one list with arrfunction first, so an
		/// ID present in both lists has its 0 statement queued after its 1 statement.
		/// </summary>
		public void SaveTemplateOfUser(string strUserID, ref ArrayList arrfunction, ref ArrayList oldfunction)
		{
			string strSql = "";
			string strNewID = "";
			ArrayList arrSql = new ArrayList();
            for (int i = 0; i < arrfunction.Count; ++i)
			{				
				strNewID = System.Guid.NewGuid().ToString();
				strSql = "if exists(select * from BAP_User_Query_Template_R where UserID = '" +SqlText(strUserID)+ "' and QueryTemplateID = '" +SqlText(arrfunction[i].ToString())+ "') ";
				strSql = strSql + " update BAP_User_Query_Template_R  set RightValue = 1 where UserID = '" +SqlText(strUserID)+ "' and QueryTemplateID = '" + SqlText(arrfunction[i].ToString()) + "'";
				strSql = strSql + " else ";
				strSql = strSql + " insert into BAP_User_Query_Template_R  (Rid,UserID,QueryTemplateID,RightValue)  values ('" + strNewID + "','" +SqlText(strUserID)+ "','"+SqlText(arrfunction[i].ToString())+"',1)";                    
			  				
				arrSql.Add(strSql);
			}
            // Writing RightValue 0 keeps a user row instead of deleting it, and
            // GetAllTemplateOfUser treats such a row as overriding any role grant for that
            // template.
            for (int i = 0; i < oldfunction.Count; ++i)
			{				
				strNewID = System.Guid.NewGuid().ToString();
				strSql = "if exists(select * from BAP_User_Query_Template_R where UserID = '" +SqlText(strUserID)+ "' and QueryTemplateID = '" +SqlText(oldfunction[i].ToString())+ "') ";
				strSql = strSql + " update BAP_User_Query_Template_R  set RightValue = 0 where UserID = '" +SqlText(strUserID)+ "' and QueryTemplateID = '" + SqlText(oldfunction[i].ToString()) + "'";
				strSql = strSql + " else ";
				strSql = strSql + " insert into BAP_User_Query_Template_R  (Rid,UserID,QueryTemplateID,RightValue)  values ('" + strNewID + "','" +SqlText(strUserID)+ "','"+SqlText(oldfunction[i].ToString())+"',0)";                    
			  				
				arrSql.Add(strSql);
			}
			if(arrSql.Count>0)
				DataSource.ExecuteNonQueryLst(ref arrSql);
		}

		/// <summary>
		/// 转义SQL字符串中的单引号
		/// </summary>
		private static string SqlText(string value)
		{
			// Doubles each single quote, so a'b becomes a''b and stays within the surrounding
			// quoted literal. A null input returns null, which string concatenation in the callers
			// treats as an empty string.
			return value == null ? null : value.Replace("'", "''");
		}
	}
}
