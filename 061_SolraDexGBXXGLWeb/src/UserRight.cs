/*
 * Builds SQL SELECT text that limits people, units, code sets, fields, templates and functions to
 * what the logged-in user may see or edit, using the USER_ID, NODE_ID and SYSTEM_ID values held in
 * the web session. Most methods return query strings that callers embed as subqueries, joins or IN
 * lists. The composite builders nest the small ones: GetPersonRight wraps GetJB01Right and
 * GetJB03Right, and GetInfsetRight wraps GetFieldsRight, which wraps GetFieldSysIDRight. A few
 * methods run queries at once through DataSource: the node-flag lookups, baomijuRight,
 * GetNodeChildren, GetJB01Dmcod and the template existence checks. The node flags are cached in
 * session on first use, so a node setting that changes later is not seen while the cached value
 * stays there. Without a logged-in user, most builders return a query with the expected column and
 * `where 1<>1`, which yields no rows.
 */
using System;
using System.Data;
using System.Text;
using System.Web;

namespace SolraDex.GBXXGL.Web
{
    /// <summary>
    /// Holds no instance state: every member is static and reads the current request's session, so
    /// calls made outside a request that has session state throw instead of returning a value.
    /// </summary>
    public class UserRight
    {

        /// <summary>
        /// Read from session on every access and never kept in a field. Concatenating with "" turns
        /// a missing USER_ID (null) into "", and that empty string is the value the builders test
        /// to mean no user is logged in.
        /// </summary>
        private static string userid
        {
            get { return HttpContext.Current.Session["USER_ID"] + ""; }
        }

        /// <summary>
        /// Session NODE_ID, or "" when it is absent. It is spliced into most queries as the node
        /// filter, and it is the node whose flags are cached under the Node_* session keys.
        /// </summary>
        private static string nodeid
        {
            get { return HttpContext.Current.Session["NODE_ID"] + ""; }
        }

        /// <summary>
        /// Session SYSTEM_ID, or "" when it is absent. Branches compare it with the literals
        /// "1020", "1014" and "1025" to pick a query shape, and several queries also filter by it
        /// directly.
        /// </summary>
        private static string sysid
        {
            get { return HttpContext.Current.Session["SYSTEM_ID"] + ""; }
        }

        /// <summary>
        /// Doubles each single quote so that a value can sit inside a '...' SQL literal; for
        /// example O'Neil becomes O''Neil. A null input returns null, and string concatenation then
        /// renders it as nothing between the quotes.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 判断当前登录用户的机构是否有JB01的合集
        /// </summary>
        public static string GetNodeHaveJb01()
        {
            // An empty stored value counts as not cached. If the lookup itself also yields "" (for
            // example when no row matches), "" is stored, so the query runs again on the next
            // call.
            string returnstr = HttpContext.Current.Session["Node_HasJB01"] + "";
            if (returnstr == "") HttpContext.Current.Session["Node_HasJB01"] = returnstr = GetNodeHaveJb01(nodeid); // nothing in the code fills the flag: read the login node's setting
            return returnstr;
        }

        //特定机构
        public static string GetNodeHaveJb01(string cnodeid)
        {
            // isnull maps a NULL cvalue to '0'. When the node has no row at all, the result is
            // whatever ExecuteScalar returns, and the line below turns null into "". TOP 1 with
            // the ascending ORDER BY PORDER picks the lowest-ordered row when there are several.
            string sql = "select top 1 isnull(cvalue,'0') from S_NODE_CONSTANT_R where nodeconstantid='{9128AF02-96E5-4DCE-866A-58EB4E5455B2}' and nodeid='" + EscapeSql(cnodeid) + "' ORDER BY PORDER";
            // Adding "" turns a null scalar into an empty string, so callers can compare the
            // result with "1", "0" or "" without a null check.
            string returnstr = DataSource.ExecuteScalar(sql) + "";
            return returnstr;
        }

        /// <summary>
        /// 判断当前登录用户的机构是否有JB03的合集
        /// </summary>
        public static string GetNodeHaveJb03()
        {
            // Uses the same caching scheme as GetNodeHaveJb01, under its own session key.
            // GetPersonRight and GetPersonEditRight read this flag to decide whether JB03 codes
            // must be joined.
            string returnstr = HttpContext.Current.Session["Node_HasJB03"] + "";
            if (returnstr == "") HttpContext.Current.Session["Node_HasJB03"] = returnstr = GetNodeHaveJb03(nodeid); // nothing in the code fills the flag: read the login node's setting
            return returnstr;
        }

        //特定机构
        public static string GetNodeHaveJb03(string cnodeid)
        {
            // Differs from GetNodeHaveJb01(string) only in the node constant id it reads from
            // S_NODE_CONSTANT_R.
            string sql = "select top 1 isnull(cvalue,'0') from S_NODE_CONSTANT_R where nodeconstantid='{64D08F36-AE27-448D-8CC2-643BB2C1E15E}' and nodeid='" + EscapeSql(cnodeid) + "' ORDER BY PORDER";
            string returnstr = DataSource.ExecuteScalar(sql) + "";
            return returnstr;
        }

        /// <summary>
        /// 判断当前登录用户的机构是否有JB02的合集
        /// </summary>
        public static string GetNodeHaveJb02()
        {
            // Uses the same cache-then-lookup scheme under the session key Node_HasJB02.
            string returnstr = HttpContext.Current.Session["Node_HasJB02"] + "";
            if (returnstr == "") HttpContext.Current.Session["Node_HasJB02"] = returnstr = GetNodeHaveJb02(nodeid); // nothing in the code fills the flag: read the login node's setting
            return returnstr;
        }

        //特定机构
        public static string GetNodeHaveJb02(string cnodeid)
        {
            // Reads a third node constant from the same table. A missing row or a NULL value
            // reaches the caller as "" or '0', as in the other two lookups.
            string sql = "select top 1 isnull(cvalue,'0') from S_NODE_CONSTANT_R where nodeconstantid='{88F4C1E8-1313-4B3E-B36E-817A1009D9BC}' and nodeid='" + EscapeSql(cnodeid) + "' ORDER BY PORDER";
            string returnstr = DataSource.ExecuteScalar(sql) + "";
            return returnstr;
        }

        /// <summary>
        /// 判断当前登录用户的机构是否是全宗，强制设置为0
        /// </summary>
        public static string GetNodeNodetype()
        {
            // Cached under Node_IsQY. The value picks the branch in the person and unit builders:
            // "1" and "2" select special query shapes, and any other value takes the JB01/JB03
            // path.
            string returnstr = HttpContext.Current.Session["Node_IsQY"] + "";
            if (returnstr == "") HttpContext.Current.Session["Node_IsQY"] = returnstr = GetNodeNodetype(nodeid); // nothing in the code fills the flag: read the login node's setting
            // Ensures that callers never receive "", so a node without this setting is handled as
            // type "0" by the branch logic.
            if (returnstr == "")
            {
                returnstr = "0";
            }
            return returnstr;
        }

        //特定机构
        public static string GetNodeNodetype(string cnodeid)
        {
            // There is no isnull here, unlike the Jb lookups. Both a NULL cvalue and a missing row
            // are mapped to "0" by the check below.
            string sql = "select top 1 cvalue from s_node_constant_r where nodeconstantid='C3836BAE-55AC-4C74-B03C-9BEFFEF394C4' and nodeid='" + EscapeSql(cnodeid) + "' order by porder";
            string returnstr = DataSource.ExecuteScalar(sql) + "";
            if (returnstr == "")
            {
                returnstr = "0";
            }
            return returnstr;
        }

        /// <summary>
        /// 判断当前登录用户的机构类型
        /// </summary>
        public static string GetNodeType()
        {
            string returnstr = HttpContext.Current.Session["Node_Type"] + "";
            if (returnstr == "") HttpContext.Current.Session["Node_Type"] = returnstr = GetNodeType(nodeid); // nothing in the code fills the flag: read the login node's setting
            return returnstr;
        }

        //特定机构
        public static string GetNodeType(string cnodeid)
        {
            // Reads nodetype directly from z_nodetree rather than from the node-constant table, so
            // its value is independent of GetNodeNodetype. GetPersonInputTemplate reads both
            // values and tests them separately.
            string sql = "select top 1 nodetype from z_nodetree  where   nodeid='" + EscapeSql(cnodeid) + "' ";
            string returnstr = DataSource.ExecuteScalar(sql) + "";
            return returnstr;
        }

        /// <summary>
        /// 得到指定用户权限且有查看权限的信息集
        /// </summary>
        /// <returns></returns>
        public static string GetInfsetRight()
        {
            // The default returns the tblcod column with no rows. A caller that embeds it in a
            // join or IN clause therefore gets an empty set rather than a syntax error when no
            // user is logged in.
            string str = "select   s_fieldsdefine.tblcod from s_fieldsdefine where 1<>1";
            // GetFieldsRight supplies permitted S_FieldDefineID values as sfdid, and this join
            // maps them to the tblcod each field belongs to. DISTINCT keeps one row per tblcod,
            // although many fields share the same one.
            if (userid != "")
                str = "select distinct s_fieldsdefine.tblcod from s_fieldsdefine  inner join (" +
                    GetFieldsRight() + ") s_infset_temp on s_fieldsdefine.id = s_infset_temp.sfdid  ";
            return str;
        }

        public static string GetFieldSysIDRight()
        {
            // The empty-result default uses the same id column as the joined form, so callers can
            // embed either shape.
            string str = "select s_fielddefine_sysid.id from s_fielddefine_sysid where 1<>1";
            // Effective rights are the role grants minus the user's denials, plus the user's own
            // grants. Example: roles grant F1 and F2, and the user has '0' on F2 and '1' on F3;
            // the first SELECT yields F1 and the UNION adds F3. Both halves keep only fields of
            // the session system, but the denial list has no system filter. SQL Server ignores
            // trailing spaces in =, so '1 ' matches a stored '1'.
            if (userid != "")
                str = "select s_fielddefine_sysid.id as id from s_fielddefine_sysid " +
                  " inner join " +
                  " (  " +
                  "  select bap_role_fieldsdefine_r.fieldid " +
                  "  from bap_role_fieldsdefine_r " +
                  "   inner join bap_user_role " +
                  "  on bap_role_fieldsdefine_r.roleid=Bap_User_Role.Role_ID and Bap_User_Role.User_ID='" + userid + "' and bap_role_fieldsdefine_r.RightValue='1 ' " +
                  " ) r1 on s_fielddefine_sysid.id= r1.fieldid  and s_fielddefine_sysid.systemid='" + sysid + "' where  s_fielddefine_sysid.id not in " +
                  " (select fieldid from bap_user_fieldsdefine_r where  userid='" + userid + "' and rightvalue ='0') " +
                  " union " +
                  " select s_fielddefine_sysid.id " +
                  " from s_fielddefine_sysid " +
                  " inner join bap_user_fieldsdefine_r " +
                  " on s_fielddefine_sysid.id= bap_user_fieldsdefine_r.fieldid and bap_user_fieldsdefine_r.userid = '" + userid + "' and bap_user_fieldsdefine_r.rightvalue='1' " +
                  " and   s_fielddefine_sysid.systemid='" + sysid + "'";
            return str;
        }

        public static string GetFieldsRight()
        {
            // GetInfsetRight nests this query only when userid is set, so its join on the sfdid
            // column never sees this default, whose column is named id.
            string str = "select s_fieldsdefine.id from s_fieldsdefine where 1<>1";
            // DISTINCT collapses several system-specific rows that point to the same
            // S_FieldDefineID into a single sfdid.
            if (userid != "")
                str = "select distinct s_fielddefine_sysid.S_FieldDefineID as sfdid from s_fielddefine_sysid" +
                  " inner join " +
                  "( " + GetFieldSysIDRight() + " )" +
                  " s_fieldsysid_R on s_fielddefine_sysid.id = s_fieldsysid_R.id ";
            return str;
        }

