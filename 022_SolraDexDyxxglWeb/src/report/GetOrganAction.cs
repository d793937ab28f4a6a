/*
 * Lists records for the comma-separated unit codes in ids. A fixed display template is combined
 * with a filter that matches units whose code or parent code in partymana_hiber is one of those
 * codes. The result table goes into the context as data.
 */
using System;
using SolraDex.ezWeb.Action;
using SolraDex.Dyxxgl.Data;
using System.Web;
using System.Data;

namespace SolraDex.Dyxxgl.Web.report
{
   class GetOrganAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string ids = WebCommon.GetContextValue(form,request,"ids");
            string displayTemplateID =WebCommon.GetContextValue(form,request,"displayTemplateID");

            string[] idsArray = ids.Split(',');
            if (ids != null && ids != "")
            {
                string wherecondition = "";
                for (int i = 0; i < idsArray.Length; i++)
                {
                    // Each id is quoted with embedded quotes doubled, and the trailing comma is
                    // then dropped: "a,b" becomes 'a','b'.
                    wherecondition = wherecondition + "'" + idsArray[i].ToString().Replace("'", "''") + "',";
                }
                if (wherecondition.IndexOf(',') > -1)
                {
                    wherecondition = wherecondition.Substring(0, wherecondition.Length - 1);
                }

              


                BAP_QUERY_DISPLAY_TEMPLATE template = new BAP_QUERY_DISPLAY_TEMPLATEDAO().GetBAP_QUERY_DISPLAY_TEMPLATE(new Guid("FCB3CE97-97AE-4778-BEF4-BF0DB1DF3BBC"));
                string sqlPart = " and d01.D00  in (select distinct dmcod  from partymana_hiber where  (dmparentcod in (" + wherecondition + ") or dmcod in (" + wherecondition + ")) )   ";
                string sql = template.SqlSelect + " " + template.SqlJoin + "    where partymana_D01.canmana=1 and" + template.SqlWhere + " " + sqlPart + template.SqlOrderBy;
                // Line breaks and tabs are flattened to spaces so the exact-text replacement on
                // the next line can match.
                sql = sql.Replace("\r", " ").Replace("\n", " ").Replace("\t", " ");
                // Results are capped at 5000 by inserting top into the select. This only happens
                // if the template contains that exact text.
                sql = sql.Replace("distinct D01.D00", "distinct top 5000 D01.D00");

                DataTable table = SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery(sql);

                form.Ctx.Put("data", table);

            }




            // The success forward is also returned for empty ids, and then no data is put into the
            // context.
            return mapping.FindForward("success");
        }
    }
}
