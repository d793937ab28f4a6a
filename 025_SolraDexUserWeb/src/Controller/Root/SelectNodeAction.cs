/*
 * Provides the node tree for choosing a node. It loads the whole tree through Z_NodeTreeDAO, puts
 * it into the form context as "Nodes" for the view, and always forwards to "first".
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

using SolraDex.ezWeb.Log;
using SolraDex.ezWeb.Template;
using SolraDex.User.Data;

namespace SolraDex.User.Web.Controller.Root
{
    /// <summary>
    /// 功能：取得单位树，供选择单位。
    /// </summary>
    public class SelectNodeAction : SolraDex.ezWeb.Controller.Action
    {
        public SelectNodeAction()
            : base()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            Z_NodeTreeDAO nodeTreeDAO = new Z_NodeTreeDAO();
            // The full tree is loaded on every request; the request parameters are never read.
            IList nodes= nodeTreeDAO.GetZ_NodeTree();
            form.Ctx.Put("Nodes", nodes);
            return mapping.FindForward("first");
        }
    }
}
