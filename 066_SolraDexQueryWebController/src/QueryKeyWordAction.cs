/*
 * Copies query parameter values from the query string into the form context for a keyword query
 * template, then forwards to the requested view. A fixed template id is used when keywordtempid is
 * missing, and the forward defaults to "success". Each Paraid of the template has '-' turned into
 * '_'. The query-string keys "<id>_value" and "<id>" are then stored as "_<id>_value" and "_<id>"
 * when they are non-empty.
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
    class QueryKeyWordAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string tempid = request.QueryString["keywordtempid"] + "";
            if (tempid == string.Empty)
            {
                tempid = "C50AA313-E276-4EAF-9B7E-527CE30E64F4";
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
                    // Example: Paraid "a-b" reads query-string key "a_b_value" and stores it as
                    // "_a_b_value"; empty values are not put, so existing context keys stay as
                    // they were.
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
