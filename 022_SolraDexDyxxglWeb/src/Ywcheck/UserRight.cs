/*
 * Builds SQL text that limits people, units, field definitions and query, display, statistics and
 * input templates to what the current session's user may see. The user, node and system ids come
 * from the ASP.NET session. Most methods return a SELECT string for the caller to nest as a
 * subquery, JOIN or IN list. When no user is known, they return a "where 1<>1" query with the same
 * column, which yields no rows. The methods build on one another: GetInfsetRight nests
 * GetFieldsRight, which nests GetFieldSysIDRight. GetPersonRight and GetUnitRight choose a branch
 * from node constants read from the database and embed GetJB01Right or GetJB03Right. GetJB02Right
 * embeds GetUnitRight.
 */
using System;
using System.Data;
using System.Web;

namespace SolraDex.Dyxxgl.Web.Ywcheck
{
	/// <summary>
	/// UserRight 的摘要说明。
	/// </summary>
	public class UserRight
    {
        #region 词语汇总
        /// <summary>
        /// 当前用户ID
        /// </summary>
        private static string userid
        {
            // string.Concat turns a missing session entry (null) into "", so an empty string is
            // the "no current user" signal that every right-building method tests before it builds
            // a real query.
            get
            {
                return string.Concat(HttpContext.Current.Session["USER_ID"]);
            }
        }
        /// <summary>
        /// Follows the same null-to-empty rule as userid. The node id is embedded as a quoted
        /// literal in nearly every query and is also the starting node for GetNodeChildren in the
        /// unit-type branches.
        /// </summary>
        private static string nodeid
        {
            get
            {
                return string.Concat(HttpContext.Current.Session["NODE_ID"]);
            }
        }
        /// <summary>
        /// Holds the system id that filters field definitions, template groups and statistics
        /// functions. The template and input methods compare it with "1020" to pick which systemid
        /// literal they embed.
        /// </summary>
        private static string sysid
        {
            get
            {
                return string.Concat(HttpContext.Current.Session["SYSTEM_ID"]);
            }
        }
        #endregion

        /// <summary>
        /// Every member is static and reads from the session, so an instance carries no state.
        /// </summary>
        public UserRight()
		{
		}

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSql(string value)
        {
            // Doubles each single quote so the value can sit inside a '...' SQL literal, and maps
            // null to "". For example, O'Neil becomes O''Neil. Only GetNodeChildren's nodeid
            // argument and the A00 argument of GetInputTempRight(string) pass through it.
            return value == null ? "" : value.Replace("'", "''");
        }

        #region 获取当前用户权限 取得是否具有该词类的权限

        /// <summary>
        /// 获取当前用户是否有职务类的权限
        /// </summary>
        public static string GetNodeHaveJb01()
        {
            // Takes the lowest-PORDER cvalue of one node constant for the current node.
            // GetPersonRight and GetUnitRight compare the result with "1", so any other value,
            // including "" when no row exists, counts as not having the right.
            string sql = "select top 1 cvalue from S_NODE_CONSTANT_R where nodeconstantid='{9128AF02-96E5-4DCE-866A-58EB4E5455B2}'" +//  类型参数id
                " and nodeid='" + nodeid + "' ORDER BY PORDER";

            // ExecuteScalar yields the first column of the first row. string.Concat renders both a
            // null result and DBNull as "", so callers only ever see a string.
            string str = string.Concat(SolraDex.Dyxxgl.Data.DataSource.ExecuteScalar(sql));
            return str;

        }
        /// <summary>
        /// 获取当前用户是否有技术职务类的权限
        /// </summary>
        public static string GetNodeHaveJb03()
        {
            // isnull maps a NULL cvalue to "0", but a node with no row for this constant still
            // produces "" after string.Concat.
            string sql = "select top 1 isnull(cvalue,'0') from S_NODE_CONSTANT_R where nodeconstantid='{64D08F36-AE27-448D-8CC2-643BB2C1E15E}'" +//  类型参数id
                " and nodeid='" + nodeid + "' ORDER BY PORDER";

            string str = string.Concat(SolraDex.Dyxxgl.Data.DataSource.ExecuteScalar(sql));
            return str;

        }
        /// <summary>
        /// 获取当前用户所在单位身份
        /// </summary>
        public static string GetNodeNodetype()
        {
            // The returned code chooses the branch in GetPersonRight and GetUnitRight. "1" and "2"
            // have dedicated branches, and every other value, including "", falls through to the
            // per-user rules.
            string sql = "select top 1 cvalue from s_node_constant_r where nodeconstantid='C3836BAE-55AC-4C74-B03C-9BEFFEF394C4'" +
                " and nodeid='" + nodeid + "' order by porder";

            string str = string.Concat(SolraDex.Dyxxgl.Data.DataSource.ExecuteScalar(sql));
            return str;

        }
      
        #endregion

        #region 取得人员集字段的权限
        /// <summary>
        /// 得到人员集表名
        /// </summary>
        public static string GetInfsetRight()
        {
            // The fallback keeps the tblcod column name, so a caller that selects or joins on
            // tblcod still parses and simply gets no rows.
            string strSql = "select   s_fieldsdefine.tblcod from s_fieldsdefine where 1<>1";
            // Yields each table code that owns at least one permitted field. The join key
            // s_infset_temp.sfdid relies on GetFieldsRight aliasing its column as sfdid.
            if (userid != "")
                strSql = "select distinct s_fieldsdefine.tblcod from s_fieldsdefine  inner join (" + GetFieldsRight() + ") s_infset_temp on s_fieldsdefine.id = s_infset_temp.sfdid  ";
            return strSql;
        }

