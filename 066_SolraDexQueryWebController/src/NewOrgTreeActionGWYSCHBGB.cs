/*
 * Handles an expansion request for the HBGBUNIT tree: it reads nodetype, guikou, dmcod and groupid
 * from the request or form, takes the node id from the current user's rights instead of the
 * request, asks NewHBGroupTreeGWYSCDAO for one level, and puts the items, dmcod as parentId and
 * treeType "1" into the form context before forwarding to "success".
 */
using System;
using System.Collections.Generic;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Query.Data;

namespace SolraDex.Query.Web.Controller
{
    public class NewOrgTreeActionGWYSCHBGB : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string nodetype = QueryWebCommon.GetContextValue(request, form, "nodetype");
            string guikou = QueryWebCommon.GetContextValue(request, form, "guikou");
            string dmcode = QueryWebCommon.GetContextValue(request, form, "dmcod");
            string groupid = QueryWebCommon.GetContextValue(request, form, "groupid");
            string nodeid = GBXXGL.Web.UserRightGWYSC.GetNodeId();
            System.Collections.IList nodes = null;

            NewHBGroupTreeGWYSCDAO tr = new NewHBGroupTreeGWYSCDAO();
            nodes = tr.GetSubNode(nodetype, groupid, nodeid, guikou, dmcode);

            form.Ctx.Put("nodes", nodes);
            form.Ctx.Put("parentId", dmcode);
            form.Ctx.Put("treeType", "1");
            return mapping.FindForward("success");
        }
    }
}
