/*
 * Serves one level of the node tree. After SessionSet.InitSession, parentNodeID, underall and root
 * are read from the request and, where empty, from the context. With no parentNodeID the error
 * forward is returned. A root of 1 returns just the node itself; anything else returns its
 * children, each row carrying nodeid, name, fullname and hasChild for the view as Nodes.
 */
using System;
using System.Web;
using System.Web.SessionState;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.User.Data;
using System.Data;
using SolraDex.Dyxxgl.Web.Common;
using NVelocity.Context;
namespace SolraDex.Dyxxgl.Web.PartyPerson
{
    /// <summary>
    /// 节点树控制器
    /// </summary>
    public class NodeTreeAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            AbstractContext context = (AbstractContext)form.Ctx;
            SolraDex.Dyxxgl.Web.Common.SessionSet.InitSession();
            string parentNodeID = request["parentNodeID"] ?? "";
            string underall = request["underall"] ?? "";
            string root = request["root"] ?? "";

            if (root == "")
            {
                root = string.Concat(context.Get("root"));
            }

            if (underall == "")
            {
                underall = string.Concat(context.Get("underall"));
            }

            // string.Concat turns a null context value into an empty string. A parentNodeID absent
            // from both sources therefore ends up empty and hits the error forward.
            if (parentNodeID == "" || parentNodeID == null)
            {
                parentNodeID = string.Concat(context.Get("parentNodeID"));
            }

            if (parentNodeID == "" || parentNodeID == null)
            {
                return mapping.FindForward("error");
            }

            if (root == "1")
            {
                context.Put("Nodes", this.GetRootNode(parentNodeID));
            }
            else
            {
                context.Put("Nodes", this.GetNodesByParentNodeID(parentNodeID));
            }

            return (mapping.FindForward("success"));
        }

        /// <summary>
        /// 获取查询节点树根节点
        /// </summary>
        /// <param name="strNodedid"></param>
        /// <returns></returns>
        public DataTable GetRootNode(string strNodedid)
        {
            // hasChild comes from the dbo.nodeHaschild function; an unknown id gives an empty
            // table.
            string strSql = "select nodeid,name,fullname, dbo.nodeHaschild(nodeid ) as hasChild  from z_nodetree where Nodeid='" + (strNodedid ?? "").Replace("'", "''") + "' ";
            DataTable dt = Data.DataSource.ExecuteQuery(strSql);
            return dt;
        }

        /// <summary>
        /// 获取查询节点树子节点
        /// </summary>
        /// <param name="strNodedid"></param>
        /// <returns></returns>
        public DataTable GetNodesByParentNodeID(string strNodedid)
        {
            // The inner join drops children with no Z_NodeTree_PartyMove row, and only rows with
            // IsExist_MoveParty=1 are kept, ordered by porder then fullname. IsExist_childNode is
            // cast to int for hasChild.
            string strSql = "select n.nodeid,name,fullname,cast(v.IsExist_childNode as int) as hasChild from z_nodetree as n inner join Z_NodeTree_PartyMove as v on n.nodeID=v.nodeID where n.ParentID = '" + (strNodedid ?? "").Replace("'", "''") + "' and v.IsExist_MoveParty=1 order by porder,fullname";
            DataTable dt = Data.DataSource.ExecuteQuery(strSql);
            return dt;
        }
    }
}
