/*
 * Builds SQL text that limits what the user of the current web session may see: field tables,
 * query, display and input templates, function entries, persons (a00 keys) and units (b00 keys).
 * Every builder reads USER_ID, NODE_ID and SYSTEM_ID from the ASP.NET session through three
 * private properties, so it must run inside a request whose session already holds them. Most
 * methods only return a SQL string for callers to embed as a subquery, and the builders nest one
 * another: GetInfsetRight wraps GetFieldsRight, which wraps GetFieldSysIDRight, and the person and
 * unit builders embed GetJB01Right and GetJB03Right. A few methods run queries at once through
 * DataSource to read node constants, walk the node tree or collect codes, and those answers decide
 * which SQL shape is built. With no user in the session, most builders return a "where 1<>1" query
 * that has the expected column name but yields no rows.
 */
using System;
using System.Linq;
using System.Web;
using SolraDex.Query;
using System.Data;

namespace SolraDex.GBXXGL.Web
{
    /// <summary>
    /// Stateless static helper: every member works from the three session values below plus what
    /// DataSource returns, so two requests with different sessions get different SQL from the same
    /// call.
    /// </summary>
    public class UserRightGWYSC
    {

        /// <summary>
        /// Concatenating with "" turns a missing session entry (null) into an empty string, which
        /// every builder tests to mean "no user". Outside an HTTP request HttpContext.Current is
        /// null and this access throws.
        /// </summary>
        private static string userid
        {
            get { return HttpContext.Current.Session["USER_ID"] + ""; }
        }

        /// <summary>
        /// Read anew from the session on each access, so a node change in the session shows up in
        /// the next call without any caching here.
        /// </summary>
        private static string nodeid
        {
            get { return HttpContext.Current.Session["NODE_ID"] + ""; }
        }

        /// <summary>
        /// Builders compare this against literal codes ("1020", "1025", "1012", "1040", "1041") to
        /// pick a different SQL shape; any other value takes the general path.
        /// </summary>
        private static string sysid
        {
            get { return HttpContext.Current.Session["SYSTEM_ID"] + ""; }
        }

        /// <summary>
        /// 判断结点是否有机构驱动
        /// </summary>
        /// <returns></returns>
        public static string GetNodeHaveJb01()
        {
            // Takes the first cvalue by PORDER of one fixed node constant for the session node;
            // isnull maps a null cvalue to '0'. The method result is therefore "0" for a null
            // value but "" when the node has no row at all, and callers that test for "1" or "0"
            // treat those two cases differently.
            string strSql = "select top 1 isnull(cvalue,'0') from S_NODE_CONSTANT_R where nodeconstantid='{9128AF02-96E5-4DCE-866A-58EB4E5455B2}'"
                          + " and nodeid='" + nodeid + "' ORDER BY PORDER";
            object afterResult = DataSource.ExecuteScalar(strSql);
            // Whatever ExecuteScalar hands back is turned into text; a null becomes "" instead of
            // throwing.
            string returnResult = afterResult + "";
            return returnResult;
        }

        /// <summary>
        /// 判断结点是否有职务驱动
        /// </summary>
        /// <returns></returns>
        public static string GetNodeHaveJb03()
        {            
            // Same lookup as GetNodeHaveJb01 against a different constant; GetPersonRight only
            // acts when it yields exactly "1", so "0" and "" both mean off.
            string strSql = "select top 1 isnull(cvalue,'0') from S_NODE_CONSTANT_R where nodeconstantid='{64D08F36-AE27-448D-8CC2-643BB2C1E15E}'"
                          + " and nodeid='" + nodeid + "' ORDER BY PORDER";
            object afterResult = DataSource.ExecuteScalar(strSql);
            string returnResult = afterResult + "";
            return returnResult;
        }

        /// <summary>
        /// 节点是用来干什么用的， 2：上级结点类型  1：本级结点类型  0.无
        /// </summary>
        /// <returns></returns>
        public static string GetNodeNodetype()
        {
            // Unlike the two lookups above there is no isnull here, so a missing row and a null
            // cvalue both come back as "", and the check below folds both into "0".
            string strSql = "select top 1 cvalue from s_node_constant_r where nodeconstantid='C3836BAE-55AC-4C74-B03C-9BEFFEF394C4' and nodeid='"
                             + nodeid + "' order by porder";
            object afterResult = DataSource.ExecuteScalar(strSql);
            string returnResult = afterResult + "";
            // Worked case: a node with no row for this constant gives "" here and returns "0",
            // which makes GetPersonRight and GetUnitRight skip their nodetype "1" and "2" branches
            // and fall through to the user-based branch.
            if (returnResult == "")
            {
                returnResult = "0";
            }
            return returnResult;
        }

        /// <summary>
        /// 获取结点的类型: 1：本级结点类型  2：上级结点类型
        /// </summary>
        /// <returns></returns>
        public static string GetNodeType()
        {
            // Reads nodetype straight from z_nodetree rather than from the node constants;
            // GetPersonInputTemplate uses this value alongside GetNodeNodetype, and they are two
            // separate lookups. A node without a row gives "".
            string strSql="select top 1 nodetype from z_nodetree  where   nodeid='"+nodeid+"' ";
            object afterResult = DataSource.ExecuteScalar(strSql);
            string returnResult = afterResult + "";

            return returnResult;
        }

        /// <summary>
        /// 权限总代码
        /// </summary>
        /// <returns></returns>
        public static string GetInfsetRight()
        {
            // The 1<>1 query returns no rows but keeps the tblcod column, so a caller can embed
            // the result as a subquery whether or not a user is logged in.
            string strSql = "select   s_fieldsdefine.tblcod from s_fieldsdefine where 1<>1";

            // Keeps each table code once, for tables owning at least one field the user may use;
            // the inner subquery must expose sfdid, which GetFieldsRight provides.
            if (userid != "")
                strSql = "select distinct s_fieldsdefine.tblcod from s_fieldsdefine " +
                " inner join ("+GetFieldsRight()+") s_infset_temp" +
                " on s_fieldsdefine.id = s_infset_temp.sfdid " +
                " ";

            return strSql;
        }

        //权限总代码
        public static string GetFieldSysIDRight()
        {
            //--——————————————————————
            // 1、bap_role_fieldsdefine_r 角色权限
            // 2、表字段系统权限s_fielddefine_sysid
            //--——————————————————————

            string strSql = "select s_fielddefine_sysid.id from s_fielddefine_sysid where 1<>1";

            // The query has two halves joined by union. First half: fields granted to any of the
            // user's roles with RightValue '1 ' within the session system, minus fields the user
            // is personally denied (rightvalue '0'). Second half: fields personally granted
            // (rightvalue '1') within the same system. SQL Server ignores trailing spaces in
            // string equality, so '1 ' matches '1'. Example: a role grants F and G, a user row
            // denies F and another user row grants H; the result is G and H.
            if (userid != "")
                strSql = "select s_fielddefine_sysid.id as id from s_fielddefine_sysid"
             + " inner join ("
           + " select bap_role_fieldsdefine_r.fieldid from bap_role_fieldsdefine_r "
           + " inner join bap_user_role on bap_role_fieldsdefine_r.roleid=Bap_User_Role.Role_ID and Bap_User_Role.User_ID='" + userid + "' and  "
           + " bap_role_fieldsdefine_r.RightValue='1 ' "
           + " ) r1 on s_fielddefine_sysid.id= r1.fieldid  and s_fielddefine_sysid.systemid='" + sysid + "' "
           + " where  s_fielddefine_sysid.id not in "
           + " (select fieldid from bap_user_fieldsdefine_r where  userid='" + userid + "' and rightvalue ='0') "
           + " "
           + " union "
           + " select s_fielddefine_sysid.id from s_fielddefine_sysid "
           + " inner join bap_user_fieldsdefine_r "
           + " on s_fielddefine_sysid.id= bap_user_fieldsdefine_r.fieldid and bap_user_fieldsdefine_r.userid = '" + userid + "' and bap_user_fieldsdefine_r.rightvalue='1' "
           + " and   s_fielddefine_sysid.systemid='" + sysid + "'";
            // The string is only text; no query runs here, and with an empty userid the
            // placeholder keeps the id column.
            return strSql;
        }

