/*
 * Supplies the node-selection page with the current node's name and the posted person data. It
 * also holds helpers that build and read an XML tree of nodes from Z_Node_ZENVEREX_R. GetRoot adds
 * an element for one node, and GetSubNode recursively adds its descendants through ParentID,
 * giving each element NodeID, Name, level and HasChildren attributes. TraverseNode flattens such a
 * tree, and Helper reads attributes back from its elements.
 */
using System;
using System.Data;
using System.Collections;

using System.Xml;

using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.BAP.Util;

namespace SolraDex.GBXXGL.Web.Controller
{
    class ListNodeIDAction : SolraDex.ezWeb.Controller.Action
    {
        public ListNodeIDAction()
        {
        }


        /// <summary>
        /// 加载节点树
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        /// <param name="form"></param>
        /// <param name="mapping"></param>
        /// <returns></returns>
        public override ActionForward Execute(System.Web.HttpRequest request,
            System.Web.HttpResponse response,
            ActionForm form,
            ActionMapping mapping)
        {

            // persons and batchType are passed straight to the page as personid and personname.
            string personid = request["persons"];
            string batchType = request["batchType"];


            string nodeid = UserRight.GetNodeId();
            string name;
            object dbobj;
            bool isPerson = false;
            
                name = string.Empty;
                dbobj = DataSource.ExecuteScalar(string.Format(
                    "select name from z_node_zenverex_r where nodeid='{0}'",
                    nodeid));
                // When the node has no row, ExecuteScalar's null result leaves nodeName empty.
                if (dbobj != null) name = dbobj.ToString();

                form.Ctx.Put("nodeName", name);
                form.Ctx.Put("personname", batchType);
                form.Ctx.Put("personid", personid);
            return mapping.FindForward("success");
        }



        /// <summary>
        /// Adds node nodeid as a child of root only when exactly one row matches, then builds its
        /// subtree. Levels start one above the passed value: GetRoot(doc, root, "N", 0) gives N
        /// level 1 and its children level 2. With no match, root gets HasChildren 0; with more than
        /// one match, nothing is added.
        /// </summary>
        public void GetRoot(XmlDocument doc, XmlElement root, string nodeid, int level)
        {
            if (nodeid != "")
            {
                string strCommand =
                    "select NodeID,Name " +
                    "FROM Z_Node_ZENVEREX_R " +
                    "WHERE (NodeID = '" + nodeid + "')";
                DataTable dt = DataSource.ExecuteQuery(strCommand);
                if (dt.Rows.Count > 0)
                {
                    if (dt.Rows.Count == 1)
                    {
                        DataRow dr = dt.Rows[0];
                        root.SetAttribute("HasChildren", "1");
                        level++;
                        XmlElement ele = doc.CreateElement("node");
                        string sub = dr["NodeID"].ToString();
                        ele.SetAttribute("NodeID", sub);
                        ele.SetAttribute("Name", dr["Name"].ToString());
                        ele.SetAttribute("level", "" + level);
                        root.AppendChild(ele);
                        this.GetSubNode(doc, ele, sub, level);
                    }
                }
                else { root.SetAttribute("HasChildren", "0"); }
            }
        }

        /// <summary>
        /// Appends every node whose ParentID is nodeid below root, one level deeper than level, and
        /// recurses depth-first into each. A node without children gets HasChildren 0. The
        /// recursion ends only at leaves, so the ParentID links must form a tree.
        /// </summary>
        public void GetSubNode(XmlDocument doc, XmlElement root, string nodeid, int level)
        {
            if (nodeid != "")
            {
                string strCommand =
                    "select NodeID,Name " +
                    "FROM Z_Node_ZENVEREX_R " +
                    "WHERE (ParentID = '" + nodeid + "')";
                DataTable dt = DataSource.ExecuteQuery(strCommand);
                if (dt.Rows.Count > 0)
                {
                    level++;
                    root.SetAttribute("HasChildren", "1");
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        DataRow dr = dt.Rows[i];
                        XmlElement ele = doc.CreateElement("node");
                        string sub = dr["NodeID"].ToString();
                        ele.SetAttribute("NodeID", sub);
                        ele.SetAttribute("Name", dr["Name"].ToString());
                        ele.SetAttribute("level", "" + level);

                        root.AppendChild(ele);
                        this.GetSubNode(doc, ele, sub, level);
                    }
                }
                else { root.SetAttribute("HasChildren", "0"); }
            }
        }

        /// <summary>
        /// Returns true when at least one row in Z_Node_ZENVEREX_R has nodeid as its ParentID.
        /// </summary>
        private bool HasChild(string nodeid)
        {
            bool bHasChild = false;
            string strCommand =
                "select NodeID,Name " +
                "FROM Z_Node_ZENVEREX_R " +
                "WHERE (ParentID = '" + nodeid + "')";
            DataTable dt = DataSource.ExecuteQuery(strCommand);
            if (dt.Rows.Count > 0)
            {
                bHasChild = true;
            }
            return bHasChild;
        }

        /// <summary>
        /// Adds node and then its descendants in pre-order, so each element comes before its
        /// children in all. Every child node is cast to XmlElement, which holds for trees built by
        /// GetRoot and GetSubNode.
        /// </summary>
        public void TraverseNode(IList all, XmlElement node)
        {
            all.Add(node);
            foreach (XmlElement e in node.ChildNodes)
            {
                TraverseNode(all, e);
            }
        }

        /// <summary>
        /// Attribute readers for the elements of the node tree.
        /// </summary>
        public class Helper
        {
            public int ParseInt(string val)
            {
                return int.Parse(val);
            }
            /// <summary>
            /// Throws when the level attribute is missing or is not an integer.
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

    }
}
