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
        private static bool manualConfig = false;

        private static NHibernate.ISessionFactory factory = null;

        private static NHibernate.Cfg.Configuration cfg = new NHibernate.Cfg.Configuration();

		public DataSource()
		{
        }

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

		public static void ConfigFactory(string server,string user,string pwd,string db)
		{
            NHibernate.Cfg.Configuration _cfg = new NHibernate.Cfg.Configuration();
                   
            _cfg =_cfg.SetProperty("hibernate.show_sql", "false");
            _cfg = _cfg.SetProperty("hibernate.connection.provider", "NHibernate.Connection.DriverConnectionProvider");
            _cfg = _cfg.SetProperty("hibernate.dialect", "NHibernate.Dialect.MySQL5Dialect");
            _cfg = _cfg.SetProperty("hibernate.connection.driver_class", "NHibernate.Driver.MySqlDataDriver");          
            _cfg = _cfg.SetProperty("hibernate.connection.connection_string", ConfigurationSettings.AppSettings["DBConStr"]);


            _cfg = _cfg.AddAssembly("SolraDex.BDCMS.Data");
            factory = _cfg.BuildSessionFactory();
		}

		public static bool ManualConfig
		{
			get{return manualConfig;}
			set{manualConfig = value;}
		}

		public static void ExecuteNonQuery(string sql)
		{
			if (ExecBatch(sql)) { TSql(sql, false); return; }
			try
			{
				MySqlHelper.ExecuteNonQuery(Braces(sql));
            }
			catch (MySqlException ex) when (IsTSql(ex))
			{
				TSql(sql, false);
			}
			catch(Exception ex)
			{
				throw new ApplicationException(sql+ex);
			}
		}

		public static DataTable ExecuteQuery(string sql)
		{
			DataTable dt = null;
			if (ExecBatch(sql)) return TSql(sql, true);
			try
			{
				dt = MySqlHelper.ExecuteDataset(Braces(sql)).Tables[0];
			}
			catch (MySqlException ex) when (IsTSql(ex))
			{
				dt = TSql(sql, true);
			}
			catch(Exception ex)
			{
				throw new ApplicationException(sql+ex);		
			}
			return dt;
		}

        public static object ExecuteScalar(string sql)
        {
            object result = null;
            if (ExecBatch(sql)) return FirstCell(TSql(sql, true));
            try
            {
                result = MySqlHelper.ExecuteScalar(Braces(sql));
            }
            catch (MySqlException ex) when (IsTSql(ex))
            {
                result = FirstCell(TSql(sql, true));
            }
            catch (Exception ex)
            {
                throw new ApplicationException(sql + ex);
            }
            return result;
        }

        // The callers' SQL is partly T-SQL that MySqlHelper.GetSQLStr does not turn into MySQL
        // (#temp tables, SELECT ... INTO, "expr, *", CAST AS int, DECLARE ...). MariaDB refuses such
        // a batch at parse time (syntax / wrong function or argument count, or a T-SQL "alias = expr" read as a
        // column, or a SQL Server collation); it then runs through
        // SqlClient, i.e. the SQL Server stand-in, which rewrites T-SQL for the same database.
        // SQL Server reads '{guid}' as a uniqueidentifier; MariaDB's UUID columns refuse the braces.
        private static string Braces(string sql)
        {
            return System.Text.RegularExpressions.Regex.Replace(sql, @"'\{([0-9A-Fa-f]{8}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{12})\}'", "'$1'");
        }

        // GetSQLStr turns only "exec p @a=1" forms into CALL and then drops the batch's other
        // statements; a batch that calls a procedure the T-SQL way goes to the stand-in instead. So
        // does one that joins strings with '+' (MariaDB would add them as numbers, without error).
        private static bool ExecBatch(string sql)
        {
            return System.Text.RegularExpressions.Regex.IsMatch(sql, @"(^|[;\s])exec\s|'\s*\+|\+\s*'", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }

        private static bool IsTSql(MySqlException ex)
        {
            return ex.Number == 1064 || ex.Number == 1582 || ex.Number == 1305 || ex.Number == 1054 || ex.Number == 1273;
        }

        private static object FirstCell(DataTable dt)
        {
            return dt.Rows.Count > 0 && dt.Columns.Count > 0 ? dt.Rows[0][0] : null;
        }

        private static DataTable TSql(string sql, bool query)
        {
            try
            {
                using (SqlConnection con = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]))
                {
                    SqlCommand cmd = new SqlCommand(sql, con);
                    cmd.CommandTimeout = 1000;
                    DataSet ds = new DataSet();
                    if (query) new SqlDataAdapter(cmd).Fill(ds);
                    else { con.Open(); cmd.ExecuteNonQuery(); }
                    return ds.Tables.Count > 0 ? ds.Tables[0] : new DataTable();
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException(sql + ex);
            }
        }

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
				con.Close();
				  

            }
			catch(Exception ex)
			{
				throw new ApplicationException(procname+ex);
			}
		}

		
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

		public static void ExecuteNonQuery_1(string procname, SqlParameter[] parms)
		{
			try
			{
				SqlConnection con = new SqlConnection(ConfigurationSettings.AppSettings["DBConStrGZW"]);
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
				con.Close();

			}
			catch(Exception ex)
			{
				throw new ApplicationException(procname+ex);
			}
		}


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


		public static void ExecuteNonQuery_2(string procname)
		{
			try
			{
				MySqlConnection con = new MySqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);
				con.Open();
 
				MySqlCommand cmd = con.CreateCommand();
				cmd.CommandType = CommandType.Text;
				cmd.CommandText = procname;

				cmd.CommandTimeout = 1000;
				cmd.ExecuteNonQuery();
				con.Close();

			}
			catch(Exception ex)
			{
				throw new ApplicationException(procname+ex);
			}
		}

		public static DataTable ExecuteQuery(string statname, SqlParameter[] parms)
		{
			return ExecuteQuery(statname,parms,1000);
		}
        public static IList ExecuteHqlQuery(string hql)
        {
            ISession session = GetSessionFactory().OpenSession();
            IList rst = session.Find(hql);
            session.Close();
            return rst;
        }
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
					if (ex is MySqlException && IsTSql((MySqlException)ex)) { TSql(string.Join(";\n", arrSQLst.ToArray()), false); return; }

					throw ex;
				}
				finally
				{  
					if (conn.State == ConnectionState.Open) conn.Close();
				}
			}
		}	
		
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
		public static void ExecuteNonQuery(string sql,string configName)
		{							
			SqlConnection conn = new SqlConnection(ConfigurationSettings.AppSettings[configName]);
			
			conn.Open();
			SqlCommand command = conn.CreateCommand();		
			command.CommandText = sql;				
			command.ExecuteNonQuery();	
            
			conn.Close();
		}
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
