/*
 * Builds SQL text that lists what the current user may reach: table names, field IDs, query,
 * display and input templates, functions, people (A00), units (B00) and JB01, JB02 and JB03 codes.
 * Most builders follow one pattern. With no userid they return a "where 1<>1" query that has the
 * right column but no rows. Otherwise they take items granted through the user's roles, drop items
 * the user has a RightValue '0' row for, and union in items the user has a RightValue '1' row for.
 * Builders nest: GetInfsetRight wraps GetFieldsRight, which wraps GetFieldSysIDRight, and the
 * person and unit builders read node constants before embedding GetJB01Right or GetJB03Right. A
 * few methods run queries through DataSource; the others only return text.
 */
using System;
using System.Data;

namespace SolraDex.SystemRight.GBXXGL
{
    /// <summary>
    /// Every builder reads the inherited userid, nodeid and sysid, so the SQL returned depends on
    /// their values at the moment of the call, not at construction.
    /// </summary>
    internal class UserRightBJ : GBUserRight
    {

        public UserRightBJ()
            : base()
        {
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' literal; for example
        /// O'Neil becomes O''Neil. Appending "" first turns a null into an empty string, so a null
        /// id becomes '' in the SQL rather than throwing.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return (value + "").Replace("'", "''");
        }

        /// <summary>
        /// 地区
        /// </summary>
        public override string Area
        {
            get
            {
                // Fixed area name for this subclass; nothing is looked up.
                return "北京";
            }
        }

        /// <summary>
        /// 获取当前节点是否有基本项1维度
        /// </summary>
        /// <returns></returns>
        public override string GetNodeHaveJb01()
        {
            // Takes the first S_NODE_CONSTANT_R row, in PORDER order, for this node and the fixed
            // constant ID; isnull maps a NULL cvalue to '0'. GetPersonRight and GetUnitRight only
            // test the result against "1" and "0".
            string strSql = "select top 1 isnull(cvalue,'0') from S_NODE_CONSTANT_R where nodeconstantid='{9128AF02-96E5-4DCE-866A-58EB4E5455B2}' and nodeid='" + EscapeSql(nodeid) + "' ORDER BY PORDER";
            // Appending "" turns a null scalar into "". When no row matches, callers can therefore
            // get "" instead of "0", and GetUnitRight treats those two values differently.
            string nodehavejb01 = DataSource.ExecuteScalar(strSql) + "";
            return nodehavejb01;
        }

        /// <summary>
        /// 获取当前节点是否有基本项3维度
        /// </summary>
        /// <returns></returns>
        public override string GetNodeHaveJb03()
        {
            // Same lookup as GetNodeHaveJb01 with a different constant ID. Its "1"/other result
            // decides whether GetPersonRight filters people by granted JB03 codes.
            string strSql = "select top 1 isnull(cvalue,'0') from S_NODE_CONSTANT_R where nodeconstantid='{64D08F36-AE27-448D-8CC2-643BB2C1E15E}' and nodeid='" + EscapeSql(nodeid) + "' ORDER BY PORDER";
            string nodehavejb03 = DataSource.ExecuteScalar(strSql) + "";
            return nodehavejb03;
        }

        /// <summary>
        /// 获取当前节点的类型
        /// </summary>
        /// <returns></returns>
        public override string GetNodeNodetype()
        {
            // Unlike the two flag lookups there is no isnull here, so a NULL cvalue or a missing
            // row both come back as "". The person and unit builders branch only on "1" and "2",
            // and any other value falls through to the user-based branch.
            string strSql = "select top 1 cvalue from s_node_constant_r where nodeconstantid='C3836BAE-55AC-4C74-B03C-9BEFFEF394C4' and nodeid='" + EscapeSql(nodeid) + "' order by porder";
            string strnodetype = DataSource.ExecuteScalar(strSql) + "";
            return strnodetype;
        }


        /// <summary>
        /// 求当前数据源授权的表名
        /// </summary>
        public override string GetInfsetRight()
        {
            // The fallback keeps the tblcod column so callers can still embed or join it, but it
            // returns no rows.
            string strSql = @"select   s_fieldsdefine.tblcod from s_fieldsdefine where 1<>1";
            if (userid != "")
            {
                // Distinct table codes of the field definitions whose id appears in
                // GetFieldsRight's sfdid column. Several granted fields can share a table, which
                // is why distinct is needed.
                strSql = "select distinct s_fieldsdefine.tblcod from s_fieldsdefine  inner join (" + GetFieldsRight() + ") s_infset_temp on s_fieldsdefine.id = s_infset_temp.sfdid  ";
            }
            return strSql;

        }

        /// <summary>
        /// 求当前数据源授权的ID
        /// </summary>
        /// <returns></returns>
        public override string GetFieldSysIDRight()
        {
            // Fallback with the id column and no rows, used when there is no user.
            string strSql = @"select s_fielddefine_sysid.id from s_fielddefine_sysid where 1<>1";
            if (userid != "")
            {
                // The first part keeps field IDs of this sysid that the user's roles grant, minus
                // IDs the user has a rightvalue '0' row for. The second part unions in IDs of this
                // sysid that the user has a rightvalue '1' row for. SQL Server ignores trailing
                // spaces when it compares strings with =, so '1 ' matches '1'. Union also removes
                // duplicates, so a field granted both ways appears once.
                strSql = "select s_fielddefine_sysid.id as id from s_fielddefine_sysid  inner join (  select bap_role_fieldsdefine_r.fieldid from bap_role_fieldsdefine_r  " +
                    "inner join bap_user_role on bap_role_fieldsdefine_r.roleid=Bap_User_Role.Role_ID and Bap_User_Role.User_ID='" + EscapeSql(userid) + "' and bap_role_fieldsdefine_r.RightValue='1 ' ) r1 on s_fielddefine_sysid.id= r1.fieldid" +
                     "  and s_fielddefine_sysid.systemid='" + EscapeSql(sysid) + "' where  s_fielddefine_sysid.id not in (select fieldid from bap_user_fieldsdefine_r where  userid='" + EscapeSql(userid) + "' " +
                     "and rightvalue ='0')  union  select s_fielddefine_sysid.id from s_fielddefine_sysid  inner join bap_user_fieldsdefine_r  on s_fielddefine_sysid.id= " +
                     "bap_user_fieldsdefine_r.fieldid and bap_user_fieldsdefine_r.userid = '" + EscapeSql(userid) + "' and bap_user_fieldsdefine_r.rightvalue='1'   and   s_fielddefine_sysid.systemid='" + EscapeSql(sysid) + "'";
            }
            return strSql;

        }

