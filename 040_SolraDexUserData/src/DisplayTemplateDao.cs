/*
 * Reads and writes display-template groups, templates and the grants that roles and users hold on
 * templates. Every method builds its SQL as text and hands it to DataSource, using ExecuteQuery
 * for reads, ExecuteScalar for the group lookup and ExecuteNonQueryLst for batched writes. Every
 * caller value placed inside a quoted literal first goes through SqlText. Template lookups that
 * get a null node fall back to the node ID that the constructor read from the session. The save
 * and delete methods build one statement per list item and send them all in a single batch, and
 * send nothing when the list is empty.
 */
using System;
using System.Collections;
using System.Data;

namespace SolraDex.User.Data
{
    public  class DisplayTemplateDao
    {  
        /// <summary>
        /// Node used when a caller passes a null node ID; the constructor always replaces this
        /// initial literal.
        /// </summary>
        private string curNodeIDOfUser = "{00000000-0000-0000-0000-000000000000}";  
        public DisplayTemplateDao()
        {
            // Needs an active HTTP context whose session holds "NODE_ID"; if the context, session
            // or entry is null, construction throws NullReferenceException. The static GetPoint
            // overloads need no instance, so they do not depend on a request.
            curNodeIDOfUser = System.Web.HttpContext.Current.Session["NODE_ID"].ToString();
        }

        /// <summary>
        /// Doubles every single quote so the value stays inside the '...' literal it is joined
        /// into, e.g. O'Neil becomes O''Neil. Null stays null, and string concatenation turns that
        /// into an empty literal ''.
        /// </summary>
        private static string SqlText(string strValue)
        {
            return strValue == null ? null : strValue.Replace("'", "''");
        }

        /// <summary>
        /// Returns the same fixed point ID that the group-based overload uses as its default.
        /// </summary>
        public static string GetPoint()
        { 
            return "{45B1F50A-3C21-438E-9B18-730FBF72DA5D}";
        }


        public static string GetPoint(string strTmpGroupID)
        {
            
            int intSystemID = 0;
            string strSql = "SELECT SystemID FROM dbo.BAP_CT_QUERY_TEMPLATE_TYPE WHERE CodeID='" + SqlText(strTmpGroupID) + "'";
            // int.Parse throws FormatException when the scalar's text is not an integer, so this
            // call fails instead of falling back to the default point.
            intSystemID = int.Parse(DataSource.ExecuteScalar(strSql).ToString());
             
            string strPoint = string.Empty;
            
            
            strPoint = "{45B1F50A-3C21-438E-9B18-730FBF72DA5D}";


            // Only SystemID 1024 selects the alternate point. It is returned exactly as written,
            // without the braces the default carries, and GetTemplateOfGroup compares it verbatim
            // against pointid.
            if (intSystemID == 1024)
                strPoint = "342F9C43-D318-4CD0-BF55-9858CA9EDA11";

            return strPoint;
        }

        /// <summary>
        /// 查显示模板
        /// </summary>
        /// <param name="intSystemId"></param>
        /// <returns></returns>
        public DataTable DisplayTemplateGroupRoot(int intSystemId)
        {
            string strSql = "";
            DataTable Tmp = null;


            string strWhere = "";
            // Only systems 2000 and 1011 also require codevalue 'DisplayTemplate'; for every other
            // system, including 0, strWhere stays empty and adds nothing.
            if ((intSystemId == 2000) || (intSystemId == 1011))
            {
                //兼容以前
                strWhere = " and  codevalue='DisplayTemplate' and systemid='" + intSystemId + "' ";
            }      

            // Zero means no system filter, so groups of every system come back, ordered by PIndex.
            if (intSystemId == 0)
            {  
                // Each row gains two columns computed per CodeID by the database functions
                // IsExistChildrenOfDisplayTemplate and IsExistTemplateOfDisplayTemplate, exposed
                // as IsExistChildrenOfQuery_TmpGroup and IsExistTemplateOfQuery_TmpGroup.
                strSql = "select a.* ,dbo.IsExistChildrenOfDisplayTemplate( a.CodeID) as IsExistChildrenOfQuery_TmpGroup,dbo.IsExistTemplateOfDisplayTemplate( a.CodeID) as IsExistTemplateOfQuery_TmpGroup from BAP_CT_QUERY_TEMPLATE_TYPE as a where 1=1 " + strWhere + " order by a.PIndex";
            }
            else
            {
                strSql = "select a.* ,dbo.IsExistChildrenOfDisplayTemplate( a.CodeID) as IsExistChildrenOfQuery_TmpGroup,dbo.IsExistTemplateOfDisplayTemplate( a.CodeID) as IsExistTemplateOfQuery_TmpGroup from BAP_CT_QUERY_TEMPLATE_TYPE as a where  1=1  " + strWhere + " and SystemId = " + intSystemId.ToString() + " order by a.PIndex";
            }

            Tmp = DataSource.ExecuteQuery(strSql);

            return Tmp;
        }

