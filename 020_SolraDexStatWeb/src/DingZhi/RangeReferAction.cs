/*
 * Prepares the editor for a range indicator. It echoes cid, gid and Tid into the view context,
 * then searches the Stat_RptAreaDfn ranges of the template's sheet for the first one containing
 * the requested row and column, and takes its Relrid. Without a match it forwards to "error".
 * Otherwise it adds the catalog rows, a Stat_RptGroupsDAO and any saved comptEqualInfo of that
 * range, then forwards to "success".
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
	class RangeReferAction:Action
	{
		public RangeReferAction()
		{
		}
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
       {
            string cid = request["cid"];
            form.Ctx.Put("cid",cid);
            string gid = request["gid"];
            form.Ctx.Put("gid", gid);
            string tid = request["Tid"];
            form.Ctx.Put("tid", tid);

            string col = request["col"];
            string row = request["row"];
            string sheet = request["sheet"];

            int abscol = 0;
            int absrow = 0;
            int rownum = 0;
            int colnum = 0;
            int Rid = 0;

            // long.Parse turns sheet into a number before it is appended, so a non-numeric sheet
            // throws a FormatException before any query runs.
            string sql = "select * from Stat_RptAreaDfn where tid='" + EscapeSql(tid) + "' and ShId=" + long.Parse(sheet);
            DataTable rangeTable = DataSource.ExecuteQuery(sql);
            if (rangeTable.Rows.Count > 0)
            {
                // Ranges are tested in the row order the query returns. The first one that
                // CommonDealCell.TestIn reports as containing the cell wins, and the loop stops.
                for (int i = 0; i < rangeTable.Rows.Count; i++)
                {
                    abscol = int.Parse(rangeTable.Rows[i]["abscol"].ToString());
                    absrow = int.Parse(rangeTable.Rows[i]["absrow"].ToString());
                    rownum = int.Parse(rangeTable.Rows[i]["rownum"].ToString());
                    colnum = int.Parse(rangeTable.Rows[i]["colnum"].ToString());
                    
                    if (CommonDealCell.TestIn(int.Parse(row), int.Parse(col),absrow,abscol,rownum,colnum))
                    {
                        Rid = int.Parse(rangeTable.Rows[i]["Relrid"].ToString());
                        break;
                    }
                }
            }
            
            // Rid stays 0 when no range exists or none contains the cell, and that sends the
            // request to the error forward.
            if(Rid == 0 )
                return mapping.FindForward("error");
            
            form.Ctx.Put("Rid", Rid);

            sql = "select * from Stat_RptCatalog";
            DataTable dataTable = DataSource.ExecuteQuery(sql);
            form.Ctx.Put("CatalogItems", dataTable.Rows);

            Stat_RptGroupsDAO dao = new Stat_RptGroupsDAO();
            form.Ctx.Put("GroupDao", dao);

            // Range-level definitions are the Stat_RptDataDfn rows with this RelRid and with ColId
            // and RowId null. This is the same row shape that SaveRangeReferAction deletes and
            // inserts.
            sql = "select * from Stat_RptDataDfn where Cid='"+EscapeSql(cid)+"' and Gid='"+EscapeSql(gid)+"' and Tid='"+EscapeSql(tid)+"' and RelRid="+Rid+" and  ColId is null  and RowId is null ";
            DataTable dt = DataSource.ExecuteQuery(sql);
            // Only the first matching row is read. With no match, Information is left unset.
            if(dt.Rows.Count>0)
                form.Ctx.Put("Information",dt.Rows[0]["comptEqualInfo"].ToString());

            return mapping.FindForward("success");
        }

        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

	}
}
