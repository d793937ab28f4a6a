/*
 * Shows the node list for the signed-in user. It reads the current node from session NODE_ID and
 * the user from USER_ID. It then asks the DAO whether that node is local and, through
 * GetSSO_NodeS, which nodes the user has, and puts these results, the node id and the IsSSO flag
 * into the context. A missing or malformed NODE_ID makes the Guid parsing throw before any query
 * runs.
 */
using System;
using SolraDex.ezWeb.Controller;
using System.Web;
using System.Web.SessionState;
using SolraDex.ezWeb.Action;
using NVelocity.Context;
using SolraDex.User.Data;
using System.Collections;
using System.Collections.Generic;


namespace SolraDex.User.Web.Nodes.Controller
{
    public class ListZ_NodeTreeAction : Action
    {
        public ListZ_NodeTreeAction()
        {
        }
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            HttpSessionState session = HttpContext.Current.Session;
            Guid curnode = new Guid(session["NODE_ID"].ToString());
            Z_NodeTreeSSODAO_EXT dao = new Z_NodeTreeSSODAO_EXT();
            dao.IsSSO = false;            
            IList objects = null;
            string user_id = Convert.ToString(HttpContext.Current.Session["USER_ID"]);
            string strIsLocal = dao.GetIsLocal(curnode);
            objects = dao.GetSSO_NodeS(user_id);
            form.Ctx.Put("object", objects);
            form.Ctx.Put("IsLocal", strIsLocal);
            form.Ctx.Put("curnode", curnode);
            form.Ctx.Put("sso", dao.IsSSO);
            return mapping.FindForward("success");
        }
    }
}
