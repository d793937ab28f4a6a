/*
 * Supplies the template tree for a group, together with the template ids already linked to a unit
 * in that catalog and group. When no uid is sent, it falls back to the first top-level unit of the
 * current period recorded in Stat_RptNodeState, ordered by display order. All templates are listed
 * without a gid, or only that group's templates with one. The ids already chosen go into the
 * context as "ds", so the view can mark them.
 */
using System;
using System.Web;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;
using SolraDex.Stat.Data;
using System.Data;

namespace SolraDex.Stat.Web.MeldaLin
{
    class TempTreeAction : SolraDex.ezWeb.Controller.Action
    {
        public TempTreeAction()
        {

        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            string Gid = "";
            DataTable dt = new DataTable();
            string Uid = request["uid"] ?? "";
            string Cid = request["cid"] ?? "";
            if (request["gid"] != null)
                Gid = request["gid"].ToString();
            if (Cid != "")
            {
                Cid = request["cid"].ToString(); ;
            }

            Stat_RptTemplatesDAO dao;
            if (Uid == "")
            {
                // Top-level units are the ones whose parent in Stat_RptUnits_Hiber is the empty
                // GUID.
                string sqlutid = "SELECT * FROM Stat_RptUnits left join Stat_RptUnits_Hiber on Stat_RptUnits.Uid=Stat_RptUnits_Hiber.DmCod where Stat_RptUnits_Hiber.DmParentCod='{00000000-0000-0000-0000-000000000000}' and Stat_RptUnits.uid in (select uid from Stat_RptUnits_Periods_R where pid =(select Pid from Stat_RptNodeState)) order by uorder";
                DataTable utidtemp = DataSource.ExecuteQuery(sqlutid);
                if (utidtemp.Rows.Count > 0)
                {
                    // The value taken is the first column of the first row. When no unit
                    // qualifies, Uid stays empty and the lookup below matches nothing.
                    Uid = utidtemp.Rows[0][0].ToString();
                }
            }
            else
            {
                Uid = request["uid"].ToString();
            }

            dao = new Stat_RptTemplatesDAO();

            if (Gid == "")
            {

                dt = dao.GetStat_RptTemplatesTable();
                form.Ctx.Put("nodes", dt);
            }
            else
            {
                dt = dao.GetStat_RptTemp(Gid);
                form.Ctx.Put("nodes", dt);

            }
            form.Ctx.Put("dao", dao);

            // A missing gid or cid is compared as an empty string, so only related rows stored
            // with empty values would match.
            DataTable ds = DataSource.ExecuteQuery("select tid from Stat_RptUnitRptRelate left join Stat_RptGroups on Stat_RptUnitRptRelate.gid=Stat_RptGroups.gid where uid='" + Uid.Replace("'", "''") + "'and cid='" + Cid.Replace("'", "''") + "'and Stat_RptUnitRptRelate.gid='" + Gid.Replace("'", "''") + "'");
            form.Ctx.Put("ds", ds);

            return mapping.FindForward("success");
        }
    }
}
