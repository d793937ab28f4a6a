/*
 * Builds SQL Server TOP-based paging around a query. It counts the query's rows through
 * DataSource.ExecuteScalar, reports the count through total, and returns the query text for one
 * zero-based page sorted by orderField.
 */
using System;
using SolraDex.Dyxxgl.Data;

namespace SolraDex.Dyxxgl.Web.Util
{
    public class SqlUtil
    {

        public static string GetPageSql(int pagesize, int pageno, string sql, string orderField, bool isAsc, ref int total)
        {
            // A string with no space is treated as a table name and wrapped in select *.
            if (sql.IndexOf(" ") < 0)
            {
                sql = "select * from " + sql;
            }
            total = int.Parse("" + DataSource.ExecuteScalar(String.Format("select count(*) from ({0}) tb1", sql)));
            String fasc = "asc";
            String lAsc = "desc";
            if (!isAsc)
            { fasc = "desc";
            lAsc = "asc";
            }
            total = int.Parse("" + DataSource.ExecuteScalar(String.Format("select count(*) from ({0}) tb1", sql)));
            //第一页
            if (pageno == 0)
            {
                // First page: the top pagesize rows in the requested order.
                return string.Format("select top {3} * from ({0} ) tb1 order by {1} {2}", sql, orderField, fasc, pagesize);
            }
            //最后一页
            int pagecount = total / pagesize;
            if (total % pagesize > 0)
            {
                pagecount++;
            }
            // Last page: take the final total - pageno*pagesize rows in reverse order, then sort
            // them back. For example, total 33, size 15, pageno 2 takes the last 3 rows.
            if (pageno +1 == pagecount)
            {
                return string.Format("select * from ( select top {3} * from ({0}) tb1  order by {1} {2}) tb2  order by {1} {4}", sql, orderField, lAsc, total - pageno * pagesize, fasc);
            }
            //中间页
            int page = (pageno +1)* pagesize;
            int remainderRow =total - page;
            if (page < remainderRow)
            {
                return string.Format("select * from ( select top {0} * from ( select top {1} * from ({2}) tb1 order by {3} {4} ) tb2 order by {3} {5} ) tb3 order by {3} {4}", pagesize, page, sql, orderField, fasc, lAsc);
            }
            else
            {
                return string.Format("select top {0} * from ( select top {1} * from ({2}) tb1 order by {3} {4}) tb2 order by {3} {5}", pagesize, remainderRow + pagesize, sql, orderField, lAsc, fasc);
            }
        }
    }
}
