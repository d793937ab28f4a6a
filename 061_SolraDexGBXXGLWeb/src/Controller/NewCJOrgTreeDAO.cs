/*
 * Builds one level of an organisation tree at a time, as an ArrayList of NewOrgTree objects, each
 * with a node type, ids, display text and a HasChildren flag. There are two parallel sets of
 * methods. GetSubNode2gwy and its helpers walk the parent/child rows of jb_zb02. GetSubNode and
 * its helpers walk groups, node-tree entries and budget units. Each dispatcher picks a helper by
 * matching a node type string against the same values the helpers write into NodeType ("Group",
 * "GK", "Node", "DW"). Each string value placed inside a quoted SQL literal passes through
 * EscapeSql first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
namespace SolraDex.GBXXGL.Web.Controller
{
    public class NewCJOrgTreeDAO
    {

        #region 2021-04-11统一支出目录

        /// <summary>
        /// 
        /// </summary>
        /// <param name="nodetype"></param>
        /// <param name="groupid"></param>
        /// <param name="nodeid"></param>
        /// <param name="DwDmCode"></param>
        /// <returns>返回部门对象集合</returns>
        public System.Collections.IList GetSubNode2gwy(string nodetype, string groupid, string nodeid, string DwDmCode)
        {
            // Dispatches on nodetype: "Root" or "" lists the top level, "GK" and "Group" list the
            // children of groupid, and "Node" and "DW" list the children of nodeid. Any other
            // value returns the empty list created here.
            System.Collections.IList list = new System.Collections.ArrayList();

            string sysid = UserRight.GetSysID();
            // CjOrGwy is "1" only when the system id equals "1040", and "0" for every other id,
            // including null; GetRoot2gwy uses it to choose the node type of top-level entries.
            string CjOrGwy = (sysid == "1040" ? "1" : "0");
            // A non-empty nodeid replaces groupid, so "GK" and "Group" list the children of
            // nodeid. For example, nodetype "Group", groupid "g1", nodeid "n5" expands n5, while
            // nodeid "" expands g1. A null nodeid also differs from "" and sets groupid to null,
            // which EscapeSql turns into an empty key.
            if (nodeid != "")
            {
                groupid = nodeid;
            }
            switch (nodetype)
            {
                case "Root":
                case "":
                    list = GetRoot2gwy(CjOrGwy);
                    break;
                case "GK":
                    list = GetNodeList2gwy(groupid,CjOrGwy);
                    break;
                case "Group":
                    list = GetNodeList2gwy(groupid,CjOrGwy);
                    break;
                case "Node":
                    // "Node" and "DW" always key the child query on nodeid, whatever groupid
                    // holds.
                    list = GetNodeList2gwy(nodeid, nodeid);
                    break;
                case "DW":
                    list = GetNodeList2gwy(nodeid, nodeid);
                    break;
                default:
                    break;
            }
            return list;
        }

        /// <summary>
        /// 展开根节点
        /// </summary>
        /// <returns></returns>
        public System.Collections.IList GetRoot2gwy(string CjOrGwy)
        {

            string grightsql = UserRight.GetUnitRight();
            string gr_where_sql = (CjOrGwy == "1" ? " gr.iscj=1 " : "gr.isgwy=1 ");//根据产寄还是工会取类型结果集

            // Lists the top-level jb_zb02 rows, meaning those whose parentb00 equals the fixed key
            // in the query, in porder order, one NewOrgTree each.
            IList GroupList = new System.Collections.ArrayList();

            string sqlgroup = "SELECT  jb_zb02_b00,dmcod,parentb00,dmcpt,departmenttype,porder FROM jb_zb02 where parentb00='00000000-0000-0000-0000-000000000000' ORDER BY porder";

            DataTable sqlgrouptable = DataSource.ExecuteQuery(sqlgroup);
            if (sqlgrouptable.Rows.Count > 0)
            {
                foreach (DataRow dr in sqlgrouptable.Rows)
                {
                    NewOrgTree nt = new NewOrgTree();
                    // "0" yields GK nodes and any other value yields Group nodes; GetSubNode2gwy
                    // sends both types to GetNodeList2gwy, so the children found are the same
                    // either way.
                    if (CjOrGwy == "0")//工会
                    {
                        nt.NodeType = "GK";
                    }
                    else//产寄
                    {
                        nt.NodeType = "Group";
                    }
                    // The row id fills both Group and DmCod, and porder is kept as text in InpFrq.
                    nt.Group = string.Concat(dr["jb_zb02_b00"]);
                    nt.GuiKou = "";
                    nt.DmCpt = string.Concat(dr["dmcpt"]);
                    // Only CR-LF pairs are removed, so a lone line feed or carriage return stays
                    // in the caption; titlevalue repeats the cleaned caption.
                    nt.DmCpt = nt.DmCpt.Replace("\r\n", "");
                    nt.DmCod = string.Concat(dr["jb_zb02_b00"]);
                    nt.DmParentLev = "";
                    nt.InpAbr = string.Concat(dr["dmcpt"]);
                    nt.InpFrq = string.Concat(dr["porder"]);
                    nt.titlevalue = nt.DmCpt;
                    nt.titlevalue = nt.titlevalue.Replace("\r\n", "");

                    // HasChildren costs one extra query per row: any jb_zb02 row whose parentb00
                    // is this id makes it true, so five top-level rows mean six queries in total.
                    string sql = "SELECT  * FROM  dbo.jb_zb02 WHERE parentb00 =" + '\'' + EscapeSql(string.Concat(dr["jb_zb02_b00"])) + '\'' + "";
                    DataTable datatablee = DataSource.ExecuteQuery(sql);
                    if (datatablee.Rows.Count > 0)
                    {
                        nt.HasChildren = true;
                    }
                    else
                    {
                        nt.HasChildren = false;
                    }
                    GroupList.Add(nt);
                }
            }

            return GroupList;
        }

        /// <summary>
        /// 展开部门节点
        /// </summary>
        /// <param name="groupid"></param>
        /// <returns></returns>
        public System.Collections.IList GetNodeList2gwy(string groupid, string CjOrGwy)
        {
            // Lists the direct children of a jb_zb02 id as tree nodes, ordered by porder; this is
            // the expansion step for every non-root node type in GetSubNode2gwy.
            IList NodeList = new System.Collections.ArrayList();

            string sqlnode = "SELECT   jb_zb02_b00,dmcod,parentb00,dmcpt,departmenttype,porder FROM jb_zb02 WHERE parentb00='" + EscapeSql(groupid) + "'  ORDER BY porder ";

            DataTable sqlnodeTable = DataSource.ExecuteQuery(sqlnode);
            if (sqlnodeTable.Rows.Count > 0)
            {
                foreach (DataRow dr in sqlnodeTable.Rows)
                { 
                    NewOrgTree nt = new NewOrgTree();
                    #region 统一支出目录新建表中departmenttype=0是部门组，1，2为部门   判断部门还是部门组树对象
                    // After Trim, departmenttype "0" gives Group and "1" or "2" gives DW. Any
                    // other value, including an empty or null column, leaves NodeType at the empty
                    // default of NewOrgTree.
                    if (dr["departmenttype"].ToString().Trim() == "0")
                    {
                        nt.NodeType = "Group";
                    }

                   
                    {
                        if (dr["departmenttype"].ToString().Trim() == "1" || dr["departmenttype"].ToString().Trim() == "2")
                        {
                            nt.NodeType = "DW";
                        }
                    }
                    #endregion

                    nt.GuiKou = "";
                    // Group holds the parent id that was expanded, while Node and DmCod hold the
                    // row's own id.
                    nt.Group = groupid;

                    nt.Node = string.Concat(dr["jb_zb02_b00"]);
                    nt.DmCpt = string.Concat(dr["dmcpt"]);
                    nt.DmCpt = nt.DmCpt.Replace("\r\n", "");
                    nt.DmCod = string.Concat(dr["jb_zb02_b00"]);
                    nt.DmParentLev = "";
                    nt.InpAbr = string.Concat(dr["dmcpt"]);
                    // InpFrq is fixed at "0" here; the list order still follows porder from the
                    // query.
                    nt.InpFrq = "0";
                    nt.titlevalue = nt.DmCpt;
                    nt.titlevalue = nt.titlevalue.Replace("\r\n", "");


                    // Same per-row child probe as GetRoot2gwy, so n child rows cost n+1 queries.
                    string sql = "SELECT  * FROM jb_zb02 WHERE parentb00='" + EscapeSql(string.Concat(dr["jb_zb02_b00"])) + "'";
                    DataTable datatablee = DataSource.ExecuteQuery(sql);


                    if (datatablee.Rows.Count > 0)
                    {
                        nt.HasChildren = true;
                    }
                    else
                    {
                        nt.HasChildren = false;
                    }


                    NodeList.Add(nt);
                }
            }
            return NodeList;

        }
       #endregion


        #region 原来代码：机关常用目录
        /// <summary>
        /// 
        /// </summary>
        /// <param name="nodetype"></param>
        /// <param name="groupid"></param>
        /// <param name="nodeid"></param>
        /// <param name="DwDmCode"></param>
        /// <returns>返回部门对象集合</returns>
        public System.Collections.IList GetSubNode(string nodetype, string groupid, string nodeid, string DwDmCode)
        {
            // Unlike GetSubNode2gwy, this dispatcher keeps groupid and nodeid apart: "Group" lists
            // the nodes of a group, "Node" lists first-level units under nodeid, and "DW" lists
            // units under DwDmCode. Unmatched types return an empty list.
            System.Collections.IList list = new System.Collections.ArrayList();

            string sysid = UserRight.GetSysID();            
            string CjOrGwy = (sysid == "1040" ? "1" : "0");
            switch (nodetype)
            {
                case "Root":
                case "":
                    list = GetRoot(CjOrGwy);
                    break;
                case "Group":
                    list = GetNodeList(groupid, CjOrGwy);
                    break;
                case "Node":
                    list = GetFirstLevelDW(groupid, nodeid);
                    break;
                case "DW":
                    list = GetSubDW(groupid, nodeid, DwDmCode);
                    break;
                default:
                    break;
            }
            return list;
        }

        /// <summary>
        /// 展开根节点
        /// </summary>
        /// <returns></returns>
        public System.Collections.IList GetRoot(string CjOrGwy)
        {
            
            string grightsql = UserRight.GetUnitRight();
            // Picks the flag column on the relation alias gr, e.g. " gr.iscj=1 " when CjOrGwy is
            // "1"; the trailing space keeps the next concatenated "inner join" apart.
            string gr_where_sql = (CjOrGwy=="1" ? " gr.iscj=1 " : "gr.isgwy=1 ");//根据产寄还是工会取类型结果集

            IList GroupList = new System.Collections.ArrayList();

            // Each group appears once (distinct) when it has a flagged relation row whose node
            // exists in z_nodetree. ct counts flagged relation rows per group for haschild.
            // Replace strips the alias because that subquery reads the table unaliased, turning "
            // gr.iscj=1 " into " iscj=1 ".
            string sqlgroup = "select distinct g.*,(case isnull(ct.subcount,0) when 0 then 0 else 1 end) as haschild from Z_Node_ZENVEREX_Group g inner join Z_Node_ZENVEREX_Group_R gr on g.groupid=gr.groupid and " + gr_where_sql + "inner join z_nodetree n on n.nodeid=gr.nodeid left join (select groupid,count(*) as subcount from Z_Node_ZENVEREX_Group_R where " + gr_where_sql.Replace("gr.", "") + " group by groupid ) as ct on ct.groupid=g.groupid order by g.pindex ";

            DataTable sqlgrouptable = DataSource.ExecuteQuery(sqlgroup);
            if (sqlgrouptable.Rows.Count > 0)
            {
                foreach (DataRow dr in sqlgrouptable.Rows)
                {
                    NewOrgTree nt = new NewOrgTree();
                    nt.NodeType = "Group";
                    nt.Group = string.Concat(dr["GroupID"]);
                    nt.GuiKou = "";
                    nt.DmCpt = string.Concat(dr["GroupName"]);
                    nt.DmCpt = nt.DmCpt.Replace("\r\n", "");
                    nt.DmCod = string.Concat(dr["GroupID"]);
                    nt.DmParentLev = "";
                    nt.InpAbr = string.Concat(dr["GroupDesc"]);
                    nt.InpFrq = string.Concat(dr["PIndex"]);
                    nt.titlevalue = nt.DmCpt;
                    nt.titlevalue = nt.titlevalue.Replace("\r\n", "");
                    // Any haschild text other than "0" counts as true.
                    nt.HasChildren = (string.Concat(dr["haschild"]) == "0" ? false : true);
                    GroupList.Add(nt);
                }
            }

            return GroupList;
        }

        /// <summary>
        /// 展开部门节点
        /// </summary>
        /// <param name="groupid"></param>
        /// <returns></returns>
        public System.Collections.IList GetNodeList(string groupid, string CjOrGwy)
        {
            // The user's own node id is left out of the list by the final where clause.
            string nodeid = UserRight.GetNodeId();
            string gr_where_sql = (CjOrGwy == "1" ? " gr.iscj=1 " : "gr.isgwy=1 ");//根据产寄还是工会取类型结果集

            IList NodeList = new System.Collections.ArrayList();

            // For each flagged node, counts the units with BJXB0199='1' and pk=1 that are linked
            // either to the node itself or to a node whose parent in Z_NodeTree_GBHiber is that
            // node. Counts are grouped under the flagged node id.
            string childnode = "select distinct nt.parentid,count(br.b00) as subcount from b01_node_r br inner join b01 on b01.b00=br.b00 and b01.BJXB0199='1' inner join ( " +
                                 "select gr.nodeid,gr.nodeid as parentid from z_node_zenverex_group_r gr where "+ gr_where_sql +
                                 "union select nh.nodeid,nh.parentnodeid from Z_NodeTree_GBHiber nh inner join z_node_zenverex_group_r gr " +
                                 " on gr.nodeid=nh.parentnodeid where " + gr_where_sql +
                                 ") nt on nt.nodeid=br.nodeid and br.pk=1 group by nt.parentid";

            // nodeshowname prefers the relation's NodeName over the node's Name. treejb02 is the
            // cvalue of one node constant, or '0' when the node has no row for that constant.
            // haschild is 1 only when nodeclass is not 1 and the unit count above is positive.
            string sqlnode = "select distinct n.*,isnull(gr.NodeName,n.[Name]) as nodeshowname,"+
                "gr.nodeclass, (case isnull(cjb02.nodeid,'00000000-0000-0000-0000-000000000000')"+
                " when '00000000-0000-0000-0000-000000000000' then '0' else cjb02.cvalue end ) as treejb02,"+
                "gr.porder, (case when gr.nodeclass<>1 and isnull(ct.subcount,0)>0 then 1 else 0 end) as haschild from Z_Nodetree n inner join Z_Node_ZENVEREX_Group_R gr on gr.nodeid=n.nodeid and "+
                gr_where_sql +
                "left join ( SELECT distinct z.nodeid,cr.CVALUE FROM S_NODE_CONSTANT_R cr INNER JOIN S_NODE_CONSTANT"+
                " c ON cr.NODECONSTANTID = c.ID inner join z_nodetree z on z.nodeid=cr.nodeid WHERE"+
                "  (c.ID='88F4C1E8-1313-4B3E-B36E-817A1009D9BC') ) cjb02 on cjb02.nodeid=n.nodeid"+
                " left join ("+ childnode +") ct on ct.parentid= gr.nodeid where gr.groupid='" + EscapeSql(groupid) + "' and n.nodeid<>'" + EscapeSql(nodeid) + "'" +
                " order by gr.porder";

            DataTable sqlnodeTable = DataSource.ExecuteQuery(sqlnode);
            if (sqlnodeTable.Rows.Count > 0)
            {
                foreach (DataRow dr in sqlnodeTable.Rows)
                {
                    NewOrgTree nt = new NewOrgTree();
                    nt.NodeType = "Node";
                    nt.GuiKou = "";
                    nt.Group = groupid;  
                                     
                    // TreeJb02Type carries treejb02 and NodeClass below carries nodeclass, both as
                    // text.
                    nt.TreeJb02Type = string.Concat(dr["treejb02"]);
                    nt.Node = string.Concat(dr["NodeID"]);
                    nt.DmCpt = string.Concat(dr["nodeshowname"]);
                    nt.DmCpt = nt.DmCpt.Replace("\r\n", "");
                    nt.DmCod = string.Concat(dr["NodeID"]);
                    nt.DmParentLev = "";
                    nt.InpAbr = string.Concat(dr["FullName"]);
                    nt.InpFrq = "0";
                    nt.titlevalue = nt.DmCpt;
                    nt.titlevalue = nt.titlevalue.Replace("\r\n", "");
                    nt.NodeClass = string.Concat(dr["nodeclass"]);
                    nt.HasChildren = (string.Concat(dr["haschild"]) == "0" ? false : true);
                    NodeList.Add(nt);
                }
            }
            return NodeList;

        }
        

        /// <summary>
        /// 查询一级预算单位
        /// </summary>
        /// <param name="nodeid"></param>
        /// <returns></returns>
        public System.Collections.IList GetFirstLevelDW(string groupid,string nodeid)
        {
            // nodebu is the set of unit codes (BJXB0199='1', pk=1) attached to nodeid or to its
            // direct children in Z_NodeTree_GBHiber; the same text is embedded several times
            // below.
            string nodebu = "select distinct br.b00 from b01_node_r br inner join b01 on b01.b00=br.b00 and b01.BJXB0199='1' inner join Z_NodeTree_GBHiber nh on nh.nodeid = br.nodeid where (nh.parentnodeid='" + EscapeSql(nodeid) + "'  or nh.nodeid='" + EscapeSql(nodeid) + "') and br.pk=1 ";

            // A unit counts as first level if its dmparentlev is 0, or if it has a parent
            // (dmparentlev > 0) whose dmparentcod lies outside nodebu. For example, unit B under
            // parent C, where C is not attached to this node, is shown at the top beside any
            // level-0 unit A.
            string dmlevsql = "select dmcod from zb02_hiber inner join ( "+ nodebu +") tu on tu.b00=zb02_hiber.dmcod where zb02_hiber.dmparentlev=0  union select dmcod from zb02_hiber inner join ( "+ nodebu +") tu2 on tu2.b00=zb02_hiber.dmcod where zb02_hiber.dmparentlev>0 and zb02_hiber.dmparentcod not in ("+ nodebu +") ";

            // For each unit in nodebu, counts its zb02_hiber children that are also in nodebu;
            // only such children make haschild 1.
            string childsql = "select z.dmcod,count(hz.dmcod) as subdwcount from zb02 z inner join (" + nodebu + ") fzt on fzt.b00=z.dmcod inner join zb02_hiber hz on hz.dmparentcod=z.dmcod inner join (" + nodebu + ") hzt on hzt.b00=hz.dmcod group by z.dmcod ";

            // dmcpt comes from zb02.dmAbr1 and titlevalue from zb02.dmcpt, so the caption and the
            // title text can differ; rows are ordered by inpfrq.
            string sql = "select distinct B01.B00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,b01.bjxb0114 as guikou,zb02.dmlevcod,zb02.InpAbr,zb02.inpfrq,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild  FROM B01 inner join ("+ nodebu +") ut on ut.b00=b01.b00 inner join zb02 on zb02.dmcod=b01.b00 inner join zb02_hiber zh on zh.dmcod=b01.b00 inner join ("+ dmlevsql +") fz on fz.dmcod=zh.dmcod  left join ("+ childsql +") ct on ct.dmcod=b01.b00 order by zb02.inpfrq;";

            System.Collections.IList dwlist = new System.Collections.ArrayList();
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    NewOrgTree no = new NewOrgTree();
                    no.NodeType = "DW";
                    // Group and Node copy the inputs onto every unit node, and DmParentLev takes
                    // dmlevcod.
                    no.Group = groupid;
                    no.Node = nodeid;
                    no.GuiKou = "";
                    no.DmCpt = string.Concat(dr["dmcpt"]);
                    no.DmCpt = no.DmCpt.Replace("\r\n", "");
                    no.DmCod = string.Concat(dr["dmcod"]);
                    no.DmParentLev = string.Concat(dr["dmlevcod"]);
                    no.InpAbr = string.Concat(dr["InpAbr"]);
                    no.InpFrq = string.Concat(dr["inpFrq"]);
                    no.titlevalue = string.Concat(dr["titlevalue"]);
                    no.titlevalue = no.titlevalue.Replace("\r\n", "");
                    no.HasChildren = (string.Concat(dr["haschild"]) == "0" ? false : true);
                    dwlist.Add(no);
                }
            }
            return dwlist;
        }

        /// <summary>
        /// 查询预算单位下一级预算单位 
        /// </summary>
        /// <param name="nodeid"></param>
        /// <param name="DwDmCode"></param>
        /// <returns></returns>
        public System.Collections.IList GetSubDW(string groupid, string nodeid, string DwDmCode)
        {
            // Same unit set as GetFirstLevelDW: units attached to nodeid or to its direct
            // children.
            string nodebu = "select distinct br.b00 from b01_node_r br inner join b01 on b01.b00=br.b00 and b01.BJXB0199='1' inner join Z_NodeTree_GBHiber nh on nh.nodeid = br.nodeid where (nh.parentnodeid='" + EscapeSql(nodeid) + "'  or nh.nodeid='" + EscapeSql(nodeid) + "') and br.pk=1 ";
            // For each direct child of DwDmCode in the set, counts that child's own children that
            // are also in the set; a child with none gets haschild 0.
            string childsql = "select hz.dmcod,count(chz.dmcod) as subdwcount from zb02_hiber hz inner join (" + nodebu + ") hzt on hzt.b00=hz.dmcod inner join zb02_hiber chz on chz.dmparentcod = hz.dmcod inner join (" + nodebu + ") chzt on chzt.b00=chz.dmcod where hz.dmparentcod='" + EscapeSql(DwDmCode) + "' group by hz.dmcod ";
            // Lists the units in the set whose zb02_hiber parent is DwDmCode, ordered by inpfrq,
            // with the same caption and title columns as GetFirstLevelDW.
            string sql = "select distinct B01.B00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,b01.bjxb0114 as guikou,zb02.dmlevcod,zb02.InpAbr,zb02.inpfrq,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild  FROM B01 inner join ("+ nodebu +") ut on ut.b00=b01.b00 inner join zb02 on zb02.dmcod=b01.b00 inner join zb02_hiber zh on zh.dmcod = zb02.dmcod left join ("+ childsql +") ct on ct.dmcod=b01.b00 where zh.dmparentcod='" + EscapeSql(DwDmCode) + "' order by zb02.inpfrq;";

            System.Collections.IList dwlist = new System.Collections.ArrayList();
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    NewOrgTree no = new NewOrgTree();
                    no.NodeType = "DW";
                    no.Group = groupid;
                    no.Node = nodeid;
                    no.GuiKou = "";
                    no.DmCpt = string.Concat(dr["dmcpt"]);
                    no.DmCpt = no.DmCpt.Replace("\r\n", "");
                    no.DmCod = string.Concat(dr["dmcod"]);
                    no.DmParentLev = string.Concat(dr["dmlevcod"]);
                    no.InpAbr = string.Concat(dr["InpAbr"]);
                    no.InpFrq = string.Concat(dr["inpFrq"]);
                    no.titlevalue = string.Concat(dr["titlevalue"]);
                    no.titlevalue = no.titlevalue.Replace("\r\n", "");
                    no.HasChildren = (string.Concat(dr["haschild"]) == "0" ? false : true);
                    dwlist.Add(no);
                }
            }
            return dwlist;
        }
        #endregion

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSql(string value)
        {
            // A null value becomes "", and each single quote is doubled (a'b becomes a''b), so the
            // value can sit inside a quoted SQL literal.
            return (value ?? "").Replace("'", "''");
        }
    }
}