        /// <summary>
        /// 加入了system_id
        /// </summary>
        /// <returns></returns>
        public static string GetTemplateRight()
        {
            // An empty-result default with the TemplateID column, returned when no user is in
            // session.
            string str = "select TemplateID from BAP_Query_template where 1<>1";
            if (userid != "")
            {
                // System "1020" reads the query-template groups registered under system '1011',
                // and every other system uses its own id. Apart from that literal the two branches
                // are identical, so any change to the grant logic has to be made in both.
                if (sysid == "1020")
                {
                    // Role grants carry no RightValue filter. A template must be granted by one of
                    // the user's roles, must belong to a group of the chosen type system and must
                    // not be denied to the user. The UNION adds the user's own '1' grants without
                    // the group/system join, so an explicit user grant appears whatever the
                    // system.
                    str = "select distinct BAP_Query_template.TemplateID from BAP_Query_template " +
                    " inner join" +

                    "(" +

                    " select bap_role_Query_template_R.QueryTemplateID from bap_role_Query_template_R" +
                    " inner join bap_user_role on bap_role_Query_template_R.RoleID=Bap_User_Role.Role_ID and Bap_User_Role.User_ID='" + userid + "' " +

                    " ) r on BAP_Query_template.TemplateID = r.QueryTemplateID " +

                    " inner join" +
                    "(" +
                    " select bap_query_template_group_r.QueryTemplateID from bap_query_template_group_r" +
                    "  inner join BAP_CT_QUERY_TEMPLATE_TYPE on bap_query_template_group_r.groupid=BAP_CT_QUERY_TEMPLATE_TYPE.codeid " +
                    "  and BAP_CT_QUERY_TEMPLATE_TYPE.systemid='1011'" +
                    " ) s on BAP_Query_template.TemplateID = s.QueryTemplateID " +

                    " where " +
                    " BAP_Query_template.TemplateID not in" +
                    "(" +

                    " select bap_user_Query_template_R.QueryTemplateID from bap_user_Query_template_R" +
                    " where RightValue='0' and userid='" + userid + "' " +

                    " )" +

                    " union " +

                    " select BAP_Query_template.TemplateID from BAP_Query_template" +

                    " inner join bap_user_Query_template_R " +
                    " on BAP_Query_template.TemplateID=bap_user_Query_template_R.QueryTemplateID " +

                    " where bap_user_Query_template_R.RightValue='1' and bap_user_Query_template_R.userid='" + userid + "' ";
                }
                else
                {
                    // The same query as the "1020" branch, with the session system id in place of
                    // '1011'.
                    str = "select distinct BAP_Query_template.TemplateID from BAP_Query_template " +
                    " inner join" +

                    "(" +

                    " select bap_role_Query_template_R.QueryTemplateID from bap_role_Query_template_R" +
                    " inner join bap_user_role on bap_role_Query_template_R.RoleID=Bap_User_Role.Role_ID and Bap_User_Role.User_ID='" + userid + "' " +

                    " ) r on BAP_Query_template.TemplateID = r.QueryTemplateID " +

                    " inner join" +
                    "(" +
                    " select bap_query_template_group_r.QueryTemplateID from bap_query_template_group_r" +
                    "  inner join BAP_CT_QUERY_TEMPLATE_TYPE on bap_query_template_group_r.groupid=BAP_CT_QUERY_TEMPLATE_TYPE.codeid " +
                    "  and BAP_CT_QUERY_TEMPLATE_TYPE.systemid='" + sysid + "'" +
                    " ) s on BAP_Query_template.TemplateID = s.QueryTemplateID " +

                    " where " +
                    " BAP_Query_template.TemplateID not in" +
                    "(" +

                    " select bap_user_Query_template_R.QueryTemplateID from bap_user_Query_template_R" +
                    " where RightValue='0' and userid='" + userid + "' " +

                    " )" +

                    " union " +

                    " select BAP_Query_template.TemplateID from BAP_Query_template" +

                    " inner join bap_user_Query_template_R " +
                    " on BAP_Query_template.TemplateID=bap_user_Query_template_R.QueryTemplateID " +

                    " where bap_user_Query_template_R.RightValue='1' and bap_user_Query_template_R.userid='" + userid + "' ";
                }
            }
            return str;
        }

        /// <summary>
        /// 加入权限设置
        /// </summary>
        /// <returns></returns>
        public static string GetDisplayTemplateRight()
        {
            // An empty-result default with the DisplayTemplateID column, used when no user is
            // logged in.
            string str = "select DisplayTemplateID from BAP_Query_Display_template where 1<>1";
            if (userid != "")
            {
                // As in GetTemplateRight, "1020" reads the display-template groups of system
                // '1011'. The two query strings differ only in that literal.
                if (sysid == "1020")
                {
                    // The first SELECT has no DISTINCT, but UNION removes duplicate ids from the
                    // combined result. Pieces such as ")" + "union" are joined without spaces, and
                    // ')union' still parses because the parenthesis ends the token.
                    str = "select BAP_Query_Display_template.DisplayTemplateID from BAP_Query_Display_template " +
                        "inner join" +

                        "(" +

                        " select bap_role_Query_Display_template_R.DisplayTemplateID from bap_role_Query_Display_template_R" +

                        "  inner join bap_user_role on bap_role_Query_Display_template_R.RoleID=Bap_User_Role.Role_ID " +
                        "  and Bap_User_Role.User_ID='" + userid + "'" +

                        ") r on BAP_Query_Display_template.DisplayTemplateID = r.DisplayTemplateID " +

                        "inner join" +
                        "(" +

                        "select BAP_Query_Display_template_group_r.DisplayTemplateID from BAP_Query_Display_template_group_r" +

                        "  inner join BAP_CT_QUERY_TEMPLATE_TYPE on BAP_Query_Display_template_group_r.groupid=BAP_CT_QUERY_TEMPLATE_TYPE.codeid " +
                        "  and BAP_CT_QUERY_TEMPLATE_TYPE.systemid='1011'" +
                        ") s on BAP_Query_Display_template.DisplayTemplateID = s.DisplayTemplateID " +

                        "where BAP_Query_Display_template.DisplayTemplateID not in" +
                        "(" +

                        "select bap_user_Query_Display_template_R.DisplayTemplateID from bap_user_Query_Display_template_R" +
                        "  where RightValue='0' and userid='" + userid + "'" +

                        ")" +
                        "union" +
                        " select BAP_Query_Display_template.DisplayTemplateID from BAP_Query_Display_template" +

                        " inner join bap_user_Query_Display_template_R " +
                        " on BAP_Query_Display_template.DisplayTemplateID=bap_user_Query_Display_template_R.DisplayTemplateID " +

                        " where bap_user_Query_Display_template_R.RightValue='1' " +
                        " and bap_user_Query_Display_template_R.userid='" + userid + "' ";
                }
                else
                {
                    // A mirror of the "1020" branch, grouped by the session system id instead.
                    str = "select BAP_Query_Display_template.DisplayTemplateID from BAP_Query_Display_template " +
                        "inner join" +

                        "(" +

                        " select bap_role_Query_Display_template_R.DisplayTemplateID from bap_role_Query_Display_template_R" +

                        "  inner join bap_user_role on bap_role_Query_Display_template_R.RoleID=Bap_User_Role.Role_ID " +
                        "  and Bap_User_Role.User_ID='" + userid + "'" +

                        ") r on BAP_Query_Display_template.DisplayTemplateID = r.DisplayTemplateID " +

                        "inner join" +
                        "(" +

                        "select BAP_Query_Display_template_group_r.DisplayTemplateID from BAP_Query_Display_template_group_r" +

                        "  inner join BAP_CT_QUERY_TEMPLATE_TYPE on BAP_Query_Display_template_group_r.groupid=BAP_CT_QUERY_TEMPLATE_TYPE.codeid " +
                        "  and BAP_CT_QUERY_TEMPLATE_TYPE.systemid='" + sysid + "'" +
                        ") s on BAP_Query_Display_template.DisplayTemplateID = s.DisplayTemplateID " +

                        "where BAP_Query_Display_template.DisplayTemplateID not in" +
                        "(" +

                        "select bap_user_Query_Display_template_R.DisplayTemplateID from bap_user_Query_Display_template_R" +
                        "  where RightValue='0' and userid='" + userid + "'" +

                        ")" +
                        "union" +
                        " select BAP_Query_Display_template.DisplayTemplateID from BAP_Query_Display_template" +

                        " inner join bap_user_Query_Display_template_R " +
                        " on BAP_Query_Display_template.DisplayTemplateID=bap_user_Query_Display_template_R.DisplayTemplateID " +

                        " where bap_user_Query_Display_template_R.RightValue='1' " +
                        " and bap_user_Query_Display_template_R.userid='" + userid + "' ";
                }
            }
            return str;
        }

        public static string GetFunRight()
        {
            // An empty-result default that keeps the FntID column for callers.
            string str = "select FntID from s_Qry_Function where 1<>1";
            if (userid != "")
                str = "select s_Qry_Function.FntID from s_Qry_Function " +
                    " inner join" +
                    "(" +
                    " select bap_role_Qry_Function_R.FntID from bap_role_Qry_Function_R" +
                    " inner join bap_user_role on bap_role_Qry_Function_R.roleid=Bap_User_Role.Role_ID and Bap_User_Role.User_ID='" + userid + "' " +
                    " and bap_role_Qry_Function_R.rightvalue='1' " +
                    ") r " +
                    " on s_Qry_Function.FntID=r.FntID" +
                    " inner join" +
                    "(" +
                    " select s_Qry_Function_SystemID_R.FntID from s_Qry_Function_SystemID_R" +
                    " where SystemID='" + sysid + "' " +
                    ") s" +
                    " on s_Qry_Function.FntID=s.FntID" +
                    " where s_Qry_Function.FntID" +
                    " not in" +
                    "(" +
                    " select FntID from bap_User_Qry_Function_R" +

                    " where RightValue='0' and userid='" + userid + "'" +
                    ")" +
                    "union " +
                    " select s_Qry_Function.FntID from s_Qry_Function" +
                    " inner join bap_user_Qry_Function_R " +
                    " on s_Qry_Function.FntID=bap_user_Qry_Function_R.FntID" +
                    " where bap_user_Qry_Function_R.RightValue='1' and bap_user_Qry_Function_R.userid='" + userid + "' ";
            return str;
        }
        /// <summary>
        /// 获取当前用户通过职务类别分类查看到的人员，应该用于学生登记系统
        /// </summary>
        /// <returns></returns>
        public static string GetHoubeiPersonRight()
        {
            // Returns no persons unless every condition below holds.
            string str = "select a00 from a01 where 1<>1 ";
            string dmcode = GetNodeHaveJb01();
            string a3code = GetNodeHaveJb03();
            string nodeTtype = GetNodeNodetype();
            // All three cached node flags must match: the JB01 set flag "1", the JB03 set flag "1"
            // and the node type "0".
            if (dmcode == "1" && a3code == "1" && nodeTtype == "0")
            {
                // ToUpper makes the match case-insensitive against the upper-case literal. Any
                // other session node keeps the empty query.
                if (nodeid.ToUpper() == "0A6BDA5C-8305-4F5C-B41C-CB0B7157EF84")
                {
                    // Selects persons with JB03 code '06' at that node whose JB01 codes there fall
                    // within GetJB01EditRight. There is no DISTINCT, so a person appears once for
                    // each JB01 row in range.
                    str = "select a01.a00 from a01 " +
                            "  inner join a01_jb03_r ar on ar.a00=a01.a00 and dmcod='06' and nodeid='0A6BDA5C-8305-4F5C-B41C-CB0B7157EF84' " +
                            "  inner join a01_jb01_r cs on cs.a00=a01.a00 and cs.nodeid='0A6BDA5C-8305-4F5C-B41C-CB0B7157EF84' " +
                            "  where cs.dmcod in (" + GetJB01EditRight() + ")";
                }
            }
            return str;
        }