        /// <summary>
        ///  求当前数据源授权的ID
        /// </summary>
        /// <returns></returns>
        public override string GetFieldsRight()
        {
            // This fallback's column is named id, not sfdid. GetInfsetRight only embeds this
            // method after its own userid check passes, so there it meets the sfdid branch.
            string strSql = @"select s_fieldsdefine.id from s_fieldsdefine where 1<>1";
            if (userid != "")
            {
                // Maps the granted per-system field IDs back to their S_FieldDefineID, renamed
                // sfdid for GetInfsetRight's join. Distinct collapses several system rows that
                // point to one definition.
                strSql = "select distinct s_fielddefine_sysid.S_FieldDefineID as sfdid from s_fielddefine_sysid  inner join ( "
                    + GetFieldSysIDRight() + " )  s_fieldsysid_R on s_fielddefine_sysid.id = s_fieldsysid_R.id ";
            }
            return strSql;

        }


        /// <summary>
        /// 得到Template权限ID
        /// </summary>
        /// <returns></returns>
        public override string GetTemplateRight()
        {
            // Fallback with the TemplateID column and no rows.
            string strtemplateSql = "select TemplateID from BAP_Query_template where 1<>1";
            if (userid != "")
            {
                // The two branches differ in one literal only. For sysid "1020" the template-group
                // filter uses system '1011'; for any other sysid it uses sysid itself.
                if (sysid == "1020")
                {
                    // Keeps templates that one of the user's roles grants and that belong to a
                    // group of the chosen system, minus templates the user has a RightValue '0'
                    // row for. The union then adds every template the user has a RightValue '1'
                    // row for. That second part has no group or system filter.
                    strtemplateSql = @"select distinct BAP_Query_template.TemplateID from BAP_Query_template  inner join(  select bap_role_Query_template_R.QueryTemplateID from bap_role_Query_template_R  " +
                         "inner join bap_user_role on bap_role_Query_template_R.RoleID=Bap_User_Role.Role_ID and Bap_User_Role.User_ID='" + EscapeSql(userid) + "' ) r on BAP_Query_template.TemplateID = r.QueryTemplateID " +
                         " inner join(  select bap_query_template_group_r.QueryTemplateID from bap_query_template_group_r  inner join BAP_CT_QUERY_TEMPLATE_TYPE on bap_query_template_group_r.groupid=BAP_CT_QUERY_TEMPLATE_TYPE.codeid" +
                         "  and BAP_CT_QUERY_TEMPLATE_TYPE.systemid='1011' ) s on BAP_Query_template.TemplateID = s.QueryTemplateID  where  BAP_Query_template.TemplateID not in(  select bap_user_Query_template_R.QueryTemplateID from bap_user_Query_template_R " +
                         "  where RightValue='0' and userid='" + EscapeSql(userid) + "' )  union  select BAP_Query_template.TemplateID from BAP_Query_template inner join bap_user_Query_template_R " +
                         " on BAP_Query_template.TemplateID=bap_user_Query_template_R.QueryTemplateID  where bap_user_Query_template_R.RightValue='1' and bap_user_Query_template_R.userid='"
                        + EscapeSql(userid) + "' ";
                }
                else
                {
                    // Same query as the "1020" branch, with EscapeSql(sysid) in place of '1011' in
                    // the group filter.
                    strtemplateSql = @"select distinct BAP_Query_template.TemplateID from BAP_Query_template  inner join(  select bap_role_Query_template_R.QueryTemplateID from bap_role_Query_template_R  " +
                        "inner join bap_user_role on bap_role_Query_template_R.RoleID=Bap_User_Role.Role_ID and Bap_User_Role.User_ID='" + EscapeSql(userid) + "' ) r on BAP_Query_template.TemplateID = r.QueryTemplateID " +
                        " inner join(  select bap_query_template_group_r.QueryTemplateID from bap_query_template_group_r  inner join BAP_CT_QUERY_TEMPLATE_TYPE on bap_query_template_group_r.groupid=BAP_CT_QUERY_TEMPLATE_TYPE.codeid" +
                        "  and BAP_CT_QUERY_TEMPLATE_TYPE.systemid='" + EscapeSql(sysid) + "' ) s on BAP_Query_template.TemplateID = s.QueryTemplateID  where  BAP_Query_template.TemplateID not in(  select bap_user_Query_template_R.QueryTemplateID from bap_user_Query_template_R " +
                        "  where RightValue='0' and userid='" + EscapeSql(userid) + "' )  union  select BAP_Query_template.TemplateID from BAP_Query_template inner join bap_user_Query_template_R " +
                        " on BAP_Query_template.TemplateID=bap_user_Query_template_R.QueryTemplateID  where bap_user_Query_template_R.RightValue='1' and bap_user_Query_template_R.userid='"
                        + EscapeSql(userid) + "' ";
                }

            }
            return strtemplateSql;
        }

