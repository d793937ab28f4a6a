/*
 * Prepares view data. Person ids come from the p_id session key and further ids from unpersonId;
 * both sets are loaded as A01 rows. Field definitions for the ids in communications and the
 * organId are added, and all of it goes into form.Ctx. The ToSession parameter governs the
 * session. With it, the incoming selectedid and unpersonId are stored for later requests. Without
 * it, both session keys are cleared once the data has been read.
 */
using System;
using System.Web;
using SolraDex.Dyxxgl.Data;
using SolraDex.ezWeb.Controller;
using System.Data;
using NVelocity;
using SolraDex.ezWeb.Action;

namespace SolraDex.Dyxxgl.Web.Train
{
    class partyOrganizeLifeAction: SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// The two field definition ids whose definitions form the header table.
        /// </summary>
        string[] communications = { "BJJC0727","BJJC0703"};
        public partyOrganizeLifeAction()
        {}
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            if ((!string.IsNullOrEmpty(request.Params["selectedid"])) && (!string.IsNullOrEmpty(request.Params["ToSession"])))
            {
                HttpContext.Current.Session["p_id"] = request.Params["selectedid"] ?? "";
            }
            if ((!string.IsNullOrEmpty(request.Params["unpersonId"])) && (!string.IsNullOrEmpty(request.Params["ToSession"])))
            {
                HttpContext.Current.Session["unpersonId"] = request.Params["unpersonId"] ?? "";
            }


            string type = request.Params["type"] ?? "";
            if ((type ?? "") == "")
            {
                type = string.Concat(form.Ctx.Get("type"));
            }
            string unPersonId = (request.Params["unpersonId"]) ?? "";
                // Falls back to the session copy, which is set only by an earlier request that
                // carried ToSession.
                if (string.IsNullOrEmpty(unPersonId))
                {
                    unPersonId = string.Concat(HttpContext.Current.Session["unpersonId"]);
                }
            string organId = request.Params["organId"] ?? "";
            if ((organId ?? "") == "")
            {
                organId = string.Concat(form.Ctx.Get("organId"));
            }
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
            // Clearing happens after loading, so this request still uses the stored ids. For
            // example, p_id "1,2" with no ToSession loads persons 1 and 2, then resets p_id to
            // empty.
            if (string.IsNullOrEmpty(request.Params["ToSession"]))
            {
                HttpContext.Current.Session["p_id"] = "";
                HttpContext.Current.Session["unpersonId"] = "";
            }

           return mapping.FindForward("success");
        }
    }
}
