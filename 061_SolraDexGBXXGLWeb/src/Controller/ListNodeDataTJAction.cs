/*
 * Builds an XML tree of organisation nodes starting at the logged-in node, attaches per-node
 * maintenance counts from GetNodeDataTj, and hands the tree to the view as a flat list. Execute
 * creates a "nodes" root at level 0. GetRoot then adds the login node at level 1, and GetSubNode
 * recurses down ParentID links, going one level deeper each time. When the request carries a flag
 * parameter, GetRoot empties Z_NodeDataTJLog once, and then every visited node gets one inserted
 * log row that is reported through ObbevikCommon. TraverseNode flattens the tree in pre-order, and
 * Helper gives the template typed access to element attributes.
 */
using System;
using System.Collections.Generic;
using SolraDex.ezWeb.Action;
using System.Web;
using System.Data;
using System.Xml;
using System.Collections;
using SolraDex.GBXXGL.Data;

namespace SolraDex.GBXXGL.Web.Controller
{
    class ListNodeDataTJAction : SolraDex.ezWeb.Controller.Action
    {
        public ListNodeDataTJAction()
        {

        }

        //节点维护数据统计
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // An empty node id skips tree building entirely. The view then gets no "typenodes" or
            // "helper" values, but the "success" forward is still returned.
            String nodeid = UserRight.GetNodeId();
            string systemID = UserRight.GetSysID();//当前系统编码
            // Only the parameter's presence matters: the later checks compare against null, so any
            // value, even an empty string, turns saving on.
            String flag = request["flag"];//flag为空，不自动保存统计数据
            if (nodeid != "")
            {
                XmlDocument doc = new XmlDocument();
                XmlElement root = doc.CreateElement("nodes");
                int level = 0;
                // The root is level 0, so the login node becomes level 1, its children level 2,
                // and so on.
                root.SetAttribute("level", level + "");
                root.SetAttribute("CodeName", "root");
                //节点数信息
                GetRoot(doc, root, nodeid, level, flag);

                IList arr = new ArrayList();
                // Pre-order: the root element itself comes first, and each node is followed by its
                // whole subtree, so list order matches a top-to-bottom tree display.
                TraverseNode(arr, root);
                form.Ctx.Put("typenodes", arr);
                form.Ctx.Put("helper", new Helper());
            }

            return mapping.FindForward("success");
        }

