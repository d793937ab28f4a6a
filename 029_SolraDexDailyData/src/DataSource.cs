/*
 * Static helpers for SQL Server access used by the data classes. Most methods open a connection
 * from the DBConStr app setting, run one command or query and release it, while a shared
 * NHibernate session factory is kept in static fields. Query helpers return DataTables and rewrap
 * any failure as an ApplicationException whose message begins with the SQL text. Two further
 * helpers put paging values into an ActionForm's context and turn a comma list into an OR
 * condition.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using SolraDex.BAP.Util;
using System.Configuration;
using SolraDex.ezWeb.Action;

using NHibernate.Cfg;
using Configuration = NHibernate.Cfg.Configuration;
using NHibernate;
using System.Collections;

namespace SolraDex.Daily.Data
{
    /// <summary>
    /// 封装底层数据库访问操作
    /// </summary>
    public class DataSource
    {
        /// <summary>
        /// Shared by every caller; it is set either lazily by GetSessionFactory or explicitly by
        /// ConfigFactory.
        /// </summary>
        private static ISessionFactory factory;
        
        private static bool manualConfig = false;
        public DataSource()
        {
        }

        public static ISessionFactory GetSessionFactory()
        {
            // With ManualConfig true the lazy build is skipped, so this returns null until
            // ConfigFactory has run. Otherwise the factory is built once from the assembly's
            // mappings and reused.
            if (factory == null && !manualConfig)
            {
                Configuration cfg = new Configuration();
                cfg.AddAssembly("SolraDex.Dyzhcx.Data");
                factory = cfg.BuildSessionFactory();
            }
            return factory;            
        }

        /// <summary>
        /// Replaces the shared factory on every call, whatever ManualConfig holds, with one built
        /// from explicit SQL Server settings and the same mapping assembly.
        /// </summary>
        public static void ConfigFactory(string server, string user, string pwd, string db)
        {
            Configuration cfg = new Configuration();
            cfg = cfg.SetProperty("hibernate.show_sql", "false");
            cfg = cfg.SetProperty("hibernate.connection.provider", "NHibernate.Connection.DriverConnectionProvider");
            cfg = cfg.SetProperty("hibernate.dialect", "NHibernate.Dialect.MsSql2000Dialect");
            cfg = cfg.SetProperty("hibernate.connection.driver_class", "NHibernate.Driver.SqlClientDriver");
            cfg = cfg.SetProperty("hibernate.connection.connection_string"
                , string.Format("Persist Security Info=False;User ID={0};password={1};database={2};server={3}"
                , user, pwd, db, server));
            cfg = cfg.AddAssembly("SolraDex.Dyzhcx.Data");
            factory = cfg.BuildSessionFactory();
        }

        public static bool ManualConfig
        {
            get { return DataSource.manualConfig; }
            set { DataSource.manualConfig = value; }
        }


        /// <summary>
        /// Returns a connection that is already open; the caller owns it and must close it, as
        /// ExecProcedure does in its finally block.
        /// </summary>
        public static SqlConnection Connection()
        {
            SqlConnection conn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);

            conn.Open();
            return conn;

        }


    
        /// <summary>
        /// 根据传入的SQL，执行相应的插入更新或删除的更新类操作
        /// </summary>
        /// <param name="sql">SQL语句</param> 
        public static void ExecuteNonQuery(string sql)
        {
            using (SqlConnection conn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]))
            {
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
                conn.Close();
            }
        }



        /// <summary>
        /// Reuses the caller's command, so the statement runs on that command's connection and any
        /// transaction it carries; the command's previous text is overwritten.
        /// </summary>
        public static void ExecuteNonQuery(string sql, SqlCommand cmd)
        {
            cmd.CommandText = sql;
            cmd.ExecuteNonQuery();
        }


        public static void ExecProcedure(string paraName, string para, string ProcedureName)
        {
            SqlConnection conn = DataSource.Connection();

            try
            {
                SqlCommand sqlCmd = new SqlCommand(ProcedureName, conn);
                sqlCmd.CommandType = CommandType.StoredProcedure;
                SqlParameter param = sqlCmd.Parameters.Add(paraName, SqlDbType.UniqueIdentifier, 32);
                // para must be a GUID string; a FormatException here still reaches the finally
                // block, so the connection is closed.
                param.Value = new Guid(para);
                sqlCmd.ExecuteNonQuery();
            }
            finally
            {
                conn.Close();
            }
        }


        /// <summary>
        /// 执行多条SQL语句，实现数据库事务。
        /// </summary>
        /// <param name="arrSQLst">SQL语句列表</param>
        public static void ExecuteNonQueryLst(ref ArrayList arrSQLst)
        {
            // All statements run in one transaction: either every one commits, or on the first
            // failure all are rolled back and the exception is rethrown. Each list item becomes
            // SQL through ToString.
            SqlConnection conn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);

            SqlTransaction trans = null;
            try
            {
                conn.Open();
                trans = conn.BeginTransaction();
                for (int n = 0; n < arrSQLst.Count; n++)
                {
                    SqlCommand cmd = new SqlCommand(arrSQLst[n].ToString(), conn, trans);
                    cmd.ExecuteNonQuery();

                }
                trans.Commit();
            }

            catch (Exception ex)
            {
                // trans stays null when Open or BeginTransaction failed, so in that case there is
                // nothing to roll back.
                if (trans != null)
                {
                    trans.Rollback();
                }
                throw ex;
            }
            finally
            {
                if (conn.State == ConnectionState.Open) conn.Close();
            }
        }


        /// <summary>
        /// 根据传入的SQL，执行相应的查询类操作
        /// </summary>
        /// <param name="sql">SQL语句</param> 
        public static DataTable ExecuteQuery(string sql)
        {
            DataTable dt = null;
            try
            {
                // Only the first result table is returned; any further result sets from the SQL
                // are dropped.
                dt = SqlHelper.ExecuteDataset(ConfigurationSettings.AppSettings["DBConStr"], CommandType.Text, sql).Tables[0];
            }
            catch (Exception e)
            {
                throw new ApplicationException(sql + e);
            }
            return dt;

        }

        /// <summary>
        /// 根据传入的带参数SQL，执行相应的查询类操作
        /// </summary>
        /// <param name="sql">SQL语句</param> 
        /// <param name="parameters">SQL参数</param>
        public static DataTable ExecuteQuery(string sql, params SqlParameter[] parameters)
        {
            // Starts as an empty table, so a query with no rows returns zero rows rather than
            // null; Fill opens and closes the closed connection itself.
            DataTable dt = new DataTable();
            try
            {
                using (SqlConnection conn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]))
                using (SqlCommand cmd = new SqlCommand(sql, conn))
                {
                    if (parameters != null)
                    {
                        cmd.Parameters.AddRange(parameters);
                    }
                    using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                    {
                        da.Fill(dt);
                    }
                }
            }
            catch (Exception e)
            {
                throw new ApplicationException(sql + e);
            }
            return dt;
        }

        /// <summary>
        /// 根据传入的SQL，执行相应的查询类操作,主要是为触发器方法使用
        /// </summary>
        /// <param name="sql">SQL语句</param> 
        /// <param name="conn">数据库连接</param>
        public static DataTable ExecuteQuery(string sql, SqlConnection conn)
        {
            DataTable dt = null;
            try
            {
                // Builds no connection of its own: the query runs on the connection passed in.
                dt = SqlHelper.ExecuteDataset(conn, CommandType.Text, sql).Tables[0];
            }
            catch (Exception e)
            {
                throw new ApplicationException(sql + e);
            }
            return dt;

        }



        public static object ExecuteScalar(string sql)
        {
            object o = null;
            try
            {
                o = SqlHelper.ExecuteScalar(ConfigurationSettings.AppSettings["DBConStr"], CommandType.Text, sql);
            }
            catch (Exception e)
            {
                throw new ApplicationException(sql + e);
            }
            return o;
        }


        /// <param name="form">需要设置分页数据的ActionForm</param>
        /// <param name="total">总记录数</param>
        /// <param name="pagesize">每页大小</param>
        /// <param name="pageno">页码编号，从0开始</param>
        public static void SetPagerData(ActionForm form, int total, int pagesize, int pageno)
        {
            // Example: total 25 and pagesize 10 give 25 % 10 = 5, so pageCount = 2 + 1 = 3. For
            // pageno 0 the context gets currentPageno 1, nextPageno 1 and pageLast 2, with no
            // prePageno. Any total up to pagesize, including 0, gives one page.
            int pageCount = 1;
            if (total > pagesize)
                pageCount = total % pagesize == 0 ? total / pagesize : total / pagesize + 1;

            // Every stored page number except currentPageno stays zero-based; prePageno and
            // nextPageno are only put when such a page exists.
            form.Ctx.Put("currentPageno", pageno + 1);
            if (pageno > 0)
                form.Ctx.Put("prePageno", pageno - 1);
            if (pageno < pageCount - 1)
                form.Ctx.Put("nextPageno", pageno + 1);
            form.Ctx.Put("pageCount", pageCount);
            form.Ctx.Put("pageLast", pageCount - 1);
            form.Ctx.Put("pageno", pageno);
        }


        private static string EscapeSqlValue(string value)
        {
            // Doubling single quotes keeps the value inside the quoted SQL literal that
            // splitByComma builds.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 将用逗号分割的参数（15,16,17）串格式化为(a='15' or a='16' or a='17')的查询条件字符串
        /// </summary>
        /// <param name="strComma">用逗号分割的参数</param>
        /// <param name="columnName">查询条件字段名</param>
        public static string splitByComma(string strComma, string columnName)
        {
            // A value without commas gives a bare condition, e.g. a='15', with no parentheses.
            string ret = columnName + "='" + EscapeSqlValue(strComma) + "'";
            if (strComma.Contains(","))
            {
                ret = "";
                string[] statCodes = strComma.Split(',');

                foreach (string s in statCodes)
                {
                    ret = ret + columnName + "='" + EscapeSqlValue(s) + "' or ";
                }
                // For 15,16 and column a, the loop yields a='15' or a='16' or ; removing the last
                // three characters drops the final or, giving (a='15' or a='16' ) with a trailing
                // space inside.
                ret = "(" + ret.Substring(0, ret.Length - 3) + ")";

            }
            return ret;
        }
    }
}