        // 权限 （体现为： 每个子系统的字段权限）
        public static string GetFieldsRight()
        {
            //--——————————————————————
            // 1、bap_user_fieldsdefine_r 个人权限 2、角色权限

            //--——————————————————————

            string strSql = "select s_fieldsdefine.id from s_fieldsdefine where 1<>1";

            // Maps the allowed per-system field ids from GetFieldSysIDRight to their
            // S_FieldDefineID, named sfdid because GetInfsetRight joins on that alias; distinct
            // collapses a field that appears through several system rows.
            if (userid != "")
                strSql = "select distinct s_fielddefine_sysid.S_FieldDefineID as sfdid from s_fielddefine_sysid"
                         + " inner join (" + GetFieldSysIDRight() + " "
                       + " ) s_fieldsysid_R on s_fielddefine_sysid.id = s_fieldsysid_R.id ";

            return strSql;
        }

        /// <summary>
        /// 查询模板权限
        /// </summary>
        /// <returns></returns>
        public static string GetTemplateRight()
        {
            // Same grant pattern for query templates: role-granted templates that sit in a group
            // whose type row has the system id, minus the user's own denials, plus the user's own
            // grants. The user-grant half has no group filter, so a personal grant adds a template
            // from any system.
            string strSql = "select TemplateID from BAP_Query_template where 1<>1";
            // The else further down pairs with the nearer sysid test, so when userid is empty
            // neither long query is assigned and the placeholder is returned.
            if (userid != "")
                if (sysid == "1020")

                    strSql = "select distinct BAP_Query_template.TemplateID from BAP_Query_template " +
                    " inner join(" +
                    " select bap_role_Query_template_R.QueryTemplateID from bap_role_Query_template_R " +
                    " inner join bap_user_role on bap_role_Query_template_R.RoleID=Bap_User_Role.Role_ID" +
                   " and Bap_User_Role.User_ID='" + userid + "'" +
                    " ) r on BAP_Query_template.TemplateID = r.QueryTemplateID " +

                    " inner join(" +
                    " select bap_query_template_group_r.QueryTemplateID from bap_query_template_group_r" +
                    " inner join BAP_CT_QUERY_TEMPLATE_TYPE on bap_query_template_group_r.groupid=BAP_CT_QUERY_TEMPLATE_TYPE.codeid" +
                    "  and BAP_CT_QUERY_TEMPLATE_TYPE.systemid='1011'" +
                    " ) s on BAP_Query_template.TemplateID = s.QueryTemplateID" +
                    " where  BAP_Query_template.TemplateID not in(" +
                    " select bap_user_Query_template_R.QueryTemplateID from bap_user_Query_template_R" +
                    " where RightValue='0' and userid='" + userid + "'" +
                    " )" +
                    " union" +
                    " select BAP_Query_template.TemplateID from BAP_Query_template" +
                    " inner join bap_user_Query_template_R" +
                    " on BAP_Query_template.TemplateID=bap_user_Query_template_R.QueryTemplateID" +
                    " where bap_user_Query_template_R.RightValue='1' and bap_user_Query_template_R.userid='" + userid + "' ";

                else
                    strSql = "select distinct BAP_Query_template.TemplateID from BAP_Query_template " +
                    " inner join(" +
                    " select bap_role_Query_template_R.QueryTemplateID from bap_role_Query_template_R " +
                    " inner join bap_user_role on bap_role_Query_template_R.RoleID=Bap_User_Role.Role_ID" +
                   " and Bap_User_Role.User_ID='" + userid + "'" +
                    " ) r on BAP_Query_template.TemplateID = r.QueryTemplateID " +

                    " inner join(" +
                    " select bap_query_template_group_r.QueryTemplateID from bap_query_template_group_r" +
                    " inner join BAP_CT_QUERY_TEMPLATE_TYPE on bap_query_template_group_r.groupid=BAP_CT_QUERY_TEMPLATE_TYPE.codeid" +
                    "  and BAP_CT_QUERY_TEMPLATE_TYPE.systemid='" + sysid + "'" +
                    " ) s on BAP_Query_template.TemplateID = s.QueryTemplateID" +
                    " where  BAP_Query_template.TemplateID not in(" +
                    " select bap_user_Query_template_R.QueryTemplateID from bap_user_Query_template_R" +
                    " where RightValue='0' and userid='" + userid + "'" +
                    " )" +
                    " union" +
                    " select BAP_Query_template.TemplateID from BAP_Query_template" +
                    " inner join bap_user_Query_template_R" +
                    " on BAP_Query_template.TemplateID=bap_user_Query_template_R.QueryTemplateID" +
                    " where bap_user_Query_template_R.RightValue='1' and bap_user_Query_template_R.userid='" + userid + "' ";

            // Union also removes duplicates, so a template granted both by a role and personally
            // appears once.
            return strSql;
        }

        /// <summary>
        /// 查询展示模板权限
        /// </summary>
        /// <returns></returns>
        public static string GetDisplayTemplateRight()
        {
            // Display-template counterpart of GetTemplateRight with the same structure: role
            // grants, group type filter on system id, minus RightValue '0' user rows, union
            // RightValue '1' user rows.
            string strSql = "select DisplayTemplateID from BAP_Query_Display_template where 1<>1";
            // As in GetTemplateRight, the else binds to the inner sysid test, so an empty userid
            // leaves the no-row placeholder in place.
            if (userid != "")
                if (sysid == "1020")

                    strSql = "select BAP_Query_Display_template.DisplayTemplateID from BAP_Query_Display_template" +
                    " inner join(" +
                    " select bap_role_Query_Display_template_R.DisplayTemplateID from bap_role_Query_Display_template_R" +
                    " inner join bap_user_role on bap_role_Query_Display_template_R.RoleID=Bap_User_Role.Role_ID" +
                    " and Bap_User_Role.User_ID='" + userid + "')" +
                    " r on BAP_Query_Display_template.DisplayTemplateID = r.DisplayTemplateID" +
                    " inner join(" +
                    "select BAP_Query_Display_template_group_r.DisplayTemplateID from BAP_Query_Display_template_group_r" +
                    " inner join BAP_CT_QUERY_TEMPLATE_TYPE on BAP_Query_Display_template_group_r.groupid=BAP_CT_QUERY_TEMPLATE_TYPE.codeid" +
                    " and BAP_CT_QUERY_TEMPLATE_TYPE.systemid='1011') s" +
                    " on BAP_Query_Display_template.DisplayTemplateID = s.DisplayTemplateID" +
                    " where BAP_Query_Display_template.DisplayTemplateID not in(select bap_user_Query_Display_template_R.DisplayTemplateID from bap_user_Query_Display_template_R" +
                    " where RightValue='0' and userid='" + userid + "') union select BAP_Query_Display_template.DisplayTemplateID from BAP_Query_Display_template" +
                    " inner join bap_user_Query_Display_template_R" +
                    " on BAP_Query_Display_template.DisplayTemplateID=bap_user_Query_Display_template_R.DisplayTemplateID" +
                    " where bap_user_Query_Display_template_R.RightValue='1'" +
                    " and bap_user_Query_Display_template_R.userid='" + userid + "' ";

                else
                    strSql = "select BAP_Query_Display_template.DisplayTemplateID from BAP_Query_Display_template" +
                    " inner join(" +
                    " select bap_role_Query_Display_template_R.DisplayTemplateID from bap_role_Query_Display_template_R" +
                    " inner join bap_user_role on bap_role_Query_Display_template_R.RoleID=Bap_User_Role.Role_ID" +
                    " and Bap_User_Role.User_ID='" + userid + "')" +
                    " r on BAP_Query_Display_template.DisplayTemplateID = r.DisplayTemplateID" +
                    " inner join(" +
                    "select BAP_Query_Display_template_group_r.DisplayTemplateID from BAP_Query_Display_template_group_r" +
                    " inner join BAP_CT_QUERY_TEMPLATE_TYPE on BAP_Query_Display_template_group_r.groupid=BAP_CT_QUERY_TEMPLATE_TYPE.codeid" +
                    " and BAP_CT_QUERY_TEMPLATE_TYPE.systemid='" + sysid + "') s" +
                    " on BAP_Query_Display_template.DisplayTemplateID = s.DisplayTemplateID" +
                    " where BAP_Query_Display_template.DisplayTemplateID not in(select bap_user_Query_Display_template_R.DisplayTemplateID from bap_user_Query_Display_template_R" +
                    " where RightValue='0' and userid='" + userid + "') union select BAP_Query_Display_template.DisplayTemplateID from BAP_Query_Display_template" +
                    " inner join bap_user_Query_Display_template_R" +
                    " on BAP_Query_Display_template.DisplayTemplateID=bap_user_Query_Display_template_R.DisplayTemplateID" +
                    " where bap_user_Query_Display_template_R.RightValue='1'" +
                    " and bap_user_Query_Display_template_R.userid='" + userid + "' ";

            return strSql;
        }

