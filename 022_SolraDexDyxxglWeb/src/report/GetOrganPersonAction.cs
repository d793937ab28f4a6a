/*
 * Lists people whose BJXA0112 code is one of the comma-separated codes in ids, or whose unit has
 * one of those codes as its parent. The query comes from the display template named by
 * displayTemplateID. The result table goes into the context as data. Three specific template IDs
 * also set a num value for the view.
 */
using System;
using SolraDex.ezWeb.Action;
using SolraDex.Report.Data;
using System.Web;
using NVelocity;
using SolraDex.ezWeb.Template;
using SolraDex.BAP.Util;
using SolraDex.Dyxxgl.Data;
using System.Data;

namespace SolraDex.Dyxxgl.Web.report
{
    class GetOrganPersonAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string ids = WebCommon.GetContextValue(form,request,"ids");
            string displayTemplateID = WebCommon.GetContextValue(form,request,"displayTemplateID");

            string[] idsArray = ids.Split(',');
            if (ids != null && ids != "")
            {
                string wherecondition = "";
                for (int i = 0; i < idsArray.Length; i++)
                {
                    // Each id is quoted with embedded quotes doubled, then the trailing comma is
                    // removed, giving 'a','b' for "a,b".
                    wherecondition = wherecondition + "'" + idsArray[i].ToString().Replace("'", "''") + "',";
                }
                if (wherecondition.IndexOf(',') > -1)
                {
                    wherecondition = wherecondition.Substring(0, wherecondition.Length - 1);
                }


                // displayTemplateID must be a valid GUID string; otherwise the Guid constructor
                // throws.
                BAP_QUERY_DISPLAY_TEMPLATE template = new BAP_QUERY_DISPLAY_TEMPLATEDAO().GetBAP_QUERY_DISPLAY_TEMPLATE(new Guid(displayTemplateID));
                string sqlPart = " and (a01.BJXA0112 in (" + wherecondition + ") " +
                    "\tor a01.BJXA0112 in (select dmcod from partymana_hiber  where  dmParentcod in (" + wherecondition + ")) ) ";
                string sql = template.SqlSelect + " " + template.SqlJoin + "     where " + template.SqlWhere + " " + sqlPart + template.SqlOrderBy;
                // The SQL is flattened to one line so the top 5000 substitution below can match
                // the template's select text.
                sql = sql.Replace("\r", " ").Replace("\n", " ").Replace("\t", " ");
                sql = sql.Replace("distinct A01.A00", "distinct top 5000 A01.A00");

                DataTable table = SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery(sql);



                form.Ctx.Put("data", table);

                // Comparing in lower case makes the ID match case-insensitive. Each of the three
                // IDs sets a different num, and any other template sets none.
                if (displayTemplateID.ToLower() == "b5775725-ad96-4954-9136-bf91c710ce32")
                {
                    form.Ctx.Put("num", 15);
                }
                if (displayTemplateID.ToLower() == "3f17180f-927d-446d-929e-4ff94541b593")
                {
                    form.Ctx.Put("num", 17);
                }
                if (displayTemplateID.ToLower() == "d869bae3-7a68-40a5-9b3c-655cd4d14497")
                {
                    form.Ctx.Put("num", 16);
                }
            }




            return mapping.FindForward("success");
        }
    }
}
