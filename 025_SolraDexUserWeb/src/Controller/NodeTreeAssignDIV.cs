/*
 * Loads the node data held in a chosen table for the session's current node and hands it to the
 * template as rets. The table comes from the table parameter and defaults to Z_NodeTree. Only a
 * missing value is replaced, so an empty string is passed on as it is.
 */
using System;
using System.Web.SessionState;
using System.Web;
using SolraDex.ezWeb.Util;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Util;
using NVelocity.Context;
using SolraDex.User.Data;


namespace SolraDex.User.Web.Controller
{
    public class NodeTreeAssignDIV : Action
    {
        public NodeTreeAssignDIV()
        {
        }
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string v_table = "Z_NodeTree";
            if (null != (request.Params["table"]))
            {
                v_table = request.Params["table"].ToString();

            }

            HttpSessionState session = HttpContext.Current.Session;
            Guid curNode = new Guid(session["NODE_ID"].ToString());
            Z_NodeTreeSSODAO_EXT dao = new Z_NodeTreeSSODAO_EXT();
            dao.IsSSO = false;
            // The table is set on the DAO and also passed to Get_NodeInTab.
            dao.Table=v_table;
            Z_Node_ZZBDAO rets = dao.Get_NodeInTab(curNode, v_table);
            form.Ctx.Put("rets", rets);
            return mapping.FindForward("success");
        }

    }
}
