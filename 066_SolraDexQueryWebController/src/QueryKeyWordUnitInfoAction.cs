/*
 * Fills the form context with query parameter values for a unit-info keyword template, then
 * forwards to the requested view. When keywordtempid is absent, a fixed template id is used, and
 * forward falls back to "success". For every Paraid of the template, with '-' replaced by '_',
 * non-empty query-string values under "<id>_value" and "<id>" are stored as "_<id>_value" and
 * "_<id>".
 */
using System;
using System.Web;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Util;
using NVelocity.Context;
using SolraDex.Query.Data;
using System.Data;

namespace SolraDex.Query.Web.Controller
{
    class QueryKeyWordUnitInfoAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string tempid = request.QueryString["keywordtempid"] + "";

            if (tempid == string.Empty)
            {                
                tempid = "69FD852D-45C0-47A3-A2B8-51A4FB3FF4D3";
            }

            string forward = request.QueryString["forward"] + "";
            if (forward == string.Empty)
            {
                forward = "success";
            }

            string parameter = "";

            DataTable dtparameter = DataSource.ExecuteQuery("select Paraid from BAP_QUERY_PARAMETER where templateid ='" + tempid.Replace("'", "''") + "'");
            if (dtparameter.Rows.Count > 0)
            {
                foreach (DataRow dr in dtparameter.Rows)
                {
                    parameter = "";
                    // Example: Paraid "x-y" reads key "x_y_value" and stores "_x_y_value". An
                    // empty value leaves any existing context entry untouched.
                    parameter = request.QueryString[dr[0].ToString().Replace("-", "_") + "_value"] + "";
                    if (parameter != "")
                    {
                        form.Ctx.Put("_" + dr[0].ToString().Replace("-", "_") + "_value", parameter);
                    }

                    parameter = "";
                    parameter = request.QueryString[dr[0].ToString().Replace("-", "_")] + "";
                    if (parameter != "")
                    {
                        form.Ctx.Put("_" + dr[0].ToString().Replace("-", "_"), parameter);//赋值
                    }
                }
            }

            return mapping.FindForward(forward);
        }
    }
}