        /// <summary>
        /// 判断当前登录用户可以查看人员的总体权限
        /// </summary>
        /// <returns></returns>
        public static string GetPersonRight_All()
        {
            // The default applies to a session without a user. The union below is still added, but
            // it yields nothing in that case, because GetJB01Right also falls back to its empty
            // query when userid is empty.
            string str = "select a00 from a01_JB01_r where 1<>1";
            if (userid != "")
            {
                str = GetPersonRight();
            }
            // Adds persons from A01_JB01_HuaZhuan_R rows whose dmcod is within the user's JB01
            // view codes and whose status is 1. Their endtime, passed through dbo.DateFmt4, must
            // not be earlier than getdate() passed through the same function. This part has no
            // node filter.
            string bs = "select distinct a00 as a00 from A01_JB01_HuaZhuan_R "
                      + "  inner join (" + GetJB01Right() + ") tbl_jb01 "
                      + "    on  A01_JB01_HuaZhuan_R.dmcod = tbl_jb01.dmcod  and A01_JB01_HuaZhuan_R.status = 1 "
                      + " where dbo.DateFmt4(A01_JB01_HuaZhuan_R.endtime) >= dbo.DateFmt4(getdate()) ";
            // UNION also removes persons that appear in both parts, so each a00 is listed once.
            return str + " union " + bs;
        }

        /// <summary>
        /// 同时支持单位用户和人员用户
        /// </summary>
        /// <returns></returns>
        public static string GetPersonRight()
        {
            // This empty-result default survives only in the last branch, when the session USER_ID
            // is an empty string.
            string str = "select a00 from a01_JB01_r where 1<>1";
            string dmcode = GetNodeHaveJb01();
            string a3code = GetNodeHaveJb03();
            string nodeTtype = GetNodeNodetype();
            // Unlike the userid property, ToString here needs a USER_ID entry in session. Without
            // one, this line throws NullReferenceException before any branch is chosen.
            string userId = System.Web.HttpContext.Current.Session["USER_ID"].ToString();

            // Branch order matters: systems "1020" and "1014" return before the node type is
            // looked at. A type "1" or "2" node under those systems therefore still gets the
            // system-specific query.
            if (sysid == "1020")
            {
                //获取用户是否有权限查看保密局查档的人员
                string cond = "";
                // baomijuRight returns either "" or a comma list of quoted b00 values. A non-empty
                // list excludes persons who have an a02_function row whose a0201b is in the list.
                cond = baomijuRight(userId, "1020");
                if (cond != "")
                {
                    // {0} receives the list unchanged, so 'B1','B2' gives a0201b in('B1','B2').
                    // The quotes come from baomijuRight.
                    string condition = "SELECT  a00 FROM a02_function where   a0201b   in({0})";
                    condition = string.Format(condition, cond);
                    // Selects every person linked to the session node whose bjxa0198 is '1' or
                    // '3', minus the excluded persons. No JB01 or JB03 rights apply under this
                    // system.
                    str = "select distinct a01_node_r.a00 from a01_node_r inner join a01 on "
                        +" a01_node_r.a00 = a01.a00 and (a01.bjxa0198='1' or a01.bjxa0198='3')  and "
                          + " a01_node_r.nodeid ='" + nodeid + "'  and "
                          + " a01_node_r.a00 not in(" + condition + ") ";
                }
                else
                {
                    str = "select distinct a01_node_r.a00 from a01_node_r inner join a01 on "
                     +" a01_node_r.a00 = a01.a00 and (a01.bjxa0198='1' or a01.bjxa0198='3')  and "
                         + " a01_node_r.nodeid ='" + nodeid + "' ";
                }
                return str;
            }
            if (sysid == "1014")
            {
                //获取用户是否有权限查看保密局查档的人员
                string cond = "";
                cond = baomijuRight(userId, "1014");
                if (cond !="")
                {
                    // The clause starts with ' and', so it can be appended straight after the
                    // A01_Node_r join condition in the query below.
                    string condition = " and  a01.a00 NOT IN(  SELECT  a00 FROM a02_function where   a0201b   in({0}) )";
                     condition = string.Format(condition, cond);
                   // A person must be linked to the session node, must have a JB01 code from
                   // GetJB01Right and a JB03 code from GetJB03Right at that node, and must have
                   // bjxa0198 '1' or '3'. The cached node flags are not consulted under this
                   // system.
                   str = "select distinct a01.a00 from a01  inner join A01_Node_r on A01.A00 = A01_node_r.A00 and A01_Node_r.nodeid ='" + nodeid + "'"
                      +condition
                      +"inner join (select a01_JB01_r.a00 from a01_JB01_r inner join   (" + GetJB01Right() + ") JB01_Right on A01_JB01_R.Dmcod=JB01_Right.Dmcod "
                      + " and A01_JB01_R.nodeid  = '" + nodeid + "'  ) A01_JB01_Right on A01.A00=A01_JB01_Right.a00 and (a01.bjxa0198='1' or a01.bjxa0198='3')"
                      + " inner join ( select a01_jb03_r.A00 from a01_jb03_r "
                      + " inner join (" + GetJB03Right() + ") JB03_Right on A01_JB03_R.dmcod = JB03_right.dmcod "
                      + " and A01_JB03_R.nodeid  = '" + nodeid + "' ) A01_JB03_Right  on A01.a00= A01_JB03_Right.a00 ";
                }
                else
                {
                    // The same joins as above, without the exclusion clause.
                    str = "select distinct a01.a00 from a01  inner join A01_Node_r on A01.A00 = A01_node_r.A00 and A01_Node_r.nodeid ='" + nodeid + "'"
                       + "inner join (select a01_JB01_r.a00 from a01_JB01_r inner join   (" + GetJB01Right() + ") JB01_Right on A01_JB01_R.Dmcod=JB01_Right.Dmcod "
                      + " and A01_JB01_R.nodeid  = '" + nodeid + "'  ) A01_JB01_Right on A01.A00=A01_JB01_Right.a00 and (a01.bjxa0198='1' or a01.bjxa0198='3')"
                      + " inner join ( select a01_jb03_r.A00 from a01_jb03_r "
                      + " inner join (" + GetJB03Right() + ") JB03_Right on A01_JB03_R.dmcod = JB03_right.dmcod "
                      + " and A01_JB03_R.nodeid  = '" + nodeid + "' ) A01_JB03_Right  on A01.a00= A01_JB03_Right.a00  ";
                }
                return str;
            }
            // For node type "1", the person must be linked to the session node only in system
            // "1025".
            if (nodeTtype == "1")
            {
                if (sysid == "1025")
                {
                    // System "1025": persons at the session node who hold an a02_function row
                    // whose a0201b is a unit linked to the same node with BJXB0199 '1'. DISTINCT
                    // lists a person once, even when they have several such rows.
                    str = "select distinct a01_node_r.a00 from a01_node_r inner join a01 on "
                        + " a01_node_r.a00 = a01.a00 and (a01.bjxa0198='1' or a01.bjxa0198='3')  and "
                          + " a01_node_r.nodeid ='" + nodeid + "' "
                          + " inner join a02_function af on af.a00=a01.a00 "
                          + " inner join b01_node_r br on br.b00=af.a0201b and br.nodeid ='" + nodeid + "' "
                          + " inner join b01  as b01 on b01.b00=br.b00 and b01.BJXB0199='1' ";//只能查看本单位的
                }
                else
                {
                    // With no node restriction, this selects persons of any node whose JB03 code
                    // is in the user's JB03 codes and below 50 as an integer; '06' passes and '52'
                    // does not. A non-numeric code from GetJB03Right can make the CAST fail with a
                    // conversion error.
                    if (a3code == "1")
                    {
                        string sub = GetJB03Right();

                        str = "select distinct a01.a00 from a01 inner join a01_jb03_r on a01.a00=a01_jb03_r.a00 "
                            + " inner join (" + sub + ") UserJb03Right on a01_jb03_r.dmcod=UserJb03Right.dmcod and  CAST(UserJb03Right.dmcod as int)<50 "
                            + " where (a01.bjxa0198='1' or a01.bjxa0198='3') ";
                    }
                    else
                    {
                        // When the JB03 flag is not "1", this returns every person with bjxa0198
                        // '1' or '3', from any node.
                        str = "select distinct A00 from a01  where (a01.bjxa0198='1' or a01.bjxa0198='3') ";
                    }
                }
                return str;
            }
            //预编机构下的分编机构的人员也可以读取
            else if (nodeTtype == "2")
            {
                // GetNodeChildrenStr returns SQL, not ids. The IN clause covers the session node
                // and its direct children in Z_NodeTree_GBHiber, one level deep.
                string subnodes = GetNodeChildrenStr(nodeid, true);
                str = "select distinct a01.A00 from a01  inner join a01_node_r ar on ar.a00=a01.a00 where ar.nodeid in (" + subnodes + ") and (a01.bjxa0198='1' or a01.bjxa0198='3') ";
                return str;
            }
            else
            {
                // An empty USER_ID string leaves the empty-result default in place.
                if (userId != "")
                {
                    // JB01 flag "1": persons at the node need a JB01 code in the user's view
                    // codes. If the JB03 flag is also "1", they need a JB03 code from GetJB03Right
                    // as well. Both subqueries filter the code rows by the session node.
                    if (dmcode == "1")
                    {
                        if (a3code == "1")
                        {
                            str = "select distinct a01.a00 from a01  inner join A01_Node_r  "
                                 + "on A01.A00 = A01_node_r.A00 and A01_Node_r.nodeid ='" + nodeid + "' "
                                  + "  inner join ("
                                 + "       select a01_JB01_r.a00 from a01_JB01_r inner join (" + GetJB01Right() + ") JB01_Right on A01_JB01_R.Dmcod="
                                 + "       JB01_Right.Dmcod   and A01_JB01_R.nodeid  = '" + nodeid + "' ) A01_JB01_Right "
                                 + "on A01.A00=A01_JB01_Right.a00 and (a01.bjxa0198='1' or a01.bjxa0198='3')  "
                                 + " inner join ( "
                                 + "         select a01_jb03_r.A00 from a01_jb03_r  "
                                 + "   inner join " +
                                 "           (" + GetJB03Right() + ") JB03_Right on A01_JB03_R.dmcod = JB03_right.dmcod"
                                 + "   and A01_JB03_R.nodeid  = '" + nodeid + "' ) A01_JB03_Right  on A01.a00= A01_JB03_Right.a00 ";
                            // At this one node, a person whose bjxa0110 is '06' is dropped when
                            // any of their JB01 rows there has a code outside GetJB01EditRight.
                            // Example: a person with codes 01 and 02, where the user may edit only
                            // 01, is excluded.
                            if (nodeid.ToUpper() == "0A6BDA5C-8305-4F5C-B41C-CB0B7157EF84")
                            {
                                str = str + "where a01.a00 not in ( "
                                + "  select a01.a00 from a01  "
                                + "  inner join a01_jb01_r cs on cs.a00=a01.a00 and cs.nodeid='0A6BDA5C-8305-4F5C-B41C-CB0B7157EF84' "
                                + "  where a01.bjxa0110='06' and cs.dmcod not in ("+GetJB01EditRight() +"))";
                            }
                        }
                        else
                        {
                            // When only the JB01 flag is "1", the JB03 join is left out.
                            str = "select distinct a01.a00 from a01 inner join A01_Node_r "
                                + "  on A01.A00 = A01_node_r.A00 and A01_Node_r.nodeid ='" + nodeid + "' "
                                + " inner join ( "
                                + "           select a01_JB01_r.a00 from a01_JB01_r inner join   "
                                + " (" + GetJB01Right() + ") JB01_Right on A01_JB01_R.Dmcod=JB01_Right.Dmcod "
                                + " and A01_JB01_R.nodeid  = '" + nodeid + "' ) A01_JB01_Right on A01.A00=A01_JB01_Right.a00 and (a01.bjxa0198='1' or a01.bjxa0198='3')";
                        }

                    }
                    else
                    {
                        if (a3code == "1")
                        {
                            // When only the JB03 flag is "1", this selects persons at the node
                            // that have a JB03 code from GetJB03Right.
                            str = "select distinct a01.a00 from a01  inner join a01_node_r  "
                                 + " on  a01_node_r.a00 = a01.a00 and (a01.bjxa0198='1' or a01.bjxa0198='3')  "
                                 +" and  a01_node_r.nodeid ='" + nodeid + "'"
                                 + " inner join ( select a01_jb03_r.A00 from a01_jb03_r  inner join "
                                 + "(" + GetJB03Right() + ") JB03_Right "
                                 + "on A01_JB03_R.dmcod = JB03_right.dmcod" 
                                 + " and A01_JB03_R.nodeid  = '" + nodeid + "' ) A01_JB03_Right  "
                                 + "on A01.a00= A01_JB03_Right.a00 ";
                        }
                        else
                        {
                            // With neither flag set, this returns every person in A01, with no
                            // node or bjxa0198 filter. GetPersonEditRight keeps both of those
                            // filters in the same case.
                            str = "select distinct a00 from A01 ";
                        }
                    }
                }
                return str;
            }
        }

