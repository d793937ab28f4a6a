/*
 * Loads the node tree under the fixed system-management root and hands it to the view as
 * "objects". It switches the tree DAO into SSO mode when the session was logged on through SSO.
 */
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System;
using System.Web;
using SolraDex.User.Data;
using System.Web.SessionState;
namespace SolraDex.SystemManage.Web.Controller
{
    public class SystemManagementAction : Action
    {
        public SystemManagementAction()
        { 
        
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            HttpSessionState session = System.Web.HttpContext.Current.Session;

            //----------权限资源根节点系统管理ID
            Guid zgpid = new Guid("{5D877897-FD3E-44AC-9096-D3FA9A948CA7}");
            Z_NodeTreeSSODAO_EXT nodetree = new Z_NodeTreeSSODAO_EXT();
            // Appending "" turns a missing session value into an empty string, so only the exact
            // text "Yes" enables SSO. The flag is set before Get_Node is called.
            if (System.Web.HttpContext.Current.Session["SSOLOGON"] + "" == "Yes")
            {
                nodetree.IsSSO = true;

            }

            Z_NodeTreeSSO all = nodetree.Get_Node(zgpid);
            form.Ctx.Put("objects", all);
            return mapping.FindForward("success");
        }
    }
}
