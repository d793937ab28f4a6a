/*
 * Tells the view whether a node's parent is flagged in the sync table. Execute reads nodeId,
 * whetherAdd looks up the parent's notsyn value, and the resulting boolean goes into the context
 * as "flag" before forwarding to "success".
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
    class CheckNodeAction:Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // If the nodeId parameter is missing, the indexer returns null and ToString throws.
            string nodeid = request["nodeId"].ToString();
             bool flag =whetherAdd(nodeid);
             form.Ctx.Put("flag", flag);
             return mapping.FindForward("success");
        }
        public static bool whetherAdd(string nodeid)
        {
            // The subquery finds the node's parentid. Single quotes are doubled so the id stays
            // one SQL literal.
            string strsql = " select notsyn from Z_NodeTree_PartySyn where nodeid in (select parentid from z_nodetree where nodeid = '" + nodeid.Replace("'", "''") + "')";
            // Only a value of 1 gives true. A null scalar converts to 0 through Convert.ToInt32,
            // so no matching row gives false.
            int existflag = Convert.ToInt32(DataSource.ExecuteScalar(strsql));
            if (existflag == 1)
            {
                return true;

            }
            else
            {
                return false;
            }
        }
    }
}
