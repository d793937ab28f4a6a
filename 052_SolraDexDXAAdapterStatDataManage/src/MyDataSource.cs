/*
 * Runs SQL text against SQL Server using the connection string stored in sqlConnection, which must
 * be set before any overload that takes only a string is called. ExecuteNonQuery opens and closes
 * its own connection. The query and scalar methods go through SqlHelper. The overloads that take a
 * command or a connection reuse one the caller owns.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using SolraDex.BAP.Util;
namespace SolraDex.DXA.Adapter.StatDataManage
{
	/// <summary>
	/// DataSource 的摘要说明。
	/// </summary>
	public class MyDataSource
	{
		public MyDataSource()
		{
		}
		/// <summary>
		/// Backing field for sqlConnection. Nothing checks it, so a missing string only fails when
		/// a connection is created or used.
		/// </summary>
		private string m_sqlConnection;
		public string sqlConnection
		{
			get{return m_sqlConnection;}
			set{m_sqlConnection = value;}
		}


        public int ExecuteNonQuery(string sql)
        {
            SqlConnection conn = new SqlConnection(this.sqlConnection);
            try
            {
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = sql;
                // A timeout of 0 lets the command run with no time limit.
                cmd.CommandTimeout = 0;
                int i = cmd.ExecuteNonQuery();
                return i;
            }
            finally
            {
                conn.Close();
            }
        }

        public DataTable ExecuteQuery(string sql)
        {
            DataTable dt = null;
            try
            {
                // Only the first result set is kept, and further tables are ignored. A batch that
                // returns no table fails on Tables[0], and that failure is wrapped like any other.
                dt = SqlHelper.ExecuteDataset(sqlConnection, System.Data.CommandType.Text, sql).Tables[0];
            }
            catch (System.Exception e)
            {
                // The message is the SQL text followed directly by the original exception's full
                // text, with no separator.
                throw new ApplicationException(sql + e.ToString());
            }

            return dt;
        }

        public Object ExecuteScalar(string sql)
        {
            Object dt = null;
            try
            {
                dt = SqlHelper.ExecuteScalar(sqlConnection, System.Data.CommandType.Text, sql);
            }
            catch (System.Exception e)
            {
                throw new ApplicationException(sql + e.ToString());
            }

            return dt;
        }

		/// <summary>
		/// The command must already be tied to an open connection. Nothing is opened or closed
		/// here, and errors are not wrapped.
		/// </summary>
		public int ExecuteNonQuery(string sql, SqlCommand cmd)
		{
			cmd.CommandText = sql;
			return cmd.ExecuteNonQuery();
		}

		/// <summary>
		/// The caller keeps ownership of conn. Only the SQL execution is wrapped in
		/// ApplicationException.
		/// </summary>
		public DataTable ExecuteQuery(string sql, SqlConnection conn)
		{
            DataTable dt = null;
            try
            {
                dt = SqlHelper.ExecuteDataset(conn, System.Data.CommandType.Text, sql).Tables[0];
            }
            catch (System.Exception e)
            {
                throw new ApplicationException(sql + e.ToString());
            }

            return dt;
		}

	}
}
