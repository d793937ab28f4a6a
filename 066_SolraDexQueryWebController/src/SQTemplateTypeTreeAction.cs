/*
 * Builds a tree of query template types for a page, starting at one node and walking down through
 * its descendants. Execute works out the starting node. GetRoot then adds that node under a
 * synthetic "nodes" root. GetSubNode recursively appends children from BAP_CT_QUERY_TEMPLATE_TYPE,
 * filtered by the user's template-type rights unless the session ID is "2000". TraverseNode
 * flattens the XML tree into a pre-order list, which is stored in the form context together with a
 * Helper.
 */
using System;
using System.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Xml;
using System.Collections;
using SolraDex.GBXXGL.Web;

namespace SolraDex.Query.Web.Controller
{
    internal class SQTemplateTypeTreeAction : SolraDex.ezWeb.Controller.Action
    {
        public SQTemplateTypeTreeAction()
        {
        }
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string nodeid = QueryWebCommon.GetContextValue(request, form, "nodeid");

            // A non-empty codevalue takes precedence: it is mapped to a code ID that replaces any
            // nodeid given directly.
            string codevalue = QueryWebCommon.GetContextValue(form, request, "codevalue");

            if (codevalue != "")
            {
                TemplateTypeListAction ctMgr = new TemplateTypeListAction();
                nodeid = ctMgr.GetCodeIDByCodeValue(codevalue);
            }
            // With no node ID, nothing is put into the context, yet the "success" forward is still
            // returned.
            if (nodeid != "")
            {
                XmlDocument doc = new XmlDocument();

                XmlElement root = doc.CreateElement("nodes");
                // 级别
                int level = 0;
                root.SetAttribute("level", level.ToString());
                root.SetAttribute("CodeName", "root");   //定义类别名
                                                         //递归获取XML
                GetRoot(doc, root, nodeid, level);
                //遍历XML树
                IList treenodes = new ArrayList();
                // The list begins with the synthetic root itself. Each node then comes before its
                // children, and siblings follow in pindex order.
                TraverseNode(treenodes, root);
                form.Ctx.Put("typenodes", treenodes);

                form.Ctx.Put("helper", new Helper());
            }
            return mapping.FindForward("success");
        }

        /// <summary>
        /// Looks up the starting node by CodeID. Only when exactly one row matches is it appended
        /// at level 1, and its children are then walked. With no match the root is marked
        /// HasChildren "0"; with several matches nothing is appended or marked.
        /// </summary>
        public void GetRoot(XmlDocument doc, XmlElement root, string nodeid, int level)
        {
            if (nodeid != "")
            {
                // 构造返回给界面的XML
                String sql = "select * from BAP_CT_QUERY_TEMPLATE_TYPE where CodeID='" + SqlText(nodeid) + "'";
                DataTable datatable = DataSource.ExecuteQuery(sql);
                if (datatable.Rows.Count > 0)
                {
                    if (datatable.Rows.Count == 1)
                    {
                        DataRow row = datatable.Rows[0];

                        //有子节点
                        root.SetAttribute("HasChildren", "1");
                        level++;

                        XmlElement item = doc.CreateElement("node");

                        string mynodeid = row["CodeID"].ToString();
                        item.SetAttribute("CodeID", mynodeid);
                        item.SetAttribute("CodeName", row["CodeName"].ToString());
                        item.SetAttribute("ParentID", row["ParentID"].ToString());
                        item.SetAttribute("PIndex", row["PIndex"].ToString());
                        item.SetAttribute("level", level.ToString());

                        root.AppendChild(item);

                        GetSubNode(doc, item, mynodeid, level);
                    }
                }
                else
                {
                    //无子节点
                    root.SetAttribute("HasChildren", "0");
                }

            }
        }

        /// <summary>
        /// Appends every permitted child of nodeid in pindex order and recurses into each, so a
        /// depth-first walk builds the whole subtree. Level is raised once before the loop, so
        /// siblings share one level: the starting node is 1, its children 2 and its grandchildren
        /// 3.
        /// </summary>
        public void GetSubNode(XmlDocument doc, XmlElement root, string nodeid, int level)
        {
            if (nodeid != "")
            {
                string loginid = Convert.ToString(System.Web.HttpContext.Current.Session["System_ID"]);
                string sql = "select ctype.* from BAP_CT_QUERY_TEMPLATE_TYPE ctype ";
                if (loginid != "2000")
                {
                    sql += "inner join (" + UserRight.GetTemplateTypeRight() + ") rt on rt.codeid=ctype.codeid ";
                }
                // Excluding a CodeID equal to nodeid stops a row that names itself as its own
                // parent from recursing into itself without end.
                sql += "where ctype.ParentID='" + SqlText(nodeid) + "' and ctype.CodeID<>'" + SqlText(nodeid) + "' ";
                sql += " order by ctype.pindex ";

                DataTable datatable = DataSource.ExecuteQuery(sql);
                if (datatable.Rows.Count > 0)
                {
                    level++;
                    //有子节点
                    root.SetAttribute("HasChildren", "1");
                    for (int i = 0; i < datatable.Rows.Count; i++)
                    {
                        DataRow drRow = datatable.Rows[i];
                        XmlElement item = doc.CreateElement("node");

                        string mynodeid = drRow["CodeID"].ToString();
                        item.SetAttribute("CodeID", mynodeid);
                        item.SetAttribute("CodeName", drRow["CodeName"].ToString());
                        item.SetAttribute("ParentID", drRow["ParentID"].ToString());
                        item.SetAttribute("PIndex", drRow["PIndex"].ToString());
                        item.SetAttribute("level", level.ToString());

                        root.AppendChild(item);

                        GetSubNode(doc, item, mynodeid, level);
                    }
                }
                else
                {
                    //无子节点
                    root.SetAttribute("HasChildren", "0");
                }

            }
        }

        /// <summary>
        /// 加上节点是否有子节点
        /// </summary>
        private bool HasChild(string nodeid)
        {
            bool r = false;
            // The result is true when at least one row other than the node itself lists the node
            // as its parent.
            string sql = "select * from BAP_CT_QUERY_TEMPLATE_TYPE where ParentID='" + SqlText(nodeid) + "' and CodeID<>'" + SqlText(nodeid) + "' order by pindex ";
            DataTable datatable = DataSource.ExecuteQuery(sql);
            if (datatable.Rows.Count > 0)
            {
                r = true;
            }
            return r;
        }

        public void TraverseNode(IList all, XmlElement node)
        {
            all.Add(node);
            // Only elements are ever appended to the tree, so every child node can be read as an
            // XmlElement.
            foreach (XmlElement child in node.ChildNodes)
            {
                TraverseNode(all, child);
            }
        }

        // 转义SQL字符串中的单引号
        private static string SqlText(string value)
        {
            // Each single quote is doubled so the value stays inside its quoted SQL literal,
            // turning a'b into a''b; null yields an empty string.
            return value == null ? "" : value.Replace("'", "''");
        }

    }

}
