/*
 * Serves the upper levels of the organisation tree and routes deeper requests to the unit-tree
 * classes. GetSubNode returns the node groups for the root and the nodes of a group for "Group".
 * For node and unit types it asks NewOrgTreeGWYSCAction for the node's tree type, then delegates
 * to NewDWTreeDAO when that type is "0" or to NewOrgTreeGWYSCDAO when it is "1". Every branch
 * returns an ArrayList of NewOrgTreeGWYSC objects whose NodeType is one of the values this switch
 * accepts.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace SolraDex.Query.Web.Controller
{
    /// <summary>
    /// 功能：组织树程序集显示及单位显示(非ballast树相关的)
    /// 
    /// 在Ballast树的基础上修改
    /// Ballast树的方法就是一个
    /// GetSubNode,这里重写
    /// </summary>
    public class NewNodeGroupGWYSCDAO
    {
        public NewNodeGroupGWYSCDAO()
        {
        }

        /// <summary>
        /// Doubles single quotes for use inside a '...' literal; null passes through and prints as
        /// empty text.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        #region 获取组织树子节点_通用方法 GetSubNode
        public IList GetSubNode(string nodetype,string groupid,string nodeid,string GuiKou,string DwDmCode,string Isvirtual)
        {
            IList al = new ArrayList();
            // "Root" or "" gives the groups and "Group" gives the nodes of groupid. Unknown types,
            // null included, leave the list empty.
            switch (nodetype)
            {
                case "Root":
                case "":
                    al = GetRoot();
                    break;
                case "Group":
                    al = GetNodeList(groupid);
                    break;
                case "Node":
                case "GK":
                case "DW":
                case "DW_V":
                    NewOrgTreeGWYSCAction act = new NewOrgTreeGWYSCAction();
                    // The tree type is looked up from nodeid on every call rather than taken from
                    // the request. Any value other than "0" or "1" leaves the list empty.
                    string TreeJB02Type = act.GetNodeJb02Type(nodeid);
                    if (TreeJB02Type == "0")
                    {
                        NewDWTreeDAO dao = new NewDWTreeDAO();
                        al = dao.GetSubNode(nodetype, DwDmCode, nodeid, groupid);
                    }
                    else if (TreeJB02Type == "1")
                    {
                            // Anything but "1", such as null, "" or "true", is passed on as "0",
                            // and NewOrgTreeGWYSCDAO tests only for "1" under "GK". Of the four
                            // types routed here, that class handles GK, DW and DW_V, so "Node"
                            // yields an empty list there.
                            Isvirtual = (Isvirtual == "1" ? "1" : "0");
                            NewOrgTreeGWYSCDAO dao = new NewOrgTreeGWYSCDAO();
                            al = dao.GetSubNode(nodetype, GuiKou, DwDmCode, Isvirtual, nodeid, groupid);
                    }
                    break;
            }
            return al;
        } 
        #endregion

        #region 获取role中的组织树数据源(规则:root)
        /// <summary>
        /// 获取role中的组织树数据源(规则:root)
        /// </summary>
        /// <returns></returns>
        public IList GetRoot()
        {
            string strRol = SolraDex.GBXXGL.Web.UserRightGWYSC.GetUnitRight();
            IList al = new ArrayList();
            // Lists the groups that have at least one link in Z_Node_ZENVEREX_Group_R to an
            // existing z_nodetree row, ordered by pindex. Because that inner join already requires
            // a link, the left-joined link count is at least 1, so haschild is 1 for each returned
            // group.
            string Sql = "select distinct g.*,(case isnull(ct.subcount,0) when 0 then 0 else 1 end) as haschild from Z_Node_ZENVEREX_Group g inner join Z_Node_ZENVEREX_Group_R gr on g.groupid=gr.groupid inner join z_nodetree n on n.nodeid=gr.nodeid left join (select groupid,count(*) as subcount from Z_Node_ZENVEREX_Group_R group by groupid ) as ct on ct.groupid=g.groupid order by g.pindex ";
            DataTable dt = DataSource.ExecuteQuery(Sql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow datarow in dt.Rows)
                {
                    NewOrgTreeGWYSC node = new NewOrgTreeGWYSC();
                    node.NodeType = "Group";
                    node.Group = "" + datarow["GroupID"];
                    node.GuiKou = "";

                    node.DmCpt = "" + datarow["GroupName"];
                    node.DmCpt = node.DmCpt.Replace("\r\n", "");
                    // GroupID fills both Group and DmCod, GroupDesc goes to InpAbr and PIndex to
                    // InpFrq. The title equals the label.
                    node.DmCod = "" + datarow["GroupID"];
                    node.DmParentLev ="";
                    node.InpAbr = "" + datarow["GroupDesc"];
                    node.InpFrq = "" + datarow["PIndex"];
                    node.titlevalue = node.DmCpt;
                    node.titlevalue = node.titlevalue.Replace("\r\n", "");
                    node.HasChildren =!("" + datarow["haschild"]).Equals("0");
                    al.Add(node);
                }
            }
            return al;
        } 
        #endregion

        #region 获取组织机构程序集中机构单位集合(规则: 获取当前角色的树集合的对应的元素集合)
        /// <summary>
        /// 获取程序集中机构单位集合
        /// </summary>
        /// <param name="groupid"></param>
        /// <returns></returns>
        public IList GetNodeList(string groupid)
        {
            string strRol = SolraDex.GBXXGL.Web.UserRightGWYSC.GetUnitRight();
            string nodeidzx = SolraDex.GBXXGL.Web.UserRightGWYSC.GetNodeId();
            IList al = new ArrayList();
            // Takes the nodes linked to groupid in gr.porder order, skipping the node returned by
            // GetNodeId. The label is the group-specific NodeName when present, otherwise the
            // node's Name. treejb02 is the cvalue of the node's row for one fixed constant in
            // S_NODE_CONSTANT_R, or '0' when the node has no such row. haschild is the constant 0,
            // so every node comes back with HasChildren false.
            string Sql = "select distinct n.*,0 as haschild,isnull(gr.NodeName,n.[Name]) as nodeshowname, (case isnull(cjb02.nodeid,'00000000-0000-0000-0000-000000000000') when '00000000-0000-0000-0000-000000000000' then '0' else cjb02.cvalue end ) as treejb02,gr.porder from Z_Nodetree n inner join Z_Node_ZENVEREX_Group_R gr on gr.nodeid=n.nodeid left join ( SELECT distinct z.nodeid,cr.CVALUE FROM S_NODE_CONSTANT_R cr INNER JOIN S_NODE_CONSTANT c ON cr.NODECONSTANTID = c.ID inner join z_nodetree z on z.nodeid=cr.nodeid WHERE  (c.ID='88F4C1E8-1313-4B3E-B36E-817A1009D9BC') ) cjb02 on cjb02.nodeid=n.nodeid where gr.groupid='" + EscapeSql(groupid) + "' and n.nodeid<>'" + EscapeSql(nodeidzx) + "' order by gr.porder";
            DataTable dt = DataSource.ExecuteQuery(Sql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow datarow in dt.Rows)
                {
                    NewOrgTreeGWYSC node = new NewOrgTreeGWYSC();
                    node.NodeType = "Node";
                    node.GuiKou = "";
                    node.Group = groupid;
                    node.TreeJb02Type = "" + datarow["treejb02"];
                    node.Node = "" + datarow["NodeID"];

                    node.DmCpt = "" + datarow["nodeshowname"] ;
                    node.DmCpt = node.DmCpt.Replace("\r\n", "");
                    node.DmCod = "" + datarow["NodeID"];
                    node.DmParentLev = "";
                    node.InpAbr = "" + datarow["FullName"];
                    node.InpFrq = "0";
                    node.titlevalue = node.DmCpt;
                    node.titlevalue = node.titlevalue.Replace("\r\n", "");
                    node.HasChildren =!("" + datarow["haschild"]).Equals("0");
                    al.Add(node);
                }
            }
            return al;
        } 
        #endregion
    }
}