        /// <summary>
        /// 功能菜单权限
        /// </summary>
        /// <returns></returns>
        public static string GetFunRight()
        {
            // Function-entry rights differ from the template builders: role rows must themselves
            // carry rightvalue '1', and the system filter comes from s_Qry_Function_SystemID_R
            // rather than a group table. User-level grants in the second half are not filtered by
            // system.
            string strSql = "select FntID from s_Qry_Function where 1<>1";
            // With an empty userid the single-column placeholder is returned, so callers can
            // always join on FntID.
            if(userid!="")
             strSql = "select s_Qry_Function.FntID from s_Qry_Function"
               + " inner join("
               + " select bap_role_Qry_Function_R.FntID from bap_role_Qry_Function_R"
               + " inner join bap_user_role on bap_role_Qry_Function_R.roleid=Bap_User_Role.Role_ID and Bap_User_Role.User_ID='"+userid+"' "
               +" and bap_role_Qry_Function_R.rightvalue='1'"
               + " ) r on s_Qry_Function.FntID=r.FntID"
               + " inner join("
               + " select s_Qry_Function_SystemID_R.FntID from s_Qry_Function_SystemID_R"
               + " where SystemID='" + sysid + "' ) s on s_Qry_Function.FntID=s.FntID "
               + " where s_Qry_Function.FntID not in("
               + " select FntID from bap_User_Qry_Function_R where RightValue='0' and userid='" + userid + "' )"
               + "union "
               + " select s_Qry_Function.FntID from s_Qry_Function"
                + " inner join bap_user_Qry_Function_R"
                + " on s_Qry_Function.FntID=bap_user_Qry_Function_R.FntID"
               + " where bap_user_Qry_Function_R.RightValue='1' and bap_user_Qry_Function_R.userid='" + userid + "' ";

            return strSql;
        }

        /// <summary>
        /// 查询人员权限 条件：权限 + 结点
        /// </summary>
        /// <returns></returns>
        public static string GetPersonRight_All()
        {
             // Returns persons the user may see at the node, joined with persons reachable through
             // A01_JB01_HuaZhuan_R. With an empty userid the first half is the no-row placeholder
             // and GetJB01Right also yields no codes, so the whole union is empty.
             string strSql = "select a00 from a01_JB01_r where 1<>1";
            if (userid != "")
            {
                // GetPersonRight runs three node-constant lookups against the database each time
                // it is called.
                strSql=GetPersonRight();
            }
            // Adds persons whose A01_JB01_HuaZhuan_R row has status 1, an endtime not yet passed
            // when both dates go through dbo.DateFmt4, and a dmcod inside the user's JB01 rights
            // for the session node.
            string strSql2 = "select distinct a00 as a00 from A01_JB01_HuaZhuan_R inner join (" + GetJB01Right() + ") tbl_jb01 on " +
                " A01_JB01_HuaZhuan_R.dmcod = tbl_jb01.dmcod " +

                "  and A01_JB01_HuaZhuan_R.status = 1 where dbo.DateFmt4(A01_JB01_HuaZhuan_R.endtime) >= dbo.DateFmt4(getdate()) ";


            // Both halves expose a single a00 column, which the union needs; union also drops
            // persons found both ways.
            return strSql + " union " + strSql2;
        }

        /// <summary>
        /// 查询人员权限
        /// </summary>
        /// <returns></returns>
        public static string GetPersonRight()
        {

            // The placeholder stays only when no branch below assigns a query, for example an
            // empty userid on a node whose nodetype is "0".
            string strSql = "select a00 from a01_JB01_r where 1<>1";

            //结点是否有基本驱动
            string ifHaveJb01 = GetNodeHaveJb01();
            //是否有职务驱动
            string havejb03 = GetNodeHaveJb03();

            string nodetype = GetNodeNodetype();

            // System "1020" is checked first and ignores node type, driver flags and even an empty
            // userid: the result is every person linked to the session node whose bjxa0198 is '1'
            // or '3'.
            if (sysid == "1020")
            {
                strSql = "select distinct a01_node_r.a00 "
                          + " from a01_node_r inner join a01 on "
                          + " a01_node_r.a00 = a01.a00 and (a01.bjxa0198='1' or a01.bjxa0198='3') "
                          + " and  a01_node_r.nodeid ='" + nodeid + "' ";
                return strSql;
            }


            // Nodetype "1" ignores the user's roles. For system "1025" a person must be linked to
            // the node and hold an a02_function row whose a0201b is a unit linked to the same node
            // with BJXB0199 '1'. For other systems the JB03 flag decides between JB03 codes and
            // all qualifying persons with no node filter.
            if (nodetype == "1")
            {
                if (sysid == "1025")
                {
                    strSql = "select distinct a01_node_r.a00 "
                          + " from a01_node_r inner join a01 on "
                          + " a01_node_r.a00 = a01.a00 and (a01.bjxa0198='1' or a01.bjxa0198='3') "
                          + " and  a01_node_r.nodeid ='" + nodeid + "' "
                          +" inner join a02_function af on af.a00=a01.a00 inner join b01_node_r br on br.b00 "
                          + "=af.a0201b and br.nodeid ='"+nodeid+"'  inner join "
                          +" b01 as b01 on b01.b00=br.b00 and b01.BJXB0199='1' ";
                  
                }
                else {
                    if (havejb03 == "1")
                    {
                        string strjb03sql = GetJB03Right();
                        // Only JB03 codes inside the user's rights whose integer value is below 50
                        // count, and each person must have an a01_jb03_r row with such a code;
                        // this branch does not join to a01_node_r.
                        strSql = "select distinct a01.a00 from a01 inner join a01_jb03_r on a01.a00=a01_jb03_r.a00 " +
                                 "inner join (" + strjb03sql + ") UserJb03Right on a01_jb03_r.dmcod=UserJb03Right.dmcod and " +
                                 " CAST(UserJb03Right.dmcod as int)<50 where (a01.bjxa0198='1' or a01.bjxa0198='3') ";
                    }
                    else
                        strSql = "select distinct A00 from a01  where (a01.bjxa0198='1' or a01.bjxa0198='3') ";      
                }

              return strSql;
            }
            // Nodetype "2" widens the scope to the session node and every descendant found by
            // GetNodeChildren, again without role checks.
            if(nodetype=="2")
            {
                string liststrnodeid = GetNodeChildren(nodeid, true);
                // Turns the comma list into quoted IN items; for example "N1,N2,N3" becomes
                // "'N1','N2','N3'". GetNodeChildren always includes the node itself here, so the
                // list is never empty.
                liststrnodeid = "'" + liststrnodeid.Replace(",", "','") + "'";
                strSql = "select distinct a01.A00 from a01  inner join a01_node_r ar on ar.a00=a01.a00 where ar.nodeid in(" +
                liststrnodeid + ") and (a01.bjxa0198='1' or a01.bjxa0198='3')";
                return strSql;
            }

            // Reached for nodetype "0" or any other value. The four shapes below combine the JB01
            // and JB03 flags, and a flag counts as set only when it is exactly "1". Every shape
            // requires a link to the session node and bjxa0198 '1' or '3'.
            if (userid != "")
            {
                //有基本驱动 有职务驱动
                if (ifHaveJb01 == "1")
                {
                    if (havejb03 == "1")
                    {
                        // Both drivers on: a person must be linked to the node, hold an a01_JB01_r
                        // code at the node that is inside GetJB01Right, and hold an a01_jb03_r
                        // code at the node that is inside GetJB03Right.
                        strSql =
                               "select distinct a01.a00 from a01 " +
                               " inner join A01_Node_r on A01.A00 = A01_node_r.A00  and A01_Node_r.nodeid ='" + nodeid + "' " +
                               " inner join (select a01_JB01_r.a00 from a01_JB01_r " +
                               " inner join   (" + GetJB01Right() + ") JB01_Right " +
                               " on A01_JB01_R.Dmcod=JB01_Right.Dmcod and " +
                               " A01_JB01_R.nodeid ='" + nodeid + "' ) A01_JB01_Right on A01.A00=A01_JB01_Right.a00 " +
                               " and (a01.bjxa0198='1' or a01.bjxa0198='3') " +
                               " inner join ( " +
                               " select a01_jb03_r.A00 from a01_jb03_r " +
                               " inner join (" + GetJB03Right() + ") JB03_Right on A01_JB03_R.dmcod = JB03_right.dmcod and A01_JB03_R.nodeid ='" + nodeid + "' ) A01_JB03_Right " +
                               " on A01.a00= A01_JB03_Right.a00  ";
                    }
                    else
                    {
                        // JB01 only: node link plus a JB01 code at the node inside the user's JB01
                        // rights.
                        strSql = "select distinct a01.a00 from a01 " +
                               " inner join A01_Node_r on A01.A00 = A01_node_r.A00 and A01_Node_r.nodeid ='" + nodeid + "' " +
                               " inner join (select a01_JB01_r.a00 from a01_JB01_r " +
                               " inner join   (" + GetJB01Right() + ") JB01_Right " +
                               " on A01_JB01_R.Dmcod=JB01_Right.Dmcod and " +
                               " A01_JB01_R.nodeid ='" + nodeid + "' ) A01_JB01_Right on A01.A00=A01_JB01_Right.a00 " +
                               " and (a01.bjxa0198='1' or a01.bjxa0198='3')";
                    }
                }
                else
                {
                    if (havejb03 == "1")
                    {
                        // JB03 only: node link plus a JB03 code at the node inside the user's JB03
                        // rights.
                        strSql =
                               "select distinct a01.a00 from a01 " +
                               " inner join a01_node_r on "+
                               " a01_node_r.a00 = a01.a00 and (a01.bjxa0198='1' or a01.bjxa0198='3') "
                + " and  a01_node_r.nodeid ='" + nodeid + "' " +
                                    " inner join ( " +
                               " select a01_jb03_r.A00 from a01_jb03_r " +
                               " inner join (" + GetJB03Right() + ") JB03_Right on A01_JB03_R.dmcod = JB03_right.dmcod and A01_JB03_R.nodeid ='" + nodeid + "' ) A01_JB03_Right " +
                               " on A01.a00= A01_JB03_Right.a00";
                    }
                    else
                    {
                        // Neither driver: every qualifying person linked to the node, the same set
                        // the system "1020" branch returns.
                        strSql = "select distinct a01_node_r.a00 "
                + " from a01_node_r inner join a01 on "
                + " a01_node_r.a00 = a01.a00 and (a01.bjxa0198='1' or a01.bjxa0198='3') "
                + " and  a01_node_r.nodeid ='" + nodeid + "' ";

                    }
                }
            }

            return strSql;
        }

