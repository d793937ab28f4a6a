/*
 * Lists the child units of a parent within a node. It reads fd_nodeid, fd_parentid and type
 * through WebCommon.GetContextValue, echoes the node and parent back, and puts the
 * GetChildUnitInNodes2 result into the context as "objects".
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Dyxxgl.Data;
using NVelocity.Context;

namespace SolraDex.Dyxxgl.Web.Unit
{
    public class ListUnitAction : SolraDex.ezWeb.Controller.Action
    {
        //分页显示单位列表   
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string node = (WebCommon.GetContextValue(request, form, "fd_nodeid"));
            string parentid = (WebCommon.GetContextValue(request, form, "fd_parentid"));
            string vtype = (WebCommon.GetContextValue(request, form, "type"));
            form.Ctx.Put("nodeid", node);
            form.Ctx.Put("parentid", parentid);
            Data.Organ Org = new Data.Organ();
            System.Data.DataTable odt = Data.Unit.GetChildUnitInNodes2(node, parentid);
            form.Ctx.Put("objects", odt);
            // The node is put under both "nodeid" and "fd_nodeid" so the view can read either
            // name.
            form.Ctx.Put("fd_nodeid", node);
            return mapping.FindForward("success");
        }
    }
}