        public DataTable DisplayTemplateGroupChildren(string strNodeID, string strParentID, int intSystemId)
        {
            string strSql = "";
            DataTable Tmp = null;
            if (intSystemId == 0)
            {
                // Returns the direct children of strParentID with the same two computed columns as
                // the root query. ParentID <> CodeID drops a row that names itself as parent, so a
                // self-parented root never shows up as its own child. Zero again means any system.
                strSql = "select a.* ,dbo.IsExistChildrenOfDisplayTemplate( a.CodeID) as IsExistChildrenOfQuery_TmpGroup,dbo.IsExistTemplateOfDisplayTemplate( a.CodeID) as IsExistTemplateOfQuery_TmpGroup from BAP_CT_QUERY_TEMPLATE_TYPE as a where 1=1  and ParentID <> CodeID and ParentID = '" + SqlText(strParentID) + "' order by a.PIndex";
            }
            else
            {
                strSql = "select a.* ,dbo.IsExistChildrenOfDisplayTemplate( a.CodeID) as IsExistChildrenOfQuery_TmpGroup,dbo.IsExistTemplateOfDisplayTemplate( a.CodeID) as IsExistTemplateOfQuery_TmpGroup from BAP_CT_QUERY_TEMPLATE_TYPE as a where 1=1  and ParentID <> CodeID and ParentID = '" + SqlText(strParentID) + "' and SystemId = " + intSystemId.ToString() + " order by a.PIndex";
            }

            Tmp = DataSource.ExecuteQuery(strSql);

            return Tmp;
        }




        public DataTable GetAllTemplate(string strNodeID)
        {
            string strSql = "";
            DataTable Tmp = null;
            // Only null falls back to the session node; an empty string is queried as is and
            // matches NodeId = ''.
            if (strNodeID == null)
            {
                strNodeID = curNodeIDOfUser; 
            }

            strSql =  "select a.* from BAP_QUERY_DISPLAY_TEMPLATE as a where a.NodeId = '" + SqlText(strNodeID) + "' order by a.Porder";
             

            Tmp = DataSource.ExecuteQuery(strSql);

            return Tmp;
        }

        /// <summary>
        /// 获取某显示模板组下的模板
        /// </summary>
        /// <param name="strNodeID"></param>
        /// <param name="strTmpGroupID"></param>
        /// <returns></returns>
        public DataTable GetTemplateOfGroup(string strNodeID,string systemid, string strTmpGroupID)
        {
            string strSql = "";
            DataTable Tmp = null;




            // Keeps templates linked to the group through BAP_Query_Display_Template_Group_R whose
            // ID, in text form, appears as value1 of a type '0005' scheme resource assigned to the
            // given node under the point chosen by GetPoint. GetPoint runs its own query first, so
            // this method also throws when the group's SystemID is not numeric. The node is not
            // defaulted here, so a null node becomes ''.
            strSql = "select a.* from BAP_QUERY_DISPLAY_TEMPLATE as a inner join BAP_Query_Display_Template_Group_R as b on a.DisplayTemplateID = b.DisplayTemplateID where 1=1 " 
                + " and b.GroupId = '" + SqlText(strTmpGroupID) + "'  and Convert(varchar(50),a.displaytemplateid)  in (select value1  " 
                + "  from    S_SCHEME_RESOURCE  inner join S_SCHEME_POINT_RESOURCE_R   "
                + "   on S_SCHEME_RESOURCE.ID=S_SCHEME_POINT_RESOURCE_R.resourceid  and TYPE='0005' "
                + "  inner join S_SCHEME_NODE_R on S_SCHEME_NODE_R.point_resource=S_SCHEME_POINT_RESOURCE_R.rid  "
                + " and S_SCHEME_NODE_R.nodeid='" + SqlText(strNodeID) + "'  " 
                + "   where pointid ='"+ SqlText(GetPoint(strTmpGroupID)) + "'" 
                + "     ) "
                + "  order by a.PIndex";

            Tmp = DataSource.ExecuteQuery(strSql);

            return Tmp;
        }
         