        /// <summary>
        /// Follows the same branch order as GetPersonRight, but uses GetJB01EditRight wherever JB01
        /// codes decide the result. JB03 checks still use GetJB03Right, so only the JB01 side is
        /// narrowed to edit-level codes.
        /// </summary>
        public static string GetPersonEditRight()
        {
            string str = "select a00 from a01_JB01_r where 1<>1";
            string dmcode = GetNodeHaveJb01();
            string a3code = GetNodeHaveJb03();
            string nodeTtype = GetNodeNodetype();
            string userId = System.Web.HttpContext.Current.Session["USER_ID"].ToString();
            // The "1020" branch builds the same query as in GetPersonRight. The "1014" branch
            // differs only in its JB01 subquery.
            if (sysid == "1020")
            {
                //获取用户是否有权限查看保密局查档的人员
                string cond = "";
                cond = baomijuRight(userId, "1020");
                if (cond != "")
                {
                    string condition = "SELECT  a00 FROM a02_function where   a0201b   in({0})";
                    condition = string.Format(condition, cond);
                   
                    str = "select distinct a01_node_r.a00 from a01_node_r inner join a01 on "
                        + " a01_node_r.a00 = a01.a00 and (a01.bjxa0198='1' or a01.bjxa0198='3')  and "
                          + " a01_node_r.nodeid ='" + nodeid + "'  and "
                          + " a01_node_r.a00 not in(" + condition + ") ";
                }
                else
                {
                    str = "select distinct a01_node_r.a00 from a01_node_r inner join a01 on "
                     + " a01_node_r.a00 = a01.a00 and (a01.bjxa0198='1' or a01.bjxa0198='3')  and "
                         + " a01_node_r.nodeid ='" + nodeid + "' ";
                }
                return str;
            }
            if (sysid == "1014")
            {
                //获取用户是否有权限查看保密局查档的人员
                string cond = "";
                cond = baomijuRight(userId, "1014");
                if (cond != "")
                {
                    string condition = " and  a01.a00 NOT IN(  SELECT  a00 FROM a02_function where   a0201b   in({0}) )";
                    condition = string.Format(condition, cond);
                     
                    // Has the same shape as the view query, but the JB01 codes come from
                    // GetJB01EditRight. Only role values NULL or '2' and user grants of '2' count.
                    str = "select distinct a01.a00 from a01  inner join A01_Node_r on A01.A00 = A01_node_r.A00 and A01_Node_r.nodeid ='"
                      + nodeid + "'"
                      + condition
                      + "inner join (select a01_JB01_r.a00 from a01_JB01_r inner join   (" + GetJB01EditRight() + ") JB01_Right on A01_JB01_R.Dmcod=JB01_Right.Dmcod "
                      + " and A01_JB01_R.nodeid  = '" + nodeid + "'  ) A01_JB01_Right on A01.A00=A01_JB01_Right.a00 and (a01.bjxa0198='1' or a01.bjxa0198='3')"
                      + " inner join ( select a01_jb03_r.A00 from a01_jb03_r "
                      + " inner join (" + GetJB03Right() + ") JB03_Right on A01_JB03_R.dmcod = JB03_right.dmcod "
                      + " and A01_JB03_R.nodeid  = '" + nodeid + "' ) A01_JB03_Right  on A01.a00= A01_JB03_Right.a00   ";
                }
                else
                {
                    str = "select distinct a01.a00 from a01  inner join A01_Node_r on A01.A00 = A01_node_r.A00 and A01_Node_r.nodeid ='" + nodeid + "'"
                       + "inner join (select a01_JB01_r.a00 from a01_JB01_r inner join   (" + GetJB01EditRight() + ") JB01_Right on A01_JB01_R.Dmcod=JB01_Right.Dmcod "
                      + " and A01_JB01_R.nodeid  = '" + nodeid + "'  ) A01_JB01_Right on A01.A00=A01_JB01_Right.a00 and (a01.bjxa0198='1' or a01.bjxa0198='3')"
                      + " inner join ( select a01_jb03_r.A00 from a01_jb03_r "
                      + " inner join (" + GetJB03Right() + ") JB03_Right on A01_JB03_R.dmcod = JB03_right.dmcod "
                      + " and A01_JB03_R.nodeid  = '" + nodeid + "' ) A01_JB03_Right  on A01.a00= A01_JB03_Right.a00  ";
                }
                return str;
            }
                // Node types "1" and "2" build exactly the same queries as in GetPersonRight, and
                // edit-level codes play no part there.
                if (nodeTtype == "1")
                {
                    if (sysid == "1025")
                    {
                        str = "select distinct a01_node_r.a00 from a01_node_r inner join a01 on "
                            + " a01_node_r.a00 = a01.a00 and (a01.bjxa0198='1' or a01.bjxa0198='3')  and "
                              + " a01_node_r.nodeid ='" + nodeid + "' "
                              + " inner join a02_function af on af.a00=a01.a00 "
                              + " inner join b01_node_r br on br.b00=af.a0201b and br.nodeid ='" + nodeid + "' "
                              + " inner join b01  as b01 on b01.b00=br.b00 and b01.BJXB0199='1' ";//只能查看本单位的
                    }
                    else
                    {
                        if (a3code == "1")
                        {
                            string sub = GetJB03Right();

                            str = "select distinct a01.a00 from a01 inner join a01_jb03_r on a01.a00=a01_jb03_r.a00 "
                                + " inner join (" + sub + ") UserJb03Right on a01_jb03_r.dmcod=UserJb03Right.dmcod and  CAST(UserJb03Right.dmcod as int)<50 "
                                + " where (a01.bjxa0198='1' or a01.bjxa0198='3') ";
                        }
                        else
                        {
                            str = "select distinct A00 from a01  where (a01.bjxa0198='1' or a01.bjxa0198='3') ";
                        }
                    }
                    return str;
                }
                //预编机构下的分编机构的人员也可以读取
                else if (nodeTtype == "2")
                {
                    string subnodes = GetNodeChildrenStr(nodeid, true);
                    str = "select distinct a01.A00 from a01  inner join a01_node_r ar on ar.a00=a01.a00 where ar.nodeid in (" + subnodes + ") and (a01.bjxa0198='1' or a01.bjxa0198='3') ";
                    return str;
                }
                else
                {
                    if (userId != "")
                    {
                        if (dmcode == "1")
                        {
                            if (a3code == "1")
                            {
                                // Adds a UNION with A01_JB01_HuaZhuan_R rows whose dmcod is among
                                // the edit codes and whose status is 1. The endtime, through
                                // dbo.DateFmt4, must not be earlier than dbo.GetCurDate(), whereas
                                // GetPersonRight_All compares with dbo.DateFmt4(getdate()).
                                str = "select distinct a01.a00 from a01 inner join A01_Node_r on A01.A00 = A01_node_r.A00 and A01_Node_r.nodeid ='" + nodeid + "' "
                                     + " inner join ( select a01_JB01_r.a00 from a01_JB01_r inner join   (" + GetJB01EditRight() + ") JB01_Right on A01_JB01_R.Dmcod=JB01_Right.Dmcod and A01_JB01_R.nodeid  = '" + nodeid + "' ) A01_JB01_Right on A01.A00=A01_JB01_Right.a00 and (a01.bjxa0198='1' or a01.bjxa0198='3')"
                                     + " inner join ( select a01_jb03_r.A00 from a01_jb03_r  inner join (" + GetJB03Right() + ") JB03_Right on A01_JB03_R.dmcod = JB03_right.dmcod and A01_JB03_R.nodeid  = '" + nodeid + "' ) A01_JB03_Right  on A01.a00= A01_JB03_Right.a00  "
                                     + "union select distinct a00 as a00 from A01_JB01_HuaZhuan_R  inner join (" + GetJB01EditRight() + ") tbl_jb01  "
                                     + " on  A01_JB01_HuaZhuan_R.dmcod = tbl_jb01.dmcod   and A01_JB01_HuaZhuan_R.status = 1 where dbo.DateFmt4(A01_JB01_HuaZhuan_R.endtime) >=  dbo.GetCurDate() ";
                            }
                            else
                            {
                                // The same union as above, without the JB03 join.
                                str = "select distinct a01.a00 from a01 inner join A01_Node_r on A01.A00 = A01_node_r.A00 and A01_Node_r.nodeid ='" + nodeid + "' "
                                     + "inner join ( select a01_JB01_r.a00 from a01_JB01_r inner join   (" + GetJB01EditRight() + ") JB01_Right on A01_JB01_R.Dmcod=JB01_Right.Dmcod "
                                     + " and A01_JB01_R.nodeid  = '" + nodeid + "' ) A01_JB01_Right on A01.A00=A01_JB01_Right.a00 and (a01.bjxa0198='1' or a01.bjxa0198='3')  "
                                     +"union select distinct a00 as a00 from A01_JB01_HuaZhuan_R  inner join (" + GetJB01EditRight() + ") tbl_jb01  "
                                     + " on  A01_JB01_HuaZhuan_R.dmcod = tbl_jb01.dmcod   and A01_JB01_HuaZhuan_R.status = 1 where dbo.DateFmt4(A01_JB01_HuaZhuan_R.endtime) >=  dbo.GetCurDate() "; 
                            }

                        }
                        else
                        {
                            if (a3code == "1")
                            {
                                // The JB03-only case uses the view-level GetJB03Right, just as in
                                // GetPersonRight.
                                str = "select distinct a01.a00 from a01  inner join a01_node_r  "
                                     + " on  a01_node_r.a00 = a01.a00 and (a01.bjxa0198='1' or a01.bjxa0198='3')  "
                                     + " and  a01_node_r.nodeid ='" + nodeid + "' "
                                     + " inner join ( select a01_jb03_r.A00 from a01_jb03_r "
                                     + "  inner join (" + GetJB03Right() + ") JB03_Right "
                                     + " on A01_JB03_R.dmcod = JB03_right.dmcod and A01_JB03_R.nodeid  = '" + nodeid + "' ) A01_JB03_Right  "
                                     + "on A01.a00= A01_JB03_Right.a00 ";
                            }
                            else
                            {
                                // With neither flag set, this returns persons at the session node
                                // with bjxa0198 '1' or '3'. That set is narrower than the
                                // all-persons query GetPersonRight builds in the same case.
                                str = "select distinct a01_node_r.a00 from a01_node_r inner join a01 on "
                                     + " a01_node_r.a00 = a01.a00 and (a01.bjxa0198='1' or a01.bjxa0198='3')  and "
                                     + " a01_node_r.nodeid ='" + nodeid + "'" ;
                            }
                        }
                    }
                    return str;
                }
            }

