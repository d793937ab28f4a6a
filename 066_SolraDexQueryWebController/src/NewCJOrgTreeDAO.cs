/*
 * Builds lists of NewOrgTree nodes for a tree that is expanded one level per call, by running SQL
 * through DataSource.ExecuteQuery and mapping each row to a node. Two dispatchers, GetSubNode2gwy
 * and GetSubNode, choose a level loader from the node type sent by the client and from a CjOrGwy
 * flag taken from the current system id. The 2gwy path walks the self-referencing jb_zb02 table by
 * parentb00 and runs one extra query per row to set HasChildren. The other path goes Group, then
 * Node, then DW across group, node-tree and unit tables, and computes haschild inside a single
 * query.
 */
using System;
using System.Collections;
using System.Data;


namespace SolraDex.Query.Web.Controller
{
    /// <summary>
    /// 获取任免岗位
    /// </summary>
    public class NewCJOrgTreeDAO
    {
        /// <summary>
        /// Returns the children of the clicked node for the 2gwy tree, or an empty list for an
        /// unknown nodetype. The Root, empty, GK and Group cases pass CjOrGwy as the second
        /// argument, while Node and DW pass nodeid there. GetNodeList2gwy filters only on its first
        /// argument, so every non-root case lists the jb_zb02 rows whose parent is the given id.
        /// </summary>
        public IList GetSubNode2gwy(string nodetype, string groupid, string nodeid, string DwDmCode)
        {
            IList nodes = new ArrayList();
            string systemid = SolraDex.GBXXGL.Web.UserRight.GetSysID();
            // CjOrGwy is "1" only when the system id is "1040", otherwise "0"; GetRoot2gwy uses it
            // to pick the root NodeType.
            string CjOrGwy = systemid == "1040" ? "1" : "0";
            // A non-empty nodeid replaces groupid: nodetype "GK" with groupid "A" and nodeid "B"
            // lists the children of B, not A.
            if (nodeid != "")
            {
                groupid = nodeid;
            }
            switch (nodetype)
            {
                case "Root":
                case "":
                    nodes = GetRoot2gwy(CjOrGwy);
                    break;
                case "GK":
                    nodes = GetNodeList2gwy(groupid, CjOrGwy);
                    break;
                case "Group":
                    nodes = GetNodeList2gwy(groupid, CjOrGwy);
                    break;
                case "Node":
                    nodes = GetNodeList2gwy(nodeid, nodeid);
                    break;
                case "DW":
                    nodes = GetNodeList2gwy(nodeid, nodeid);
                    break;
                default:
                    break;

            }
            return nodes;
        }

        /// <summary>
        /// 获取任免岗位的树的根节点
        /// </summary>
        /// <returns></returns>
        public IList GetRoot2gwy(string CjOrGwy)
        {
            string allowUnitRight = GBXXGL.Web.UserRight.GetUnitRight();
            string whereParams = CjOrGwy == "1" ? " gr.iscj=1 " : "gr.isgwy=1 ";
            IList nodes = new ArrayList();

            // The top level is the set of rows whose parentb00 equals the fixed constant in the
            // query, sorted by porder, which is also copied into InpFrq.
            string strSql = "SELECT  jb_zb02_b00,dmcod,parentb00,dmcpt,departmenttype,porder FROM jb_zb02 where parentb00='00000000-0000-0000-0000-000000000000' ORDER BY porder";

            DataTable dt = DataSource.ExecuteQuery(strSql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    NewOrgTree t = new NewOrgTree();
                    // With CjOrGwy "0" the root rows are typed GK, otherwise Group; GetSubNode2gwy
                    // sends both types to GetNodeList2gwy.
                    if (CjOrGwy == "0")
                    {
                        t.NodeType = "GK";
                    }
                    else
                    {
                        t.NodeType = "Group";
                    }
                    t.Group = dr["jb_zb02_b00"].ToString();
                    t.GuiKou = "";
                    t.DmCpt = dr["dmcpt"].ToString();
                    // Only the exact \r\n pair is removed; a lone \r or \n stays in the caption
                    // and title.
                    t.DmCpt = t.DmCpt.Replace("\r\n", "");
                    t.DmCod = dr["jb_zb02_b00"].ToString();
                    t.DmParentLev = "";
                    t.InpAbr = dr["dmcpt"].ToString();
                    t.InpFrq = dr["porder"].ToString();
                    t.titlevalue = t.DmCpt;
                    t.titlevalue = t.titlevalue.Replace("\r\n", "");
                    // HasChildren comes from a second query per row that fetches every child row
                    // just to test for any, so n root rows cost n+1 queries.
                    string countsql = "SELECT  * FROM  dbo.jb_zb02 WHERE parentb00 ='" + dr["jb_zb02_b00"] + "'";
                    DataTable dtCountSql = DataSource.ExecuteQuery(countsql);
                    if (dtCountSql.Rows.Count > 0)
                    {
                        t.HasChildren = true;
                    }
                    else
                    {
                        t.HasChildren = false;
                    }
                    nodes.Add(t);
                }
            }

