/*
 * Prepares the report-selection page for one unit.
 */
using System;
using System.Web;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;

using SolraDex.Stat.Data;
namespace SolraDex.Stat.Web.MeldaLin
{
	/// <summary>
	///	报表选择Action
	/// </summary>
	class SelectReportAction : SolraDex.ezWeb.Controller.Action
	{
        public SelectReportAction()
        { 
        
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // The page lists every template with its catalog and group, and the unit's current ones, for SelectReportSave's CGTIDs.
            string uid = request["Uid"] ?? "";
            form.Ctx.Put("Uid", uid);
            // Each row is one template of one group within one catalog. A group linked to two
            // catalogs therefore lists its templates twice, once under each catalog. Rows are
            // ordered by catalog, then group, then template.
            form.Ctx.Put("templates", DataSource.ExecuteQuery("select R.Cid, R.Gid, T.Tid, C.Name as CName, G.Name as GName, T.Name from Stat_RptGroupsCatalog_R R inner join Stat_RptCatalog C on C.Cid=R.Cid inner join Stat_RptGroups G on G.Gid=R.Gid inner join Stat_RptTemplates T on T.Gid=R.Gid order by C.OrderId, G.Cmpodr, T.Cmpodr"));
            // The unit's current choices come back in their stored order. A missing Uid is passed
            // as an empty string and matches nothing.
            form.Ctx.Put("selected", SolraDex.BAP.Util.SqlHelper.ExecuteDataset(DataSource.GetConnStr(), System.Data.CommandType.Text,
                "select Cid, Gid, Tid from Stat_RptUnitRptRelate where Uid=@p0 order by OrderId", new System.Data.SqlClient.SqlParameter("@p0", uid)).Tables[0]);
            return mapping.FindForward("success");     
        }
    }
}
