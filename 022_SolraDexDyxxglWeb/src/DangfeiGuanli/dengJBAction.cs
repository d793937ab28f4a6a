/*
 * Prepares the dues register view. The selected person IDs are kept in the session. The people,
 * the field definitions for the listed codes, and the register rows for the given year, month and
 * s_id list are put in the view context.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Data;
using NVelocity.Context;
using SolraDex.Dyxxgl.Data;

namespace SolraDex.Dyxxgl.Web.DangfeiGuanli
{
    class dengJBAction : Action
    {


        private string[] communications = { "BJJA9901", "BJJA9914", "C0404", "BJXC0401", "C0414" };
        public dengJBAction() { }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            if ((request.Params["selectedid"] ?? "") != "")
                HttpContext.Current.Session["p_id"] = request.Params["selectedid"] ?? "";

            string type = request.Params["type"] ?? "";
            if ((type ?? "") == "") type = string.Concat(form.Ctx.Get("type"));

            string[] ids = string.Concat(HttpContext.Current.Session["p_id"]).Split(new Char[] { ',' });

            // s_id, YearYear and MonthMonth each fall back to the value already in the context
            // when the request has none. An empty s_id still yields one empty entry.
            string s_idPram = request.Params["s_id"] ?? "";
            if ((s_idPram ?? "") == "") s_idPram = string.Concat(form.Ctx.Get("s_id"));
            string[] s_ids = s_idPram.Split(new Char[] { ',' });


            string YearYear = request.Params["YearYear"] ?? "";
            if ((YearYear ?? "") == "") YearYear = string.Concat(form.Ctx.Get("YearYear"));

            string MonthMonth = request.Params["MonthMonth"] ?? "";
            if ((MonthMonth ?? "") == "") MonthMonth = string.Concat(form.Ctx.Get("MonthMonth"));



            DataTable person = new A01Dao().Gets_A01ByIds(ids);
            DataTable headler = new s_FieldsDefineDao().Gets_s_FieldsDefineTableByID(communications);
            DataTable DangfeiDengjibiao = new BJXC0401Dao().Get_DangfeiDengjibiao(YearYear, MonthMonth, s_ids);
            form.Ctx.Put("fullvalue", DangfeiDengjibiao);
            // The raw s_id string is echoed back rather than the split array, together with the
            // session selection.
            form.Ctx.Put("s_id", s_idPram);
            form.Ctx.Put("selectedid", string.Concat(HttpContext.Current.Session["p_id"]));
            form.Ctx.Put("header", headler);
            form.Ctx.Put("persons", person);

            return mapping.FindForward("success");
        }
    }
}
