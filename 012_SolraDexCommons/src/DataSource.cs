/*
 * Keeps process-wide database state in static fields: an NHibernate Configuration, a lazily built
 * session factory, and connection strings read from AppSettings. Callers pass raw SQL text to
 * ExecuteQuery, ExecuteScalar or ExecuteNonQuery. These run it against the default connection
 * string, or against the "qy" or "gzw" strings when asked for and configured. Config2 and
 * ConfigFactory rebuild the factory and overwrite the default connection string, so they must run
 * before queries meant for the new database.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration ;
using NHibernate;
using NHibernate.Cfg;
using SolraDex.BAP.Util;

namespace SolraDex.Commons
{
	/// <summary>
	/// CLTSWebDataSource database connection manager
	/// </summary>
	public class DataSource
	{
		/// <summary>
		/// When true, GetSessionFactory never builds a factory and returns whatever Config2 or
		/// ConfigFactory left, which may be null.
		/// </summary>
		private static bool manualConfig =false;
		/// <summary>
		/// Also serves as the lock object for building the factory lazily.
		/// </summary>
		private static NHibernate.Cfg.Configuration cfg = new NHibernate.Cfg.Configuration();
		//下面这两个字段是用于以前的只有一个数据库时，兼容的性质；
		private static string ConnectionString = ConfigurationSettings.AppSettings["DBConStr"];
		private static ISessionFactory factory;
		/// <summary>
		/// Null when its AppSettings key is absent, in which case the "qy" overloads fall back to
		/// the default connection.
		/// </summary>
		private static string ConnectionStringQY = ConfigurationSettings.AppSettings["DBConStrQY"];
        private static string ConnectionStringGZW = ConfigurationSettings.AppSettings["DBConStrGZW"];

		public DataSource()
		{
		}

        public static ISessionFactory GetSessionFactory()
        {
            // Double-checked: the outer test skips locking once the factory exists, and the inner
            // test stops a thread that waited on the lock from building a second factory.
            if (factory == null&&!manualConfig)
                lock (cfg)
                {
                    if (factory == null&&!manualConfig)
                    {
                        if(!cfg.Properties.ContainsKey("SolraDex.Commons.Data"))
                        {
                            cfg.AddAssembly("SolraDex.Commons.Data");
                        }
                        factory = cfg.BuildSessionFactory();
                    }
                }
            return factory;
        }
     
        /// <summary>
        /// Initialize hibernate's configure
        /// </summary>
        /// <param name="xmlfile">by code Createdhbm2ddl return-value</param>
        public static void Config(string xmlfile)
        {
        }

        
        /// <summary>
        /// Initialize hibernate's configure
        /// </summary>
        /// <param name="xmlfile">by file *.cfg.xml</param>
        public static void Config2(string xmlfile)
		{
			// Loads settings from the given cfg.xml and adds the SolraDex.Query.Data mappings. It
			// then builds a new factory and takes its connection string as the default, so later
			// queries go to that database.
			cfg.Configure(xmlfile);	
			cfg = cfg.AddAssembly("SolraDex.Query.Data");
			factory = cfg.BuildSessionFactory();
			ConnectionString = cfg.GetProperty("connection.connection_string");
		}
        
        /// <summary>
        /// Initialize hibernate's configure
        /// </summary>
        /// <param name="server">datasource</param>
        /// <param name="user">user</param>
        /// <param name="pwd">password</param>
        /// <param name="db">database</param>
        public static void ConfigFactory(string server, string user, string pwd,string db)
		{
            cfg=cfg.SetProperty("hibernate.show_sql","false");
			cfg =cfg.SetProperty("hibernate.connection.provider","NHibernate.Connection.DriverConnectionProvider");
			cfg =cfg.SetProperty("hibernate.dialect","NHibernate.Dialect.MsSql2000Dialect");
			cfg =cfg.SetProperty("hibernate.connection.driver_class","NHibernate.Driver.SqlClientDriver");
			// The arguments fill the connection string by position: user, pwd, db, then server.
			cfg= cfg.SetProperty("hibernate.connection.connection_string", string.Format("Persist Security Info=False;User ID={0};password={1};database={2};server={3}", user, pwd, db,server));
			cfg= cfg.AddAssembly("SolraDex.BDCMS.Data");
			factory = cfg.BuildSessionFactory();
			ConnectionString = cfg.GetProperty("hibernate.connection.connection_string");
		}
		
        /// <summary>
        /// if manual create and initialize Configuration , must set true 
        /// </summary>
        public static bool ManualConfig
		{
			set { manualConfig = value; }
			get { return manualConfig; }
		}

        /// <summary>
        /// double single quotes for use inside a sql string literal
        /// </summary>
        /// <param name="value">value to quote</param>
        /// <returns>escaped value</returns>
        internal static string EscapeSql(string value)
        {
            // Doubles each single quote so the value can sit inside a '...' literal; for example,
            // it's becomes it''s, and null is returned as null.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// execute with no return
        /// </summary>
        /// <param name="sql">sql's string</param>
        public static void ExecuteNonQuery(string sql )
        {
            // The using block disposes the connection even when the command throws; exceptions
            // here reach the caller unwrapped, unlike in the query helpers.
            using (SqlConnection myConn = new SqlConnection(ConnectionString))
            {
                myConn.Open();
                SqlCommand myCommand = myConn.CreateCommand();
                myCommand.CommandText = sql;
                myCommand.ExecuteNonQuery();
                myConn.Close();
            }
        }

        /// <summary>
        /// execute with DataTable return
        /// </summary>
        /// <param name="sql">sql'sql</param>
        /// <returns>excute result</returns>
        public static System.Data.DataTable ExecuteQuery(string sql )
        {
            DataTable dt = null;
            try
            {
                // Only the first result set is returned; any further SELECT results in the same
                // batch are dropped.
                dt = SqlHelper.ExecuteDataset(ConnectionString,CommandType.Text, sql).Tables[0];
            }
            catch (Exception e)
            {
                // Any failure is rethrown as ApplicationException whose message is the SQL text
                // followed by the original exception's text; the original is not attached as
                // InnerException.
                throw new System.ApplicationException(sql+e);
            }
            return dt;
        }

        public static System.Data.DataTable ExecuteQuery(string sql,string strDBType )
        {
            DataTable dt = null;
            try
            {
                // The name match is exact and case-sensitive; "QY", an unknown name or a missing
                // connection string all fall back to the default connection.
                if(strDBType=="qy" && ConnectionStringQY != null)
                {
                    dt = SqlHelper.ExecuteDataset(ConnectionStringQY,CommandType.Text, sql).Tables[0];
                }
                else if(strDBType=="gzw" && ConnectionStringGZW != null)
                {
                    dt = SqlHelper.ExecuteDataset(ConnectionStringGZW,CommandType.Text, sql).Tables[0];
                }
                else
                {				
                dt = SqlHelper.ExecuteDataset(ConnectionString,CommandType.Text, sql).Tables[0];
                }
            
            }
            catch (Exception e)
            {
                throw new System.ApplicationException(sql+e);
            }
            return dt;
        }

        public static object ExecuteScalar(string sql )
        {
            object obj = null;
            try
            {
                // Returns whatever SqlHelper.ExecuteScalar yields, and wraps failures the same way
                // ExecuteQuery does.
                obj = SqlHelper.ExecuteScalar(ConnectionString, CommandType.Text, sql);
            }
            catch (Exception e)
            {
                throw new System.ApplicationException(sql+e);
            }
            return obj;
        }
        public static object ExecuteScalar(string sql,string strDBType )
        {
            object obj = null;
            try
            {
                // Chooses the connection by the same rule as the two-argument ExecuteQuery.
                if(strDBType=="qy" && ConnectionStringQY != null)
                {
                     obj = SqlHelper.ExecuteScalar(ConnectionStringQY, CommandType.Text, sql);
                }
                else if(strDBType=="gzw" && ConnectionStringGZW != null)
                {
                    obj = SqlHelper.ExecuteScalar(ConnectionStringGZW, CommandType.Text, sql);
                }
                else
                {	
                obj = SqlHelper.ExecuteScalar(ConnectionString, CommandType.Text, sql);
                }
            }
            catch (Exception e)
            {
                throw new System.ApplicationException(sql+e);
            }
            return obj;
        }

        #region 获取根节点的nodetype
        /// <summary>
        /// 获取根节点的nodetype
        /// </summary>
        /// <returns></returns>
        public static string GetNodeNodetype()
        {
            string strSQL="select top 1 cvalue from s_node_constant_r where nodeconstantid='C3836BAE-55AC-4C74-B03C-9BEFFEF394C4'  order by porder";
            // Appending "" turns a null or DBNull result into an empty string, so callers always
            // get a string.
            string strNodeType = DataSource.ExecuteScalar(strSQL)+"";
            return strNodeType;
        }
        #endregion
    }
}
