/*
 * Gives the report DAOs one lazily built NHibernate session factory and a set of static helpers
 * for raw SQL against MySQL. Most queries go through MySqlHelper.TSqlOr with a callback that does
 * the actual work, and others take an explicit connection string. Results come back as DataTables
 * or DataSets, can be mapped onto objects by matching property names to columns, and paging
 * figures can be written into an ActionForm context. Failures in several helpers are rethrown as
 * ApplicationException carrying the SQL text.
 */
using System;
using System.Reflection;
using System.Data;
using System.Collections;
using System.Configuration;

using MySql.Data.MySqlClient;
using log4net;
using NHibernate;
using SolraDex.ezWeb.Action;
using SolraDex.BAP.Util;
using System.Text;
using MySqlHelper = SolraDex.BAP.Util.MySqlHelper;

namespace SolraDex.Report.Data
{
	/// <summary>
	/// DataSource 的摘要说明。
	/// </summary>
	public class DataSource
	{
		private static ISessionFactory factory;
		/// <summary>
		/// When true, GetSessionFactory skips building and returns whatever factory holds.
		/// </summary>
		private static bool manualConfig = false;
		public static bool  InSharpDevelop = false;
		public  DataSource()
		{
		}

		public static ISessionFactory GetSessionFactory()
		{
			// Double-checked lock: the outer test avoids locking after the factory exists, and the
			// inner test stops two threads that waited on the lock from building it twice.
			if (factory == null && !manualConfig)
			{
				// cfg is a static field with an initializer, which runs before any static method,
				// so it is already set here even though it is declared further down.
				lock(cfg)
				{
					if (factory == null && !manualConfig)
					{
						// The assembly's mappings are added only when the configuration has no
						// property under that name.
						if (!cfg.Properties.ContainsKey("SolraDex.Report.Data"))
						{
							cfg.AddAssembly("SolraDex.Report.Data");
						}
						factory = cfg.BuildSessionFactory();
					}
				}
			}
			return factory;
		}

		public static bool ManualConfig
		{
			get { return manualConfig; }
			set { manualConfig = value; }
		}

		private static log4net.ILog logger = log4net.LogManager.GetLogger(typeof(DataSource));
		private static NHibernate.Cfg.Configuration cfg = new NHibernate.Cfg.Configuration();
		//改成从web.config
		
		public static string ManualConnStr = ConfigurationSettings.AppSettings["DBConStr"];
		public static void ExecuteNonQuery(string sql)
		{
			// Only an empty ManualConnStr falls back to reading appSettings again; a null is
			// passed through as it is.
			string conStr = ManualConnStr == "" ? ConfigurationSettings.AppSettings["DBConStr"] : ManualConnStr;
			MySqlHelper.TSqlOr(sql, false, s =>
			{
				// Each callback run opens its own connection and closes it in finally, even if the
				// command throws.
				MySqlConnection conn = new MySqlConnection(conStr);
				conn.Open();
				try
				{
					MySqlCommand cmd = conn.CreateCommand();
					cmd.CommandText = s;
					cmd.ExecuteNonQuery();
				}
				finally
				{
					conn.Close();
				}
				return null;
			}, conStr);
		}

		/*
		 * 返回逗号分隔符字符
		 */
		public static string ExecuteQueryRetCommaSeprate(string sql)
		{
			DataTable  dt  = DataSource.ExecuteQuery(sql);
			StringBuilder result = new StringBuilder();
			foreach(DataRow row in dt.Rows)
			{
				// Rows a, b and c produce "a,b,c" after the trailing comma is trimmed; no rows
				// produce an empty string.
				result.Append(row[0]+",");
			}
			string str = result.ToString();
			str = str.TrimEnd(',');
			return str;
		}

		public static DataTable ExecuteQuery(string sql)
		{
			// Null or empty SQL returns null without contacting the database.
			if ((sql ?? "") == "")
			{
				return null;
			}
			else
			{
				return MySqlHelper.TSqlOr(sql, true, s => MySqlHelper.ExecuteDataset(s).Tables[0]);
			}
		}

		public static object ExecuteScalar(string sql)
		{
			object obj = null;
			try
			{
				 // Only the first cell of the first result table is returned.
				 obj = MySqlHelper.FirstCell(MySqlHelper.TSqlOr(sql, true, s => MySqlHelper.ExecuteDataset(s).Tables[0]));
			}
			catch (Exception ex)
			{
				logger.Error(sql, ex);
				// Logs first, then rethrows with a message made of the SQL followed by the
				// exception text.
				throw new ApplicationException(sql + ex);
			}
			return obj;
		}

