/*
 * Loads the export definition rows of one template that have a non-empty name, ordered by OrderId,
 * and hands the table to the view.
 */
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;
using System;
using System.Data;
using System.Web;

namespace SolraDex.Stat.Web.MeldaLin.Postil
{
    internal class ShuLiPostil : SolraDex.ezWeb.Controller.Action
    {
        #region Method - public FDat_Result Execute(  )

        /// <summary>
        /// Without a Tid nothing is queried, so the context holds neither dt nor exception, and the
        /// action still forwards to success.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string Uid = request["Uid"];
            string Cid = request["Cid"];
            string Tid = request["Tid"];
            string tsql = "";
            if (Tid != null)
            {
                try
                {
                    tsql = "SELECT * FROM dbo.Stat_RptTemplatesExpDfn WHERE Tid= '" + SqlText(Tid) + "' AND ISNULL(name,'')<>'' order by OrderId";
                    DataTable dt = DataSource.ExecuteQuery(tsql);
                    // dt goes into the context only when at least one row matched, so the view can
                    // tell an empty result by dt being absent.
                    if (dt.Rows.Count > 0)
                    {
                        form.Ctx.Put("dt", dt);
                    }
                }
                catch (Exception ee)
                {
                    form.Ctx.Put("exception", ee);
                }
            }
            return mapping.FindForward("success");
        }

        #endregion Method - public FDat_Result Execute(  )

        private static string SqlText(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }
    }
}
