/*
 * Gathers what an education page needs for one organisation. It takes the organisation id from the
 * request, or from the form context when the request has none. It loads the "P1" people for that
 * organisation and for an empty organisation id, plus the field definitions for the nine IDs in
 * communications. It stores these under header, persons, unpersons, organ and first, then forwards
 * to success.
 */
using System;
using System.Data;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Dyxxgl.Data;
using System.Web;
using SolraDex.Dyxxgl.Data.InfoMationAction;
using SolraDex.ezWeb;

namespace SolraDex.Dyxxgl.Web.EducationManage {
	class DangYuanJiaoYuAction : Action {
        /// <summary>
        /// Field IDs passed to Gets_s_FieldsDefineTableByID to fetch the column definitions stored
        /// under the "header" key.
        /// </summary>
        string[] communications = { "BJJA1107", "BJJA1111", "BJJA1156", "BJJA1131", "BJJA1114B", "BJJA1101", "BJJA1117", "BJJA1114C", "BJJA1104" };
        public DangYuanJiaoYuAction() {
        }
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping) {
            var organId = request.Params["organId"] ?? "";
            // A missing or empty request value falls back to the context; appending "" turns a
            // null context value into "".
            if ((organId ?? "") == "") {
                organId = form.Ctx.Get("organId") + "";
            }
            DataTable persons = new A01Dao().Gets_A01ByOrganID(organId, "P1");
            DataTable unpersons = new A01Dao().Gets_A01ByOrganID("", "P1");
            s_FieldsDefineDao dao = new s_FieldsDefineDao();
            DataTable headers = dao.Gets_s_FieldsDefineTableByID(communications);
            form.Ctx.Put("header", headers);
            form.Ctx.Put("persons", persons);
            form.Ctx.Put("unpersons", unpersons);
            form.Ctx.Put("organ", organId);
            form.Ctx.Put("first", "first");
            return mapping.FindForward("success");
        }
	}

}
