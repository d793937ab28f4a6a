/*
 * Keeps one process-wide NHibernate configuration and session factory. It also offers static
 * helpers that run raw SQL through SqlHelper, using a connection string read from the DBConStr app
 * setting. GetSessionFactory builds the factory lazily from the SolraDex.Query.Data mappings. It
 * skips that build when Config2 or ConfigFactory has already assigned a factory, or when
 * ManualConfig is set. Config2 also replaces the connection string, so after it runs the raw
 * helpers and the mapped sessions use one database. Query helpers return null for empty SQL and
 * wrap failures in an ApplicationException whose message starts with the SQL text. SetPagerData
 * turns paging numbers into template context values.
 */
using System;
using System.IO;
using System.Collections;
using NHibernate;
using NHibernate.Cfg;
using Configuration = NHibernate.Cfg.Configuration;
using NHibernate.Tool.hbm2ddl;
using MySql.Data.MySqlClient;
using System.Data;
using System.Data.SqlClient;
using SolraDex.BAP.Util;
using System.Data.Common;
using NVelocity.Context;

using System.Configuration;
using System.Reflection;

namespace SolraDex.Query
{
    /// <summary>
    /// hibernate数据对像工厂类
    /// </summary>
    public class DataSource
    {
        /// <summary>
        /// Shared configuration; it is also the lock object for the lazy build and the source
        /// SetupDB exports its schema from.
        /// </summary>
        static Configuration cfg = new Configuration();
        /// <summary>
        /// Null until the first GetSessionFactory call builds it or until Config2 or ConfigFactory
        /// assigns it.
        /// </summary>
        static ISessionFactory factory;
        /// <summary>
        /// When true, GetSessionFactory builds nothing and returns whatever factory is assigned,
        /// which may be null.
        /// </summary>
        static bool manualConfig = false;


        /// <summary>
        /// Read once when the type is initialised; Config2 overwrites it, ConfigFactory does not.
        /// </summary>
        private static string ConnectionString = ConfigurationSettings.AppSettings["DBConStr"];

        public static ISessionFactory GetSessionFactory()
        {
            // The same test is repeated inside the lock, so two threads that pass the outer check
            // together still build only one factory.
            if (factory == null && !manualConfig)
            {
                lock (cfg)
                {
                    if (factory == null && !manualConfig)
                    {
                        // The mapping assembly is added to the shared cfg only when its properties
                        // do not already hold this key, then the factory is built from that cfg.
                        if (!cfg.Properties.ContainsKey("SolraDex.Query.Data"))
                        {
                            cfg.AddAssembly("SolraDex.Query.Data");
                        }
                        factory = cfg.BuildSessionFactory();
                    }
                }
            }
            return factory;
        }



        /// <summary>
        /// 用xml文件配置hibernate
        /// </summary>
        /// <param name="xmlfile">xml配置文件</param>
        public static void Config(string xmlfile)
        {
            
        }


        /// <summary>
        /// Builds the factory at once from the XML settings plus the SolraDex.Query.Data mappings,
        /// so later GetSessionFactory calls reuse it instead of building their own.
        /// </summary>
        public static void Config2(string xmlfile)
        {
            cfg.Configure(xmlfile);
            cfg = cfg.AddAssembly("SolraDex.Query.Data");
            factory = cfg.BuildSessionFactory();
            // Taking the connection string from the same settings points the raw SQL helpers at
            // the database the sessions use.
            ConnectionString = cfg.GetProperty("connection.connection_string");

        }


        /// <summary>
        /// 安装数据库，如果目标服务器上不存在指定的数据库
        /// 就创建对应的数据库结构
        /// </summary>
        /// <param name="dbFile"></param>
        public static void SetupDB(string dbFile)
        {
            // An existing file means the script was already written, so nothing is regenerated.
            // Create(true, false) echoes the DDL built from the shared cfg and writes it to dbFile
            // without running it against the database.
            if (!File.Exists(dbFile))
            {
                SchemaExport export = new SchemaExport(cfg);
                export.SetOutputFile(dbFile);
                export.Create(true, false);
            }
        }


