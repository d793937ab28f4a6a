using System;
using System.Data;

namespace SolraDex.XTDZ.Data.OutPutDZ
{
    /// <summary>
    /// Checks and splits SQL text; the split parts are not filled in yet.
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
            // Always one row; the flag parameter is not read.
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
            // Every Get* helper below returns an empty string whatever the input, so all these
            // columns hold "".
            dr["SqlID"] = "aaaa";
            dr["SqlSec"] = GetSqlSec(sql);
            dr["SqlJoin"] = GetSqlJoin(sql);
            dr["SqlWhere"] = GetSqlWhere(sql);
            dr["SqlOrder"] = GetSqlOrder(sql);
            dr["MainTbl"] = GetMainTbl(sql);
            dr["MainFld"] = GetMainFld(sql);
            dt.Rows.Add(dr);



            return dt;

        }

        public String GetSqlSec(String sql)
        {
            string sSql = "";
            return sSql;
        }
        public String GetSqlJoin(String sql)
        {
            string sSql = "";
            return sSql;
        }
        public String GetSqlWhere(String sql)
        {
            string sSql = "";
            return sSql;
        }
        public String GetSqlOrder(String sql)
        {
            string sSql = "";
            return sSql;
        }

        public String GetMainTbl(String sql)
        {
            string sSql = "";
            return sSql;
        }

        public String GetMainFld(String sql)
        {
            string sSql = "";
            return sSql;
        }
    }
}
