/*
 * Supplies one level of the organ tree for the session node: the top organs when no parent is
 * given, otherwise the children of that parent. It also passes the export-page flag and the parent
 * id back to the template.
 */
using System;
using SolraDex.ezWeb.Action;
using SolraDex.DataMove.Data;
using SolraDex.ezWeb.Controller;

namespace SolraDex.DataMove.Web.ExportData
{
    public class OrganTreeAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string nodeid = request["NodeID"] ?? "";
            string parentid = request["parentid"] ?? "";
            // A node id missing from the request is taken from the form context; "" + null gives
            // an empty string, not null.
            if(nodeid == "" || nodeid==null)
            {
                nodeid = "" + form.Ctx.Get("NodeID");
            }

            string flag = WebCommon.GetContextValue(form, request, "flag");//标志是否是导出页面
            if(flag == "" || flag==null)
            {
                // The flag is set before the node check, so the error page also receives it.
                flag = "false";
            }

            form.Ctx.Put("flag", flag);
            if (nodeid == "" || nodeid == null)
            {
                 return mapping.FindForward("error");
            }

            // An all-zero parentid loads the top organs like an empty one, but it is still passed
            // through as parentID below.
            if (parentid == "" || parentid == "00000000-0000-0000-0000-000000000000" || parentid == null)
            {
                form.Ctx.Put("Organs", DataMove.Data.Organ.GetTopOrgan(nodeid));
            }
            else
            {
                form.Ctx.Put("Organs", DataMove.Data.Organ.GetChildOrgan(nodeid, parentid));
            }
            if (parentid == "" || parentid == null)
            {
                // The label topparentid stands in for an empty parentid so the template always
                // gets a non-empty parentID.
                form.Ctx.Put("parentID", "topparentid");
            }
            else
            {
                form.Ctx.Put("parentID", parentid);
            }
            return mapping.FindForward("success");
        }
    }
}