        /// <summary>
        /// 得到人员字段的权限--对应的数据源的id
        /// </summary>
        public static string GetFieldSysIDRight()
        {
            // The fallback is used only when userid is empty. Callers with the same check then
            // also use their own fallbacks, so it never gets joined.
            string sql = "select s_fielddefine_sysid.id from s_fielddefine_sysid where 1<>1";

            // The first SELECT takes field ids granted through any of the user's roles (RightValue
            // '1 ') within the current system, minus ids the user was personally set to '0' on.
            // UNION then adds personal '1' grants in the same system and removes duplicates. A
            // personal '0' therefore overrides a role grant, and a personal '1' adds a field even
            // if no role grants it.
            if (userid != "")
                sql = "select s_fielddefine_sysid.id as id from s_fielddefine_sysid " +                //  当前用户具有的页面权限指标
                " inner join ( " +
                " select bap_role_fieldsdefine_r.fieldid from bap_role_fieldsdefine_r " +
                " inner join bap_user_role on bap_role_fieldsdefine_r.roleid=Bap_User_Role.Role_ID" +
                " and Bap_User_Role.User_ID='" + userid + "' and bap_role_fieldsdefine_r.RightValue='1 ' ) r1" +
                " on s_fielddefine_sysid.id= r1.fieldid  and s_fielddefine_sysid.systemid='" + sysid + "' " +
                " where  s_fielddefine_sysid.id not in " +
                "(select fieldid from bap_user_fieldsdefine_r where  userid='" + userid + "' and rightvalue ='0') " +

//     个人非职务权限
                " union " +
                " select s_fielddefine_sysid.id from s_fielddefine_sysid " +
                " inner join bap_user_fieldsdefine_r "+
                " on s_fielddefine_sysid.id= bap_user_fieldsdefine_r.fieldid and bap_user_fieldsdefine_r.userid = '" + userid + "' and bap_user_fieldsdefine_r.rightvalue='1'   " +
                "  and   s_fielddefine_sysid.systemid='" + sysid + "'" ;

            // Returns only the SQL text. Nothing is executed here.
            return sql;
        }

        /// <summary>
        /// 得到人员字段的权限--对应 人员字段指标管理  中的主键
        /// </summary>
        public static string GetFieldsRight()
        {
            // The fallback column is named id and not sfdid. GetInfsetRight never joins it,
            // because both methods fall back together when userid is empty.
            string strSql = "select s_fieldsdefine.id from s_fieldsdefine where 1<>1";
            // Maps each permitted per-system field id to its S_FieldDefineID. DISTINCT collapses
            // several system rows that share one field definition.
            if (userid != "")
                strSql = "select distinct s_fielddefine_sysid.S_FieldDefineID as sfdid from s_fielddefine_sysid  inner join ( " + GetFieldSysIDRight() + " )  s_fieldsysid_R on s_fielddefine_sysid.id = s_fieldsysid_R.id ";
            return strSql;

        }
        #endregion
        #region 取得模板权限

        /// <summary>
        /// 取查询模板权限模板id
        /// </summary>
        public static string GetTemplateRight()
        {
            // Shapes an empty TemplateID list for a session without a user.
            string str = "select TemplateID from BAP_Query_template where 1<>1";
            // Both branches are identical except for the systemid literal in the group filter:
            // '1011' when sysid is "1020", otherwise sysid itself. The NOT IN and both inner joins
            // apply only to the first SELECT. A template with a personal RightValue '1' therefore
            // comes back through the UNION even when no role grants it and it sits in no group of
            // this system.
            if (userid != "")
                if (sysid == "1020")
                    str
 = "select distinct BAP_Query_template.TemplateID from BAP_Query_template  " +
//角色模块权限  当前用户通过角色表得到的所有可查询模版
 " inner join(  select bap_role_Query_template_R.QueryTemplateID from bap_role_Query_template_R  " +
 " inner join bap_user_role on bap_role_Query_template_R.RoleID=Bap_User_Role.Role_ID " +
 " and Bap_User_Role.User_ID='" + userid + "' ) r on BAP_Query_template.TemplateID = r.QueryTemplateID  " +

//模版分组权限
 " inner join(  select bap_query_template_group_r.QueryTemplateID from bap_query_template_group_r  " +
 " inner join BAP_CT_QUERY_TEMPLATE_TYPE on bap_query_template_group_r.groupid=BAP_CT_QUERY_TEMPLATE_TYPE.codeid " +
 "  and BAP_CT_QUERY_TEMPLATE_TYPE.systemid='1011' ) s on BAP_Query_template.TemplateID = s.QueryTemplateID  " +

//个人表权限  全部可用的 -- 个人分配的非查询权限中不为0的。
 " where  BAP_Query_template.TemplateID not in(  select bap_user_Query_template_R.QueryTemplateID " +
 " from bap_user_Query_template_R  where RightValue='0' and userid='" + userid + "' )  " +
 //个人表权限 全部可用的 个人分配的非查询权限中的查询权限
 " union  select BAP_Query_template.TemplateID from BAP_Query_template" +
 " inner join bap_user_Query_template_R  on BAP_Query_template.TemplateID=bap_user_Query_template_R.QueryTemplateID " +
 " where bap_user_Query_template_R.RightValue='1' and bap_user_Query_template_R.userid='" + userid + "' ";
                else
                    str
 = "select distinct BAP_Query_template.TemplateID from BAP_Query_template  " +
//角色模块权限  当前用户通过角色表得到的所有可查询模版
 " inner join(  select bap_role_Query_template_R.QueryTemplateID from bap_role_Query_template_R  " +
 " inner join bap_user_role on bap_role_Query_template_R.RoleID=Bap_User_Role.Role_ID " +
 " and Bap_User_Role.User_ID='" + userid + "' ) r on BAP_Query_template.TemplateID = r.QueryTemplateID  " +

//模版分组权限
 " inner join(  select bap_query_template_group_r.QueryTemplateID from bap_query_template_group_r  " +
 " inner join BAP_CT_QUERY_TEMPLATE_TYPE on bap_query_template_group_r.groupid=BAP_CT_QUERY_TEMPLATE_TYPE.codeid " +
 "  and BAP_CT_QUERY_TEMPLATE_TYPE.systemid='" + sysid + "' ) s on BAP_Query_template.TemplateID = s.QueryTemplateID  " +

//个人表权限  全部可用的 -- 个人分配的非查询权限中不为0的。
 " where  BAP_Query_template.TemplateID not in(  select bap_user_Query_template_R.QueryTemplateID " +
 " from bap_user_Query_template_R  where RightValue='0' and userid='" + userid + "' )  " +
 //个人表权限 全部可用的 个人分配的非查询权限中的查询权限
 " union  select BAP_Query_template.TemplateID from BAP_Query_template" +
 " inner join bap_user_Query_template_R  on BAP_Query_template.TemplateID=bap_user_Query_template_R.QueryTemplateID " +
 " where bap_user_Query_template_R.RightValue='1' and bap_user_Query_template_R.userid='" + userid + "' ";



            // Leaves the fallback in place when userid is empty.
            return str;
        }