        private void GetRoot(XmlDocument doc, XmlElement root, string nodeid, int level, String flag)
        {
            if (nodeid != "")
            {   //根据父节点，找到它的所有子节点，区县级共用一张表Z_Node_ZENVEREX_R
                // The node is matched on its own NodeID rather than ParentID, so this fetches the
                // login node's row, not its children.
                string strSQL = "select NodeID,Name FROM Z_Node_ZENVEREX_R WHERE (NodeID = '" + nodeid + "')";
                DataTable tab = DataSource.ExecuteQuery(strSQL);
                //最多一条数据
                if (tab.Rows.Count > 0)
                {
                    // If more than one row matches, nothing is added and the root gets no
                    // HasChildren attribute at all.
                    if (tab.Rows.Count == 1)
                    {
                        DataRow row = tab.Rows[0];
                        // The root is marked as having children because the login node is about to
                        // be attached beneath it.
                        root.SetAttribute("HasChildren", "1");
                        //节点数信息
                        level++;
                        XmlElement node = doc.CreateElement("node");
                        String strNodeID = row["NodeID"].ToString();
                        node.SetAttribute("NodeID", strNodeID);
                        node.SetAttribute("Name", row["Name"].ToString());
                        node.SetAttribute("level", level + "");
                        // The counts use the nodeid argument, which equals strNodeID here because
                        // the row was selected by that id.
                        GetNodeDataTj dataTj = new GetNodeDataTj(nodeid);
                        //获取人员数
                        node.SetAttribute("PersonsCount", dataTj.PersonsCount + "");
                        //获取单位数
                        node.SetAttribute("UnitsCount", dataTj.UnitsCount + "");
                        //获取在编人员在库库内数
                        node.SetAttribute("ZaiRenCount", dataTj.ZaiRenCount + "");
                        //获取员额人员数
                        node.SetAttribute("YuanRenCount", dataTj.YuanRenCount + "");
                        //获取离退休人员数
                        node.SetAttribute("LiTuiCount", dataTj.LiTuiCount + "");
                        //获取数据维护情况，UnitsCount + PersonsCount + ZaiRenCount + YuanRenCount + LiTuiCount
                        node.SetAttribute("TJConditions", dataTj.TJConditions + "");
                        root.AppendChild(node);

                        //如果flag不为空，自动保存统计数据到Z_NodeDataTJLog
                        if (flag != null)
                        {
                            //清掉Z_NodeDataTJLog中所有的数据
                            string delStr = "delete from Z_NodeDataTJLog";
                            // This delete runs only here, once per request at the top node. The
                            // log therefore holds only the rows inserted during this traversal.
                            DataSource.ExecuteNonQuery(delStr);

                            String nodeID2 = node.GetAttribute("NodeID");
                            string PersonsCount = node.GetAttribute("PersonsCount");
                            string UnitsCount = node.GetAttribute("UnitsCount");
                            string ZaiRenCount = node.GetAttribute("ZaiRenCount");
                            string YuanRenCount = node.GetAttribute("YuanRenCount");
                            string LiTuiCount = node.GetAttribute("LiTuiCount");
                            string TJConditions = node.GetAttribute("TJConditions");
                            // The insert selects from Z_NodeDataTJLog itself so that {0} can
                            // compute max(Id)+1. Because the select has an aggregate and no GROUP
                            // BY, it yields one row even on an empty table; max(Id) is then NULL
                            // and the CASE gives 1. Example: after the delete, the login node gets
                            // Id 1 and its first child gets Id 2.
                            string insertStr = "insert into Z_NodeDataTJLog (ID,NodeID,UnitsCount,PersonsCount,ZaiRenCount,YuanRenCount,LiTuiCount,TJDate,systemid,TJConditions)"
                                + " select {0},'{1}',{2},{3},{4},{5},{6},'{7}',{8},'{9}' from Z_NodeDataTJLog"
                                ;
                            try
                            {
                                // TJDate is DateTime.Now formatted by its default ToString inside
                                // quotes. The systemid column always receives the literal 1011,
                                // and the systemID read in Execute is not used here.
                                DataSource.ExecuteNonQuery(string.Format(insertStr, new object[] {" case  when max (Id) >0  then max (Id)+1  else  1  end  as id ", nodeID2, UnitsCount, PersonsCount, ZaiRenCount, YuanRenCount, LiTuiCount, DateTime.Now, 1011, TJConditions }));
                                // Reporting happens only after a successful insert. If either call
                                // throws, the exception is discarded and the traversal continues
                                // into GetSubNode.
                                ObbevikCommon.DataReportDoObbevik(new String[] { nodeID2 }, "Z_NodeDataTJLog", null, new SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[]{ SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.HandTypeInsert },"上报本地数据维护情况");

                            }
                            catch (Exception e)
                            {
                            }
                        }

                        //获取子节点
                        GetSubNode(doc, node, strNodeID, level,flag);
                    }
                }
                else
                {
                    // No row exists for the login node, so the tree stays as the bare root marked
                    // as childless.
                    root.SetAttribute("HasChildren", "0");
                }
            }
        }

