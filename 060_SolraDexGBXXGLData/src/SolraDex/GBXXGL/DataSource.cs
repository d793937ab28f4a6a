/*
 * DataSource is a static gateway to the databases. It keeps one NHibernate session factory, built
 * lazily from the default configuration or explicitly for MySQL by ConfigFactory. It also offers
 * SQL helpers: some go through MySqlHelper, others open SqlConnection or MySqlConnection objects
 * from app-setting connection strings. Most helpers wrap failures in ApplicationException with the
 * SQL or procedure name prefixed to the error text. SetPagerData turns a row count into the pager
 * values a template reads. When ManualConfig is true, ConfigFactory must run before
 * GetSessionFactory, or callers receive null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Configuration;
using System.Data.SqlClient;
using SolraDex.ezWeb.Action;
using NVelocity;
using SolraDex.BAP.Util;
using NHibernate.Cfg;
using NHibernate;
using NHibernate.Dialect;
using MySql.Data.MySqlClient;
using MySqlHelper = SolraDex.BAP.Util.MySqlHelper;

namespace SolraDex.GBXXGL
{
	public class DataSource
	{
        /// <summary>
        /// When true, GetSessionFactory never builds the default factory and returns whatever
        /// ConfigFactory has set.
        /// </summary>
        private static bool manualConfig = false;

        private static NHibernate.ISessionFactory factory = null;

        /// <summary>
        /// The default configuration, which also serves as the lock object for the lazy build.
        /// </summary>
        private static NHibernate.Cfg.Configuration cfg = new NHibernate.Cfg.Configuration();

		public DataSource()
		{
        }

		/// <summary>
		/// The factory is built at most once, using double-checked locking on cfg. The mapping
		/// assembly is added first unless cfg already has a property with that name. Once built,
		/// the same factory is returned to every DAO.
		/// </summary>
		public static ISessionFactory GetSessionFactory()
		{			
			if(factory == null && !manualConfig)
			{
				lock(cfg)
				{
					if(factory == null && !manualConfig)
					{
						if (!cfg.Properties.ContainsKey("SolraDex.GBXXGL.Data"))
						{
							cfg.AddAssembly("SolraDex.GBXXGL.Data");
						}
						factory = cfg.BuildSessionFactory();
					}
				}
			}
			return factory;
		}

		/// <summary>
		/// Builds a separate MySQL configuration from the four values, with query logging off. The
		/// connection string comes from MySqlConnectionStringBuilder. The shared factory is
		/// replaced without taking the lock, so any DAO constructed afterwards uses the new one.
		/// </summary>
		public static void ConfigFactory(string server,string user,string pwd,string db)
		{
            NHibernate.Cfg.Configuration _cfg = new NHibernate.Cfg.Configuration();
                   
            _cfg =_cfg.SetProperty("hibernate.show_sql", "false");
            _cfg = _cfg.SetProperty("hibernate.connection.provider", "NHibernate.Connection.DriverConnectionProvider");
            _cfg = _cfg.SetProperty("hibernate.dialect", "NHibernate.Dialect.MySQL5Dialect");
            _cfg = _cfg.SetProperty("hibernate.connection.driver_class", "NHibernate.Driver.MySqlDataDriver");          
            MySqlConnectionStringBuilder csb = new MySqlConnectionStringBuilder();
            csb.Server = server;
            csb.UserID = user;
            csb.Password = pwd;
            csb.Database = db;
            _cfg = _cfg.SetProperty("hibernate.connection.connection_string", csb.ConnectionString);


            _cfg = _cfg.AddAssembly("SolraDex.GBXXGL.Data");
            factory = _cfg.BuildSessionFactory();
		}

		public static bool ManualConfig
		{
			get{return manualConfig;}
			set{manualConfig = value;}
		}

		/// <summary>
		/// Passes the SQL and a delegate that runs it to MySqlHelper.TSqlOr. The flag is false here
		/// and true in the two read helpers below.
		/// </summary>
		public static void ExecuteNonQuery(string sql)
		{
			MySqlHelper.TSqlOr(sql, false, s => { MySqlHelper.ExecuteNonQuery(s); return null; });
		}

		public static DataTable ExecuteQuery(string sql)
		{
			return MySqlHelper.TSqlOr(sql, true, s => MySqlHelper.ExecuteDataset(s).Tables[0]);
		}

        /// <summary>
        /// Runs the query like ExecuteQuery, then returns MySqlHelper.FirstCell of the resulting
        /// table.
        /// </summary>
        public static object ExecuteScalar(string sql)
        {
            return MySqlHelper.FirstCell(MySqlHelper.TSqlOr(sql, true, s => MySqlHelper.ExecuteDataset(s).Tables[0]));
        }

		/// <summary>
		/// pageno is zero-based, and pageLast is the page count rounded up, with a minimum of 1.
		/// Example: total 23, pagesize 10, pageno 2 gives pageCount 3, currentPageno 3, prePageno
		/// 1, no nextPageno, and pageLast 2 (the zero-based last index). A total of 0 still reports
		/// one page.
		/// </summary>
		public static void SetPagerData(ActionForm form, int total, int pagesize,int pageno)
		{
			int pageLast = 1;
			if(total > pagesize) 
				pageLast = total % pagesize == 0 ? (total / pagesize) : ((total / pagesize) + 1);
	

			form.Ctx.Put("currentPageno", pageno+1);
			if(pageno > 0)form.Ctx.Put("prePageno", pageno-1);
			if(pageno < pageLast -1)form.Ctx.Put("nextPageno", pageno+1);
			form.Ctx.Put("pageCount", pageLast);
			form.Ctx.Put("pageLast", pageLast - 1);
			form.Ctx.Put("pageno", pageno );

		}

		/// <summary>
		/// Runs a stored procedure on the DBConStr SQL Server connection with a 1000-second
		/// timeout. The connection is closed whether the call succeeds or fails.
		/// </summary>
		public static void ExecuteNonQuery(string procname, SqlParameter[] parms)
		{
			SqlConnection con=null;
			try
			{
				 con = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);
				con.Open();

				SqlCommand cmd = con.CreateCommand();
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.CommandText = procname;
				for(int i=0;i<parms.Length;i++)
				{
					cmd.Parameters.Add(parms[i]);
				}
				cmd.CommandTimeout = 1000;
				cmd.ExecuteNonQuery();
				  

            }
			catch(Exception ex)
			{
				throw new ApplicationException(procname+ex);
			}
			finally
			{
				if(con!=null) con.Close();
			}
		}

		
		/// <summary>
		/// The caller chooses the command type and timeout. Errors are rethrown with the statement
		/// text prefixed.
		/// </summary>
		public static void ExecuteNonQuery(string strsql, CommandType cmdtype, int timeOut)
		{
			SqlConnection con = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);
			try
			{
				 
				con.Open();

				SqlCommand cmd = con.CreateCommand();
				cmd.CommandType = cmdtype;
				cmd.CommandText = strsql;
				cmd.CommandTimeout = timeOut;
				cmd.ExecuteNonQuery();
            }
			catch(Exception ex)
			{
				throw new ApplicationException(strsql+ex);
			}
			finally
			{
				con.Close();
			}
		}

		/// <summary>
		/// Same as the stored-procedure ExecuteNonQuery, but on the DBConStrGZW connection.
		/// </summary>
		public static void ExecuteNonQuery_1(string procname, SqlParameter[] parms)
		{
			SqlConnection con=null;
			try
			{
				con = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrGZW"]);
				con.Open();

				SqlCommand cmd = con.CreateCommand();
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.CommandText = procname;
				for(int i=0;i<parms.Length;i++)
				{
					cmd.Parameters.Add(parms[i]);
				}
				cmd.CommandTimeout = 1000;
				cmd.ExecuteNonQuery();
			}
			catch(Exception ex)
			{
				throw new ApplicationException(procname+ex);
			}
			finally
			{
				if(con!=null) con.Close();
			}
		}


		/// <summary>
		/// Fills a DataSet from a stored procedure and returns its first table. Any failure,
		/// including a result with no tables, surfaces as ApplicationException.
		/// </summary>
		public static DataTable ExecuteQuery(string statname, SqlParameter[] parms,int timeout)
		{
			DataTable dt = null;
			SqlConnection con = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);
			try
			{
				 
				con.Open();
 
				SqlCommand cmd = con.CreateCommand();
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.CommandText = statname;
				for(int i=0;i<parms.Length;i++)
				{
					cmd.Parameters.Add(parms[i]);
				}
				cmd.CommandTimeout = timeout;
				SqlDataAdapter da = new SqlDataAdapter(cmd);
				DataSet ds = new DataSet();
				da.Fill(ds);
				dt = ds.Tables[0];
            }
			catch(Exception ex)
			{
				throw new ApplicationException(statname+ex);
			}
			finally
			{
				con.Close();
			}
			return dt;
		}

		/// <summary>
		/// Same as the stored-procedure ExecuteQuery, but on the DBConStrGZW connection.
		/// </summary>
		public static DataTable ExecuteQuery_1(string statname, SqlParameter[] parms,int timeout)
		{
			DataTable dt = null;
			SqlConnection con = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrGZW"]);
			try
			{
				con.Open();
				SqlCommand cmd = con.CreateCommand();
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.CommandText = statname;
				for(int i=0;i<parms.Length;i++)
				{
					cmd.Parameters.Add(parms[i]);
				}
				cmd.CommandTimeout = timeout;
				SqlDataAdapter da = new SqlDataAdapter(cmd);
				DataSet ds = new DataSet();
				da.Fill(ds);
				dt = ds.Tables[0];
			}
			catch(Exception ex)
			{
				throw new ApplicationException(statname+ex);
			}
			finally
			{
				con.Close();
			}
			return dt;
		}


		/// <summary>
		/// Runs the text as a plain command on a MySqlConnection opened from DBConStr, with a
		/// 1000-second timeout.
		/// </summary>
		public static void ExecuteNonQuery_2(string procname)
		{
			MySqlConnection con=null;
			try
			{
				con = new MySqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);
				con.Open();
 
				MySqlCommand cmd = con.CreateCommand();
				cmd.CommandType = CommandType.Text;
				cmd.CommandText = procname;

				cmd.CommandTimeout = 1000;
				cmd.ExecuteNonQuery();
			}
			catch(Exception ex)
			{
				throw new ApplicationException(procname+ex);
			}
			finally
			{
				if(con!=null) con.Close();
			}
		}

		/// <summary>
		/// Uses the default timeout of 1000 seconds.
		/// </summary>
		public static DataTable ExecuteQuery(string statname, SqlParameter[] parms)
		{
			return ExecuteQuery(statname,parms,1000);
		}
        /// <summary>
        /// Runs HQL on a session from the shared factory and closes that session after Find.
        /// </summary>
        public static IList ExecuteHqlQuery(string hql)
        {
            ISession session = GetSessionFactory().OpenSession();
            IList rst = session.Find(hql);
            session.Close();
            return rst;
        }
		/// <summary>
		/// Runs each element's ToString in order inside one MySQL transaction, committing only
		/// after all succeed.
		/// </summary>
		public static void ExecuteNonQueryLst(ArrayList arrSQLst)
		{					
			using (MySqlConnection conn = new MySqlConnection(ConfigurationSettings.AppSettings["DBConStr"]))
			{
				MySqlTransaction tx = null;	
				try
				{
					if (conn.State != ConnectionState.Open)
					{
						conn.Open();
					}
					tx = conn.BeginTransaction();			
					
					MySqlCommand cmd=null;
					for(int i=0; i < arrSQLst.Count; i++)
					{
						cmd=new MySqlCommand(arrSQLst[i].ToString(),conn,tx);
						cmd.ExecuteNonQuery();		
					}			

					tx.Commit();
				}
				catch(Exception ex)
				{
					if(tx!=null)
					{
						tx.Rollback();
					}
					// After rollback, a MySqlException accepted by MySqlHelper.IsTSql makes the
					// method resend all statements as one batch joined by ";\n" through
					// MySqlHelper.TSql. The method then returns without rethrowing. Any other
					// error is rethrown.
					if (ex is MySqlException && MySqlHelper.IsTSql((MySqlException)ex)) { MySqlHelper.TSql(string.Join(";\n", arrSQLst.ToArray()), false); return; }

					throw ex;
				}
				finally
				{  
					if (conn.State == ConnectionState.Open) conn.Close();
				}
			}
		}	
		
		/// <summary>
		/// configName selects the app setting that holds the connection string. The first result
		/// table is returned.
		/// </summary>
		public static DataTable ExecuteQuery(string sql,string configName)
		{			
			DataTable dt = null;
			try
			{
				dt = SqlHelper.ExecuteDataset(ConfigurationSettings.AppSettings[configName], CommandType.Text, sql).Tables[0];
			}
			catch(Exception ex)
			{
				throw new ApplicationException(sql+ex);		
			}
			return dt;
		}	
		/// <summary>
		/// Has no catch, so errors propagate unwrapped, but the connection is still closed.
		/// </summary>
		public static void ExecuteNonQuery(string sql,string configName)
		{							
			SqlConnection conn = new SqlConnection(ConfigurationSettings.AppSettings[configName]);
			try
			{
				conn.Open();
				SqlCommand command = conn.CreateCommand();
				command.CommandText = sql;
				command.ExecuteNonQuery();
			}
			finally
			{
				conn.Close();
			}
		}
        /// <summary>
        /// Executes through ExecuteDataset and discards the result, so only side effects and errors
        /// matter.
        /// </summary>
        public static void ExecuteSql(string sql,SqlParameter[] parms)
        {
            try
            {
              SqlHelper.ExecuteDataset(ConfigurationSettings.AppSettings["DBConStr"], CommandType.Text, sql, parms);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(sql + ex);
            }
        }
        public static DataSet ExecuteDataset(string sql)
        {
            DataSet ds = null;
            try
            {
                ds = SqlHelper.ExecuteDataset(ConfigurationSettings.AppSettings["DBConStr"], CommandType.Text, sql);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(sql + ex);
            }
            return ds;
        }
        /// <summary>
        /// Binds the MySqlParameter values through MySqlHelper. Callers take Tables[0] of the
        /// result.
        /// </summary>
        public static DataSet ExecuteQueryDs(string sql,MySqlParameter[] parms)
        {
            DataSet ds = null;
            try
            {
                ds = MySqlHelper.ExecuteDataset(sql, parms);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(sql + ex);
            }
            return ds;
        }
        /// <summary>
        /// Same as above, with the command type chosen by the caller, for example for a stored
        /// procedure.
        /// </summary>
        public static DataSet ExecuteQueryDs(string sql, CommandType type, MySqlParameter[] parms)
        {
            DataSet ds = null;
            try
            {
                ds = MySqlHelper.ExecuteDataset(sql,type, parms);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(sql + ex);
            }
            return ds;
        }
    }
}