        /// <summary>
        /// 根据角色，取某角色下的显示模板
        /// </summary>
        /// <param name="strNodeID"></param>
        /// <param name="strRoleID"></param>
        /// <returns></returns>
        public DataTable GetDisplayTemplateOfRole(string strNodeID, string strRoleID)
        {
            string strSql = "";
            DataTable Tmp = null;
            if (strNodeID == null)
            {
                strNodeID = curNodeIDOfUser;
            }

            // Returns the role's templates with the grant's RightValue added as a column. Only
            // grants above zero are kept, and rows are ordered by PIndex.
            strSql = "select a.* ,b.RightValue from BAP_QUERY_DISPLAY_TEMPLATE as a inner join BAP_Role_Query_Display_Template_R as b on a.DisplayTemplateID = b.DisplayTemplateID where 1=1 " +              
               " and b.RoleID = '" + SqlText(strRoleID) + "' and b.RightValue > 0  order by a.PIndex";
                

             
            Tmp = DataSource.ExecuteQuery(strSql);

            return Tmp;
        }

        /// <summary>
        /// 根据用户，取用户下的显示模板
        /// </summary>
        /// <param name="strNodeID"></param>
        /// <param name="strUserID"></param>
        /// <returns></returns>
        public DataTable GetTemplateOfUserSelf(string strNodeID, string strUserID)
        {
            string strSql = "";
            DataTable Tmp = null;

            if (strNodeID == null)
            {
                strNodeID = curNodeIDOfUser;
            }
             
             // Returns only the user's own grants above zero, restricted to templates of the node
             // and ordered by Porder.
             strSql = "select a.* ,b.RightValue from BAP_QUERY_DISPLAY_TEMPLATE as a inner join BAP_User_Query_Display_Template_R as b on a.DisplayTemplateID = b.DisplayTemplateID where a.NodeId = '" + SqlText(strNodeID) + "'  and b.UserID = '" + SqlText(strUserID) + "' and b.RightValue > 0  order by a.Porder";

             
            Tmp = DataSource.ExecuteQuery(strSql);

            return Tmp;
        }

        /// <summary>
        /// 用户获得所有的显示模板（权限传递-角色过来的-用户本身的）
        /// </summary>
        /// <param name="strNodeID"></param>
        /// <param name="strUserID"></param>
        /// <returns></returns>
        public DataTable GetAllTemplateOfUser(string strNodeID, string strUserID)
        {
            string strSql = "";
            string strPart1 = "";
            string strPart2 = "";
            string strPart = "";
            DataTable Tmp = null;
            if (strNodeID == null)
            {
                strNodeID = curNodeIDOfUser;
            }


            // Role grants come from every role the user holds, minus any template that has a user
            // row of its own, even a row with RightValue 0. A user row of 0 therefore hides a
            // template that a role grants. Role grants are not filtered on RightValue > 0.
            strPart1 = "select DisplayTemplateID,RightValue from BAP_Role_Query_Display_Template_R where RoleID in (select RoleID from Bap_User_Role where user_id = '" + SqlText(strUserID) + "') and DisplayTemplateID not in (select DisplayTemplateID from BAP_User_Query_Display_Template_R where UserID = '" + SqlText(strUserID) + "')";
            strPart2 = "select DisplayTemplateID,RightValue from BAP_User_Query_Display_Template_R where UserID = '" + SqlText(strUserID) + "' and RightValue > 0";
            // UNION removes only identical (DisplayTemplateID, RightValue) pairs. If roles A and B
            // grant template T with 1 and 2, T comes back twice, once per value.
            strPart = strPart1 + " union " + strPart2;

            // Joins the combined grants to the node's templates, so each row carries the
            // RightValue it was granted with, ordered by Porder.
            strSql = "select a.* ,b.RightValue from BAP_QUERY_DISPLAY_TEMPLATE as a,(" + strPart + ") as b where a.DisplayTemplateID = b.DisplayTemplateID and a.NodeId = '" + SqlText(strNodeID) + "' order by a.Porder"; 
            Tmp = DataSource.ExecuteQuery(strSql);
            return Tmp;
        }


