/*
 * Instance counterpart of DataSource's ADO.NET helpers. It connects through the sqlConnection
 * property instead of the app setting, so that property must hold a connection string before any
 * method without a connection argument is called. Query failures come back as ApplicationException
 * prefixed with the SQL text, and ExecuteNonQuery sets no time limit and always closes its
 * connection.
 */
using System;
using System.Data ;
using System.Data.SqlClient ;

using SolraDex.BAP.Util ;

namespace SolraDex.Stat
{
	/// <summary>
	/// MyDataSource 的摘要说明。
	/// </summary>
	public class MyDataSource
	{
		public MyDataSource()
		{
		}
		private string m_sqlConnection;
		public string sqlConnection
		{
			get{return m_sqlConnection;}
			set{m_sqlConnection=value;}
		}

		public int ExecuteNonQuery(string sql)
		{
			SqlConnection conn=new SqlConnection(sqlConnection) ;
			conn.Open() ;
			int ret ;
			try
			{
				SqlCommand cmd=conn.CreateCommand() ;
				cmd.CommandText=sql ;
				cmd.CommandTimeout =0 ;
				ret=cmd.ExecuteNonQuery() ;
			}
			finally
			{
				conn.Close() ;
			}
			return ret ;
		}
		public DataTable ExecuteQuery(string sql)
		{
			DataTable tbl=null ;
			try
			{
				// Only the first result table of the batch is returned.
				tbl=SqlHelper.ExecuteDataset (sqlConnection,CommandType.Text, sql).Tables[0] ;
			}
			catch(Exception ex)
			{
				throw new ApplicationException(sql+ex) ;
			}
			return tbl ;
		}

		public object ExecuteScalar(string sql)
		{
			object o=null;
			try
			{
				o=SqlHelper.ExecuteScalar (sqlConnection,CommandType.Text,sql);
			}
			catch(Exception ex)
			{
				throw new ApplicationException(sql+ex);
			}
			return o;
		}


		/// <summary>
		/// 执行一条不返回结果的SQL语句，使用指定的SqlCommand对象
		/// </summary>
		/// <param name="sql"></param>
		/// <param name="cmd"></param>
		public int ExecuteNonQuery(string sql,SqlCommand cmd)
		{
			// Runs on the caller's command, keeping its connection and transaction.
			cmd.CommandText =sql ;
			return cmd.ExecuteNonQuery() ;
		}

		/// <summary>
		/// 使用指定的连接执行SELECT语句 
		/// </summary>
		/// <param name="sql"></param>
		/// <param name="conn"></param>
		/// <returns></returns>
		public DataTable ExecuteQuery(string sql,SqlConnection conn)
		{
			DataTable tbl=null ;
			try
			{
				tbl=SqlHelper.ExecuteDataset(conn, CommandType.Text, sql).Tables[0] ;
			}
			catch(Exception ex)
			{
				throw new ApplicationException(sql+ex) ;
			}
			return tbl ;
		}
	}
}
