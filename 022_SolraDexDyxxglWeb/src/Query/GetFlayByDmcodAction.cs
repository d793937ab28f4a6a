/*
 * Looks up the flag column of partymana for the dmcod passed in request parameter con1. The result
 * is exposed to the template as flag0, with flag "1" and "0" each mapped to a fixed display
 * character.
 */
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.FormDesign.Data;
using System.Data;
using NVelocity;
using System;
using System.Web;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Web.Controller;
using DataSource = SolraDex.Dyxxgl.Data.DataSource;

namespace SolraDex.Dyxxgl.Web.Query
{
    class GetFlayByDmcodAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Appending "" turns a missing parameter into an empty string, so Replace below never
            // sees null.
            string con1 = request["con1"] + "";

            String sql = @"select flag from partymana where dmcod='"+con1.Replace("'", "''")+"'";
            DataTable dtC = DataSource.ExecuteQuery(sql);
            // With no matching row, flag0 is left unset. A flag other than "1" or "0" also leaves
            // it unset, and every path forwards to success.
            if (dtC.Rows.Count == 0)
            {
                return mapping.FindForward("success");
            }
            if (dtC.Rows[0].ItemArray[0].ToString() == "1")
            {
                form.Ctx.Put("flag0", "屾");
            }
            else if (dtC.Rows[0].ItemArray[0].ToString() == "0")
            {
                form.Ctx.Put("flag0", "喆");
            }
            return mapping.FindForward("success");
        }
    }
}
