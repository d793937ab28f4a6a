/*
 * Turns a query-template type row into a one-element list under the context key "all", for the
 * success view. When an "id" value is supplied, the row is looked up by codeid; otherwise it is
 * looked up by a fixed codevalue. Only the first row's CodeID and CodeName are copied. If no row
 * matches, an unpopulated object is still added, so the view always receives exactly one item.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Web;

using System.Collections;


using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using log4net;
using NVelocity.Context;

using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Web.Controller;

namespace SolraDex.Dyxxgl.Web.Ywcheck
{
    internal class choosePersonRangeAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string id = QueryWebCommon.GetContextValue(form, request, "id");
            if (id != null && id != "")
            {
                // Quotes are doubled so the id stays inside the string literal. Ordering by pindex
                // decides which row counts as the first when several match.
                string sql = "select * from BAP_CT_QUERY_TEMPLATE_TYPE where  codeid='" + id.Replace("'", "''") + "' order by pindex";
                DataTable dt = DataSource.ExecuteQuery(sql);
                BAP_CT_QUERY_TEMPLATE_TYPE test = new BAP_CT_QUERY_TEMPLATE_TYPE();
                if (dt.Rows.Count > 0)
                {
                    // new Guid throws if the stored CodeID text is not a valid GUID.
                    test.CodeID = new Guid(dt.Rows[0]["CodeID"].ToString());
                    test.CodeName = dt.Rows[0]["CodeName"].ToString();
                }
                IList all = new ArrayList();
                all.Add(test);
                form.Ctx.Put("all", all);
            }
            else
            {
                // With no id, the same single-item list is built from the row whose codevalue is
                // this fixed value.
                string sql2 = "select * from BAP_CT_QUERY_TEMPLATE_TYPE where  codevalue='dyxxgl_query_template_3' order by pindex";
                DataTable dt2 = DataSource.ExecuteQuery(sql2);
                BAP_CT_QUERY_TEMPLATE_TYPE test2 = new BAP_CT_QUERY_TEMPLATE_TYPE();
                if (dt2.Rows.Count > 0)
                {
                    test2.CodeID = new Guid(dt2.Rows[0]["CodeID"].ToString());
                    test2.CodeName = dt2.Rows[0]["CodeName"].ToString();
                }
                IList all2 = new ArrayList();
                all2.Add(test2);
                form.Ctx.Put("all", all2);

            }
            return mapping.FindForward("success");
        }
    }
}
