/*
 * Serves the first levels of the organisation tree and hands deeper levels to one of two tree
 * DAOs. GetSubNode maps the requested node type to groups (GetRoot) or to the nodes of a group
 * (GetNodeList). For node and unit types it asks NewOrgTreeAction for the node's tree type and
 * forwards to NewDWTreeDAO when the type is "0" and to NewOrgTreeDAO when it is "1". Each level
 * comes back as an ArrayList of NewOrgTree items carrying the NodeType, Group and Node values that
 * identify them.
 */
using System;
using System.Data;
using SolraDex.DBLog;
using SolraDex.Security;
using System.Data.OleDb;
using SolraDex.BAP.Util;
using MySql.Data.MySqlClient;
using System.Collections;

namespace SolraDex.GBXXGL.Web.Controller
{
    public class NewNodeGroupDAO
    {
        public NewNodeGroupDAO()
        {
        }

        /// <summary>
        /// Same quote doubling as the other DAOs: null becomes "" and each ' becomes ''.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return (value + "").Replace("'", "''");
        }

        public IList GetSubNode(string nodetype, string groupid, string nodeid, string GuiKou, string DwDmCode, string Isvirtual)
        {
            IList list = new ArrayList();
            // Unknown node types, and tree types other than "0" or "1", return the empty list.
            switch (nodetype)
            {
                case "Root"://根节点
                case "":
                    list = GetRoot();
                    break;
                case "Group"://组
                    list = GetNodeList(groupid);
                    break;
                case "Node"://节点
                case "GK"://归口
                case "DW"://单位
                case "DW_V":
                    NewOrgTreeAction action = new NewOrgTreeAction();
                    // The tree type is looked up from nodeid on every call, so the same node type
                    // string can reach different DAOs depending on the node.
                    string treejb02 = action.GetNodeJb02Type(nodeid);
                    if (treejb02 == "0")
                    {
                        //新单位-归口树
                        NewDWTreeDAO dao = new NewDWTreeDAO();
                        // NewDWTreeDAO.GetSubNode acts only on "Root", "" and "DW"; any other type
                        // returns an empty list there.
                        list = dao.GetSubNode(nodetype, DwDmCode, nodeid, groupid);
                        break;
                    }
                    else if (treejb02 == "1")
                    {
                        // Any value other than "1", null included, becomes "0", which sends a "GK"
                        // request down NewOrgTreeDAO's non-virtual branch.
                        Isvirtual = Isvirtual == "1" ? "1" : "0";
                        //老单位-归口树
                        NewOrgTreeDAO dao = new NewOrgTreeDAO();
                        list = dao.GetSubNode(nodetype, GuiKou, DwDmCode, Isvirtual, nodeid, groupid);
                        break;
                    }
                    else
                    {
                        // A break is still needed here because a C# switch section cannot fall
                        // through to default.
                        break;
                    }
                default:
                    break;
            }

            return list;
        }

        public IList GetRoot()
        {
            string strDwRightRoot = UserRight.GetUnitRight();
            IList list = new ArrayList();
            string sql = "";
            // A group is returned only if it has at least one relation row whose node exists in
            // z_nodetree. Because that inner join already requires a row, subcount is at least 1,
            // so haschild is 1 for every returned group. distinct g.* collapses the duplicate rows
            // the joins produce per node.
            sql = "select distinct g.*,(case isnull(ct.subcount,0) when 0 then 0 else 1 end) as haschild from Z_Node_ZENVEREX_Group g inner join Z_Node_ZENVEREX_Group_R gr on g.groupid=gr.groupid inner join z_nodetree n on n.nodeid=gr.nodeid left join (select groupid,count(*) as subcount from Z_Node_ZENVEREX_Group_R group by groupid ) as ct on ct.groupid=g.groupid order by g.pindex ";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    NewOrgTree node = new NewOrgTree();
                    node.NodeType = "Group";
                    node.Group = dr["GroupID"] + "";
                    node.GuiKou = "";
                    node.DmCpt = dr["GroupName"] + "";
                    node.DmCpt = node.DmCpt.Replace("\r\n", "");
                    // A group item uses its GroupID both as Group and as DmCod.
                    node.DmCod = dr["GroupID"] + "";
                    node.DmParentLev = "";
                    node.InpAbr = dr["GroupDesc"] + "";
                    node.InpFrq = dr["PIndex"] + "";
                    node.titlevalue = node.DmCpt;
                    node.titlevalue = node.titlevalue.Replace("\r\n", "");
                    node.HasChildren = (dr["haschild"] + "" == "0" ? false : true);
                    list.Add(node);
                }
            }

            return list;
        }

        public IList GetNodeList(string groupid)
        {
            string strDwRightRoot = UserRight.GetUnitRight();
            string sysnode = UserRight.GetNodeId();
            IList list = new ArrayList();
            string sql = "";
            // Lists the nodes of the group except the current system node, ordered by the group's
            // porder. The caption uses the group-specific NodeName when it is set and falls back
            // to the node's own Name; treejb02 carries the node's tree type value.
            sql = "select distinct n.*,0 as haschild,isnull(gr.NodeName,n.[Name]) as nodeshowname, (case isnull(cjb02.nodeid,'00000000-0000-0000-0000-000000000000') when '00000000-0000-0000-0000-000000000000' then '0' else cjb02.cvalue end ) as treejb02,gr.porder from Z_Nodetree n inner join Z_Node_ZENVEREX_Group_R gr on gr.nodeid=n.nodeid left join ( SELECT distinct z.nodeid,cr.CVALUE FROM S_NODE_CONSTANT_R cr INNER JOIN S_NODE_CONSTANT c ON cr.NODECONSTANTID = c.ID inner join z_nodetree z on z.nodeid=cr.nodeid WHERE  (c.ID='88F4C1E8-1313-4B3E-B36E-817A1009D9BC') ) cjb02 on cjb02.nodeid=n.nodeid where gr.groupid='" + EscapeSql(groupid) + "' and n.nodeid<>'" + sysnode + "' order by gr.porder";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    NewOrgTree node = new NewOrgTree();
                    node.NodeType = "Node";
                    node.GuiKou = "";
                    node.Group = groupid;
                    node.TreeJb02Type = dr["treejb02"] + "";
                    node.Node = dr["NodeID"] + "";
                    node.DmCpt = dr["nodeshowname"] + "";
                    node.DmCpt = node.DmCpt.Replace("\r\n", "");
                    node.DmCod = dr["NodeID"] + "";
                    node.DmParentLev = "";
                    node.InpAbr = dr["FullName"] + "";
                    node.InpFrq = "0";
                    node.titlevalue = node.DmCpt;
                    node.titlevalue = node.titlevalue.Replace("\r\n", "");
                    // Node items are always leaves, matching the constant 0 haschild column in the
                    // query.
                    node.HasChildren = false;
                    list.Add(node);
                }
            }

            return list;
        }
    }
}
