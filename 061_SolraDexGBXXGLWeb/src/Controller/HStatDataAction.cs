/*
 * Stores one statistic value for a date range and code in bap_datacheck_stat, updating the
 * existing row or inserting a new one, and returns no forward. The part parameter names the column
 * and value supplies the number. Both are placed into SQL unquoted after regex checks, while the
 * other text parameters have their quotes doubled.
 */
using System;
using System.Text.RegularExpressions;
using System.Data;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Report.Data;

namespace SolraDex.GBXXGL.Web.Controller
{
    class HStatDataAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string stardate = (request["stardate"] ?? "").Replace("'", "''");
            string endDate = (request["enddate"] ?? "").Replace("'", "''");
            string jb01dmcod = (request["dmcod"] ?? "").Replace("'", "''");
            string value = request["value"] ?? "";
            string part = request["part"] ?? "";
            // part must consist of word characters only and value must be a plain signed decimal
            // such as -3 or 12.5; otherwise nothing is written.
            if (!Regex.IsMatch(part, @"^\w+$") || !Regex.IsMatch(value, @"^-?\d+(\.\d+)?$"))
                return null;
            string sql = "";
            string qhsql = "select * from bap_datacheck_stat where starDate='" + stardate + "' and endDate='" + endDate + "' and JB01Dmcod='" + jb01dmcod + "'";
            DataTable qh = DataSource.ExecuteQuery(qhsql);
            if (qh.Rows.Count > 0)
                sql = "update bap_datacheck_stat set " + part + "=" + value + " where starDate='" + stardate + "' and endDate='" + endDate + "' and JB01Dmcod='" + jb01dmcod + "'";
            else
            {
                // A new row puts value in the second column when part is HtotalNo and in the third
                // otherwise, with 0 in the other one. This relies on the table's column order.
                if (part == "HtotalNo")
                    sql = "INSERT INTO bap_datacheck_stat values (newid()," + value + ",0,'" + stardate + "','" + endDate + "','" + jb01dmcod + "')";
                else
                    sql = "INSERT INTO bap_datacheck_stat values (newid(),0," + value + ",'" + stardate + "','" + endDate + "','" + jb01dmcod + "')";
            }
            DataSource.ExecuteNonQuery(sql);
            return null;
        }
    }
}