        /// <summary>
        /// 干部授权中，查询干部权限的SQL因继承性造成查询性能较慢，于是特提供以下办法：
        /// 查询当前所选结点自身的权限，同时，查询当前所选结点的子结点的继承性权限
        /// </summary>
        /// <param name="specialnodeid"></param>
        /// <returns></returns>
        public static string GetOfficerPersonRight(string specialnodeid)
        {
            // Null becomes "" and each single quote is doubled, so an id containing a quote stays
            // inside the SQL literal it is pasted into.
            specialnodeid = (specialnodeid + "").Replace("'", "''");

            //所选结点继承出来的干部
            string strSql = "select distinct A01_OfficerRight_r.a00"
                            + " from A01_OfficerRight_r inner join a01 on "
                            + " A01_OfficerRight_r.a00 = a01.a00 where (isnull(a01.bjxa0198,'')<>'2')  "
                            + " and A01_OfficerRight_r.nodeid ='" + specialnodeid + "' " +
                            //所选结点下的子结点继承出来的干部
                            "union " +
                            "select distinct A01_OfficerRight_r.a00"
                            + " from A01_OfficerRight_r inner join a01 on "
                            + " A01_OfficerRight_r.a00 = a01.a00 inner join Z_NodeTree_GBHiber zh on zh.nodeid="
                            + "A01_OfficerRight_r.nodeid where (isnull(a01.bjxa0198,'')<>'2') and zh.parentnodeid='" + specialnodeid + "'";

            return strSql;
        }

        /// <summary>
        /// Persons at the given node or its direct children in Z_NodeTree_GBHiber whose a0151 is in
        /// a configured list, BJXA0109 is '1' and bjxa0198 is not '2'. Unlike the other builders it
        /// ignores the session user and system.
        /// </summary>
        public static string GetGWYPersonRight(string specialnodeid)
        {            
            string cname = "OfficerVal";
            specialnodeid = (specialnodeid + "").Replace("'", "''");

            // The s_constant value named OfficerVal is pasted raw into IN (...), so it must be
            // stored as ready-made SQL list text, such as quoted items separated by commas.
            string strSql = "select cvalue from s_constant where cname ='" + cname + "' ";

            object afterResult = DataSource.ExecuteScalar(strSql);
            string returnResult = afterResult + "";
            // An empty setting is replaced by one fixed quoted literal, so the IN list is never
            // empty (IN () is a syntax error) and the query simply matches no a0151 values.
            returnResult = returnResult == "" ? "'abcdefg'" : returnResult;          

            // nodeid and parentnodeid are unqualified here and resolve against A01_Node_R and
            // Z_NodeTree_GBHiber respectively.
            strSql = "SELECT DISTINCT a01.A00 FROM a01 INNER JOIN dbo.A01_Node_R ON dbo.A01.A00 = dbo.A01_Node_R.A00 WHERE a0151 IN (" + returnResult + " ) AND BJXA0109='1' AND ISNULL(a01.bjxa0198, '') <> '2' AND "
                           + "nodeid = '"+specialnodeid+"' UNION "
                        + "SELECT DISTINCT  a01.A00 FROM a01 INNER JOIN dbo.A01_Node_R ON dbo.A01.A00 = dbo.A01_Node_R.A00 INNER JOIN Z_NodeTree_GBHiber zh ON zh.nodeid"
                        + " = A01_Node_R.nodeid WHERE a0151 IN (" + returnResult + " ) AND BJXA0109='1'  AND ISNULL(a01.bjxa0198, '') <> '2' AND parentnodeid = '"+specialnodeid+"'";

            return strSql;
        }

        /// <summary>
        ///  干部授权中，查询当前结点下的所有干部
        /// </summary>
        /// <returns></returns>
        public static string GetOfficerPersonRight()
        {
            // Session-node form of GetOfficerPersonRight; the id read from the session still goes
            // through the quote doubling in the overload.
            return GetOfficerPersonRight(nodeid);
        }

        /// <summary>
        /// Units linked to the given node or to any direct child of it in Z_NodeTree_GBHiber.
        /// Unlike GetUnitRight there is no BJXB0199 filter and no user or system check.
        /// </summary>
        public static string GetOfficerUnitRight(string specialnodeid)
        {
            specialnodeid = (specialnodeid + "").Replace("'", "''");
            string strSql = "select distinct b01_node_r.b00"
                            + " from b01_node_r inner join b01 on "
                            + " b01_node_r.b00 = b01.b00 where b01_node_r.nodeid ='" + specialnodeid + "' union "
                            + " select distinct b01_node_r.b00"
                            + " from b01_node_r inner join b01 on "
                            + " b01_node_r.b00 = b01.b00 inner join Z_NodeTree_GBHiber zh on zh.nodeid"
                            + "=b01_node_r.nodeid  where zh.parentnodeid='" + specialnodeid + "'";
            return strSql;
        }

        public static string GetOfficerUnitRight()
        {
            // Session-node form of GetOfficerUnitRight.
            return GetOfficerUnitRight(nodeid);
        }

