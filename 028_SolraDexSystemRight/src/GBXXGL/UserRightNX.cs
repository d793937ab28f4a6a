/*
 * Builds SQL text that limits what the current user may see: fields, field sets, query and display
 * templates, functions, input templates, persons (a00), units (b00) and JB01, JB02 and JB03 codes.
 * Every builder reads the shared static GBUserRight.userid, sysid and nodeid, so those must be set
 * before any call. Most builders return an always-false "where 1<>1" query with the right column
 * when userid is empty, so the text can still be nested as a subquery. Builders compose one
 * another: field sets wrap GetFieldsRight, which wraps GetFieldSysIDRight, and person and unit
 * rules pick a query shape from node constants before nesting GetJB01Right or GetJB03Right.
 * Several builders also run queries through DataSource while building, so the SQL reflects data at
 * the time it was built.
 */
using System;
using System.Data;
namespace SolraDex.SystemRight.GBXXGL
{
    /// <summary>
    /// Overrides the GBUserRight query builders. It declares no fields of its own, so every input
    /// comes from GBUserRight's static userid, sysid and nodeid or from DataSource queries.
    /// </summary>
    internal class UserRightNX : GBUserRight
    {
        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public UserRightNX()
        {
        }

        #endregion

        #region 属性

        /// <summary>
        /// Fixed region label for this rights class; it is the same for every instance and every
        /// call.
        /// </summary>
        public override string Area
        {
            get { return "宁夏"; }
        }

        #endregion

        #region 取权限语句
        /// <summary>
        /// 获取节点是否有JB01权限
        /// </summary>
        /// <returns></returns>
        public override string GetNodeHaveJb01()
        {
            // Reads the JB01 flag stored as a node constant for the current node. "top 1 ... ORDER
            // BY PORDER" keeps only the row with the lowest porder when several exist, and isnull
            // turns a NULL cvalue into '0'.
            string vsql = "select top 1 isnull(cvalue,'0') from S_NODE_CONSTANT_R where nodeconstantid='{9128AF02-96E5-4DCE-866A-58EB4E5455B2}' and nodeid='" + GBUserRight.nodeid + "' ORDER BY PORDER";

            // Concatenating with "" turns the scalar into text, and a null result becomes "". When
            // no row matches, callers therefore get "", which equals neither "1" nor "0".
            string a = "" + DataSource.ExecuteScalar(vsql);

            return a;
        }

        ///<summary>

        ///获取节点隶属的机构权限
        ///</summary>
        public override string GetNodeHaveJb03()
        {
            // Same lookup as GetNodeHaveJb01 but for the JB03 constant; GetPersonRight tests the
            // result against "1" to decide whether JB03 codes restrict persons.
            string vsql = "select top 1 isnull(cvalue,'0') from S_NODE_CONSTANT_R where nodeconstantid='{64D08F36-AE27-448D-8CC2-643BB2C1E15E}' and nodeid='" + GBUserRight.nodeid + "' ORDER BY PORDER";

            string a = "" + DataSource.ExecuteScalar(vsql);

            return a;
        }
        /// <summary>
        /// 获取当前节点类型
        /// </summary>
        /// <returns></returns>
        public override string GetNodeNodetype()
        {
            // Unlike the two flag lookups there is no isnull here, so a NULL cvalue and a missing
            // row both come back as "". Callers then take their final else branch, which applies
            // the user-based rules.
            string vsql = "select top 1 cvalue from s_node_constant_r where nodeconstantid='C3836BAE-55AC-4C74-B03C-9BEFFEF394C4' and nodeid='" + GBUserRight.nodeid + "' order by porder";

            string vsubgroup = "" + DataSource.ExecuteScalar(vsql);

            return vsubgroup;
        }

        //取字段集权限语句:根据用户权限返回字段集权限sql字符串

        public override string GetInfsetRight()
        {
            // Always-false default with a tblcod column, so a caller that joins or unions on it
            // gets no rows instead of a syntax error.
            string vsql = "select   s_fieldsdefine.tblcod from s_fieldsdefine where 1<>1";

            // Maps permitted field ids to their tables. distinct collapses the many fields of one
            // table into a single tblcod row, and the join depends on GetFieldsRight exposing its
            // column as sfdid.
            if (GBUserRight.userid != "")
                vsql = "select distinct s_fieldsdefine.tblcod from s_fieldsdefine " +
                    " inner join (" + GetFieldsRight() +
                    ") s_infset_temp on s_fieldsdefine.id = s_infset_temp.sfdid  ";

            return vsql;
        }

        /// <summary>

        /// 取字段权限语句:根据用户权限返回字段权限sql字符串字段的s_fielddefine_sysid表中主键
        /// </summary>
        /// <returns></returns>
        public override string GetFieldSysIDRight()
        {
            // Empty default with an id column, matching the shape GetFieldsRight joins on.
            string vsql = "select s_fielddefine_sysid.id from s_fielddefine_sysid where 1<>1";

            // The first half takes field ids granted to any of the user's roles with RightValue '1
            // ', restricted to the current sysid, minus ids the user is explicitly denied with
            // rightvalue '0'. The union then adds ids granted directly to the user with rightvalue
            // '1' for the same system. A user-level '1' therefore wins over a missing role grant,
            // and a user-level '0' removes a role grant.
            if (GBUserRight.userid != "")
                vsql = "select s_fielddefine_sysid.id as id from s_fielddefine_sysid " +
                    " inner join" + " (" +
                        " select bap_role_fieldsdefine_r.fieldid from bap_role_fieldsdefine_r " +
                        " inner join bap_user_role on bap_role_fieldsdefine_r.roleid=Bap_User_Role.Role_ID " +
                            " and Bap_User_Role.User_ID='" + GBUserRight.userid + "' and bap_role_fieldsdefine_r.RightValue='1 ' ) r1" +
                        " on s_fielddefine_sysid.id= r1.fieldid " +
                            " and s_fielddefine_sysid.systemid='" + GBUserRight.sysid + "' where " +
                            " s_fielddefine_sysid.id not in (select fieldid from bap_user_fieldsdefine_r where " +
                            " userid='" + GBUserRight.userid + "' and rightvalue ='0') " +

                    " union" +

                    " select s_fielddefine_sysid.id from s_fielddefine_sysid " +
                    " inner join bap_user_fieldsdefine_r" +
                    " on s_fielddefine_sysid.id= bap_user_fieldsdefine_r.fieldid" +
                    " and bap_user_fieldsdefine_r.userid = '" + GBUserRight.userid + "'  and bap_user_fieldsdefine_r.rightvalue='1' " +
                    "  and   s_fielddefine_sysid.systemid='" + GBUserRight.sysid + "'";

            return vsql;
        }

