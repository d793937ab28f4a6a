/*
 * Builds the node lists that a group-based navigation tree shows. GetSubNode and GetSubNode1052
 * pick a loader by the requested node type. Each loader runs one SQL query through
 * DataSource.ExecuteQuery and maps every row into a NewOrgTree. Group loaders read
 * Z_Node_ZENVEREX_Group or Z_Node_XDS_Group. Node loaders read the nodes of one group, and the XDS
 * variants also count matching BJQEXDS02 rows so captions can carry a "(待审核)" suffix. Node types
 * "GK", "Node", "DW" and "DW_V" are handed on to NewDWTreeDAO or NewOrgTreeDAO, string inputs
 * spliced into SQL text pass through EscapeSql, and the class keeps no state between calls.
 */
using System;
using System.Web;
using System.Xml.Serialization;
using System.Collections.Generic;
using NVelocity.App;
using NVelocity;
using log4net;

using System.Data;
using System.Collections;
using System.Web.SessionState;
using System.Web.Security;
using System.Security.Cryptography;

namespace SolraDex.Query.Web.Controller
{
    /// <summary>
    /// Stateless loader; every public method builds its own query and returns a fresh IList of
    /// NewOrgTree objects.
    /// </summary>
    public class NewNodeGroupDAO
    {

        /// <summary>
        /// Nothing is initialised here, so one instance can serve any number of calls in any order.
        /// </summary>
        public NewNodeGroupDAO()
        {
           
        }

        /// <summary>
        /// 得到节点信息
        /// </summary>
        /// <param name="nodetype"></param>
        /// <param name="groupid"></param>
        /// <param name="nodeid"></param>
        /// <param name="GuiKou"></param>
        /// <param name="DwDmCode"></param>
        /// <param name="Isvirtual"></param>
        /// <returns></returns>
        public IList GetSubNode(string nodetype, string groupid, string nodeid, string GuiKou, string DwDmCode, string Isvirtual)
        {
            // Starting from an empty list means an unrecognised nodetype returns an empty list
            // rather than null.
            IList list = new ArrayList();
            switch (nodetype)
            {
                case "Root":
                // An empty nodetype is treated like "Root", so a request with no type gets the
                // top-level group list.
                case "":
                    list = this.GetRoot();
                    break;
                case "Group":
                    // A Group node expands to its member nodes through GetNodeList2, whose
                    // haschild flag reflects counted b01 rows.
                    list = this.GetNodeList2(groupid);
                    break;
                case "GK":
                case "Node":
                case "DW":
                case "DW_V":
                    //做国库，是单位就依地单位的结构，是部门则依部门的结构
                    NewOrgTreeAction OrgTree = new NewOrgTreeAction();
                    // The value returned for this node decides which tree DAO takes over: "0" goes
                    // to NewDWTreeDAO and "1" to NewOrgTreeDAO. Any other value, including empty,
                    // skips both branches and returns the empty list.
                    string dwlb = OrgTree.GetNodeJb02Type(nodeid);
                    if (dwlb == "0")
                    {
                        NewDWTreeDAO dwtree = new NewDWTreeDAO();
                        // Only nodetype, DwDmCode, nodeid and groupid are passed on this branch;
                        // GuiKou and Isvirtual are not used.
                        list = dwtree.GetSubNode(nodetype, DwDmCode, nodeid, groupid);
                    }
                    else if (dwlb == "1")
                    {
                        // Normalises the flag so the org tree only ever sees "1" or "0"; null,
                        // empty or any other text becomes "0".
                        Isvirtual = (Isvirtual == "1") ? "1" : "0";
                        NewOrgTreeDAO orgtree = new NewOrgTreeDAO();
                        list = orgtree.GetSubNode(nodetype, GuiKou, DwDmCode, Isvirtual, nodeid, groupid);
                    }
                    break;
            }
            return list;
        }
      /// <summary>
      /// 得到节点信息
      /// </summary>
      /// <param name="nodetype"></param>
      /// <param name="groupid"></param>
      /// <param name="nodeid"></param>
      /// <param name="GuiKou"></param>
      /// <param name="DwDmCode"></param>
      /// <param name="optype"></param>
      /// <returns></returns>
        public IList GetSubNode1052(string nodetype, string groupid, string nodeid, string GuiKou, string DwDmCode,string optype)
        {
            IList list = new ArrayList();
            switch (nodetype)
            {
                case "Root":
                case "":
                    // A root request returns the XDS group list without submission counts, with
                    // optype passed as the method's single argument.
                    list = this.GetNodeList_1052(optype);
                    break;
                case "LeftTree":
                    // "LeftTree" returns the same XDS groups but with per-group submission counts
                    // and the review suffix applied.
                    list = this.GetRoot1052(optype);

                    break;
                case "Group":
                    // Expanding an XDS group yields its nodes, each with its own submission count
                    // for the same optype.
                    list = this.GetNodeList2_1052(groupid, optype);
                    break;
            }
            // Node types other than the four handled above fall through and return the empty list.
            return list;
        }


