/*
 * Serves the query-condition list page. With an empty forward parameter it passes QryOrRctj to the
 * "main" view; otherwise it loads child nodes through ExtQueryTypeTreeDao.GetSubNode for the
 * "tree" view.
 */
using NVelocity;
using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Util;
using SolraDex.Query.Data;

namespace SolraDex.Query.Web.Controller
{
    /// <summary>
    /// 显示查询条件的列表页
    /// </summary>
    class ExtQueryTypeListAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string QryOrRctj = QueryWebCommon.GetContextValue(form, request, "QryOrRctj");
            string nodetype = QueryWebCommon.GetContextValue(request, form, "nodetype");
            string tblcod = QueryWebCommon.GetContextValue(request, form, "tblcod");
            string orderfields = QueryWebCommon.GetContextValue(request, form, "orderfields");
            string forward = QueryWebCommon.GetContextValue(request, form, "forward");
            // Any non-empty forward value becomes "tree", so only the forwards "main" and "tree"
            // can be reached.
            forward = (forward == "" ? "main" : "tree");
            if (forward == "tree")
            {
                ExtQueryTypeTreeDao treeDao = new ExtQueryTypeTreeDao();
                // The tree branch passes all four request values to GetSubNode and does not put
                // QryOrRctj into the context.
                IList nodes = treeDao.GetSubNode(QryOrRctj, nodetype, tblcod, orderfields);
                form.Ctx.Put("nodes", nodes);
            }
            else
            {
                form.Ctx.Put("QryOrRctj", QryOrRctj);
            }
            return mapping.FindForward(forward);
        }
    }
}