        /// <summary>
        /// 单位授权展示 修改
        /// </summary>
        /// <returns></returns>
        public static string GetUnitRight()
        {
            // Unit counterpart of GetPersonRight: the same order of checks (system "1020", then
            // nodetype "1", then "2", then the user-based branch) with b00 keys and BJXB0199 '1'
            // as the unit filter.
            string strSql = "select B00 from B01_JB01_r where 1<>1";


            //结点是否有基本驱动
            string ifHaveJb01 = GetNodeHaveJb01();
            string nodetype=GetNodeNodetype();
            // System "1020" returns units linked to the session node regardless of user or node
            // type.
            if (sysid == "1020")
            {
                strSql = "select distinct b01_node_r.b00"
                + " from b01_node_r inner join b01 on b01.b00=b01_node_r.b00 and b01.BJXB0199='1' where b01_node_r.nodeid='" + nodeid + "'";
                return strSql;
            }

            // Nodetype "1": system "1025" keeps the node filter; every other system gets every
            // unit with BJXB0199 '1', with no node filter.
            if (nodetype == "1")
            {
                if (sysid == "1025")
                {
                    strSql = "select distinct b01_node_r.b00"
                + " from b01_node_r inner join b01 on b01.b00=b01_node_r.b00 and b01.BJXB0199='1' where b01_node_r.nodeid='" + nodeid + "' ";
                }
                else
                    strSql = "select distinct B00 from B01 where b01.BJXB0199='1' ";
                return strSql;
            }

            // Nodetype "2": units linked to the session node or any of its descendants; the list
            // is quoted the same way as in GetPersonRight.
            if (nodetype == "2")
            {
                string liststrnodeid = GetNodeChildren(nodeid, true);
                liststrnodeid = "'" + liststrnodeid.Replace(",", "','") + "'";
                strSql = "select distinct b01.B00 from B01 "
                         + " inner join b01_node_r br on br.b00=b01.b00 where br.nodeid in(" + liststrnodeid + ") and b01.BJXB0199='1' ";
                return strSql;
            }

            // User-based branch. Only "1" and "0" are handled; if the node has no row for the JB01
            // constant, the lookup yields "" and the no-row placeholder is returned.
            if (userid != "")
            {
                if (ifHaveJb01 == "1")
                {
                    // Units carrying a B01_JB01_r code at the node that is inside the user's JB01
                    // rights, which are also linked to the node and have BJXB0199 '1'.
                    strSql = "select distinct B01_JB01_r.B00 from B01_JB01_r "
                         + " inner join  (" + GetJB01Right() + ") JB01_Right "
                         + " on B01_JB01_R.Dmcod=JB01_Right.Dmcod and B01_JB01_R.nodeid ='" + nodeid + "' "
                         + " inner join b01 on b01.b00=B01_JB01_r.b00 and b01.BJXB0199='1' "
                         + " inner join b01_node_r on b01.b00=b01_node_r.b00 and b01_node_r.nodeid='" + nodeid + "' ";

                }
                else if (ifHaveJb01 == "0")
                {
                    strSql = "select distinct b01_node_r.b00"
                + " from b01_node_r inner join b01 on b01.b00=b01_node_r.b00 and b01.BJXB0199='1' where b01_node_r.nodeid='" + nodeid + "'";

                }
            }

            return strSql;
        }

        /// <summary>
        /// 单位授权展示 修改
        /// </summary>
        /// <returns></returns>
        public static string GetUnitRight(string nodeid)
        {
            // The parameter nodeid hides the session property inside this method, so the SQL
            // filters use the passed node. GetNodeHaveJb01, GetNodeNodetype and GetJB01Right still
            // read the session node inside their own bodies, so driver flags, node type and JB01
            // codes come from the session node while the unit filter uses the given one.
            string strSql = "select B00 from B01_JB01_r where 1<>1";
            // Quote-doubled copy for pasting into literals; the raw parameter is still what goes
            // to GetNodeChildren, which escapes its own query.
            string nodeidText = (nodeid + "").Replace("'", "''");


            //结点是否有基本驱动
            string ifHaveJb01 = GetNodeHaveJb01();
            string nodetype = GetNodeNodetype();
            if (sysid == "1020")
            {
                strSql = "select distinct b01_node_r.b00"
                + " from b01_node_r inner join b01 on b01.b00=b01_node_r.b00 and b01.BJXB0199='1' where b01_node_r.nodeid='" + nodeidText + "'";
                return strSql;
            }

            if (nodetype == "1")
            {
                if (sysid == "1025")
                {
                    strSql = "select distinct b01_node_r.b00"
                + " from b01_node_r inner join b01 on b01.b00=b01_node_r.b00 and b01.BJXB0199='1' where b01_node_r.nodeid='" + nodeidText + "' ";
                }
                else
                    strSql = "select distinct B00 from B01 where b01.BJXB0199='1' ";
                return strSql;
            }

            if (nodetype == "2")
            {
                string liststrnodeid = GetNodeChildren(nodeid, true);
                // Each id is quote-doubled before commas become "','", so an id containing a quote
                // cannot end its IN item early.
                liststrnodeid = "'" + liststrnodeid.Replace("'", "''").Replace(",", "','") + "'";
                strSql = "select distinct b01.B00 from B01 "
                         + " inner join b01_node_r br on br.b00=b01.b00 where br.nodeid in(" + liststrnodeid + ") and b01.BJXB0199='1' ";
                return strSql;
            }

            if (userid != "")
            {
                if (ifHaveJb01 == "1")
                {
                    strSql = "select distinct B01_JB01_r.B00 from B01_JB01_r "
                         + " inner join  (" + GetJB01Right() + ") JB01_Right "
                         + " on B01_JB01_R.Dmcod=JB01_Right.Dmcod and B01_JB01_R.nodeid ='" + nodeidText + "' "
                         + " inner join b01 on b01.b00=B01_JB01_r.b00 and b01.BJXB0199='1' "
                         + " inner join b01_node_r on b01.b00=b01_node_r.b00 and b01_node_r.nodeid='" + nodeidText + "' ";

                }
                else if (ifHaveJb01 == "0")
                {
                    strSql = "select distinct b01_node_r.b00"
                + " from b01_node_r inner join b01 on b01.b00=b01_node_r.b00 and b01.BJXB0199='1' where b01_node_r.nodeid='" + nodeidText + "'";

                }
            }

            return strSql;
        }

        /// <summary>
        /// 获取某结点下所有的子结点 和当前结点的组合字符串
        /// </summary>
        /// <param name="nodeid"></param>
        /// <param name="isIncludeParent">是否包括自己</param>
        /// <returns></returns>
        public static string GetNodeChildren(string nodeid, bool isIncludeParent)
        {
            // Depth-first walk over Z_Node_ZENVEREX_R, issuing one query per visited node and
            // recursing into each child. The parent links must form a tree, since a cycle would
            // recurse without end. Example: A has children B and C, and B has child D; B returns
            // "B,D", C returns "C", so A returns "A,B,D,C" with isIncludeParent true.
            string result = nodeid;

            string strSql = "select * from Z_Node_ZENVEREX_R where parentid = '" + (nodeid + "").Replace("'", "''") + "'";

            DataTable afterResult = DataSource.ExecuteQuery(strSql);
            string returnResult;

            if (afterResult.Rows.Count > 0)
            {
                for (int i = 0; i < afterResult.Rows.Count; i++)
                {
                    DataRow itemRow = afterResult.Rows[i];

                    // The recursive call always passes true so every child contributes itself
                    // followed by its own descendants; only the outermost call may drop its own
                    // id.
                    string allChildrenNodeID = GetNodeChildren(itemRow["NodeID"].ToString(), true);

                    if (allChildrenNodeID != "")
                        result = result + "," + allChildrenNodeID;
                }
            }

            // A trailing comma is added so that the Replace below removes the leading "A," even
            // when A has no children: "A" becomes "A," and then "".
            returnResult = result + ",";
            // With isIncludeParent false, "A,B,D,C," loses "A," and the trailing comma, giving
            // "B,D,C". A leaf node gives "".
            result = isIncludeParent ? result : returnResult.Replace(nodeid + ",", "").TrimEnd(new char[] { ',' });

            return result;
        }

        /// <summary>
        /// 判断是结点
        /// </summary>
        /// <param name="nodeid"></param>
        /// <returns></returns>
        public static bool JudgeChildrenNodeid(string nodeid)
        {
            // Compares against the descendants of the session node, excluding the node itself, so
            // passing the session node's own id returns false.
            string parentNode = GetNodeId();
            string allChildren = GetNodeChildren(parentNode, false);
            //不含自己,指定结点是否是子结点
            if (allChildren.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Contains(nodeid))
                return true;

            return false;
        }