        /// <summary>
        /// 配置文件
        /// </summary>
        /// <param name="server"></param>
        /// <param name="user"></param>
        /// <param name="pwd"></param>
        /// <param name="db"></param>
        public static void ConfigFactory(string server, string user, string pwd, string db)
        {
            // Builds a fresh local configuration for SQL Server over SqlClient, with mappings from
            // SolraDex.EVDAFEN.Data, and stores its factory in the shared field. The shared cfg
            // and ConnectionString keep their earlier values, so the raw SQL helpers still use the
            // earlier database.
            Configuration cfg = new Configuration();
            cfg = cfg.SetProperty("hibernate.show_sql", "false");
            cfg = cfg.SetProperty("hibernate.connection.provider", "NHibernate.Connection.DriverConnectionProvider");
            cfg = cfg.SetProperty("hibernate.dialect", "NHibernate.Dialect.MsSql2000Dialect");
            cfg = cfg.SetProperty("hibernate.connection.driver_class", "NHibernate.Driver.SqlClientDriver");
            // The connection string is joined from the four arguments; Persist Security Info=False
            // keeps the password out of the connection's ConnectionString once it has opened.
            cfg = cfg.SetProperty("hibernate.connection.connection_string", "Persist Security Info=False;User ID=" + user + ";password=" + pwd + ";database=" + db + ";server=" + server);
            cfg = cfg.AddAssembly("SolraDex.EVDAFEN.Data");
            factory = cfg.BuildSessionFactory();
        }

        /// <summary>
        /// 设置是否手工配置保存factory
        /// </summary>
        public static bool ManualConfig
        {
            // Setting this to true before the first GetSessionFactory call stops the lazy build;
            // once factory is non-null it changes nothing.
            get { return DataSource.manualConfig; }
            set { DataSource.manualConfig = value; }
        }
        

        /// <summary>
        /// 执行原生非查询SQL
        /// </summary>
        /// <param name="sql">sql条文</param>
        
        public static void ExecuteNonQuery(string sql)
        {
            // The code's SQL is T-SQL: it runs on SqlClient (the SQL Server stand-in), as the
            // parameterised overloads below do.
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.Text, sql);
        }

        /// <summary>
        /// 执行大容量模板SQL语句
        /// </summary>
        /// <param name="sql">sql条文</param>