        //取字段权限语句:根据用户权限返回字段权限sql字符串主键为字段的s_fieldsdefine表中的主键

        public override string GetFieldsRight()
        {
            // Empty default; when userid is empty, GetInfsetRight also falls back to its own empty
            // query, so this text is not nested anywhere.
            string vsql = "select s_fieldsdefine.id from s_fieldsdefine where 1<>1";

            // Converts system-specific field ids from GetFieldSysIDRight back to S_FieldDefineID
            // and names the column sfdid; GetInfsetRight joins on that alias, so renaming it
            // breaks the field-set query.
            if (GBUserRight.userid != "")
                vsql = " select distinct s_fielddefine_sysid.S_FieldDefineID as sfdid" +
                    " from s_fielddefine_sysid " +
                    " inner join ( " + GetFieldSysIDRight() + " )" +
                    " s_fieldsysid_R on s_fielddefine_sysid.id = s_fieldsysid_R.id ";
            return vsql;
        }
        ///<summary>

        ///取模板权限语句:根据用户权限返回模板权限sql字符串
        /// </summary>
        public override string GetTemplateRight()
        {	//返回空语句:查询结果集为空，字段正确
            string vsql = "select TemplateID from BAP_Query_template where 1<>1";
            if (GBUserRight.userid != "")
            {
                // When sysid is "1020", the template groups are taken from those whose type has
                // systemid '1011' rather than from the current sysid; every other sysid filters on
                // itself.
                if (GBUserRight.sysid == "1020")//辨证取得人事的模板
                {
                    // A template qualifies when one of the user's roles grants it, it belongs to a
                    // group of the chosen system, and the user has no RightValue '0' row for it.
                    // The union then adds every template granted to the user with RightValue '1',
                    // and that second half has no group or system filter.
                    vsql = "select distinct BAP_Query_template.TemplateID from BAP_Query_template" +
                        " inner join" +
                        "(" +
                        " select bap_role_Query_template_R.QueryTemplateID from bap_role_Query_template_R" +
                        " inner join bap_user_role on bap_role_Query_template_R.RoleID=Bap_User_Role.Role_ID" +
                        " and Bap_User_Role.User_ID='" + GBUserRight.userid + "'" +
                        " ) r on BAP_Query_template.TemplateID = r.QueryTemplateID" +
                        " inner join" +
                        "(" +
                        " select bap_query_template_group_r.QueryTemplateID from bap_query_template_group_r" +
                        " inner join BAP_CT_QUERY_TEMPLATE_TYPE on bap_query_template_group_r.groupid=BAP_CT_QUERY_TEMPLATE_TYPE.codeid" +
                        " and BAP_CT_QUERY_TEMPLATE_TYPE.systemid='1011'" +
                        " ) s on BAP_Query_template.TemplateID = s.QueryTemplateID" +
                        " where " +
                        " BAP_Query_template.TemplateID not in" +
                        "( " +
                        " select bap_user_Query_template_R.QueryTemplateID from bap_user_Query_template_R" +
                        " where RightValue='0' and userid='" + GBUserRight.userid + "'" +
                        " )" +
                        " union" +
                        " select BAP_Query_template.TemplateID from BAP_Query_template" +
                        " inner join bap_user_Query_template_R" +
                        " on BAP_Query_template.TemplateID=bap_user_Query_template_R.QueryTemplateID" +
                        " where bap_user_Query_template_R.RightValue='1'" +
                        " and bap_user_Query_template_R.userid='" + GBUserRight.userid + "' ";

                }
                else
                {
                    // Same rule as the "1020" branch, but the group filter uses GBUserRight.sysid
                    // directly.
                    vsql = "select distinct BAP_Query_template.TemplateID from BAP_Query_template" +
                        " inner join" +
                        "(" +
                        " select bap_role_Query_template_R.QueryTemplateID from bap_role_Query_template_R" +
                        " inner join bap_user_role on bap_role_Query_template_R.RoleID=Bap_User_Role.Role_ID" +
                        " and Bap_User_Role.User_ID='" + GBUserRight.userid + "'" +
                        " ) r on BAP_Query_template.TemplateID = r.QueryTemplateID" +
                        " inner join" +
                        "(" +
                        " select bap_query_template_group_r.QueryTemplateID from bap_query_template_group_r" +
                        " inner join BAP_CT_QUERY_TEMPLATE_TYPE on bap_query_template_group_r.groupid=BAP_CT_QUERY_TEMPLATE_TYPE.codeid" +
                        " and BAP_CT_QUERY_TEMPLATE_TYPE.systemid='" + GBUserRight.sysid + "'" +
                        " ) s on BAP_Query_template.TemplateID = s.QueryTemplateID" +
                        " where " +
                        " BAP_Query_template.TemplateID not in" +
                        "( " +
                        " select bap_user_Query_template_R.QueryTemplateID from bap_user_Query_template_R" +
                        " where RightValue='0' and userid='" + GBUserRight.userid + "'" +
                        " )" +
                        " union" +
                        " select BAP_Query_template.TemplateID from BAP_Query_template" +
                        " inner join bap_user_Query_template_R" +
                        " on BAP_Query_template.TemplateID=bap_user_Query_template_R.QueryTemplateID" +
                        " where bap_user_Query_template_R.RightValue='1'" +
                        " and bap_user_Query_template_R.userid='" + GBUserRight.userid + "' ";
                }
            }
            return vsql;

        }