        /// <summary>
        /// 基本驱动展示
        /// </summary>
        /// <returns></returns>
        public static string GetJB01Right()
        {
            // JB01 codes of the session node that the user may use: codes granted to any of the
            // user's roles at this node, minus codes the user is personally denied (this denial
            // list is not filtered by node), plus codes personally granted at this node.
            // JB01.NodeID must also equal the session node in both halves.
            string strSql = " select JB01.Dmcod from JB01 where 1<>1";
            if (userid != "")
                strSql = " select JB01.Dmcod from JB01 " +
                         " inner join ( " +
                         " select Bap_Role_JB01_R.Dmcod from Bap_Role_JB01_R inner join Bap_User_Role" +
                         " on Bap_Role_JB01_R.RoleID=Bap_User_Role.Role_ID " +
                         " and Bap_User_Role.User_ID='" + userid + "'    and Bap_Role_JB01_R.NodeID='" + nodeid + "' ) " +
                         " JB01_User_right on JB01.Dmcod=JB01_User_right.Dmcod " +
                         " where JB01.NodeID='" + nodeid + "'" +
                         " and JB01.Dmcod not in" +
                         "(select Dmcod from Bap_User_JB01_R where RightValue='0' and userid='" + userid + "' ) " +
                         " union" +
                         " select JB01.Dmcod from JB01 " +
                         " inner join Bap_User_JB01_R on JB01.Dmcod=Bap_User_JB01_R.Dmcod and JB01.NodeID='" + nodeid + "'" +
                         " and Bap_User_JB01_R.NodeID='" + nodeid + "' and Bap_User_JB01_R.RightValue='1' " +
                         "and Bap_User_JB01_R.userid='" + userid + "' ";

            return strSql;
        }

        /// <summary>
        /// Runs the GetJB01Right query immediately and returns the codes as a ready-made IN list.
        /// Example: rows X and Y give "'X','Y'". It returns "" with an empty userid or no rows, so
        /// a caller must not wrap "" in IN ().
        /// </summary>
        public static string GetJB01Dmcod()
        {
            string strSql = "";
            string dmcods = "";
            if (userid != "")
            {
                // The first half selects isnull(JB01.Dmcod,''), so a null code would come back as
                // an empty item; the union keeps each code once.
                strSql = " select  isnull(JB01.Dmcod,'') from JB01 " +
                         " inner join ( " +
                         " select Bap_Role_JB01_R.Dmcod from Bap_Role_JB01_R inner join Bap_User_Role" +
                         " on Bap_Role_JB01_R.RoleID=Bap_User_Role.Role_ID " +
                         " and Bap_User_Role.User_ID='" + userid + "'    and Bap_Role_JB01_R.NodeID='" + nodeid + "' ) " +
                         " JB01_User_right on JB01.Dmcod=JB01_User_right.Dmcod " +
                         " where JB01.NodeID='" + nodeid + "'" +
                         " and JB01.Dmcod not in" +
                         "(select Dmcod from Bap_User_JB01_R where RightValue='0' and userid='" + userid + "' ) " +
                         " union" +
                         " select JB01.Dmcod from JB01 " +
                         " inner join Bap_User_JB01_R on JB01.Dmcod=Bap_User_JB01_R.Dmcod and JB01.NodeID='" + nodeid + "'" +
                         " and Bap_User_JB01_R.NodeID='" + nodeid + "' and Bap_User_JB01_R.RightValue='1' " +
                         "and Bap_User_JB01_R.userid='" + userid + "' ";

                DataTable ds = DataSource.ExecuteQuery(strSql);
                if (ds.Rows.Count > 0)
                {
                    foreach (DataRow item in ds.Rows)
                    {
                        string item0 = item[0].ToString();
                        if (dmcods == "")
                        {
                            dmcods = item0;
                        }
                        else
                        {
                            // Items are joined with "','" so that wrapping the whole string in one
                            // pair of quotes below quotes every item.
                            dmcods = dmcods + "','" + item0;
                        }
                    }
                }

                if (dmcods != "")
                {
                    // Only a non-empty list gets the outer quotes; an empty result stays "" rather
                    // than becoming "''".
                    dmcods = "'" + dmcods + "'";
                }
            }

            return dmcods;
        }

        /// <summary>
        /// 单位类别驱动
        /// </summary>
        /// <returns></returns>
        public static string GetJB02Right()
        {
            // JB02 codes recorded at the session node for the units returned by GetUnitRight.
            // Building this string runs GetUnitRight's node-constant lookups against the database.
            string strSql = "select Dmcod from b01_jb02_r where 1<>1";
            if (userid != "")
                strSql = "select b01_jb02_r.Dmcod from b01_jb02_r " +
                         " inner join (" + GetUnitRight() + ") JB02_Right" +
                         " on b01_jb02_r.b00=JB02_Right.b00 " +
                         " where b01_jb02_r.NodeID='" + nodeid + "'";
            return strSql;
        }

        /// <summary>
        /// 职务驱动-权限SQL
        /// </summary>
        /// <returns></returns>
        public static string GetJB03Right()
        {
            // Same grant pattern as GetJB01Right for JB03 codes, except that the personal denial
            // list is also limited to the session node, so a denial at another node does not
            // remove a code here.
            string strSql = " select JB03.Dmcod from JB03 where 1<>1";
            if (userid != "")
                strSql = " select JB03.Dmcod from JB03 " +
                         " inner join ( " +
                         " select Bap_Role_JB03_R.Dmcod from Bap_Role_JB03_R inner join Bap_User_Role" +
                         " on Bap_Role_JB03_R.RoleID=Bap_User_Role.Role_ID " +
                         " and Bap_User_Role.User_ID='" + userid + "'    and Bap_Role_JB03_R.NodeID='" + nodeid + "' ) " +
                         " JB03_Role_Right on JB03.Dmcod=JB03_Role_Right.Dmcod " +
                         " where JB03.NodeID='" + nodeid + "'" +
                         " and JB03.Dmcod not in" +
                         "(select Dmcod from Bap_User_JB03_R where RightValue='0' and userid='" + userid + "' and nodeid ='" + nodeid + "' ) " +
                         " union  " +
                         "select JB03.Dmcod from JB03 " +
                         " inner join Bap_User_JB03_R on JB03.Dmcod=Bap_User_JB03_R.Dmcod and JB03.NodeID='" + nodeid + "'" +
                         " and Bap_User_JB03_R.NodeID='" + nodeid + "' " +
                         " and Bap_User_JB03_R.UserID ='" + userid + "' and  Bap_User_JB03_R.RightValue='1' ";
            return strSql;
        }

        /// <summary>
        /// 录入模板权限
        /// </summary>
        /// <returns></returns>
        public static string GetInputTempRight()
        {
            // Systems "1012", "1040" and "1041" look up input template groups under "1011"; any
            // other system uses its own id.
            string system = sysid;
            if (sysid == "1012" || sysid == "1040" || sysid == "1041")
                system = "1011";
         

            string strSql = "select s_Input_Template.InputTemplateID from s_Input_Template where 1<>1";
            if (userid != "")
                
                if (sysid == "1020")
                {
                    // R holds role-granted templates, whatever the role row's RightValue, minus
                    // personal RightValue 0 denials, plus personal grants with any non-zero
                    // RightValue; G then keeps only templates in a group of the chosen system,
                    // which here also applies to personal grants.
                    strSql = " select s_Input_Template.InputTemplateID from s_Input_Template " +
                            " inner join ( "+
                            " select InputTemplateID from BAP_Role_Input_Template_R "+
                            " where "+
                            " BAP_Role_Input_Template_R.RoleID in (select Role_ID from BAP_User_Role where [User_ID]='"+userid+"') and "+
                            " BAP_Role_Input_Template_R.InputTemplateID not in (select InputTemplateID from BAP_User_Input_Template_R where [UserID]='"+userid+"' and RightValue=0) "+
                            " union "+
                            " select InputTemplateID from BAP_User_Input_Template_R where [UserID]='"+userid+"' and RightValue<>0 "+
                            " ) R on R.InputTemplateID=s_Input_Template.InputTemplateID "+
                            " inner join ( "+
                            " select InputTemplateID from s_Input_Template_Group_R "+
                            " where GroupID in (select GroupID from s_Input_Template_Group where [SystemID]='1011')"+
                            " ) G on G.InputTemplateID=s_Input_Template.InputTemplateID ";
                }
                else
                {
                    strSql = " select s_Input_Template.InputTemplateID from s_Input_Template " +
                            " inner join ( " +
                            " select InputTemplateID from BAP_Role_Input_Template_R " +
                            " where " +
                            " BAP_Role_Input_Template_R.RoleID in (select Role_ID from BAP_User_Role where [User_ID]='" + userid + "') and " +
                            " BAP_Role_Input_Template_R.InputTemplateID not in (select InputTemplateID from BAP_User_Input_Template_R where [UserID]='" + userid + "' and RightValue=0) " +
                            " union " +
                            " select InputTemplateID from BAP_User_Input_Template_R where [UserID]='" + userid + "' and RightValue<>0 " +
                            " ) R on R.InputTemplateID=s_Input_Template.InputTemplateID " +
                            " inner join ( " +
                            " select InputTemplateID from s_Input_Template_Group_R " +
                            " where GroupID in (select GroupID from s_Input_Template_Group where [SystemID]='" + system + "')" +
                            " ) G on G.InputTemplateID=s_Input_Template.InputTemplateID ";
                }
            
            return strSql;
        }

