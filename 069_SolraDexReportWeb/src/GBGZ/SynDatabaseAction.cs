using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Util;
using SolraDex.Report.Data;
using SolraDex.Report.Web;

namespace SolraDex.Report.Web.GBGZ
{
    /// <summary>
    /// Copies each batch review table's rows for one batch, skipping tables that already hold rows
    /// for that batch.
    /// </summary>
    class SynDatabaseAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            #region definition
            string pBatchid = request["batchid"] == null ? "" : request["batchid"];
            string[] bjgzmuldb ={"bjgz01","bjgz02","bjgz03"};
            bool result = false;
            string bjgzname = "";
            #endregion -->end definiton
            #region SynDatabase
            try
            {
                for (int i = 0; i < bjgzmuldb.Length; i++)
                {
                    bjgzname = bjgzmuldb[i];
                    // Quotes are doubled so a batch id containing an apostrophe stays inside the
                    // string literal.
                    string GbgzSql = "select * from " + bjgzname + " where batchid='" + pBatchid.Replace("'", "''") + "'";
                    if (DataSource.ExecuteQuery(GbgzSql).Rows.Count == 0)
                    {
                        // result holds only the last table's outcome, so an earlier success can be
                        // reported when a later table was skipped.
                        result = ProjectDataSource.SynDataBase(GbgzSql, bjgzname);
                    }                   
                }
                form.Ctx.Put("result", result);
            }
            catch (Exception ex)
            {
                // Only the table being processed when the exception was raised is cleared for this
                // batch; tables copied before it keep their rows.
                ProjectDataSource.ExecuteNonQuery("delete from "+bjgzname+" where batchid = '" + pBatchid.Replace("'", "''") + "'");
                form.Ctx.Put("result", result);
            }
            return mapping.FindForward("success");
            #endregion  -->end SynDatabase
        }
    }
}
