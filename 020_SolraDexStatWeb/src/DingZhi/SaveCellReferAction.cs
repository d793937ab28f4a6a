/*
 * Saves the formula and info text for one cell of a range. It first deletes any Stat_RptDataDfn
 * row with the same cid, gid, tid, rid, row and col, then inserts a new row under a fresh GUID, so
 * one row remains per such key after each save.
 */
using System;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Stat.Data;


using System.Web;
using SolraDex.ezWeb;
using NVelocity.Context;



namespace SolraDex.Stat.Web.DingZhi
{
    /// <summary>
    /// 保存单元格指标
    /// </summary>
	class SaveCellReferAction:Action
	{
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string cid = request["cid"];
            string gid = request["gid"];
            string tid = request["tid"];
            string col = request["col"];
            string row = request["row"];
            string rid = request["rid"];
            string info = request["Info"];
            string eqstr = request["content"];

            string uid = Guid.NewGuid().ToString();
            // rid, row and col go through long.Parse, so a missing or non-numeric value throws
            // before either statement runs.
            string sql = "delete from Stat_RptDataDfn where Cid='" + EscapeSql(cid) + "' and Gid='" + EscapeSql(gid) + "' and Tid='" + EscapeSql(tid) + "' and RelRid=" + long.Parse(rid) + " and RowId=" + long.Parse(row) + " and ColId=" + long.Parse(col);
            DataSource.ExecuteNonQuery(sql);

            // The insert is positional, so the value order must follow the table's column order.
            // The empty value sits between the formula and the Info text, matching the comptEqual,
            // comptEqualDesc, comptEqualInfo order used by the named-column inserts.
            sql = "insert into Stat_RptDataDfn values('"+uid+"','"+EscapeSql(cid)+"','"+EscapeSql(gid)+"','"+EscapeSql(tid)+"',"+long.Parse(rid)+","+long.Parse(row)+","+long.Parse(col)+",'"+EscapeSql(eqstr)+"','','"+EscapeSql(info)+"' )";
            DataSource.ExecuteNonQuery(sql);
                      
            return mapping.FindForward("success");
        }

        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
	}
}