         /// <summary>
        /// 获取人员权限：机管局子系统特殊处理
        /// </summary>
        /// <param name="specialnodeid"></param>
        /// <returns></returns>
        public static string GetOfficerPersonRight(string specialnodeid)
        {
            // Returns persons listed in A01_OfficerRight_r for the given node, united with those
            // listed for any node whose parent in Z_NodeTree_GBHiber is that node (one level).
            // isnull turns a NULL bjxa0198 into '', so only rows with bjxa0198 '2' are dropped.
            string str = "select distinct A01_OfficerRight_r.a00 from A01_OfficerRight_r"
                + " inner join a01 on A01_OfficerRight_r.a00 = a01.a00 where (isnull(a01.bjxa0198,'')<>'2') " 
                + " and A01_OfficerRight_r.nodeid ='" + EscapeSql(specialnodeid) + "'"
                + " union "
                + "select distinct A01_OfficerRight_r.a00 from A01_OfficerRight_r"
                + " inner join a01 on A01_OfficerRight_r.a00 = a01.a00"
                + " inner join Z_NodeTree_GBHiber zh on zh.nodeid=A01_OfficerRight_r.nodeid"
                + " where (isnull(a01.bjxa0198,'')<>'2')"
                + " and zh.parentnodeid='" + EscapeSql(specialnodeid) + "'";

            return str;
        }

        /// <summary>
        /// 获取公务员人员权限
        /// </summary>
        /// <param name="specialnodeid"></param>
        /// <returns></returns>
        public static string GetGWYPersonRight(string specialnodeid)
        {
            // The OfficerVal setting is spliced raw into IN (...), so it must already be written
            // as a SQL list, such as quoted, comma-separated values.
            string s = "select cvalue from s_constant where cname ='OfficerVal' ";
            string val = DataSource.ExecuteScalar(s) + ""; 
            // An empty setting would leave IN ( ), which does not parse. The fixed literal keeps
            // the statement valid.
            val = val == "" ? "'abcdefg'" : val;
            // Selects persons at the node or at its direct children whose a0151 is in the list,
            // whose BJXA0109 is '1' and whose bjxa0198 is not '2'. UNION merges the two halves.
            string sql = "SELECT DISTINCT a01.A00 FROM a01 INNER JOIN dbo.A01_Node_R ON dbo.A01.A00 = dbo.A01_Node_R.A00 WHERE a0151 IN ("+val+" ) "
                +" AND BJXA0109='1' AND ISNULL(a01.bjxa0198, '') <> '2' AND nodeid = '"+EscapeSql(specialnodeid)+"' "
                +" UNION SELECT DISTINCT a01.A00 FROM a01 INNER JOIN dbo.A01_Node_R ON dbo.A01.A00 = dbo.A01_Node_R.A00"
                +" INNER JOIN Z_NodeTree_GBHiber zh ON zh.nodeid = A01_Node_R.nodeid WHERE a0151 IN ("+val+" )"
                +" AND BJXA0109='1' AND ISNULL(a01.bjxa0198, '') <> '2' AND parentnodeid = '"+EscapeSql(specialnodeid)+"'";

            return sql;
        }

        /// <summary>
        /// 获取人员权限：机管局子系统特殊处理
        /// </summary>
        /// <returns></returns>
        public static string GetOfficerPersonRight()
        {
            // Applies the officer query to the session node.
            return GetOfficerPersonRight(nodeid);
            
        }

        /// <summary>
        /// 获取单位权限：机管局子系统特殊处理
        /// </summary>
        /// <param name="specialnodeid"></param>
        /// <returns></returns>
        public static string GetOfficerUnitRight(string specialnodeid)
        {
            // Returns units from A01_OfficerRight_StatUnitSet for the node or its direct children,
            // kept only when the b00 also exists in b01.
            string str = "select distinct br.b00 from A01_OfficerRight_StatUnitSet br"
                + " inner join b01 on br.b00 = b01.b00 where br.nodeid ='" + EscapeSql(specialnodeid) + "'"
                + " union "
                + "select distinct br.b00 from A01_OfficerRight_StatUnitSet br"
                + " inner join b01 on br.b00 = b01.b00"
                + " inner join Z_NodeTree_GBHiber zh on zh.nodeid=br.nodeid"
                + " where zh.parentnodeid='" + EscapeSql(specialnodeid) + "'";

            return str;
        }
        /// <summary>
        /// 获取单位权限：机管局子系统特殊处理
        /// </summary>
        /// <returns></returns>
        public static string GetOfficerUnitRight()
        {
            // Applies the officer unit query to the session node.
            return GetOfficerUnitRight(nodeid);
        }

        /// <summary>
        /// The parameter sysid shadows the session property of the same name, so inside this method
        /// sysid always means the argument.
        /// </summary>
        public static string baomijuRight(string user_id, string sysid)
        {
            // First counts the distinct roles of the user that hold at least one function in a
            // function group of the given system.
            string sql = "select isnull(count(distinct  e.role_id),0)  from dbo.s_Function a" +
                            "  inner join s_Function_Group_r b on a.functionid = b.functionid" +
                            "  inner join s_function_group c on c.groupid = b.groupid and c.systemid = '{0}'" +
                            "  inner join bap_role_function_r d on a.functionid =d.functionid" +
                            "  inner join BAP_USER_ROLE e on d.roleid = e.role_id and e.User_ID='{1}'";
            sql = string.Format(sql, EscapeSql(sysid), EscapeSql(user_id));
           // A COUNT query without GROUP BY returns one row, so a scalar is present to convert.
           string col=DataSource.ExecuteScalar(sql).ToString();
            string b00List="";
            // If no role qualifies, the method returns "", and callers then apply no exclusion.
            if (col=="0") 
            {
                return b00List;
            }
            
            // Pairs each qualifying role with its Bap_Role_SecretB00_R rows for the system. The
            // left join gives a role without rows one NULL b00. The query then keeps each b00
            // whose count equals the role count, meaning units linked to every qualifying role.
            // Example: R1 has X and Y, R2 has X; col is 2, so X is kept and Y, counted once, is
            // dropped.
            sql = "select  isnull(cast(b00 as varchar(40)),'') from (" +
                    " select distinct  e.role_id,f.b00  from dbo.s_Function a" +
                    " inner join s_Function_Group_r b on a.functionid = b.functionid" +
                    " inner join s_function_group c on c.groupid = b.groupid and c.systemid = '{0}'" +
                    " inner join bap_role_function_r d on a.functionid =d.functionid" +
                    " inner join BAP_USER_ROLE e on d.roleid = e.role_id and e.User_ID='{1}'" +
                    " left join Bap_Role_SecretB00_R f on e.role_id = f.roleid " +
                     " and f.systemid = '{0}') a group by b00 having count(*) ={2}";
            // col is inserted unquoted as the HAVING count. It comes from the COUNT query, so it
            // is always a number.
            sql = string.Format(sql, EscapeSql(sysid), EscapeSql(user_id), col);
            DataTable dataTable = DataSource.ExecuteQuery(sql);

            // Builds a list such as 'X','Y' from the rows. An empty value is skipped only while
            // the list is still empty; a NULL b00 has already become '' through isnull in the
            // query.
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                if (b00List == "")
                {
                    if (dataTable.Rows[i][0].ToString()!= "")
                    {
                        b00List = "'" + dataTable.Rows[i][0].ToString() + "'";
                    }
                }
                else
                {

                    if (dataTable.Rows[i] != null)
                    {
                        b00List = b00List + ",'" + dataTable.Rows[i][0].ToString() + "'";
                    }
                }
            }
            b00List = b00List.TrimStart(',');
            return b00List;
        }

        /// <summary>
        /// 获取当前用户所具在文职权限，2007/3/26
        /// </summary>
        /// <param name="cnodeid"></param>
        /// <returns></returns>
        public static string GetUnitRight(string cnodeid)
        {
            // An empty-result default with the B00 column, kept when no branch below applies.
            string str = "select B00 from B01_JB01_r where 1<>1";

            // The flags are looked up for cnodeid directly, without the session cache used by the
            // parameterless overloads.
            string dmcode =  GetNodeHaveJb01(cnodeid);

            // Needs a USER_ID entry in session, as in GetPersonRight; a missing entry makes
            // ToString throw.
            string userId = System.Web.HttpContext.Current.Session["USER_ID"].ToString();
            string nodeTtype = GetNodeNodetype(cnodeid);
            // Unlike GetUnitRight(), this overload has no "1020" or "1014" branches.
            if (nodeTtype == "1")
            {
                // The "1025" branch filters by the session node from nodeid, not by cnodeid. The
                // JB01 codes inside GetJB01Right are also resolved for the session node.
                if (sysid == "1025")//只能查看本单位的
                {
                    str = "select distinct b01_node_r.b00 from b01_node_r inner join b01 "
                             + "on b01.b00=b01_node_r.b00 and b01.BJXB0199='1'  where b01_node_r.nodeid='" + nodeid + "' ";
                }
                else
                {
                    // Returns every unit with BJXB0199 '1', regardless of node.
                    str = "select distinct B00 from B01 where b01.BJXB0199='1' ";
                }
            
            } //预编机构下的分编机构的人员也可以读取
            else if (nodeTtype == "2")
            {
                // Covers units linked to cnodeid or to its direct children in Z_NodeTree_GBHiber.
                string subnodes = GetNodeChildrenStr(cnodeid, true);
                str = "select distinct b01.B00 from B01  inner join b01_node_r br on br.b00=b01.b00 where br.nodeid in (" + subnodes + ") and b01.BJXB0199='1' ";
            }
            else
            {
                if (userId != "")
                {
                    // JB01 flag "1": units of cnodeid with a JB01 code in the user's view codes.
                    // Flag "0": all units linked to cnodeid. Any other value, such as "" when the
                    // node has no setting, leaves the empty default.
                    if (dmcode == "1")
                    {
                        str = "select distinct B01_JB01_r.B00 from B01_JB01_r inner join  (" + GetJB01Right() + ") JB01_Right "
                             + "on B01_JB01_R.Dmcod=JB01_Right.Dmcod and B01_JB01_R.nodeid ='" + EscapeSql(cnodeid) + "' " +
                        " inner join b01 on b01.b00=B01_JB01_r.b00 and b01.BJXB0199='1'  " +
                        " inner join b01_node_r on b01.b00=b01_node_r.b00 and b01_node_r.nodeid='" + EscapeSql(cnodeid) + "' ";
                    }
                    else if (dmcode == "0")
                    {
                       str = "select distinct b01_node_r.b00 from b01_node_r inner join b01 on b01.b00=b01_node_r.b00 and b01.BJXB0199='1' where b01_node_r.nodeid='" + EscapeSql(cnodeid) + "'";
                    }
                }
                // Node types "1" and "2" skip this return and reach the identical one after the if
                // chain.
                return str;
            }
           
            return str;
        }

