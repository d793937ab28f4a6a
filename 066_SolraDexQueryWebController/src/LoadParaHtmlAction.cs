/*
 * Builds a table of each query template named in a "|"-separated tempid value, holding the
 * template's id, name, description and parameter HTML, and passes it to the view as
 * "dtParametersList". The HTML comes from the template DAO, with its placeholders filled from the
 * query string by ReplaceParameterValue. The forward name is read from the request and defaults to
 * "success".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using System.Data;
using SolraDex.Query.Data;

namespace SolraDex.Query.Web.Controller
{
    public class LoadParaHtmlAction : Action
    {
        public LoadParaHtmlAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string tempID = QueryWebCommon.GetContextValue_GUID(form, request, "tempid");
            string forward = QueryWebCommon.GetContextValue(form, request, "forward");

            if(forward==string.Empty)
            {
                forward = "success";
            }

            // Columns are added in the order TemplateID, TemplateName, Template_Desc, ParamHtml,
            // which the ItemArray below must follow.
            DataTable dt_Parameters = new DataTable();
            DataColumn dc_tempID = new DataColumn("TemplateID");
            dt_Parameters.Columns.Add(dc_tempID);

            DataColumn dc_tempName = new DataColumn("TemplateName");
            dt_Parameters.Columns.Add(dc_tempName);

            DataColumn dc_tempDesc = new DataColumn("Template_Desc");
            dt_Parameters.Columns.Add(dc_tempDesc);

            DataColumn dc_paraHTML = new DataColumn("ParamHtml");
            dt_Parameters.Columns.Add(dc_paraHTML);

            if(tempID!=string.Empty)
            {
                // Example: "id1|id2" yields two rows, in that order, each loaded separately.
                string[] arr_tempid = tempID.Split('|');
                for(int i=0;i<arr_tempid.Length;i++)
                {
                    tempID=arr_tempid[i];
                    BAP_QUERY_TEMPLATEDAO dao_temp = new BAP_QUERY_TEMPLATEDAO();
                    // An id with no matching template gives an empty template, so its row holds only the id.
                    BAP_QUERY_TEMPLATE temp = dao_temp.GetBAP_QUERY_TEMPLATE(tempID);
                    string tempName = temp.TemplateName ?? "";
                    string tempDesc = temp.Template_Desc ?? "";
                    string paraHTML = dao_temp.GetParameterHTML(tempID);

                    if (paraHTML != string.Empty)
                    {
                        paraHTML = ReplaceParameterValue(request, tempID, paraHTML);
                    }
                    else
                    {
                        paraHTML = "";
                    }

                    DataRow row = dt_Parameters.NewRow();
                    row.ItemArray = new object[] { tempID, tempName, tempDesc, paraHTML };
                    dt_Parameters.Rows.Add(row);
                }                               
            }

            // With no tempid no rows exist, and dtParametersList is left out of the context
            // entirely, so the view must cope with its absence.
            if (dt_Parameters.Rows.Count > 0)
            {
                form.Ctx.Put("dtParametersList", dt_Parameters);
            }

            return mapping.FindForward(forward);
        }

        /// <summary>
        /// Fills both placeholders of each parameter in the template HTML. For a parameter whose
        /// ParaID is aaaa-bbbb, "$!{aaaa-bbbb}" takes the query-string value aaaa_bbbb and
        /// "$!{aaaa-bbbb_value}" takes aaaa_bbbb_value, with hyphens swapped for underscores only
        /// in the keys. Values are HTML-encoded. An absent or empty value removes the placeholder,
        /// so none of this template's parameter placeholders survive.
        /// </summary>
        private string ReplaceParameterValue(HttpRequest request,string tempid, string parahtml)
        {
            string paraHtml = parahtml;

            BAP_QUERY_PARAMETERDAO dao_para = new BAP_QUERY_PARAMETERDAO();
            // tempid must be in GUID format here, or the Guid constructor throws a
            // FormatException.
            IList list_para = dao_para.GetBAP_QUERY_PARAMETER_by_TemplateID(new Guid(tempid));
            BAP_QUERY_PARAMETER para = new BAP_QUERY_PARAMETER();

            //list_para有序的，按Para_Order排序
            if (list_para.Count > 0)
            {
                for (int i = 0; i < list_para.Count; i++)
                {
                    para = (BAP_QUERY_PARAMETER)list_para[i];
                    string strParaID = para.ParaID.ToString();

                    string strParaNameID = strParaID.Replace("-", "_");
                    if ((request.QueryString[strParaNameID] ?? "") != "")
                    {
                        paraHtml = paraHtml.Replace("$!{" + strParaID + "}", HttpUtility.HtmlEncode(request.QueryString[strParaNameID] ?? ""));
                    }
                    else
                    {
                        paraHtml = paraHtml.Replace("$!{" + strParaID + "}", "");
                    }
                    // The suffix is appended before the hyphen swap, so "_value" appears unchanged
                    // in the query-string key.
                    strParaID = strParaID + "_value";
                    strParaNameID = strParaID.Replace("-", "_");
                    if ((request.QueryString[strParaNameID] ?? "") != "")
                    {
                        paraHtml = paraHtml.Replace("$!{" + strParaID + "}", HttpUtility.HtmlEncode(request.QueryString[strParaNameID] ?? ""));
                    }
                    else
                    {
                        paraHtml = paraHtml.Replace("$!{" + strParaID + "}", "");
                    }
                }
            }
            return paraHtml;
        }
    }
}