        /// <summary>
        /// Person-specific form: a query runs at once to see whether person A00 holds any JB03 code
        /// linked to an input template at the session node. If so, templates must be role-granted,
        /// linked to such a code and in a group of the mapped system. If not, role-granted
        /// templates are returned with no group filter and no personal grants or denials.
        /// </summary>
        public static string GetInputTempRight(string A00)
        {
            string system = sysid;

            if (sysid == "1012" || sysid == "1040" || sysid == "1041")
                system = "1011";

            // Null becomes "" and quotes are doubled before A00 is pasted into both the probe and
            // the returned query.
            A00 = (A00 + "").Replace("'", "''");

            string strSql = "select  s_Input_Template.InputTemplateID from s_Input_Template where 1<>1";
            string strSql1 = "";

            if (userid != "")
            {
                strSql1 = "select distinct s_Input_Temlate_JB03_R.InputTemplateID from s_Input_Temlate_JB03_R inner join a01_jb03_r "
                          + " on s_Input_Temlate_JB03_R.dmcod = a01_jb03_r.dmcod and a01_jb03_r.A00='" + A00 + "' and s_Input_Temlate_JB03_R.NodeID='" + nodeid + "' ";
                // The probe only checks for any row; its SQL text is repeated inside the returned
                // query as the A01_Jb03_InputTemplate join.
                DataTable ds1 = DataSource.ExecuteQuery(strSql1);
                if (ds1.Rows.Count > 0)
                {
                    strSql = " select distinct s_Input_Template.InputTemplateID from s_Input_Template " +
                             " inner join ( select distinct InputTemplateID from BAP_Role_Input_Template_R  " +
                             " inner join BAP_User_Role on " +
                             " BAP_Role_Input_Template_R.RoleID = BAP_User_Role.Role_ID and BAP_User_Role.User_ID='" + userid + "' " +
                             " )  " +
                             " Role_InputTemplate_Right on " +
                             " s_Input_Template.InputTemplateID =Role_InputTemplate_Right.InputTemplateID " +
                             " inner join  " +
                             "(select distinct s_Input_Temlate_JB03_R.InputTemplateID from s_Input_Temlate_JB03_R inner join a01_jb03_r " +
                             " on s_Input_Temlate_JB03_R.dmcod = a01_jb03_r.dmcod and a01_jb03_r.A00='" + A00 + "' and s_Input_Temlate_JB03_R.NodeID='" + nodeid + "' ) " +
                             " A01_Jb03_InputTemplate " +
                             " on A01_Jb03_InputTemplate.InputTemplateID = " +
                             " s_Input_Template.InputTemplateID " +
                             " inner join ( select distinct InputTemplateID from s_Input_Template_Group_R " +
                             " inner join s_Input_Template_Group on " +
                             " s_Input_Template_Group.groupid = s_Input_Template_Group_R.groupid and s_Input_Template_Group.SystemID='" + system + "' " +
                             " ) Group_InputTemplate on " +
                             " Group_InputTemplate.InputTemplateID=s_Input_Template.InputTemplateID ";
                }
                //没有相应得职务驱动查询模板
                else
                {
                    strSql = " select distinct s_Input_Template.InputTemplateID from s_Input_Template " +
                             " inner join ( select distinct InputTemplateID from BAP_Role_Input_Template_R  " +
                             " inner join BAP_User_Role on " +
                             " BAP_Role_Input_Template_R.RoleID = BAP_User_Role.Role_ID and BAP_User_Role.User_ID='" + userid + "' " +
                             " )  " +
                             " Role_InputTemplate_Right on " +
                             " s_Input_Template.InputTemplateID =Role_InputTemplate_Right.InputTemplateID ";
                }
            }

            return strSql;
        }