        ///<summary>
        ///取显示模板权限语句:根据用户权限返回显示模板权限sql字符串
        ///</summary>
        public override string GetDisplayTemplateRight()
        {         //返回空语句:查询结果集为空，字段正确
            // Empty default with the DisplayTemplateID column, so nesting the result still parses.
            string vsql = "select DisplayTemplateID from BAP_Query_Display_template where 1<>1";
            if (GBUserRight.userid != "")
            {
                // Display templates share the query-template type table BAP_CT_QUERY_TEMPLATE_TYPE
                // for grouping, so the same "1020" to '1011' substitution applies here.
                if (GBUserRight.sysid == "1020")//辨证取得人事的模板
                {
                    // The first half has no distinct, but union removes duplicate rows across both
                    // halves. A template granted by two roles therefore still appears once.
                    vsql = "select BAP_Query_Display_template.DisplayTemplateID from BAP_Query_Display_template" +
                        " inner join" +
                        "( select bap_role_Query_Display_template_R.DisplayTemplateID from bap_role_Query_Display_template_R" +
                        " inner join bap_user_role on bap_role_Query_Display_template_R.RoleID=Bap_User_Role.Role_ID" +
                        " and Bap_User_Role.User_ID='" + GBUserRight.userid + "'" +
                        ") r on BAP_Query_Display_template.DisplayTemplateID = r.DisplayTemplateID" +
                        " inner join" +
                        "(select BAP_Query_Display_template_group_r.DisplayTemplateID from BAP_Query_Display_template_group_r" +
                        " inner join BAP_CT_QUERY_TEMPLATE_TYPE on BAP_Query_Display_template_group_r.groupid=BAP_CT_QUERY_TEMPLATE_TYPE.codeid" +
                        " and BAP_CT_QUERY_TEMPLATE_TYPE.systemid='1011') s on BAP_Query_Display_template.DisplayTemplateID = s.DisplayTemplateID" +
                        " where BAP_Query_Display_template.DisplayTemplateID not in" +
                        "(select bap_user_Query_Display_template_R.DisplayTemplateID from bap_user_Query_Display_template_R" +
                        " where RightValue='0' and userid='" + GBUserRight.userid + "')" +
                        " union " +
                        "select BAP_Query_Display_template.DisplayTemplateID from BAP_Query_Display_template" +
                        " inner join bap_user_Query_Display_template_R" +
                        " on BAP_Query_Display_template.DisplayTemplateID=bap_user_Query_Display_template_R.DisplayTemplateID" +
                        " where bap_user_Query_Display_template_R.RightValue='1'" +
                        " and bap_user_Query_Display_template_R.userid='" + GBUserRight.userid + "' ";


                }
                else
                {
                    // Identical to the "1020" branch except that the group type filter uses the
                    // current sysid.
                    vsql = "select BAP_Query_Display_template.DisplayTemplateID from BAP_Query_Display_template" +
                        " inner join" +
                        "( select bap_role_Query_Display_template_R.DisplayTemplateID from bap_role_Query_Display_template_R" +
                        " inner join bap_user_role on bap_role_Query_Display_template_R.RoleID=Bap_User_Role.Role_ID" +
                        " and Bap_User_Role.User_ID='" + GBUserRight.userid + "'" +
                        ") r on BAP_Query_Display_template.DisplayTemplateID = r.DisplayTemplateID" +
                        " inner join" +
                        "(select BAP_Query_Display_template_group_r.DisplayTemplateID from BAP_Query_Display_template_group_r" +
                        " inner join BAP_CT_QUERY_TEMPLATE_TYPE on BAP_Query_Display_template_group_r.groupid=BAP_CT_QUERY_TEMPLATE_TYPE.codeid" +
                        " and BAP_CT_QUERY_TEMPLATE_TYPE.systemid='" + GBUserRight.sysid + "') s on BAP_Query_Display_template.DisplayTemplateID = s.DisplayTemplateID" +
                        " where BAP_Query_Display_template.DisplayTemplateID not in" +
                        "(select bap_user_Query_Display_template_R.DisplayTemplateID from bap_user_Query_Display_template_R" +
                        " where RightValue='0' and userid='" + GBUserRight.userid + "')" +
                        " union " +
                        "select BAP_Query_Display_template.DisplayTemplateID from BAP_Query_Display_template" +
                        " inner join bap_user_Query_Display_template_R" +
                        " on BAP_Query_Display_template.DisplayTemplateID=bap_user_Query_Display_template_R.DisplayTemplateID" +
                        " where bap_user_Query_Display_template_R.RightValue='1'" +
                        " and bap_user_Query_Display_template_R.userid='" + GBUserRight.userid + "' ";


                }
            }
            return vsql;
        }


