/*
 * Serves one expansion step of the HBGB unit tree. It reads nodetype, guikou, dmcod and groupid
 * from the request or form, takes the node id from the user's rights rather than the request, and
 * asks NewHBGroupTreeDAO for the children. It then puts them into the context with dmcod as
 * parentId and treeType "1", and forwards to "success".
 */
using System;
using System.Collections;

using NVelocity;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

namespace SolraDex.Query.Web.Controller
{
    public class NewOrgTreeActionHBGB : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string nodetype = QueryWebCommon.GetContextValue(request, form, "nodetype");
            string GuiKou = QueryWebCommon.GetContextValue(request, form, "guikou");
            string dwDmCode = QueryWebCommon.GetContextValue(request, form, "dmcod");
            string groupid = QueryWebCommon.GetContextValue(request, form, "groupid");
            string nodeid = GBXXGL.Web.UserRight.GetNodeId();
            IList nodes = null;
            NewHBGroupTreeDAO dao = new NewHBGroupTreeDAO();
            nodes = dao.GetSubNode(nodetype, groupid, nodeid, GuiKou, dwDmCode);
            form.Ctx.Put("nodes", nodes);
            form.Ctx.Put("parentId", dwDmCode);
            form.Ctx.Put("treeType", "1");
            return mapping.FindForward("success");
        }
    }
}
