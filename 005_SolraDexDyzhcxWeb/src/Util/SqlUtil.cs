/*
 * Rewrites a query into TOP-based paging SQL for a zero-based page number and reports the total
 * row count through total. The first page is a plain TOP. Later pages nest TOP queries in opposite
 * orders, cutting from whichever end of the result is nearer.
 */
using System;
using SolraDex.Dyzhcx.Data;


namespace SolraDex.Dyzhcx.Web.Util
{
	/// <summary>
	/// 通用的SQL处理类
	/// </summary>
	public class SqlUtil
	{
		/// <summary>
		/// 对 Sql 语句进行分页处理
		/// </summary>
		/// <param name="pagesize">每页的大小</param>
		/// <param name="pageno">待显示页的索引</param>
		/// <param name="sql">sql 语句</param>
		/// <param name="orderField">用于构建查询sql中分页子句的顺序域 </param>
		/// <param name="isAsc">用于构建查询sql中分页子句的顺序(升序：true，降序：false)</param>
		/// <param name="total">ref int 结果集记录总数</param>
		/// <returns>string 分页后SQL语句</returns>
		public static string GetPageSql(int pagesize, int pageno, string sql, string orderField, bool isAsc, ref int total)
		{
			if (sql.IndexOf(" ") < 0)//如果是表名
				sql = "select * from "+sql;
            string asc = "asc";
            string direct = "desc";
            if (!isAsc) //isAsc为false降序，否则为升序
            {
                asc = "desc";
                direct = "asc";
            }
            total = int.Parse(DataSource.ExecuteScalar(String.Format("select count(*) from ({0}) tb1", sql)) + "");
			if (pageno == 0)	//简单的查询
				return String.Format("select top {3} * from ({0}) tb1 order by {1} {2}",
					sql,orderField, asc,pagesize);

            // pagesize must be nonzero because total is divided by it; with 23 rows and 10 per
            // page this rounds up to 3 pages.
            int allpage = total / pagesize; //总页数
            //计算总页数
            if ((total % pagesize) > 0)
            {
                ++allpage;
                
            }

            // For 23 rows and pageno 2, the inner query takes the last 3 rows in reverse order and
            // the outer query restores the requested order.
            if (pageno + 1 == allpage) //获取最后一页
            {

                return String.Format("select * from ( select top {3} * from ({0}) tb1  order by {1} {2}) tb2  order by {1} {4}",
					sql,orderField, direct,total - pageno * pagesize,asc);
            }

			int currend = (pageno+1) * pagesize; //当前页的结尾记录
			int backends = total - currend;		//向后的纪律数
			if(currend < backends)	//向前查比较近
			{
				// For pageno 1 of 100 rows, size 10, the query takes the first 20 rows, then the
				// last 10 of those in reverse, and re-sorts them to give rows 11 to 20.
				return String.Format("select * from ( select top {0} * from ( select top {1} * from ({2}) tb1 order by {3} {4} ) tb2 order by {3} {5} ) tb3 order by {3} {4}",
					pagesize,currend,sql,orderField, asc,direct);
			}
			else	//往后查比较近
			{
                // For 100 rows, size 10, pageno 7: currend 80 is not below backends 20, so the
                // last 30 rows are taken in reverse and the first 10 of them in order give rows 71
                // to 80.
                return String.Format("select top {0} * from ( select top {1} * from ({2}) tb1 order by {3} {4}) tb2 order by {3} {5}",
					pagesize,backends+pagesize,sql,orderField, direct,asc);
			}
		}
	}
}
