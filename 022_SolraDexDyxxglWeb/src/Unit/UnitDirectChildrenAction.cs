/*
 * Lists the units one level below a chosen unit, or the top-level units of a node when no unit is
 * given, one page at a time. The node id comes from the request or the context, and the action
 * forwards to "Error" without it. The full row set is fetched first, then sliced with PageHelper,
 * and the total count goes to the pager data.
 */
using System;
using NVelocity;
using SolraDex.ezWeb.Action;
using System.Web;
using System.Data;


namespace SolraDex.Dyxxgl.Web.Unit
{
    /// <summary>
    /// 获取下级单位管理类(提供下级单位页面的一系列请求处理操作)
    /// </summary>
    public class UnitDirectChildrenAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Series of decisions to "Execute" the requested action.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            int pagesize = Util.PageHelper.GetPageSize();
            int Pageno = 0;
            if (request["pageno"] != null)
                Pageno = int.Parse(request["pageno"]);
            int recordCount = 0;
            //定义功能参数并赋值
            string strNodeID;

            // Convert.ToString on a string returns it unchanged, so a missing parameter stays
            // null. That is why the checks below test for both "" and null.
            string strUnitID = System.Convert.ToString(request["UnitID"]);
            //从请求中取出节点ID
            strNodeID = System.Convert.ToString(request["NodeID"]);
            if (strNodeID == "" || strNodeID == null)
            {
                // The context fallback turns null into "" by concatenation.
                strNodeID = form.Ctx.Get("NodeID") + "";
            }
            if (strNodeID == "" || strNodeID == null)
            {
                return mapping.FindForward("Error");
            }

            DataTable objects;
            if (strUnitID != "" && strUnitID != null)//具体单位：strUnitID
            {
                //其下级单位
                objects = Data.Unit.GetChildUnit(strNodeID, strUnitID);

            }
            else
            {
                //权限内所有顶级单位
                objects = Data.Unit.GetTopUnit(strNodeID);
            }
            // The count is taken before paging, so it is the total across all pages.
            recordCount = objects.Rows.Count;
            // Only the slice for the requested page goes to the view as "Objects".
            object list = Util.PageHelper.GetPage(pagesize, Pageno, objects.Rows);
            form.Ctx.Put("Objects", list);
            Util.PageHelper.SetPagerData(form, recordCount, pagesize, Pageno);
            return mapping.FindForward("success");
        }
    }
}
