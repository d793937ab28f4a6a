/*
 * Reads the current user's node type and node id from UserRight and puts them into form.Ctx as
 * "nodetype" and "currentnodeid" for the "success" view.
 */
using System;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Web ;
using SolraDex.Query.Data ;
using SolraDex.Query.Web.Model ;
using System.Web.SessionState;
namespace SolraDex.Query.Web.Controller.ReView
{
    public class OfficerReviewAction:SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string nodetype = SolraDex.GBXXGL.Web.UserRight.GetNodeType();
            string currentnodeid = SolraDex.GBXXGL.Web.UserRight.GetNodeId();

            form.Ctx.Put("nodetype", nodetype);
            form.Ctx.Put("currentnodeid", currentnodeid);

            return mapping.FindForward("success");
        }
    }
}
