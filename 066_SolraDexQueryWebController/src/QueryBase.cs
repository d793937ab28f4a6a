/*
 * Builds paged SQL and total-count SQL from one caller-supplied SELECT and runs them through
 * DataSource. Query turns a zero-based start and a row count into an inclusive 1-based range.
 * QueryImp optionally strips the trailing ORDER BY, derives a COUNT query by replacing the outer
 * select list, and runs it to get Total and PageCount. It then either wraps the statement in
 * ROW_NUMBER paging or appends ORDER BY for all rows. Every generated SQL text is returned in
 * DQueryResult with the data, so callers can reuse the texts for export or paging.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;

using SolraDex.BAP.Util;
using System.Data.SqlClient;
namespace SolraDex.Query.Web.Controller
{
    /// <summary>
    /// 查询基类
    /// 得到总记录数及任意范围的一页数据
    /// </summary>
    public class QueryBase
    {
        /// <summary>
        /// 执行查询，返回（部分数据|全部数据）和 记录条数
        /// 生成的SQL语句示例：
        /// SELECT * FROM (
        /// SELECT ROW_NUMBER() OVER(ORDER BY A0184 DESC) AS Row, T.*
        /// FROM (...) T) T
        /// WHERE Row BETWEEN 1 AND 15
        /// </summary>
        /// <param name="start">起始行</param>
        /// <param name="limit">需要几条记录</param>
        /// <param name="sqlSelectAndJoin">除select count（*） 外的查询语句</param>
        /// <param name="orderField">排序字段</param>
        /// <param name="direction">排序方向</param>
        /// <param name="isall">是否选择全部数据（不进行分页）</param>
        /// <param name="doquery">是否执行查询语句,仅用于查询统计sql语句数</param>
        /// <param name="pkey">统计记录条数时,主键使用哪个字段</param>
        public DQueryResult Query(int start, int limit, string sqlSelectAndJoin,
                                   string orderField, string direction, string isall, bool doquery, string pkey)
        {
            // This overload always removes ORDER BY clauses before building the derived queries.
            return Query(start, limit, sqlSelectAndJoin, orderField, direction, true, isall, doquery, pkey);
        }

        public DQueryResult Query(int start, int limit, string sqlSelectAndJoin,
                                          string orderField, string direction, bool removeOrderby, string isall, bool doquery, string pkey)
        {

            // For example, start 0 and limit 15 give rows 1 to 15; start 15 gives rows 16 to 30.
            start = start + 1;
            int end = start + limit - 1;
            DQueryResult dsQuery = QueryImp(start, end, sqlSelectAndJoin, orderField, direction, removeOrderby, isall, doquery, pkey);
            return dsQuery;
        }

        //基本查询方法扩展
        protected DQueryResult QueryImp(int start, int end,
            string sqlSelectAndJoin,
            string orderField, string direction, bool removeOrderby, string isall, bool doquery, string pkey)
        {
            if (removeOrderby)
            {
                //移除排序语句
                string reg = @"order +by +[\w\d\.]*";
                MatchCollection matches = Regex.Matches(sqlSelectAndJoin, reg, RegexOptions.IgnoreCase);
                foreach (Match m in matches)
                {
                    if (!string.IsNullOrEmpty(m.Value))
                    {
                        // A match with a "from" somewhere after it belongs to an inner subquery
                        // and is kept; only a match with no later FROM is removed. Replace removes
                        // every occurrence of that same text.
                        if (sqlSelectAndJoin.Substring(sqlSelectAndJoin.IndexOf(m.Value)).ToLower().Contains("from"))
                        {
                            continue;
                        }

                        sqlSelectAndJoin = sqlSelectAndJoin.Replace(m.Value, string.Empty);
                    }
                }
            }

            //查询结果
            DQueryResult dsQueryResult = new DQueryResult();

            //得到总记录数结果
            dsQueryResult.Sql4Total = GetSql4Total(sqlSelectAndJoin, pkey);
            int keyCount = 0;
            // A null or non-numeric count leaves Total at 0.
            object ob = DataSource.ExecuteScalar(dsQueryResult.Sql4Total);
            if (ob != null)
            {
                int.TryParse(ob.ToString(), out keyCount);
            }
            dsQueryResult.Total = keyCount;

            // The page size is derived from the range; for example, rows 16 to 30 give 15.
            dsQueryResult.PageCount = GetPageCount(end - start + 1, keyCount);

            // end is clamped to the total, but start is not, so a start past the total yields an
            // empty page.
            end = end > keyCount ? keyCount : end;

            //得到某一页数据查询结果
            dsQueryResult.Sql4Page = GetSql4Page(sqlSelectAndJoin, start, end, orderField, direction);
            dsQueryResult.Sql4All = GetSql4All(sqlSelectAndJoin, orderField, direction);


            // When doquery is false, only the SQL texts, Total and PageCount are filled, and Dt
            // stays null.
            if (doquery)
            {
                if (isall == "1")
                    dsQueryResult.Dt = DataSource.ExecuteQuery(dsQueryResult.Sql4All);
                else
                    dsQueryResult.Dt = DataSource.ExecuteQuery(dsQueryResult.Sql4Page);
            }

            dsQueryResult.SqlUse = isall == "1" ? dsQueryResult.Sql4All : dsQueryResult.Sql4Page;

            //导出Excel
            dsQueryResult.Sql4Excel = string.Format(" {0} order by {1} {2} ", sqlSelectAndJoin, orderField, direction);

            return dsQueryResult;

        }


        protected string GetSql4Total(string sqlSelectAndJoin, string pkey)
        {
            string reg = @"from[^\w]+([\w\d_]+)[^\w]+";
            Match matFrom = Regex.Match(sqlSelectAndJoin, reg, RegexOptions.IgnoreCase);
            if (matFrom == null )
            {
                throw new Exception("查询语句有误，不能正确解析！" + reg);
            }
            string tbName = matFrom.Groups[1].Value;
            // A non-empty pkey counts distinct values of that column; for example, "a01.a00" gives
            // COUNT(distinct a01.a00).
            string sqlSelect = (pkey == "") ? @"SELECT COUNT(*) " : @"SELECT COUNT(distinct " + pkey + @") ";
            string reg2 = @"((select.+?)(((\((\n|\r|.)*?\)))|\n|\r|.)*?)from";
            // The balancing group pushes on each "select" and pops on each "from". It stops at the
            // first "from" at the outer level, so subqueries in the select list are skipped. For
            // example, "select a,(select count(*) from b) c from t" matches everything before "
            // from t", and the replace gives "SELECT COUNT(*) from t".
            reg2 = @"select(?>select(?<n>)|from(?<-n>)|(?!select|from)(\n|\r|.))*(?(n)(?!))(?=from)";
            matFrom = Regex.Match(sqlSelectAndJoin, reg2, RegexOptions.IgnoreCase);
            if (matFrom == null)
            {
                throw new Exception("查询语句有误，不能正确解析！" + reg2);
            }

            // Any text before the outer select is dropped, so the count query starts at the
            // select.
            if (sqlSelectAndJoin.IndexOf(matFrom.Value) > 0)
            {
                sqlSelectAndJoin = sqlSelectAndJoin.Substring(sqlSelectAndJoin.IndexOf(matFrom.Value));
            }

            // Replace swaps every identical occurrence of the select-list text.
            string sql4Count = sqlSelectAndJoin.Replace(matFrom.Value, sqlSelect);
            return sql4Count;

        }

        protected string GetSql4Excel(string sqlSelectAndJoin)
        {
            return sqlSelectAndJoin;
        }

        /// <summary>
        /// T.* keeps the caller's columns and adds Row. orderField must name a column of the inner
        /// result, because ROW_NUMBER orders over T.
        /// </summary>
        protected string GetSql4Page(string sqlSelectAndJoin, int start, int end, string orderField, string direction)
        {
            string strTmp = @"
SELECT  *
FROM    ( SELECT    ROW_NUMBER() OVER ( ORDER BY {0} {1} ) AS Row,
                    T.*
          FROM      ( {2}
                    ) T
        ) T
WHERE   Row BETWEEN {3} AND {4}
";
            string sqlResult = string.Format(strTmp, orderField, direction, sqlSelectAndJoin, start, end);
            return sqlResult;
        }

        protected string GetSql4All(string sqlSelectAndJoin, string orderField, string direction)
        {

            string strTmp = @" {0} order by {1} {2}";
            string sqlResult = string.Format(strTmp, sqlSelectAndJoin, orderField, direction);
            return sqlResult;
        }

        /// <summary>
        /// Computes the ceiling of rowcount divided by pagesize. For example, 31 rows at size 15
        /// give 2 with remainder 1, so 3 pages; 30 rows give 2; zero rows give 0. A pagesize of 0
        /// with rows throws DivideByZeroException.
        /// </summary>
        public int GetPageCount(int pagesize, int rowcount)
        {
            int ipagecount;
            if (rowcount > 0)
            {
                ipagecount = rowcount / pagesize;
                int iy = rowcount % pagesize;
                if (iy > 0)
                {
                    ipagecount++;
                }
                else if (iy == 0)
                {
                    ipagecount = ipagecount;
                }
                else
                {
                    ipagecount--;
                }
            }
            else
            {
                ipagecount = 0;
            }
            return ipagecount;

        }

    }

    /// <summary>
    /// 结果
    /// </summary>
    public class DQueryResult
    {
        private int total = 0;
        private DataTable dt = null;
        private string sql4Excel;
        private string sql4Total;
        private string sql4Page;
        private string sql4All;
        private string sqlUse;
        private string errdesc;
        private int keyCount;
        private int _pagecount;
        public int Total
        {
            get { return total; }
            set { total = value; }
        }
        public DataTable Dt
        {
            get { return dt; }
            set { dt = value; }
        }

        public string Sql4Excel
        {
            get { return sql4Excel; }
            set { sql4Excel = value; }
        }
        public string Sql4Total
        {
            get { return sql4Total; }
            set { sql4Total = value; }
        }
        public string Sql4Page
        {
            get { return sql4Page; }
            set { sql4Page = value; }
        }
        public string Sql4All
        {
            get { return sql4All; }
            set { sql4All = value; }
        }

        public string SqlUse
        {
            get { return sqlUse; }
            set { sqlUse = value; }
        }
        public string ErrDesc
        {
            get { return errdesc; }
            set { errdesc = value; }
        }
        public int KeyCount
        {
            get { return keyCount; }
            set { keyCount = value; }
        }
        public int PageCount
        {
            get
            {
                return _pagecount;
            }
            set
            {
                _pagecount = value;
            }
        }
    }
}
