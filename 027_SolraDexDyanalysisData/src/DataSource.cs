/*
 * Gives the data layer its database access: an NHibernate session factory held in one static
 * field, plain ADO.NET helpers that run SQL text, and one helper that writes paging values into a
 * form's context. The factory is built lazily from this assembly's mappings unless ManualConfig is
 * set, in which case ConfigFactory must build it before GetSessionFactory can return it. The SQL
 * helpers either open their own connection from the DBConStr app setting or run on a connection,
 * command or transaction the caller passes in and still owns. Most query helpers return the first
 * result table and wrap failures with the SQL text prepended.
 */
using System;

using NHibernate;
using NHibernate.Cfg;
using Configuration = NHibernate.Cfg.Configuration;

using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Configuration;

using SolraDex.BAP.Util;
using SolraDex.ezWeb.Action;

namespace SolraDex.Dyanalysis.Data
{
    /// <summary>
    /// 数据源类
    /// </summary>
    public class DataSource
    {
        /// <summary>
        /// Shared by every caller in the process; set either by the lazy build in GetSessionFactory
        /// or by ConfigFactory, which replaces any earlier factory.
        /// </summary>
        private static ISessionFactory factory;
        /// <summary>
        /// When true, GetSessionFactory never builds a factory itself, so it returns null until
        /// ConfigFactory has run.
        /// </summary>
        private static bool manualConfig = false;

        public DataSource()
        {

        }

        #region GetSessionFactory 获取hibernet连接
        /// <summary>
        /// 获取hibernet连接
        /// </summary>
        /// <returns>ISessionFactory</returns>
        public static ISessionFactory GetSessionFactory() 
		{
		    // Builds only on first use and only in the default mode; later calls return the cached
		    // factory, whichever method built it.
		    if (null == factory && !manualConfig)
		    {
		        Configuration con = new Configuration();
		        // Loads the mapping resources of this assembly; connection settings come from the
		        // default Configuration, not from DBConStr.
		        con.AddAssembly("SolraDex.Dyanalysis.Data");
		        factory =con.BuildSessionFactory();
            }

		    return factory;
		}
        #endregion

        #region 手工配置数据源
        /// <summary>
        /// 手工配置数据源
        /// </summary>
        /// <param name="server">服务器</param>
        /// <param name="user">用户名</param>
        /// <param name="pwd">密码</param>
        /// <param name="db">数据库</param>
        public static void ConfigFactory(string server,string user,string pwd,string db)
        {
            // Starts from a fresh Configuration and sets every needed property here: the SQL
            // Server 2000 dialect, the SqlClient driver and the provider that opens connections
            // from the string below.
            Configuration config = new Configuration();
            //配置各个参数用法:config.SetProperty("hibernate.key","value");
            config = config.SetProperty("hibernate.show_sql", "false");
            config = config.SetProperty("hibernate.connection.provider", "NHibernate.Connection.DriverConnectionProvider");
            config = config.SetProperty("hibernate.dialect", "NHibernate.Dialect.MsSql2000Dialect");
            config = config.SetProperty("hibernate.connection.driver_class", "NHibernate.Driver.SqlClientDriver");
            // Builds the connection string from the arguments, e.g. server "db1", user "u",
            // database "d" gives "...User ID=u;password=...;database=d;server=db1".
            config = config.SetProperty("hibernate.connection.connection_string",
                string.Format("Persist Security Info=False;User ID={0};password={1};database={2};server={3}",
                                user, pwd, db, server));

            config = config.AddAssembly("SolraDex.Dyanalysis.Data");

            // Overwrites the shared factory whatever ManualConfig is; callers that already took
            // the old factory keep using it.
            factory = config.BuildSessionFactory();
        }
        #endregion

        #region 是否自定义连接 ManualConfig
        /// <summary>
        /// 是否自定义连接
        /// </summary>
        public static bool ManualConfig
        {
            get { return DataSource.manualConfig; }
            set { DataSource.manualConfig = value; }
        }
        #endregion


