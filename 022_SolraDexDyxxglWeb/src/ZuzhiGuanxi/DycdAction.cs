/*
 * Builds a page showing the chosen people alongside the field definitions of C0221, C0224, C0227
 * and C0231. Selected ids come from "selectedid" when the request has it, and otherwise from the
 * "p_id" session value stored by an earlier request. The ids are split on commas and loaded
 * through A01Dao.
 */
using System;
using System.Web;
using System.Data;
using System.Data.SqlClient;

using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;
using SolraDex.Dyxxgl.Data.Person;
using SolraDex.BAP.Util;
using SolraDex.Dyxxgl.Data;

namespace SolraDex.Dyxxgl.Web.ZuzhiGuanxi
{
    class DycdAction : SolraDex.ezWeb.Controller.Action
    {

        string[] communications = new string[] { "C0221", "C0224", "C0227", "C0231" };
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            if ((request.Params["selectedid"] ?? "") != "")
            {
                // Storing the ids keeps the selection for later requests that omit "selectedid".
                System.Web.HttpContext.Current.Session["p_id"] = request.Params["selectedid"] ?? "";
            }

            string type = request.Params["type"] ?? "";
            if ((type ?? "") == "") { type = form.Ctx.Get("type") + ""; }



            // If the session has no "p_id", concatenating with "" turns null into an empty string,
            // so a single empty id is passed.
            string[] selectedids = (System.Web.HttpContext.Current.Session["p_id"] + "").Split(',');

            A01Dao dao = new A01Dao();
            DataTable details = dao.Gets_A01ByIds(selectedids);
            s_FieldsDefineDao s_form = new s_FieldsDefineDao();
            DataTable defineTransfer = s_form.Gets_s_FieldsDefineTableByID(communications);

            form.Ctx.Put("header", defineTransfer);

            form.Ctx.Put("persons", details);

            return mapping.FindForward("success");

        }
    }
}