        //取功能服务权限语句:根据用户权限返回功能权限sql字符串
        /// <summary>
        /// 取功能权限语句:根据用户权限返回功能权限sql字符串
        /// </summary>
        /// <returns></returns>
        public override string GetFunRight()
        {
            //返回空语句:查询结果集为空，字段正确
            string vsql = "select FntID from s_Qry_Function where 1<>1";
            // A function qualifies when one of the user's roles grants it with rightvalue '1', it
            // is linked to the current SystemID, and the user has not denied it with RightValue
            // '0'. The union adds functions granted to the user directly with RightValue '1',
            // without the system link.
            if (GBUserRight.userid != "")
                vsql = "select s_Qry_Function.FntID from s_Qry_Function " +
                    " inner join" +
                    "(" +
                    " select bap_role_Qry_Function_R.FntID from bap_role_Qry_Function_R" +
                    " inner join bap_user_role on bap_role_Qry_Function_R.roleid=Bap_User_Role.Role_ID" +
                    " and Bap_User_Role.User_ID='" + GBUserRight.userid + "'" +
                    " and bap_role_Qry_Function_R.rightvalue='1' ) r on s_Qry_Function.FntID=r.FntID" +
                    " inner join" +
                    "(" +
                    " select s_Qry_Function_SystemID_R.FntID from s_Qry_Function_SystemID_R" +
                    " where SystemID='" + GBUserRight.sysid + "' ) s" +
                    " on s_Qry_Function.FntID=s.FntID" +
                    " where s_Qry_Function.FntID not in" +
                    "(" +
                    " select FntID from bap_User_Qry_Function_R where RightValue='0' and userid='" + GBUserRight.userid + "' )" +
                    "union " +
                    "select s_Qry_Function.FntID from s_Qry_Function" +
                    " inner join bap_user_Qry_Function_R" +
                    " on s_Qry_Function.FntID=bap_user_Qry_Function_R.FntID" +
                    " where bap_user_Qry_Function_R.RightValue='1'" +
                    " and bap_user_Qry_Function_R.userid='" + GBUserRight.userid + "' ";

            return vsql;
        }
        ///<summary>
        /// 取人员权限语句:根据用户权限返回人员权限sql字符串A00
        ///</summary>
        public override string GetPersonRight_All()
        {
            // Empty default with an a00 column; it stays in place only when userid is empty, and
            // it is still unioned below.
            string vsql = "select a00 from a01_JB01_r where 1<>1";

            if (GBUserRight.userid != "")
            {
                // GetPersonRight runs three node-constant queries each time it is called, so
                // building this text touches the database.
                vsql = GetPersonRight();
            }
            // Adds persons reached through A01_JB01_HuaZhuan_R: rows with status 1 whose JB01 code
            // the user holds and whose endtime, after both sides pass through dbo.DateFmt4, is not
            // earlier than today. This half is built even when userid is empty, and it then joins
            // against GetJB01Right's empty query.
            string _huazhuan = "select distinct a00 as a00 from A01_JB01_HuaZhuan_R" +
                           " inner join (" + GetJB01Right() + ") tbl_jb01 on" +
                           "  A01_JB01_HuaZhuan_R.dmcod = tbl_jb01.dmcod " +
                           " and A01_JB01_HuaZhuan_R.status = 1 " +
                           "where dbo.DateFmt4(A01_JB01_HuaZhuan_R.endtime) >= dbo.DateFmt4(getdate()) ";
            // Both halves select a single a00 column, which union requires. Union also drops
            // persons found by both halves.
            return vsql + " union " + _huazhuan;
        }
        /// <summary>
        /// 取人员权限语句:根据用户权限返回人员权限sql字符串
        /// </summary>
        /// <returns></returns>
        public override string GetPersonRight()
        {
            //返回空语句:查询结果集为空，字段正确
            string vsql = "select a00 from a01_JB01_r where 1<>1";

            // All three node constants are read before branching, even though the type "1" and "2"
            // branches ignore the JB01 flag.
            string VHaveJb01 = GetNodeHaveJb01();
            string VNodeHaveJb03 = GetNodeHaveJb03();
            string VNodeType = GetNodeNodetype();
            // Node type "1" ignores userid and the JB01 flag entirely; only the JB03 flag decides
            // the query.
            if (VNodeType == "1")
            {
                //如果节点关联组织机构并且节点有机构权限,则取机构节点人事权限
                if (VNodeHaveJb03 == "1")
                {
                    // The JB03 rights are built with the user's roles and denials at the current
                    // node. If userid is empty this is the always-false query, so no person
                    // matches.
                    string VJb03Right = GetJB03Right();
                    // Persons are kept when their a01_jb03_r code is one the user may see and,
                    // after CAST to int, is below 50. A code that cannot be converted to int makes
                    // the query fail when it runs. Only persons whose bjxa0198 is '1' or '3' are
                    // returned.
                    vsql = "select distinct a01.a00 from a01 " +
                            "   inner join a01_jb03_r" +
                            "  on a01.a00=a01_jb03_r.a00" +
                            " inner join (" + VJb03Right + ") UserJb03Right on a01_jb03_r.dmcod=UserJb03Right.dmcod " +
                            " and  CAST(UserJb03Right.dmcod as int)<50  where (a01.bjxa0198='1' or a01.bjxa0198='3') ";
                }
                else//如果节点没有机构权限,则取全部人员
                {
                    // Without the JB03 flag, every person whose bjxa0198 is '1' or '3' is
                    // returned, regardless of node or user.
                    vsql = "select distinct A00 from a01  where (a01.bjxa0198='1' or a01.bjxa0198='3') ";
                }
                return vsql;
            }
            else if (VNodeType == "2")
            {
                // Collects the current node and all its descendants. For a node A with children B
                // and C, where B has a child D, this returns "A,B,D,C".
                string rightNode = GetNodeChildren(GBUserRight.nodeid, true);
                // Turns the list into quoted SQL literals for the IN clause: "A,B,D,C" becomes
                // "'A','B','D','C'".
                rightNode = "'" + rightNode.Replace(",", "','") + "'";
                vsql = "select distinct a01.A00 from a01 " +
                        "  inner join a01_node_r ar on ar.a00=a01.a00 " +
                        " where ar.nodeid in (" + rightNode + ") and (a01.bjxa0198='1' or a01.bjxa0198='3') ";
                return vsql;
            }
            else
            {
                // For every other node type, including an empty one, an empty userid leaves the
                // always-false default in place.
                if (GBUserRight.userid != "")
                {

                    // Only the exact text "1" enables the JB01 restriction; "0", "" and any other
                    // value go to the else branch.
                    if (VHaveJb01 == "1")
                    {
                        //如果节点关联组织机构并且节点有机构权限,则取机构节点人事权限
                        if (VNodeHaveJb03 == "1")
                        {
                            // Three conditions must all hold: the person is linked to the current
                            // node, has a JB01 code at this node that GetJB01Right allows, and has
                            // a JB03 code at this node that GetJB03Right allows. The bjxa0198
                            // filter sits on the JB01 join.
                            vsql = "select distinct a01.a00 from a01 " +
                                " inner join A01_Node_r on A01.A00 = A01_node_r.A00 and A01_Node_r.nodeid ='" + GBUserRight.nodeid + "' " +
                                " inner join (select a01_JB01_r.a00 from a01_JB01_r inner join " +
                                " (" + GetJB01Right() + ") JB01_Right on A01_JB01_R.Dmcod=JB01_Right.Dmcod " +
                                " and A01_JB01_R.nodeid ='" + GBUserRight.nodeid + "' ) A01_JB01_Right on A01.A00=A01_JB01_Right.a00 and (a01.bjxa0198='1' or a01.bjxa0198='3') " +
                                " inner join	(select a01_jb03_r.A00 from a01_jb03_r  " +
                                " inner join (" + GetJB03Right() + ") JB03_Right on A01_JB03_R.dmcod = JB03_right.dmcod and A01_JB03_R.nodeid ='" + GBUserRight.nodeid + "' ) A01_JB03_Right " +
                                " on A01.a00= A01_JB03_Right.a00 " +
                            "";
                        }
                        else//如果节点关联组织机构并且节点没有机构权限,则取职务节点人事权限
                        {
                            // JB01 only: a person linked to the node qualifies when one of their
                            // JB01 codes at this node is allowed, and JB03 codes are not checked.
                            vsql = "select distinct a01.a00 from a01" +
                                " inner join A01_Node_r on A01.A00 = A01_node_r.A00 and A01_Node_r.nodeid ='" + GBUserRight.nodeid + "' " +
                                " inner join (select a01_JB01_r.a00 from a01_JB01_r inner join " +
                                " (" + GetJB01Right() + ") JB01_Right on A01_JB01_R.Dmcod=JB01_Right.Dmcod " +
                                " and A01_JB01_R.nodeid ='" + GBUserRight.nodeid + "' ) A01_JB01_Right on A01.A00=A01_JB01_Right.a00 and (a01.bjxa0198='1' or a01.bjxa0198='3')" +
                            "";
                        }
                    }
                    else
                    {

                        //如果节点没有职务权限并且节点有机构权限,则取机构节点人事权限
                        if (VNodeHaveJb03 == "1")
                        {
                            // JB03 only: a person linked to the node qualifies when one of their
                            // JB03 codes at this node is allowed.
                            vsql = "select distinct a01.a00 from a01 " +
                                 " inner join a01_node_r on  a01_node_r.a00 = a01.a00 and (a01.bjxa0198='1' or a01.bjxa0198='3')  and  a01_node_r.nodeid ='" + GBUserRight.nodeid + "'" +
                                 " inner join (select a01_jb03_r.A00 from a01_jb03_r  " +
                                 " inner join (" + GetJB03Right() + ") JB03_Right on A01_JB03_R.dmcod = JB03_right.dmcod and A01_JB03_R.nodeid ='" + GBUserRight.nodeid + "' ) A01_JB03_Right " +
                                 " on A01.a00= A01_JB03_Right.a00 " +
                              "";
                        }
                        else//如果节点既没有职务权限也没有机构权限,则取节点全部人员
                        {
                            // No code restriction: every person linked to the current node with
                            // bjxa0198 '1' or '3'.
                            vsql = "select distinct a01_node_r.a00 from a01_node_r inner join a01 on  a01_node_r.a00 = a01.a00 and (a01.bjxa0198='1' or a01.bjxa0198='3')  and  a01_node_r.nodeid ='" + GBUserRight.nodeid + "' " +
                            "";
                        }
                    }
                }
                // Reached by the user-based branch in every case; when userid is empty this is
                // still the always-false default.
                return vsql;
            }
        }
        /// <summary>
        /// 取单位权限语句:根据用户权限返回单位权限sql字符串
        /// </summary>
        /// <returns></returns>
        public override string GetUnitRight()
        {
            //返回空语句:查询结果集为空，字段正确
            string vsql = "select B00 from B01_JB01_r where 1<>1";

            // Only the JB01 flag and node type matter for units; the JB03 constant is not read
            // here.
            string VHaveJb01 = GetNodeHaveJb01();
            string VNodeType = GetNodeNodetype();

            if (VNodeType == "1")
            {
                // Node type "1" returns every unit whose BJXB0199 is '1', with no user or node
                // filter.
                vsql = "select distinct B00 from B01 where b01.BJXB0199='1' ";
                return vsql;
            }
            else if (VNodeType == "2")
            {
                // Same subtree expansion and quoting as in GetPersonRight, applied to b01_node_r.
                string rightNode = GetNodeChildren(GBUserRight.nodeid, true);
                rightNode = "'" + rightNode.Replace(",", "','") + "'";
                vsql = "select distinct b01.B00 from B01 " +
                        "  inner join b01_node_r br on br.b00=b01.b00 " +
                        " where br.nodeid in (" + rightNode + ") and b01.BJXB0199='1' ";

                return vsql;
            }
            else
            {
                // Other node types need a user; with an empty userid the always-false B00 query is
                // returned.
                if (GBUserRight.userid != "")
                {

                    // A unit qualifies when it has a JB01 code at this node that the user may see,
                    // has BJXB0199 '1', and is linked to the current node.
                    if (VHaveJb01 == "1")
                    {
                        vsql = "select distinct B01_JB01_r.B00 from B01_JB01_r inner join " +
                        " (" + GetJB01Right() + ") JB01_Right on B01_JB01_R.Dmcod=JB01_Right.Dmcod" +
                        " and B01_JB01_R.nodeid ='" + GBUserRight.nodeid + "' " +
                        "	inner join b01 on b01.b00=B01_JB01_r.b00 and b01.BJXB0199='1'" +
                        " inner join b01_node_r on b01.b00=b01_node_r.b00 and b01_node_r.nodeid='" + GBUserRight.nodeid + "' ";
                    }
                    else
                    {
                        // Only an explicit "0" gives all units of the node. A flag of "" (no
                        // constant row) or any other value leaves the always-false default, so no
                        // unit matches.
                        if (VHaveJb01 == "0")
                        {
                            vsql = "select distinct b01_node_r.b00 from b01_node_r inner join b01 on b01.b00=b01_node_r.b00 and b01.BJXB0199='1' where b01_node_r.nodeid='" + GBUserRight.nodeid + "'";
                        }
                    }
                }
                return vsql;
            }

        }