        #region Connection 连接
        /// <summary>
        /// 连接
        /// </summary>
        /// <returns>System.Data.SqlClient.SqlConnection</returns>
        public static SqlConnection Connection() 
		{
			string strConn = System.Configuration.ConfigurationManager.AppSettings["DBConStr"];
			SqlConnection conn = new SqlConnection(strConn);
            // The connection is returned already open; the caller owns it and must close or
            // dispose it.
            conn.Open();
            return conn;
		}
        #endregion

        #region ExecuteNonQuery 执行 Query
        /// <summary>
        /// 执行 Query
        /// </summary>
        /// <param name="sql"></param>
        public static void ExecuteNonQuery(String sql)
        {
            string strConn = System.Configuration.ConfigurationManager.AppSettings["DBConStr"];
            using (SqlConnection conn = new SqlConnection(strConn))
            {
                conn.Open();
                SqlCommand command = conn.CreateCommand();
                // Zero means no time limit, so long statements are not cut off after the default
                // 30 seconds.
                command.CommandTimeout = 0;
                command.CommandText = sql;
                command.ExecuteNonQuery();
                conn.Close();
            }
        }
        #endregion

        #region 用特定SqlCommand执行SQL ExecuteNonQuery
        /// <summary>
        /// Runs on whatever connection and transaction the caller already set on cmd, overwriting
        /// only its CommandText; cmd must already have an open connection.
        /// </summary>
        public static void ExecuteNonQuery(string sql, SqlCommand cmd)
        {
            cmd.CommandText = sql;
            cmd.ExecuteNonQuery();
        }
        #endregion
        /// <summary>
        /// 在一个事务中执行SQL数组 ExecuteNonQueryLst
        /// </summary>
        /// <param name="arrSQLst">SQL数组</param>
        public static void ExecuteNonQueryLst(ref ArrayList arrSQLst)
        {
            // Every statement in the list runs on this one connection inside a single transaction,
            // so either all of them commit or, on the first failure, the earlier ones roll back.
            SqlConnection iConn = new SqlConnection(ConfigurationManager.AppSettings["DBConStr"]);
            SqlTransaction iTrans = null;

            try 
            {
                iConn.Open() ;
                iTrans = iConn.BeginTransaction();

                SqlCommand iCmd ;

                for(int i = 0; i < arrSQLst.Count; i++)
                {
                    // Each element becomes SQL through ToString; statements run in list order, and
                    // an empty list commits an empty transaction.
                    iCmd = new SqlCommand(arrSQLst[i].ToString(), iConn, iTrans);
                    iCmd.ExecuteNonQuery();
                }
                
                iTrans.Commit();
            } 
            catch (Exception e) 
            {
                // iTrans is still null if opening the connection or starting the transaction
                // failed, so there is nothing to roll back then.
                if(iTrans != null)
                    iTrans.Rollback();
                throw e;
            } 
            finally 
            {
                // Closes the connection on success and failure alike; a connection that never
                // opened is left alone.
                if(iConn.State == ConnectionState.Open)
                    iConn.Close();
            }
        }

        /// <summary>
        /// 在一个事务中执行SQL数组 ExecuteNonQueryLst
        /// </summary>
        /// <param name="arrSQLst"></param>
        public static void ExecuteNonQueryLst(ref ArrayList arrSQLst, SqlConnection objConnection, SqlTransaction objTransaction)
        {
            // Neither commits nor rolls back: the caller owns the connection and transaction and
            // decides the outcome.
            for (int i = 0; i < arrSQLst.Count; i++)
            {
                SqlCommand iCmd = new SqlCommand(arrSQLst[i].ToString(), objConnection, objTransaction);
                iCmd.ExecuteNonQuery();
            }
        }

        #region 执行SQL查询, 提供底层检查手段 ExecuteQuery
        /// <summary>
        /// 执行SQL查询, 提供底层检查手段
        /// </summary>
        /// <param name="sql"></param>
        /// <returns>DataTable</returns>
        public static DataTable ExecuteQuery(String sql)
        {
            DataTable dt = null;
            try
            {
                // Uses its own connection from DBConStr and returns only the first table; a
                // statement that yields no table fails at Tables[0] and is wrapped like any other
                // error.
                dt = SqlHelper.ExecuteDataset(ConfigurationManager.AppSettings["DBConStr"],
                    CommandType.Text, sql).Tables[0];
            }
            catch (Exception e)
            {
                // The message starts with the failing SQL text followed by the original
                // exception's text, so the failing statement is visible.
                throw new ApplicationException(sql + e);
            }
            return dt;
        }
        #endregion