        /// <summary>
        /// 获取当前用户所具在文职权限，2007/3/26
        /// </summary>
        /// <returns></returns>
        public static string GetUnitRight()
        {
            //先默认没有权限
            string str = "select B00 from B01_JB01_r where 1<>1";

            // Uses the session-cached flags of the login node, unlike the overload that takes a
            // node id.
            string dmcode = GetNodeHaveJb01();

            string userId = System.Web.HttpContext.Current.Session["USER_ID"].ToString();
            string nodeTtype = GetNodeNodetype();

               //用户个性化设置，加入"机构选择"的机构
            if (sysid == "1020")
            {
                // In systems "1020" and "1014", units at the session node are returned minus the
                // b00 values from baomijuRight, compared directly with b01.b00. The node type and
                // JB01 flag are not consulted.
                string cond="";
                cond = baomijuRight(userId, "1020");
                if (cond != "")
                {
                    str = "select distinct b01_node_r.b00 from b01_node_r inner join b01 "
                          + "on b01.b00=b01_node_r.b00 and b01.BJXB0199='1'  where b01_node_r.nodeid='" + nodeid + "' and b01.b00 not in("
                          +cond+") ";
                    
                }
                else
                {
                    str = "select distinct b01_node_r.b00 from b01_node_r inner join b01 "
                           + "on b01.b00=b01_node_r.b00 and b01.BJXB0199='1' where b01_node_r.nodeid='" + nodeid + "'";
                }
            
                return str;
            }
            //用户个性化设置，加入"机构选择"的机构
            if (sysid == "1014")
            {
                // The same logic as the "1020" branch, with the list computed for "1014".
                string cond="";
                cond = baomijuRight(userId, "1014");
                if (cond != "")
                {
                    str = "select distinct b01_node_r.b00 from b01_node_r inner join b01 "
                          + "on b01.b00=b01_node_r.b00 and b01.BJXB0199='1'  where b01_node_r.nodeid='" + nodeid + "' and b01.b00 not in("
                          + cond + ") ";
                    
                }
                else
                {
                    str = "select distinct b01_node_r.b00 from b01_node_r inner join b01 "
                           + "on b01.b00=b01_node_r.b00 and b01.BJXB0199='1' where b01_node_r.nodeid='" + nodeid + "'";
                }
                
                return str;
            }
            

            // Node type "1" in system "1025" returns units of the session node. Otherwise it
            // returns every unit with BJXB0199 '1'.
            if (nodeTtype == "1")
            {
                if (sysid == "1025")//只能查看本单位的
                {
                    str = "select distinct b01_node_r.b00 from b01_node_r inner join b01 "
                             + "on b01.b00=b01_node_r.b00 and b01.BJXB0199='1' where b01_node_r.nodeid='" + nodeid + "' ";
                }
                else
                {
                    str = "select distinct B00 from B01 where b01.BJXB0199='1' ";
                }

                return str;
            }
            //预编机构下的分编机构的人员也可以读取
            else if (nodeTtype == "2")
            {
                // Covers units linked to the session node or to its direct children.
                string subnodes = GetNodeChildrenStr(nodeid, true);
                str = "select distinct b01.B00 from B01  inner join b01_node_r br on br.b00=b01.b00 where br.nodeid in (" + subnodes + ") and b01.BJXB0199='1' ";
                return str;
            }
            else
            {
                if (userId != "")
                {
                    // The same JB01-flag handling as GetUnitRight(string), applied to the session
                    // node.
                    if (dmcode == "1")
                    {
                        str = "select distinct B01_JB01_r.B00 from B01_JB01_r inner join  (" + GetJB01Right() + ") JB01_Right "
                             + "on B01_JB01_R.Dmcod=JB01_Right.Dmcod and B01_JB01_R.nodeid ='" + nodeid + "' "
                             + "  inner join b01 on b01.b00=B01_JB01_r.b00 and b01.BJXB0199='1'"
                             + "  inner join b01_node_r on b01.b00=b01_node_r.b00 and b01_node_r.nodeid='" + nodeid + "' ";
                    }
                    else if (dmcode == "0")
                    {
                        str = "select distinct b01_node_r.b00 from b01_node_r inner join b01 "
                               + "on b01.b00=b01_node_r.b00 and b01.BJXB0199='1' where b01_node_r.nodeid='" + nodeid + "'";
                    }
                }

                return  str;
            }
           
        }

        /// <summary>
        /// 获取当前用户所具有的单位子集修改权限，2008/4/13
        /// </summary>
        /// <returns></returns>
        public static string GetUnitEditRight()
        {
            //先默认没有权限
            string str = "select B00 from B01_JB01_r where 1<>1";

            // Mirrors GetUnitRight() step for step. Only the JB01 branch differs, because it draws
            // its codes from GetJB01EditRight.
            string dmcode = GetNodeHaveJb01();

            string userId = System.Web.HttpContext.Current.Session["USER_ID"].ToString();
            string nodeTtype = GetNodeNodetype();

            //用户个性化设置，加入"机构选择"的机构
            if (sysid == "1020")
            {
                string cond = "";
                cond = baomijuRight(userId, "1020");
                if (cond != "")
                {
                    str = "select distinct b01_node_r.b00 from b01_node_r inner join b01 "
                          + "on b01.b00=b01_node_r.b00 and b01.BJXB0199='1'  where b01_node_r.nodeid='" + nodeid + "' and b01.b00 not in("
                          + cond + ") ";

                }
                else
                {
                    str = "select distinct b01_node_r.b00 from b01_node_r inner join b01 "
                           + "on b01.b00=b01_node_r.b00 and b01.BJXB0199='1' where b01_node_r.nodeid='" + nodeid + "'";
                }

                return str;
            }

            //用户个性化设置，加入"机构选择"的机构
            if (sysid == "1014")
            {
                string cond = "";
                cond = baomijuRight(userId, "1014");
                if (cond != "")
                {
                    str = "select distinct b01_node_r.b00 from b01_node_r inner join b01 "
                          + "on b01.b00=b01_node_r.b00 and b01.BJXB0199='1'  where b01_node_r.nodeid='" + nodeid + "' and b01.b00 not in("
                          + cond + ") ";

                }
                else
                {
                    str = "select distinct b01_node_r.b00 from b01_node_r inner join b01 "
                           + "on b01.b00=b01_node_r.b00 and b01.BJXB0199='1' where b01_node_r.nodeid='" + nodeid + "'";
                }

                return str;
            }

            if (nodeTtype == "1")
            {
                if (sysid == "1025")//只能查看本单位的
                {
                    str = "select distinct b01_node_r.b00 from b01_node_r inner join b01 "
                             + "on b01.b00=b01_node_r.b00 and b01.BJXB0199='1' where b01_node_r.nodeid='" + nodeid + "' ";
                }
                else
                {
                    str = "select distinct B00 from B01 where b01.BJXB0199='1' ";
                }

                return str;
            }
            //预编机构下的分编机构的人员也可以读取
            else if (nodeTtype == "2")
            {
                string subnodes = GetNodeChildrenStr(nodeid, true);
                str = "select distinct b01.B00 from B01  inner join b01_node_r br on br.b00=b01.b00 where br.nodeid in (" + subnodes + ") and b01.BJXB0199='1' ";
                return str;
            }
            else
            {
                if (userId != "")
                {
                    if (dmcode == "1")
                    {
                        // Uses edit-level JB01 codes: role values NULL or '2', and user grants of
                        // '2'.
                        str = "select distinct B01_JB01_r.B00 from B01_JB01_r inner join  (" + GetJB01EditRight() + ") JB01_Right "
                             + "on B01_JB01_R.Dmcod=JB01_Right.Dmcod and B01_JB01_R.nodeid ='" + nodeid + "' "
                             + "  inner join b01 on b01.b00=B01_JB01_r.b00 and b01.BJXB0199='1'"
                             + "  inner join b01_node_r on b01.b00=b01_node_r.b00 and b01_node_r.nodeid='" + nodeid + "' ";
                    }
                    else if (dmcode == "0")
                    {
                        str = "select distinct b01_node_r.b00 from b01_node_r inner join b01 "
                               + "on b01.b00=b01_node_r.b00 and b01.BJXB0199='1' where b01_node_r.nodeid='" + nodeid + "'";
                    }
                }

                return str;
            }

        }

        /// <summary>
        /// 得到指定机构下的所有权限内机构，包括本机构
        /// </summary>
        /// <param name="nodeid">机构ID</param>
        /// <returns></returns>
        public static string GetNodeChildren(string nodeid, bool isIncludeParent)
        {
            // Returns plain comma-separated ids without quotes, for example A,B,D,C. It runs one
            // query per node it visits.
            string nodeIds = nodeid;
            // Each child row is followed recursively, depth-first. The table must not contain a
            // cycle, or the recursion never ends.
            string sql = "select * from Z_Node_ZENVEREX_R where parentid = '" + EscapeSql(nodeid) + "'";
            DataTable dtResult = DataSource.ExecuteQuery(sql);
            if (dtResult.Rows.Count > 0)
            {
                for (int i = 0; i < dtResult.Rows.Count; i++)
                {
                    DataRow dr = dtResult.Rows[i];
                    // The child's own list starts with the child id, so the result grows in the
                    // order parent, child, grandchild, and so on.
                    string subAllNodes = GetNodeChildren(dr["NodeID"].ToString(), true);
                    nodeIds = subAllNodes != "" ? nodeIds + "," + subAllNodes : nodeIds;
                }
            }
            string temp = nodeIds + ",";
            // Example for A with children B (which has child D) and C: the full list is A,B,D,C.
            // With isIncludeParent false, "A,B,D,C," loses "A," and the trailing comma is trimmed,
            // giving B,D,C.
            nodeIds = isIncludeParent ? nodeIds : temp.Replace(nodeid + ",", "").TrimEnd(new char[] { ',' });
            return nodeIds;
        }

        /// <summary>
        /// 得到指定机构下的所有权限内机构，包括本机构
        /// </summary>
        /// <param name="nodeid">机构ID</param>
        /// <returns></returns>
        public static string GetNodeChildrenStr(string nodeid, bool isIncludeParent)
        {
            // Returns a SQL query meant for IN (...), not a list of ids. It matches only rows
            // whose parentNodeID is the node, that is direct children, and adds the node itself
            // through the OR when asked.
            string sql = "select nodeid from Z_NodeTree_GBHiber where parentNodeID='{0}'";
            if (isIncludeParent)
            {
                sql += " or nodeid='{0}'";
            }

            sql = string.Format(sql, EscapeSql(nodeid));
            return sql;
        }

        /// <summary>
        /// 判断指定的ID是不是当前登录用户机构的子级机构，包括本机构
        /// </summary>
        /// <param name="nodeid"></param>
        /// <returns></returns>
        public static bool JudgeChildrenNodeid(string nodeid)
        {
            // Whole-id test against the descendant list of the session node, with the node itself
            // included.
            string rNodeid = GetNodeId();
            // Uses the recursive Z_Node_ZENVEREX_R walk, not the one-level Z_NodeTree_GBHiber
            // query the builders use.
            string sNodeIDs = GetNodeChildren(rNodeid, true);
            // Example: the list A,B,D,C becomes ,A,B,D,C, so "D" is found as ",D," while "B1"
            // finds no ",B1,".
            if (("," + sNodeIDs + ",").IndexOf("," + nodeid + ",") >= 0) return true;

            return false;
        }

        /// <summary>
        /// 获取当前登录用户能看指定机构下的所有JB01
        /// </summary>
        /// <returns></returns>
        public static string GetJB01Right()
        {
            // An empty-result default with the Dmcod column, used without a logged-in user.
            string str = " select JB01.Dmcod from JB01 where 1<>1";
            if (userid != "")
                str = " select JB01.Dmcod from JB01 " +
                    " inner join " +
                    "(" +
                    " select Bap_Role_JB01_R.Dmcod from Bap_Role_JB01_R" +
                    " inner join Bap_User_Role on Bap_Role_JB01_R.RoleID=Bap_User_Role.Role_ID and Bap_User_Role.User_ID='" + userid + "' and Bap_Role_JB01_R.NodeID='" + nodeid + "' " +
                     " and isnull(Bap_Role_JB01_R.RightValue,'2')<>'0' " +
                    " )" +
                    " JB01_User_right on JB01.Dmcod=JB01_User_right.Dmcod where JB01.NodeID='" + nodeid + "' and  JB01.Dmcod " +
                    " not in" +
                    "(" +
                    " select Dmcod from Bap_User_JB01_R" +
                    " where RightValue='0' and userid='" + userid + "' " +
                    ") " +
                    "union " +
                    "select JB01.Dmcod from JB01 " +
                    " inner join Bap_User_JB01_R on JB01.Dmcod=Bap_User_JB01_R.Dmcod and JB01.NodeID='" + nodeid + "'  and Bap_User_JB01_R.NodeID='" + nodeid + "'" +
                    " and Bap_User_JB01_R.RightValue='1' and Bap_User_JB01_R.userid='" + userid + "' ";
            return str;
        }

