/*
 * Prepares a template selection page. It puts the ReviewType context value, the list of template
 * types and a preselected template id into form.Ctx. When reviewid is given, it reads the main
 * table, where clause and name of the query template tied to that review. It then maps these to
 * one of several fixed template ids. With option edit, it also loads the review's first row
 * through ywCheckAction.GetListNoPage. Its name and template ids go into the context for editing.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Web;
using SolraDex.Dyxxgl.Data;
using System.Data;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

namespace SolraDex.Dyxxgl.Web.Ywcheck
{
    class ywcheckTemplate: SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string reviewid = request["reviewid"] ?? "";
            form.Ctx.Put("ReviewType", WebCommon.GetContextValue(form, request, "ReviewType"));
            string opt = request["option"] ?? "";
            BAP_CT_QUERY_TEMPLATE_TYPEDAO daoType = new BAP_CT_QUERY_TEMPLATE_TYPEDAO();
            System.Collections.IList all = daoType.GetBAP_CT_QUERY_TEMPLATE_TYPEOfQuery();
          
            string whereSql=string.Empty;
            string mainTable = string.Empty;
            string templateName = string.Empty;
            string tid = string.Empty;
            if (reviewid != "")
            {
                // The inner select finds the template ids of the review; single quotes in reviewid
                // are doubled so the value fits the quoted literal.
                string Msg = "select MainTable,WhereSql,TemplateName from bap_query_template where templateID in(select templateID from s_review where reviewID='" + reviewid.Replace("'", "''") + "')";
                DataTable dtTitle = DataSource.ExecuteQuery(Msg);
                mainTable = dtTitle.Rows[0][0].ToString();
                whereSql = dtTitle.Rows[0][1].ToString();
                templateName = dtTitle.Rows[0][2].ToString();
                // Checks run top to bottom and the first match wins. B01 and D01 map directly. A01
                // is split first by a fixed substring in the template name, then by P1 to P4 in
                // the upper-cased where clause. An A01 clause "x.p2 = 1" becomes "X.P2 = 1", which
                // contains no P1, so the P2 id is chosen.
                if (mainTable.ToUpper() == "B01")
                {
                    tid = "F25C2376-C3FD-43D8-97BE-2A4C8AF830A8";
                }
                else if (mainTable.ToUpper() == "D01")
                {
                    tid = "72572A33-4031-4292-A125-820991F0B511";
                }
                else if (mainTable.ToUpper() == "A01"&&templateName.IndexOf ("流出")>-1)
                {
                    tid = "E5482EA9-0A76-4210-94D0-845C49629710";
                }
                else if (mainTable.ToUpper() == "A01" && whereSql.ToUpper().IndexOf("P1") >-1)
                {
                    tid = "893224DF-ACE9-4786-83CF-4DE32975C488";
                }
                else if (mainTable.ToUpper() == "A01" && whereSql.ToUpper().IndexOf("P2") > -1)
                {
                    tid = "37CDE7D5-D984-4604-A042-E7F43907B21E";
                }
                else if (mainTable.ToUpper() == "A01" && whereSql.ToUpper().IndexOf("P3") > -1)
                {
                    tid = "903B8D6F-FE1B-48B1-9330-426445FF8713";
                }
                else if (mainTable.ToUpper() == "A01" && whereSql.ToUpper().IndexOf("P4") > -1)
                {
                    tid = "E5482EA9-0A76-4210-94D0-845C49629710";
                }
                else
                {
                    // Any other main table, or A01 without any of the markers, falls back to the
                    // same id as the P1 case.
                    tid = "893224DF-ACE9-4786-83CF-4DE32975C488";
                }

            }
            // tid stays empty when no reviewid was given.
            form.Ctx.Put("selectTemplateID", tid);
            form.Ctx.Put("all", all);

            if (opt == "edit" && reviewid != "")
            {
                ywCheckAction action = new ywCheckAction();
                string name = "";
                string templateid = "";
                string xhtemplateid = "";
                System.Collections.IList templateList = action.GetListNoPage(reviewid);
                // Only the first row of the list is used; with no rows, none of the edit values or
                // option are put into the context.
                if (templateList.Count > 0)
                {
                    DataRow dr = (DataRow)templateList[0];
                    name = dr["Name"] + "";
                    templateid = dr["TemplateId"] + "";
                    xhtemplateid = dr["xhtemplateid"] + "";
                    form.Ctx.Put("reviewid", reviewid);
                    form.Ctx.Put("reviewname", name);
                    form.Ctx.Put("templateid", templateid);
                    form.Ctx.Put("xhtemplateid", xhtemplateid);
                    form.Ctx.Put("option", "edit");
                }
            }
            return mapping.FindForward("success");
        }
    }
}
