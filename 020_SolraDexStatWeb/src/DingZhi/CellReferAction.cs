/*
 * Resolves which report area of a template sheet contains a clicked cell and loads what the page
 * needs to show and edit that cell's definition. Cell ids, template, sheet and position come from
 * the request and are copied into form.Ctx. The area definitions for that template and sheet are
 * then scanned for one that contains the cell. With no match it forwards to "error". Otherwise it
 * adds the catalog rows, a groups DAO, the cell's stored definition text and the template's
 * comparison rows to the context, then forwards to "success".
 */
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Data;
using System;
using System.Web;
using SolraDex.Stat.Data;
using SolraDex.Stat.Web.DingZhi;
using SolraDex.Stat.Web.Util;
using Aspose.Cells;

namespace SolraDex.Stat.Web.DingZhi {
    /// <summary>
    /// CellReferAction 的摘要说明。
    /// </summary>
    internal class CellReferAction : SolraDex.ezWeb.Controller.Action {
        #region Action 成员

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping) {
            String cid = request["cid"];
            form.Ctx.Put("cid", cid);

            String gid = request["gid"];
            form.Ctx.Put("gid", gid);

            String tid = request["Tid"];
            form.Ctx.Put("tid", tid);

            String cellcol = request["col"];
            form.Ctx.Put("col", cellcol);

            String cellrow = request["row"];
            form.Ctx.Put("row", cellrow);

            String cursheet = request["sheet"];
            form.Ctx.Put("sheet", cursheet);

            // Rid stays 0 unless an area contains the cell, and 0 is the not-found signal tested
            // below. A matching area whose Relrid is itself 0 therefore also ends in "error".
            int abscol = 0;
            int absrow = 0;
            int rownum = 0;
            int colnum = 0;
            int Rid = 0;

            // EscapeSql doubles quotes in tid and sheet so they fit inside the quoted literals.
            String sql = "select * from Stat_RptAreaDfn where tid='" + EscapeSql(tid) + "' and ShId='" + EscapeSql(cursheet) + "'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0) {
                // Areas are tried in the order the query returns them, and the first that contains
                // the cell wins. int.Parse throws if row or col is missing from the request or is
                // not an integer, or if a numeric column holds non-numeric text.
                for (int i = 0; i < dt.Rows.Count; i++) {
                    abscol = int.Parse(dt.Rows[i]["abscol"].ToString());
                    absrow = int.Parse(dt.Rows[i]["absrow"].ToString());
                    rownum = int.Parse(dt.Rows[i]["rownum"].ToString());
                    colnum = int.Parse(dt.Rows[i]["colnum"].ToString());
                    // CommonDealCell.TestIn gets the cell's row and column followed by the area's
                    // absrow, abscol, rownum and colnum; its result decides whether this area's
                    // Relrid is taken.
                    if (CommonDealCell.TestIn(int.Parse(cellrow), int.Parse(cellcol), absrow, abscol, rownum, colnum)) {
                        Rid = int.Parse(dt.Rows[i]["Relrid"].ToString());
                        break;
                    }
                }
            }
            if (Rid == 0) {
                return mapping.FindForward("error");
            } else {
                form.Ctx.Put("Rid", Rid);

                String sql2 = "select * from Stat_RptCatalog";
                DataTable catalog = DataSource.ExecuteQuery(sql2);
                form.Ctx.Put("CatalogItems", catalog.Rows);

                Stat_RptGroupsDAO gDao = new Stat_RptGroupsDAO();
                form.Ctx.Put("GroupDao", gDao);

                // row and col go in unquoted as numbers, and reaching this branch means int.Parse
                // already accepted both. The filter matches on catalog, group, template, area and
                // cell position.
                string cdsql = "select * from Stat_RptDataDfn where Cid='" + EscapeSql(cid) + "' and Gid='" + EscapeSql(gid) + "' and Tid='" + EscapeSql(tid) + "' and RelRid=" + Rid + " and RowId=" + cellrow + " and ColId=" + cellcol;
                DataTable cd = DataSource.ExecuteQuery(cdsql);
                // The Information key is set only when a definition row exists; otherwise it is
                // left out of the context.
                if (cd.Rows.Count > 0)
                    form.Ctx.Put("Information", cd.Rows[0]["comptEqualInfo"].ToString());
                // The template's data comparisons, for saveSjbdAction's edit and delete forms.
                form.Ctx.Put("compares", SolraDex.BAP.Util.SqlHelper.ExecuteDataset(DataSource.GetConnStr(), CommandType.Text,
                    "select ID, RelRid, RowId, ColId, CmpName, SqlDesc, [SQL] from Stat_RptCellCmpSQL where Tid=@p0 order by RelRid, RowId, ColId", new System.Data.SqlClient.SqlParameter("@p0", tid)).Tables[0]);

                return mapping.FindForward("success");
            }
        }
        #endregion

        /// <summary>
        /// Doubles each single quote so the value can sit inside a SQL string literal. A null input
        /// comes back as null.
        /// </summary>
        private static string EscapeSql(string value) {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
