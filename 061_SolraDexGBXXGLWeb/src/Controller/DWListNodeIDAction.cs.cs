/*
 * Prepares a page listing units for the current role. Execute reads the posted unit ids and batch
 * type, looks up the name of the role returned by UserRight.GetNodeId, and puts all three into the
 * form context. The class also holds helpers that build an XML tree of role nodes from
 * Z_Node_ZENVEREX_R. GetRoot adds one node under a root element and hands off to GetSubNode, which
 * recursively appends children by ParentID and sets HasChildren and level on each element.
 * TraverseNode flattens such a tree into a list, and the nested Helper reads attributes from
 * XmlElement objects.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Xml;
namespace SolraDex.GBXXGL.Web.Controller
{
    class DWListNodeIDAction : Action
    {
        public DWListNodeIDAction() { }


        public class Helper
        {
            /// <summary>
            /// int.Parse throws on null, empty or non-numeric text.
            /// </summary>
            public int ParseInt(string val)
            {
                return int.Parse(val);
            }
            /// <summary>
            /// A missing level attribute comes back from GetAttribute as an empty string, so
            /// int.Parse throws.
            /// </summary>
            public int GetLevel(XmlElement ele)
            {
                return int.Parse(ele.GetAttribute("level"));
            }

            public string GetTempID(XmlElement ele)
            {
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
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Both values are null when their parameters are absent, and they are stored as they
            // are.
            string dws = request["DWs"]; //来源于批量预览或者是员工界面维度列表已加载单位
            string batchtype = request["batchType"];//来源于批量预览时选择的类别

            string nodeid = UserRight.GetNodeId();//当前角色id

            string strnodename = string.Empty;

            // Only the first column of the first row is used. A null result leaves the role name
            // empty.
            object obj = DataSource.ExecuteScalar(string.Format("select name from z_node_zenverex_r where nodeid='{0}'", nodeid));
            if (obj != null)
                strnodename = obj.ToString();

            #region
            bool ishavedw = false;
            #endregion
            form.Ctx.Put("nodeName",strnodename ); 
            form.Ctx.Put("dwname", batchtype);
            form.Ctx.Put("dwid", dws);
            return mapping.FindForward("success");
        }
        /// <summary>
        /// Starts a tree from one node. It looks up nodeid and, when exactly one row matches,
        /// appends it to root as a node element whose level is one higher than the level passed in,
        /// then lets GetSubNode add its descendants. Called with level 0, the node gets level 1 and
        /// its children level 2. An empty nodeid does nothing, no match sets HasChildren="0" on
        /// root, and more than one match leaves root untouched.
        /// </summary>
        public void GetRoot(XmlDocument doc, XmlElement root, string nodeid, int level)
        {
            if (nodeid != "")
            {
                string sqlstr = "select NodeID,Name FROM Z_Node_ZENVEREX_R WHERE (NodeID = '" + nodeid + "')";
                DataTable dtroot = DataSource.ExecuteQuery(sqlstr);
                if (dtroot.Rows.Count > 0)
                {
                    if (dtroot.Rows.Count == 1)
                    {
                        DataRow drroot = dtroot.Rows[0];
                        //判断根节点是否有子节点
                        root.SetAttribute("HasChildren", "1");
                        level++;
                        XmlElement treeNode = doc.CreateElement("node");
                        string curnodeid = drroot["NodeID"].ToString();
                        treeNode.SetAttribute("NodeID", curnodeid);
                        treeNode.SetAttribute("Name", drroot["Name"].ToString());
                        treeNode.SetAttribute("level", level.ToString());
                        root.AppendChild(treeNode);
                        //递归
                        GetSubNode(doc, treeNode, curnodeid, level);
                    }
                }
                else
                {
                    root.SetAttribute("HasChildren", "0");
                }
            }
        }
        /// <summary>
        /// Appends every row whose ParentID equals nodeid as a node element carrying NodeID, Name
        /// and level, then recurses into each child. A node without children gets HasChildren="0".
        /// The recursion stops only where a node has no children, so the ParentID links must not
        /// form a cycle.
        /// </summary>
        public void GetSubNode(XmlDocument doc, XmlElement root, string nodeid, int level)
        {
            if (nodeid != "")
            {
                string sqlstr = "select NodeID,Name FROM Z_Node_ZENVEREX_R WHERE (ParentID = '" + nodeid + "')";
                DataTable dtnode = DataSource.ExecuteQuery(sqlstr);
                if (dtnode.Rows.Count > 0)
                {
                    // Level is raised once before the loop, so all siblings share the same level.
                    level++;
                    root.SetAttribute("HasChildren", "1");
                    for (int i = 0; i < dtnode.Rows.Count; i++)
                    {
                        DataRow drchild = dtnode.Rows[i];
                        XmlElement childnode = doc.CreateElement("node");
                        string curnodeid = drchild["NodeID"].ToString();
                        childnode.SetAttribute("NodeID", curnodeid);
                        childnode.SetAttribute("Name", drchild["Name"].ToString());
                        childnode.SetAttribute("level", level.ToString());
                        root.AppendChild(childnode);
                        //递归
                        GetSubNode(doc, childnode, curnodeid, level);
                    }
                }
                else
                {
                    root.SetAttribute("HasChildren", "0");
                }
            }            
        }

        /// <summary>
        /// 判断节点是否有子节点
        /// </summary>
        /// <param name="nodeid"></param>
        /// <returns></returns>
        private bool HasChild(string nodeid)
        {
            bool isHas = false;

            string sqlstr = "select NodeID,Name FROM Z_Node_ZENVEREX_R WHERE (ParentID = '" + nodeid + "')";
            DataTable dt = DataSource.ExecuteQuery(sqlstr);
            if (dt.Rows.Count > 0)
            {
                isHas = true;
            }
            return isHas;
        }

        /// <summary>
        /// 遍历子结点
        /// </summary>
        /// <param name="all"></param>
        /// <param name="node"></param>
        public void TraverseNode(IList all, XmlElement node)
        {            
            all.Add(node);
            foreach (XmlElement ele in node.ChildNodes)
            {
                TraverseNode(all, ele);
            }
        }

    }
}
