/*
 * Reads the current user's rights from UserRight and puts them into the view context before
 * forwarding to "success": the JB01 query and its single value, the node id, the JB03 rights and
 * the template rights.
 */
namespace SolraDex.GBXXGL.Web.Controller
{
    using SolraDex.ezWeb.Action;
    using NVelocity.Context;
    using System;

    internal class AddPersonBackAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string sqlJB = UserRight.GetJB01Right();
            // The JB01 query runs once here. Convert.ToString turns a null or DBNull result into
            // an empty string, so "JB01" always holds text.
            string s = Convert.ToString(DataSource.ExecuteScalar(sqlJB));
            form.Ctx.Put("SqlJB01", sqlJB);
            form.Ctx.Put("JB01", s);
            form.Ctx.Put("NodeID", UserRight.GetNodeId());
            form.Ctx.Put("JB03", UserRight.GetJB03Right());
            form.Ctx.Put("UserTemplateRight", UserRight.GetInputTempRight());
            return mapping.FindForward("success");
        }
    }
}
