/*
 * Saves the table-level formula of a template. It deletes the Stat_RptDataDfn row for cid, gid and
 * tid whose RelRid, ColId and RowId are all null, then inserts a new row under a fresh GUID with
 * content as the formula and Info as its text, and forwards to success.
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
    /// 保存表指标
    /// </summary>
	class SaveTableReferAction:Action
	{
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string cid = request["cid"];
            string gid = request["gid"];
            string tid = request["tid"];
            string info = request["Info"];
            string eqstr = request["content"];


           
            string uid = Guid.NewGuid().ToString();

            // Null in all three of RelRid, ColId and RowId marks a table-level row, so this delete
            // leaves the range and cell definitions of the same template in place.
            string sql = "delete from Stat_RptDataDfn where Cid='" + EscapeSql(cid) + "' and Gid='" + EscapeSql(gid) + "' and Tid='" + EscapeSql(tid) + "' and RelRid is null  and  ColId is null  and RowId is null ";
            DataSource.ExecuteNonQuery(sql);

            // RelRid, RowId and ColId are left out of the column list and get their column
            // defaults. The delete above and TableReferAction both match this row by those columns
            // being null.
            sql = "insert into Stat_RptDataDfn(Id,Cid,Gid,Tid,comptEqual,comptEqualDesc,comptEqualInfo) values('" + uid + "','" + EscapeSql(cid) + "','" + EscapeSql(gid) + "','" + EscapeSql(tid) + "','" + EscapeSql(eqstr) + "','','" + EscapeSql(info) + "' )";
            DataSource.ExecuteNonQuery(sql);
                        
            return mapping.FindForward("success");
        }

        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
	}
}
