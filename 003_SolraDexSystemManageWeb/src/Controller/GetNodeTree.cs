/*
 * Builds the node tree view starting from the node stored in the session under NODE_ID, and passes
 * the GROUPID and NodeID request values on to the view. Execute delegates to the static
 * ListBAP_NodeTree, so other code can render the same tree without an instance.
 */
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.SystemManage.Data;
using System;
using System.Web;
using System.Web.SessionState;

using SolraDex.User.Data;
namespace SolraDex.SystemManage.Web.Controller
{
    public class GetNodeTree : Action
    {
        public override ActionForward Execute(
            System.Web.HttpRequest request,
            System.Web.HttpResponse response,
            ActionForm form,
            ActionMapping mapping)
        {
            return ListBAP_NodeTree(request, response, form, mapping);
        }
        public static ActionForward ListBAP_NodeTree(
            System.Web.HttpRequest request,
            System.Web.HttpResponse response,
            ActionForm form,
            ActionMapping mapping)
        {
          
            string GROUPID = "";
            string NODEID = "";
            // Missing parameters reach the context as empty strings rather than null.
            if(request["GROUPID"] != null)
                GROUPID = request["GROUPID"].ToString();
            if(request["NodeID"] != null)
                NODEID = request["NodeID"].ToString();
            HttpSessionState session=System.Web.HttpContext.Current.Session; 
            // The session must hold a NODE_ID that parses as a Guid, or this throws.
            string nodeid=session["NODE_ID"].ToString();
            Guid nid=new Guid(nodeid);
            Z_NodeTreeSSODAO_EXT mz_NodeTreeSSODAO_EXT = new Z_NodeTreeSSODAO_EXT();
            Z_NodeTreeSSO child = mz_NodeTreeSSODAO_EXT.Get_Node(nid);
            form.Ctx.Put("objects", child);
            form.Ctx.Put("GROUPID", GROUPID);
            form.Ctx.Put("NODEID", NODEID);
            return mapping.FindForward("success");
        }
    }
}