        #region 执行SQL查询, 提供底层检查手段
        /// <summary>
        /// 执行SQL查询, 提供底层检查手段
        /// </summary>
        /// <param name="sql"></param>
        /// <returns>DataTable</returns>
        public static DataTable ExecuteQuery(String sql,SqlConnection conn)
        {
            DataTable dt = null;
            try
            {
                // Same as the overload above but on the caller's connection instead of one built
                // from DBConStr.
                dt = SqlHelper.ExecuteDataset(conn,
                    CommandType.Text, sql).Tables[0];
            }
            catch (Exception e)
            {
                throw new ApplicationException(sql + e);
            }
            return dt;
        }
        #endregion

        #region 执行SQL查询, 提供底层检查手段
        /// <summary>
        /// 执行SQL查询, 提供底层检查手段
        /// </summary>
        /// <param name="sql"></param>
        /// <returns>DataTable</returns>
        public static DataTable ExecuteQuery(string sql, SqlTransaction trans)
        {
            DataTable dt = null;
            try
            {
                SqlDataAdapter adapter = new SqlDataAdapter();
                SqlCommand cmd = new SqlCommand();
                cmd.Transaction = trans;
                cmd.CommandText = sql;
                // The command takes its connection from the transaction, so the caller passes only
                // the transaction and the query sees its uncommitted changes.
                cmd.Connection = trans.Connection;
                adapter.SelectCommand = cmd;
                DataSet ds = new DataSet();
                adapter.Fill(ds);
                // Unlike the other overloads, returns null when the statement yields no table
                // instead of failing.
                if (ds.Tables.Count > 0)
                {
                    dt = ds.Tables[0];
                }
            }
            catch
            {
                // Errors pass through unchanged, without the SQL text the other overloads add.
                throw;
            }
            return dt;
        }
        #endregion

        #region 执行SQL查询, 返回一个对象
        /// <summary>
        /// 执行SQL查询, 返回一个对象
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public static object ExecuteScalar(String sql)
        {
            object result = null;
            try
            {
                // Returns SqlHelper's result unchanged; failures are wrapped with the SQL text as
                // in ExecuteQuery.
                result = SqlHelper.ExecuteScalar(ConfigurationManager.AppSettings["DBConStr"],
                                                        CommandType.Text, sql);
            }
            catch (Exception e)
            {
                throw new ApplicationException(sql + e);
            }
            return result;
        }
        #endregion

        #region 设置分页数据
        /// <summary>
        /// 设置分页数据
        /// </summary>
        /// <param name="form"></param>
        /// <param name="total"></param>
        /// <param name="pagesize"></param>
        /// <param name="pageno"></param>
        public static void SetPagerData(ActionForm form, int total, int pagesize, int pageno)
        {
            // pageCount is a ceiling division with a floor of one page, so total 0 still gives one
            // page; e.g. total 25, pagesize 10: 25 % 10 = 5, so 25 / 10 + 1 = 3 pages.
            int pageCount = 1;
            if (total > pagesize)
                pageCount = (total % pagesize == 0) ? total / pagesize : total / pagesize + 1;

            // pageno is zero-based while currentPageno is one-based; with pageno 0 of 3 pages this
            // puts currentPageno 1, no prePageno, nextPageno 1, pageCount 3 and pageLast 2.
            form.Ctx.Put("currentPageno", pageno + 1);
            // prePageno is left unset on the first page and nextPageno on the last, so their
            // absence marks the ends.
            if (pageno > 0) form.Ctx.Put("prePageno", pageno - 1);
            if (pageno < (pageCount - 1)) form.Ctx.Put("nextPageno", pageno + 1);
            form.Ctx.Put("pageCount", pageCount);
            form.Ctx.Put("pageLast", pageCount - 1);
            form.Ctx.Put("pageno", pageno);
        }
        #endregion
    }
}
