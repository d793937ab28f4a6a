/*
 * Builds the data for a view. It stores a non-empty selectedid in session under p_id. It then
 * loads A01 rows for the ids held in p_id and for the ids in unpersonId, both through A01Dao. It
 * also loads the field definitions listed in communications. All of these, plus organId, go into
 * form.Ctx before the request forwards to success. Because p_id lives in session, a request
 * without selectedid reuses the ids stored by an earlier one.
 */
using System;
using System.Web;
using SolraDex.Dyxxgl.Data;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Data;
using NVelocity;

namespace SolraDex.Dyxxgl.Web.Train
{
    class LeaderLifeMeetAction: SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Field definition ids passed to Gets_s_FieldsDefineTableByID to build the header table.
        /// </summary>
        string[] communications = { "BJJC0703" };
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Only a non-empty selectedid replaces the stored list; otherwise the previous p_id
            // value stays.
            if ((request.Params["selectedid"] ?? "") != "")
            {
                HttpContext.Current.Session["p_id"] = request.Params["selectedid"] ;
            }
                string type = request.Params["type"] ?? "";
                if ((type ?? "") == "")
                {
                    type = string.Concat(form.Ctx.Get("type"));
                }
                string unPersonId = (request.Params["unpersonId"]) ?? "";
                string organId = request.Params["organId"] ?? "";
                if ((organId ?? "") == "")
                {
                    organId = string.Concat(form.Ctx.Get("organId"));
                }
                // string.Concat turns a missing session value into an empty string, so Split then
                // returns a single empty id; "a,b" gives the ids a and b.
                string[] personids = string.Concat(HttpContext.Current.Session["p_id"]).Split(',');
                A01Dao dao = new A01Dao();
                DataTable dtPerson = dao.Gets_A01ByIds(personids);
                string[] unPersonIds = unPersonId.Split(',');
                DataTable dtUnPerson = dao.Gets_A01ByIds(unPersonIds);
                SolraDex.Dyxxgl.Data.s_FieldsDefineDao fieldsDao = new s_FieldsDefineDao();
                DataTable dtHeader = fieldsDao.Gets_s_FieldsDefineTableByID(communications);
                form.Ctx.Put("header", dtHeader);
                form.Ctx.Put("persons", dtPerson);
                form.Ctx.Put("unpersons", dtUnPerson);
                form.Ctx.Put("organ", organId);

            return mapping.FindForward("success");
        }
    }
}