        /// <summary>
        /// 取JB01权限语句:根据用户权限返回JB01权限sql字符串
        /// </summary>
        public override string GetJB01Right()
        {
            //返回空语句:查询结果集为空，字段正确
            string vsql = " select JB01.Dmcod from JB01 where 1<>1";

            // Role grants for JB01 are limited to the current node on both the role row and the
            // JB01 row. Codes the user denied with RightValue '0' are removed on any node, and the
            // union adds codes the user is granted directly at this node with RightValue '1'.
            if (GBUserRight.userid != "")
                vsql = " select JB01.Dmcod from JB01 " +
                    " inner join ( select Bap_Role_JB01_R.Dmcod from Bap_Role_JB01_R" +
                    " inner join Bap_User_Role on Bap_Role_JB01_R.RoleID=Bap_User_Role.Role_ID" +
                    " and Bap_User_Role.User_ID='" + GBUserRight.userid + "' and Bap_Role_JB01_R.NodeID='" + GBUserRight.nodeid + "'" +
                    " ) JB01_User_right on JB01.Dmcod=JB01_User_right.Dmcod where JB01.NodeID='" + GBUserRight.nodeid + "'" +
                    " and JB01.Dmcod not in(select Dmcod from Bap_User_JB01_R where RightValue='0' and userid='" + GBUserRight.userid + "' )" +
                    " union" +
                    " select JB01.Dmcod from JB01" +
                    " inner join Bap_User_JB01_R" +
             " on JB01.Dmcod=Bap_User_JB01_R.Dmcod and JB01.NodeID='" + GBUserRight.nodeid + "' and Bap_User_JB01_R.NodeID='" + GBUserRight.nodeid + "'" +
                    " and Bap_User_JB01_R.RightValue='1'" +
                    " and Bap_User_JB01_R.userid='" + GBUserRight.userid + "' ";

            return vsql;
        }