        /// <summary>
        /// 获取当前登录用户有编辑权限的下的所有JB01
        /// </summary>
        /// <returns></returns>
        public static string GetJB01EditRight()
        {
            string str = " select JB01.Dmcod from JB01 where 1<>1";
            if (userid != "")
                str = " select JB01.Dmcod from JB01 " +
                    " inner join " +
                    "(" +
                    " select Bap_Role_JB01_R.Dmcod from Bap_Role_JB01_R" +
                    " inner join Bap_User_Role on Bap_Role_JB01_R.RoleID=Bap_User_Role.Role_ID and Bap_User_Role.User_ID='" + userid + "' and Bap_Role_JB01_R.NodeID='" + nodeid + "' " +
                     " and isnull(Bap_Role_JB01_R.RightValue,'2')='2' " +
                    " )" +
                    " JB01_User_right on JB01.Dmcod=JB01_User_right.Dmcod where JB01.NodeID='" + nodeid + "' and  JB01.Dmcod " +
                    " not in" +
                    "(" +
                    " select Dmcod from Bap_User_JB01_R" +
                    " where RightValue='0' and userid='" + userid + "' " +
                    ") " +
                    "union " +
                    "select JB01.Dmcod from JB01 " +
                    " inner join Bap_User_JB01_R on JB01.Dmcod=Bap_User_JB01_R.Dmcod and JB01.NodeID='" + nodeid + "'  and Bap_User_JB01_R.NodeID='" + nodeid + "'" +
                    " and Bap_User_JB01_R.RightValue='2' and Bap_User_JB01_R.userid='" + userid + "' ";
            return str;
        }

        public static string GetJB01Dmcod()
        {
            // Runs the JB01 query at once and returns a ready-made IN list instead of SQL.
            string str = "";
            string dmcodList = "";
            if (userid != "")
            {
                // Role grants here have no RightValue filter, so a role row with '0' still counts
                // unless the user has a '0' denial.
                str = " select  isnull(JB01.Dmcod,'') from JB01 " +
                    " inner join " +
                    "(" +
                    " select Bap_Role_JB01_R.Dmcod from Bap_Role_JB01_R" +
                    " inner join Bap_User_Role on Bap_Role_JB01_R.RoleID=Bap_User_Role.Role_ID and Bap_User_Role.User_ID='" + userid + "' and Bap_Role_JB01_R.NodeID='" + nodeid + "' " +
                    " )" +
                    " JB01_User_right on JB01.Dmcod=JB01_User_right.Dmcod where JB01.NodeID='" + nodeid + "' and  JB01.Dmcod " +
                    " not in" +
                    "(" +
                    " select Dmcod from Bap_User_JB01_R" +
                    " where RightValue='0' and userid='" + userid + "' " +
                    ") " +
                    "union " +
                    "select JB01.Dmcod from JB01 " +
                    " inner join Bap_User_JB01_R on JB01.Dmcod=Bap_User_JB01_R.Dmcod and JB01.NodeID='" + nodeid + "'  and Bap_User_JB01_R.NodeID='" + nodeid + "'" +
                    " and Bap_User_JB01_R.RightValue='1' and Bap_User_JB01_R.userid='" + userid + "' ";
                DataTable dt = DataSource.ExecuteQuery(str);
                if (dt.Rows.Count > 0)
                {
                    foreach (System.Data.DataRow dr in dt.Rows)
                    {
                        string dmcod = dr[0].ToString();
                        if (dmcodList == "")
                        {
                            dmcodList = dmcod;
                        }
                        else
                        {
                            // Puts ',' between entries and wraps the whole list in quotes
                            // afterwards: codes 01 and 02 give 01','02, then '01','02'. No rows,
                            // or no user, give "".
                            dmcodList = dmcodList + "','" + dmcod;
                        }
                    }
                }
                if (dmcodList != "")
                {
                    dmcodList = "'" + dmcodList + "'";
                }
            }
           
            return dmcodList;
        }
        /// <summary>
        /// 获取当前用户有权限的JB02
        /// </summary>
        /// <returns></returns>
        public static string GetJB02Right()
        {
            string str = "select Dmcod from b01_jb02_r where 1<>1";

            if (userid != "")
                str = "select b01_jb02_r.Dmcod from b01_jb02_r "
                       + " inner join (" + GetUnitRight() + ") JB02_Right on b01_jb02_r.b00=JB02_Right.b00 " +
                    " where b01_jb02_r.NodeID='" + nodeid + "'";
            return str;
        }

        /// <summary>
        /// 获取当前登录用户能看指定机构下的所有JB03
        /// </summary>
        /// <returns></returns>
        public static string GetJB03Right()
        {
            string str = " select JB03.Dmcod from JB03 where 1<>1";
            if (userid != "")
                str = " select JB03.Dmcod from JB03 " +
                     " inner join " +
                     "(" +
                     " select Bap_Role_JB03_R.Dmcod from Bap_Role_JB03_R" +
                     " inner join Bap_User_Role on Bap_Role_JB03_R.RoleID=Bap_User_Role.Role_ID and Bap_User_Role.User_ID='" + userid + "' and Bap_Role_JB03_R.NodeID='" + nodeid + "' " +
                     " )" +
                     " JB03_Role_Right on JB03.Dmcod=JB03_Role_Right.Dmcod where JB03.NodeID='" + nodeid + "' and JB03.Dmcod " +
                     "not in" +
                     "(" +
                     " select Dmcod from Bap_User_JB03_R" +
                     " where RightValue='0' and userid='" + userid + "' and  nodeid ='" + nodeid + "' " +
                     ") " +
                     "union " +
                     "select JB03.Dmcod from JB03" +

                  " inner join Bap_User_JB03_R on JB03.Dmcod=Bap_User_JB03_R.Dmcod and JB03.NodeID='" + nodeid + "' and Bap_User_JB03_R.NodeID='" + nodeid + "'" +
                     " and Bap_User_JB03_R.UserID ='" + userid + "' and " +
                     " Bap_User_JB03_R.RightValue='1' ";

            return str;
        }

          /// <summary>
        /// 获取当前用户有权限的JB04
        /// </summary>
        /// <returns></returns>
        public static string GetJB04Right()
        {
            string str = "select Dmcod from jb04 where 1<>1";

            if (userid != "")
                str = " select jb04.dmcod from jb04 "
                        +" inner join b01 on b01.bjxb0121=jb04.dmcod "
                     +" inner join (" + GetUnitRight() + ") JB04_Right on b01.b00=JB04_Right.b00 ";

            return str;
        }

           /// <summary>
        /// 获取当前用户有权限的JB05
        /// </summary>
        /// <returns></returns>
        public static string GetJB05Right()
        {
            string str = "select Dmcod from jb05 where 1<>1";

            if (userid != "")
                str = "select jb05.dmcod from jb05 "    
                     + " inner join b01 on b01.bjxb0131=jb05.dmcod "     
                        + "inner join (" + GetUnitRight() + ") jb05_Right on b01.b00=jb05_Right.b00 ";

            return str;
        }

             
       /// <summary>
       /// 将指定用户信息修改模板进行过滤
       /// </summary>
       /// <returns></returns>
       public static string GetInputTempRight()
       {
           string sysid_t = sysid;
           // Systems "1012", "1040", "1041" and "1020" read the input-template groups of system
           // "1011". The other input-template methods leave "1020" out of this mapping.
           if (sysid == "1012" || sysid == "1040" || sysid == "1041" || sysid == "1020") sysid_t = "1011";

        string str = "select s_Input_Template.InputTemplateID from s_Input_Template where 1<>1";
           if (userid != "")
           {
           // Selects templates granted by any of the user's roles and not denied to the user
           // (RightValue 0), plus templates the user holds with a non-zero RightValue. Both kinds
           // must belong to a group of the mapped system.
           str = " select s_Input_Template.InputTemplateID from s_Input_Template "+
                "inner join " +
                 "(  select InputTemplateID from BAP_Role_Input_Template_R " +
                 " where  BAP_Role_Input_Template_R.RoleID in (select Role_ID from BAP_User_Role where [User_ID]='" + userid + "')  " +
                 " and  BAP_Role_Input_Template_R.InputTemplateID not in  " +
                 " (select InputTemplateID from BAP_User_Input_Template_R where [UserID]='" + userid + "' and RightValue=0) " +
                " union " +
                " select InputTemplateID from BAP_User_Input_Template_R" +
                " where [UserID]='" + userid + "' and RightValue<>0" +

                ") R on R.InputTemplateID=s_Input_Template.InputTemplateID " +

                "inner join " +
                "(" +
                "	 select InputTemplateID from s_Input_Template_Group_R" +
                "     where GroupID in" +
                "	(select GroupID from s_Input_Template_Group where [SystemID]='" + sysid_t + "') " +

                " ) G on G.InputTemplateID=s_Input_Template.InputTemplateID ";
           }
           return str;
        }

       /// <summary>
       /// 获取指定人的用户权限修改子集模板，针对修改子集
       /// </summary>
       /// <returns></returns>
        public static string GetInputTempRight(string A00)
        {
            string sysid_t = sysid;
            // There is no "1020" mapping here, so that system uses its own groups.
            if (sysid == "1012" || sysid == "1040" || sysid == "1041") sysid_t = "1011";

            string str="select  s_Input_Template.InputTemplateID from s_Input_Template where 1<>1";
            string jb03TemplateSql = "";
                if (userid != "")
                {
            // The query finds templates linked through s_Input_Temlate_JB03_R to the person's JB03
            // codes at the session node. Its text is embedded again in the first branch below.
            jb03TemplateSql="select distinct s_Input_Temlate_JB03_R.InputTemplateID from s_Input_Temlate_JB03_R "+
                " inner join a01_jb03_r  "+
                 " on s_Input_Temlate_JB03_R.dmcod = a01_jb03_r.dmcod  "+
                "and a01_jb03_r.A00='" + EscapeSql(A00) + "' and s_Input_Temlate_JB03_R.NodeID='" + nodeid + "' ";

            // The query runs here only to pick the branch. If any rows exist, the result is
            // role-granted templates that are also JB03-linked for this person and in a group of
            // the mapped system.
            if (DataSource.ExecuteQuery(jb03TemplateSql).Rows.Count > 0)
            {
                str = " select distinct s_Input_Template.InputTemplateID"
                  + " from s_Input_Template "

                  + "inner join "
                  + " ( select distinct InputTemplateID from BAP_Role_Input_Template_R"
                  + " inner join BAP_User_Role "
                  + " on "
                  + " BAP_Role_Input_Template_R.RoleID = BAP_User_Role.Role_ID "
                  + " and BAP_User_Role.User_ID='" + userid + "' "
                  + " ) "
                  + " Role_InputTemplate_Right on "
                  + " s_Input_Template.InputTemplateID =Role_InputTemplate_Right.InputTemplateID "

                  + "inner join (select distinct s_Input_Temlate_JB03_R.InputTemplateID from s_Input_Temlate_JB03_R "
                  + " inner join a01_jb03_r "
                  + " on s_Input_Temlate_JB03_R.dmcod = a01_jb03_r.dmcod "
                  + "and a01_jb03_r.A00='" + EscapeSql(A00) + "' and s_Input_Temlate_JB03_R.NodeID='" + nodeid + "' "
                  + " ) "
                  + " A01_Jb03_InputTemplate "
                  + " on "
                  + " A01_Jb03_InputTemplate.InputTemplateID =  s_Input_Template.InputTemplateID "

                  + " inner join "
                  + " ( select distinct InputTemplateID from s_Input_Template_Group_R"
                  + " inner join s_Input_Template_Group "
                  + " on "
                  + " s_Input_Template_Group.groupid = s_Input_Template_Group_R.groupid "
                  + " and s_Input_Template_Group.SystemID='" + sysid_t + "' "
                  + " ) "
                  + " Group_InputTemplate "
                  + "on Group_InputTemplate.InputTemplateID=s_Input_Template.InputTemplateID ";
            }
            else
            {
                // Otherwise only role grants count: this branch applies no user-level overrides
                // and no group filter.
                str = " select distinct s_Input_Template.InputTemplateID"
                + " from s_Input_Template "

                + "inner join "
                + " ( select distinct InputTemplateID from BAP_Role_Input_Template_R"
                + " inner join BAP_User_Role "
                + " on "
                + " BAP_Role_Input_Template_R.RoleID = BAP_User_Role.Role_ID "
                + " and BAP_User_Role.User_ID='" + userid + "' "
                + " ) "
                + " Role_InputTemplate_Right on "
                + " s_Input_Template.InputTemplateID =Role_InputTemplate_Right.InputTemplateID ";
            }
                }
            return str;
        }

