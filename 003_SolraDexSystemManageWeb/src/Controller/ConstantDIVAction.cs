/*
 * Fetches the constants for the node and system named in the request and hands them, with both
 * ids, to the view under "all", "nodeid" and "systemid".
 */
using System;
using System.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.SystemManage.Data;
namespace SolraDex.SystemManage.Web.Controller
{
    class ConstantDIVAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(
            System.Web.HttpRequest request,
            System.Web.HttpResponse response,
            ActionForm form,
            ActionMapping mapping)
        {
            // Both parameters must be present, because ToString on a missing one throws before any
            // data access.
            String nodeid = request["nodeid"].ToString();
            string systemid = request["systemid"].ToString();
            ConstantPointData constantdata = new ConstantPointData();
            DataTable ConstantDIV = constantdata.getConstant(nodeid, systemid);

            form.Ctx.Put("systemid", systemid);
            form.Ctx.Put("nodeid",nodeid);
            form.Ctx.Put("all",ConstantDIV);
            return mapping.FindForward("success");
        }
    }
}