        /// <summary>
        /// 取JB01权限语句:根据用户权限返回JB01权限Dmcod字符串
        /// </summary>
        public override string GetJB01Dmcod()
        {
            //返回空字符串
            string result = "";
            // Collects the codes as text; it stays "" when userid is empty or the query finds
            // nothing, and "" is what callers receive in those cases.
            string stepresult = "";
            if (GBUserRight.userid != "")
            {
                // Same rule as GetJB01Right, but executed here rather than returned as SQL.
                string vsql = " select  isnull(JB01.Dmcod,'') from JB01 " +
                    " inner join ( select Bap_Role_JB01_R.Dmcod from Bap_Role_JB01_R" +
                    " inner join Bap_User_Role on Bap_Role_JB01_R.RoleID=Bap_User_Role.Role_ID" +
                    " and Bap_User_Role.User_ID='" + GBUserRight.userid + "' and Bap_Role_JB01_R.NodeID='" + GBUserRight.nodeid + "'" +
                    " ) JB01_User_right on JB01.Dmcod=JB01_User_right.Dmcod where JB01.NodeID='" + GBUserRight.nodeid + "'" +
                    " and JB01.Dmcod not in(select Dmcod from Bap_User_JB01_R where RightValue='0' and userid='" + GBUserRight.userid + "' )" +
                    " union" +
                    " select JB01.Dmcod from JB01" +
                    " inner join Bap_User_JB01_R" +
                     " on JB01.Dmcod=Bap_User_JB01_R.Dmcod and JB01.NodeID='" + GBUserRight.nodeid + "' and Bap_User_JB01_R.NodeID='" + GBUserRight.nodeid + "'" +
                    " and Bap_User_JB01_R.RightValue='1'" +
                    " and Bap_User_JB01_R.userid='" + GBUserRight.userid + "' ";
                // result holds the SQL text, not the returned value; only stepresult is returned.
                result = vsql;

                DataTable table = DataSource.ExecuteQuery(result);
                if (table.Rows.Count > 0)
                {
                    // Joins the codes with "','" between them: rows 01, 02 and 03 give
                    // 01','02','03, and the outer quotes are added below.
                    foreach (DataRow row in table.Rows)
                    {
                        string temp = row[0].ToString();
                        if (stepresult == "")
                        {
                            stepresult = temp;
                        }
                        else
                        {
                            stepresult = stepresult + "','" + temp;
                        }
                    }
                }
                if (stepresult != "")
                {
                    // Wraps the list so it can go straight into an IN (...) clause: 01','02
                    // becomes '01','02'. With no rows, nothing is added and "" is returned.
                    stepresult = "'" + stepresult + "'";
                }
            }
            return stepresult;
        }


        /// <summary>
        /// 取JB02权限语句:根据用户权限返回JB02权限sql字符串
        /// </summary>
        public override string GetJB02Right()
        {
            //返回空语句:查询结果集为空，字段正确
            string vsql = "select Dmcod from b01_jb02_r where 1<>1";

            // JB02 codes are taken from the units the user may see at this node, so GetUnitRight's
            // node-constant queries run while this text is built.
            if (GBUserRight.userid != "")
                vsql = "select b01_jb02_r.Dmcod from b01_jb02_r " +
                        "  inner join (" + GetUnitRight() +
                        ") JB02_Right on b01_jb02_r.b00=JB02_Right.b00" +
                        "  where b01_jb02_r.NodeID='" + GBUserRight.nodeid + "'";
            return vsql;
        }

        /// <summary>
        /// 取JB03权限语句:根据用户权限返回JB03权限类别代码权限sql字符串
        /// </summary>
        public override string GetJB03Right()
        {
            //返回空语句:查询结果集为空，字段正确
            string vsql = " select JB03.Dmcod from JB03 where 1<>1";

            // JB03 follows the JB01 pattern, with one difference: the user's RightValue '0'
            // denials are limited to the current node, so a denial recorded at another node does
            // not remove a code here.
            if (GBUserRight.userid != "")
                vsql = " select JB03.Dmcod from JB03" +
                    " inner join ( select Bap_Role_JB03_R.Dmcod from Bap_Role_JB03_R" +
                    " inner join Bap_User_Role on Bap_Role_JB03_R.RoleID=Bap_User_Role.Role_ID" +
                    " and Bap_User_Role.User_ID='" + GBUserRight.userid + "' and Bap_Role_JB03_R.NodeID='" + GBUserRight.nodeid + "'" +
                    " ) JB03_Role_Right on JB03.Dmcod=JB03_Role_Right.Dmcod where JB03.NodeID='" + GBUserRight.nodeid + "'" +
                    " and JB03.Dmcod not in(select Dmcod from Bap_User_JB03_R where RightValue='0' and" +
             " userid='" + GBUserRight.userid + "' and nodeid ='" + GBUserRight.nodeid + "' )" +
                    " union" +
                    " select JB03.Dmcod from JB03" +
                    " inner join Bap_User_JB03_R" +
                    " on JB03.Dmcod=Bap_User_JB03_R.Dmcod and JB03.NodeID='" + GBUserRight.nodeid + "' " +
                    " and Bap_User_JB03_R.NodeID='" + GBUserRight.nodeid + "' " +
                    " and Bap_User_JB03_R.UserID ='" + GBUserRight.userid + "' and  Bap_User_JB03_R.RightValue='1' ";

            return vsql;
        }