        /// <summary>
        /// 得到显示模板权限ID
        /// </summary>
        /// <returns></returns>
        public override string GetDisplayTemplateRight()
        {
            // Fallback with the DisplayTemplateID column and no rows.
            string strsql = "select DisplayTemplateID from BAP_Query_Display_template where 1<>1";

            if (userid != "")
            {
                // As in GetTemplateRight, sysid "1020" selects display-template groups of system
                // '1011', and other values use sysid.
                if (sysid == "1020")
                {
                    // The structure matches GetTemplateRight: role grant, system-group membership,
                    // exclusion of user '0' rows, and union with user '1' rows. The first select
                    // has no distinct, but union removes duplicate rows from the combined result.
                    strsql = "select BAP_Query_Display_template.DisplayTemplateID from BAP_Query_Display_template "
                        + " inner join( select bap_role_Query_Display_template_R.DisplayTemplateID from bap_role_Query_Display_template_R "
                        + " inner join bap_user_role on bap_role_Query_Display_template_R.RoleID=Bap_User_Role.Role_ID "
                        + " and Bap_User_Role.User_ID='" + EscapeSql(userid) + "') r on BAP_Query_Display_template.DisplayTemplateID = r.DisplayTemplateID "
                        + " inner join(select BAP_Query_Display_template_group_r.DisplayTemplateID from BAP_Query_Display_template_group_r "
                        + " inner join BAP_CT_QUERY_TEMPLATE_TYPE on BAP_Query_Display_template_group_r.groupid=BAP_CT_QUERY_TEMPLATE_TYPE.codeid "
                        + " and BAP_CT_QUERY_TEMPLATE_TYPE.systemid='1011') s on BAP_Query_Display_template.DisplayTemplateID = s.DisplayTemplateID "
                        + " where BAP_Query_Display_template.DisplayTemplateID not in(select bap_user_Query_Display_template_R.DisplayTemplateID "
                        + " from bap_user_Query_Display_template_R  where RightValue='0' and userid='" + EscapeSql(userid) + "') "
                        + " union select BAP_Query_Display_template.DisplayTemplateID from BAP_Query_Display_template "
                        + " inner join bap_user_Query_Display_template_R  on BAP_Query_Display_template.DisplayTemplateID=bap_user_Query_Display_template_R.DisplayTemplateID "
                        + " where bap_user_Query_Display_template_R.RightValue='1'  and bap_user_Query_Display_template_R.userid='" +
                        EscapeSql(userid) + "' ";
                }
                else
                {
                    // Identical to the branch above except that the group filter uses sysid.
                    strsql = "select BAP_Query_Display_template.DisplayTemplateID from BAP_Query_Display_template "
                        + " inner join( select bap_role_Query_Display_template_R.DisplayTemplateID from bap_role_Query_Display_template_R "
                        + " inner join bap_user_role on bap_role_Query_Display_template_R.RoleID=Bap_User_Role.Role_ID "
                        + " and Bap_User_Role.User_ID='" + EscapeSql(userid) + "') r on BAP_Query_Display_template.DisplayTemplateID = r.DisplayTemplateID "
                        + " inner join(select BAP_Query_Display_template_group_r.DisplayTemplateID from BAP_Query_Display_template_group_r "
                        + " inner join BAP_CT_QUERY_TEMPLATE_TYPE on BAP_Query_Display_template_group_r.groupid=BAP_CT_QUERY_TEMPLATE_TYPE.codeid "
                        + " and BAP_CT_QUERY_TEMPLATE_TYPE.systemid='" + EscapeSql(sysid) + "') s on BAP_Query_Display_template.DisplayTemplateID = s.DisplayTemplateID "
                        + " where BAP_Query_Display_template.DisplayTemplateID not in(select bap_user_Query_Display_template_R.DisplayTemplateID "
                        + " from bap_user_Query_Display_template_R  where RightValue='0' and userid='" + EscapeSql(userid) + "') "
                        + " union select BAP_Query_Display_template.DisplayTemplateID from BAP_Query_Display_template "
                        + " inner join bap_user_Query_Display_template_R  on BAP_Query_Display_template.DisplayTemplateID=bap_user_Query_Display_template_R.DisplayTemplateID "
                        + " where bap_user_Query_Display_template_R.RightValue='1'  and bap_user_Query_Display_template_R.userid='" +
                        EscapeSql(userid) + "' ";
                }

            }
            return strsql;
        }

        /// <summary>
        /// 得到功能权限ID
        /// </summary>
        /// <returns></returns>
        public override string GetFunRight()
        {
            // Fallback with the FntID column and no rows.
            string strsql = "select FntID from s_Qry_Function where 1<>1";
            if (userid != "")
            {
                // Unlike the template builders, role rows only count here when their rightvalue is
                // '1'. The system filter comes from s_Qry_Function_SystemID_R. The union part adds
                // functions the user holds a RightValue '1' row for, with no system filter.
                strsql = "select s_Qry_Function.FntID from s_Qry_Function  inner join( "
                    + " select bap_role_Qry_Function_R.FntID from bap_role_Qry_Function_R "
                    + " inner join bap_user_role on bap_role_Qry_Function_R.roleid=Bap_User_Role.Role_ID and Bap_User_Role.User_ID='" + EscapeSql(userid) + "' "
                    + " and bap_role_Qry_Function_R.rightvalue='1' ) r on s_Qry_Function.FntID=r.FntID "
                    + " inner join( "
                    + " select s_Qry_Function_SystemID_R.FntID from s_Qry_Function_SystemID_R "
                    + " where SystemID='" + EscapeSql(sysid) + "' ) s on s_Qry_Function.FntID=s.FntID "
                    + " where s_Qry_Function.FntID not in( "
                    + " select FntID from bap_User_Qry_Function_R where RightValue='0' and userid='" + EscapeSql(userid) + "' )"
                    + "union   "
                    + "select s_Qry_Function.FntID from s_Qry_Function inner join bap_user_Qry_Function_R "
                    +" on s_Qry_Function.FntID=bap_user_Qry_Function_R.FntID "
                    + " where bap_user_Qry_Function_R.RightValue='1' and bap_user_Qry_Function_R.userid='" + EscapeSql(userid) + "' ";
            }
            return strsql;
        }

