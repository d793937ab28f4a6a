/*
 * Fills the organisation order page with a DataTable instead of a list. The node id and parent id
 * are read through WebCommon.GetContextValue. A type of "seccess" or "fail" becomes flagSeccess
 * "true" or "false", and any other type leaves flagSeccess unset. The rows come from
 * Organ.GetChildOrganForOrder.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Dyxxgl.Data;
using NVelocity;

namespace SolraDex.Dyxxgl.Web.Organ
{
    /// <summary>
    /// 加载数据到组织顺序调整界面（调用datatable）
    /// </summary>
    public class ListPartyManaDtAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string nodeid = WebCommon.GetContextValue(request, form, "fd_nodeid");
            string parentid = WebCommon.GetContextValue(request, form, "fd_A01_AP0101");
            string type = WebCommon.GetContextValue(request, form, "type");
            if (type == "seccess")
            {
                form.Ctx.Put("flagSeccess", "true");
            }
            if (type == "fail")
            {
                form.Ctx.Put("flagSeccess", "false");
            }
            // Put before the fallback below. nodeid may reach the view empty, while fd_nodeid
            // holds the node actually queried.
            form.Ctx.Put("nodeid", nodeid);
            form.Ctx.Put("parentid", parentid);
            if (nodeid == "")
            {
                // The session's NODE_ID is used only when no node id was given, and it must exist
                // in that case.
                nodeid = HttpContext.Current.Session["NODE_ID"].ToString();//当前节点id
            }
            SolraDex.Dyxxgl.Data.Organ org = new SolraDex.Dyxxgl.Data.Organ();
            // Static call. The rows go to the view as dtOrganOrder.
            DataTable dtOrganOrder = SolraDex.Dyxxgl.Data.Organ.GetChildOrganForOrder(nodeid, parentid);
            form.Ctx.Put("dtOrganOrder", dtOrganOrder);
            form.Ctx.Put("fd_nodeid", nodeid);
            return mapping.FindForward("success");
        }
    }
}