        /// <summary>
        /// 得到根节点
        /// </summary>
        /// <returns></returns>
        public IList GetRoot()
        {
            string Right = " ";
            Right = SolraDex.GBXXGL.Web.UserRight.GetUnitRight();

            IList list = new ArrayList();
            // DISTINCT collapses the repeated group rows produced by the joins to the relation and
            // node tables. haschild is 1 whenever the group has any relation rows. For example, a
            // group with 3 rows in Z_Node_ZENVEREX_Group_R gets subcount 3 and haschild 1. Rows
            // come back in pindex order, and that order becomes the tree order.
            string sql = "select distinct g.*,(case isnull(ct.subcount,0) when 0 then 0 else 1 end) as haschild "
                       + "from Z_Node_ZENVEREX_Group g "
                       + "inner join Z_Node_ZENVEREX_Group_R gr on g.groupid=gr.groupid "
                       + "inner join z_nodetree n on n.nodeid=gr.nodeid "
                       +" left join (select groupid,count(*) as subcount from Z_Node_ZENVEREX_Group_R group by groupid ) as ct on ct.groupid=g.groupid "
                       + "order by g.pindex ";
            // This query has no user input, so nothing needs escaping.
            DataTable dr = DataSource.ExecuteQuery(sql);
            if (dr.Rows.Count > 0)
            {
                foreach (DataRow row in dr.Rows)
                {
                    NewOrgTree node = new NewOrgTree();
                    node.NodeType = "Group";
                    // Group and DmCod both hold GroupID, which is the value later sent back as
                    // groupid to expand this group.
                    node.Group = row["GroupID"].ToString();
                    node.GuiKou = "";
                    node.DmCpt = row["GroupName"].ToString();
                    // Removes CR-LF pairs so the caption stays on one line; a lone line feed is
                    // left in place.
                    node.DmCpt = node.DmCpt.Replace("\r\n", "");
                    node.DmCod = row["GroupID"].ToString();
                    node.DmParentLev = "";
                    node.InpAbr = row["GroupDesc"].ToString();
                    node.InpFrq = row["PIndex"].ToString();
                    node.titlevalue = node.DmCpt;
                    node.titlevalue = node.titlevalue.Replace("\r\n", ""); 
                    // Any value other than the text "0" counts as having children, including an
                    // empty string from a null column.
                    node.HasChildren = (row["haschild"].ToString() == "0") ? false : true;
                    list.Add(node);
                }
            }
            return list;
        }
      /// <summary>
      /// 得到1052指标节点
      /// </summary>
      /// <param name="optype"></param>
      /// <returns></returns>
        public IList GetRoot1052(string optype)
        {
            string Right = " ";
            Right = SolraDex.GBXXGL.Web.UserRight.GetUnitRight();

            IList list = new ArrayList();
            // hassubmit counts the BJQEXDS02 rows linked through the group's nodes where
            // BJQEXDS0206 is '2' and bjqexds0208 equals optype. Groups with no such rows get 0
            // through the LEFT JOIN and ISNULL.
            string sql = "SELECT DISTINCT g.* , ( CASE ISNULL(ct.subcount, 0) WHEN 0 THEN 0 ELSE 1 END ) AS haschild ,( CASE ISNULL(t.submitcount, 0) WHEN 0 THEN 0 ELSE t.submitcount END ) AS hassubmit "
                        + "FROM Z_Node_XDS_Group g "
                        + "INNER JOIN Z_Node_XDS_Group_R gr ON g.groupid = gr.groupid "
                        + "INNER JOIN z_nodetree n ON n.nodeid = gr.nodeid "
                        + "LEFT JOIN ( SELECT  groupid ,COUNT(*) AS subcount "
                        + "FROM Z_Node_XDS_Group_R "
                        + "GROUP BY groupid "
                        + ") AS ct ON ct.groupid = g.groupid "

                        +"LEFT JOIN ( SELECT  b.GroupID ,COUNT(*) submitcount " 
                        + "FROM BJQEXDS02 a  "
                        + "INNER JOIN Z_Node_XDS_Group_R b ON a.BJQEXDS0202 = b.nodeid  "
                        + "WHERE BJQEXDS0206 = '2' and bjqexds0208='{0}' "    
                        + "GROUP BY GroupID "
                        + ") t ON t.GroupID=g.groupid "

                        + "ORDER BY g.pindex ;";
            // The only placeholder is {0} inside a quoted literal, so the escaped optype fills
            // that literal. A null optype formats as an empty string.
            sql = string.Format(sql, EscapeSql(optype));
            DataTable dr = DataSource.ExecuteQuery(sql);
            if (dr.Rows.Count > 0)
            {
                foreach (DataRow row in dr.Rows)
                {
                    NewOrgTree node = new NewOrgTree();
                    node.NodeType = "Group";
                    node.Group = row["GroupID"].ToString();
                    node.GuiKou = "";
                    node.DmCpt = row["GroupName"].ToString();
                    // For example, a group with 2 matching rows gets hassubmit "2" and a caption
                    // of its name followed by "(待审核)". A group with 0 matching rows keeps its
                    // plain name.
                    if (row["hassubmit"].ToString() != "0")
                    {
                        node.DmCpt = node.DmCpt.Replace("\r\n", "") + "(待审核)";
                    }
                    else
                    {
                        node.DmCpt = node.DmCpt.Replace("\r\n", "");
                    }
                    node.DmCod = row["GroupID"].ToString();
                    node.DmParentLev = "";
                    node.InpAbr = row["GroupDesc"].ToString();
                    node.InpFrq = row["PIndex"].ToString();
                    node.titlevalue = node.DmCpt;
                    node.titlevalue = node.titlevalue.Replace("\r\n", "");
                    node.HasChildren = (row["haschild"].ToString() == "0") ? false : true;
                    // Each node keeps the optype it was loaded with, next to the raw count in
                    // HasSubmit.
                    node.Optype = optype;
                    node.HasSubmit =row["hassubmit"].ToString();
                    list.Add(node);
                }
            }
            return list;
        }
        /// <summary>
        /// 得到树节点
        /// </summary>
        /// <param name="groupid"></param>
        /// <returns></returns>
        public IList GetNodeList(string groupid)
        {
            string Right = " ";
            Right = SolraDex.GBXXGL.Web.UserRight.GetUnitRight();
            // The placeholder is always overwritten by UserRight.GetNodeId before the query is
            // built.
            string RightNodeID = "(1=2)";
            RightNodeID = SolraDex.GBXXGL.Web.UserRight.GetNodeId();

            IList list = new ArrayList();
            // nodeshowname prefers the group-specific NodeName and falls back to the node's own
            // Name. treejb02 is the CVALUE the node has for one fixed S_NODE_CONSTANT id, or '0'
            // when the node has no such row. haschild is the constant 0 here, so every node from
            // this method is a leaf.
            string sql = "select distinct n.*,0 as haschild,isnull(gr.NodeName,n.[Name]) as nodeshowname, "
                        + "(case isnull(cjb02.nodeid,'00000000-0000-0000-0000-000000000000') when '00000000-0000-0000-0000-000000000000' then '0' else cjb02.cvalue end ) as treejb02 ,gr.porder "
                       + "from Z_Nodetree n inner join Z_Node_ZENVEREX_Group_R gr on gr.nodeid=n.nodeid "
                       + "left join "
                       + "( SELECT distinct z.nodeid,cr.CVALUE FROM S_NODE_CONSTANT_R cr INNER JOIN S_NODE_CONSTANT c ON cr.NODECONSTANTID = c.ID inner join z_nodetree z on z.nodeid=cr.nodeid "
                       + "WHERE (c.ID='88F4C1E8-1313-4B3E-B36E-817A1009D9BC') ) cjb02 on cjb02.nodeid=n.nodeid "
                       + "where gr.groupid='" + EscapeSql(groupid) + "' and n.nodeid<>'"+RightNodeID+"' order by gr.porder";

            DataTable dr = DataSource.ExecuteQuery(sql);
            if (dr.Rows.Count > 0)
            {
                foreach (DataRow row in dr.Rows)
                {
                    NewOrgTree node = new NewOrgTree();
                    node.NodeType = "Node";
                    node.GuiKou = "";
                    node.Group = groupid;
                    // TreeJb02Type carries the treejb02 value on the node for the client.
                    node.TreeJb02Type = row["treejb02"].ToString();
                    node.Node = row["NodeID"].ToString();
                    node.DmCpt = row["nodeshowname"].ToString();
                    node.DmCpt = node.DmCpt.Replace("\r\n", "");
                    node.DmCod = row["NodeID"].ToString();
                    node.DmParentLev = "";
                    // InpFrq is fixed at "0" for nodes; only groups carry their pindex here.
                    node.InpAbr = row["FullName"].ToString();
                    node.InpFrq = "0";
                    node.titlevalue = node.DmCpt;
                    node.titlevalue = node.titlevalue.Replace("\r\n", "");
                    node.HasChildren = (row["haschild"].ToString() == "0") ? false : true;
                    list.Add(node);
                }
            }
            return list;
        }
        /// <summary>
        /// 得到1052考核树节点
        /// </summary>
        /// <param name="groupid"></param>
        /// <returns></returns>
        public IList GetNodeList_1052(string groupid)
        {
            string Right = " ";
            Right = SolraDex.GBXXGL.Web.UserRight.GetUnitRight();

            IList list = new ArrayList();
            // This is the same group query as GetRoot1052 without the submission join, so it runs
            // no string.Format and takes no input into the SQL.
            string sql = "SELECT DISTINCT g.* , ( CASE ISNULL(ct.subcount, 0) WHEN 0 THEN 0 ELSE 1 END ) AS haschild "
                     + "FROM Z_Node_XDS_Group g "
                     + "INNER JOIN Z_Node_XDS_Group_R gr ON g.groupid = gr.groupid "
                     + "INNER JOIN z_nodetree n ON n.nodeid = gr.nodeid "
                     + "LEFT JOIN ( SELECT  groupid ,COUNT(*) AS subcount "
                     + "FROM Z_Node_XDS_Group_R "
                     + "GROUP BY groupid "
                     + ") AS ct ON ct.groupid = g.groupid "
                     + "ORDER BY g.pindex ;";

            DataTable dr = DataSource.ExecuteQuery(sql);
            if (dr.Rows.Count > 0)
            {
                foreach (DataRow row in dr.Rows)
                {
                    NewOrgTree node = new NewOrgTree();
                    node.NodeType = "Group";
                    node.Group = row["GroupID"].ToString();
                    node.GuiKou = "";
                    node.DmCpt = row["GroupName"].ToString();
                    node.DmCpt = node.DmCpt.Replace("\r\n", "");
                    node.DmCod = row["GroupID"].ToString();
                    node.DmParentLev = "";
                    node.InpAbr = row["GroupDesc"].ToString();
                    node.InpFrq = row["PIndex"].ToString();
                    node.titlevalue = node.DmCpt;
                    node.titlevalue = node.titlevalue.Replace("\r\n", "");
                    node.HasChildren = (row["haschild"].ToString() == "0") ? false : true;
                    // HasSubmit is left empty rather than "0", because submission counts are not
                    // loaded here.
                    node.HasSubmit = "";
                    list.Add(node);
                }
            }
            return list;
        }