        /// <summary>
        /// 取显示模板权限模板id
        /// </summary>
        public static string GetDisplayTemplateRight()
        {
            // Shapes an empty DisplayTemplateID list for a session without a user.
            string str = "select DisplayTemplateID from BAP_Query_Display_template where 1<>1";

            // Mirrors GetTemplateRight for display templates, including the "1020" to '1011'
            // systemid switch. The first SELECT has no DISTINCT, but the UNION still removes
            // duplicate ids from the whole result.
            if (userid != "")
                if (sysid == "1020")
                    str
 = " select BAP_Query_Display_template.DisplayTemplateID from BAP_Query_Display_template " +
//角色模块权限  当前用户通过角色表得到的所有可查询模版
 " inner join( select bap_role_Query_Display_template_R.DisplayTemplateID from bap_role_Query_Display_template_R " +
 " inner join bap_user_role on bap_role_Query_Display_template_R.RoleID=Bap_User_Role.Role_ID " +
 " and Bap_User_Role.User_ID='" + userid + "') r on BAP_Query_Display_template.DisplayTemplateID = r.DisplayTemplateID " +



//模版分组权限
 " inner join(select BAP_Query_Display_template_group_r.DisplayTemplateID from BAP_Query_Display_template_group_r " +
 " inner join BAP_CT_QUERY_TEMPLATE_TYPE on BAP_Query_Display_template_group_r.groupid=BAP_CT_QUERY_TEMPLATE_TYPE.codeid " +
 " and BAP_CT_QUERY_TEMPLATE_TYPE.systemid='1011') s on BAP_Query_Display_template.DisplayTemplateID = s.DisplayTemplateID " +
 " where BAP_Query_Display_template.DisplayTemplateID not in(select bap_user_Query_Display_template_R.DisplayTemplateID" +
 " from bap_user_Query_Display_template_R  where RightValue='0' and userid='" + userid + "') " +
 " union select BAP_Query_Display_template.DisplayTemplateID from BAP_Query_Display_template" +
 " inner join bap_user_Query_Display_template_R  on BAP_Query_Display_template.DisplayTemplateID=bap_user_Query_Display_template_R.DisplayTemplateID " +
 " where bap_user_Query_Display_template_R.RightValue='1'  and bap_user_Query_Display_template_R.userid='" + userid + "' ";
                else
                    str
 = " select BAP_Query_Display_template.DisplayTemplateID from BAP_Query_Display_template " +
//角色模块权限  当前用户通过角色表得到的所有可查询模版
 " inner join( select bap_role_Query_Display_template_R.DisplayTemplateID from bap_role_Query_Display_template_R " +
 " inner join bap_user_role on bap_role_Query_Display_template_R.RoleID=Bap_User_Role.Role_ID " +
 " and Bap_User_Role.User_ID='" + userid + "') r on BAP_Query_Display_template.DisplayTemplateID = r.DisplayTemplateID " +



//模版分组权限
 " inner join(select BAP_Query_Display_template_group_r.DisplayTemplateID from BAP_Query_Display_template_group_r " +
 " inner join BAP_CT_QUERY_TEMPLATE_TYPE on BAP_Query_Display_template_group_r.groupid=BAP_CT_QUERY_TEMPLATE_TYPE.codeid " +
 " and BAP_CT_QUERY_TEMPLATE_TYPE.systemid='" + sysid + "') s on BAP_Query_Display_template.DisplayTemplateID = s.DisplayTemplateID " +
 " where BAP_Query_Display_template.DisplayTemplateID not in(select bap_user_Query_Display_template_R.DisplayTemplateID" +
 " from bap_user_Query_Display_template_R  where RightValue='0' and userid='" + userid + "') " +
 " union select BAP_Query_Display_template.DisplayTemplateID from BAP_Query_Display_template" +
 " inner join bap_user_Query_Display_template_R  on BAP_Query_Display_template.DisplayTemplateID=bap_user_Query_Display_template_R.DisplayTemplateID " +
 " where bap_user_Query_Display_template_R.RightValue='1'  and bap_user_Query_Display_template_R.userid='" + userid + "' ";
            // Returns the display-template id query text without running it.
            return str;
        }

        /// <summary>
        /// 取统计模板权限模板id
        /// </summary>
        public static string GetFunRight()
        {
            // Shapes an empty FntID list for a session without a user.
            string str = "select FntID from s_Qry_Function where 1<>1";
            // Unlike the template methods, role rows must carry rightvalue '1'. The system filter
            // uses s_Qry_Function_SystemID_R with sysid directly, with no "1020" substitution. As
            // in the other template queries, personal '0' rows remove functions from the role
            // part, and personal '1' rows are added back by the UNION without the system filter.
            if (userid != "")
                str
 = "select s_Qry_Function.FntID from s_Qry_Function " +
//角色模块权限  当前用户通过角色表得到的所有可查询模版
 " inner join(  select bap_role_Qry_Function_R.FntID from bap_role_Qry_Function_R  " +
 " inner join bap_user_role on bap_role_Qry_Function_R.roleid=Bap_User_Role.Role_ID " +
 " and Bap_User_Role.User_ID='" + userid + "'  and bap_role_Qry_Function_R.rightvalue='1' ) r on s_Qry_Function.FntID=r.FntID  " +

 //系統模块权限  当前系統以及的所有可查询模版
 " inner join(  select s_Qry_Function_SystemID_R.FntID from s_Qry_Function_SystemID_R " +
 "  where SystemID='" + sysid + "' ) s on s_Qry_Function.FntID=s.FntID  " +

//个人模板权限 （查询权限中不为0的  --  全部可用的）
 " where s_Qry_Function.FntID not in(  select FntID from bap_User_Qry_Function_R " +
 " where RightValue='0' and userid='" + userid + "' )" +


 //个人模板权限 查询权限
 "union   select s_Qry_Function.FntID from s_Qry_Function" +
 " inner join bap_user_Qry_Function_R  on s_Qry_Function.FntID=bap_user_Qry_Function_R.FntID " +
 " where bap_user_Qry_Function_R.RightValue='1' and bap_user_Qry_Function_R.userid='" + userid + "' ";
            // Returns the statistics-function id query text without running it.
            return str;
        }
        #endregion
        #region  得到人员

