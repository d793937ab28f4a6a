/*
 * Builds one level at a time of an organisation tree as an ArrayList of NewOrgTreeGWYSC items,
 * chosen by the node type the caller sends back. There are two separate paths. GetSubNode2gwy
 * walks the single self-referencing jb_zb02 table. GetSubNode steps from root to group, group to
 * node, node to first-level unit and unit to sub-units across the group, node-tree and b01/zb02
 * unit tables. Both read the system id first to pick the iscj or isgwy membership flag before
 * dispatching. Every query is built as a string and run through DataSource.ExecuteQuery, and each
 * returned item carries the ids that the next level's branch takes as parameters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolraDex.Query.Data;
using System.Data;

namespace SolraDex.Query.Web.Controller
{
    public class NewCJOrgTreeGWYSCDAO
    {
        /// <summary>
        /// Doubles every single quote so a value can sit inside a single-quoted SQL literal, and
        /// turns null into an empty string; for example O'Neil becomes O''Neil.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return (value ?? "").Replace("'", "''");
        }

        /// <summary>
        /// 帮助调查获取节点
        /// </summary>
        /// <param name="nodetype"></param>
        /// <param name="groupid"></param>
        /// <param name="nodeid"></param>
        /// <param name="DwDmCode"></param>
        /// <returns></returns>
        public IList GetSubNode2gwy(string nodetype, string groupid, string nodeid, string DwDmCode)
        {
            IList list = new System.Collections.ArrayList();

            // The system id decides the flag passed on: "1040" yields "1", which the query methods
            // turn into the iscj condition, and any other id, including an empty one, yields "0"
            // for isgwy.
            string sysid = SolraDex.GBXXGL.Web.UserRightGWYSC.GetSysID();
            string cjOrgwy = sysid == "1040" ? "1" : "0";
            // A non-empty nodeid replaces groupid, so for nodetype "Group" with groupid "A" and
            // nodeid "B" the children of "B" are loaded.
            if (nodeid != "")
            {
                groupid = nodeid;
            }
            // An empty nodetype is treated as Root; an unrecognised one matches no case and
            // returns the empty list created above.
            switch (nodetype)
            {
                case "Root":
                case "":
                    list = GetRoot2gwy(cjOrgwy);
                    break;
                case "Group":
                    list = GetNodeList2gwy(groupid, cjOrgwy);
                    break;
                case "Node":
                    // Node and DW both run the same child query with nodeid as the parent, so on
                    // this path every level below the root is read the same way.
                    list = GetNodeList2gwy(nodeid, nodeid);
                    break;
                case "DW":
                    list = GetNodeList2gwy(nodeid, nodeid);
                    break;
            }
            return list;
        }
        /// <summary>
        /// 获取根节点
        /// </summary>
        /// <param name="CjOrGwy"></param>
        /// <returns></returns>
        public IList GetRoot2gwy(string CjOrGwy)
        {
            string NodeID = SolraDex.GBXXGL.Web.UserRightGWYSC.GetUnitRight();
            string CjOrGwyright = CjOrGwy == "1" ? " gr.iscj=1 " : "gr.isgwy=1 ";
            IList nodelist = new System.Collections.ArrayList();

            // Top rows are those whose parentb00 equals the fixed GUID literal, ordered by porder;
            // each becomes a Group item whose Group and DmCod hold its jb_zb02_b00, the value
            // GetSubNode2gwy later receives to expand it.
            string sql = "SELECT  jb_zb02_b00,dmcod,parentb00,dmcpt,departmenttype,porder FROM jb_zb02 where parentb00='00000000-0000-0000-0000-000000000000' ORDER BY porder";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {

                foreach (DataRow dr in dt.Rows)
                {
                    NewOrgTreeGWYSC nodeinfo = new NewOrgTreeGWYSC();
                    nodeinfo.NodeType = "Group";
                    nodeinfo.Group = dr["jb_zb02_b00"] + "";
                    nodeinfo.GuiKou = "";
                    nodeinfo.DmCpt = dr["dmcpt"] + "";
                    // Only CR LF pairs are removed from the caption; a lone CR or LF stays.
                    // titlevalue repeats the cleaned caption.
                    nodeinfo.DmCpt = nodeinfo.DmCpt.Replace("\r\n", "");
                    nodeinfo.DmCod = dr["jb_zb02_b00"] + "";
                    nodeinfo.DmParentLev = "";
                    nodeinfo.InpAbr = dr["dmcpt"] + "";
                    nodeinfo.InpFrq = dr["porder"] + "";
                    nodeinfo.titlevalue = nodeinfo.DmCpt;
                    nodeinfo.titlevalue = nodeinfo.titlevalue.Replace("\r\n", "");

                    // One extra query per row checks whether any jb_zb02 row names this row as its
                    // parent, so n rows cost n+1 queries in total.
                    string sql2 = "SELECT  * FROM  dbo.jb_zb02 WHERE parentb00 ='" + dr["jb_zb02_b00"] + "'";
                    DataTable dt2 = DataSource.ExecuteQuery(sql2);
                    if (dt2.Rows.Count > 0)
                    {
                        nodeinfo.HasChildren = true;
                    }
                    else
                    {
                        nodeinfo.HasChildren = false;
                    }
                    nodelist.Add(nodeinfo);

                }
            }
            return nodelist;
        }
        /// <summary>
        /// 获取下级节点
        /// </summary>
        /// <param name="groupid"></param>
        /// <param name="CjOrGwy"></param>
        /// <returns></returns>
        public IList GetNodeList2gwy(string groupid, string CjOrGwy)
        {
            IList nodelist = new System.Collections.ArrayList();
            // Direct children of groupid are read in porder order; groupid passes through
            // EscapeSql before it enters the literal.
            string sql = "SELECT   jb_zb02_b00,dmcod,parentb00,dmcpt,departmenttype,porder FROM jb_zb02 WHERE parentb00='" + EscapeSql(groupid) + "'  ORDER BY porder ";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    NewOrgTreeGWYSC nodeinfo = new NewOrgTreeGWYSC();
                    // After trimming, departmenttype "0" gives a Group item and "1" or "2" gives a
                    // DW item; any other value leaves NodeType at the class default, an empty
                    // string.
                    if (dr["departmenttype"].ToString().Trim() == "0")
                    {
                        nodeinfo.NodeType = "Group";
                    }
                    if (dr["departmenttype"].ToString().Trim() == "1" || dr["departmenttype"].ToString().Trim() == "2")
                    {
                        nodeinfo.NodeType = "DW";
                    }
                    nodeinfo.GuiKou = "";
                    // Group records the parent that was queried, while Node and DmCod both hold
                    // the child's own id.
                    nodeinfo.Group = groupid;
                    nodeinfo.Node = dr["jb_zb02_b00"] + "";
                    nodeinfo.DmCpt = dr["dmcpt"] + "";
                    nodeinfo.DmCpt = nodeinfo.DmCpt.Replace("\r\n", "");
                    nodeinfo.DmCod = dr["jb_zb02_b00"] + "";
                    nodeinfo.DmParentLev = "";
                    nodeinfo.InpAbr = dr["dmcpt"] + "";
                    // InpFrq is fixed at "0" here, whereas the root level copies porder.
                    nodeinfo.InpFrq = "0";
                    nodeinfo.titlevalue = nodeinfo.DmCpt;
                    nodeinfo.titlevalue = nodeinfo.titlevalue.Replace("\r\n", "");

                    string sql2 = "SELECT  * FROM jb_zb02 WHERE parentb00='" + dr["jb_zb02_b00"] + "'";
                    DataTable dt2 = DataSource.ExecuteQuery(sql2);
                    if (dt2.Rows.Count > 0)
                    {
                        nodeinfo.HasChildren = true;
                    }
                    else
                    {
                        nodeinfo.HasChildren = false;
                    }
                    nodelist.Add(nodeinfo);
                }
            }

            return nodelist;
        }
      
        /// <summary>
        /// 获取子节点
        /// </summary>
        /// <param name="nodetype"></param>
        /// <param name="groupid"></param>
        /// <param name="nodeid"></param>
        /// <param name="DwDmCode"></param>
        /// <returns></returns>
        public IList GetSubNode(string nodetype, string groupid, string nodeid, string DwDmCode)
        {
            IList list = new System.Collections.ArrayList();

            string sysid = SolraDex.GBXXGL.Web.UserRightGWYSC.GetSysID();
            string cjOrgwy = sysid =="1040" ? "1":"0";

            // Unlike GetSubNode2gwy, groupid and nodeid are used as given, and each level has its
            // own query: Root gives groups, Group gives nodes of groupid, Node gives first-level
            // units under nodeid, and DW gives units whose parent code is DwDmCode.
            switch (nodetype)
            {
                case "Root":
                case "":
                    list = GetRoot(cjOrgwy);
                    break;
                case "Group":
                    list = GetNodeList(groupid,cjOrgwy);
                    break;
                case "Node":
                    list = GetFirstLevelDW(groupid, nodeid);
                    break;
                case "DW":
                    list = GetSubDW(groupid, nodeid, DwDmCode);
                    break;
            }
            return list;
        }
        /// <summary>
        /// 获取根节点
        /// </summary>
        /// <param name="CjOrGwy"></param>
        /// <returns></returns>
        public IList GetRoot(string CjOrGwy)
        {
            string NodeID = SolraDex.GBXXGL.Web.UserRightGWYSC.GetUnitRight();
            // Both flag fragments end in a space because the next concatenated piece begins with
            // "inner join" and would otherwise run into it.
            string CjOrGwyright = CjOrGwy == "1" ? " gr.iscj=1 " : "gr.isgwy=1 ";
            IList nodelist = new System.Collections.ArrayList();
            // A group is listed once, through distinct, only if it has a flagged membership row
            // that joins to z_nodetree. haschild is 1 when the per-group count of flagged
            // membership rows is non-zero. The count subquery reads Z_Node_ZENVEREX_Group_R
            // without an alias, so the gr. prefix is stripped; for example " gr.iscj=1 " becomes "
            // iscj=1 ".
            string sql = "select distinct g.*,(case isnull(ct.subcount,0) when 0 then 0 else 1 end) as haschild " +
                         "from Z_Node_ZENVEREX_Group g " +
                         "inner join Z_Node_ZENVEREX_Group_R gr on g.groupid=gr.groupid and " + CjOrGwyright +
                         "inner join z_nodetree n on n.nodeid=gr.nodeid " +
                         "left join (select groupid,count(*) as subcount from Z_Node_ZENVEREX_Group_R where " + CjOrGwyright.Replace("gr.","") + " group by groupid ) as ct on ct.groupid=g.groupid " +
                         "order by g.pindex ";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    NewOrgTreeGWYSC nodeinfo = new NewOrgTreeGWYSC();
                    nodeinfo.NodeType = "Group";
                    nodeinfo.Group = dr["GroupID"] + "";
                    nodeinfo.GuiKou = "";
                    nodeinfo.DmCpt = dr["GroupName"]+"";
                    nodeinfo.DmCpt =nodeinfo.DmCpt.Replace("\r\n", "");
                    nodeinfo.DmCod = dr["GroupID"] + "";
                    nodeinfo.DmParentLev = "";
                    nodeinfo.InpAbr = dr["GroupDesc"]+"";
                    nodeinfo.InpFrq = dr["PIndex"] + "";
                    nodeinfo.titlevalue = nodeinfo.DmCpt;
                    nodeinfo.titlevalue = nodeinfo.titlevalue.Replace("\r\n", "");
                    // Only the text "0" maps to false; any other haschild value counts as having
                    // children.
                    nodeinfo.HasChildren = (dr["haschild"] + "" == "0" ? false: true);
                    nodelist.Add(nodeinfo);
                }
            }
            return nodelist;
        }
        /// <summary>
        /// 获取所有节点
        /// </summary>
        /// <param name="groupid"></param>
        /// <param name="CjOrGwy"></param>
        /// <returns></returns>
        public IList GetNodeList(string groupid, string CjOrGwy)
        {
            // The current user's node id is left out of the result by the n.nodeid<> condition
            // below.
            string NodeID = SolraDex.GBXXGL.Web.UserRightGWYSC.GetNodeId();
            string CjOrGwyright = CjOrGwy == "1" ? " gr.iscj=1 " : "gr.isgwy=1 ";
            IList nodelist = new System.Collections.ArrayList();
            // subnode counts, per parentid, the b01 units with BJXB0199 '1' linked with pk=1 to
            // one of two kinds of node. The first is a node that is itself a flagged group member,
            // where parentid is that node. The second is a direct child of such a node in
            // Z_NodeTree_GBHiber, where parentid is the parent. For example, a member node X with
            // two such units and a child Y with one gets subcount 3.
            string subnode = "select distinct nt.parentid,count(br.b00) as subcount from b01_node_r br inner join b01 on b01.b00=br.b00 and b01.BJXB0199='1' " +
                             "inner join ( select gr.nodeid,gr.nodeid as parentid from z_node_zenverex_group_r gr where " + CjOrGwyright +
                             "union select nh.nodeid,nh.parentnodeid from Z_NodeTree_GBHiber nh inner join z_node_zenverex_group_r gr  on gr.nodeid=nh.parentnodeid where " + CjOrGwyright +
                             ") nt on nt.nodeid=br.nodeid and br.pk=1 " +
                             "group by nt.parentid";
            // For each flagged node of groupid, nodeshowname prefers the membership's NodeName
            // over the tree's Name. treejb02 is '0' when the node has no value for the fixed
            // constant ID, otherwise that row's cvalue. haschild is 1 only when nodeclass is not 1
            // and subnode found at least one unit.
            string sql = "select distinct n.*,isnull(gr.NodeName,n.[Name]) as nodeshowname,gr.nodeclass, (case isnull(cjb02.nodeid,'00000000-0000-0000-0000-000000000000') when '00000000-0000-0000-0000-000000000000' then '0' else cjb02.cvalue end ) as treejb02,gr.porder, (case when gr.nodeclass<>1 and isnull(ct.subcount,0)>0 then 1 else 0 end) as haschild from Z_Nodetree n inner join Z_Node_ZENVEREX_Group_R gr on gr.nodeid=n.nodeid and " + CjOrGwyright +
                         "left join ( SELECT distinct z.nodeid,cr.CVALUE FROM S_NODE_CONSTANT_R cr INNER JOIN S_NODE_CONSTANT c ON cr.NODECONSTANTID = c.ID inner join z_nodetree z on z.nodeid=cr.nodeid WHERE  (c.ID='88F4C1E8-1313-4B3E-B36E-817A1009D9BC') ) cjb02 on cjb02.nodeid=n.nodeid " +
                         "left join (" + subnode + ") ct on ct.parentid= gr.nodeid " +
                         "where gr.groupid='" + EscapeSql(groupid) + "' and n.nodeid<>'" + EscapeSql(NodeID) + "' " +
                         "order by gr.porder";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    NewOrgTreeGWYSC nodeinfo = new NewOrgTreeGWYSC();
                    nodeinfo.NodeType = "Node";
                    nodeinfo.GuiKou = "";
                    nodeinfo.Group = groupid;
                    // Within this class only this level sets TreeJb02Type and NodeClass; items
                    // from other levels keep the class defaults.
                    nodeinfo.TreeJb02Type = dr["treejb02"] + "";
                    nodeinfo.Node = dr["NodeID"] + "";
                    // The caption comes from nodeshowname, while InpAbr takes the tree's FullName.
                    nodeinfo.DmCpt =dr["nodeshowname"] + "";
                    nodeinfo.DmCpt = nodeinfo.DmCpt.Replace("\r\n", "");
                    nodeinfo.DmCod = dr["NodeID"] + "";
                    nodeinfo.DmParentLev = "";
                    nodeinfo.InpAbr = dr["FullName"] + "";
                    nodeinfo.InpFrq = "0";
                    nodeinfo.titlevalue = nodeinfo.DmCpt;
                    nodeinfo.titlevalue = nodeinfo.titlevalue.Replace("\r\n", "");
                    nodeinfo.NodeClass = dr["nodeclass"] + "";
                    nodeinfo.HasChildren = (dr["haschild"] + "" == "0" ? false : true);
                    nodelist.Add(nodeinfo);
                }
            }

            return nodelist;
        }
        /// <summary>
        /// 获取一级单位
        /// </summary>
        /// <param name="groupid"></param>
        /// <param name="nodeid"></param>
        /// <returns></returns>
        public IList GetFirstLevelDW(string groupid, string nodeid)
        {
            // b01tree selects the unit ids (b00) with BJXB0199 '1' linked with pk=1 to nodeid
            // itself or to any node whose parentnodeid in Z_NodeTree_GBHiber is nodeid; it is
            // embedded several times below.
            string b01tree = "select distinct br.b00 from b01_node_r br inner join b01 on b01.b00=br.b00 and b01.BJXB0199='1' " +
                             "inner join Z_NodeTree_GBHiber nh on nh.nodeid = br.nodeid " +
                             "where (nh.parentnodeid='" + EscapeSql(nodeid) + "'  or nh.nodeid='" + EscapeSql(nodeid) + "') and br.pk=1 ";
            // dwtree keeps units of that set that either have dmparentlev 0 or have a parent code
            // outside the set. Example: A has dmparentlev 0, B has parent A, and C has parent D,
            // which is not in the set. Then A and C are first-level and B is not.
            string dwtree = "select dmcod from zb02_hiber inner join ( " + b01tree + ") tu on tu.b00=zb02_hiber.dmcod where zb02_hiber.dmparentlev=0 " +
                            " union " +
                            "select dmcod from zb02_hiber inner join ( " + b01tree + ") tu2 on tu2.b00=zb02_hiber.dmcod where zb02_hiber.dmparentlev>0 and zb02_hiber.dmparentcod not in (" + b01tree + ") ";
            // subdwtree counts, for each unit of the set, its zb02_hiber children that are also in
            // the set; in the example above A gets count 1 through B.
            string subdwtree = "select z.dmcod,count(hz.dmcod) as subdwcount from zb02 z inner join (" + b01tree + ") fzt on fzt.b00=z.dmcod inner join zb02_hiber hz on hz.dmparentcod=z.dmcod inner join (" + b01tree + ") hzt on hzt.b00=hz.dmcod group by z.dmcod ";

            // The final query joins the first-level units with zb02 for captions and order, and
            // sets haschild to 1 when subdwtree counted any child. dmAbr1 becomes the caption and
            // zb02.dmcpt the title.
            string sql = "select distinct B01.B00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,b01.bjxb0114 as guikou,zb02.dmlevcod,zb02.InpAbr,zb02.inpfrq,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild "+
                         " FROM B01 inner join (" + b01tree + ") ut on ut.b00=b01.b00 inner join zb02 on zb02.dmcod=b01.b00 inner join zb02_hiber zh on zh.dmcod=b01.b00 inner join (" + dwtree + ") fz on fz.dmcod=zh.dmcod " +
                         " left join (" + subdwtree + ") ct on ct.dmcod=b01.b00 order by zb02.inpfrq;";
            IList nodelist = new System.Collections.ArrayList();
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    NewOrgTreeGWYSC nodeinfo = new NewOrgTreeGWYSC();
                    // Group and Node repeat the parameters; GetSubDW needs the same nodeid to
                    // rebuild the same unit set when a unit is expanded.
                    nodeinfo.NodeType = "DW";
                    nodeinfo.Group = groupid;
                    nodeinfo.Node = nodeid;
                    nodeinfo.GuiKou = "";
                    // Unlike the group and node levels, titlevalue here comes from its own column
                    // instead of copying DmCpt, and DmParentLev holds dmlevcod.
                    nodeinfo.DmCpt = dr["dmcpt"] + "";
                    nodeinfo.DmCpt = nodeinfo.DmCpt.Replace("\r\n", "");
                    nodeinfo.DmCod = dr["dmcod"] + "";
                    nodeinfo.DmParentLev = dr["dmlevcod"] + "";
                    nodeinfo.InpAbr = dr["InpAbr"] + "";
                    nodeinfo.InpFrq = dr["inpFrq"] + "";
                    nodeinfo.titlevalue = dr["titlevalue"] + "";
                    nodeinfo.titlevalue = nodeinfo.titlevalue.Replace("\r\n", "");
                    nodeinfo.HasChildren = (dr["haschild"] + "" == "0" ? false : true);
                    nodelist.Add(nodeinfo);
                }
            }
            return nodelist;
        }
        /// <summary>
        /// 获取下级单位
        /// </summary>
        /// <param name="groupid"></param>
        /// <param name="nodeid"></param>
        /// <param name="DwDmCode"></param>
        /// <returns></returns>
        public IList GetSubDW(string groupid, string nodeid, string DwDmCode)
        {
            // b01tree is the same unit set as in GetFirstLevelDW, so sub-units are limited to
            // units reachable under nodeid.
            string b01tree = "select distinct br.b00 from b01_node_r br inner join b01 on b01.b00=br.b00 and b01.BJXB0199='1' " +
                             "inner join Z_NodeTree_GBHiber nh on nh.nodeid = br.nodeid " +
                             "where (nh.parentnodeid='" + EscapeSql(nodeid) + "'  or nh.nodeid='" + EscapeSql(nodeid) + "') and br.pk=1 ";
            // subdwtree counts, for each child of DwDmCode in the set, its own children that are
            // also in the set, which drives haschild.
            string subdwtree = "select hz.dmcod,count(chz.dmcod) as subdwcount from zb02_hiber hz inner join (" + b01tree + ") hzt on hzt.b00=hz.dmcod inner join zb02_hiber chz on chz.dmparentcod = hz.dmcod inner join (" + b01tree + ") chzt on chzt.b00=chz.dmcod where hz.dmparentcod='" + EscapeSql(DwDmCode) + "' group by hz.dmcod ";

            // Rows are the units of the set whose zb02_hiber parent code equals DwDmCode, ordered
            // by inpfrq.
            string sql = "select distinct B01.B00 as dmcod ,zb02.dmAbr1 as dmcpt,zb02.dmcpt as titlevalue,b01.bjxb0114 as guikou,zb02.dmlevcod,zb02.InpAbr,zb02.inpfrq,(case isnull(ct.subdwcount,0) when 0 then 0 else 1 end) as haschild " +
                         " FROM B01 inner join (" + b01tree + ") ut on ut.b00=b01.b00 inner join zb02 on zb02.dmcod=b01.b00 inner join zb02_hiber zh on zh.dmcod = zb02.dmcod " +
                         "left join ("+subdwtree+") ct on ct.dmcod=b01.b00 where zh.dmparentcod='" + EscapeSql(DwDmCode) + "' order by zb02.inpfrq;";
            IList nodelist = new System.Collections.ArrayList();
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    NewOrgTreeGWYSC nodeinfo = new NewOrgTreeGWYSC();
                    nodeinfo.NodeType = "DW";
                    nodeinfo.Group = groupid;
                    nodeinfo.Node = nodeid;
                    nodeinfo.GuiKou = "";
                    nodeinfo.DmCpt = dr["dmcpt"] + "";
                    nodeinfo.DmCpt = nodeinfo.DmCpt.Replace("\r\n", "");
                    nodeinfo.DmCod = dr["dmcod"] + "";
                    nodeinfo.DmParentLev = dr["dmlevcod"] + "";
                    nodeinfo.InpAbr = dr["InpAbr"] + "";
                    nodeinfo.InpFrq = dr["inpFrq"] + "";
                    nodeinfo.titlevalue = dr["titlevalue"] + "";
                    nodeinfo.titlevalue = nodeinfo.titlevalue.Replace("\r\n", "");
                    nodeinfo.HasChildren = (dr["haschild"]+"" == "0" ? false : true);
                    nodelist.Add(nodeinfo);
                }
            }
            return nodelist;
        }

    }
}