            return nodes;
        }

        public IList GetNodeList2gwy(string groupid, string CjOrGwy)
        {
            IList nodes = new ArrayList();
            string strSql = "SELECT   jb_zb02_b00,dmcod,parentb00,dmcpt,departmenttype,porder FROM jb_zb02 WHERE parentb00='" + EscapeSqlValue(groupid) + "'  ORDER BY porder ";
            DataTable dt = DataSource.ExecuteQuery(strSql);

            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    NewOrgTree t = new NewOrgTree();
                    // After trimming, departmenttype "0" gives a Group node and "1" or "2" gives a
                    // DW node; any other value leaves NodeType at its default empty string.
                    if (dr["departmenttype"].ToString().Trim() == "0")
                    {
                        t.NodeType = "Group";
                    }
                    if (dr["departmenttype"].ToString().Trim() == "1" || dr["departmenttype"].ToString().Trim() == "2")
                    {
                        t.NodeType = "DW";
                    }
                    t.GuiKou = "";
                    // Group keeps the parent id that was passed in, while Node and DmCod hold the
                    // child's own id.
                    t.Group = groupid;
                    t.Node = dr["jb_zb02_b00"].ToString();
                    t.DmCpt = dr["dmcpt"].ToString();
                    t.DmCpt = t.DmCpt.Replace("\r\n", "");
                    t.DmCod = dr["jb_zb02_b00"].ToString();
                    t.DmParentLev = "";
                    t.InpAbr = dr["dmcpt"].ToString();
                    // InpFrq is fixed at "0" here, unlike the root level, which copies porder.
                    t.InpFrq = "0";
                    t.titlevalue = t.DmCpt;
                    t.titlevalue = t.titlevalue.Replace("\r\n", "");
                    string countsql = "SELECT  * FROM jb_zb02 WHERE parentb00='" + dr["jb_zb02_b00"] + "'";
                    DataTable dtCountSql = DataSource.ExecuteQuery(countsql);
                    if (dtCountSql.Rows.Count > 0)
                    {
                        t.HasChildren = true;
                    }
                    else
                    {
                        t.HasChildren = false;
                    }
                    nodes.Add(t);
                }
            }
            return nodes;
        }


        /// <summary>
        /// 获取单位节点
        /// </summary>
        /// <param name="nodetype"></param>
        /// <param name="groupid">用户可查看的业务子集的groupid</param>
        /// <param name="nodeid">用户可查看的业务子集的nodeid</param>
        /// <returns></returns>
        public IList GetSubNode(string nodetype, string groupid, string nodeid, string DwDmCode)
        {
            IList nodes = new ArrayList();
            string systemid = SolraDex.GBXXGL.Web.UserRight.GetSysID();
            string CjOrGwy = systemid == "1040" ? "1" : "0";
            // Unlike GetSubNode2gwy, groupid and nodeid are used as given and each level has its
            // own loader. DwDmCode is read only by the DW case, and an unmatched nodetype returns
            // the empty list.
            switch (nodetype)
            {
                case "Root":
                case "":
                    nodes = GetRoot(CjOrGwy);
                    break;
                case "Group":
                    nodes = GetNodeList(groupid, CjOrGwy);
                    break;
                case "Node":
                    nodes = GetFirstLevelDW(groupid, nodeid);
                    break;
                case "DW":
                    nodes = GetSubDW(groupid, nodeid, DwDmCode);
                    break;

            }
            return nodes;
        }

        /// <summary>
        /// 获取干部数据的树的根节点
        /// </summary>
        /// <returns></returns>
        public IList GetRoot(string CjOrGwy)
        {
            string allowUnitRight = GBXXGL.Web.UserRight.GetUnitRight();
            string whereParams = CjOrGwy == "1" ? " gr.iscj=1 " : "gr.isgwy=1 ";
            IList nodes = new ArrayList();

            // One query returns each group that has a relation row carrying the iscj or isgwy flag
            // and joined to a Z_Nodetree entry. A left-joined count of flagged relation rows per
            // group becomes haschild 1 or 0. The subquery reuses whereParams with "gr." stripped,
            // because its table has no alias there.
            string strSql = "select distinct g.*,(case isnull(ct.subcount,0) when 0 then 0 else 1 end) as haschild from " +
                "Z_Node_ZENVEREX_Group g inner join Z_Node_ZENVEREX_Group_R gr on g.groupid=gr.groupid " +
                "and " + whereParams + "inner join z_nodetree n on n.nodeid=gr.nodeid " +
                "left join (select groupid,count(*) as subcount from Z_Node_ZENVEREX_Group_R where " + whereParams.Replace("gr.", "") + " group by groupid ) as ct on ct.groupid=g.groupid order by g.pindex ";

            DataTable dt = DataSource.ExecuteQuery(strSql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    NewOrgTree t = new NewOrgTree();
                    t.NodeType = "Group";
                    t.Group = dr["GroupID"].ToString();
                    t.GuiKou = "";
                    t.DmCpt = dr["GroupName"].ToString();
                    t.DmCpt = t.DmCpt.Replace("\r\n", "");
                    t.DmCod = dr["GroupID"].ToString();
                    t.DmParentLev = "";
                    t.InpAbr = dr["GroupDesc"].ToString();
                    t.InpFrq = dr["PIndex"].ToString();
                    t.titlevalue = t.DmCpt;
                    t.titlevalue = t.titlevalue.Replace("\r\n", "");
                    // haschild text "0" gives false; any other value gives true.
                    t.HasChildren = (dr["haschild"].ToString() == "0" ? false : true);

                    nodes.Add(t);
                }
            }

            return nodes;
        }


        public IList GetNodeList(string groupid, string CjOrGwy)
        {
            // The current user's own node id is excluded from the list by the n.nodeid<> condition
            // below.
            string nodeid = GBXXGL.Web.UserRight.GetNodeId();
            string whereParams = CjOrGwy == "1" ? " gr.iscj=1 " : "gr.isgwy=1 ";
            IList nodes = new ArrayList();
            // subcountSql counts, for each flagged relation node, the b01 units with BJXB0199 '1'
            // and pk 1 linked either to that node or to its child nodes in Z_NodeTree_GBHiber. The
            // union maps both cases onto the same parentid.
            string subcountSql = "select distinct nt.parentid,count(br.b00) as subcount from b01_node_r br " +
                                    "inner join b01 on b01.b00=br.b00 and b01.BJXB0199='1' " +
                                    "inner join ( " +
                                    "select gr.nodeid,gr.nodeid as parentid from z_node_zenverex_group_r gr where " + whereParams +
                                    "union select nh.nodeid,nh.parentnodeid from Z_NodeTree_GBHiber nh " +
                                    "inner join z_node_zenverex_group_r gr " +
                                    " on gr.nodeid=nh.parentnodeid where " + whereParams +
                                    ") nt on nt.nodeid=br.nodeid and br.pk=1 group by nt.parentid";
            // nodeshowname prefers the relation's NodeName over the node's Name. treejb02 is the
            // cvalue of the one constant named in the query, or '0' when the join finds none.
            // haschild is 1 only when nodeclass is not 1 and the unit count is positive, so
            // nodeclass 1 with 5 units still gives 0.
            string strSql = "select distinct n.*,isnull(gr.NodeName,n.[Name]) as nodeshowname,gr.nodeclass, " +
                "(case isnull(cjb02.nodeid,'00000000-0000-0000-0000-000000000000') when '00000000-0000-0000-0000-000000000000' then '0' else cjb02.cvalue end ) as treejb02," +
                "gr.porder, " +
                "(case when gr.nodeclass<>1 and isnull(ct.subcount,0)>0 then 1 else 0 end) as haschild " +
                "from Z_Nodetree n inner join Z_Node_ZENVEREX_Group_R gr on gr.nodeid=n.nodeid and " + whereParams + "" +
                "left join ( " +
                "	SELECT distinct z.nodeid,cr.CVALUE FROM S_NODE_CONSTANT_R cr      " +
                "	INNER JOIN S_NODE_CONSTANT c ON cr.NODECONSTANTID = c.ID   " +
                "	inner join z_nodetree z on z.nodeid=cr.nodeid   " +
                "	WHERE  (c.ID='88F4C1E8-1313-4B3E-B36E-817A1009D9BC') " +
                ") cjb02 on cjb02.nodeid=n.nodeid " +
                "left join (" + subcountSql + ") ct on ct.parentid= gr.nodeid " +
                "where gr.groupid='" + EscapeSqlValue(groupid) + "'" +
                " and n.nodeid<>'" + EscapeSqlValue(nodeid) + "' order by gr.porder";

            DataTable dt = DataSource.ExecuteQuery(strSql);

            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    NewOrgTree t = new NewOrgTree();
                    t.NodeType = "Node";
                    t.GuiKou = "";
                    t.Group = groupid;
                    t.TreeJb02Type = dr["treejb02"].ToString();
                    t.Node = dr["NodeID"].ToString();
                    t.DmCpt = dr["nodeshowname"].ToString();
                    t.DmCpt = t.DmCpt.Replace("\r\n", "");
                    t.DmCod = dr["NodeID"].ToString();
                    t.DmParentLev = "";
                    t.InpAbr = dr["FullName"].ToString();
                    t.InpFrq = "0";
                    t.titlevalue = t.DmCpt;
                    t.titlevalue = t.titlevalue.Replace("\r\n", "");
                    t.NodeClass = dr["nodeclass"].ToString();
                    t.HasChildren = (dr["haschild"].ToString() == "0" ? false : true);
                    nodes.Add(t);
                }
            }
            return nodes;
        }

        public IList GetFirstLevelDW(string groupid, string nodeid)
        {
            // unitsql selects the distinct unit codes b00 (pk 1, BJXB0199 '1') linked to nodeid or
            // to any node whose parentnodeid is nodeid. It is embedded several times below.
            string unitsql = "select distinct br.b00 from b01_node_r br " +
                              "inner join b01 on b01.b00=br.b00 and b01.BJXB0199='1' " +
                              "inner join Z_NodeTree_GBHiber nh on nh.nodeid = br.nodeid " +
                              "where (nh.parentnodeid='" + EscapeSqlValue(nodeid) + "' " +
								" or nh.nodeid='"+EscapeSqlValue(nodeid)+"') and br.pk=1 ";
            // firlostrsql finds the top of the visible hierarchy: units in unitsql at dmparentlev
            // 0, plus deeper units whose parent code is not in unitsql. Example: if unit B's
            // parent A is not linked to the node, B shows at the first level; if A is linked, only
            // A does.
            string firlostrsql = "select dmcod from zb02_hiber inner join ( " + unitsql + ") tu on tu.b00=zb02_hiber.dmcod " +
                                 "where zb02_hiber.dmparentlev=0 " +
                                 " union select dmcod from zb02_hiber inner join ( " + unitsql + ") tu2 on tu2.b00=zb02_hiber.dmcod " +
                                 "where zb02_hiber.dmparentlev>0 and zb02_hiber.dmparentcod not in (" + unitsql + ") ";


            // subcountsql counts, for each unit in unitsql, its zb02_hiber children that are also
            // in unitsql, so haschild ignores sub-units that are not linked to the node.
            string subcountsql = "select z.dmcod,count(hz.dmcod) as subdwcount from zb02 z " +
                 "inner join (" + unitsql + ") fzt on fzt.b00=z.dmcod " +
                 "inner join zb02_hiber hz on hz.dmparentcod=z.dmcod " +
                 "inner join (" + unitsql + ") hzt on hzt.b00=hz.dmcod group by z.dmcod ";


            string strSql = "select distinct B01.B00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,b01.bjxb0114 as guikou," +
                "zb02.dmlevcod,zb02.InpAbr,zb02.inpfrq, " +
                "(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild " +
                " FROM B01 inner join (" + unitsql + ") ut on ut.b00=b01.b00 inner join zb02 on zb02.dmcod=b01.b00 " +
                " inner join zb02_hiber zh on zh.dmcod=b01.b00 inner join (" + firlostrsql + ") fz on fz.dmcod=zh.dmcod " +
                " left join (" + subcountsql + ") ct on ct.dmcod=b01.b00 order by zb02.inpfrq;";

            IList nodes = new ArrayList();
            DataTable dtDW = DataSource.ExecuteQuery(strSql);
            if (dtDW.Rows.Count > 0)
            {
                foreach (DataRow dr in dtDW.Rows)
                {
                    NewOrgTree t = new NewOrgTree();
                    t.NodeType = "DW";
                    // Group and Node carry the arguments forward, matching what GetSubNode's DW
                    // case passes together with a unit code.
                    t.Group = groupid;
                    t.Node = nodeid;
                    t.GuiKou = "";
                    t.DmCpt = dr["dmcpt"].ToString();
                    t.DmCpt = t.DmCpt.Replace("\r\n", "");
                    t.DmCod = dr["dmcod"].ToString();
                    t.DmParentLev = dr["dmlevcod"].ToString();
                    t.InpAbr = dr["InpAbr"].ToString();
                    t.InpFrq = dr["inpFrq"].ToString();
                    // The title is zb02.dmcpt, while the caption DmCpt is the shorter dmAbr1.
                    t.titlevalue = dr["titlevalue"].ToString();
                    t.titlevalue = t.titlevalue.Replace("\r\n", "");
                    t.HasChildren = (dr["haschild"].ToString() == "0" ? false : true);
                    nodes.Add(t);
                }
            }
            return nodes;
        }


        public IList GetSubDW(string groupid, string nodeid, string DwDmCode)
        {
            string unitsql = "select distinct br.b00 from b01_node_r br " +
                              "inner join b01 on b01.b00=br.b00 and b01.BJXB0199='1' " +
                              "inner join Z_NodeTree_GBHiber nh on nh.nodeid = br.nodeid " +
                              "where (nh.parentnodeid='" + EscapeSqlValue(nodeid) + "' or nh.nodeid='" + EscapeSqlValue(nodeid) + "') and br.pk=1 ";
            // subcountsql counts, for each child of DwDmCode that is in unitsql, its own children
            // that are also in unitsql.
            string subcountsql = "select hz.dmcod,count(chz.dmcod) as subdwcount from zb02_hiber hz " +
                                 "inner join (" + unitsql + ") hzt on hzt.b00=hz.dmcod " +
                                 "inner join zb02_hiber chz on chz.dmparentcod = hz.dmcod " +
                                 "inner join (" + unitsql + ") chzt on chzt.b00=chz.dmcod " +
                                 "where hz.dmparentcod='" + EscapeSqlValue(DwDmCode) + "' group by hz.dmcod ";


            // Lists only the direct zb02_hiber children of DwDmCode that are linked to the node; a
            // code with no such children yields an empty list.
            string strSql = "select distinct B01.B00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,b01.bjxb0114 as guikou," +
                "zb02.dmlevcod,zb02.InpAbr,zb02.inpfrq," +
                "(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild " +
                " FROM B01 inner join (" + unitsql + ") ut on ut.b00=b01.b00 " +
                "inner join zb02 on zb02.dmcod=b01.b00 " +
                "inner join zb02_hiber zh on zh.dmcod = zb02.dmcod " +
                "left join (" + subcountsql + ") ct on ct.dmcod=b01.b00 where zh.dmparentcod='" + EscapeSqlValue(DwDmCode) + "' order by zb02.inpfrq;";
            IList nodes = new ArrayList();
            DataTable dtDW = DataSource.ExecuteQuery(strSql);
            if (dtDW.Rows.Count > 0)
            {
                foreach (DataRow dr in dtDW.Rows)
                {
                    NewOrgTree t = new NewOrgTree();
                    t.NodeType = "DW";
                    t.Group = groupid;
                    t.Node = nodeid;
                    t.GuiKou = "";
                    t.DmCpt = dr["dmcpt"].ToString();
                    t.DmCpt = t.DmCpt.Replace("\r\n", "");
                    t.DmCod = dr["dmcod"].ToString();
                    t.DmParentLev = dr["dmlevcod"].ToString();
                    t.InpAbr = dr["InpAbr"].ToString();
                    t.InpFrq = dr["inpFrq"].ToString();
                    t.titlevalue = dr["titlevalue"].ToString();
                    t.titlevalue = t.titlevalue.Replace("\r\n", "");
                    t.HasChildren = (dr["haschild"].ToString() == "0" ? false : true);
                    nodes.Add(t);
                }
            }
            return nodes;
        }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a quoted SQL literal, so a'b becomes
        /// a''b. Null stays null, and string concatenation then treats it as empty text.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