        public static void TemplateExecuteNonQuery(string sql)
        {
            try
            {
                // The failing SQL is put in front of the exception text so the statement appears
                // in logs; the original exception survives only as text, not as InnerException.
                SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.Text, sql);
            }
            catch (Exception ox)
            {
                throw new ApplicationException(sql + ox);
            }
        }

        /// <summary>
        /// 使用参数执行非查询型SQL
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="type"></param>
        /// <param name="parms"></param>
        public static void ExecuteNonQueryMySql(string sql, CommandType type,MySqlParameter[] parms)
        {
            // Opens a MySQL connection with the same ConnectionString the SqlClient helpers use,
            // so that string has to suit the MySQL provider whenever this method is called.
            MySqlConnection conn = new MySqlConnection(ConnectionString);
            try
            {
                conn.Open();
                MySqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = type;
                cmd.CommandText = sql;
                cmd.CommandTimeout = 1000;
                // parms must not be null; an empty array runs the command with no parameters.
                for (int i = 0; i < parms.Length; i++)
                {
                    cmd.Parameters.Add(parms[i]);

                }
                cmd.ExecuteNonQuery();
            }
            finally
            {
                // The finally block closes the connection whether the command succeeds or throws,
                // and any exception propagates unwrapped.
                conn.Close();
            }
        }

        /// <summary>
        /// 使用参数执行非查询型SQL
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="type"></param>
        /// <param name="parms"></param>
        public static void ExecuteNonQuery(string sql, CommandType type, SqlParameter[] parms)
        {
            // Unlike the text-only overload, the command type and parameters pass through, so a
            // stored procedure can be run this way.
            SqlHelper.ExecuteNonQuery(ConnectionString, type, sql, parms);
        }
        
        /// <summary>
        /// 执行原生查询SQL
        /// </summary>
        /// <param name="sql">sql条文</param>
        /// <returns></returns>
        public static DataTable ExecuteQuery(string sql)
        {
            // Null or empty SQL returns null instead of a table, so callers must check before
            // reading Rows.
            if ((sql ?? "") == "")
            {
                return null;
            }
            DataTable dt = null;
            try
            {
                // Only the first result set is kept; further SELECTs in the batch are discarded.
                dt = SqlHelper.ExecuteDataset(ConnectionString, CommandType.Text, sql).Tables[0];
            }
            catch (Exception ox)
            {
                throw new ApplicationException(sql + ox);
            }
            return dt;
        }

        /// <summary>
        /// 隔离级别版本
        /// </summary>
        private static string[] TRANSACTION_ISOLATION_LEVEL ={
                                                      "READ UNCOMMITTED",
                                                      "READ COMMITTED",
                                                      "REPEATABLE READ",
                                                      "SNAPSHOT",
                                                      "SERIALIZABLE"};
       
        /// <summary>
        /// 四种隔离级别
        /// </summary>
        public enum e_TRANSACTION_ISOLATION_LEVEL
        {
            /// <summary>
            /// The values run 0 to 4 and index TRANSACTION_ISOLATION_LEVEL, so the enum and the
            /// array must stay in the same order.
            /// </summary>
            READ_UNCOMMITTED,
            READ_COMMITTED,
            REPEATABLE_READ,
            SNAPSHOT,
            SERIALIZABLE
        }
        /// <summary>
        /// 控制隔离级别的SQL查询
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="lev"></param>
        /// <returns></returns>
        public static DataTable ExecuteQuery_ISOLATIONLEVEL(string sql, e_TRANSACTION_ISOLATION_LEVEL lev)
        {
            if ((sql ?? "") == "")
            {
                return null;
            }
            DataTable dt = null;
            try
            {
                // Example: lev = SNAPSHOT (3) gives "SET TRANSACTION ISOLATION LEVEL SNAPSHOT
                // begin tran <sql> commit tran SET TRANSACTION ISOLATION LEVEL READ COMMITTED".
                // The last statement returns the session to READ COMMITTED, so later commands on a
                // pooled connection do not keep the chosen level.
                sql = "SET TRANSACTION ISOLATION LEVEL " + TRANSACTION_ISOLATION_LEVEL[(int)lev] +
                    "    begin tran " + sql + " commit tran" +
                    "     SET TRANSACTION ISOLATION LEVEL   READ COMMITTED ";
                dt = SqlHelper.ExecuteDataset(ConnectionString, CommandType.Text, sql).Tables[0];
            }
            catch (Exception ox)
            {
                // Because sql was reassigned above, the exception message shows the wrapped batch,
                // not the caller's text.
                throw new ApplicationException(sql + ox);
            }
            return dt;
        }
        /// <summary>
        /// 执行原生查询SQL
        /// </summary>
        /// <param name="sql">sql条文</param>
        /// <param name="ct">command执行超时人数ct</param>
        /// <returns></returns>
        public static DataTable ExecuteQuery(string sql, int ct)
        {
            // Same empty check and first-table result as the single-argument overload.
            if ((sql ?? "") == "")
            {
                return null;
            }
            DataTable dt = null;
            try
            {
                dt = SqlHelper.ExecuteDataset(ConnectionString, CommandType.Text, sql).Tables[0];
            }
            catch (Exception ox)
            {
                throw new ApplicationException(sql + ox);
            }
            return dt;
        }
        
        /// <summary>
        /// 执行可返回结果的查询sql
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public static object ExecuteScalar(string sql)
        {
            object o = null;
            try
            {
                // Unlike ExecuteQuery there is no empty-SQL check, so null or empty text goes
                // straight to SqlHelper.
                o = SqlHelper.ExecuteScalar(ConnectionString, CommandType.Text, sql);
                

            }
            catch (Exception ox)
            {
                throw new ApplicationException(sql + ox);
            }
            
            return o;
        }


        /// <summary>
        /// 使用数组型执行非查询操作，自动回滚失败的SQL事务
        /// </summary>
        /// <param name="arrSQLst"></param>
        public static void ExecuteNonQueryLst(ref ArrayList arrSQLst)
        {
            String s = "";
            // Reads DBConStr directly instead of the ConnectionString field, so a connection
            // string set by Config2 does not reach this batch.
            SqlConnection myCon = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]);
            SqlTransaction myTran = null;
            try
            {
                myCon.Open();

                myTran = myCon.BeginTransaction();
                // Each element's ToString() is one statement, run in list order inside a single
                // transaction; an empty list opens and commits an empty transaction.
                for (int i = 0; i < arrSQLst.Count; i++)
                {
                    SqlCommand myCmd = new SqlCommand(arrSQLst[i].ToString(), myCon, myTran);
                    myCmd.ExecuteNonQuery();
                }
                myTran.Commit();
            }
            catch (Exception ox)
            {
                if (myTran != null)
                {
                    // A failure rolls back every statement run so far, then the original exception
                    // is rethrown without wrapping.
                    myTran.Rollback();
                }
                throw ox;

            }
            finally
            {
                // Closing only when the state is Open covers a failed Open, where the connection
                // never reached that state.
                if (myCon.State == ConnectionState.Open)
                    myCon.Close();
            }

        }//end 

        /// <summary>
        /// 使用参数执行查询SQL，返回DataSet结果
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="type"></param>
        /// <param name="parms"></param>
        /// <returns></returns>
        public static DataSet ExecuteQueryDs(string sql, CommandType type, SqlParameter[] parms)
        {
            DataSet ds = null;
            try
            {
                // The whole DataSet is returned, so every result set of the batch or procedure is
                // available.
                ds = SqlHelper.ExecuteDataset(ConnectionString, type, sql, parms);
               
            }
            catch (Exception ox)
            {
                throw new ApplicationException(sql + ox);
            }
            return ds ;
        }

		public static void ExecuteSql(string sql, CommandType type, SqlParameter[] parms)
		{
            try
            {
                // Runs through ExecuteDataset and discards the result, so only side effects and
                // errors reach the caller.
                SqlHelper.ExecuteDataset(ConnectionString, type, sql, parms);
            }
            catch (Exception ox)
            {
                throw new ApplicationException(sql + ox);
            }
		}

        public static DataTable ExecuteQuery(string sql, CommandType type, SqlParameter[] parms)
        {
            DataTable dt = null;
            try
            {
                DataSet ds = SqlHelper.ExecuteDataset(ConnectionString, type, sql, parms);
                // When the command yields no result set, Tables[0] throws inside the try, so that
                // case also becomes an ApplicationException carrying the SQL.
                dt = ds.Tables[0];
               
            }
            catch (Exception ox)
            {
                throw new ApplicationException(sql + ox);

            }
            return dt;
        }

        /// <summary>
        /// 设置pager表格对像的分页数据
        /// </summary>
        /// <param name="form"></param>
        /// <param name="total"></param>
        /// <param name="pagesize"></param>
        /// <param name="pageno"></param>
        public static void SetPagerData(SolraDex.ezWeb.Action.ActionForm form, int total, int pagesize, int pageno)
        {
            // pageno is zero-based. Example: total = 25, pagesize = 10 gives pageCount 3. For
            // pageno 1 the context then gets currentPageno 2, prePageno 0, nextPageno 2, pageCount
            // 3, pageLast 2 and pageno 1. When total is not above pagesize, including zero rows,
            // pageCount stays 1.
            int pageCount = 1;
            if (total > pagesize) pageCount = (total % pagesize == 0 ? total / pagesize : total / pagesize + 1);
            form.Ctx.Put("currentPageno", pageno + 1);
            // prePageno and nextPageno are put only on pages that have that neighbour, so a
            // template can test whether they exist before showing the links.
            if (pageno > 0) form.Ctx.Put("prePageno", pageno - 1);
            if (pageno < pageCount - 1) form.Ctx.Put("nextPageno", pageno + 1);
            form.Ctx.Put("pageCount", pageCount);
            form.Ctx.Put("pageLast", pageCount - 1);
            form.Ctx.Put("pageno", pageno); 

        }

       

    }
}
