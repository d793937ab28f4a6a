/*
 * Reads jb02 rows for the current user's node with DataSource queries and returns them as lists of
 * DataRow objects. GetMinDmcod filters by the user's JB02 right subquery and keeps only the first
 * row, while GetObject filters by the node's B01_jb02_R links and keeps every row.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.Web;
using System.Collections.Generic;
using Aspose.Cells;
using SolraDex.GBXXGL.Data;
using NVelocity;
using NVelocity.App;
using NVelocity.Runtime;
using SolraDex.BAP.Util;
using SolraDex.DXA.Adapter.JalviRex;
using SolraDex.DXA.Adapter.GWYDataManage;

namespace SolraDex.GBXXGL.Web.Controller
{
    public class JB02Dao {

        /// <summary>
        /// Doubles each single quote so the value stays inside a quoted SQL literal; null comes
        /// back as null, which concatenation turns into an empty literal.
        /// </summary>
        private static string QuoteSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public IList GetMinDmcod()
        {
            //取得用户授权;
            string GuikouRight = UserRight.GetJB02Right();
            string NodeId = UserRight.GetNodeId();
            // The right string is spliced in as a derived table and must yield a dmcod column.
            string strSql = @"select distinct jb02.*,jb02.dmcod as Guikou from jb02 inner join (" + GuikouRight + ") as tg on jb02.dmcod=tg.dmcod " +
            "where nodeid='" + QuoteSql(NodeId) + "' order by jb02.InpFrq"; 
            DataTable dt = DataSource.ExecuteQuery(strSql);
            // Capacity is 1 or 0 because only the lowest-InpFrq row is kept.
            int len = dt.Rows.Count > 0 ? 1 : 0;
            IList list = new System.Collections.ArrayList(len);
            if (dt.Rows.Count > 0)
            {
                list.Add(dt.Rows[0]);
            }
            return list;
        }

        public IList GetObject() {
            string NodeId = UserRight.GetNodeId();
            // The node id is used twice: once in the link subquery and once on jb02 itself.
            string strSql = @"select * from jb02 inner join (select distinct dmcod from B01_jb02_R where NodeID='"
            + QuoteSql(NodeId) + "') as bjn on bjn.dmcod=jb02.dmcod where nodeid='" + QuoteSql(NodeId) + "' order by jb02.InpFrq";
            DataTable dt = DataSource.ExecuteQuery(strSql);
            int len = dt.Rows.Count;
            IList list = new System.Collections.ArrayList(len);
            for (int i = 0; i < len; i++)
            {
                list.Add(dt.Rows[i]);
            }
            return list;
        }
    }
}
