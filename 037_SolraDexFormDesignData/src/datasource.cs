/*
 * Runs SQL text against the database named by the DBConStr app setting and holds a shared
 * NHibernate session factory. The factory is either built lazily from assembly mappings or set
 * explicitly by ConfigFactory, with ManualConfig choosing which path GetSessionFactory may take.
 * The query helpers go through SqlHelper, while ExecuteNonQuery opens its own SqlConnection.
 * ExecuteQuery_ISOLATIONLEVEL wraps a query in a transaction at a chosen isolation level.
 */
using System;
using System.Data;
using System.Configuration;
using SolraDex.BAP.Util;
using System.Data.SqlClient;

using NHibernate;
using NHibernate.Cfg;
using Configuration = NHibernate.Cfg.Configuration;
using System.Data.OleDb;
namespace SolraDex.FormDesign.Data
{
	public class DataSource
	{
		public DataSource(){}
		/// <summary>
		/// NHibernate 需要的ISessionFactory
		/// </summary>
		private static ISessionFactory factory;
		/// <summary>
		/// Builds the factory on first call from the mappings in SolraDex.Commons.Data. When
		/// ManualConfig is true it never builds one and returns whatever ConfigFactory set, which
		/// is null until that is called.
		/// </summary>
		public static ISessionFactory GetSessionFactory()
		{
			if(factory==null&&!manualConfig)
			{
				Configuration   cfg = new Configuration();
				cfg.AddAssembly("SolraDex.Commons.Data");
				factory = cfg.BuildSessionFactory();
			}
			return factory;
		}

        /// <summary>
        /// Builds a SQL Server factory from explicit connection details and the SolraDex.BDCMS.Data
        /// mappings, replacing any existing one. Afterwards GetSessionFactory returns it, because
        /// factory is no longer null.
        /// </summary>
        public static void ConfigFactory(string server,string user,string pwd,string db)
		{
			Configuration cfg=new Configuration();
			cfg=cfg.SetProperty("hibernate.show_sql","false");
			cfg=cfg.SetProperty("hibernate.connection.provider","NHibernate.Connection.DriverConnectionProvider");
			cfg=cfg.SetProperty("hibernate.dialect","NHibernate.Dialect.MsSql2000Dialect");
			cfg=cfg.SetProperty("hibernate.connection.driver_class","NHibernate.Driver.SqlClientDriver");
			// Placeholders take user, pwd, db, server in that order, though the connection string
			// lists them as User ID, password, database, server.
			cfg=cfg.SetProperty("hibernate.connection.connection_string",string.Format("Persist Security Info=False;User ID={0};password={1};database={2};server={3}",user,pwd,db,server));
			cfg=cfg.AddAssembly("SolraDex.BDCMS.Data");
			factory = cfg.BuildSessionFactory();
		}
		private static bool manualConfig=false;
		public static bool ManualConfig
		{
			get{return manualConfig;}
			set{manualConfig=value;}
		}
		/// <summary>
		/// Read once when the type is first used; only ExecuteQuery_ISOLATIONLEVEL uses it, while
		/// the other methods re-read the same setting on each call.
		/// </summary>
		public static string Conn=ConfigurationSettings.AppSettings["DBConStr"];
        /// <summary>
        /// Each value is the index of its SQL text in TRANSACTION_ISOLATION_LEVEL, so both must
        /// keep the same order.
        /// </summary>
        public enum e_TRANSACTION_ISOLATION_LEVEL
        {
       
            READ_UNCOMMITTED=0   ,  READ_COMMITTED=1   ,   REPEATABLE_READ=2    ,     SNAPSHOT= 3  ,         SERIALIZABLE  =   4     
        }

       static   string[] TRANSACTION_ISOLATION_LEVEL=new string[]{"READ UNCOMMITTED",
                                                                           "READ COMMITTED",
                                                                           "REPEATABLE READ",
                                                                           "SNAPSHOT",
                                                                           "SERIALIZABLE"
                                                                       
                                                                       };


        public static   System.Data.DataTable ExecuteQuery_ISOLATIONLEVEL(string sql, DataSource.e_TRANSACTION_ISOLATION_LEVEL  lev)
        {

            // Null and empty sql both fail this test and return null without touching the
            // database.
            if (sql + "" == "")
            {
                return null;
            }
            System.Data.DataTable t = null;
            try
            {
                
                // For example, SNAPSHOT is 3, giving "SET TRANSACTION ISOLATION LEVEL SNAPSHOT
                // begin tran <sql> commit tran". The final SET restores READ COMMITTED because the
                // level stays on the connection's session after the batch.
                sql = "SET TRANSACTION ISOLATION LEVEL " + TRANSACTION_ISOLATION_LEVEL[(  int)  lev] +   "    begin tran " + sql + " commit tran     SET TRANSACTION ISOLATION LEVEL   READ COMMITTED " ;
                // Only the first result set is returned.
                t = SqlHelper.ExecuteDataset   (Conn, System.Data.CommandType.Text, sql  ).Tables[0];
            }
            catch (Exception e)
            {
                // The message carries the whole batch text followed by the original exception.
                throw new ApplicationException(sql + e);
            }
            return t;
        }

		/// <summary>
		/// 执行非Query语句
		/// </summary>
		/// <param name="sql">sql语句</param>
		public static void ExecuteNonQuery(string sql)
		{

			// Opens a new connection per call and closes it in finally even when the command
			// throws; the exception still reaches the caller.
			SqlConnection conn;

			conn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);//设置连接字符串 
			try
			{
				conn.Open();//运行
				SqlCommand objCmd = conn.CreateCommand();
				objCmd.CommandText = sql;
				objCmd.ExecuteNonQuery();
			}
			finally
			{
				conn.Close();
			}

		
		}

		/// <summary>
		/// 执行Query语句
		/// </summary>
		/// <param name="sql">sql语句</param>
		/// <returns>返回结果集</returns>
		public static DataTable ExecuteQuery(string sql)
		{
			System.Data.DataTable t=null;
			try
			{
				
				
				// On failure the message goes to the console and null is returned, so callers must
				// check for null.
				t=SqlHelper.ExecuteDataset(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"],System.Data.CommandType.Text, sql).Tables[0];

			}catch(Exception exp)
			{
				System.Console.WriteLine(exp.Message);
				
			}
			return t;


		}

		/// <summary>
		/// 执行存储过程
		/// </summary>
		/// <param name="spName">存储过程名称</param>
		/// <param name="parameters">存储过程使用参数列表</param>
		public static void ExecuteSp(string spName, object[] parameters)
		{
		}
		///<summary>
		///Executes a query that contains an aggregate function which returns a single value.
		///</summary>
		///<param name="sql">SQL query</param>
		///<returns>object</returns>
		public static object ExecuteScalar(string sql)
		{
			object o=null;
			try
			{
				
				
				// Failures are rethrown with the SQL text; UploadFiles.A22 appends "" to the
				// result, so a null result becomes empty text there.
				o=SqlHelper.ExecuteScalar(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"],System.Data.CommandType.Text, sql);
			}   
			catch(Exception   Exp)   
			{
				throw new ApplicationException(sql + Exp);
			}
			return o;
		}

	}
}