        /// <summary>
        /// 得到包括修改的人的权限
        /// </summary>
        /// <returns></returns>
        public override string GetPersonRight_All()
        {
            // With no user the person part is the empty fallback, but the second half below is
            // still unioned in.
            string strSql = "select a00 from a01_JB01_r where 1<>1";
            if (userid != "")
            {
                // GetPersonRight runs up to three node-constant lookups against the database, so
                // building this text queries the database.
                strSql = GetPersonRight();
            }

            // Adds people from A01_JB01_HuaZhuan_R whose dmcod is among the user's granted JB01
            // codes, whose status is 1 and whose endtime is not before today. Both dates pass
            // through dbo.DateFmt4 before they are compared. With an empty userid, GetJB01Right
            // yields no codes, so this half adds nobody.
            string strWithHzSql = "select distinct a00 as a00 from A01_JB01_HuaZhuan_R "
                                + "inner join (" + GetJB01Right() + ") tbl_jb01 on "
                                + " A01_JB01_HuaZhuan_R.dmcod = tbl_jb01.dmcod " + " and A01_JB01_HuaZhuan_R.status = 1 where dbo.DateFmt4(A01_JB01_HuaZhuan_R.endtime) >= dbo.DateFmt4(getdate()) ";

            // Union merges the two sets and removes people who appear in both.
            return strSql + " union " + strWithHzSql;
        }

        /// <summary>
        /// 得到权限
        /// </summary>
        /// <returns></returns>
        public override string GetPersonRight()
        {
            
            // Fallback with the a00 column and no rows. It is returned when the node type is
            // neither "1" nor "2" and there is no user.
            string strSql = "select a00 from a01_JB01_r where 1<>1";
            // All three constants are read before branching, so each call costs three scalar
            // queries even when a branch uses none of them.
            string nodeJB01 = GetNodeHaveJb01();
            string nodeJB03 = GetNodeHaveJb03();
            string nodetype = GetNodeNodetype();
            // Node type "1" ignores nodeid and node membership. It covers all of a01 whose
            // bjxa0198 is '1' or '3', optionally narrowed by JB03 codes.
            if (nodetype == "1")
            {
                if (nodeJB03 == "1")
                {
                    string GetJB03Right1 = GetJB03Right();
                    // Keeps people who have a granted JB03 code at this node whose integer value
                    // is below 50. With an empty userid GetJB03Right is empty, so this returns
                    // nobody.
                    strSql = "select distinct a01.a00 from a01 " +
                             "inner join a01_jb03_r on a01.a00=a01_jb03_r.a00 " +
                             " inner join (" + GetJB03Right1 + ") UserJb03Right on a01_jb03_r.dmcod=UserJb03Right.dmcod " +
                             "and  CAST(UserJb03Right.dmcod as int)<50  where (a01.bjxa0198='1' or a01.bjxa0198='3') ";
                }
                else
                {
                    // Without the JB03 flag, node type "1" returns every a01 row with bjxa0198 '1'
                    // or '3'. No user check applies, so this holds even with an empty userid.
                    strSql = "select distinct A00 from a01  where (a01.bjxa0198='1' or a01.bjxa0198='3') ";
                }
                return strSql;
            }
            else if (nodetype == "2")
            {
                // Node type "2" covers people linked to this node or to any node below it. No user
                // or JB filtering applies.
                string strNodeID = GetNodeChildren(nodeid, true);
                // Turns the comma list into an IN list, for example N1,N2,N3 becomes
                // 'N1','N2','N3'. Quotes are doubled before commas are replaced, so node IDs must
                // not contain commas or they would be split.
                strNodeID = "'" + EscapeSql(strNodeID).Replace(",", "','") + "'";
                strSql = "select distinct a01.A00 from a01 " +
                         " inner join a01_node_r ar on ar.a00=a01.a00 where ar.nodeid in (" + strNodeID + ") and (a01.bjxa0198='1' or a01.bjxa0198='3') ";
                return strSql;
            }
            else if (userid != "")
            {
                // Every user-based shape below requires membership of this node in A01_Node_r and
                // bjxa0198 '1' or '3'. The two flags decide which granted-code joins are added.
                if (nodeJB01 == "1")
                {
                    if (nodeJB03 == "1")
                    {
                        // With both flags set, a person must hold a granted JB01 code and also a
                        // granted JB03 code, each recorded against this same node.
                        strSql = "select distinct a01.a00 from a01 "
                                  + " inner join A01_Node_r on A01.A00 = A01_node_r.A00 and A01_Node_r.nodeid ='" + EscapeSql(nodeid) + "' "
                                  + " inner join (select a01_JB01_r.a00 from a01_JB01_r inner join "
                                  + " (" + GetJB01Right() + ") JB01_Right on A01_JB01_R.Dmcod=JB01_Right.Dmcod "
                                  + " and A01_JB01_R.nodeid ='" + EscapeSql(nodeid) + "' ) A01_JB01_Right on A01.A00=A01_JB01_Right.a00 and (a01.bjxa0198='1' or a01.bjxa0198='3') "
                                  + " inner join ( select a01_jb03_r.A00 from  "
                                  + " a01_jb03_r  "
                                  + " inner join (" + GetJB03Right() + ") JB03_Right on "
                                  + " A01_JB03_R.dmcod = JB03_right.dmcod and A01_JB03_R.nodeid ='" + EscapeSql(nodeid) + "' ) A01_JB03_Right " +
                                  " on A01.a00= A01_JB03_Right.a00  ";
                    }
                    else
                    {
                        // JB01 flag only: node members who hold at least one JB01 code at this
                        // node that GetJB01Right grants to the user.
                        strSql = "select distinct a01.a00 from a01 " +
                              " inner join A01_Node_r on A01.A00 = A01_node_r.A00 and A01_Node_r.nodeid ='" + EscapeSql(nodeid) + "' " +
                              " inner join (select a01_JB01_r.a00 from a01_JB01_r inner join " +
                              " (" + GetJB01Right() + ") JB01_Right on A01_JB01_R.Dmcod=JB01_Right.Dmcod " +
                              " and A01_JB01_R.nodeid ='" + EscapeSql(nodeid) + "' ) A01_JB01_Right on A01.A00=A01_JB01_Right.a00 and (a01.bjxa0198='1' or a01.bjxa0198='3')";
                    }
                }
                else
                {
                    if (nodeJB03 == "1")
                    {
                        // JB03 flag only: node members who hold at least one granted JB03 code
                        // recorded against this node.
                        strSql = "select distinct a01.a00 from a01 " +
                                  " inner join a01_node_r on  a01_node_r.a00 = a01.a00 and (a01.bjxa0198='1' or a01.bjxa0198='3') " +
                                  " and  a01_node_r.nodeid ='" + EscapeSql(nodeid) + "' " +
                                  " inner join ( select a01_jb03_r.A00 from  a01_jb03_r  inner join ( "
                                  + GetJB03Right() + ") JB03_Right on "
                                  + " A01_JB03_R.dmcod = JB03_right.dmcod and A01_JB03_R.nodeid ='" + EscapeSql(nodeid) + "' ) A01_JB03_Right " +
                                  " on A01.a00= A01_JB03_Right.a00 ";
                    }
                    else
                    {
                        // With neither flag, every qualifying member of the node is returned and
                        // no code grants are checked.
                        strSql = "select distinct a01_node_r.a00 from a01_node_r inner join a01 on "
                              + " a01_node_r.a00 = a01.a00 and (a01.bjxa0198='1' or a01.bjxa0198='3') "
                              + " and  a01_node_r.nodeid ='" + EscapeSql(nodeid) + "' ";
                    }
                }


            }

            return strSql;
        }

