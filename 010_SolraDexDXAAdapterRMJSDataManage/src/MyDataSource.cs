/*
 * Runs SQL text against SQL Server using the connection string stored in sqlConnection, which must
 * be set before any call that relies on it. ExecuteNonQuery(string) opens and disposes its own
 * connection on every call. ExecuteQuery and ExecuteScalar go through SqlHelper and wrap failures
 * in an ApplicationException whose message begins with the SQL text. The overloads that take a
 * SqlCommand or SqlConnection use the caller's objects instead.
 */
using System;
using System.Data;
using System.Data.SqlClient;

// 引用DXA
using SolraDex.BAP.Util;

namespace SolraDex.DXA.Adapter.RMJSDataManage
{
    /// <summary>
    /// Mydatasource 的摘要说明
    /// </summary>
    public class MyDataSource
    {
        /// <summary>
        /// Stays null until the sqlConnection property is set.
        /// </summary>
        private string m_sqlConnection = null;

        /// <summary>
        /// 构造
        /// </summary>
        public MyDataSource()
        {
        }

        /// <summary>
        /// 数据库连接字符串
        /// </summary>
        public string sqlConnection
        {
            get { return m_sqlConnection; }
            set { m_sqlConnection = value; }
        }
        /// <summary>
        /// 执行insert delete update语句 返回影响的行数
        /// </summary>
        /// <param name="sql">如果操作失败则扔出异常，逻辑层可以将异常捕获</param>
        /// <returns></returns>
        public int ExecuteNonQuery(string sql)
        {
            using (SqlConnection conn = new SqlConnection(sqlConnection))
            {
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = sql;
                // A CommandTimeout of 0 makes the command wait without any time limit.
                cmd.CommandTimeout = 0;
                int flag = cmd.ExecuteNonQuery();
                conn.Close();
                return flag;
            }
        }

        public DataTable ExecuteQuery(string sql)
        {
            DataTable myDatatable = null;
            try
            {
                // Only the first result table is returned. A query that returns no result set
                // throws on Tables[0], and that exception is wrapped too.
                myDatatable = SolraDex.BAP.Util.SqlHelper.ExecuteDataset(this.sqlConnection, CommandType.Text, sql).Tables[0];
            }
            catch (Exception ex)
            {
                // The message is the SQL text followed directly by the original exception's text,
                // and the original is not kept as the inner exception.
                throw new ApplicationException(sql + ex);
            }
            return myDatatable;
        }



        /// <summary>
        /// 执行查询语句 返回第一行第一列的值
        /// </summary>
        /// <param name="sql">如果操作失败则扔出异常，逻辑层可以将异常捕获</param>
        /// <returns></returns>
        public object ExecuteScalar(string sql)
        {
            object myresult = null;
            try
            {
                myresult = SolraDex.BAP.Util.SqlHelper.ExecuteScalar(this.sqlConnection, CommandType.Text, sql);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(sql + ex);
            }
            return myresult;
        }


        /// <summary>
        /// Uses the caller's command, including its connection and any transaction it has.
        /// Exceptions are not wrapped.
        /// </summary>
        public int ExecuteNonQuery(string sql, SqlCommand cmd)
        {
            cmd.CommandText = sql;
            return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// 执行写在SQL语句里的查询
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>      
        public DataTable ExecuteQuery(string sql, SqlConnection conn)
        {
            DataTable myDatatable = null;
            try
            {
                // Runs on the caller's connection instead of the stored connection string.
                myDatatable = SolraDex.BAP.Util.SqlHelper.ExecuteDataset(conn, CommandType.Text, sql).Tables[0];
            }
            catch (Exception ex)
            {
                throw new ApplicationException(sql + ex);
            }
            return myDatatable;
        }
    }

}
