/*
 * Handles a tree-expansion request for HBGBUNIT units. It reads the node type, GuiKou, unit code
 * and group id from the request and asks NewHBGroupTreeDAO for that level. It then hands the
 * nodes, the expanded unit code as parentId, and treeType "1" to the "success" view.
 */
using System;
using System.Collections.Generic;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.GBXXGL.Data;

namespace SolraDex.GBXXGL.Web.Controller
{
    public class NewOrgTreeActionHBGB : Action
    {
        /// <summary>
        /// 获取下级节点
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        /// <param name="form"></param>
        /// <param name="mapping"></param>
        /// <returns></returns>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string nodetype = request["nodetype"];
            string guiKou = request["guikou"];
            string dmcod = request["dmcod"];
          
            string groupid = request["groupid"];
            
            // The node id comes from the user's rights, not from the request.
            string nodeid = UserRight.GetNodeId();
            System.Collections.IList nodes = null;
            
            NewHBGroupTreeDAO dao = new NewHBGroupTreeDAO();
            nodes = dao.GetSubNode(nodetype, groupid, nodeid, guiKou, dmcod);
            form.Ctx.Put("nodes", nodes);
            form.Ctx.Put("parentId", dmcod);
            form.Ctx.Put("treeType", "1");


            return mapping.FindForward("success");
        }
    }
}
