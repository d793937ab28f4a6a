/*
 * Provides central data access for the XTDZ data layer: a lazily built NHibernate session factory
 * shared by the DAO classes, plus static helpers that run raw SQL against the connection string in
 * the DBConStr app setting. Query helpers return the first result table and non-query helpers
 * return affected row counts. Most helpers wrap failures in an ApplicationException whose message
 * begins with the SQL text. The class also runs HQL queries, saves objects, puts paging values
 * into a page context and builds or-joined where clauses from comma lists.
 */
using System;
using System.Collections;
using NHibernate;
using NHibernate.Cfg;
using System.Data.SqlClient;
using SolraDex.ezWeb.Action;
using System.Data.OleDb;
using System.Data;
using NVelocity.Context;
using System.Configuration;
using SolraDex.XTDZ.Data;
using SolraDex.BAP.Util;

namespace SolraDex.XTDZ
{
    public class DataSource
    {

        public DataSource()
        {
        }

        /// <summary>
        /// Built once and shared by all callers for the life of the process.
        /// </summary>
        private static ISessionFactory factory;
        /// <summary>
        /// When true, GetSessionFactory stops building the factory and returns whatever is already
        /// set, which is null if none was built.
        /// </summary>
        private static bool manualConfig = false;
        private static NHibernate.Cfg.Configuration cfg = new NHibernate.Cfg.Configuration();



        /// <summary>
        /// Uses a double-checked lock on cfg. The outer test skips locking once the factory is
        /// built, and the inner test stops two threads that both saw null from building it twice.
        /// Mappings are added from the SolraDex.XTDZ.Data assembly unless cfg.Properties already
        /// holds a key by that name.
        /// </summary>
        public static ISessionFactory GetSessionFactory()
        {
            if (factory == null && !manualConfig)
                lock (cfg)
                {
                    if (factory == null && !manualConfig)
                    {
                        if (!cfg.Properties.ContainsKey("SolraDex.XTDZ.Data"))
                        {
                            cfg.AddAssembly("SolraDex.XTDZ.Data");
                        }

                        factory = cfg.BuildSessionFactory();
                    }
                }
            return factory;
        }

        /// <summary>
        /// Only takes effect if set before the first GetSessionFactory call, because an already
        /// built factory is returned regardless.
        /// </summary>
        public static bool ManualConfig
        {
            get
            {
                return manualConfig;
            }
            set
            {
                manualConfig = value;
            }
        }
        /// <summary>
        /// 执行sql语句
        /// </summary>
        public static int ExecuteNonQuery(String sql)
        {
            // Opens a new connection per call, which the using block disposes. CommandTimeout is
            // in seconds, so a statement may run up to 1000 seconds. Returns the affected row
            // count.
            using (SqlConnection conn = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["DBConStr"]))
            {
                conn.Open();
                SqlCommand command = conn.CreateCommand();
                command.CommandText = sql;
                command.CommandTimeout = 1000;
                int i = command.ExecuteNonQuery();
                conn.Close();
                return i;
            }
        }