        /// <summary>
        /// 获得有权限人员 包括全部的历次编制
        /// </summary>
        /// <returns></returns>
        public static string GetPersonRight_All()
        {
            // Starts from an empty a00 set, which is what remains when no user is in the session.
            string Sql = "select a00 from a01_JB01_r where 1<>1";
            // Replaces the empty set with the current person scope. GetPersonRight runs three
            // scalar queries every time it is called.
            if (userid != "")
            {
                Sql = GetPersonRight();
            }
            //查询历次编制
            string Sql2 = "select distinct a00 as a00 from A01_JB01_HuaZhuan_R inner join ("
                + GetJB01Right() + ") tbl_jb01 on  A01_JB01_HuaZhuan_R.dmcod = tbl_jb01.dmcod "
                + " and A01_JB01_HuaZhuan_R.status = 1 where dbo.DateFmt4(A01_JB01_HuaZhuan_R.endtime) >= dbo.DateFmt4(getdate()) ";
            // The second SELECT adds people from A01_JB01_HuaZhuan_R whose code is in
            // GetJB01Right, whose status is 1 and whose end time is not before today, with both
            // dates compared after passing through dbo.DateFmt4. It is appended even without a
            // user. In that case GetJB01Right returns its empty query and the join adds nobody.
            // UNION removes people found by both parts.
            return (Sql + " union " + Sql2);

        }
        /// <summary>
        /// 得到人员管理权限id 存词语分类的表
        /// </summary>
        /// <returns></returns>
        public static string GetPersonRight()
        {
            // Returned unchanged only in the fallthrough branch when userid is empty.
            string Sql = "select a00 from a01_JB01_r where 1<>1";

            // All three node constants are fetched up front on every call, although the type "1"
            // and "2" branches never look at haveJb01 or haveJb03.
            string haveJb01 = GetNodeHaveJb01();//获取管理范围下的职务类权限 1 有 IA0295 0 无 IA0295
            string haveJb03 = GetNodeHaveJb03();
            string nodetype = GetNodeNodetype();


            // Type "1" ignores userid and node entirely and returns every person whose bjxa0198 is
            // '1' or '3'.
            if (nodetype == "1")
            {
                Sql = "select distinct A00 from a01  where (a01.bjxa0198='1' or a01.bjxa0198='3') ";
                return Sql;
                //如果综合管理员则查询所有
            }
            else if (nodetype == "2")
            {
                //如果单位，则找出该单位下所有部门，并显示所有部门下人员
                string nodeiid = GetNodeChildren(nodeid, true);
                // Turns the comma list into a quoted IN list. For example, A,B,C becomes
                // 'A','B','C'.
                nodeiid = "'" + nodeiid.Replace(",", "','") + "'";
                // Includes people linked through a01_node_r to the current node or any descendant,
                // with the same bjxa0198 filter as type "1".
                Sql = "select distinct a01.A00 from a01  inner join a01_node_r ar on ar.a00=a01.a00 "
                    + " where ar.nodeid in (" + nodeiid + ") and (a01.bjxa0198='1' or a01.bjxa0198='3') ";
                return Sql;
            }
            else
            {
                // Every other node type needs a session user. Without one, the method returns the
                // empty query from the start.
                if (userid != "")
                {
                    //如果有职务权限(词语分类）  同时有技术职务权限
                    if (haveJb01 == "1")
                    {
                        // With both rights, a person must be linked to the node and also hold a
                        // JB01 code and a JB03 code that the user is granted on this node. The
                        // inner joins intersect the three sets.
                        if (haveJb03 == "1")
                        {

                            Sql = "select distinct a01.a00 from a01  " +
                                //找所属部门
                                " inner join A01_Node_r on A01.A00 = A01_node_r.A00 " +
                                " and A01_Node_r.nodeid ='" + nodeid + "'" +
                                //找有词语权限的人
                                " inner join (select a01_JB01_r.a00 from a01_JB01_r" +
                                " inner join   (" + GetJB01Right() + ") JB01_Right on A01_JB01_R.Dmcod=JB01_Right.Dmcod " +
                                " and A01_JB01_R.nodeid ='" + nodeid + "' ) A01_JB01_Right on A01.A00=A01_JB01_Right.a00 " +
                                " and (a01.bjxa0198='1' or a01.bjxa0198='3') " +
                                //找有技术职务权限的人
                                "  inner join (" +
                                " select a01_jb03_r.A00 from a01_jb03_r " +
                                " inner join (" + GetJB03Right() + ") JB03_Right on A01_JB03_R.dmcod = JB03_right.dmcod " +
                                " and A01_JB03_R.nodeid ='" + nodeid + "' ) A01_JB03_Right " +
                                //最后联合对象查询集、
                                " on A01.a00= A01_JB03_Right.a00  ";
                        }
                        else
                        {
                            // Only the JB01 right is set, so the JB03 condition is dropped and
                            // membership in the node and a granted JB01 code suffice.
                            Sql = "select distinct a01.a00 from a01  " +
                                //找所属部门
                                " inner join A01_Node_r on A01.A00 = A01_node_r.A00 " +
                                " and A01_Node_r.nodeid ='" + nodeid + "'" +
                                //找有词语权限的人
                                " inner join (select a01_JB01_r.a00 from a01_JB01_r" +
                                " inner join   (" + GetJB01Right() + ") JB01_Right on A01_JB01_R.Dmcod=JB01_Right.Dmcod " +
                                " and A01_JB01_R.nodeid ='" + nodeid + "' ) A01_JB01_Right on A01.A00=A01_JB01_Right.a00 " +
                                " and (a01.bjxa0198='1' or a01.bjxa0198='3')";
                        }
                    }
                    else //没有职务权限
                    {
                        //有技术职务权限
                        if (haveJb03 == "1")
                        {
                            // Only the JB03 right is set. Any haveJb01 value other than "1",
                            // including "" when the constant is missing, lands in this else
                            // branch.
                            Sql = "select distinct a01.a00 from a01  " +
                                //找所属部门
                                " inner join a01_node_r on  a01_node_r.a00 = a01.a00 " +
                                " and (a01.bjxa0198='1' or a01.bjxa0198='3') " +
                                " and  a01_node_r.nodeid ='" + nodeid + "' " +
                                //找有技术职务权限的人
                                " inner join ( select a01_jb03_r.A00 from a01_jb03_r " +
                                " inner join (" + GetJB03Right() + ") JB03_Right on A01_JB03_R.dmcod = JB03_right.dmcod " +
                                " and A01_JB03_R.nodeid ='" + nodeid + "' ) A01_JB03_Right " +
                                //最后联合对象查询集、
                                " on A01.a00= A01_JB03_Right.a00 ";
                        }
                        else //没有职务 也无技术职务权限
                        {
                            //找所属部门
                            Sql = "select distinct a01_node_r.a00 from a01_node_r inner join a01 on "
                                + " a01_node_r.a00 = a01.a00 "
                                + " and (a01.bjxa0198='1' or a01.bjxa0198='3') "
                                + " and  a01_node_r.nodeid ='" + nodeid + "' ";
                        }
                    }

                }
                // In the last branch, with neither right, everyone linked to the node who passes
                // the bjxa0198 filter is returned.
                return Sql;
            }


        }

