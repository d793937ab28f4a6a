using System;
using System.Data;

namespace SolraDex.XTDZ.Data.OutPutDZ
{
    /// <summary>
    /// Checks and splits SQL text into its select list, joins, where, order by, main table and field.
    /// </summary>
    public class AnalySql
    {

        public AnalySql()
        { }

        /// <summary>
        /// 解析sql语句，判断语句是否能执行
        /// </summary>
        public Boolean SqlStat(String sql, string oppstr, int oppstrlen)
        {
            string sql1 = "";
            // Returns false only when oppstr occurs at least twice; an empty oppstr or a missing
            // one gives true.
            int pos = sql.IndexOf(oppstr);
            int pos1 = 0;
            if (-1 != pos)
            {
                // oppstrlen is taken as the length of oppstr; a larger value can make Substring
                // throw.
                sql1 = sql.Substring(pos + oppstrlen, sql.Length - pos - oppstrlen);
                pos1 = sql1.IndexOf(oppstr);
                if (-1 != pos1)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 检查是否包含封闭的元素
        /// </summary>
        public Boolean SqlHaveFunction(String sql)
        {
            // The search is case sensitive, so "CASE" or "Convert" does not match and the method
            // still returns true.
            string strFun = "case,convert,isnull,replace,dbo.";
            string[] aryStr = strFun.Split(',');

            for (int i = 0; i < aryStr.Length; i++)
            {
                // Any listed word found anywhere, even inside a column name, makes the result
                // false.
                if (-1 != sql.IndexOf(aryStr[i]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 分析Sql,返回分析结果数据表
        /// </summary>
        public DataTable SqlStatAnaly(String sql, Boolean flag)
        {
            // One row; the split parts are filled only when the checks passed (flag), since a
            // statement with a repeated keyword (a subquery) can't be split at the first keyword.
            DataTable dt = new DataTable("TblSql");
            //<1>建表结构
            DataColumn dc;
            dc = new DataColumn("SqlID");
            dc.DataType = typeof(String);
            dt.Columns.Add(dc);

            dc = new DataColumn("SqlSec");
            dc.DataType = typeof(String);
            dt.Columns.Add(dc);

            dc = new DataColumn("SqlJoin");
            dc.DataType = typeof(String);
            dt.Columns.Add(dc);

            dc = new DataColumn("SqlWhere");
            dc.DataType = typeof(String);
            dt.Columns.Add(dc);

            dc = new DataColumn("SqlOrder");
            dc.DataType = typeof(String);
            dt.Columns.Add(dc);

            dc = new DataColumn("MainTbl");
            dc.DataType = typeof(String);
            dt.Columns.Add(dc);

            dc = new DataColumn("MainFld");
            dc.DataType = typeof(String);
            dt.Columns.Add(dc);

            //<2>填表数据
            DataRow dr = dt.NewRow();
            dr["SqlID"] = "aaaa";
            if (flag)
            {
                dr["SqlSec"] = GetSqlSec(sql);
                dr["SqlJoin"] = GetSqlJoin(sql);
                dr["SqlWhere"] = GetSqlWhere(sql);
                dr["SqlOrder"] = GetSqlOrder(sql);
                dr["MainTbl"] = GetMainTbl(sql);
                dr["MainFld"] = GetMainFld(sql);
            }
            dt.Rows.Add(dr);



            return dt;

        }

        /// <summary>The text between keyword start (excluded) and the first of the end keywords after it.</summary>
        private static string Part(string sql, string start, params string[] ends)
        {
            string low = sql.ToLower();
            int pos = start == "" ? 0 : low.IndexOf(start);
            if (pos < 0) return "";
            pos += start.Length;
            int end = sql.Length;
            foreach (string e in ends)
            {
                int p = low.IndexOf(e, pos);
                if (p >= 0 && p < end) end = p;
            }
            return sql.Substring(pos, end - pos).Trim();
        }

        /// <summary>The select list.</summary>
        public String GetSqlSec(String sql)
        {
            return Part(sql, "select", " from ");
        }

        /// <summary>The joins: the from clause after its main table.</summary>
        public String GetSqlJoin(String sql)
        {
            string from = Part(sql, " from ", " where ", " order by ");
            string main = GetMainTbl(sql);
            return from.Length > main.Length ? from.Substring(main.Length).Trim() : "";
        }

        /// <summary>The where condition.</summary>
        public String GetSqlWhere(String sql)
        {
            return Part(sql, " where ", " order by ");
        }

        /// <summary>The order by list.</summary>
        public String GetSqlOrder(String sql)
        {
            return Part(sql, " order by ");
        }

        /// <summary>The first table of the from clause.</summary>
        public String GetMainTbl(String sql)
        {
            string from = Part(sql, " from ", " where ", " order by ");
            string[] words = from.Split(new char[] { ' ', '\r', '\n', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            return words.Length > 0 ? words[0] : "";
        }

        /// <summary>The first field of the select list, without its table and alias.</summary>
        public String GetMainFld(String sql)
        {
            string fld = GetSqlSec(sql).Split(',')[0].Trim();
            int alias = fld.ToLower().IndexOf(" as ");
            if (alias >= 0) fld = fld.Substring(0, alias).Trim();
            return fld.Substring(fld.LastIndexOf('.') + 1).Trim();
        }
    }
}
