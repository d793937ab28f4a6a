/*
 * Returns one level of the units attached to a period. Without parentid, it loads the period's top
 * units and also exposes the DAO; if no pid is given, it first falls back to the first row of
 * Stat_RptNodePeriods. With parentid, it loads that unit's children within pid.
 */
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Stat.Data;
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;

namespace SolraDex.Stat.Web.MeldaLin
{
    class PeriodsUnitAction : SolraDex.ezWeb.Controller.Action
    {
        public PeriodsUnitAction()
        {

        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, 
            ActionForm form, ActionMapping mapping)
        {
            string pid = String.Empty;
            string parentid = String.Empty;

            Stat_RptUnitsDAO page1 = new Stat_RptUnitsDAO();

            if ((request["pid"] ?? "") != "")
            {
                pid = request["pid"].ToString();
            }

            if ((request["parentid"] ?? "") != "")
            {
                parentid = request["parentid"].ToString();
            }
            if (parentid == "")
            {
                if (pid == "")
                {
                    // With no ORDER BY, the fallback period is whichever row the database returns
                    // first. If the table is empty, pid stays empty.
                    string sql4 = "SELECT top 1 pid FROM Stat_RptNodePeriods";
                    System.Data.DataTable dt = DataSource.ExecuteQuery(sql4);
                    if (dt.Rows.Count > 0)
                    {
                        pid = dt.Rows[0][0].ToString();
                    }
                }
                form.Ctx.Put("dao", page1);
                form.Ctx.Put("nodes", page1.GetPeriodsUnit(pid));
            }
            else
            {
                // The DAO is not put in the context on this branch.
                form.Ctx.Put("nodes", page1.GetUnitChilds(parentid, pid));
            }
            return mapping.FindForward("success");
        }



    }
}
