/*
 * Turns a SQL Server query into query text that returns one page of its rows, and removes unfilled
 * template parameters from a query. GetPageSql, DyGetPageSql and GetPageSql_Stat share the same
 * front half. They normalise keyField, turn a bare table name into "select * from name", and ask
 * GetFirstFieldName for a sort column when none is given. They also count the rows through
 * DataSource to fill total. Each then builds one of three shapes: first page, last page or middle
 * page. The last and middle shapes take rows up to the page end, reverse the order to keep the
 * page's rows with TOP, and sort them back, with GetReverseOrder flipping multi-column order
 * clauses.
 */
using System;
using System.Collections;
using SolraDex.ezWeb;
using System.Data;
using System.Text.RegularExpressions;
namespace SolraDex.DQuery
{
    /// <summary>
    /// Holds no state except the static logger. Every method finds keywords with plain string
    /// searches, so a keyword is matched wherever it first appears in the text.
    /// </summary>
    public class SqlUtil
    {
        /// <summary>
        /// Replaces each quoted parameter, '${name}' or '$!{name}', and the comparison written just
        /// before it, with the always-true condition 1=1. For example, "where a='${x}' and b=1"
        /// becomes "where 1=1  and b=1", so the query runs with that filter switched off.
        /// </summary>
        public static String SetSqlPara2Default(String sql)
        {
            //log
            logger.Info("begin SetSqlPara2Default:" + sql.Replace("\r\n", ""));
            // qian and back mark the two ends of a placeholder. All '${ forms are removed before
            // any '$!{ form, because qian is switched to qian2 only once no '${ is left.
            String qian = "'${";
            String back = "}'";
            String qian2 = "'$!{";
            int i = sql.IndexOf(qian);
            if (i < 0)
            {
                i = sql.IndexOf(qian2);
                qian = qian2;
            }

            // Each pass rescans the shortened text from the start. The test is i > 0, so a
            // placeholder at position 0 ends the loop without being replaced.
            while (i > 0)
            {
                //截取${}
                int j = sql.IndexOf(back, i) + 2;
                // j points just past the closing }'. k is the last space before the placeholder
                // once trailing blanks are trimmed, so the cut starts at the left-hand operand. In
                // "where a='${x}'" it starts at the space before "a=".
                int k = sql.Substring(0, i).TrimEnd().LastIndexOf(" ");
                // The whole "a='${x}'" comparison is replaced, so the where/and/or words around it
                // still join complete conditions.
                sql = sql.Substring(0, k) + " 1=1 " + sql.Substring(j);
                i = sql.IndexOf(qian);
                if (i < 0)
                {
                    i = sql.IndexOf(qian2);
                    qian = qian2;
                }
            }
            // Line breaks are removed only in the logged copy; the returned text keeps them.
            logger.Info("after SetSqlPara2Default:" + sql.Replace("\r\n", ""));
            return sql;
        }