        /// <summary>
        /// 执行sql查询，返回DataTable
        /// </summary>
        public static DataTable ExecuteQuery(string sql)
        {
            // Null or empty SQL returns null without touching the database.
            if ((sql == null) || (sql == ""))
            {
                return null;
            }
            DataTable dt = null;
            string conStr = System.Configuration.ConfigurationManager.AppSettings["DBConStr"];
            try
            {
                using (SqlConnection conn = new SqlConnection(conStr))
                {
                    conn.Open();
                    SqlCommand command = conn.CreateCommand();
                    command.CommandText = sql;
                    command.CommandTimeout = 1000;
                    SqlDataAdapter adapter = new SqlDataAdapter(command);
                    DataSet ds = new DataSet();
                    adapter.Fill(ds);
                    // Only the first result set is kept. SQL that returns no result set makes
                    // Tables[0] throw, and that surfaces as the wrapping ApplicationException.
                    dt = ds.Tables[0];
                    conn.Close();
                }


            }
            catch (Exception ex)
            {
                throw new ApplicationException(sql + ex.ToString());
            }
            return dt;
        }
        /// <summary>
        /// Same as the single-argument overload, but uses the caller's connection string.
        /// </summary>
        public static DataTable ExecuteQuery(string sql, string strConn)
        {
            if ((sql == null) || (sql == ""))
            {
                return null;
            }
            DataTable dt = null;
            string conStr = strConn;
            try
            {
                using (SqlConnection conn = new SqlConnection(conStr))
                {
                    conn.Open();
                    SqlCommand command = conn.CreateCommand();
                    command.CommandText = sql;
                    command.CommandTimeout = 1000;
                    SqlDataAdapter adapter = new SqlDataAdapter(command);
                    DataSet ds = new DataSet();
                    adapter.Fill(ds);
                    dt = ds.Tables[0];
                    conn.Close();
                }


            }
            catch (Exception ex)
            {
                throw new ApplicationException(sql + ex.ToString());
            }
            return dt;
        }
        //带事务的增加删除方法
        public static int ExecuteQuery(string sql, bool t)
        {
            // Passing false skips execution and returns -1; true runs the statement in its own
            // transaction.
            if (t == false)
                return -1;
            SqlConnection conn = DataSource.getConnection();
            SqlTransaction Trans = conn.BeginTransaction();
            SqlCommand cmd = null;

            int i = 0;
            try
            {
                cmd = conn.CreateCommand();
                cmd.CommandTimeout = 1000;
                cmd.CommandText = sql;
                cmd.Transaction = Trans;
                i = cmd.ExecuteNonQuery();
                Trans.Commit();
                return i;
            }
            catch (Exception ex)
            {
                i = 0;
                // Rollback undoes the statement before the error is rethrown with the SQL
                // prepended; the finally block closes the connection on both paths.
                Trans.Rollback();
                throw new ApplicationException(sql + ex.ToString());

            }
            finally
            {
                conn.Close();
            }
        }
        public static object ExecuteScalar(String sql)
        {
            object obj = null;
            try
            {
                // Errors are wrapped the same way as in ExecuteQuery.
                obj = SqlHelper.ExecuteScalar(System.Configuration.ConfigurationManager.AppSettings["DBConStr"], CommandType.Text, sql);                
            }
            catch (Exception ex)
            {
                throw new ApplicationException(sql + ex.ToString());
            }
            return obj;
        }
        /// <summary>
        /// pageno is zero-based. With total 25 and pagesize 10, 25 % 10 is 5, so pageCount is 2 + 1
        /// = 3. For pageno 1 the context then gets currentPageno 2, prePageno 0, nextPageno 2,
        /// pageCount 3, pageLast 2 and pageno 1. A total not above pagesize gives one page, and
        /// prePageno or nextPageno stays unset on the first or last page.
        /// </summary>
        public static void SetPagerData(ActionForm form, int total, int pagesize, int pageno)
        {
            int pageCount = 1;

            if (total > pagesize)
            {
                pageCount = total % pagesize == 0 ? total / pagesize : total / pagesize + 1;
            }
            form.Ctx.Put("currentPageno", pageno + 1);
            if (pageno > 0)
                form.Ctx.Put("prePageno", pageno - 1);
            if (pageno < pageCount - 1)
                form.Ctx.Put("nextPageno", pageno + 1);

            form.Ctx.Put("pageCount", pageCount);
            form.Ctx.Put("pageLast", pageCount - 1);
            form.Ctx.Put("pageno", pageno);
        }


        /// <summary>
        /// Returns an already opened connection; the caller owns it and must close it.
        /// </summary>
        public static SqlConnection getConnection()
        {
            string conStr = System.Configuration.ConfigurationManager.AppSettings["DBConStr"];
            SqlConnection conn = new SqlConnection(conStr);
            conn.Open();
            return conn;
        }

        /// <summary>
        /// 执行含参数的sql语句
        /// </summary>
        public static int ExecuteNonQuery(String sql, SqlCommand cmd)
        {
            // Uses the caller's command as is, including its connection and any transaction, and
            // neither opens nor closes anything.
            cmd.CommandText = sql;
            cmd.CommandTimeout = 1000;
            int i = cmd.ExecuteNonQuery();
            return i;
        }

