/*
 * Runs a combined query for the current node and passes the resulting table to the view, which
 * reads "query", "querydt" and "etype" from the form context.
 */
using System;
using System.Data;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.GBXXGL.Data;

namespace SolraDex.GBXXGL.Web.Controller
{
    class RMQuery : Action
    {
       #region 综合查询
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string name = request["name"];
            string strA00 = request["strA00"];
            string startTime = request["startTime"];
            string stopTime = request["stopTime"];
            string etype = request["etype"];
            string unit = request["unit"];
            BAP_QUERY_TEMPLATEDAO dao = new BAP_QUERY_TEMPLATEDAO();
            string nodeid = UserRight.GetNodeId();

            // Request filters are passed through unchecked, so a missing field arrives as null.
            // The node id from the user's rights scopes the result to that node.
            DataTable dt = dao.Get_QueryResultDt(name, startTime, stopTime, etype, unit, nodeid, strA00);


            form.Ctx.Put("query", "query");
            form.Ctx.Put("querydt", dt);
            form.Ctx.Put("etype", etype);
            return mapping.FindForward("success");
        }
        #endregion
    }
}