        /// <summary>
        /// 根据参数，返回查询大纲的分页语句
        /// </summary>
        /// <param name="pagesize">每页的记录数</param>
        /// <param name="pageno">当前页码（0开始）</param>
        /// <param name="sql">基本的查询语句</param>
        /// <param name="orderField">排序，可以为空</param>
        /// <param name="isAsc">是否是升序（true升序，false降序）</param>
        /// <param name="total">总数</param>
        /// <param name="keyField">自定义的唯一标识</param>
        /// <returns>返回传入的sql的分页形式</returns>
        /// select * from  ( select  top 5 * from  ( select * from { select sql}) tb1
        /// order by tid desc) tb2  order by tid asc
        public static string GetPageSql(int pagesize, int pageno, string sql, string orderField, bool isAsc, out int total,string keyField)
        {
            // Treating null as empty lets every later test on keyField run without a null check.
            keyField = keyField == null ? "" : keyField;
            //当前页为空id值为undefined  
            if(keyField == "undefined") keyField = "";
            // Text with no space in it is taken as a table name. It is expanded here so that
            // GetFirstFieldName can wrap it in a subquery. The same test runs again below for
            // callers who did give orderField.
            if (orderField == "" && sql.IndexOf(" ") < 0) sql = "select * from " + sql;
            if (orderField == "")
            {
                 
                // With no sort column given, the query's first column is used. Finding it costs
                // one extra query against the database.
                orderField = GetFirstFieldName(sql);
            }
            //查询排序字段与主键字段相同的情况则去掉主键
            if (keyField.Replace("asc", "").Replace("desc", "").Replace(" ", "").ToUpper() == orderField.ToUpper())
                keyField = "";
            //判断是否输入的是表名称
            if (sql.IndexOf(" ") < 0)
            {
                sql = "select * from " + sql;
            }
            // Everything after this works on the lower-cased text. Keyword searches such as
            // "where", "from", "top 0" and "distinct" therefore ignore case, and the returned
            // query is lower-case too. orderField and keyField keep their own case.
            sql = sql.ToLower();
            //总数
            if (sql.IndexOf("top 0") < 0)
            {
                String sqlCount = string.Empty;
                int fromOffset = 0;
                // The count(distinct key) forms are used only when the query has a where clause
                // and one of the listed tables follows the first "from". Those forms count each
                // key value once. Every other query is wrapped whole, which counts every row it
                // returns.
                if (sql.IndexOf("where") > 0)
                {
                    //获取Form关键字的位置
                    fromOffset = sql.IndexOf("from") + 13;
                    if (sql.Substring(0, fromOffset).Trim().IndexOf("from a01") > 0)
                    {
                        // The count keeps everything from the first "from" onward, so joins and
                        // the where clause are counted as written.
                        sqlCount = "select count(distinct a01.a00) " + sql.Substring(sql.IndexOf("from"));
                    }
                    else if (sql.Substring(0, fromOffset).Trim().IndexOf("from zb02") > 0)
                    {
                        sqlCount = "select count(distinct a.Dmcod) " + sql.Substring(sql.IndexOf("from"));
                    }
                    else if (sql.Substring(0, fromOffset).Trim().IndexOf("from b01") > 0)
                    {
                        sqlCount = "select count(distinct b01.b00) " + sql.Substring(sql.IndexOf("from"));
                    }
                    else if (sql.Substring(0, fromOffset).Trim().IndexOf("from partymana") > 0)
                    {
                        sqlCount = "select count(distinct a.Dmcod) " + sql.Substring(sql.IndexOf("from"));
                    }
                    else if (sql.Substring(0, fromOffset).Trim().IndexOf("from d01") > 0)
                    {
                        sqlCount = "select count(distinct d01.d00) " + sql.Substring(sql.IndexOf("from"));
                    }
                    else if (sql.Substring(0, fromOffset).Trim().IndexOf("from d01") > 0)
                    {
                        sqlCount = "select count(distinct d01.d00) " + sql.Substring(sql.IndexOf("from"));
                    }
                    else
                        sqlCount = string.Format("select count(*) from ({0}) tb1", sql);
                }
                else
                    sqlCount = string.Format("select count(*) from ({0}) tb1", sql);
                // int.Parse throws if the scalar's text is not a whole number within int range.
                total = int.Parse(DataSource.ExecuteScalar(sqlCount).ToString());
            }
            else
            {
                // A query containing "top 0" is not counted, and the TOP rewrites below are
                // skipped for it. Paging then sees total 0.
                total = 0;
            }
            
            //获取排序的字段中是否存在逗号
            //排序参数中如果存在多个则判断为国扩展排序
            bool isOrderOnDef  = false;
            // A comma after the first character marks a multi-column order clause, which is used
            // exactly as given. The direction strings below are not appended to it, and
            // GetReverseOrder builds its reversed form instead.
            if (orderField.IndexOf(",") > 0)
            {
                isOrderOnDef = true;
            }
            //计算排序
            string asc = "asc";       //真正的sql使用的排序
            string desc = "desc";    //页头变化使用的排序
            //降序取降序的数据
            if (isAsc==false)
            {
                // After the swap, asc holds the direction the caller asked for and desc its
                // opposite. The templates use asc for the order the page is returned in and desc
                // for the reversed inner pass.
                asc = "desc";
                desc = "asc";
            }
            //主键不为空处理其他的情况
            if (keyField!="" && orderField != keyField)
            {
                // The key is added as a second sort column so rows with equal sort values are also
                // ordered by it, and in desc its own direction is flipped. With isAsc true and
                // keyField "a00 asc", asc becomes "asc,a00 asc" and desc becomes "desc,a00 desc".
                // With keyField "a00" and no direction, both strings end in ",a00", which sorts
                // ascending either way.
                asc = asc + "," + keyField;
                if (keyField.IndexOf("asc") >= 0)
                {
                    desc = desc + "," + keyField.Replace("asc", "desc");
                }
                else
                {
                    desc = desc + "," + keyField.Replace("desc", "asc");
                }
            }

            //第一页
            if (pageno == 0)
            {
                // On the first page the query itself is rewritten to begin with "select top
                // pagesize", because SQL Server accepts an order by inside a derived table only
                // together with TOP. The listed tables keep the query's own distinct, and any
                // other table goes to the fallback at the end.
                int fromOffset = 0;
                //sqlserver版本
                if (sql.IndexOf("top 0") < 0)
                {
                    if (sql.IndexOf("from") > 0)
                    {
                        // Math.Min keeps the prefix inside the string when the query ends within
                        // 13 characters of "from".
                        fromOffset = Math.Min(sql.IndexOf("from") + 13, sql.Length);
                        if (sql.Substring(0,fromOffset).Trim().IndexOf("from a01") > 0)
                        {
                            // "select distinct a00 from a01 where x=1" with pagesize 10 becomes
                            // "select distinct top 10 a00 from a01 where x=1". Without distinct,
                            // "select a00 from a01 where x=1" becomes "select  top 10 a00 from a01
                            // where x=1".
                            if (sql.Substring(0, fromOffset).Trim().IndexOf("distinct") > 0)
                                sql = "select distinct top " + pagesize + sql.Substring(sql.IndexOf("distinct") + 8);
                            else
                                sql = "select  top " + pagesize + sql.Substring(sql.IndexOf("select") + 6);
                        }
                        else if (sql.Substring(0, fromOffset).Trim().IndexOf("from zb02") > 0)
                        {
                            if (sql.Substring(0, fromOffset).Trim().IndexOf("distinct") > 0)
                                sql = "select distinct top " + pagesize + sql.Substring(sql.IndexOf("distinct") + 8);
                            else
                                sql = "select  top " + pagesize + sql.Substring(sql.IndexOf("select") + 6);
                        }
                        else if (sql.Substring(0, fromOffset).Trim().IndexOf("from bjja32") > 0
                            || sql.Substring(0, fromOffset).Trim().IndexOf("from bjja35") > 0
                            || sql.Substring(0, fromOffset).Trim().IndexOf("from bjja34") > 0
                            || sql.Substring(0, fromOffset).Trim().IndexOf("from bjja36") > 0
                            || sql.Substring(0, fromOffset).Trim().IndexOf("from bjja31") > 0
                            || sql.Substring(0, fromOffset).Trim().IndexOf("from bjqe05") > 0
                            || sql.Substring(0, fromOffset).Trim().IndexOf("from bjqe09") > 0
                            )
                        {
                            if (sql.Substring(0, fromOffset).Trim().IndexOf("distinct") > 0)
                                sql = "select distinct top " + pagesize + sql.Substring(sql.IndexOf("distinct") + 8);
                            else
                                sql = "select  top " + pagesize + sql.Substring(sql.IndexOf("select") + 6);
                        }

                        else if (sql.Substring(0, fromOffset).Trim().IndexOf("from b01") > 0)
                        {
                            if (sql.Substring(0, fromOffset).Trim().IndexOf("distinct") > 0)
                                sql = "select distinct top " + pagesize + sql.Substring(sql.IndexOf("distinct") + 8);
                            else
                                sql = "select  top " + pagesize + sql.Substring(sql.IndexOf("select") + 6);
                        }
                        else if (sql.Substring(0, fromOffset).Trim().IndexOf("from partymana") > 0)
                        {
                            if (sql.Substring(0, fromOffset).Trim().IndexOf("distinct") > 0)
                                sql = "select distinct top " + pagesize + sql.Substring(sql.IndexOf("distinct") + 8);
                            else
                                sql = "select  top " + pagesize + sql.Substring(sql.IndexOf("select") + 6);
                        }
                        else if (sql.Substring(0, fromOffset).Trim().IndexOf("from d01") > 0)
                        {
                            if (sql.Substring(0, fromOffset).Trim().IndexOf("as d00") > 0)
                            {
                                if (sql.Substring(0, fromOffset).Trim().IndexOf("distinct") > 0)
                                {
                                    sql = "select distinct top " + pagesize + sql.Substring(sql.IndexOf("distinct") + 8);
                                }
                                else
                                {
                                    sql = "select  top " + pagesize + sql.Substring(sql.IndexOf("select") + 6);
                                }
                            }
                            else
                            {
                                if (sql.Substring(0, fromOffset).Trim().IndexOf("distinct") > 0)
                                    sql = "select distinct top " + pagesize + sql.Substring(sql.IndexOf("distinct") + 8);
                                else
                                    sql = "select  top " + pagesize + sql.Substring(sql.IndexOf("select") + 6);
                            }

                        }
                        else if (sql.ToLower().Substring(0, fromOffset).Trim().IndexOf("from bjqf01") > 0 || sql.ToLower().Substring(0, fromOffset).Trim().IndexOf("from zf01") > 0)
                        {
                            if (sql.Substring(0, fromOffset).Trim().IndexOf("as bjqf00") > 0)
                            {
                                if (sql.Substring(0, fromOffset).Trim().IndexOf("distinct") > 0)
                                {
                                    sql = "select distinct top " + pagesize + sql.Substring(sql.IndexOf("distinct") + 8);
                                }
                                else
                                {
                                    sql = "select  top " + pagesize + sql.Substring(sql.IndexOf("select") + 6);
                                }
                            }
                            else
                            {
                                if (sql.Substring(0, fromOffset).Trim().IndexOf("distinct") > 0)
                                    sql = "select distinct top " + pagesize + sql.Substring(sql.IndexOf("distinct") + 8);
                                else
                                    sql = "select  top " + pagesize + sql.Substring(sql.IndexOf("select") + 6);
                            }
                        }
                        else
                        {
                            // The fallback first replaces every "distinct" in the text with a
                            // space, subqueries included, then always emits "select distinct top".
                            // Pages of unlisted tables therefore hold distinct rows whether or not
                            // the query asked for them.
                            sql = "select distinct top " + pagesize + sql.Substring(sql.IndexOf("select") + 6).ToLower().Replace("distinct"," ");
                        }

                    }
                }
                //相同主键排序处理
                if (!isOrderOnDef)
                {
                    // For the non-distinct a01 example with orderField "a00" and asc "asc", this
                    // returns "select top 10 * from (select  top 10 a00 from a01 where x=1 order
                    // by a00 asc) tb1 ".
                    String tempSql = "select top {3} * from ({0} order by {1} {2}) tb1 ";
                    return string.Format(tempSql, sql, orderField, asc, pagesize);
                }
                else
                {
                    String tempSql = "select top {3} * from ({0} order by {1} {2}) tb1 ";
                    // orderField already holds the whole multi-column clause, so the direction
                    // slot is empty and keyField is not added.
                    return string.Format(tempSql, sql, orderField,"", pagesize);
                }
            }
            else
            {
                //总页数
                int countPage = total / pagesize;
                // The page count rounds up. Total 95 with pagesize 10 gives 9 full pages plus one,
                // so countPage is 10. pagesize 0 makes the division above throw
                // DivideByZeroException.
                if (total % pagesize > 0)
                {
                    countPage = countPage + 1;
                }
                //判断是否是最后一页
                if (pageno + 1 == countPage)
                {
                    // The last page is taken from the end of the result. The query is limited to
                    // pagesize rows in reverse order, the outer TOP keeps lastSize of them, and
                    // the final order by restores the requested direction.
                    int fromOffset = 0;
                    //求查询条数
                    int lastSize = total % pagesize;
                    // lastSize is the number of rows on the final page. 95 rows at 10 per page
                    // leave 5; an exact multiple such as 100 leaves 0, which stands for a full
                    // page of 10.
                    if (lastSize == 0) lastSize = pagesize;
                    //sqlserver版本
                    if (sql.IndexOf("top 0") < 0)
                    {
                        if (sql.IndexOf("from") > 0)
                        {
                            fromOffset = Math.Min(sql.IndexOf("from") + 13, sql.Length);
                            if (sql.Substring(0, fromOffset).Trim().IndexOf("from partymana") > 0)
                            {
                                if (sql.Substring(0, fromOffset).Trim().IndexOf("distinct") > 0)
                                    sql = "select distinct top " + pagesize + sql.Substring(sql.IndexOf("distinct") + 8);
                                else
                                    sql = "select  top " + pagesize + sql.Substring(sql.IndexOf("select") + 6);
                            }
                            else if (sql.Substring(0, fromOffset).Trim().IndexOf("from a01") > 0)
                            {
                                if (sql.Substring(0, fromOffset).Trim().IndexOf("distinct") > 0)
                                    sql = "select distinct top " + pagesize + sql.Substring(sql.IndexOf("distinct") + 8);
                                else
                                    sql = "select  top " + pagesize + sql.Substring(sql.IndexOf("select") + 6);
                            }
                            else if (sql.Substring(0, fromOffset).Trim().IndexOf("from zb02") > 0)
                            {
                                if (sql.Substring(0, fromOffset).Trim().IndexOf("distinct") > 0)
                                    sql = "select distinct top " + pagesize + sql.Substring(sql.IndexOf("distinct") + 8);
                                else
                                    sql = "select  top " + pagesize + sql.Substring(sql.IndexOf("select") + 6);
                            }
                            else if (sql.Substring(0, fromOffset).Trim().IndexOf("from b01") > 0)
                            {
                                if (sql.Substring(0, fromOffset).Trim().IndexOf("distinct") > 0)
                                    sql = "select distinct top " + pagesize + sql.Substring(sql.IndexOf("distinct") + 8);
                                else
                                    sql = "select  top " + pagesize + sql.Substring(sql.IndexOf("select") + 6);
                            }
                            else if (sql.Substring(0, fromOffset).Trim().IndexOf("from d01") > 0)
                            {
                                if (sql.Substring(0, fromOffset).Trim().IndexOf("distinct") > 0)
                                    sql = "select distinct top " + pagesize + sql.Substring(sql.IndexOf("distinct") + 8);
                                else
                                    sql = "select  top " + pagesize + sql.Substring(sql.IndexOf("select") + 6);
                            }
                            else if (sql.Substring(0, fromOffset).Trim().IndexOf("from zf01") > 0)
                            {
                                if (sql.Substring(0, fromOffset).Trim().IndexOf("distinct") > 0)
                                    sql = "select distinct top " + pagesize + sql.Substring(sql.IndexOf("distinct") + 8);
                                else
                                    sql = "select  top " + pagesize + sql.Substring(sql.IndexOf("select") + 6);
                            }
                            else
                            {
                                // This is the same forced-distinct fallback as on the first page.
                                // TOP uses pagesize, which always covers the lastSize rows kept
                                // later because lastSize never exceeds pagesize.
                                sql = "select distinct top " + pagesize + sql.Substring(sql.IndexOf("select") + 6).ToLower().Replace("distinct", " ");
                            }
                        }
                    }
                    //相同主键排序处理
                    if (!isOrderOnDef)
                    {
                        String tempSql1 = "select * from ( select top {3} * from ({0} order by {1} {2}) tb1) tb2  order by {1} {4}";
                        // With total 95, pagesize 10 and pageno 9, the inner select returns rows
                        // 95 down to 86. The top 5 keeps rows 95 to 91, and the final asc order
                        // returns rows 91 to 95.
                        return string.Format(tempSql1, sql, orderField, desc, lastSize, asc);
                    }
                    else
                    {
                        // The inner order by gets the reversed clause and the outer one gets
                        // orderField as given, leaving the column slot empty because both strings
                        // name their own columns. orderField "name,a00 desc" gives inner "order by
                        // name desc,a00 asc" and outer "order by  name,a00 desc".
                        string reverseSql = GetReverseOrder(orderField);
                        String tempSql1 = "select * from ( select top {3} * from ({0} order by {1} {2}) tb1) tb2  order by {1} {4}";
                        return string.Format(tempSql1, sql, "", reverseSql, lastSize, orderField);
                    }
                }
                else //其他页
                {
                    //当前页开始的记录条数=页数乘以每页的记录条数
                    int startNo = (pageno + 1) * pagesize;
                    // startNo is the position of the page's last row, not its first: pageno 2 with
                    // pagesize 10 gives 30. A middle page limits the query to its first startNo
                    // rows so the wrapper can keep the last pagesize of them.
                    if (pageno > 0 && pageno + 1 < countPage)
                    {
                        int fromOffset = 0;
                        //sqlserver版本
                        if (sql.IndexOf("top 0") < 0)
                        {
                            if (sql.IndexOf("from") > 0)
                            {
                                fromOffset = Math.Min(sql.IndexOf("from") + 13, sql.Length);
                                if (sql.Substring(0, fromOffset).Trim().IndexOf("from a01") > 0)
                                {
                                    if (sql.Substring(0, fromOffset).Trim().IndexOf("distinct") > 0)
                                        sql = "select distinct top " + startNo + sql.Substring(sql.IndexOf("distinct") + 8);
                                    else
                                        sql = "select  top " + startNo + sql.Substring(sql.IndexOf("select") + 6);
                                }
                                else if (sql.Substring(0, fromOffset).Trim().IndexOf("from zb02") > 0)
                                {
                                    if (sql.Substring(0, fromOffset).Trim().IndexOf("distinct") > 0)
                                        sql = "select distinct top " + startNo + sql.Substring(sql.IndexOf("distinct") + 8);
                                    else
                                        sql = "select  top " + startNo + sql.Substring(sql.IndexOf("select") + 6);
                                }
                                else if (sql.Substring(0, fromOffset).Trim().IndexOf("from b01") > 0)
                                {
                                    if (sql.Substring(0, fromOffset).Trim().IndexOf("distinct") > 0)
                                        sql = "select distinct top " + startNo + sql.Substring(sql.IndexOf("distinct") + 8);
                                    else
                                        sql = "select  top " + startNo + sql.Substring(sql.IndexOf("select") + 6);
                                }
                                else if (sql.Substring(0, fromOffset).Trim().IndexOf("from partymana") > 0)
                                {
                                    if (sql.Substring(0, fromOffset).Trim().IndexOf("distinct") > 0)
                                        sql = "select distinct top " + startNo + sql.Substring(sql.IndexOf("distinct") + 8);
                                    else
                                        sql = "select  top " + startNo + sql.Substring(sql.IndexOf("select") + 6);
                                }
                                else if (sql.Substring(0, fromOffset).Trim().IndexOf("from d01") > 0)
                                {
                                    if (sql.Substring(0, fromOffset).Trim().IndexOf("distinct") > 0)
                                        sql = "select distinct top " + startNo + sql.Substring(sql.IndexOf("distinct") + 8);
                                    else
                                        sql = "select  top " + startNo + sql.Substring(sql.IndexOf("select") + 6);
                                }
                                else if (sql.Substring(0, fromOffset).Trim().IndexOf("from zf01") > 0)
                                {
                                    if (sql.Substring(0, fromOffset).Trim().IndexOf("distinct") > 0)
                                        sql = "select distinct top " + startNo + sql.Substring(sql.IndexOf("distinct") + 8);
                                    else
                                        sql = "select  top " + startNo + sql.Substring(sql.IndexOf("select") + 6);
                                }
                                else
                                {
                                    sql = "select distinct top " + startNo + sql.Substring(sql.IndexOf("select") + 6).ToLower().Replace("distinct", " ");
                                }
                            }
                        }
                        //相同主键排序处理
                        if (!isOrderOnDef)
                        {
                            String tempSql1 = "select * from ( select top {0} * from ( {2} order by {3} {4} ) tb2 order by {3} {5} ) tb3 order by {3} {4}";
                            // For pageno 2 and pagesize 10, the inner query yields rows 1 to 30 in
                            // the requested order. The middle level re-sorts them with desc and
                            // keeps the top 10, rows 30 down to 21. The outer level sorts those
                            // back with asc.
                            return string.Format(tempSql1, pagesize, startNo, sql, orderField, asc, desc);
                        }
                        else
                        {
                            // As on the last page, the reversed pass uses GetReverseOrder's clause
                            // and the outer passes use orderField as given.
                            string reverseSql = GetReverseOrder(orderField);
                            String tempSql1 = "select * from ( select top {0} * from ( {2} order by {3} {4} ) tb2 order by {3} {5} ) tb3 order by {3} {4}";
                            return string.Format(tempSql1, pagesize, startNo, sql, "", orderField, reverseSql);
                        }
                    }
                    else
                    {
                        // This is reached when pageno is at or past countPage. The caller gets the
                        // normalised, lower-cased query with no TOP and no order by.
                        return sql;
                    }
                }
            }
        }
        /// <summary>
        /// 得到反向的SQL语句
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        public static string GetReverseOrder(String order)
        {
            // Each comma-separated item is trimmed, and its trailing " asc" or " desc" is flipped,
            // matched in any letter case. An item with no direction counts as ascending and gets "
            // desc". "name, a00 DESC" gives "name desc,a00 asc"; the items are joined without the
            // spaces that followed the commas.
            string[] parts = order.Split(',');
            for (int n = 0; n < parts.Length; n++)
            {
                string p = parts[n].Trim();
                string lower = p.ToLower();
                if (lower.EndsWith(" desc")) p = p.Substring(0, p.Length - 5) + " asc";
                else if (lower.EndsWith(" asc")) p = p.Substring(0, p.Length - 4) + " desc";
                else p = p + " desc";
                parts[n] = p;
            }
            string reverseSql = string.Join(",", parts);
            return reverseSql;
        }


