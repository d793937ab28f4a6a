/*
 * Supplies one level of the organisation tree for the view. NodeID comes from the request or else
 * from the context, and without it the error forward is returned. With no usable parentid, the top
 * organs for NodeID are loaded; otherwise the children of NodeID under that parent are loaded. The
 * flag value is passed on, defaulting to "false".
 */
using System;
using SolraDex.ezWeb.Action;
using SolraDex.Dyxxgl.Data;
using SolraDex.ezWeb.Template;
using System.Web;

namespace SolraDex.Dyxxgl.Web.report
{
    public class OrganTreeAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // The session is initialised before any request data is read.
            SolraDex.Dyxxgl.Web.Common.SessionSet.InitSession();
            string nodeID = request["NodeID"] ?? "";
            string parentID = request["parentid"] ?? "";
            if (string.IsNullOrEmpty(nodeID))
            {
                nodeID = "" + form.Ctx.Get("NodeID");
            }

            string hasCheckRigth = WebCommon.GetContextValue(form,request,"flag");
            if (hasCheckRigth==null || hasCheckRigth=="")
            {
                hasCheckRigth = "false";
            }
            form.Ctx.Put("flag",hasCheckRigth);
            
            if (string.IsNullOrEmpty(nodeID))
                return mapping.FindForward("error");

            if (string.IsNullOrEmpty(parentID) || parentID == "00000000-0000-0000-0000-000000000000")
                form.Ctx.Put("Organs", Data.Organ.GetTopOrganUnderAll(nodeID));
            else
                form.Ctx.Put("Organs", Data.Organ.GetChildOrgan(nodeID, parentID));

            // An empty parentid reaches the view as topparentid, while any other value is passed
            // through unchanged.
            if (string.IsNullOrEmpty(parentID))
                form.Ctx.Put("parentID", "topparentid");
            else
                form.Ctx.Put("parentID", parentID);

            return mapping.FindForward("success");
        }
    }
}
