/*
 * Returns one page of a query's rows, or only its total, optionally limited to the session node
 * and every node beneath it. Both methods delegate paging to QUtil.GetPageSql with descending
 * order and no tie-break column.
 */
using System;
using System.Data;
using System.Web;

using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

using SolraDex.BAP.Util.DB;
using SolraDex.BAP.Util;
using DB = SolraDex.BAP.Util.DB;
namespace SolraDex.DBLog.Web
{
    public class ShowResult
    {
        public DataTable getResultDt(int start, int limit, string sql, string ordfield, bool nodeidright)
        {
            // Turns a row offset into a zero-based page number by integer division: start 20 with
            // limit 10 gives 21 / 10 = 2.
            int pageNo = Convert.ToInt32((start + 1) / limit);
            int pageSize = limit;
            int total = 0;
            if (nodeidright)
            {
                // Requires NODE_ID in the session. Quotes are doubled, and the comma list becomes
                // an IN list, so "5,7,9" turns into in('5','7','9').
                string nodeids = ShowResult.GetSubNode(HttpContext.Current.Session["NODE_ID"].ToString());
                sql = "select * from (" + sql + ") tt where tt.nodeid in('" + nodeids.Replace("'", "''").Replace(",", "','") + "')";
            }
            string querySql = QUtil.GetPageSql(pageSize,pageNo, sql, ordfield, false, ref total, "");
            DataTable dtr = DB.DataSource.ExecuteQuery(querySql);
            return dtr;
        }

        public int getTotal(int start, int limit, string sql, string ordfield, bool nodeidright)
        {
            int pageNo = Convert.ToInt32((start + 1) / limit);
            int pageSize = limit;
            int total = 0;
            if (nodeidright)
            {
                string nodeids = ShowResult.GetSubNode(HttpContext.Current.Session["NODE_ID"].ToString());
                sql = "select * from (" + sql + ") tt where tt.nodeid in('" + nodeids.Replace("'", "''").Replace(",", "','") + "')";
            }
            // GetPageSql is called here only to fill total through ref; the query it returns is
            // never run.
            string querySql = QUtil.GetPageSql(pageSize, pageNo, sql, ordfield, false, ref total, "");

            return total;
        }
        private static string GetSubNode(string nodeid)
        {
            string st = nodeid;
            string sql = "select * from Z_Node_ZENVEREX_R where parentid = '" + nodeid.Replace("'", "''") + "'";
            DataTable dt = DB.DataSource.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            { 
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow dr = dt.Rows[i];
                    // Works depth first, appending each child's own list after its parent. Parent
                    // 5 with children 7 and 8, where 7 has child 9, gives "5,7,9,8".
                    string nodeids=ShowResult.GetSubNode(dr["NodeID"].ToString());
                    if (nodeids != "")
                    {
                        st = st + "," + nodeids;
                    }
                }
            }

            return (st) ;
        }
	}
}