        /// <summary>
        /// 从角色中删除显示模板信息
        /// </summary>
        /// <param name="strRoleID"></param>
        /// <param name="arrTemplateLst"></param>
        public void DeleteTemplateOfRole(string strRoleID, ref ArrayList arrTemplateLst)
        {
            string strSql = "";
            string strPRID = "";
            ArrayList arrPro = new ArrayList();

            for (int i = 0; i < arrTemplateLst.Count; i++)
            {
                // Each item is turned into an ID with ToString, so a null item throws before any
                // statement is sent.
                strPRID = arrTemplateLst[i].ToString();
              
                strSql = "Delete from BAP_Role_Query_Display_Template_R where RoleID = '" + SqlText(strRoleID) + "' and DisplayTemplateID = '" + SqlText(strPRID) + "'";
                arrPro.Add(strSql);
            }

            // Deletes are sent together in one ExecuteNonQueryLst call, and an empty list sends
            // nothing.
            if (arrPro.Count > 0)
                DataSource.ExecuteNonQueryLst(ref arrPro);
           
        }




        /// <summary>
        /// 从用户中删除显示模板信息
        /// </summary>
        /// <param name="strUserID"></param>
        /// <param name="arrTemplateLst"></param>
        public void DeleteTemplateOfUser(string strUserID, ref ArrayList arrTemplateLst)
        {
            string strSql = "";
            string strPRID = "";
            ArrayList arrPro = new ArrayList();

            for (int i = 0; i < arrTemplateLst.Count; i++)
            {
                strPRID = arrTemplateLst[i].ToString();
              
                // One DELETE per template ID; an ID the user has no row for deletes nothing.
                strSql = "Delete from BAP_User_Query_Display_Template_R where UserID = '" + SqlText(strUserID) + "' and DisplayTemplateID = '" + SqlText(strPRID) + "'";
                arrPro.Add(strSql);
            }

            if (arrPro.Count > 0)
                DataSource.ExecuteNonQueryLst(ref arrPro);

        }

        public void SaveTemplateOfRole(string strRoleID, ref ArrayList arrTemplateLst)
        {
            string strSql = "";
            string strPRID = "";
            string strPSID = "";
            string strValue = "";
            string strOM = "";
            string[] Arr;

            ArrayList arrPro = new ArrayList();

            for (int i = 0; i < arrTemplateLst.Count; i++)
            {
                strOM = arrTemplateLst[i].ToString();
                // Each item has the form "templateID=value". For example, "T1=3" sets
                // DisplayTemplateID T1 to RightValue '3'. An item without '=' makes Arr[1] throw
                // IndexOutOfRangeException, and any parts after a second '=' are ignored.
                Arr = strOM.Split(new char[] { '=' });
                strPSID = Arr[0].ToString();
                strValue = Arr[1].ToString();                    
                // A new Rid is made for every item but is used only if the INSERT branch runs.
                strPRID = Guid.NewGuid().ToString();

                // IF EXISTS … UPDATE … ELSE INSERT updates an existing (RoleID, DisplayTemplateID)
                // row or creates it in one batch, so saving the same pair again changes its value
                // rather than adding a duplicate row.
                strSql = "if exists(select * from BAP_Role_Query_Display_Template_R where RoleID = '" + SqlText(strRoleID) + "' and DisplayTemplateID = '" + SqlText(strPSID) + "') ";
                strSql = strSql + " update BAP_Role_Query_Display_Template_R  set RightValue = '" + SqlText(strValue) + "' where RoleID = '" + SqlText(strRoleID) + "' and DisplayTemplateID = '" + SqlText(strPSID) + "'";               
                strSql = strSql + " else ";
                // RightValue is written as a quoted string, so the database converts it to the
                // column's type when the statement runs.
                strSql = strSql + " insert into BAP_Role_Query_Display_Template_R  (Rid,RoleID,DisplayTemplateID,RightValue) "
                + " values ('" + strPRID + "','" + SqlText(strRoleID) + "','" + SqlText(strPSID) + "','" + SqlText(strValue) + "')";               

                arrPro.Add(strSql);
            }

            // All upserts go to DataSource in one call; an empty list sends nothing.
            if (arrPro.Count > 0)
                DataSource.ExecuteNonQueryLst(ref arrPro);
        }


