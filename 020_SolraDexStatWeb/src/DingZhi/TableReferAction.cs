/*
 * Loads the table-level indicator editor. It echoes cid, gid and Tid into the view context and
 * adds every Stat_RptCatalog row plus a Stat_RptGroupsDAO. If a table-level Stat_RptDataDfn row
 * exists, its comptEqualInfo is added as Information before the action forwards to success.
 */
using System;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Stat.Data;


using System.Web;
using System.Data;
using SolraDex.ezWeb;
using NVelocity.Context;

namespace SolraDex.Stat.Web.DingZhi
{
	class TableReferAction:Action
	{
		public TableReferAction()
		{
		}
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
       {
            string cid = request["cid"];
            form.Ctx.Put("cid",cid);
            string gid = request["gid"];
            form.Ctx.Put("gid", gid);
            // The value is read from the "Tid" request key but stored under "tid"; the queries
            // below use this same value.
            string tid = request["Tid"];
            form.Ctx.Put("tid", tid);
           
            string sql = "select * from Stat_RptCatalog";
            DataTable dataTable = DataSource.ExecuteQuery(sql);
            form.Ctx.Put("CatalogItems", dataTable.Rows);

            Stat_RptGroupsDAO dao = new Stat_RptGroupsDAO();
            form.Ctx.Put("GroupDao", dao);

            // Matches the row that SaveTableReferAction writes, with RelRid, ColId and RowId all
            // null. Only the first such row is read, and with none, Information stays unset.
            sql = "select * from Stat_RptDataDfn where Cid='"+EscapeSql(cid)+"' and Gid='"+EscapeSql(gid)+"' and Tid='"+EscapeSql(tid)+"' and RelRid is null  and  ColId is null  and RowId is null ";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if(dt.Rows.Count>0)
                form.Ctx.Put("Information",dt.Rows[0]["comptEqualInfo"].ToString());

            return mapping.FindForward("success");
        }

        /// <summary>
        /// Same quote doubling as the other actions, so "a'b" becomes "a''b" and null stays null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

	}
}
