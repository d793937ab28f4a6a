/*
 * Checks a value for an organization with Organ.GetOrgJieciByID and hands the boolean result to
 * the view as jcvalue. The id comes from the request's selectedid or else the context's o_id, and
 * the value comes from thisjc in either place; a missing context entry becomes an empty string.
 */
using System;
using System.Web;
using NVelocity.Context;
using SolraDex.ezWeb;
using SolraDex.Dyxxgl.Data;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

namespace SolraDex.Dyxxgl.Web.Organ
{
    class ZuzhiHuanjiecheck : SolraDex.ezWeb.Controller.Action
    {
        public ZuzhiHuanjiecheck() { }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string otid = request.Params["selectedid"] ?? "";
            if ((otid ?? "") == "")
            {
                otid = form.Ctx.Get("o_id") + "";
            }

            string otvalue = request.Params["thisjc"] ?? "";
            if ((otvalue ?? "") == "")
            {
                otvalue = form.Ctx.Get("thisjc") + "";
            }

            bool iscrresname = SolraDex.Dyxxgl.Data.Organ.GetOrgJieciByID(otid, otvalue);

            form.Ctx.Put("jcvalue", iscrresname);

            return mapping.FindForward("success");
        }
    }
}