        #endregion

        #region 得到机构
        /// <summary>
        /// 得到有权限机构
        /// </summary>
        /// <returns>SQL语句</returns>
        public static string GetUnitRight()
        {
            // Returned unchanged when there is no user, or when haveJb01 is neither "1" nor "0".
            string Sql = "select B00 from B01_JB01_r where 1<>1";

            // Only the JB01 constant is read here. JB03 plays no part in unit scope.
            string haveJb01 = GetNodeHaveJb01();
            // 1有   IA0295    0 无是该词语

            string nodetype = GetNodeNodetype();//身份     1 综合管理员 2 单位  3 部门

            // Type "1" returns every unit whose BJXB0199 is '1', regardless of user or node.
            if (nodetype == "1")
            {
                // Uses the same flag filter as every other branch of this method.
                Sql = "select distinct B00 from B01 where b01.BJXB0199='1' ";
                return Sql;
                //如果综合管理员则查询所有
            }
            else if (nodetype == "2")
            {
                //如果单位，则找出该单位下所有部门
                string nodeiid = GetNodeChildren(nodeid, true);
                // Builds a quoted IN list in the same way as GetPersonRight, for example 'A','B'.
                nodeiid = "'" + nodeiid.Replace(",", "','") + "'";
                // Includes units linked through b01_node_r to the current node or any of its
                // descendants.
                Sql = "select distinct b01.B00 from B01  inner join b01_node_r br on br.b00=b01.b00 "
                    + " where br.nodeid in (" + nodeiid + ") and b01.BJXB0199='1' ";
                // Returns the descendant-node unit query without checking userid.
                return Sql;
            }
            else
            {
                // For other node types, a session user is required.
                if (userid != "")
                {
                    // With "1", a unit must hold a JB01 code granted to the user on this node and
                    // also be linked to the node. With "0", node membership alone suffices. A ""
                    // value, when no constant row exists, matches neither test and leaves the
                    // empty query in place.
                    if (haveJb01 == "1")
                    {
                        //只有词语的权限 查询匹配该词语的机构
                        Sql = "select distinct B01_JB01_r.B00 from B01_JB01_r " +
                            " inner join  (" + GetJB01Right() + ") JB01_Right " +
                            " on B01_JB01_R.Dmcod=JB01_Right.Dmcod " +
                            " and B01_JB01_R.nodeid ='" + nodeid + "' " +
                            " inner join b01 on b01.b00=B01_JB01_r.b00 and b01.BJXB0199='1' " +
                            " inner join b01_node_r on b01.b00=b01_node_r.b00" +
                            " and b01_node_r.nodeid='" + nodeid + "' ";
                    }
                    else if (haveJb01 == "0")
                    {
                        //没有词语的权限 查询归属该部门的机构
                        Sql = "select distinct b01_node_r.b00 from b01_node_r inner join b01 " +
                            " on b01.b00=b01_node_r.b00 and b01.BJXB0199='1'" +
                            " where b01_node_r.nodeid='" + nodeid + "'";
                    }
                }
                // GetJB02Right nests this text, so a change to its B00 column name affects that
                // join.
                return Sql;
            }
        }
        #endregion
       
