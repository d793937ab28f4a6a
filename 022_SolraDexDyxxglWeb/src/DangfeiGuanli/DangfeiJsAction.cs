/*
 * Prepares the dues calculation view. It keeps the chosen person IDs in the session, loads those
 * people and the field definitions for the listed field codes, and puts both in the view context.
 */
using System;
using System.Data;
using System.Web;
using SolraDex.Dyxxgl.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;

namespace SolraDex.Dyxxgl.Web.DangfeiGuanli
{

    class DangfeiJsAction : Action
    {
        private string[] communications = { "BJJA9901", "BJJA9914" };
        public DangfeiJsAction() { }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // A new selection replaces the session value; without one, the previous selection in
            // the session is reused.
            if ((request.Params["selectedid"] ?? "") != "")
                HttpContext.Current.Session["p_id"] = request.Params["selectedid"] ?? "";
            string type = request.Params["type"] ?? "";
            if ((type ?? "") == "") type = string.Concat(form.Ctx.Get("type"));

            // An empty session value gives a single empty ID.
            string[] ids = string.Concat(HttpContext.Current.Session["p_id"]).Split(new Char[] { ',' });


            DataTable person = new A01Dao().Gets_A01ByIds(ids);
            s_FieldsDefineDao _s_FieldsDefineDao = new s_FieldsDefineDao();
            DataTable headler = _s_FieldsDefineDao.Gets_s_FieldsDefineTableByID(communications);
            form.Ctx.Put("header", headler);
            form.Ctx.Put("persons", person);

            return mapping.FindForward("success");
        }
    }
}
