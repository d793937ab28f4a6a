/*
 * Prepares data for a view. It stores a non-empty selectedid in session under p_id and splits the
 * session value on commas. It loads those A01 rows through A01Dao and the field definitions named
 * in communications. These go into form.Ctx as persons and header, and the request forwards to
 * success. Because p_id persists in session, a request without selectedid shows the last stored
 * selection.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Dyxxgl.Data;
using System.Data;
using NVelocity;

namespace SolraDex.Dyxxgl.Web.Train
{
    class MinZhuPYAction: SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// The five field definition ids that make up the header table.
        /// </summary>
        string[] communications = { "C0601", "C0604", "C0607", "C0611", "C0614" };
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            if ((request.Params["selectedid"] ?? "") != "")
            {
                HttpContext.Current.Session["p_id"] = request.Params["selectedid"];
            }
            string type = request.Params["type"] ?? "";
            if ((type ?? "") == "")
            {
                type = string.Concat(form.Ctx.Get("type"));
            }
            string[] personids = string.Concat(HttpContext   .Current.Session["p_id"]).Split(',');
            A01Dao dao = new A01Dao();
            DataTable dtPerson = dao.Gets_A01ByIds(personids);
            SolraDex.Dyxxgl.Data.s_FieldsDefineDao fieldsDao = new SolraDex.Dyxxgl.Data.s_FieldsDefineDao();
            DataTable dtHeader = fieldsDao.Gets_s_FieldsDefineTableByID(communications);
            form.Ctx.Put("header", dtHeader);
            form.Ctx.Put("persons", dtPerson);
            return mapping.FindForward("success");
        }

    }
}