        /// <summary>
        /// 取节点下的子节点
        /// </summary>
        /// <param name="nodeid"></param>
        /// <param name="isIncludeParent"></param>
        /// <returns></returns>
        public static string GetNodeChildren(string nodeid, bool isIncludeParent)
        {
            // The result always starts with the node itself, so a node without children returns
            // just its own id.
            string children = nodeid;
            //查询该节点下所有子节点。
            string sql = "select * from Z_Node_ZENVEREX_R where parentid = '" + EscapeSql(nodeid) + "'";
            // Fetches the direct children. The method then recurses into each one, so every level
            // below the node costs further queries.
            System.Data.DataTable dt = SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery(sql);
            // A node with no rows here ends the recursion and keeps only itself in the list.
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow row = dt.Rows[i];
                    // The recursive call passes true, so each returned subtree begins with the
                    // child's own id and is never empty for a non-empty id.
                    string rtn = GetNodeChildren(row["NodeID"].ToString(), true);
                    // Appends subtrees depth-first. For root A with child B, which has child D,
                    // and second child C, the result is A,B,D,C.
                    children = rtn != "" ? children + "," + rtn : children;
                }


            }
            // The trailing comma lets the Replace below strip the root even when it is the only
            // entry. For example, "A" becomes "A," and then "".
            string rtn2 = children + ",";
            // With isIncludeParent false, "A,B,C" becomes "A,B,C,", then "B,C," after removing
            // "A,", then "B,C" after TrimEnd. Both callers in this class pass true.
            children = isIncludeParent ? children : rtn2.Replace(nodeid + ",", "").TrimEnd(',');
            return children;
        }

        #region 其他权限

        /// <summary>
        /// 获取词语和节点的组合JB01查询权限语句
        /// </summary>
        /// <returns>JB01词语</returns>
        public static string GetJB01Right()
        {
            //没有权限返回0 只做语句准备

            string Sql = " select JB01.Dmcod from JB01 where 1<>1";

            // The role-granted codes are limited to JB01 rows and role rows of the current node,
            // minus codes with a personal RightValue '0'. That exclusion matches on userid only,
            // not on node. The UNION adds codes with a personal '1' on this node.
            if (userid != "")
                Sql = " select JB01.Dmcod from JB01 "
                    + " inner join ( select Bap_Role_JB01_R.Dmcod from Bap_Role_JB01_R "
                    + " inner join Bap_User_Role on Bap_Role_JB01_R.RoleID=Bap_User_Role.Role_ID "
                    + " and Bap_User_Role.User_ID='" + userid + "' "
                    + " and Bap_Role_JB01_R.NodeID='" + nodeid + "' ) JB01_User_right "
                    + " on JB01.Dmcod=JB01_User_right.Dmcod "
                    + " where JB01.NodeID='" + nodeid + "' "

                    //表示职务类不包括的
                    + " and JB01.Dmcod not in(select Dmcod from Bap_User_JB01_R where RightValue='0' and userid='" + userid + "' ) "

                    //表示职务类包括的个性化按钮
                    + " union select JB01.Dmcod from JB01 " +
                    " inner join Bap_User_JB01_R on JB01.Dmcod=Bap_User_JB01_R.Dmcod and JB01.NodeID='" + nodeid + "' " +
                    " and Bap_User_JB01_R.NodeID='" + nodeid + "' and Bap_User_JB01_R.RightValue='1' " +
                    " and Bap_User_JB01_R.userid='" + userid + "' ";
            // Without a user, this is the empty Dmcod query, which makes GetPersonRight_All and
            // the JB01 joins return nothing.
            return Sql;
        }
        /// <summary>
        /// 取得词语dmcod值
        /// </summary>
        /// <returns>SQL语句</returns>
        public static string GetJB01Dmcod()
        {
            // Unlike the other methods, this returns a ready-made quoted value list and not SQL.
            // It stays "" when there is no user or no permitted code.
            string resultSql = "";//没有权限且不是系统管理员时
            string strvalue = "";
            // Without a session user, no query runs and the method returns "".
            if (userid != "")
            {
                //取得词语权限
                resultSql = " select  isnull(JB01.Dmcod,'') from JB01 "
                    + " inner join ( select Bap_Role_JB01_R.Dmcod from Bap_Role_JB01_R "
                    + " inner join Bap_User_Role on Bap_Role_JB01_R.RoleID=Bap_User_Role.Role_ID "
                    + " and Bap_User_Role.User_ID='" + userid + "' "
                    + " and Bap_Role_JB01_R.NodeID='" + nodeid + "' ) JB01_User_right "
                    + " on JB01.Dmcod=JB01_User_right.Dmcod "
                    + " where JB01.NodeID='" + nodeid + "' "

                    + " and JB01.Dmcod not in(select Dmcod from Bap_User_JB01_R where RightValue='0' and userid='"
                    + userid + "' ) "


                    + " union "
                    + " select JB01.Dmcod from JB01 "
                    + " inner join Bap_User_JB01_R on JB01.Dmcod=Bap_User_JB01_R.Dmcod "
                    + " and JB01.NodeID='" + nodeid + "' and Bap_User_JB01_R.NodeID='" + nodeid + "' "
                    + " and Bap_User_JB01_R.RightValue='1' and Bap_User_JB01_R.userid='" + userid + "' ";

                // Runs the same role-minus-exclusions plus personal-grants query as GetJB01Right
                // and reads the first column of each row.
                System.Data.DataTable dt = SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery(resultSql);
                if (dt.Rows.Count > 0)
                {
                    foreach (System.Data.DataRow row in dt.Rows)
                    {
                        string strval = row[0].ToString();
                        // The first value is taken as is, and later values are joined with ','
                        // between quotes.
                        if (strvalue == "")
                        {
                            strvalue = strval;
                        }
                        else
                        {
                            // Produces X','Y for the rows X and Y. The outer quotes are added
                            // after the loop.
                            strvalue = strvalue + "'" + "," + "'" + strval;
                        }
                    }
                }
                if (strvalue != "")
                {
                    // Wraps the list so that X','Y becomes 'X','Y', ready for an IN (...) clause.
                    // An empty result is not wrapped.
                    strvalue = "'" + strvalue + "'";
                }
            }
            // Returns the quoted code list, or "" when nothing was found.
            return strvalue;
        }

        /// <summary>
        /// 获取词语和节点的组合JB02查询权限语句
        /// </summary>
        /// <returns>JB02词语</returns>
        public static string GetJB02Right()
        {
            // Shapes an empty Dmcod list for a session without a user.
            string Sql = "select Dmcod from b01_jb02_r where 1<>1";
            // JB02 codes come from the units that GetUnitRight permits, limited to rows of the
            // current node. Building this text runs GetUnitRight's node-constant queries.
            if (userid != "")
                Sql = "select b01_jb02_r.Dmcod from b01_jb02_r " +
                    " inner join (" + GetUnitRight() + ") JB02_Right on b01_jb02_r.b00=JB02_Right.b00 " +
                    " where b01_jb02_r.NodeID='" + nodeid + "'";
            // Returns the JB02 code query text.
            return Sql;
        }

        /// <summary>
        /// 获取词语和节点的组合JB03查询权限语句
        /// </summary>
        /// <returns>JB03技术职务词语</returns>
        public static string GetJB03Right()
        {
            // Shapes an empty JB03 Dmcod list for a session without a user.
            string Sql = " select JB03.Dmcod from JB03 where 1<>1";

            // Has the same shape as GetJB01Right, except that the personal '0' exclusion is also
            // limited to the current node.
            if (userid != "")
                Sql = " select JB03.Dmcod from JB03 " +
                    " inner join ( select Bap_Role_JB03_R.Dmcod from Bap_Role_JB03_R " +
                    " inner join Bap_User_Role on Bap_Role_JB03_R.RoleID=Bap_User_Role.Role_ID " +
                    " and Bap_User_Role.User_ID='" + userid + "' " +
                    " and Bap_Role_JB03_R.NodeID='" + nodeid + "' ) JB03_Role_Right " +
                    " on JB03.Dmcod=JB03_Role_Right.Dmcod " +
                    " where JB03.NodeID='" + nodeid + "' and JB03.Dmcod not in" +
                    "(select Dmcod from Bap_User_JB03_R where RightValue='0' and userid='" + userid + "' and nodeid ='" + nodeid + "' ) " +
                    " union select JB03.Dmcod from JB03 " +
                    " inner join Bap_User_JB03_R on JB03.Dmcod=Bap_User_JB03_R.Dmcod " +
                    " and JB03.NodeID='" + nodeid + "' and Bap_User_JB03_R.NodeID='" + nodeid + "' and Bap_User_JB03_R.UserID ='" + userid + "' " +
                    " and  Bap_User_JB03_R.RightValue='1' ";
            // GetPersonRight nests this text as the JB03_Right subquery.
            return Sql;
        }


        /// <summary>
        /// 获取录入界面权限语句
        /// </summary>
        /// <returns>录入界面权限语句</returns>
        public static string GetInputTempRight()
        {
            // Shapes an empty InputTemplateID list for a session without a user.
            string Sql = "select s_Input_Template.InputTemplateID from s_Input_Template where 1<>1";

            // Here the personal grants (RightValue<>0) are unioned inside subquery R, so they
            // still have to pass the group filter G. This differs from GetTemplateRight, where
            // personal grants bypass the group filter. RightValue is compared numerically here.
            // Group G uses '1011' when sysid is "1020", otherwise sysid.
            if (userid != "")
                if (sysid == "1020")
                    Sql = " select s_Input_Template.InputTemplateID from s_Input_Template " +
                        " inner join ( select InputTemplateID from BAP_Role_Input_Template_R " +

                        " where  BAP_Role_Input_Template_R.RoleID in (select Role_ID from BAP_User_Role where [User_ID]='" + userid + "') " +
                        " and  BAP_Role_Input_Template_R.InputTemplateID not in (select InputTemplateID from BAP_User_Input_Template_R " +
                        " where [UserID]='" + userid + "' and RightValue=0) " +

                        " union " +

                        " select InputTemplateID from BAP_User_Input_Template_R " +
                        " where [UserID]='" + userid + "' and RightValue<>0 " +

                        " ) R on R.InputTemplateID=s_Input_Template.InputTemplateID " +

                        " inner join ( select InputTemplateID from s_Input_Template_Group_R " +
                        " where GroupID in (select GroupID from s_Input_Template_Group where [SystemID]='1011') " +
                        " ) G on G.InputTemplateID=s_Input_Template.InputTemplateID ";
                else
                    Sql = " select s_Input_Template.InputTemplateID from s_Input_Template " +
                        " inner join ( select InputTemplateID from BAP_Role_Input_Template_R " +

                        " where  BAP_Role_Input_Template_R.RoleID in (select Role_ID from BAP_User_Role where [User_ID]='" + userid + "') " +
                        " and  BAP_Role_Input_Template_R.InputTemplateID not in (select InputTemplateID from BAP_User_Input_Template_R " +
                        " where [UserID]='" + userid + "' and RightValue=0) " +

                        " union " +

                        " select InputTemplateID from BAP_User_Input_Template_R " +
                        " where [UserID]='" + userid + "' and RightValue<>0 " +

                        " ) R on R.InputTemplateID=s_Input_Template.InputTemplateID " +

                        " inner join ( select InputTemplateID from s_Input_Template_Group_R " +
                        " where GroupID in (select GroupID from s_Input_Template_Group where [SystemID]='" + sysid + "') " +
                        " ) G on G.InputTemplateID=s_Input_Template.InputTemplateID ";
            // Returns the input-template query text.
            return Sql;
        }

        /// <summary>
        /// 获取录入界面权限语句
        /// </summary>
        /// <returns>录入界面权限语句</returns>
        public static string GetInputTempRight(string A00)
        {
            // Returned when there is no session user.
            string Sql = "select  s_Input_Template.InputTemplateID from s_Input_Template where 1<>1";
            string Sql2 = "";
            if (userid != "")
            {
                // Finds the input templates linked to any JB03 code that person A00 holds at the
                // current node. The query is executed only to see whether it returns any rows.
                Sql2 = "select distinct s_Input_Temlate_JB03_R.InputTemplateID from s_Input_Temlate_JB03_R " +
                    "   inner join a01_jb03_r " +
                      " on s_Input_Temlate_JB03_R.dmcod = a01_jb03_r.dmcod and a01_jb03_r.A00='" + EscapeSql(A00) + "' and " +
                    "   s_Input_Temlate_JB03_R.NodeID='" + nodeid + "' ";
                //有职务权限
                if (SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery(Sql2).Rows.Count > 0)
                {
                    // When such templates exist, the result is the intersection of the user's role
                    // templates, the person's JB03-linked templates and the templates in a group
                    // of the current system. No "1020" substitution happens here, and personal
                    // user overrides are not applied in this overload.
                    Sql = " select distinct s_Input_Template.InputTemplateID from s_Input_Template " +
                        " inner join ( select distinct InputTemplateID from BAP_Role_Input_Template_R " +
                        " inner join BAP_User_Role on  BAP_Role_Input_Template_R.RoleID = BAP_User_Role.Role_ID " +
                        " and BAP_User_Role.User_ID='" + userid + "' " +
                        " )  Role_InputTemplate_Right on  s_Input_Template.InputTemplateID =Role_InputTemplate_Right.InputTemplateID " +

                        " inner join (select distinct s_Input_Temlate_JB03_R.InputTemplateID from s_Input_Temlate_JB03_R " +
                        "   inner join a01_jb03_r " +
                      " on s_Input_Temlate_JB03_R.dmcod = a01_jb03_r.dmcod and a01_jb03_r.A00='" + EscapeSql(A00) + "' and " +
                        "   s_Input_Temlate_JB03_R.NodeID='" + nodeid + "' ) A01_Jb03_InputTemplate " +
                        " on  A01_Jb03_InputTemplate.InputTemplateID =  s_Input_Template.InputTemplateID" +

                        " inner join ( select distinct InputTemplateID from s_Input_Template_Group_R " +
                        " inner join s_Input_Template_Group on  s_Input_Template_Group.groupid = s_Input_Template_Group_R.groupid " +
                        " and s_Input_Template_Group.SystemID='" + sysid + "' " +
                        " ) Group_InputTemplate on Group_InputTemplate.InputTemplateID=s_Input_Template.InputTemplateID ";
                }
                else //没有职务权限
                {
                    // Without JB03-linked templates, every input template granted through the
                    // user's roles is returned, with no group or system filter.
                    Sql = " select distinct s_Input_Template.InputTemplateID from s_Input_Template " +
                        " inner join ( select distinct InputTemplateID from BAP_Role_Input_Template_R " +
                        " inner join BAP_User_Role on  BAP_Role_Input_Template_R.RoleID = BAP_User_Role.Role_ID " +
                        " and BAP_User_Role.User_ID='" + userid + "' " +
                        " )  Role_InputTemplate_Right on  s_Input_Template.InputTemplateID =Role_InputTemplate_Right.InputTemplateID ";
                }
            }
            // Returns the query text chosen above.
            return Sql;
        }
        /// <summary>
        /// 获取节点id
        /// </summary>
        /// <returns></returns>
        public static string GetNodeId()
        {
            // Returns the session node id, or "" when the session has none.
            return nodeid;
        }

        /// <summary>
        /// 获取用户名
        /// </summary>
        /// <returns></returns>
        public static string GetUserId()
        {
            // Returns the session user id, or "" when the session has none.
            return userid;
        }       
        /// <summary>
        /// 获取系统类型id
        /// </summary>
        /// <returns></returns>
        public static string GetSysID()
        {
            // Returns the session system id, or "" when the session has none.
            return sysid;
        }
        /// <summary>
        /// 查询模板权绒类型
        /// </summary>
        /// <returns></returns>
        public static string GetTemplateTypeRight()
        {
            // Shapes an empty codeid list for a session without a user.
            string str = "select codeid from BAP_CT_QUERY_TEMPLATE_TYPE where 1<>1";
            // Lists the template types (groups) that hold at least one template the user may use.
            // The nested set repeats GetTemplateRight's second branch and always uses sysid, with
            // no '1011' substitution. The outer type table is not filtered by systemid, so a type
            // is listed whenever it contains a template returned by the personal-grant part of the
            // UNION.
            if (userid != "")
                str
 = "select distinct BAP_CT_QUERY_TEMPLATE_TYPE.codeid from BAP_CT_QUERY_TEMPLATE_TYPE " +

 //模板和分组的联合表
 "  inner join  BAP_Query_Template_Group_R " +
 " on BAP_Query_Template_Group_R.groupid=BAP_CT_QUERY_TEMPLATE_TYPE.codeid " +

//联合所有权限得到的模板
" inner join (select distinct BAP_Query_template.TemplateID from BAP_Query_template  " +
//角色模块权限  当前用户通过角色表得到的所有可查询模版
 " inner join(  select bap_role_Query_template_R.QueryTemplateID from bap_role_Query_template_R  " +
 " inner join bap_user_role on bap_role_Query_template_R.RoleID=Bap_User_Role.Role_ID " +
 " and Bap_User_Role.User_ID='" + userid + "' ) r on BAP_Query_template.TemplateID = r.QueryTemplateID  " +

//模版分组权限
 " inner join(  select bap_query_template_group_r.QueryTemplateID from bap_query_template_group_r  " +
 " inner join BAP_CT_QUERY_TEMPLATE_TYPE on bap_query_template_group_r.groupid=BAP_CT_QUERY_TEMPLATE_TYPE.codeid " +
 "  and BAP_CT_QUERY_TEMPLATE_TYPE.systemid='" + sysid + "' ) s on BAP_Query_template.TemplateID = s.QueryTemplateID  " +

//个人表权限  全部可用的 -- 个人分配的非查询权限中不为0的。
 " where  BAP_Query_template.TemplateID not in(  select bap_user_Query_template_R.QueryTemplateID " +
 " from bap_user_Query_template_R  where RightValue='0' and userid='" + userid + "' )  " +
 //个人表权限 全部可用的 个人分配的非查询权限中的查询权限
 " union  select BAP_Query_template.TemplateID from BAP_Query_template" +
 " inner join bap_user_Query_template_R  on BAP_Query_template.TemplateID=bap_user_Query_template_R.QueryTemplateID " +
 " where bap_user_Query_template_R.RightValue='1' and bap_user_Query_template_R.userid='" + userid + "') as rightTemplate" +
 " on rightTemplate.TemplateID=BAP_Query_Template_Group_R.QueryTemplateid ";

            // Returns the template-type query text.
            return str;
        }

        #endregion

        /// <summary>
        /// 字符串加密
        /// </summary>
        public static string encryptString(string str)
        {
            // Converts the text to bytes with Encoding.Default, Base64-encodes them and replaces
            // "+" with "%2B" so it is not read as a space in a URL query. "/" and "=" are left as
            // they are. For the ASCII text >>>, the Base64 form is Pj4+ and the result is Pj4%2B.
            return Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(str)).Replace("+", "%2B");
        }
    }
}
