/*
 * Handles a query-tree request. It reads QryOrRctj, nodetype, tblcod, orderfields and forward,
 * asks ExtQueryTreeDao for the child nodes, and forwards to the mapping named by forward.
 */
using System;
using System.Collections;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Web;
using NVelocity.Context;
using SolraDex.GBXXGL.Web;
using System.Collections.Generic;

namespace SolraDex.Query.Web.Controller
{
    /// <summary>
    /// 查询条件树的Action
    /// </summary>
    class ExtQueryTreeListAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string QryOrRctj = QueryWebCommon.GetContextValue(form, request, "QryOrRctj");
            string nodetype = QueryWebCommon.GetContextValue(request, form, "nodetype");
            string tblcod = QueryWebCommon.GetContextValue(request, form, "tblcod");
            string orderfields = QueryWebCommon.GetContextValue(request, form, "orderfields");
            string forward = QueryWebCommon.GetContextValue(request, form, "forward");
            //IDao定义操作的DAO
            ExtQueryTreeDao dao = new ExtQueryTreeDao();
            //得到要返回的子节点
            IList nodes = dao.GetSubNode(QryOrRctj, nodetype, tblcod, orderfields);
            // The template reads the list under the key "nodes"; an unknown nodetype or a failed
            // query sends an empty list rather than null.
            form.Ctx.Put("nodes", nodes);
            return mapping.FindForward(forward);
        }
    }
}