        public void SaveTemplateOfUser(string strUserID, ref ArrayList arrTemplateLst)
        {
            string strSql = "";
            string strPRID = "";
            string strPSID = "";
            string strValue = "";
            string strOM = "";
            string[] Arr;

            ArrayList arrPro = new ArrayList();

            for (int i = 0; i < arrTemplateLst.Count; i++)
            {
                strOM = arrTemplateLst[i].ToString();
                // Uses the same "templateID=value" format and failure cases as SaveTemplateOfRole,
                // applied to the user table.
                Arr = strOM.Split(new char[] { '=' });
                strPSID = Arr[0].ToString();
                strValue = Arr[1].ToString();                    
                strPRID = Guid.NewGuid().ToString();

                // Same upsert on (UserID, DisplayTemplateID), so saving a template again for a
                // user changes its RightValue.
                strSql = "if exists(select * from BAP_User_Query_Display_Template_R where UserID = '" + SqlText(strUserID) + "' and DisplayTemplateID = '" + SqlText(strPSID) + "') ";
                strSql = strSql + " update BAP_User_Query_Display_Template_R  set RightValue = '" + SqlText(strValue) + "' where UserID = '" + SqlText(strUserID) + "' and DisplayTemplateID = '" + SqlText(strPSID) + "'";                  
                strSql = strSql + " else ";
                strSql = strSql + " insert into BAP_User_Query_Display_Template_R  (Rid,UserID,DisplayTemplateID,RightValue) "
                + " values ('" + strPRID + "','" + SqlText(strUserID) + "','" + SqlText(strPSID) + "','" + SqlText(strValue) + "')";               

                arrPro.Add(strSql);
            }

            // An empty list sends nothing; otherwise every statement goes in one call.
            if (arrPro.Count > 0)
                DataSource.ExecuteNonQueryLst(ref arrPro);
        }



        /// <summary>
        /// Grants every ID in arrfunction (RightValue 1) and sets every ID in oldfunction to 0
        /// instead of deleting it. A 0 row stays in the table, so GetAllTemplateOfUser hides that
        /// template even when a role grants it.
        /// </summary>
        public void SaveTemplateOfUser(string strUserID, ref ArrayList arrfunction, ref ArrayList oldfunction)
        {
            string strSql = "";
            string strPRID = "";
            ArrayList arrPro = new ArrayList();

            for (int i = 0; i < arrfunction.Count; i++)
            {               
                // A new Rid for every ID, used only when the row does not exist yet.
                strPRID = Guid.NewGuid().ToString();

                strSql = "if exists(select * from BAP_User_Query_Display_Template_R where UserID = '" + SqlText(strUserID) + "' and DisplayTemplateID = '" + SqlText(arrfunction[i].ToString()) + "') ";
                strSql = strSql + " update BAP_User_Query_Display_Template_R  set RightValue = 1 where UserID = '" + SqlText(strUserID) + "' and DisplayTemplateID = '" + SqlText(arrfunction[i].ToString()) + "'";
                strSql = strSql + " else ";
                strSql = strSql + " insert into BAP_User_Query_Display_Template_R  (Rid,UserID,DisplayTemplateID,RightValue) "
                + " values ('" + strPRID + "','" + SqlText(strUserID) + "','" + SqlText(arrfunction[i].ToString()) + "',1)";

                arrPro.Add(strSql);
            }

            // These statements follow the grants in the batch. An ID in both lists gets 1 and then
            // 0, so it ends at 0 if the batch runs in order.
            for (int i = 0; i < oldfunction.Count; i++)
            {
                strPRID = Guid.NewGuid().ToString();

                strSql = "if exists(select * from BAP_User_Query_Display_Template_R where UserID = '" + SqlText(strUserID) + "' and DisplayTemplateID = '" + SqlText(oldfunction[i].ToString()) + "') ";
                strSql = strSql + " update BAP_User_Query_Display_Template_R  set RightValue = 0 where UserID = '" + SqlText(strUserID) + "' and DisplayTemplateID = '" + SqlText(oldfunction[i].ToString()) + "'";
                strSql = strSql + " else ";
                strSql = strSql + " insert into BAP_User_Query_Display_Template_R  (Rid,UserID,DisplayTemplateID,RightValue) "
                + " values ('" + strPRID + "','" + SqlText(strUserID) + "','" + SqlText(oldfunction[i].ToString()) + "',0)";

                arrPro.Add(strSql);
            }

            // Sends nothing when both lists are empty.
            if (arrPro.Count > 0)
                DataSource.ExecuteNonQueryLst(ref arrPro);
        }
    }

}