        /// <summary>
        /// 得到树节点
        /// </summary>
        /// <param name="groupid"></param>
        /// <returns></returns>
        public IList GetNodeList2(string groupid)
        {
            string RightNodeID = "(1=2)";
            RightNodeID = SolraDex.GBXXGL.Web.UserRight.GetNodeId();
            // This always-true predicate is spliced into every WHERE and join condition below, so
            // it filters nothing.
            string sql1 = " 1=1 ";
            IList list = new ArrayList();

            // Counts b01 rows with BJXB0199 = '1' that are linked with pk = 1 either to a group
            // node itself or to a direct child of one in Z_NodeTree_GBHiber. Both counts are
            // grouped under the group node's id. For example, 2 rows on the node plus 3 on its
            // children give subcount 5.
            string sqlCol = "select distinct nt.parentid,count(br.b00) as subcount " 
                          +"from b01_node_r br "
                          +"inner join b01 on b01.b00=br.b00 and b01.BJXB0199='1' "
                          + "inner join "
                          + "( "
                          + "select gr.nodeid,gr.nodeid as parentid from z_node_zenverex_group_r gr where " + sql1
                          + "union "
                          + "select nh.nodeid,nh.parentnodeid from Z_NodeTree_GBHiber nh inner join z_node_zenverex_group_r gr  on gr.nodeid=nh.parentnodeid where " + sql1
                          + ") nt on nt.nodeid=br.nodeid and br.pk=1 group by nt.parentid";

            // haschild is 1 only when the node's nodeclass is not 1 and its subcount from sqlCol
            // is above 0. For example, nodeclass 2 with subcount 5 gives 1, while nodeclass 1
            // gives 0 whatever the count.
            string sql = "select distinct n.*,isnull(gr.NodeName,n.[Name]) as nodeshowname,gr.nodeclass, "
                        + "(case isnull(cjb02.nodeid,'00000000-0000-0000-0000-000000000000') when '00000000-0000-0000-0000-000000000000' then '0' else cjb02.cvalue end ) as treejb02 ,gr.porder, "
                        + "(case when gr.nodeclass<>1 and isnull(ct.subcount,0)>0 then 1 else 0 end) as haschild "
                        + "from Z_Nodetree n inner join Z_Node_ZENVEREX_Group_R gr on gr.nodeid=n.nodeid and " + sql1 + " "
                       + "left join ( SELECT distinct z.nodeid,cr.CVALUE FROM S_NODE_CONSTANT_R cr INNER JOIN S_NODE_CONSTANT c ON cr.NODECONSTANTID = c.ID inner join z_nodetree z on z.nodeid=cr.nodeid WHERE  (c.ID='88F4C1E8-1313-4B3E-B36E-817A1009D9BC') ) "
                       + "cjb02 on cjb02.nodeid=n.nodeid "
                        + "left join (" + sqlCol + ") ct on ct.parentid= gr.nodeid "
                       + "where gr.groupid='" + EscapeSql(groupid) + "' and n.nodeid<>'" + RightNodeID + "' order by gr.porder";
            DataTable dr = DataSource.ExecuteQuery(sql);
            if (dr.Rows.Count > 0)
            {
                foreach (DataRow row in dr.Rows)
                {
                    NewOrgTree node = new NewOrgTree();
                    node.NodeType = "Node";
                    node.GuiKou = "";
                    node.Group = groupid;
                    node.TreeJb02Type = row["treejb02"].ToString();
                    node.Node = row["NodeID"].ToString();
                    node.DmCpt = row["nodeshowname"].ToString();
                    node.DmCpt = node.DmCpt.Replace("\r\n", "");
                    node.DmCod = row["NodeID"].ToString();
                    node.DmParentLev = "";
                    node.InpAbr = row["FullName"].ToString();
                    node.InpFrq = "0";
                    node.titlevalue = node.DmCpt;
                    node.titlevalue = node.titlevalue.Replace("\r\n", "");
                    // NodeClass is copied so the client can see the value that decided haschild.
                    node.NodeClass = row["nodeclass"].ToString();
                    node.HasChildren = (row["haschild"].ToString() == "0") ? false : true;
                    list.Add(node);
                }
            }
            return list;
        }
        /// <summary>
        /// 得到1052考核树节点
        /// </summary>
        /// <param name="groupid"></param>
        /// <param name="optype"></param>
        /// <returns></returns>
        public IList GetNodeList2_1052(string groupid, string optype)
        {
            string RightNodeID = "(1=2)";
            RightNodeID = SolraDex.GBXXGL.Web.UserRight.GetNodeId();
            string sql1 = " 1=1 ";
            IList list = new ArrayList();
            #region  sql
            // Same count as in GetNodeList2, but it walks the z_node_xds_group_r relation table
            // instead of the ZENVEREX one.
            string sqlCol = "select distinct nt.parentid,count(br.b00) as subcount "
                          +"from b01_node_r br "
                          +"inner join b01 on b01.b00=br.b00 and b01.BJXB0199='1' "
                          + "inner join "
                          + "( "
                          + "select gr.nodeid,gr.nodeid as parentid from z_node_xds_group_r gr where " + sql1
                          + "union "
                          + "select nh.nodeid,nh.parentnodeid from Z_NodeTree_GBHiber nh inner join z_node_xds_group_r gr  on gr.nodeid=nh.parentnodeid where " + sql1
                          + ") nt on nt.nodeid=br.nodeid and br.pk=1 group by nt.parentid";

            // Adds hassubmit: the number of BJQEXDS02 rows for this exact node where BJQEXDS0206
            // is '2' and bjqexds0208 equals optype, or 0 when there are none. Group id and the
            // excluded node id are concatenated in now. The {0} placeholder is filled only by the
            // Format call after the text is built.
            string sql = "select distinct n.*,isnull(gr.NodeName,n.[Name]) as nodeshowname,gr.nodeclass, "
                        + "(case isnull(cjb02.nodeid,'00000000-0000-0000-0000-000000000000') when '00000000-0000-0000-0000-000000000000' then '0' else cjb02.cvalue end ) as treejb02 ,gr.porder, "
                        + "(case when gr.nodeclass<>1 and isnull(ct.subcount,0)>0 then 1 else 0 end) as haschild, "
                        + "( CASE ISNULL(t.submitcount, 0) WHEN 0 THEN 0 ELSE t.submitcount END ) AS hassubmit "
                        + "from Z_Nodetree n inner join Z_Node_XDS_Group_R gr on gr.nodeid=n.nodeid and " + sql1 + " "
                       + "left join ( SELECT distinct z.nodeid,cr.CVALUE FROM S_NODE_CONSTANT_R cr INNER JOIN S_NODE_CONSTANT c ON cr.NODECONSTANTID = c.ID inner join z_nodetree z on z.nodeid=cr.nodeid WHERE  (c.ID='88F4C1E8-1313-4B3E-B36E-817A1009D9BC') ) "
                       + "cjb02 on cjb02.nodeid=n.nodeid "
                        + "left join (" + sqlCol + ") ct on ct.parentid= gr.nodeid "
                         + "LEFT JOIN ( SELECT  b.NodeID ,COUNT(*) submitcount "
                        + "FROM BJQEXDS02 a  "
                        + "INNER JOIN Z_Node_XDS_Group_R b ON a.BJQEXDS0202 = b.nodeid "
                        + "WHERE   BJQEXDS0206 = '2' and bjqexds0208='{0}' "
                        + "GROUP BY NodeID ) "
                        + "t ON t.NodeID=n.NodeID "
                       + "where gr.groupid='" + EscapeSql(groupid) + "' and n.nodeid<>'" + RightNodeID + "' order by gr.porder";
            #endregion

            // Format replaces the single {0} with the escaped optype after the query text has been
            // assembled.
            sql = string.Format(sql, EscapeSql(optype));
            DataTable dr = DataSource.ExecuteQuery(sql);
            if (dr.Rows.Count > 0)
            {
                foreach (DataRow row in dr.Rows)
                {
                    NewOrgTree node = new NewOrgTree();
                    node.NodeType = "Node";
                    node.GuiKou = "";
                    node.Group = groupid;
                    node.TreeJb02Type = row["treejb02"].ToString();
                    node.Node = row["NodeID"].ToString();
                    node.DmCpt = row["nodeshowname"].ToString();
                    // Nodes with at least one matching submission row get the "(待审核)" suffix, the
                    // same way GetRoot1052 marks groups.
                    if (row["hassubmit"].ToString() != "0")
                    {
                        node.DmCpt = node.DmCpt.Replace("\r\n", "")+"(待审核)";
                    }
                    else
                    {
                        node.DmCpt = node.DmCpt.Replace("\r\n", "");
                    }
                   
                    node.DmCod = row["NodeID"].ToString();
                    node.DmParentLev = "";
                    node.InpAbr = row["FullName"].ToString();
                    node.InpFrq = "0";
                    node.titlevalue = node.DmCpt;
                    node.titlevalue = node.titlevalue.Replace("\r\n", "");
                    node.NodeClass = row["nodeclass"].ToString();
                    node.HasChildren = (row["haschild"].ToString() == "0") ? false : true;
                    // The raw count is kept as text, for example "3", alongside the suffixed
                    // caption.
                    node.HasSubmit = row["hassubmit"].ToString();
                    list.Add(node);
                }
            }
            return list;
        }

        /// <summary>
        /// Doubles each single quote so that a value placed between quotes in the SQL text stays
        /// inside that literal; for example, O'Brien becomes O''Brien. Null is returned unchanged,
        /// and concatenating or formatting null yields an empty literal.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

    }
}