        /// <summary>
        /// 查询展示-录入模板的相应权限
        /// </summary>
        /// <returns></returns>
        public static string GetPersonInputTemplate(string A00)
        {

            // Returns InputTemplateID, templatename and rightvalue for person A00 at the session
            // node. Which inner query is used depends on whether the person's node link row has pk
            // set, on the z_nodetree node type, on whether the person holds template-linked JB03
            // codes, and on the node-constant node type.
            string system = sysid;

            if (sysid == "1012" || sysid == "1040" || sysid == "1041")
                system = "1011";

            A00 = (A00 + "").Replace("'", "''");

            // Two different lookups: nodetype comes from the node constants through
            // GetNodeNodetype, nodetye from z_nodetree through GetNodeType; they are tested in
            // different branches.
            string nodetype = GetNodeNodetype();
            string nodetye = GetNodeType();

            string isedit = "0";
            string isjb03person = "";
            string whereresult = "";

            // A bit column comes back as a bool whose text is "True" or "False", hence the
            // lower-case comparison; a numeric 1 also counts. No link row gives "", which counts
            // as not editable.
            isedit = DataSource.ExecuteScalar("select pk from a01_node_r where a00 = '" + A00 + "' and nodeid = '" + nodeid + "'") + "";
            if (isedit.ToLower() == "true" || isedit == "1")
            {
                isedit = "1";
            }
            else
            {
                isedit = "0";
            }
            
            if (isedit == "1")
            {
                isjb03person = "select count(*) from s_Input_Temlate_JB03_R inner join a01_jb03_r "
                             + " on s_Input_Temlate_JB03_R.dmcod = a01_jb03_r.dmcod "
                             + " and a01_jb03_r.A00='" + A00 + "' and s_Input_Temlate_JB03_R.NodeID='" + nodeid + "'";

                //有职务要求动驱动
                if (nodetye == "1" && (int)DataSource.ExecuteScalar(isjb03person) > 0)
                {
                    // JB03 path: role-granted templates linked to one of the person's JB03 codes
                    // at the node and in a group of the mapped system. rightvalue comes from the
                    // role rows, so a template granted by two roles can appear twice until the
                    // grouping at the end.
                    whereresult = " select distinct s_Input_Template.InputTemplateID as InputTemplateID,s_Input_Template.templatename as templatename,Role_InputTemplate_Right.rightvalue as rightvalue,s_Input_Template.porder from s_Input_Template"
                                 + " inner join ( select distinct InputTemplateID,BAP_Role_Input_Template_R.rightvalue "
                                 + " from BAP_Role_Input_Template_R  "
                                 + " inner join BAP_User_Role on "
                                 + " BAP_Role_Input_Template_R.RoleID = BAP_User_Role.Role_ID and BAP_User_Role.User_ID='" + userid + "' "
                                 + " )  "
                                 + " Role_InputTemplate_Right on "
                                 + " s_Input_Template.InputTemplateID =Role_InputTemplate_Right.InputTemplateID "
                                 + " inner join  "
                                 + "(select distinct s_Input_Temlate_JB03_R.InputTemplateID from s_Input_Temlate_JB03_R inner join a01_jb03_r "
                                 + " on s_Input_Temlate_JB03_R.dmcod = a01_jb03_r.dmcod and a01_jb03_r.A00='" + A00 + "' and s_Input_Temlate_JB03_R.NodeID='" + nodeid + "' ) "
                                 + " A01_Jb03_InputTemplate "
                                 + " on A01_Jb03_InputTemplate.InputTemplateID = "
                                 + " s_Input_Template.InputTemplateID "
                                 + " inner join ( select distinct InputTemplateID from s_Input_Template_Group_R "
                                 + " inner join s_Input_Template_Group on "
                                 + " s_Input_Template_Group.groupid = s_Input_Template_Group_R.groupid and s_Input_Template_Group.SystemID='" + system + "' "
                                 + " ) Group_InputTemplate on "
                                 + " Group_InputTemplate.InputTemplateID=s_Input_Template.InputTemplateID ";//有职务驱动

                }
                else
                {
                    // Editable person without template-linked JB03 codes: the same role, denial
                    // and personal-grant set as GetInputTempRight, carrying each source's
                    // rightvalue, limited to groups of the mapped system.
                    whereresult = " select s_Input_Template.InputTemplateID as InputTemplateID,s_Input_Template.templatename as templatename,r.rightvalue as rightvalue,s_Input_Template.porder as porder  from s_Input_Template "
                                  + " inner join ( "
                                  + " select BAP_Role_Input_Template_R.InputTemplateID,BAP_Role_Input_Template_R.rightvalue as rightvalue from BAP_Role_Input_Template_R"
                                  + " where "
                                  + " BAP_Role_Input_Template_R.RoleID in (select Role_ID from BAP_User_Role where [User_ID]='" + userid + "') and "
                                  + " BAP_Role_Input_Template_R.InputTemplateID not in (select InputTemplateID from BAP_User_Input_Template_R where [UserID]='" + userid + "' and RightValue=0) "
                                  + " union "
                                  + " select BAP_User_Input_Template_R.InputTemplateID,BAP_User_Input_Template_R.rightvalue from BAP_User_Input_Template_R where [UserID]='" + userid + "' and RightValue<>0 "
                                  + " ) R on R.InputTemplateID=s_Input_Template.InputTemplateID "
                                  + " inner join ( "
                                  + " select InputTemplateID from s_Input_Template_Group_R "
                                  + " where GroupID in (select GroupID from s_Input_Template_Group where [SystemID]='" + system + "')"
                                  + " ) G on G.InputTemplateID=s_Input_Template.InputTemplateID ";
                }
            }
            else
            {
                // Person not editable at this node. With node-constant type "0", rights come from
                // the person's own A01_infoset_modify_r rows at the node; otherwise all permitted
                // templates are listed with rightvalue fixed to '1'.
                if (nodetype == "0")
                {
                    whereresult = "select s_Input_Template.InputTemplateID as InputTemplateID,s_Input_Template.templatename as templatename,A01_infoset_modify_r.rightvalue as rightvalue,s_Input_Template.porder as porder  from s_input_template"
                            + " inner join (select inputtemplateid,rightvalue from A01_infoset_modify_r where A00='" + A00 + "' and nodeid='" + nodeid + "' )         A01_infoset_modify_r on A01_infoset_modify_r.inputtemplateid=s_input_template.inputtemplateid "
                    + " inner join (select InputTemplateID from s_Input_Template_Group_R "
                    + " where GroupID in (select GroupID from s_Input_Template_Group where [SystemID]='" + system + "')"
                    + " ) G on G.InputTemplateID=s_Input_Template.InputTemplateID  ";
                }
                else
                {
                    whereresult = " select s_Input_Template.InputTemplateID as InputTemplateID,s_Input_Template.templatename as templatename,'1' as rightvalue,s_Input_Template.porder as porder  from s_Input_Template "
                              + " inner join ( "
                              + " select BAP_Role_Input_Template_R.InputTemplateID,BAP_Role_Input_Template_R.rightvalue as rightvalue from BAP_Role_Input_Template_R"
                              + " where "
                              + " BAP_Role_Input_Template_R.RoleID in (select Role_ID from BAP_User_Role where [User_ID]='" + userid + "') and "
                              + " BAP_Role_Input_Template_R.InputTemplateID not in (select InputTemplateID from BAP_User_Input_Template_R where [UserID]='" + userid + "' and RightValue=0) "
                              + " union "
                              + " select BAP_User_Input_Template_R.InputTemplateID,BAP_User_Input_Template_R.rightvalue from BAP_User_Input_Template_R where [UserID]='" + userid + "' and RightValue<>0 "
                              + " ) R on R.InputTemplateID=s_Input_Template.InputTemplateID "
                              + " inner join ( "
                              + " select InputTemplateID from s_Input_Template_Group_R " 
                              + " where GroupID in (select GroupID from s_Input_Template_Group where [SystemID]='" + system + "')"
                              + " ) G on G.InputTemplateID=s_Input_Template.InputTemplateID    ";


                }
            }
            // Collapses duplicates to one row per template, keeping the largest rightvalue; porder
            // is dropped here. Example: a template reached through two roles with rightvalue 0 and
            // 1 ends up as one row with 1.
            whereresult = "select InputTemplateID,templatename,max(rightvalue) as rightvalue from ("+whereresult+") a group by InputTemplateID,templatename";

            return whereresult;
        }

        /// <summary>
        /// 返回nodeid
        /// </summary>
        /// <returns></returns>
        public static string GetNodeId()
        {

            // Exposes the session node id, already turned into "" when missing.
            return nodeid;
        }

        /// <summary>
        /// 返回userid
        /// </summary>
        /// <returns></returns>
        public static string GetUserId()
        {

            // Exposes the session user id; "" means no user.
            return userid;
        }

        /// <summary>
        /// Exposes the session system id used in the literal comparisons throughout this class.
        /// </summary>
        public static string GetSysID()
        {
            return sysid;
        }

        /// <summary>
        /// Template type codeids holding at least one query template the user may use. The inner
        /// template set repeats GetTemplateRight's general branch and always filters on the session
        /// sysid, with no "1020" to "1011" mapping.
        /// </summary>
        public static string GetTemplateTypeRight()
        {
            string strSql = "select codeid from BAP_CT_QUERY_TEMPLATE_TYPE where 1<>1";
            if (userid != "")
                strSql = "select distinct BAP_CT_QUERY_TEMPLATE_TYPE.codeid from BAP_CT_QUERY_TEMPLATE_TYPE" +
                         " inner join  BAP_Query_Template_Group_R " +
                         " on BAP_Query_Template_Group_R.groupid=BAP_CT_QUERY_TEMPLATE_TYPE.codeid " +
                         " inner join (select distinct BAP_Query_template.TemplateID from BAP_Query_template " +
                         " inner join(" +
                         " select bap_role_Query_template_R.QueryTemplateID from bap_role_Query_template_R " +
                         " inner join bap_user_role on bap_role_Query_template_R.RoleID=Bap_User_Role.Role_ID" +
                         " and Bap_User_Role.User_ID='" + userid + "'" +
                         " ) r on BAP_Query_template.TemplateID = r.QueryTemplateID " +

                         " inner join(" +
                         " select bap_query_template_group_r.QueryTemplateID from bap_query_template_group_r" +
                         " inner join BAP_CT_QUERY_TEMPLATE_TYPE on bap_query_template_group_r.groupid=BAP_CT_QUERY_TEMPLATE_TYPE.codeid" +
                         "  and BAP_CT_QUERY_TEMPLATE_TYPE.systemid='" + sysid + "'" +
                         " ) s on BAP_Query_template.TemplateID = s.QueryTemplateID" +
                         " where  BAP_Query_template.TemplateID not in(" +
                         " select bap_user_Query_template_R.QueryTemplateID from bap_user_Query_template_R" +
                         " where RightValue='0' and userid='" + userid + "'" +
                         " )" +
                         " union" +
                         " select BAP_Query_template.TemplateID from BAP_Query_template" +
                         " inner join bap_user_Query_template_R" +
                         " on BAP_Query_template.TemplateID=bap_user_Query_template_R.QueryTemplateID" +
                         " where bap_user_Query_template_R.RightValue='1' and bap_user_Query_template_R.userid='" + userid + "' " +
                         " )  as rightTemplate on rightTemplate.TemplateID=BAP_Query_Template_Group_R.QueryTemplateid ";
            return strSql;
        }

        /// <summary>
        /// Reversible encoding, not a cipher: the text's bytes in Encoding.Default (the ANSI code
        /// page on .NET Framework, UTF-8 on .NET Core) are Base64-encoded and each "+" becomes
        /// "%2B" so it survives in a URL query string. "/" and "=" are left alone. Example: "~~~"
        /// is the bytes 7E 7E 7E, which encode to "fn5+" and are returned as "fn5%2B".
        /// </summary>
        public static string encryptString(string str)
        {
            return Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(str)).Replace("+", "%2B");
        }

    }
}
