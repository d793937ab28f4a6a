/*
 * Lists party organisations from D01 that have a D03 row, optionally limited by a date window on
 * D03's D0371. Execute reads startT and endT, appends the bounds that are present and orders the
 * result by PartyMana.InpFrq. The table is stored as "dt" in the form context before forwarding to
 * "success". Any exception forwards to "failure".
 */
using System;
using System.Web;
using System.Data;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

using NVelocity.Exception;
using NVelocity.Context;
using NVelocity.App;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Web;

namespace SolraDex.Dyxxgl.Web.Query.DYFXReport
{
    class MYSJDYHJDZZMCAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string startT = WebCommon.GetContextValue(form, request, "startT");
            string endT = WebCommon.GetContextValue(form, request, "endT");
            // D03 is an inner join, so an organisation with no D03 row is left out, and one with
            // several D03 rows appears once for each. PartyMana is joined only for the sort key.
            string strSQL = @"SELECT D0101 AS [党组织名称],D0104 AS [党组织简称],dbo.PartyManaA.dmcpt AS [上一级党组织名称],CONVERT(VARCHAR(10),D0144,120) AS [批准建立党组织日期] FROM D01  LEFT OUTER JOIN dbo.partymanaA ON dbo.D01.D0127=dbo.partymanaA.Dmcod LEFT OUTER JOIN dbo.PartyMana ON dbo.D01.D00=dbo.PartyMana.Dmcod INNER JOIN dbo.D03 D031 ON D01.D00=D031.D00 ";
            // "where 1=1" is added on its own so each optional bound can begin with "and".
            strSQL = strSQL + " where 1=1 ";
            if (startT != null && startT != "" && endT != null && endT != "")
            {
                // Both bounds are inclusive, and the dates are compared as yyyy-mm-dd strings.
                strSQL = strSQL + " and convert(varchar(10),D031.D0371,120) between '" + startT.Replace("'", "''") + "' and '" + endT.Replace("'", "''") + "'";
            }
            else
            {
                if (startT != null && startT != "")
                {
                    strSQL = strSQL + " and convert(varchar(10),D031.D0371,120) >= '" + startT.Replace("'", "''") + "'";
                }
                else if (endT != null && endT != "")
                {
                    // Only the upper bound is given.
                    strSQL = strSQL + " and convert(varchar(10),D031.D0371,120) <= '" + (endT ?? "").Replace("'", "''") + "'";
                }
            }
            // An organisation with no PartyMana row has a NULL sort key, and SQL Server puts NULLs
            // first in ascending order.
            strSQL += " ORDER BY dbo.PartyMana.InpFrq ";
            try
            {
                DataTable dtUser = DataSource.ExecuteQuery(strSQL);
                form.Ctx.Put("dt", dtUser);
                return mapping.FindForward("success");
            }
            catch (Exception)
            {
                return mapping.FindForward("failure");
            }
        }
    }
}