        //递归获取子节点的数据
        public void GetSubNode(XmlDocument doc, XmlElement root, string nodeid, int level,String flag)
        {
            // An empty id stops without setting HasChildren. Otherwise the recursion ends at a
            // node whose query returns no children.
            if (nodeid != "")
            {
                //根据节点id找到子节点
                string strSQL = "select NodeID,Name FROM Z_Node_ZENVEREX_R WHERE (ParentID = '" + nodeid + "')";
                DataTable tab = DataSource.ExecuteQuery(strSQL);
                //有子节点
                if (tab.Rows.Count > 0)
                {
                    // Level is raised once per call, so all siblings share parent level + 1. It is
                    // passed by value, so recursion into one child does not shift its siblings.
                    level++;
                    root.SetAttribute("HasChildren", "1");
                    for (int i = 0; i < tab.Rows.Count; i++)
                    {
                        DataRow row = tab.Rows[i];
                        //构造节点
                        XmlElement node = doc.CreateElement("node");
                        String strNodeID = row["NodeID"].ToString();
                        node.SetAttribute("NodeID", strNodeID);
                        node.SetAttribute("Name", row["Name"].ToString());
                        node.SetAttribute("level", level + "");

                        // Unlike in GetRoot, the counts here are fetched with the child's own id.
                        GetNodeDataTj dataTj = new GetNodeDataTj(strNodeID);
                        //获取人员数
                        node.SetAttribute("PersonsCount", dataTj.PersonsCount + "");
                        //获取单位数
                        node.SetAttribute("UnitsCount", dataTj.UnitsCount + "");
                        //获取在编人员在库库内数
                        node.SetAttribute("ZaiRenCount", dataTj.ZaiRenCount + "");
                        //获取员额人员数
                        node.SetAttribute("YuanRenCount", dataTj.YuanRenCount + "");
                        //获取离退休人员数
                        node.SetAttribute("LiTuiCount", dataTj.LiTuiCount + "");
                        //获取数据维护情况，UnitsCount + PersonsCount + ZaiRenCount + YuanRenCount + LiTuiCount
                        node.SetAttribute("TJConditions", dataTj.TJConditions + "");
                        root.AppendChild(node);
                        //如果flag不为空，自动保存统计数据到Z_NodeDataTJLog
                        if (flag != null)
                        {
                            // No delete here: child rows are appended to the log that GetRoot
                            // already emptied.
                            String nodeID2 = node.GetAttribute("NodeID");
                            string PersonsCount = node.GetAttribute("PersonsCount");
                            string UnitsCount = node.GetAttribute("UnitsCount");
                            string ZaiRenCount = node.GetAttribute("ZaiRenCount");
                            string YuanRenCount = node.GetAttribute("YuanRenCount");
                            string LiTuiCount = node.GetAttribute("LiTuiCount");
                            string TJConditions = node.GetAttribute("TJConditions");
                            string insertStr = "insert into Z_NodeDataTJLog (ID,NodeID,UnitsCount,PersonsCount,ZaiRenCount,YuanRenCount,LiTuiCount,TJDate,systemid,TJConditions)"
                                + " select {0},'{1}',{2},{3},{4},{5},{6},'{7}',{8},'{9}' from Z_NodeDataTJLog"
                                ;
                            try
                            {
                                // Same max(Id)+1 scheme as in GetRoot, so Ids follow the pre-order
                                // visiting sequence: 1 for the login node, then 2, 3 and so on.
                                DataSource.ExecuteNonQuery(string.Format(insertStr, new object[] {" case  when max (Id) >0 "
                                    +" then max (Id)+1  else  1  end  as id ", nodeID2, UnitsCount, PersonsCount, ZaiRenCount, YuanRenCount, LiTuiCount, DateTime.Now, 1011, TJConditions }));
                                ObbevikCommon.DataReportDoObbevik(new String[] { nodeID2 }, "Z_NodeDataTJLog", null, new SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[]{ SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.HandTypeInsert }, "上报本地数据维护情况");
                            }
                            catch (Exception e)
                            {
                            }
                        }

                        //递归
                        GetSubNode(doc, node, strNodeID, level, flag);
                    }
                }
                else
                {
                    // A leaf node: it is marked childless and the recursion stops here.
                    root.SetAttribute("HasChildren", "0");
                }
            }
        }

        //目前用于获取：该单位是否有子单位
        //获取该节点是否有子节点 possible values:1,0
        bool HasChild(string nodeid)
        {
            // Returns true when at least one row has this node as ParentID. It uses the same child
            // query as GetSubNode but only counts the rows.
            bool ret = false;
            string strSQL = "select NodeID,Name FROM Z_Node_ZENVEREX_R WHERE (ParentID = '" + nodeid + "')";
            DataTable tab = DataSource.ExecuteQuery(strSQL);
            if (tab.Rows.Count > 0)
            {
                ret = true;
            }
            return ret;
        }

        public void TraverseNode(IList all, XmlElement node)
        {
            // The node is added before its children, which gives the pre-order sequence the view
            // relies on.
            all.Add(node);
            // The tree builders append only elements, and attributes are not child nodes, so every
            // child here is an XmlElement.
            foreach (XmlElement e in node.ChildNodes)
            {
                TraverseNode(all, e);
            }
        }

        /// <summary>
        /// Stateless accessors the template calls through the "helper" context entry.
        /// </summary>
        public class Helper
        {
            public int ParseInt(string val)
            {
                // int.Parse throws on null, empty or non-numeric text.
                return int.Parse(val);
            }

            public int GetLevel(XmlElement ele)
            {
                // Every element built in this class carries a level attribute, root included, so
                // this works for each entry of "typenodes".
                return int.Parse(ele.GetAttribute("level"));
            }

            public string GetTempID(XmlElement ele)
            {
                // GetAttribute returns an empty string for a missing attribute, and the elements
                // built here never set id, desc, parentid or type, so these four accessors return
                // "" for them.
                return ele.GetAttribute("id") ?? "";
            }
            public string GetDesc(XmlElement ele)
            {
                return ele.GetAttribute("desc") ?? "";
            }

            public string GetParentID(XmlElement ele)
            {
                return ele.GetAttribute("parentid") ?? "";
            }

            public string GetType(XmlElement ele)
            {
                return ele.GetAttribute("type") ?? "";
            }
        }
    }
}