        /// <summary>
        /// 以事务形式执行ArryList中的执行语句--SQL SERVER
        /// </summary>
        public static void ExecuteNonQueryLst(ref ArrayList arrSQLst)
        {
            // Runs every entry in list order in one transaction, so either all statements commit
            // or a failure rolls back those already run. Each entry is turned into SQL with
            // ToString.
            string conStr = ConfigurationManager.AppSettings["DBConStr"];
            SqlConnection cnn = new SqlConnection(conStr);
            SqlTransaction trans = null;     
            try
            {
                cnn.Open();
                trans = cnn.BeginTransaction();
                for (int i = 0; i < arrSQLst.Count; i++)
                {
                    SqlCommand cmd = new SqlCommand(arrSQLst[i].ToString(), cnn, trans);
                    cmd.ExecuteNonQuery();           
                }
                trans.Commit();
            }
            catch (Exception ex)
            {
                if (trans != null)
                {
                    trans.Rollback();
                }
                throw ex;
            }
            finally
            {
                if (cnn.State == ConnectionState.Open) cnn.Close();
            }
        }

        /// <summary>
        /// 执行sql查询，返回DataTable
        /// </summary>
        public static DataTable ExecuteQuery(string sql, SqlConnection conn)
        {
            DataTable dt = null;
            if ((sql == null) || (sql == ""))
            {
                return null;
            }
            try
            {
                // Opens the supplied connection itself, so the connection must be passed in
                // closed; it is closed again after a successful fill.
                conn.Open();
                SqlCommand command = conn.CreateCommand();
                command.CommandText = sql;
                command.CommandTimeout = 1000;
                SqlDataAdapter adapter = new SqlDataAdapter(command);
                DataSet ds = new DataSet();
                adapter.Fill(ds);
                dt = ds.Tables[0];
                conn.Close();
            }
            catch (Exception ex)
            {
                throw new ApplicationException(sql + ex.ToString());
            }
            return dt;
        }

        public static IList ExecuteHQuery(Type t)
        {
            // Builds "from " plus the type's full name; for example, a class X in namespace N
            // gives "from N.X".
            string hql = "from {0}";
            hql = string.Format(hql, t.FullName);
            return ExecuteHQuery(hql);
        }

        public static IList ExecuteHQuery(string hql)
        {
            ISessionFactory factory = GetSessionFactory();
            ISession session = factory.OpenSession();
            IList list = session.Find(hql);
            session.Close();
            return list;
        }

        public void Save(object o)
        {
            ISessionFactory factory = GetSessionFactory();
            ISession session = factory.OpenSession();
            try
            {
                session = factory.OpenSession();
                ITransaction t = session.BeginTransaction();
                
                session.Save(o);
                // Commits inside a transaction; the finally block closes the session whether or
                // not the save succeeded.
                t.Commit();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                session.Close();
            }
        }
        /// <summary>
        /// 将以逗号隔开的字符串封装为SQL 如('al1','al2')
        /// </summary>
        /// <param name="strComma">001,002</param>
        /// <param name="columnName">obj_id</param>
        public static string splitByComma(string strComma, string columnName)
        {
            // A value without a comma gives a bare clause such as obj_id='001', with no
            // parentheses. Single quotes in values are doubled in both branches.
            string strwhere = columnName + "='" + (strComma == null ? null : strComma.Replace("'", "''")) + "'";
            if(strComma.Contains(","))
            {
                strwhere = "";
                string[] arrwhere = strComma.Split(',');
                foreach (string s in arrwhere)
                {
                    strwhere = strwhere + columnName + "='" + s.Replace("'", "''") + "' or "; 
                }
                // The chain ends in " or ". Dropping three characters removes "or " but keeps the
                // space, so "001,002" with obj_id gives (obj_id='001' or obj_id='002' ).
                strwhere = "(" + strwhere.Substring(0, strwhere.Length - 3) + ")";
            }
            return strwhere;
        }
        

    }
}
