/*
 * Runs SQL text against the database named by the DBConStr application setting, as a statement, a
 * table query, a single value or a whole DataSet. Each call reads the connection string again, so
 * nothing is held between calls.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Data.SqlClient;
using SolraDex.BAP.Util;

namespace SolraDex.OrgTree.Web
{
	/// <summary>
	/// Summary description for DataSource.
	/// </summary>
	class DataSource
	{
		public DataSource()
		{
		}
		/// <summary>
		/// Runs a statement against the DBConStr connection; the connection is closed whether or not
		/// the statement succeeds.
		/// </summary>
		public static void ExecuteNonQuery(string sql)
		{
			SqlConnection con =new SqlConnection( ConfigurationSettings.AppSettings["DBConStr"]);
			try
			{
				con.Open();
				SqlCommand cmd = con.CreateCommand();
				cmd.CommandText = sql;
				cmd.ExecuteNonQuery();
			}
			finally
			{
				con.Close();
			}
		}
		public static System.Data.DataTable ExecuteQuery(string sql)
		{
			System.Data.DataTable dt = null;
			try
			{

				// Only the first table of the returned DataSet is kept. A failure is rethrown as
				// an ApplicationException whose message is the SQL text followed by the original
				// exception's text, so the statement shows up with the error.
				dt = SqlHelper.ExecuteDataset(ConfigurationSettings.AppSettings["DBConStr"],CommandType.Text,sql).Tables[0];
			}
			catch(Exception ex)
			{
				throw new ApplicationException(sql+ex);
			}
			return dt;
		}
		public static object ExecuteScalar(string  sql)
		{
			object o=null;
			try
			{
				o= SqlHelper.ExecuteScalar(ConfigurationSettings.AppSettings["DBConStr"],CommandType.Text,sql);
			}
			catch(Exception ex)
			{
				throw new ApplicationException(sql+ex);			
			}
			return o;
		}
		public static System.Data.DataSet ExcuteDataSet(string sql)
		{
			// Unlike ExecuteQuery, errors here pass through unwrapped, and every result table is
			// returned.
			return SqlHelper.ExecuteDataset(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"],CommandType.Text,sql);
		}
	}
}