        /// <summary>
        /// 获取指定人的用户权限修改子集模板，针对人员移动生成的修改子集
        /// </summary>
        /// <returns></returns>
        public static string GetPersonInputTemplate(string A00)
        {
            string sysid_t = sysid;
            if (sysid == "1012" || sysid == "1040" || sysid == "1041") sysid_t = "1011";

            // nodeTtype is the node-constant flag from GetNodeNodetype, and nodeType is the
            // z_nodetree nodetype from GetNodeType. The branches below test each of them for
            // different values.
            string nodeTtype = GetNodeNodetype();
            string nodeType = GetNodeType();

            string pk = "0";
            string sql = "";
            string bsql = "";
            // Reads the pk of the person's a01_node_r row at the session node. A bool scalar
            // prints as "True", which ToLower turns into "true". Anything else, including no row,
            // becomes "0".
            pk = DataSource.ExecuteScalar("select pk from a01_node_r where a00 = '" + EscapeSql(A00) + "' and nodeid = '" + nodeid + "'") + "";
            if (pk.ToLower() == "true" || pk == "1")
            {
                pk = "1";
            }
            else
            {
                pk = "0";
            }

            if (pk == "1")
            {
                // Counts the person's JB03 links to templates at the node. The cast to int needs a
                // boxed int scalar, which COUNT(*) gives in SQL Server. Because of &&, this query
                // runs only when nodeType is "1".
                sql = "select count(*) from s_Input_Temlate_JB03_R inner join a01_jb03_r  "
                    +" on s_Input_Temlate_JB03_R.dmcod = a01_jb03_r.dmcod  "
                    + "and a01_jb03_r.A00='" + EscapeSql(A00) + "' and s_Input_Temlate_JB03_R.NodeID='" + nodeid + "'";

                if (nodeType == "1" && (int)DataSource.ExecuteScalar(sql) > 0)
                {
                    // Selects role-granted templates with their role rightvalue, restricted to the
                    // person's JB03-linked templates and to groups of the mapped system.
                    bsql = " select distinct s_Input_Template.InputTemplateID as InputTemplateID,s_Input_Template.templatename as templatename,Role_InputTemplate_Right.rightvalue as rightvalue,s_Input_Template.porder from s_Input_Template "
                    + "inner join "
                    + " ( select distinct InputTemplateID,BAP_Role_Input_Template_R.rightvalue from BAP_Role_Input_Template_R"
                    + " inner join BAP_User_Role "
                    + " on "
                    + " BAP_Role_Input_Template_R.RoleID = BAP_User_Role.Role_ID "
                    + " and BAP_User_Role.User_ID='" + userid + "' "
                    + " ) "
                    + " Role_InputTemplate_Right on "
                    + " s_Input_Template.InputTemplateID =Role_InputTemplate_Right.InputTemplateID "

                    + "inner join (select distinct s_Input_Temlate_JB03_R.InputTemplateID from s_Input_Temlate_JB03_R "
                    + " inner join a01_jb03_r "
                    + " on s_Input_Temlate_JB03_R.dmcod = a01_jb03_r.dmcod "
                    + "and a01_jb03_r.A00='" + EscapeSql(A00) + "' and s_Input_Temlate_JB03_R.NodeID='" + nodeid + "' "
                    + " ) "
                    + " A01_Jb03_InputTemplate "
                    + " on "
                    + " A01_Jb03_InputTemplate.InputTemplateID =  s_Input_Template.InputTemplateID "

                    + " inner join "
                    + " ( select distinct InputTemplateID from s_Input_Template_Group_R"
                    + " inner join s_Input_Template_Group "
                    + " on "
                    + " s_Input_Template_Group.groupid = s_Input_Template_Group_R.groupid "
                    + " and s_Input_Template_Group.SystemID='" + sysid_t + "' "
                    + " ) "
                    + " Group_InputTemplate "
                    + "on Group_InputTemplate.InputTemplateID=s_Input_Template.InputTemplateID ";
                }
                else
                {
                    // Selects role grants minus user denials plus user grants, each row carrying
                    // its rightvalue, inside groups of the mapped system.
                    bsql = " select s_Input_Template.InputTemplateID as InputTemplateID,s_Input_Template.templatename as templatename,r.rightvalue as rightvalue,s_Input_Template.porder as porder  from s_Input_Template "
                    + "inner join "
                    + " (  select BAP_Role_Input_Template_R.InputTemplateID,BAP_Role_Input_Template_R.rightvalue as rightvalue from BAP_Role_Input_Template_R "
                    + " where  BAP_Role_Input_Template_R.RoleID in (select Role_ID from BAP_User_Role where [User_ID]='" + userid + "')  "
                    + " and  BAP_Role_Input_Template_R.InputTemplateID not in  "
                    + " (select InputTemplateID from BAP_User_Input_Template_R where [UserID]='" + userid + "' and RightValue=0) "
                    + " union "
                    + " select BAP_User_Input_Template_R.InputTemplateID,BAP_User_Input_Template_R.rightvalue from BAP_User_Input_Template_R"
                    + " where [UserID]='" + userid + "' and RightValue<>0"

                    + ") R on R.InputTemplateID=s_Input_Template.InputTemplateID "

                    + "inner join "
                    + "("
                    + "	 select InputTemplateID from s_Input_Template_Group_R"
                    + "     where GroupID in"
                    + "	(select GroupID from s_Input_Template_Group where [SystemID]='" + sysid_t + "') "

                    + " ) G on G.InputTemplateID=s_Input_Template.InputTemplateID ";
                }
            }
            else
            {
                if (nodeTtype == "0")
                {
                    // When pk is not "1" on a node of type "0", rights come from the person's own
                    // A01_infoset_modify_r rows at the node rather than from roles.
                    bsql = "select s_Input_Template.InputTemplateID as InputTemplateID,s_Input_Template.templatename as templatename,A01_infoset_modify_r.rightvalue as rightvalue,s_Input_Template.porder as porder  from s_input_template "
                         + "inner join (select inputtemplateid,rightvalue from A01_infoset_modify_r where A00='" + EscapeSql(A00) + "' and nodeid='" + nodeid + "' ) "
                         + "        A01_infoset_modify_r on A01_infoset_modify_r.inputtemplateid=s_input_template.inputtemplateid "
                         + " inner join (select InputTemplateID from s_Input_Template_Group_R"
                         + "     where GroupID in"
                         + "	(select GroupID from s_Input_Template_Group where [SystemID]='" + sysid_t + "') "
                         + " ) G on G.InputTemplateID=s_Input_Template.InputTemplateID ";
                }
                else
                {
                    // For any other node type, this returns the role and user template set with
                    // rightvalue fixed at '1'.
                    bsql = " select s_Input_Template.InputTemplateID as InputTemplateID,s_Input_Template.templatename as templatename,'1' as rightvalue,s_Input_Template.porder as porder  from s_Input_Template "
                        + "inner join "
                        + " (  select BAP_Role_Input_Template_R.InputTemplateID,BAP_Role_Input_Template_R.rightvalue as rightvalue from BAP_Role_Input_Template_R "
                        + " where  BAP_Role_Input_Template_R.RoleID in (select Role_ID from BAP_User_Role where [User_ID]='" + userid + "')  "
                        + " and  BAP_Role_Input_Template_R.InputTemplateID not in  "
                        + " (select InputTemplateID from BAP_User_Input_Template_R where [UserID]='" + userid + "' and RightValue=0) "
                        + " union "
                        + " select BAP_User_Input_Template_R.InputTemplateID,BAP_User_Input_Template_R.rightvalue from BAP_User_Input_Template_R"
                        + " where [UserID]='" + userid + "' and RightValue<>0"

                        + ") R on R.InputTemplateID=s_Input_Template.InputTemplateID "

                        + "inner join "
                        + "("
                        + "	 select InputTemplateID from s_Input_Template_Group_R"
                        + "     where GroupID in"
                        + "	(select GroupID from s_Input_Template_Group where [SystemID]='" + sysid_t + "') "

                        + " ) G on G.InputTemplateID=s_Input_Template.InputTemplateID    ";
                }
            }
            // Collapses duplicates from several roles or union halves into one row per template,
            // keeping the highest rightvalue and dropping porder. Example: template T granted by
            // R1 with 1 and by R2 with 2 becomes one row with 2.
            bsql = "select InputTemplateID,templatename,max(rightvalue) as rightvalue from (" + bsql + ") a group by InputTemplateID,templatename";
            return bsql;
        }

        /// <summary>
        /// Returns the session NODE_ID, or "" when it is absent.
        /// </summary>
        public static string GetNodeId()
        {
            return nodeid;
        }

        /// <summary>
        /// Returns the session USER_ID, or "" when it is absent.
        /// </summary>
        public static string GetUserId()
        {
            return userid;
        }
        

        /// <summary>
        /// Returns the session SYSTEM_ID, or "" when it is absent.
        /// </summary>
        public static string GetSysID()
        {
            return sysid;
        }

        
        public static string GetTemplateTypeRight()
        {
            // An empty-result default with the codeid column, returned when no user is in session.
            string str = "select codeid from BAP_CT_QUERY_TEMPLATE_TYPE where 1<>1";
            if (userid != "")
                str = "select distinct BAP_CT_QUERY_TEMPLATE_TYPE.codeid from BAP_CT_QUERY_TEMPLATE_TYPE " +
                    " inner join " +
                    " BAP_Query_Template_Group_R " +
                    " on BAP_Query_Template_Group_R.groupid=BAP_CT_QUERY_TEMPLATE_TYPE.codeid "
                    + " inner join (select distinct BAP_Query_template.TemplateID from BAP_Query_template " +
                    " inner join" +
                    "(" +
                    " select bap_role_Query_template_R.QueryTemplateID from bap_role_Query_template_R" +
                    " inner join bap_user_role on bap_role_Query_template_R.RoleID=Bap_User_Role.Role_ID and Bap_User_Role.User_ID='" + userid + "' " +
                    " ) r on BAP_Query_template.TemplateID = r.QueryTemplateID " +
                    " inner join" +
                    "(" +
                    " select bap_query_template_group_r.QueryTemplateID from bap_query_template_group_r" +
                    "  inner join BAP_CT_QUERY_TEMPLATE_TYPE on bap_query_template_group_r.groupid=BAP_CT_QUERY_TEMPLATE_TYPE.codeid " +
                    "  and BAP_CT_QUERY_TEMPLATE_TYPE.systemid='" + sysid + "'" +
                    " ) s on BAP_Query_template.TemplateID = s.QueryTemplateID " +
                    " where " +
                    " BAP_Query_template.TemplateID not in" +
                    "(" +
                    " select bap_user_Query_template_R.QueryTemplateID from bap_user_Query_template_R" +
                    " where RightValue='0' and userid='" + userid + "' " +
                    " )" +
                    " union " +
                    " select BAP_Query_template.TemplateID from BAP_Query_template" +
                    " inner join bap_user_Query_template_R " +
                    " on BAP_Query_template.TemplateID=bap_user_Query_template_R.QueryTemplateID " +
                    " where bap_user_Query_template_R.RightValue='1' and bap_user_Query_template_R.userid='" + userid + "' )  as rightTemplate" +
                    " on rightTemplate.TemplateID=BAP_Query_Template_Group_R.QueryTemplateid ";
            return str;
        }
        /// <summary>
        /// 人员地理信息功能所需要的加密方式
        /// 原来的加密方式可能遇到特殊字符问题，这样处理加密后为base64编码的格式
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string encryptString(string str)
        {
            // Encoding.Default produces bytes in the platform's default code page, which are then
            // Base64-encoded. Only '+' is replaced with %2B, so that it survives a URL query
            // string instead of decoding to a space; '/' and '=' stay as they are.
            return System.Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(str)).Replace("+", "%2B");
        }
    }
}
