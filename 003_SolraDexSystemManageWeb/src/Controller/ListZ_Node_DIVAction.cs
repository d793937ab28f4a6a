/*
 * Renders one node of the tree along with paging values for the view. The node comes from the
 * Z_NodeID request value when given, otherwise from the session NODE_ID. The page number comes
 * from pageno and the page size from the session PageSize. The derived current, previous, next and
 * last page numbers go into the form context, together with a data source for the template.
 */
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.SystemManage.Data;
using System;
using System.Web.SessionState;
using System.Web;

using SolraDex.User.Data;
namespace SolraDex.SystemManage.Web.Controller
{
    public class ListZ_Node_DIVAction : Action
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
            HttpSessionState session = System.Web.HttpContext.Current.Session;
            // Session PageSize must exist and hold an integer, or this throws before any work is
            // done.
            int pSize=Int32.Parse(System.Web.HttpContext.Current.Session["PageSize"].ToString());
            int pageno = 0;
            int tCount = 0;
            string receiveZ_NodeID = "";

            if(request["Z_NodeID"] != null)
                receiveZ_NodeID = request["Z_NodeID"].ToString();
            if(request["pageno"] !=  null)
                pageno = int.Parse(request["pageno"]);
            string sort = request.QueryString["sort"];
            form.Ctx.Put("sort", "desc");
            if((receiveZ_NodeID + "") != "")
            {
                Guid nodeid = new Guid(receiveZ_NodeID);
                
                Z_NodeTreeSSODAO_EXT mz_NodeTreeSSODAO_EXT = new Z_NodeTreeSSODAO_EXT();
                // The SSO flag is set only on this branch, and only when the session marks an SSO
                // logon with "Yes".
                if (System.Web.HttpContext.Current.Session["SSOLOGON"] + "" == "Yes")
                {
                    mz_NodeTreeSSODAO_EXT.IsSSO = true;
                }
                Z_NodeTreeSSO child = mz_NodeTreeSSODAO_EXT.Get_Node(nodeid);
                form.Ctx.Put("objects", child);
            }
            else
            {
                Guid nodeid = new Guid(session["NODE_ID"].ToString());
                Z_NodeTreeSSODAO_EXT mz_NodeTreeSSODAO_EXT = new Z_NodeTreeSSODAO_EXT();
                Z_NodeTreeSSO child = mz_NodeTreeSSODAO_EXT.Get_Node(nodeid);
                form.Ctx.Put("objects", child);
            }
            int pageCount = 1;
            if (tCount > pSize)
                pageCount = tCount % pSize == 0 ? tCount / pSize : tCount / pSize + 1;
            // pageno is zero-based while currentPageno is one-based; prePageno and nextPageno are
            // set only when a neighbouring page exists.
            form.Ctx.Put("currentPageno", pageno+1);
            if (pageno>0)
                form.Ctx.Put("prePageno", pageno - 1);
            if (pageno<pageCount-1)
                form.Ctx.Put("nextPageno", pageno + 1);
            form.Ctx.Put("pageCount", pageCount);
            form.Ctx.Put("pageLast", pageCount - 1);
            form.Ctx.Put("datasource", new DataSource());
            form.Ctx.Put("pageno", pageno);

            return mapping.FindForward("success");
        }
    }
}