        /// <summary>
        /// Input-template rights for the current system, without reference to any person.
        /// </summary>
        public override string GetInputTempRight()
        {
            //返回空语句:查询结果集为空，字段正确
            string vsql = "select s_Input_Template.InputTemplateID from s_Input_Template where 1<>1";
            // An empty userid keeps the always-false InputTemplateID query.
            if (GBUserRight.userid != "")
            {
                // As with query templates, sysid "1020" reads groups of SystemID '1011'; any other
                // sysid reads its own groups.
                if (GBUserRight.sysid == "1020")//辨证取得人事的模板
                {
                    // R holds the templates granted through the user's roles, minus those the user
                    // denied with RightValue=0, plus those the user was given with any nonzero
                    // RightValue. G limits the result to templates in a group of the chosen
                    // system. These comparisons are numeric, unlike the quoted '0' and '1' used by
                    // the other builders.
                    vsql = " select s_Input_Template.InputTemplateID from s_Input_Template" +
                        " inner join" +
                        "( " +
                        " select InputTemplateID from BAP_Role_Input_Template_R " +
                        " where  BAP_Role_Input_Template_R.RoleID in (select Role_ID from BAP_User_Role where [User_ID]='" + GBUserRight.userid + "')" +
                        " and  BAP_Role_Input_Template_R.InputTemplateID not in (select InputTemplateID from BAP_User_Input_Template_R where [UserID]='" + GBUserRight.userid + "' and RightValue=0)" +
                        " union " +
                        " select InputTemplateID from BAP_User_Input_Template_R where [UserID]='" + GBUserRight.userid + "' and RightValue<>0" +
                        " ) R on R.InputTemplateID=s_Input_Template.InputTemplateID" +
                        " inner join" +
                        "(" +
                        " select InputTemplateID from s_Input_Template_Group_R " +
                        " where GroupID in (select GroupID from s_Input_Template_Group where [SystemID]='1011') " +
                        " ) G on G.InputTemplateID=s_Input_Template.InputTemplateID";

                }
                else
                {
                    // Same structure as the "1020" branch, with the group's SystemID taken from
                    // GBUserRight.sysid.
                    vsql = " select s_Input_Template.InputTemplateID from s_Input_Template" +
                        " inner join" +
                        "( " +
                        " select InputTemplateID from BAP_Role_Input_Template_R " +
                        " where  BAP_Role_Input_Template_R.RoleID in (select Role_ID from BAP_User_Role where [User_ID]='" + GBUserRight.userid + "')" +
                        " and  BAP_Role_Input_Template_R.InputTemplateID not in (select InputTemplateID from BAP_User_Input_Template_R where [UserID]='" + GBUserRight.userid + "' and RightValue=0)" +
                        " union " +
                        " select InputTemplateID from BAP_User_Input_Template_R where [UserID]='" + GBUserRight.userid + "' and RightValue<>0" +
                        " ) R on R.InputTemplateID=s_Input_Template.InputTemplateID" +
                        " inner join" +
                        "(" +
                        " select InputTemplateID from s_Input_Template_Group_R " +
                        " where GroupID in (select GroupID from s_Input_Template_Group where [SystemID]='" + GBUserRight.sysid + "')" +
                        " ) G on G.InputTemplateID=s_Input_Template.InputTemplateID";
                }
            }
            return vsql;
        }


        /// <summary>
        /// Variant for one person: the templates offered depend on whether that person's JB03 codes
        /// are tied to input templates at the current node.
        /// </summary>
        public override string GetInputTempRight(string A00)
        {
            //返回空语句:查询结果集为空，字段正确
            string vsql = "select  s_Input_Template.InputTemplateID from s_Input_Template where 1<>1";
            string jb03sql = "";
            // Maps null to "" and doubles every single quote, as SQL string literals require,
            // before A00 is placed between quotes. For example, A00 = x'y becomes 'x''y' in the
            // query.
            string vA00 = A00 == null ? "" : A00.Replace("'", "''");
            if (GBUserRight.userid != "")
            {
                // Probe query: finds input templates linked to any JB03 code the person holds,
                // matched on dmcod, at the current node.
                jb03sql = "select distinct s_Input_Temlate_JB03_R.InputTemplateID from s_Input_Temlate_JB03_R " +
                    "   inner join a01_jb03_r " +
                    " on s_Input_Temlate_JB03_R.dmcod = a01_jb03_r.dmcod and a01_jb03_r.A00='" + vA00 + "'" +
                    " and s_Input_Temlate_JB03_R.NodeID='" + GBUserRight.nodeid + "' ";
                // Runs the probe immediately; its only role is deciding which shape to build, so
                // the rows themselves are discarded.
                if (DataSource.ExecuteQuery(jb03sql).Rows.Count > 0)
                {
                    // When such links exist, a template must satisfy three conditions: one of the
                    // user's roles grants it, it is linked to the person's JB03 codes, and it is
                    // in a group of the current sysid. There is no "1020" substitution here, and
                    // the user-level grants and denials used by the parameterless overload are not
                    // applied.
                    vsql = " select distinct s_Input_Template.InputTemplateID from s_Input_Template" +
                           " inner join" +
                           " ( select distinct InputTemplateID from BAP_Role_Input_Template_R " +
                           " inner join BAP_User_Role " +
                           " on  BAP_Role_Input_Template_R.RoleID = BAP_User_Role.Role_ID" +
                           " and BAP_User_Role.User_ID='" + GBUserRight.userid + "' " +
                           " )  Role_InputTemplate_Right" +
                           " on  s_Input_Template.InputTemplateID =Role_InputTemplate_Right.InputTemplateID" +
                           " inner join" +
                           " (select distinct s_Input_Temlate_JB03_R.InputTemplateID from s_Input_Temlate_JB03_R " +
                           " inner join a01_jb03_r " +
                           " on s_Input_Temlate_JB03_R.dmcod = a01_jb03_r.dmcod and a01_jb03_r.A00='" + vA00 + "'" +
                           " and s_Input_Temlate_JB03_R.NodeID='" + GBUserRight.nodeid + "' ) A01_Jb03_InputTemplate" +
                           " on  A01_Jb03_InputTemplate.InputTemplateID =  s_Input_Template.InputTemplateID" +
                           " inner join" +
                           " ( select distinct InputTemplateID from s_Input_Template_Group_R " +
                           " inner join s_Input_Template_Group" +
                           " on  s_Input_Template_Group.groupid = s_Input_Template_Group_R.groupid" +
                           " and s_Input_Template_Group.SystemID='" + GBUserRight.sysid + "' " +
                           " ) Group_InputTemplate on Group_InputTemplate.InputTemplateID=s_Input_Template.InputTemplateID ";
                }
                else
                {
                    // Without JB03 links, every template granted through the user's roles is
                    // returned, with no group, system or user-denial filter.
                    vsql = " select distinct s_Input_Template.InputTemplateID from s_Input_Template" +
                        " inner join" +
                        " ( select distinct InputTemplateID from BAP_Role_Input_Template_R " +
                        " inner join BAP_User_Role" +
                        " on  BAP_Role_Input_Template_R.RoleID = BAP_User_Role.Role_ID" +
                        " and BAP_User_Role.User_ID='" + GBUserRight.userid + "' " +
                        " )  Role_InputTemplate_Right" +
                        " on  s_Input_Template.InputTemplateID =Role_InputTemplate_Right.InputTemplateID ";
                }
            }
            return vsql;
        }