        /// <summary>
        /// 单位权限
        /// </summary>
        /// <returns></returns>
        public override string GetUnitRight()
        {
            // Fallback with the B00 column and no rows. It is kept when no branch below replaces
            // it.
            string strSql = "select B00 from B01_JB01_r where 1<>1";
            string nodeJB01 = GetNodeHaveJb01();
            string nodetype = GetNodeNodetype();
            if (nodetype == "1")
            {
                // Node type "1" returns every B01 unit with BJXB0199 '1', whatever the node or
                // user.
                strSql = "select distinct B00 from B01 where b01.BJXB0199='1' ";
                return strSql;
            }
            else if (nodetype == "2")
            {
                // Node type "2" covers units linked to this node or any descendant, and uses the
                // same IN-list construction as GetPersonRight.
                string strNodeID = GetNodeChildren(nodeid, true);
                strNodeID = "'" + EscapeSql(strNodeID).Replace(",", "','") + "'";
                strSql = "select distinct b01.B00 from B01 "
                         + " inner join b01_node_r br on br.b00=b01.b00 where br.nodeid in (" + strNodeID + ") and b01.BJXB0199='1' ";
                return strSql;
            }
            else if (userid != "")
            {
                if (nodeJB01 == "1")
                {
                    // Units at this node whose JB01 code at the node is granted to the user, that
                    // have BJXB0199 '1' and that are also linked to the node in b01_node_r.
                    strSql = @"select distinct B01_JB01_r.B00 from B01_JB01_r inner join "
                + " (" + GetJB01Right() + ") JB01_Right on B01_JB01_R.Dmcod=JB01_Right.Dmcod"
                + " and B01_JB01_R.nodeid ='" + EscapeSql(nodeid) + "' inner join b01 on b01.b00=B01_JB01_r.b00 and b01.BJXB0199='1' "
                + " inner join b01_node_r on b01.b00=b01_node_r.b00 and b01_node_r.nodeid='" + EscapeSql(nodeid) + "' ";
                }
                else
                {
                    // Only an explicit "0" gives the node-only query. A flag of "" (no constant
                    // row) or any other value keeps the empty fallback, so such a node returns no
                    // units.
                    if (nodeJB01 == "0")
                    {
                        strSql = @"select distinct b01_node_r.b00 from b01_node_r inner join b01 on b01.b00=b01_node_r.b00 and b01.BJXB0199='1' where b01_node_r.nodeid='" + EscapeSql(nodeid) + "'";
                    }
                }

            }

            return strSql;
        }

