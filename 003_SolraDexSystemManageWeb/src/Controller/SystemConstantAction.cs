/*
 * Prepares the system-constant page for one node. It puts the system table from ConstantPointData,
 * the node id from the request and that node's name into the context, then forwards to "success".
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.SystemManage.Data;
using System.Data;


namespace SolraDex.SystemManage.Web.Controller
{
    /// <summary>
    /// SystemConstantAction 的摘要说明
    /// </summary>

    class SystemConstantAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // A request without id throws a NullReferenceException here, before any data is
            // loaded.
            string str = request["id"].ToString();
            
            ConstantPointData cpd = new ConstantPointData();
            DataTable dt = cpd.getSystem();
            
            string nodename = cpd.getNodeName(str);
            
            form.Ctx.Put("System", dt);
            form.Ctx.Put("nodeid", str);
            form.Ctx.Put("nodename", nodename);
            return mapping.FindForward("success");
        }
    }
}
