/*
 * Lists the report groups of a catalog that apply to a given unit. When no uid is sent, the first
 * top-level unit of the current period in Stat_RptNodeState is used. The unit's UnitType then
 * selects the groups whose grptype equals that type or is 3. nodes is set only when both the unit
 * and at least one matching group are found.
 */
using System;
using System.Data;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;

using SolraDex.Stat.Data;
namespace SolraDex.Stat.Web.MeldaLin.Tree
{
	/// <summary>
	///	获取报表数据
	/// </summary>
	class ReportTreeAction : SolraDex.ezWeb.Controller.Action
	{
        public ReportTreeAction()
        { 
         
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            Stat_RptGroupsDAO dao = new Stat_RptGroupsDAO();
            string Uid = request["uid"] ?? "";
            string Cid = request["cid"] ?? "";

            if (Cid != "")
            {
                Cid = request["cid"];
            }

            // The fallback picks the top-level unit with the lowest display order among those
            // linked to the current period.
            if (Uid == "" || Uid == null)
            {
                string sqlutid = "SELECT * FROM Stat_RptUnits left join Stat_RptUnits_Hiber on Stat_RptUnits.Uid=Stat_RptUnits_Hiber.DmCod where Stat_RptUnits_Hiber.DmParentCod='{00000000-0000-0000-0000-000000000000}' and Stat_RptUnits.uid in (select uid from Stat_RptUnits_Periods_R where pid =(select Pid from Stat_RptNodeState)) order by uorder";
                DataTable utidtemp = DataSource.ExecuteQuery(sqlutid);
                if (utidtemp.Rows.Count > 0)
                {
                    // The first column of the first row is used as the unit id. With no such unit,
                    // Uid stays empty and the next lookup finds nothing.
                    Uid = utidtemp.Rows[0][0].ToString();
                }
            }
            else
            {
                Uid = request["uid"];
            }

            string strSql = "select UnitType from Stat_RptUnits where uid='" + Uid.Replace("'", "''") + "'";
            DataTable gLoopGrid = DataSource.ExecuteQuery(strSql);
            if (gLoopGrid.Rows.Count > 0)
            {
                string str = gLoopGrid.Rows[0][0].ToString();
                // grptype 3 is always included alongside the unit's own type. For example,
                // UnitType 2 gives grptype in ('2','3').
                string sql = "select a.cid,a.gid,[name],grptype,cmpodr from Stat_RptGroupsCatalog_R a left join Stat_RptGroups b on a.gid=b.gid where cid='" + Cid.Replace("'", "''") + "' and  grptype in('" + str + "','3')";
                DataTable dt = DataSource.ExecuteQuery(sql);
                if (dt.Rows.Count > 0)
                {
                    form.Ctx.Put("nodes", dt);
                }
            }
            return mapping.FindForward("success");
        }
    }
}
