/*
 * Loads and saves query templates, their groups and the role and user rights to them by building
 * SQL text that DataSource runs. Group rows come from BAP_CT_QUERY_TEMPLATE_TYPE and templates
 * from BAP_QUERY_TEMPLATE, joined through BAP_Query_Template_Group_R. Rights come from the role
 * and user relation tables, where only a RightValue above 0 counts as granted. String values go
 * through SqlText before they are embedded, while int system ids and fixed GUID literals are
 * embedded directly. The save and delete methods build one statement per list item and pass the
 * whole list to DataSource.ExecuteNonQueryLst in one call.
 */
using System;
using SolraDex.ezWeb;
using System.Data;

namespace SolraDex.SystemManage.Data
{
    /// <summary>
    /// 查询模板管理功能
    /// </summary>
    public class Query_TemplateDao
    {
        //当前节点默认值
        private string curNodeIDOfUser = "{00000000-0000-0000-0000-000000000000}";

        /// <summary>
        /// 构造函数
        /// </summary>
        public Query_TemplateDao()
        {
            //当前节点默认值
            curNodeIDOfUser = curNodeIDOfUser = "{5d877897-fd3e-44ac-9096-d3fa9a948ca7}";   //得到当前节点标识
        }

        /// <summary>
        /// 转义sql语句中的字符串值
        /// </summary>
        /// <param name="value">值</param>
        /// <returns>转义后的值</returns>
        private static string SqlText(object value)
        {
            // Null yields an empty string and each ' is doubled, so ab'c is embedded as 'ab''c'.
            return value == null ? "" : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// 得到查询模板分组信息
        /// </summary>
        /// <param name="pointid">节点编号</param>
        /// <returns>查询模板分组信息</returns>
        public DataTable GetTemplate_GroupRoot(string pointid, int intSystemId)
        {
            string strSelect = "";
            DataTable dtReturn = null;

            string temp = "";
            // pointid is compared upper-cased and without braces. A lowercase form of one of the
            // ids below matches, but the same id wrapped in braces does not, and a null pointid
            // throws NullReferenceException. Each of the four fixed ids restricts the groups to
            // one codevalue and to intSystemId; any other id adds no filter here.
            if (pointid.ToUpper() == "42B07EEA-19B8-441F-8873-DEC8AB786544")
            {
                // In this branch and the three below, intSystemId is an int, so it is appended
                // without escaping.
                temp = " and  codevalue in ('GuDingChaXun')  and systemid = " + intSystemId;
            }
            else if (pointid.ToUpper() == "93E39E34-21F3-4CFE-B98B-7281A4A6AA30")
            {
                temp = " and  codevalue in ('ChangYongChaXun')  and systemid = " + intSystemId;
            }
            else if (pointid.ToUpper() == "E3D05BE0-EA6E-4880-9237-9F5F5FDE673C")
            {
                temp = " and  codevalue in ('GuDingChaXun')  and systemid = " + intSystemId;
            }
            else if (pointid.ToUpper() == "638C4288-0EB8-45EC-A502-6991E86E9945")
            {
                temp = " and  codevalue in ('ChangYongChaXun')  and systemid = " + intSystemId;
            }

            // With intSystemId 0 no SystemId filter is added below. An unmatched pointid then
            // returns groups of every system, while a matched one still carries systemid = 0 from
            // temp.
            if(intSystemId == 0)
            {
                // where 1=1 lets temp, which starts with ' and', be appended whether or not it is
                // empty. Each row also gets two extra columns that the named database functions
                // compute for its CodeID.
                strSelect = "select a.* ,dbo.IsExistChildrenOfQuery_TmpGroup( a.CodeID) as IsExistChildrenOfQuery_TmpGroup,dbo.IsExistTemplateOfQuery_TmpGroup( a.CodeID) as IsExistTemplateOfQuery_TmpGroup from BAP_CT_QUERY_TEMPLATE_TYPE as a where 1=1 " + temp +
                " order by a.PIndex";
            }
            else
            {
                // When pointid matched, this SystemId filter repeats the one in temp. Either way,
                // only groups of intSystemId come back.
                strSelect = "select a.* ,dbo.IsExistChildrenOfQuery_TmpGroup( a.CodeID) as IsExistChildrenOfQuery_TmpGroup,dbo.IsExistTemplateOfQuery_TmpGroup( a.CodeID) as IsExistTemplateOfQuery_TmpGroup from BAP_CT_QUERY_TEMPLATE_TYPE as a where  1=1 " + temp +
                " and SystemId = " + intSystemId.ToString() + " order by a.PIndex";
            }

            dtReturn = DataSource.ExecuteQuery(strSelect);  //得到查询模板分组root数据
            return dtReturn;
        }

        /// <summary>
        /// 得到系统信息表
        /// </summary>
        /// <param name="Systemid">系统标识</param>
        /// <returns>得到系统信息表</returns>
        public DataTable GetSystemBySystemID(string Systemid)
        {
            DataTable dtReturn = null;
            string strsql = "select * from JB_SystemID where Systemid='" + SqlText(Systemid) + "'";
            dtReturn = DataSource.ExecuteQuery(strsql);
            return dtReturn;
        }
        /// <summary>
        /// 得到系统信息表
        /// </summary>
        /// <returns>得到系统信息表</returns>
        public DataTable GetSystem()
        {
            DataTable dtReturn = null;
            string strsql = "select * from JB_SystemID";
            dtReturn = DataSource.ExecuteQuery(strsql);
            return dtReturn;
        }

        /// <summary>
        /// 得到查询模板分组信息
        /// </summary>
        /// <param name="strNodeID">节点编号</param>
        /// <param name="strParentID">分组父节点编号</param>
        /// <returns>查询模板分组信息</returns>
        public DataTable GetTemplate_GroupChildren(string strNodeID, string strParentID, int intSystemId)
        {
            string strSelect = "";                                  //sql语句
            DataTable dtReturn = null;                              //返回的数据集

            //查询条件是否为空
            if (strNodeID + "" == "")
            {
                // Concatenating with "" turns null into an empty string, so both null and empty
                // fall back to the id set in the constructor.
                strNodeID = curNodeIDOfUser;                        //设定当前节点值
            }

            if (intSystemId == 0)
            {
                // ParentID <> CodeID drops rows that are their own parent, so only real children
                // of strParentID are listed. With intSystemId 0, children from every system are
                // returned.
                strSelect = "select a.* ,dbo.IsExistChildrenOfQuery_TmpGroup( a.CodeID) as IsExistChildrenOfQuery_TmpGroup,dbo.IsExistTemplateOfQuery_TmpGroup( a.CodeID) as IsExistTemplateOfQuery_TmpGroup from BAP_CT_QUERY_TEMPLATE_TYPE as a where  1=1 " +
                " and ParentID <> CodeID and ParentID = '" + SqlText(strParentID) + "' order by a.PIndex";                  //设定sql语句
            }
            else
            {
                strSelect = "select a.* ,dbo.IsExistChildrenOfQuery_TmpGroup( a.CodeID) as IsExistChildrenOfQuery_TmpGroup,dbo.IsExistTemplateOfQuery_TmpGroup( a.CodeID) as IsExistTemplateOfQuery_TmpGroup from BAP_CT_QUERY_TEMPLATE_TYPE as a where 1=1 " +
                " and ParentID <> CodeID and ParentID = '" + SqlText(strParentID) + "' and SystemId = " + intSystemId.ToString() + " order by a.PIndex";                  //设定sql语句
            }

            dtReturn = DataSource.ExecuteQuery(strSelect);  //得到查询模板分组孩子节点数据
            return dtReturn;
        }

        /// <summary>
        /// 得到所有查询模板信息
        /// </summary>
        /// <param name="strNodeID">节点编号</param>
        /// <returns>查询模板信息</returns>
        public DataTable GetAllTemplate(string strNodeID)
        {
            string strSelect = "";                                  //sql语句
            DataTable dtReturn = null;                              //返回的数据集

            //查询条件是否为空
            if (strNodeID + "" == "")
            {
                strNodeID = curNodeIDOfUser;                        //设定当前节点值
            }

            // Here the node id is part of the filter, so a call with an empty id lists the
            // templates of the constructor's default node.
            strSelect = "select a.* from BAP_QUERY_TEMPLATE as a where a.NodeId = '" + SqlText(strNodeID) + "' order by a.PIndex";     //设定sql语句
            dtReturn = DataSource.ExecuteQuery(strSelect);          //得到查询模板数据
            return dtReturn;
        }

        /// <summary>
        /// 得到分组下的查询模板信息
        /// </summary>
        /// <param name="strNodeID">节点编号</param>
        /// <param name="strTmpGroupID">查询模板分组编号</param>
        /// <returns>查询模板分组下的查询模板信息</returns>
        public DataTable GetFunctionOfGroup(string strNodeID, string strTmpGroupID)
        {
            string strSelect = "";                                  //sql语句
            DataTable dtReturn = null;                              //返回的数据集

            //查询条件是否为空
            if (strNodeID + "" == "")
            {
                strNodeID = curNodeIDOfUser;                        //设定当前节点值
            }

            // Templates are found only through the group link table. A template linked twice to
            // the same group comes back twice.
            strSelect = "select a.* from BAP_QUERY_TEMPLATE as a inner join BAP_Query_Template_Group_R as b on a.TemplateID = b.QueryTemplateID" +
            " where 1=1 " +
            " and b.GroupId = '" + SqlText(strTmpGroupID) + "' order by a.PIndex";
            dtReturn = DataSource.ExecuteQuery(strSelect);         //得到查询模板分组下的查询模板数据

            return dtReturn;
        }

        /// <summary>
        /// 得到分组下的查询模板信息
        /// </summary>
        /// <param name="strNodeID">节点编号</param>
        /// <param name="strTmpGroupID">查询模板分组编号</param>
        /// <returns>查询模板分组下的查询模板信息</returns>
        public DataTable GetFunctionOfGroup(string strNodeID, string strTmpGroupID,string CodeValue)
        {
            string strSelect = "";                                  //sql语句
            int appsys = 0;
            // The group's SystemID is read first. int.Parse throws FormatException when the
            // returned text is not an integer.
            string selectappsys = "SELECT SystemID FROM dbo.BAP_CT_QUERY_TEMPLATE_TYPE WHERE CodeID='"+ SqlText(strTmpGroupID) +"'";
            appsys = int.Parse(DataSource.ExecuteScalar(selectappsys).ToString());
            DataTable dtReturn = null;                              //返回的数据集
            // This default is kept when CodeValue matches neither name or the group's system is
            // neither 1011 nor 1024.
            string CT_NODECONSTANTID = "{42B07EEA-19B8-441F-8873-DEC8AB786544}";
            // CodeValue is compared upper-cased, so GuDingChaXun and gudingchaxun pick the same
            // branch. Example: CodeValue ChangYongChaXun with group SystemID 1024 selects the last
            // literal below.
            if (CodeValue.ToUpper() == "GUDINGCHAXUN")
            {
                if (appsys == 1011)
                    CT_NODECONSTANTID = "{42B07EEA-19B8-441F-8873-DEC8AB786544}";
                else if (appsys == 1024)
                    CT_NODECONSTANTID = "{E3D05BE0-EA6E-4880-9237-9F5F5FDE673C}";
            }
            else if (CodeValue.ToUpper() == "CHANGYONGCHAXUN")
            {
                if (appsys == 1011)
                    CT_NODECONSTANTID = "{93E39E34-21F3-4CFE-B98B-7281A4A6AA30}";
                else if (appsys == 1024)
                    CT_NODECONSTANTID = "{638C4288-0EB8-45EC-A502-6991E86E9945}";
            }
            else { }

            // Arguments reach the procedure as group id, node id and constant id, in that order.
            // The constant id is always one of the fixed literals above and is embedded without
            // escaping.
            strSelect = "exec SysMana_GetPointQueryTemplate '" + SqlText(strTmpGroupID) + "','" + SqlText(strNodeID) + "','" + CT_NODECONSTANTID + "'";  //设定sql语句

            dtReturn = DataSource.ExecuteQuery(strSelect);         //得到查询模板分组下的查询模板数据
            return dtReturn;
        }

        /// <summary>
        /// 得到角色下的所有查询模板信息
        /// </summary>
        /// <param name="strNodeID">节点编号</param>
        /// <param name="strRoleID">角色编号</param>
        /// <returns>角色下的所有查询模板信息</returns>
        public DataTable GetTemplateOfRole(string strNodeID, string strRoleID, string systemid)
        {
            string strSelect = "";                                  //sql语句
            DataTable dtReturn = null;                              //返回的数据集

            //查询条件是否为空
            if (strNodeID + "" == "")
            {
                strNodeID = curNodeIDOfUser;                        //设定当前节点值
            }


            // Keeps templates granted to the role with RightValue above 0 that sit in at least one
            // group whose type row has this systemid. Each matching role link gives one row
            // carrying its RightValue.
            strSelect = "select a.* ,b.RightValue from BAP_QUERY_TEMPLATE as a inner join BAP_Role_Query_Template_R as b on a.TemplateID = b.QueryTemplateID" +
            " where  a.TemplateID in " +
            "(select QueryTemplateID from  BAP_Query_Template_Group_R  where GroupId in (" +
            "  select CodeID from BAP_CT_QUERY_TEMPLATE_TYPE where 1=1 " +
            "  and systemid='" + SqlText(systemid) + "' "+
            " )) " +
            " and b.RoleID = '" + SqlText(strRoleID) + "' and b.RightValue > 0 " +
            " order by a.PIndex";
            dtReturn = DataSource.ExecuteQuery(strSelect);         //得到查询模板分组下的查询模板数据

            return dtReturn;
        }

        /// <summary>
        /// 得到用户自身的所有查询模板信息
        /// </summary>
        /// <param name="strNodeID">节点编号</param>
        /// <param name="strUserID">用户编号</param>
        /// <returns>用户自身的所有查询模板信息</returns>
        public DataTable GetTemplateOfUserSelf(string strNodeID, string strUserID, string systemid)
        {
            string strSelect = "";                                  //sql语句
            DataTable dtReturn = null;                              //返回的数据集

            //查询条件是否为空
            if (strNodeID + "" == "")
            {
                strNodeID = curNodeIDOfUser;                        //设定当前节点值
            }


            // This has the same shape as GetTemplateOfRole but reads the user's own rows in
            // BAP_User_Query_Template_R, so role grants are not included.
            strSelect = "select a.* ,b.RightValue from BAP_QUERY_TEMPLATE as a inner join BAP_User_Query_Template_R as b on a.TemplateID = b.QueryTemplateID" +
            " where  a.TemplateID in " +
            "(select QueryTemplateID from  BAP_Query_Template_Group_R  where GroupId in (" +
            "  select CodeID from BAP_CT_QUERY_TEMPLATE_TYPE where 1=1" +
            " and systemid='" + SqlText(systemid) + "' " +
            " )) " +
            " and b.UserID = '" + SqlText(strUserID) + "' and b.RightValue > 0 " +
            " order by a.PIndex";
            dtReturn = DataSource.ExecuteQuery(strSelect);         //得到查询模板分组下的查询模板数据

            return dtReturn;
        }

        /// <summary>
        /// 得到用户的所有查询模板信息(包括角色的权限和自身权限的并集)
        /// </summary>
        /// <param name="strNodeID">节点编号</param>
        /// <param name="strUserID">用户编号</param>
        /// <returns>用户自身的所有查询模板信息</returns>
        public DataTable GetAllTemplateOfUser(string strNodeID, string strUserID, string systemid)
        {
            string strSelect = "";                                  //sql语句
            string strSelectOuter = "";                             //Outer select语句
            string strSelectInner = "";                             //inner select语句
            string strUnion = "";                                   //Union sql
            DataTable dtReturn = null;                              //返回的数据集

            //查询条件是否为空
            if (strNodeID + "" == "")
            {
                strNodeID = curNodeIDOfUser;                        //设定当前节点值
            }

            // Role grants count only for templates the user has no direct row for, whatever that
            // row's RightValue is, so a direct row with RightValue 0 hides a role grant. Example:
            // a role gives T1=1 and the user row says T1=0, so T1 is in neither part and is not
            // returned.
            strSelectOuter = "select QueryTemplateID,RightValue from BAP_Role_Query_Template_R where RoleID in (select Role_ID from Bap_User_Role where user_id = '" + SqlText(strUserID) + "')" +
                " and QueryTemplateID not in (select QueryTemplateID from BAP_User_Query_Template_R where UserID = '" + SqlText(strUserID) + "') and RightValue > 0";                    //得到用户无权查询模板所属的角色的查询模板
            strSelectInner = "select QueryTemplateID,RightValue from BAP_User_Query_Template_R where UserID = '" + SqlText(strUserID) + "' and RightValue > 0";     //得到用户查询模板访问权限数据
            // union drops only exact duplicate (template, right) pairs. If two roles grant T2 with
            // rights 1 and 2, both rows survive and the template is returned twice.
            strUnion = strSelectOuter + " union " + strSelectInner;                 //合并后的sql语句

            // The comma join on a.TemplateID = b.QueryTemplateID acts as an inner join, so grants
            // whose template is missing from BAP_QUERY_TEMPLATE are dropped. The system filter
            // works as in GetTemplateOfRole.
            strSelect= "select a.* ,b.RightValue from BAP_QUERY_TEMPLATE as a,(" +strUnion +") as b where a.TemplateID = b.QueryTemplateID and " +
            " a.TemplateID in " +
            "(select QueryTemplateID from  BAP_Query_Template_Group_R  where GroupId in (" +
            "  select CodeID from BAP_CT_QUERY_TEMPLATE_TYPE where 1=1  " +
            " and systemid='" + SqlText(systemid) + "' "+
            " )) " +
            " order by a.PIndex";
            dtReturn = DataSource.ExecuteQuery(strSelect);         //得到用户的所有查询模板数据

            return dtReturn;
        }

        /// <summary>
        /// 删除角色下的查询模板访问权限
        /// </summary>
        /// <param name="strRoleID">角色标识</param>
        /// <param name="arrTemplateLst">查询模板列表</param>
        public void DeleteTemplateOfRole(string strRoleID, ref System.Collections.ArrayList arrTemplateLst)
        {
            string strSql = "";                                 //sql语句
            string strTemplateID = "";                          //查询模板标识
            // Statements are collected first and sent together. arrTemplateLst is only read here
            // and never changed.
            System.Collections.ArrayList arr = new System.Collections.ArrayList();

            //循环查询模板列表
            for (int i = 0; i < arrTemplateLst.Count; i++)
            {
                // Each item's ToString() is taken as the template id, so a null item throws
                // NullReferenceException.
                strTemplateID = SqlText(arrTemplateLst[i].ToString());   //得到查询模板标识
                strSql = "Delete from BAP_Role_Query_Template_R where RoleID = '" + SqlText(strRoleID) + "' and QueryTemplateID = '" + strTemplateID + "'";  //sql语句
                arr.Add(strSql);                                //添加到sql语句列表
            }

            //如果sql语句列表不为空，则执行sql语句
            if (arr.Count > 0)
            {
                // When the list is empty, nothing is sent to DataSource.
                DataSource.ExecuteNonQueryLst(ref arr);         //执行sql
            }
        }

        /// <summary>
        /// 删除用户下的查询模板访问权限
        /// </summary>
        /// <param name="strUserID">用户标识</param>
        /// <param name="arrTemplateLst">查询模板列表</param>
        public void DeleteTemplateOfUser(string strUserID, ref System.Collections.ArrayList arrTemplateLst)
        {
            string strSql = "";                             //sql语句
            string strTemplateID = "";                      //查询模板标识
            System.Collections.ArrayList arr = new System.Collections.ArrayList();

            //循环查询模板列表
            for (int i = 0; i < arrTemplateLst.Count; i++)
            {
                strTemplateID = SqlText(arrTemplateLst[i].ToString());   //得到查询模板标识
                // This follows the same pattern as DeleteTemplateOfRole, against the user relation
                // table.
                strSql = "Delete from BAP_User_Query_Template_R where UserID = '" + SqlText(strUserID) + "' and QueryTemplateID = '" + strTemplateID + "'";  //sql语句
                arr.Add(strSql);                                //添加到sql语句列表
            }

            //如果sql语句列表不为空，则执行sql语句
            if (arr.Count > 0)
            {
                DataSource.ExecuteNonQueryLst(ref arr);         //执行sql
            }
        }

        /// <summary>
        /// 保存角色下的查询模板访问权限
        /// </summary>
        /// <param name="strRoleID">角色标识</param>
        /// <param name="arrTemplateLst">查询模板列表</param>
        public void SaveTemplateOfRole(string strRoleID, ref System.Collections.ArrayList arrTemplateLst)
        {
            string strSql = "";                                 //sql语句
            string strO_ID = "";                                //O_ID
            string strTemplateID = "";                          //查询模板标识
            string strTemplateRight = "";                       //查询模板访问权限
            string strTmp = "";                                 //临时变量
            string[] arr1;                                      //临时变量
            // arr collects one upsert statement per item, and nothing runs until the loop has
            // finished.
            System.Collections.ArrayList arr = new System.Collections.ArrayList();

            //循环查询模板列表
            for (int i = 0; i < arrTemplateLst.Count; i++)
            {
                strTmp = arrTemplateLst[i].ToString();          //得到查询模板标识和查询模板访问权限数组
                // Each item is templateId=right, so 'T1=2' gives template T1 with right 2. An item
                // without '=' throws IndexOutOfRangeException, and any text after a second '=' is
                // ignored.
                arr1 = strTmp.Split('=');                       //得到查询模板标识和查询模板访问权限
                strTemplateID = SqlText(arr1[0].ToString());    //得到查询模板标识
                strTemplateRight = SqlText(arr1[1].ToString()); //得到查询模板访问权限

                // A new Rid is made for every item but is used only when the insert branch runs.
                strO_ID = System.Guid.NewGuid().ToString();     //产生O_ID

                // The if exists / update / else insert runs as one batch. It updates the right
                // when the role already has a row for the template and inserts one otherwise, so
                // saving again does not add a second row.
                strSql = "if exists(select * from BAP_Role_Query_Template_R where RoleID = '" + SqlText(strRoleID) + "' and QueryTemplateID = '" + strTemplateID + "') ";        //sql语句
                strSql = strSql + " update BAP_Role_Query_Template_R  set RightValue = '" + strTemplateRight + "' where RoleID = '" + SqlText(strRoleID) + "' and QueryTemplateID = '" + strTemplateID + "'";  //修改语句
                strSql = strSql + " else ";                     //if假条件
                // RightValue is written as quoted text, for example '2'.
                strSql = strSql + " insert into BAP_Role_Query_Template_R  (Rid,RoleID,QueryTemplateID,RightValue)  values ('" + strO_ID + "','" + SqlText(strRoleID) + "','" + strTemplateID + "','" + strTemplateRight + "')";  //插入语句

                arr.Add(strSql);                                //添加到sql语句列表
            }
            //如果sql语句列表不为空，则执行sql语句
            if (arr.Count > 0)
            {
                DataSource.ExecuteNonQueryLst(ref arr);         //执行sql
            }
        }

        /// <summary>
        /// 保存用户下的查询模板访问权限
        /// </summary>
        /// <param name="strUserID">用户标识</param>
        /// <param name="arrTemplateLst">查询模板列表</param>
        public void SaveTemplateOfUser(string strUserID, ref System.Collections.ArrayList arrTemplateLst)
        {
            string strSql = "";                                 //sql语句
            string strO_ID = "";                                //O_ID
            string strTemplateID = "";                          //查询模板标识
            string strTemplateRight = "";                       //查询模板访问权限
            string strTmp = "";                                 //临时变量
            string[] arr1;                                      //临时变量
            System.Collections.ArrayList arr = new System.Collections.ArrayList();

            //循环查询模板列表
            for (int i = 0; i < arrTemplateLst.Count; i++)
            {
                strTmp = arrTemplateLst[i].ToString();          //得到查询模板标识和查询模板访问权限数组
                // This uses the same item format and upsert as SaveTemplateOfRole, against
                // BAP_User_Query_Template_R.
                arr1 = strTmp.Split('=');                       //得到查询模板标识和查询模板访问权限
                strTemplateID = SqlText(arr1[0].ToString());    //得到查询模板标识
                strTemplateRight = SqlText(arr1[1].ToString()); //得到查询模板访问权限

                strO_ID = System.Guid.NewGuid().ToString();     //产生O_ID

                strSql = "if exists(select * from BAP_User_Query_Template_R where UserID = '" + SqlText(strUserID) + "' and QueryTemplateID = '" + strTemplateID + "') ";      //sql语句
                strSql = strSql + " update BAP_User_Query_Template_R  set RightValue = '" + strTemplateRight + "' where UserID = '" + SqlText(strUserID) + "' and QueryTemplateID = '" + strTemplateID + "'";  //修改语句
                strSql = strSql + " else ";                     //if假条件
                strSql = strSql + " insert into BAP_User_Query_Template_R  (Rid,UserID,QueryTemplateID,RightValue)  values ('" + strO_ID + "','" + SqlText(strUserID) + "','" + strTemplateID + "','" + strTemplateRight + "')";  //插入语句

                arr.Add(strSql);                                //添加到sql语句列表
            }

            //如果sql语句列表不为空，则执行sql语句
            if (arr.Count > 0)
            {
                DataSource.ExecuteNonQueryLst(ref arr);         //执行sql
            }
        }

        /// <summary>
        /// 保存用户下的查询模板访问权限
        /// </summary>
        /// <param name="strUserID">用户标识</param>
        /// <param name="arrfunction">有权的查询模板列表</param>
        /// <param name="oldfunction">无权的查询模板列表</param>
        public void SaveTemplateOfUser(string strUserID, ref System.Collections.ArrayList arrfunction, ref System.Collections.ArrayList oldfunction)
        {
            string strSql = "";                                 //sql语句
            string strO_ID = "";                                //O_ID
            System.Collections.ArrayList arr = new System.Collections.ArrayList();
            // Every id in arrfunction is upserted with RightValue 1.
            for (int i = 0; i < arrfunction.Count; i++)
            {
                strO_ID = System.Guid.NewGuid().ToString();     //产生O_ID

                strSql = "if exists(select * from BAP_User_Query_Template_R where UserID = '" + SqlText(strUserID) + "' and QueryTemplateID = '" + SqlText(arrfunction[i].ToString()) + "') ";      //sql语句
                // The right is written here as the number 1, not the quoted text the two-argument
                // overload uses.
                strSql = strSql + " update BAP_User_Query_Template_R  set RightValue = 1 where UserID = '" + SqlText(strUserID) + "' and QueryTemplateID = '" + SqlText(arrfunction[i].ToString()) + "'";  //修改语句
                strSql = strSql + " else ";                     //if假条件
                strSql = strSql + " insert into BAP_User_Query_Template_R  (Rid,UserID,QueryTemplateID,RightValue)  values ('" + strO_ID + "','" + SqlText(strUserID) + "','" + SqlText(arrfunction[i].ToString()) + "',1)";  //插入语句

                arr.Add(strSql);                                //添加到sql语句列表
            }
            // Ids in oldfunction get RightValue 0 instead of being deleted, and a direct row with
            // 0 stops GetAllTemplateOfUser from using role grants for that template. An id present
            // in both lists has its 0 statement added after its 1 statement.
            for (int i = 0; i < oldfunction.Count; i++)
            {
                strO_ID = System.Guid.NewGuid().ToString();     //产生O_ID

                strSql = "if exists(select * from BAP_User_Query_Template_R where UserID = '" + SqlText(strUserID) + "' and QueryTemplateID = '" + SqlText(oldfunction[i].ToString()) + "') ";      //sql语句
                strSql = strSql + " update BAP_User_Query_Template_R  set RightValue = 0 where UserID = '" + SqlText(strUserID) + "' and QueryTemplateID = '" + SqlText(oldfunction[i].ToString()) + "'";  //修改语句
                strSql = strSql + " else ";                     //if假条件
                strSql = strSql + " insert into BAP_User_Query_Template_R  (Rid,UserID,QueryTemplateID,RightValue)  values ('" + strO_ID + "','" + SqlText(strUserID) + "','" + SqlText(oldfunction[i].ToString()) + "',0)";  //插入语句

                arr.Add(strSql);                                //添加到sql语句列表
            }

            //如果sql语句列表不为空，则执行sql语句
            if (arr.Count > 0)
            {
                // The statements from both lists go out in one call, grants first and removals
                // after.
                DataSource.ExecuteNonQueryLst(ref arr);         //执行sql
            }
        }
    }
}