        /// <summary>
        /// 基本项授权Dmcod
        /// </summary>
        /// <returns></returns>
        public override string GetJB01Right()
        {
            // Fallback with the Dmcod column and no rows.
            string strSql = @" select JB01.Dmcod from JB01 where 1<>1";

            if (userid != "")
            {
                // Role grants are limited to this node, and so are the JB01 codes. User denials
                // are matched on userid only, whatever their NodeID, unlike GetJB03Right which
                // also matches nodeid. User '1' rows must be for this node to be added.
                strSql = @" select JB01.Dmcod from JB01 "
                     + " inner join ( select Bap_Role_JB01_R.Dmcod from Bap_Role_JB01_R "
                     + " inner join Bap_User_Role on Bap_Role_JB01_R.RoleID=Bap_User_Role.Role_ID and Bap_User_Role.User_ID='" + EscapeSql(userid) + "' "
                     + " and Bap_Role_JB01_R.NodeID='" + EscapeSql(nodeid) + "' ) JB01_User_right on JB01.Dmcod=JB01_User_right.Dmcod where JB01.NodeID='" + EscapeSql(nodeid) + "' "
                     + " and JB01.Dmcod not in(select Dmcod from Bap_User_JB01_R where RightValue='0' and userid='" + EscapeSql(userid) + "' ) "
                     + " union select JB01.Dmcod from JB01 "
                     + " inner join Bap_User_JB01_R on JB01.Dmcod=Bap_User_JB01_R.Dmcod and JB01.NodeID='" + EscapeSql(nodeid) + "' and Bap_User_JB01_R.NodeID='" + EscapeSql(nodeid) + "' "
                     + " and Bap_User_JB01_R.RightValue='1' and Bap_User_JB01_R.userid='" + EscapeSql(userid) + "' ";
            }
            return strSql;
        }

        /// <summary>
        /// 基本项授权Dmcod
        /// </summary>
        /// <returns></returns>
        public override string GetJB01Dmcod()
        {
            // Returns a ready-made IN-list body rather than a subquery. With no user, or when
            // nothing is granted, the result is "" and not ''.
            string strSql = "";
            string strADM = "";
            if (userid != "")
            {

                // Same grant logic as GetJB01Right. Here isnull turns a NULL code from the first
                // part into an empty string.
                strSql = @" select  isnull(JB01.Dmcod,'') from JB01 "
                     + " inner join ( select Bap_Role_JB01_R.Dmcod from Bap_Role_JB01_R "
                     + " inner join Bap_User_Role on Bap_Role_JB01_R.RoleID=Bap_User_Role.Role_ID and Bap_User_Role.User_ID='" + EscapeSql(userid) + "' "
                     + " and Bap_Role_JB01_R.NodeID='" + EscapeSql(nodeid) + "' ) JB01_User_right on JB01.Dmcod=JB01_User_right.Dmcod where JB01.NodeID='" + EscapeSql(nodeid) + "' "
                     + " and JB01.Dmcod not in(select Dmcod from Bap_User_JB01_R where RightValue='0' and userid='" + EscapeSql(userid) + "' ) "
                     + " union select JB01.Dmcod from JB01 "
                     + " inner join Bap_User_JB01_R on JB01.Dmcod=Bap_User_JB01_R.Dmcod and JB01.NodeID='" + EscapeSql(nodeid) + "' and Bap_User_JB01_R.NodeID='" + EscapeSql(nodeid) + "' "
                     + " and Bap_User_JB01_R.RightValue='1' and Bap_User_JB01_R.userid='" + EscapeSql(userid) + "' ";

                // Runs the query now, unlike GetJB01Right, which only returns text.
                DataTable dt = DataSource.ExecuteQuery(strSql);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Each code is quote-doubled before joining, so a code such as B'C becomes
                        // B''C inside the list.
                        string strDM = EscapeSql(dr[0].ToString());
                        if (strADM == "")
                        {
                            strADM = strDM;
                        }
                        else
                        {
                            // Codes are joined with ',' between them; for example rows A and B'C
                            // build A','B''C.
                            strADM = strADM + "','" + strDM;
                        }
                    }

                }

                if (strADM != "")
                {
                    // Adds the outer quotes only when something was found, giving 'A','B''C' from
                    // the example above.
                    strADM = "'" + strADM + "'";
                }
            }


