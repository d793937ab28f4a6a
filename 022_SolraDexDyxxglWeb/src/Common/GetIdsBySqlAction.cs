/*
 * Runs a SQL query chosen by the request and passes the first-column values to the view as one
 * string under "ids". The query text comes from the session entry "SQL_" plus the sqlid parameter,
 * or from the context value "sql" when that entry is empty. Any exception stores "error" instead,
 * and the action always forwards to "success".
 */
using System;
using System.Web;
using System.Web.SessionState;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using NVelocity;
using SolraDex.Dyxxgl.Data;
using System.Data;

namespace SolraDex.Dyxxgl.Web.Common
{
    class GetIdsBySqlAction : Action
    {
        #region IController 成员

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string personIds = "";
            // A missing session entry converts to an empty string, which triggers the fallback
            // below.
            string sql = Convert.ToString(HttpContext.Current.Session["SQL_" + request["sqlid"]]);
            try
            {
                if (sql == "")
                {
                    sql = (form.Ctx.Get("sql") != null ? form.Ctx.Get("sql").ToString() : "");
                }
                DataTable dt = DataSource.ExecuteQuery(sql);
                if (dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // Values are appended with nothing between them, so rows holding 12 and 7
                        // give "127".
                        personIds += dt.Rows[i].ItemArray[0].ToString();
                    }
                }
                form.Ctx.Put("ids", personIds);
            }
            catch
            {
                form.Ctx.Put("ids", "error");
            }
            

            return mapping.FindForward("success");
        }

        #endregion
    }
}