        /// <summary>
        /// 取查询模板类型权限语句:根据用户权限返回查询模板类型权限sql字符串
        /// </summary>
        public override string GetTemplateTypeRight()
        {
            //返回空语句:查询结果集为空，字段正确
            string vsql = "select codeid from BAP_CT_QUERY_TEMPLATE_TYPE where 1<>1";
            // Returns the query-template type codes that hold at least one template the user may
            // use. The nested rightTemplate query repeats GetTemplateRight's non-"1020" rule, so
            // it always filters on the current sysid, even when sysid is "1020".
            if (GBUserRight.userid != "")
                vsql = "select distinct BAP_CT_QUERY_TEMPLATE_TYPE.codeid from BAP_CT_QUERY_TEMPLATE_TYPE" +
                    " inner join  BAP_Query_Template_Group_R" +
                    " on BAP_Query_Template_Group_R.groupid=BAP_CT_QUERY_TEMPLATE_TYPE.codeid" +
                    " inner join" +
                           "(" +
                           "select distinct BAP_Query_template.TemplateID from BAP_Query_template" +
                           " inner join(" +
                           " select bap_role_Query_template_R.QueryTemplateID from bap_role_Query_template_R" +
                           " inner join bap_user_role on bap_role_Query_template_R.RoleID=Bap_User_Role.Role_ID" +
                           " and Bap_User_Role.User_ID='" + GBUserRight.userid + "' ) r on BAP_Query_template.TemplateID = r.QueryTemplateID" +
                           " inner join(" +
                           " select bap_query_template_group_r.QueryTemplateID from bap_query_template_group_r" +
                           " inner join BAP_CT_QUERY_TEMPLATE_TYPE on bap_query_template_group_r.groupid=BAP_CT_QUERY_TEMPLATE_TYPE.codeid" +
                           " and BAP_CT_QUERY_TEMPLATE_TYPE.systemid='" + GBUserRight.sysid + "' ) s on BAP_Query_template.TemplateID = s.QueryTemplateID" +
                           " where " +
                           " BAP_Query_template.TemplateID not in(" +
                           " select bap_user_Query_template_R.QueryTemplateID from bap_user_Query_template_R" +
                           " where RightValue='0' and userid='" + GBUserRight.userid + "' )" +
                           " union" +
                           " select BAP_Query_template.TemplateID from BAP_Query_template" +
                           " inner join bap_user_Query_template_R" +
                           " on BAP_Query_template.TemplateID=bap_user_Query_template_R.QueryTemplateID" +
                           " where bap_user_Query_template_R.RightValue='1'" +
                           " and bap_user_Query_template_R.userid='" + GBUserRight.userid + "' )  as rightTemplate" +
                    " on rightTemplate.TemplateID=BAP_Query_Template_Group_R.QueryTemplateid ";

            return vsql;
        }
        #endregion

        #region 取账号权限
        /// <summary>
        /// Recursively walks Z_Node_ZENVEREX_R by parentid and returns a comma-separated list of
        /// the node and its descendants in depth-first order. Each child is expanded fully before
        /// its next sibling, and every level issues one query.
        /// </summary>
        public string GetNodeChildren(string nodeid, bool isIncludeParent)
        {
            // The list starts with the node itself; each level then appends its children's
            // expansions.
            string VChildren = nodeid;
            string VSql = "select * from Z_Node_ZENVEREX_R where parentid = '" + nodeid + "'";
            DataTable VDt = DataSource.ExecuteQuery(VSql);
            if (VDt.Rows.Count > 0)
            {
                for (int i = 0; i < VDt.Rows.Count; i++)
                {
                    DataRow Row = VDt.Rows[i];
                    // The call passes true, so each child's list starts with the child itself, and
                    // it is non-empty whenever the child's NodeID is non-empty.
                    string XChildren = GetNodeChildren(Row["NodeID"].ToString(), true);
                    VChildren = XChildren != "" ? VChildren + "," + XChildren : VChildren;
                }
            }
            // A trailing comma is added so that the node can be removed as "nodeid," wherever it
            // appears in the list.
            string VWithComma = VChildren + ",";
            // When isIncludeParent is false the node is stripped, and TrimEnd drops the helper
            // comma. For node A, "A,B,D,C," becomes "B,D,C", and a leaf node gives "". When true,
            // the list is returned as built, with no trailing comma.
            VChildren = (!isIncludeParent) ? VWithComma.Replace(nodeid + ",", "").TrimEnd(',') : VChildren;
            return VChildren;
        }
        #endregion
    }
}
