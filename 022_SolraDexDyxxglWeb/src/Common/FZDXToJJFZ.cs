/*
 * Takes a comma-separated list of A00 ids from "selectedid" and, in one UPDATE on C01, sets C0117
 * to '2' and clears C0126, CP0108 to CP0111 and C0114 for those rows. The template then receives
 * "success".
 */
using System;
using System.Web;
using System.Web.SessionState;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using NVelocity;

namespace SolraDex.Dyxxgl.Web.Common
{
    class FZDXToJJFZ : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            string  PersonMoveIDSL="";
            PersonMoveIDSL = request["selectedid"] != null ? request["selectedid"] : "";
            // For example, a,b becomes 'a','b'. A missing parameter becomes the single value ''.
            PersonMoveIDSL = "'" + PersonMoveIDSL.Replace("'", "''").Replace(",", "','") + "'";

            string sql = "UPDATE C01 SET C0126=NULL,C0117='2',CP0108='',CP0109='',CP0110='',CP0111='',C0114='' WHERE A00 IN ({0})";

            sql = string.Format(sql, PersonMoveIDSL);

            SolraDex.Dyxxgl.Data.DataSource.ExecuteNonQuery(sql);

            form.Ctx.Put("data", "success");
            return mapping.FindForward("success");
        }
    }
}