            return strADM;
        }

        /// <summary>
        /// 单位基本项授权Dmcod
        /// </summary>
        /// <returns></returns>
        public override string GetJB02Right()
        {
            // Fallback with the Dmcod column and no rows.
            string strSql = "select Dmcod from b01_jb02_r where 1<>1";

            if (userid != "")
            {
                // JB02 codes recorded at this node for the units that GetUnitRight allows.
                // Building it therefore runs GetUnitRight's node-constant queries.
                strSql = @"select b01_jb02_r.Dmcod from b01_jb02_r  inner join (" + GetUnitRight() + ") JB02_Right on " +
                         " b01_jb02_r.b00=JB02_Right.b00  where b01_jb02_r.NodeID='" + EscapeSql(nodeid) + "'";
            }
            return strSql;
        }

        /// <summary>
        /// 亲属关系授权Dmcod,作为民族用
        /// </summary>
        /// <returns></returns>
        public override string GetJB03Right()
        {
            // Fallback with the Dmcod column and no rows.
            string strSql = @" select JB03.Dmcod from JB03 where 1<>1";

            if (userid != "")
            {
                // Role grants, codes, user denials and user '1' rows are all limited to this
                // nodeid. A code denied to the user at another node is therefore not excluded
                // here.
                strSql = @" select JB03.Dmcod from JB03 "
                         + " inner join ( select Bap_Role_JB03_R.Dmcod from Bap_Role_JB03_R "
                         + " inner join Bap_User_Role on Bap_Role_JB03_R.RoleID=Bap_User_Role.Role_ID and Bap_User_Role.User_ID='" + EscapeSql(userid) + "' "
                         + " and Bap_Role_JB03_R.NodeID='" + EscapeSql(nodeid) + "' ) JB03_Role_Right on JB03.Dmcod=JB03_Role_Right.Dmcod where JB03.NodeID='" + EscapeSql(nodeid) + "' "
                         + " and JB03.Dmcod not in(select Dmcod from Bap_User_JB03_R where RightValue='0' and userid='" + EscapeSql(userid) + "' and nodeid ='" + EscapeSql(nodeid) + "' ) "
                         + " union select JB03.Dmcod from JB03 "
                         + " inner join Bap_User_JB03_R on JB03.Dmcod=Bap_User_JB03_R.Dmcod and JB03.NodeID='" + EscapeSql(nodeid) + "' "
                         + " and Bap_User_JB03_R.NodeID='" + EscapeSql(nodeid) + "' and Bap_User_JB03_R.UserID ='" + EscapeSql(userid) + "' and  Bap_User_JB03_R.RightValue='1' ";
            }
            return strSql;
        }


        /// <summary>
        /// 得到录入模板权限ID
        /// </summary>
        /// <returns></returns>
        public override string GetInputTempRight()
        {
            // Fallback with the InputTemplateID column and no rows.
            string strSql = "select s_Input_Template.InputTemplateID from s_Input_Template where 1<>1";
            if (userid != "")
            {
                // As in the query-template builders, sysid "1020" uses the input-template groups
                // of system '1011'.
                if (sysid == "1020")
                {
                    // Subquery R is role-granted templates minus templates with the user's
                    // RightValue 0, unioned with templates where the user's RightValue is not 0.
                    // RightValue is compared as a number here. Because the union sits inside R,
                    // user-level grants must also pass the group filter G.
                    strSql = " select s_Input_Template.InputTemplateID from s_Input_Template "
                                                   + " inner join ( select InputTemplateID from BAP_Role_Input_Template_R "
                                                   + " where  BAP_Role_Input_Template_R.RoleID in (select Role_ID from BAP_User_Role where [User_ID]='" + EscapeSql(userid) + "') "
                                                   + " and  BAP_Role_Input_Template_R.InputTemplateID not in "
                                                   + " (select InputTemplateID from BAP_User_Input_Template_R where [UserID]='" + EscapeSql(userid) + "' and RightValue=0)  union "
                                                   + " select InputTemplateID from BAP_User_Input_Template_R where [UserID]='" + EscapeSql(userid) + "' and RightValue<>0  ) R "
                                                   + " on R.InputTemplateID=s_Input_Template.InputTemplateID "
                                                   + " inner join ( select InputTemplateID from s_Input_Template_Group_R  "
                                                   + " where GroupID in (select GroupID from s_Input_Template_Group where [SystemID]='1011')  "
                                                   + " ) G on G.InputTemplateID=s_Input_Template.InputTemplateID ";


                }
                else
                {
                    // Identical to the branch above except that the group filter uses sysid.
                    strSql = " select s_Input_Template.InputTemplateID from s_Input_Template "
                                                   + " inner join ( select InputTemplateID from BAP_Role_Input_Template_R "
                                                   + " where  BAP_Role_Input_Template_R.RoleID in (select Role_ID from BAP_User_Role where [User_ID]='" + EscapeSql(userid) + "') "
                                                   + " and  BAP_Role_Input_Template_R.InputTemplateID not in "
                                                   + " (select InputTemplateID from BAP_User_Input_Template_R where [UserID]='" + EscapeSql(userid) + "' and RightValue=0)  union "
                                                   + " select InputTemplateID from BAP_User_Input_Template_R where [UserID]='" + EscapeSql(userid) + "' and RightValue<>0  ) R "
                                                   + " on R.InputTemplateID=s_Input_Template.InputTemplateID "
                                                   + " inner join ( select InputTemplateID from s_Input_Template_Group_R  "
                                                   + " where GroupID in (select GroupID from s_Input_Template_Group where [SystemID]='" + EscapeSql(sysid) + "')  "
                                                   + " ) G on G.InputTemplateID=s_Input_Template.InputTemplateID ";
                }
            }
            return strSql;
        }

        /// <summary>
        /// 得到录入模板权限ID,根据从数据源中拿出数据,若数据源的基本项与民族库没有关联,必须注意
        /// </summary>
        /// <returns></returns>
        public override string GetInputTempRight(string A00)
        {
            // Fallback with the InputTemplateID column and no rows, returned when there is no
            // user.
            string strSql = "select  s_Input_Template.InputTemplateID from s_Input_Template where 1<>1";
            string strSql1 = "";
            // Same quote doubling as EscapeSql, applied to the person key.
            string strA00 = (A00 + "").Replace("'", "''");
            if (userid != "")
            {
                // Input templates tied to any JB03 code the person A00 holds, for this node.
                strSql1 = @"select distinct s_Input_Temlate_JB03_R.InputTemplateID from s_Input_Temlate_JB03_R "
                          + " inner join a01_jb03_r  on s_Input_Temlate_JB03_R.dmcod = a01_jb03_r.dmcod and a01_jb03_r.A00='" + strA00 + "'" +
                              " and s_Input_Temlate_JB03_R.NodeID='" + EscapeSql(nodeid) + "' ";
                // Executes the check now, so this overload queries the database while it builds
                // its text. Which query it returns depends on whether that person has any
                // JB03-linked template.
                if (DataSource.ExecuteQuery(strSql1).Rows.Count > 0)
                {

                    // Keeps templates granted through the user's roles that are also linked to the
                    // person's JB03 codes and that belong to a group of sysid. There is no "1020"
                    // mapping here, and user-level template rows are not consulted.
                    strSql = @" select distinct s_Input_Template.InputTemplateID from s_Input_Template  " +
                                       " inner join ( select distinct InputTemplateID from BAP_Role_Input_Template_R "
                                       + " inner join BAP_User_Role on  BAP_Role_Input_Template_R.RoleID = BAP_User_Role.Role_ID and BAP_User_Role.User_ID='" + EscapeSql(userid) + "' "
                                       + " )  Role_InputTemplate_Right on  s_Input_Template.InputTemplateID =Role_InputTemplate_Right.InputTemplateID "
                                       + " inner join (select distinct s_Input_Temlate_JB03_R.InputTemplateID from s_Input_Temlate_JB03_R "
                                       + " inner join a01_jb03_r  on s_Input_Temlate_JB03_R.dmcod = a01_jb03_r.dmcod and a01_jb03_r.A00='" + strA00 + "'"
                                       + " and s_Input_Temlate_JB03_R.NodeID='" + EscapeSql(nodeid) + "' ) A01_Jb03_InputTemplate  on  A01_Jb03_InputTemplate.InputTemplateID =  s_Input_Template.InputTemplateID"
                                       + " inner join ( select distinct InputTemplateID from s_Input_Template_Group_R "
                                       + " inner join s_Input_Template_Group on  s_Input_Template_Group.groupid = s_Input_Template_Group_R.groupid and s_Input_Template_Group.SystemID='" + EscapeSql(sysid) + "'  ) Group_InputTemplate"
                                       +" on Group_InputTemplate.InputTemplateID=s_Input_Template.InputTemplateID ";

                }
                else
                {
                    // Fallback when the person has no linked template: every template the user's
                    // roles grant, with no system-group filter and no user-level overrides.
                    strSql = @" select distinct s_Input_Template.InputTemplateID from s_Input_Template  " +
                                       " inner join ( select distinct InputTemplateID from BAP_Role_Input_Template_R "
                                       + " inner join BAP_User_Role on  BAP_Role_Input_Template_R.RoleID = BAP_User_Role.Role_ID and BAP_User_Role.User_ID='" + EscapeSql(userid) + "' "
                                       + " )  Role_InputTemplate_Right on  s_Input_Template.InputTemplateID =Role_InputTemplate_Right.InputTemplateID ";

                }
            }
            return strSql;
        }

        /// <summary>
        /// 得到功能模板类别
        /// </summary>
        /// <returns></returns>
        public override string GetTemplateTypeRight()
        {
            // Fallback with the codeid column and no rows.
            string strtemplateSql = "select codeid from BAP_CT_QUERY_TEMPLATE_TYPE where 1<>1";
            if (userid != "")
            {
                // Template-type codes whose groups contain at least one template the user may use.
                // The inner query matches GetTemplateRight's non-"1020" branch, so it filters
                // groups by sysid directly. Distinct collapses types reached through several
                // templates.
                strtemplateSql = @"select distinct BAP_CT_QUERY_TEMPLATE_TYPE.codeid "
                              + " from BAP_CT_QUERY_TEMPLATE_TYPE  inner join  BAP_Query_Template_Group_R  "
                              + " on BAP_Query_Template_Group_R.groupid=BAP_CT_QUERY_TEMPLATE_TYPE.codeid  "
                              + " inner join "
                              + " (select distinct BAP_Query_template.TemplateID from BAP_Query_template  inner join(  select bap_role_Query_template_R.QueryTemplateID from bap_role_Query_template_R  " +
                             "inner join bap_user_role on bap_role_Query_template_R.RoleID=Bap_User_Role.Role_ID and Bap_User_Role.User_ID='" + EscapeSql(userid) + "' ) r on BAP_Query_template.TemplateID = r.QueryTemplateID " +
                             " inner join(  select bap_query_template_group_r.QueryTemplateID from bap_query_template_group_r  inner join BAP_CT_QUERY_TEMPLATE_TYPE on bap_query_template_group_r.groupid=BAP_CT_QUERY_TEMPLATE_TYPE.codeid" +
                             "  and BAP_CT_QUERY_TEMPLATE_TYPE.systemid='" + EscapeSql(sysid) + "' ) s on BAP_Query_template.TemplateID = s.QueryTemplateID  where  BAP_Query_template.TemplateID not in(  select bap_user_Query_template_R.QueryTemplateID from bap_user_Query_template_R " +
                             "  where RightValue='0' and userid='" + EscapeSql(userid) + "' )  union  select BAP_Query_template.TemplateID from BAP_Query_template inner join bap_user_Query_template_R " +
                             " on BAP_Query_template.TemplateID=bap_user_Query_template_R.QueryTemplateID  where bap_user_Query_template_R.RightValue='1' and bap_user_Query_template_R.userid='" +
                            EscapeSql(userid) + "' )  as rightTemplate "
                              + " on rightTemplate.TemplateID=BAP_Query_Template_Group_R.QueryTemplateid ";
            }
            return strtemplateSql;
        }

        /// <summary>
        /// 得到节点及其所有下级节点ID,以逗号分隔
        /// </summary>
        /// <returns></returns>
        public string GetNodeChildren(string nodeid, bool isIncludeParent)
        {
            // The nodeid parameter hides the inherited field of the same name, so this method
            // works on any node passed in. IDs come out parent first and then each child's subtree
            // in row order: for A with children B and C, where B has child D, the result is
            // A,B,D,C.
            string strNodeIDs = nodeid;
            // This recurses depth first through Z_Node_ZENVEREX_R. Parent links must form a tree, or
            // the recursion never ends. There is one query per node visited.
            string strSql = "select * from Z_Node_ZENVEREX_R where parentid = '" + (nodeid + "").Replace("'", "''") + "'";
            DataTable dt = DataSource.ExecuteQuery(strSql);
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Children are always asked to include themselves, so each subtree list starts
                    // with its own root ID.
                    string strChildren = GetNodeChildren(dt.Rows[i]["NodeID"].ToString(), true);
                    if (strChildren != "")
                    {
                        strNodeIDs = strNodeIDs + "," + strChildren;
                    }
                }
            }

            if (!isIncludeParent)
            {
                // Removes the parent by textual replacement after adding a trailing comma. In the
                // example, "A,B,D,C," loses "A," and the trim leaves B,D,C; a childless node gives
                // "".
                strNodeIDs = (strNodeIDs + ",").Replace(nodeid + ",", "").TrimEnd(',');
            }
            return strNodeIDs;
        }


    }
}
