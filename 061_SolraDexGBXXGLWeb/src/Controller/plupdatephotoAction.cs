/*
 * Passes the A01_ids and unitId request values unchanged to the view as "personid" and "unitid",
 * then forwards to "success". Missing values arrive as null.
 */
namespace SolraDex.GBXXGL.Web.Controller
{
    using SolraDex.ezWeb.Action;
    using NVelocity.Context;
    using System;

    internal class plupdatephotoAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string input = request["A01_ids"];
            string str2 = request["unitId"];
            form.Ctx.Put("personid", input);
            form.Ctx.Put("unitid", str2);
            return mapping.FindForward("success");
        }
    }
}