        /// <summary>
        /// 得到排序的字段名称
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        private static string GetFirstFieldName(string sql)
        {
            // Runs the query as a top 1 derived table only to read its column list, so the query
            // must be valid as a subquery with every column named. A first column called A00, D00
            // or B00 in any letter case comes back upper-cased. Any other name is returned exactly
            // as the database reports it.
            DataTable dt = DataSource.ExecuteQuery("select top 1 * from (" + sql + ") tb1");
            if (dt.Columns[0].ColumnName.ToUpper() == "A00"
                || dt.Columns[0].ColumnName.ToUpper() == "D00"
                || dt.Columns[0].ColumnName.ToUpper() == "B00")
            {
                if (dt.Columns[0].ColumnName.ToUpper() == "A00")
                    return "A00";
                else if (dt.Columns[0].ColumnName.ToUpper() == "D00")
                    return "D00";
                else if (dt.Columns[0].ColumnName.ToUpper() == "B00")
                    return "B00";
                else
                    return "";
            }
            else
            {
                return dt.Columns[0].ColumnName;
            }


        }
        /// <summary>
        /// 根据参数，返回查询大纲的分页语句：暂时不用
        /// </summary>
        /// <param name="pagesize">每页的记录数</param>
        /// <param name="pageno">当前页码（0开始）</param>
        /// <param name="sql">基本的查询语句</param>
        /// <param name="orderField">排序，可以为空</param>
        /// <param name="isAsc">是否是升序（true升序，false降序）</param>
        /// <param name="total">总数</param>
        /// <param name="keyField">自定义的唯一标识</param>
        /// <returns>返回传入的sql的分页形式</returns>
        public static string DyGetPageSql(int pagesize, int pageno, string sql, string orderField, bool isAsc, out int total, string keyField)
        {
            // Strips every "word." qualifier, so "a01.a00 desc" becomes "a00 desc". The stripped
            // form orders the outer levels of later pages, where columns are reached only through
            // the aliases tb1 and tb2.
            Regex orderRegex = new Regex(@"\w+\.");
            keyField = keyField == null ? "" : keyField;
            //当前页的keyField为空 keyField=undefined  
            if (keyField == "undefined") keyField = "";
            //保存真实的排序字段
            string realOrderField,newOrder;
            if (orderField == "" && sql.IndexOf(" ") < 0) sql = "select * from " + sql;
            if (orderField == "")
            {
                orderField = GetFirstFieldName(sql);
            }
            // newOrder keeps the qualified form because the first page orders the base query
            // directly, where table qualifiers still resolve.
            realOrderField = orderRegex.Replace(orderField,"");
            newOrder = orderField;
            //查询排序字段与主键字段相同的情况则去掉主键
            if (keyField.Replace("asc", "").Replace("desc", "").Replace(" ", "").ToUpper() == orderField.ToUpper())
                keyField = "";
            //判断是否输入的是表名称
            if (sql.IndexOf(" ") < 0)
            {
                sql = "select * from " + sql;
            }
            //总数
            total = int.Parse(""+DataSource.ExecuteScalar(string.Format("select count(*) {0}",GetSqlFrom(sql))));
            //获取sql中select的位置
            sql = sql.ToLower().IndexOf("select") == -1 ? sql : sql.Substring(sql.ToLower().IndexOf("select") + 6);
            //去掉distinct
            sql = sql.ToLower().Trim().IndexOf("distinct") == 0 ? sql.Substring(sql.ToLower().IndexOf("distinct") + 8) : sql;
            //获取是否存在TOP的关键字
            Regex topRegex = new Regex(@"(^\s+top\s+\d+)");
            // By now total has been counted with "select count(*)" followed by GetSqlFrom's text.
            // sql has also lost its leading select and any distinct right after it. The pattern
            // matches only at the very start and needs leading whitespace, so " top 20 a00, name
            // from a01" splits with " top 20" as tops[1].
            string[] tops = topRegex.Split(sql);
            if (tops.Length > 1)
            {
                // A TOP written in the query overrides the caller's pagesize. Convert.ToInt16
                // reads " 20" despite the spaces but throws OverflowException above 32767.
                pagesize = Convert.ToInt16(tops[1].ToLower().Replace("top", ""));
            }
            // sql is now only the column list and the rest of the query, such as "  a00, name from
            // a01", ready to follow a new "select top N". The distinct removed above is not put
            // back in any query built below.
            sql = topRegex.Replace(sql.ToLower(), " ");

            //判断排序级数
            bool isOrderOnDef = false;
            if (orderField.IndexOf(",") > 0)
            {
                isOrderOnDef = true;
            }
            //计算排序
            string asc = "asc";       //真正的sql使用的排序
            string desc = "desc";    //页头变化使用的排序
            //降序取降序的数据
            if (isAsc== false)
            {
                asc = "desc";
                desc = "asc";
            }
            //主键不为空处理其他的情况
            if (keyField != "" && orderField != keyField)
            {
                asc = asc + "," + keyField;
                if (keyField.IndexOf("asc") >= 0)
                {
                    desc = desc + "," + keyField.Replace("asc", "desc");
                }
                else
                {
                    desc = desc + "," + keyField.Replace("desc", "asc");
                }
            }
            //第一页
            if (pageno == 0)
            {
                if (!isOrderOnDef)
                {
                    // The first page orders the base query directly. With pagesize 20 and
                    // orderField "a01.a00" it gives "select top 20    a00, name from a01 order by
                    // a01.a00 asc".
                    return string.Format("select top {3}  {0} order by {1} {2}", sql,newOrder, asc, pagesize);
                }
                else
                {
                    return string.Format("select top {3} {0}  order by {1} {2}", sql,newOrder, "", pagesize);
                }
            }
            else
            {
                //总页数
                int countPage = total / pagesize;
                if (total % pagesize > 0)
                {
                    countPage = countPage + 1;
                }
                string tempSql = "";
                //判断是否是最后一页
                if (pageno + 1 == countPage)
                {
                    //求差得出当前页要求的记录数
                    int lastSize = total % pagesize;
                    if (lastSize == 0) lastSize = pagesize;
                    // tempSql returns the whole result, top total, and becomes the innermost
                    // derived table. The last-page wrapper orders it by realOrderField in reverse,
                    // keeps lastSize rows and sorts them back.
                    tempSql = string.Format("select top {1} {0}", sql, total);
                    if (!isOrderOnDef)
                    {
                        string tempSql1 = "select * from ( select top {3} * from ({0}) tb1  order by {1} {2}) tb2  order by {1} {4}";
                        return string.Format(tempSql1, tempSql,realOrderField, desc, lastSize, asc);
                    }
                    else
                    {
                        string reverseSql = GetReverseOrder(orderField);
                        String tempSql1 = "select * from ( select top {3} * from ({0}) tb1  order by {1} {2}) tb2  order by {1} {4}";
                        return string.Format(tempSql1, tempSql, "", reverseSql, lastSize, realOrderField);
                    }
                }
                else //其他页
                {
                    //当前页开始的记录条数=页数乘以每页的记录条数
                    int startNo = (pageno + 1) * pagesize;
                    //结束位置
                    int endNo = total - startNo;
                    tempSql = string.Format("select top {1} {0}",sql, total);
                    // endNo is the number of rows after this page. A page in the first half is
                    // counted from the front, and any other page from the back. Front pages use
                    // TOP startNo; back pages use TOP endNo + pagesize, where endNo is at most
                    // half of total.
                    if (startNo < endNo)
                    {
                        if (!isOrderOnDef)
                        {
                            String tempSql1 = "select * from ( select top {0} * from ( select top {1} * from ({2}) tb1 order by {3} {4} ) tb2 order by {3} {5} ) tb3 order by {3} {4}";
                            // Front case, with total 100, pagesize 10 and pageno 2: startNo is 30
                            // and endNo 70. Rows 1 to 30 are taken in order, reversed and cut to
                            // 10, rows 30 down to 21, then re-sorted to give rows 21 to 30.
                            return string.Format(tempSql1, pagesize,startNo,tempSql,realOrderField,asc,desc);;
                        }
                        else
                        {
                            // The column slot is empty because both clauses name their own
                            // columns. reverseSql is built from orderField as given, qualifiers
                            // included.
                            string reverseSql = GetReverseOrder(orderField);
                            String tempSql1 = "select * from ( select top {0} * from ( select top {1} * from ({2}) tb1 order by {3} {4} ) tb2 order by {3} {5} ) tb3 order by {3} {4}";
                            return string.Format(tempSql1, pagesize, startNo, tempSql, "", realOrderField, reverseSql); ;
                        }
                    }
                    else
                    {
                        if (!isOrderOnDef)
                        {
                            String tempSql1 = "select top {0} * from ( select top {1} * from ({2}) tb1 order by {3} {4}) tb2 order by {3} {5}";
                            // Back case, with total 100, pagesize 10 and pageno 6: startNo is 70
                            // and endNo 30. The inner query takes the last 40 rows in reverse, 100
                            // down to 61. The outer top 10 in the requested order returns rows 61
                            // to 70.
                            return string.Format(tempSql1, pagesize, endNo + pagesize, tempSql, realOrderField, desc, asc); ;
                        }
                        else
                        {
                            string reverseSql = GetReverseOrder(orderField);
                            String tempSql1 = "select top {0} * from ( select top {1} * from ({2}) tb1 order by {3} {4}) tb2 order by {3} {5}";
                            return string.Format(tempSql1, pagesize, endNo + pagesize, tempSql, "", reverseSql, realOrderField); ;
                        }

                    }
                }
            }
        }
        /// <summary>
        /// Returns the text from the first " from " onward, matched in any letter case with the
        /// whitespace in front of it kept, or null when there is no such word. "select a00 from a01
        /// where x=1" gives " from a01 where x=1".
        /// </summary>
        private static string GetSqlFrom(String text)
        {
            string pattern = @"(\s+from\s+)";
            Regex re = new Regex(pattern, RegexOptions.IgnoreCase);
            string[] tokens = re.Split(text);
            Match m = re.Match(text);
            int matchpos = 0;
            ArrayList arr = new ArrayList();
            while (m.Success)
            {
                // Writes one numbered line to the console for each match found.
                Console.WriteLine("Match" + (++matchpos));
                // The pattern has a single capture group, so group 2 is an unsuccessful group with
                // no captures. Only group 1's start position is collected for each match.
                for (int gp = 1; gp <= 2; gp++)
                {
                    Group g = m.Groups[gp];
                    CaptureCollection cc = g.Captures;
                    for (int cpi = 0; cpi < cc.Count; cpi++)
                    {
                        Capture c = cc[cpi];
                        arr.Add(c.Index);
                    }
                }
                m = m.NextMatch();
            }
            if (arr.Count > 0)
                return text.Substring(Convert.ToInt16(arr[0]));
            return null;
        }
        /// <summary>
        /// 获取数据不分页的数据
        /// </summary>
        /// <param name="pagesize">每页的记录数</param>
        /// <param name="pageno">当前页码（0开始）</param>
        /// <param name="sql">基本的查询语句</param>
        /// <param name="orderField">排序，可以为空</param>
        /// <param name="isAsc">是否是升序（true升序，false降序）</param>
        /// <param name="total">总数</param>
        /// <param name="keyField">自定义的唯一标识</param>
        /// <returns></returns>
        public static string GetPageSql_Stat(int pagesize, int pageno, string sql, string orderField, bool isAsc, out int total, string keyField)
        {
            // Handles the arguments the same way as GetPageSql, but the query text is used as
            // given: it is not lower-cased, no TOP is inserted, and the count always wraps the
            // whole query.
            keyField = keyField == null ? "" : keyField;
            //当前页的keyField为空 keyField=undefined  
            if (keyField == "undefined") keyField = "";
            if (orderField == "" && sql.IndexOf(" ") < 0) sql = "select * from " + sql;
            if (orderField == "")
            {
                orderField = GetFirstFieldName(sql);
            }
            //查询排序字段与主键字段相同的情况则去掉主键
            if (keyField.Replace("asc", "").Replace("desc", "").Replace(" ", "").ToUpper() == orderField.ToUpper())
                keyField = "";
            //判断是否输入的是表名称
            if (sql.IndexOf(" ") < 0)
            {
                sql = "select * from " + sql;
            }
            //总数
            total = int.Parse("" + DataSource.ExecuteScalar(string.Format("select count(*) from ({0}) tb1", sql)));

            //判断排序级数
            bool isOrderOnDef = false;
            if (orderField.IndexOf(",") > 0)
            {
                isOrderOnDef = true;
            }
            //计算排序
            string asc = "asc";       //真正的sql使用的排序
            string desc = "desc";    //页头变化使用的排序
            //降序取降序的数据
            if (isAsc == false)
            {
                asc = "desc";
                desc = "asc";
            }
            //主键不为空处理其他的情况
            if (keyField != "" && orderField != keyField)
            {
                asc = asc + "," + keyField;
                if (keyField.IndexOf("asc") >= 0)
                {
                    desc = desc + "," + keyField.Replace("asc", "desc");
                }
                else
                {
                    desc = desc + "," + keyField.Replace("desc", "asc");
                }
            }
            //第一页
            if (pageno == 0)
            {
                if (!isOrderOnDef)
                {
                    // Here the order by sits outside the derived table, so the inner query needs
                    // no TOP. With a01 and orderField "a00" this gives "select top 10 * from
                    // (select * from a01 ) tb1 order by a00 asc".
                    return string.Format("select top {3} * from ({0} ) tb1 order by {1} {2}", sql, orderField, asc, pagesize);
                }
                else
                {
                    return string.Format("select top {3} * from ({0} ) tb1 order by {1} {2}", sql, orderField, "", pagesize);
                }
            }
            else
            {
                //总页数
                int countPage = total / pagesize;
                if (total % pagesize > 0)
                {
                    countPage = countPage + 1;
                }
                //判断是否是最后一页
                if (pageno + 1 == countPage)
                {
                    //求差得出当前页要求的记录数
                    int lastSize = total % pagesize;
                    if (lastSize == 0) lastSize = pagesize;
                    if (!isOrderOnDef)
                    {
                        string tempSql1 = "select * from ( select top {3} * from ({0}) tb1  order by {1} {2}) tb2  order by {1} {4}";
                        // This builds the same last-page shape on the raw query. The whole result
                        // is ordered in reverse, lastSize rows are kept, and they are sorted back
                        // to the requested direction.
                        return string.Format(tempSql1, sql, orderField, desc, lastSize, asc);
                    }
                    else
                    {
                        string reverseSql = GetReverseOrder(orderField);
                        String tempSql1 = "select * from ( select top {3} * from ({0}) tb1  order by {1} {2}) tb2  order by {1} {4}";
                        return string.Format(tempSql1, sql, "", reverseSql, lastSize, orderField);
                    }
                }
                else //其他页
                {
                    //当前页开始的记录条数=页数乘以每页的记录条数
                    int startNo = (pageno + 1) * pagesize;
                    //结束位置
                    int endNo = total - startNo;
                    // The front-or-back choice and its row arithmetic match DyGetPageSql. Only the
                    // innermost table differs: it is the caller's query instead of a "select top
                    // total" copy.
                    if (startNo < endNo)
                    {
                        if (!isOrderOnDef)
                        {
                            String tempSql1 = "select * from ( select top {0} * from ( select top {1} * from ({2}) tb1 order by {3} {4} ) tb2 order by {3} {5} ) tb3 order by {3} {4}";
                            return string.Format(tempSql1, pagesize, startNo, sql, orderField, asc, desc); ;
                        }
                        else
                        {
                            string reverseSql = GetReverseOrder(orderField);
                            String tempSql1 = "select * from ( select top {0} * from ( select top {1} * from ({2}) tb1 order by {3} {4} ) tb2 order by {3} {5} ) tb3 order by {3} {4}";
                            return string.Format(tempSql1, pagesize, startNo, sql, "", orderField, reverseSql); ;
                        }
                    }
                    else
                    {
                        if (!isOrderOnDef)
                        {
                            String tempSql1 = "select top {0} * from ( select top {1} * from ({2}) tb1 order by {3} {4}) tb2 order by {3} {5}";
                            // The inner TOP endNo + pagesize counts from the end of the reversed
                            // result. For total 100, pagesize 10 and pageno 6 it takes 40 rows,
                            // and the outer top 10 in the requested order gives rows 61 to 70.
                            return string.Format(tempSql1, pagesize, endNo + pagesize, sql, orderField, desc, asc); ;
                        }
                        else
                        {
                            string reverseSql = GetReverseOrder(orderField);
                            String tempSql1 = "select top {0} * from ( select top {1} * from ({2}) tb1 order by {3} {4}) tb2 order by {3} {5}";
                            return string.Format(tempSql1, pagesize, endNo + pagesize, sql, "", reverseSql, orderField); ;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Shared log4net logger named after the SqlUtil type. As a static field it is set up
        /// before it is first read, so SetSqlPara2Default can log without any setup call.
        /// </summary>
        public static log4net.ILog logger = log4net.LogManager.GetLogger(typeof(SqlUtil));
    }
}
