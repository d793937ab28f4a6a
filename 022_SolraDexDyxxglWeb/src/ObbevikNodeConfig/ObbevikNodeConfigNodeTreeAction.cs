/*
 * Supplies one level of the node tree to the view. Execute takes parentNodeID, underall and root
 * from the request, falling back to values already in the form context. It then puts into "Nodes"
 * either the single row for that node (root = "1") or its direct children. Both queries return
 * nodeid, name, fullname and a hasChild column computed by dbo.nodeHaschild. A missing node id
 * forwards to "error".
 */
using System;
using System.Web;
using System.Data.SqlClient;
using System.Net.Mail;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity;
using NVelocity.Context;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Web.Common;

namespace SolraDex.Dyxxgl.Web.ObbevikNodeConfig
{
    public class ObbevikNodeConfigNodeTreeAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            SessionSet.InitSession();
            string GId = request["parentNodeID"] ?? "";
            string underAll = request["underall"] ?? "";
            string GRoot = request["root"] ?? "";
            if (GRoot == "")
            {
                // Appending "" turns a null context value into an empty string, so later
                // comparisons never see null.
                GRoot = form.Ctx.Get("root") + "";
            }
            if (underAll == "")
            {
                underAll = form.Ctx.Get("underall") + "";
            }
            if (GId == "" || GId == null)
            {
                GId = form.Ctx.Get("parentNodeID") + "";
            }
            // Checked again after the context fallback, because the context may also lack
            // parentNodeID.
            if (GId == "" || GId == null)
            {
                return mapping.FindForward("error");
            }
            // Only the exact string "1" selects the root query. Any other value, including empty,
            // lists children.
            if (GRoot == "1")
            {
                form.Ctx.Put("Nodes", GetRootNode(GId));
            }
            else
            {
                form.Ctx.Put("Nodes", GetNodesByParentNodeID(GId));
            }
            return mapping.FindForward("success");
        }


        public System.Data.DataTable GetRootNode(string strNodedid)
        {
            // Filters on the node's own id, so the result is that node's row rather than its
            // children.
            string sqlString = "select nodeid,name,fullname, dbo.nodeHaschild(nodeid ) as hasChild  from z_nodetree where Nodeid='" + strNodedid.Replace("'", "''") + "' ";
            System.Data.DataTable dt = DataSource.ExecuteQuery(sqlString);
            return dt;
        }
        public System.Data.DataTable GetNodesByParentNodeID(string strNodedid)
        {
            // Filters on parentid, so only direct children are returned, not deeper descendants.
            string sqlString = "select nodeid,name,fullname, dbo.nodeHaschild(nodeid ) as hasChild  from z_nodetree where parentid='" + strNodedid.Replace("'", "''") + "'";
            System.Data.DataTable dt = DataSource.ExecuteQuery(sqlString);
            return dt;
        }


    }
}
