/*
 * Static helpers run SQL text against the database named by the DBConStr app setting, which is
 * read again on every call. ExecuteNonQuery opens and closes its own SqlConnection. The other
 * methods go through SqlHelper, and on any exception they rethrow an ApplicationException whose
 * message is the SQL text followed by the original exception's text.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using SolraDex.BAP.Util;

namespace SolraDex.SystemRight
{
	public class DataSource
	{
		public DataSource()
		{
		}
		public static void ExecuteNonQuery(string sql)
		{

			SqlConnection conn=new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);
			// The finally block closes the connection whether the command succeeds or throws, and
			// exceptions here propagate unwrapped.
			try
			{
				conn.Open();
				SqlCommand cmd=conn.CreateCommand();
				cmd.CommandText=sql;
				cmd.ExecuteNonQuery();
			}
			finally
			{
				conn.Close();
			}
		}

		public static void ExecuteSql(string sql,SqlParameter[] parms)
		{
			try
			{
				SqlHelper.ExecuteDataset(ConfigurationSettings.AppSettings["DBConStr"],CommandType.Text,sql,parms);
			}
			catch(Exception ex)
			{
				throw new ApplicationException(sql + ex);
			}
		}
		public static DataTable ExecuteQuery(string sql)
		{
			DataTable dt=null;
			try
			{
				// Only the first result table is returned; if the DataSet holds no table, indexing
				// Tables[0] throws and is wrapped like any other failure.
				dt=SqlHelper.ExecuteDataset(ConfigurationSettings.AppSettings["DBConStr"],CommandType.Text,sql).Tables[0];
			}
			catch(Exception ex)
			{
				throw new ApplicationException(sql + ex);
			}
			return dt;
		}
		public static DataTable ExecuteQuery(string sql,SqlParameter[] parms)
		{
			DataTable dt=null;
			try
			{
				dt=SqlHelper.ExecuteDataset(ConfigurationSettings.AppSettings["DBConStr"],CommandType.Text,sql,parms).Tables[0];
			}
			catch(Exception ex)
			{
				throw new ApplicationException(sql + ex);
			}
			return dt;
		}
		public static Object ExecuteScalar(string sql)
		{
			Object obj=null;
			try
			{
				// The scalar is returned as a plain object, without casting, so callers convert
				// it.
				obj=SqlHelper.ExecuteScalar(ConfigurationSettings.AppSettings["DBConStr"],CommandType.Text,sql);
			}
			catch(Exception ex)
			{
				throw new ApplicationException(sql + ex);
			}
			return obj;
		}



	}
}