		public static string GetGBCodeDesc(string tablename, string guid)
		{
			// A null guid is escaped as an empty string; a null scalar becomes an empty string
			// through Convert.ToString.
			string result = Convert.ToString(DataSource.ExecuteScalar("Select codeDesc From " + tablename + " Where codeId='" + MySql.Data.MySqlClient.MySqlHelper.EscapeString(guid ?? "") + "'" ));
			return result;
		}

		public static IList ParseDataTable2IList(DataTable dt,Type t)
		{
			// Each row becomes a new instance of t, which needs a parameterless constructor; an
			// empty table returns an empty list.
			IList list = new ArrayList(dt.Rows.Count);
			if( dt.Rows.Count >0 ){
				PropertyInfo[] pps = t.GetProperties();
				for(int i=0;i<dt.Rows.Count;i++)
				{

					DataRow row = dt.Rows[i];
					object obj = Activator.CreateInstance(t);
					for(int j=0;j<pps.Length;j++){
						PropertyInfo pp = pps[j];
						// Every public property needs a column of the same name, or the row
						// indexer throws. DBNull values are skipped, so the property keeps its
						// default.
						if (row[pp.Name] != DBNull.Value) pp.SetValue(obj, row[pp.Name], null);
					}																
					list.Add(obj);
				}
			}
			return list;
		}

		
		public static void SetPagerData(ActionForm form, int total, int pagesize, int pageno)
		{
			int pageCount = 1;
			
			// 25 rows at pagesize 10: 25 % 10 is 5, so pageCount is 25 / 10 + 1 = 3; any total up
			// to pagesize, including 0, stays at 1.
			if (total > pagesize)
				pageCount = total % pagesize == 0 ? total/pagesize : total / pagesize + 1;

			// The displayed page is one-based, while prePageno, nextPageno, pageLast and pageno
			// are zero-based.
			form.Ctx.Put("currentPageno", pageno + 1);
			if (pageno > 0)
				form.Ctx.Put("prePageno", pageno - 1);
			// Only set when a later page exists; on page 0 of 3, nextPageno is 1 and pageLast is
			// 2.
			if (pageno < pageCount - 1)
				form.Ctx.Put("nextPageno", pageno+1);

			form.Ctx.Put("pageCount", pageCount);
			form.Ctx.Put("pageLast", pageCount - 1);
			form.Ctx.Put("pageno", pageno);		
		}

		/// <summary>
		/// Uses the given connection string directly, without TSqlOr, and wraps any failure with
		/// the SQL text.
		/// </summary>
		public static void ExecuteNonQuery(string sql, string dbconstr)
		{

				MySqlConnection conn = null;
				try
				{
					conn = new MySqlConnection(dbconstr);
					conn.Open();
					MySqlCommand cmd = conn.CreateCommand();
					cmd.CommandText = sql;
					cmd.ExecuteNonQuery();
				}
				catch (Exception ex)
				{
					throw new ApplicationException(sql + ex);
				}
				finally
				{
					if (conn != null) conn.Close();
				}
			
			
		}

		public static DataTable ExecuteQuery(string sql, string dbconstr)
		{
			if ((sql ?? "") == "")
			{
				return null;
			}
			else
			{
				DataTable dt= null;
				try
				{
					
					// Returns the first result table for the given connection string, or throws
					// ApplicationException with the SQL prepended.
					dt = MySqlHelper.ExecuteDataset(dbconstr, sql).Tables[0];
				}
				catch (Exception ex)
				{
					throw new ApplicationException(sql + ex);
				}
				return dt;
			}
		}

		/// <summary>
		/// Returns the whole DataSet, so statements that produce several result sets keep every
		/// table; empty SQL returns null.
		/// </summary>
		public static DataSet ExcuteDataSet(string  sql)
		{
			if ((sql ?? "") == "")
			{
				return null;
			}
			else
			{
				DataSet dt= null;
				try
				{
					
					dt = MySqlHelper.ExecuteDataset(sql);
				}
				catch (Exception ex)
				{
					throw new ApplicationException(sql + ex);
				}
				return dt;
			}
		}
	}
}
