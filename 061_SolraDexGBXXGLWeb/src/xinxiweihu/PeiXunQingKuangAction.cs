/*
 * Fetches one person's training details as a single string from the database function
 * A11_BJXA1111_RMB_Detail. The string is split on '@' into rows of a one-column table, "Info",
 * which the view receives as "PeiXunDataDetail". A null result becomes an empty string and leaves
 * the table with no rows.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Web.Controller;
using NVelocity.Context;
using System.Data;


namespace SolraDex.GBXXGL.Web.xinxiweihu
{
    class PeiXunQingKuangAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            DataTable dt = new DataTable();
            DataColumn dc = new DataColumn("Info");
            dt.Columns.Add(dc);

                string personid = WebCommon.GetContextValue(form, request, "personid");

                string strSql =
                    " SELECT dbo.[A11_BJXA1111_RMB_Detail]('" + EscapeSqlValue(personid) +
                    "') ";
                // Appending "" turns a null result into "", so the split below runs only when text
                // came back.
                string strInfo = DataSource.ExecuteScalar(strSql) + "";

                if (strInfo != "")
                {
                    // Empty pieces are kept. For example, "a@b@" yields three rows: "a", "b" and
                    // "".
                    string[] strArray = strInfo.Split(new char[] { '@' });
                    for (int i = 0; i < strArray.Length; i++)
                    {
                        DataRow dr = dt.NewRow();
                        dr.ItemArray = new object[] { strArray[i] };
                        dt.Rows.Add(dr);
                    }
                }


                form.Ctx.Put("PeiXunDataDetail", dt);

            return mapping.FindForward("success");
        }

        private static string EscapeSqlValue(string value)
        {
            // Backslashes are doubled first and then single quotes, so O'B\ becomes O''B\\. Null
            // stays null.
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "''");
        }
    }
}
