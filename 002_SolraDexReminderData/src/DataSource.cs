/*
 * Gives the reminder data layer its database access through static helpers. It offers an
 * NHibernate session factory, built either from the assembly's mappings or from explicit server
 * credentials. It also offers ADO.NET helpers that run raw SQL text against the DBConStr app
 * setting. ManualConfig is shared state: it stops GetSessionFactory from building the default
 * factory, and it switches ExecuteNonQueryLst to ManualConnStr. The remaining helpers put paging
 * values into a view context and build SQL fragments whose values go through EscapeSql.
 */
using System;
using System.Data;
using System.Collections;
using System.Data.SqlClient;
using System.Configuration;

using System.Web;
using SolraDex.BAP.Util;

using NHibernate;
using NHibernate.Cfg;
using Configuration = NHibernate.Cfg.Configuration;
using NHibernate.Type;
using SolraDex.ezWeb.Action;
using NVelocity.Context;

namespace SolraDex.Reminder.Data
{
	public class DataSource
	{
        /// <summary>
        /// 手工配置的BAP会话工厂，一般不用.
        /// </summary>
        private static ISessionFactory factory;
        /// <summary>
        /// When true, GetSessionFactory leaves the factory as ConfigFactory set it (null if never
        /// called), and ExecuteNonQueryLst connects with ManualConnStr instead of DBConStr.
        /// </summary>
        private static bool manualConfig = false;
        /// <summary>
        /// Read only by ExecuteNonQueryLst, and only while ManualConfig is true; ConfigFactory does
        /// not fill it in.
        /// </summary>
        public static string ManualConnStr = "";

        /// <summary>
        /// 手工定义配置文件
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
        /// 缺省按程序集映射配置取得会话工厂，手工配置模式下则保持原值
        /// </summary>
        /// <returns></returns>
        public static ISessionFactory GetSessionFactory()
        {            
            // Built lazily on the first call and cached in the static field; once ConfigFactory
            // has stored a factory, that one is returned whatever ManualConfig says.
            if (factory == null && !manualConfig)
            {
                Configuration configuration = new Configuration();
                configuration.AddAssembly("SolraDex.Reminder.Data");
                factory = configuration.BuildSessionFactory();
            }
            return factory;
        }

        /// <summary>
        /// 手工配置会话工厂
        /// </summary>
        /// <param name="server"></param>
        /// <param name="user"></param>
        /// <param name="pwd"></param>
        /// <param name="db"></param>
        public static void ConfigFactory(string server, string user, string pwd, string db)
        {
            // Every call builds a new factory and replaces the cached one, using the SQL Server
            // 2000 dialect and a SqlClient connection string made from the four arguments, with
            // the same assembly mappings as the default path.
            Configuration configuration = new Configuration()
                     .SetProperty("hibernate.show_sql", "false").SetProperty(
                     "hibernate.connection.provider",
                     "NHibernate.Connection.DriverConnectionProvider").SetProperty(
                     "hibernate.dialect", "NHibernate.Dialect.MsSql2000Dialect")
                     .SetProperty(
                     "hibernate.connection.driver_class",
                     "NHibernate.Driver.SqlClientDriver").SetProperty(
                     "hibernate.connection.connection_string",
                     string.Format(
                     "Persist Security Info=False;User ID={0};password={1};database={2};server={3}"
                     , user, pwd, db, server)).AddAssembly(
                     "SolraDex.Reminder.Data");
            factory = configuration.BuildSessionFactory();
        }

		/// <summary>
		/// 执行SQL Command操作
		/// </summary>
		/// <param name="cmSQL"></param>
		/// <returns></returns>
		public static bool ExecuteSQLCommand(string cmSQL)
		{
			// Runs the text as one command inside its own transaction: on success it commits and
			// returns true, on any exception it rolls back and returns false, so the caller gets
			// no error detail.
			using(SqlConnection connection = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]))
			{
				connection.Open();
				SqlCommand cmd = connection.CreateCommand();
				SqlTransaction tran = connection.BeginTransaction();
				cmd.Transaction = tran;
				cmd.Connection = connection;
                try
                {
                    cmd.CommandText = cmSQL;
                    cmd.ExecuteNonQuery();
                    tran.Commit();
                    connection.Close();
                    return true;
                }
                catch
                {
                    tran.Rollback();
                    connection.Close();
                    return false;
                }
			}
		}

		/// <summary>
		/// 数据库连接方法
		/// </summary>
		/// <param name="sql">需要执行的SQL语句</param>
		/// <returns>执行的结果</returns>
		public static void ExecuteNonQuery(string sql)
		{					
			// The using block closes the connection even if the command throws.
			using(SqlConnection connection = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]))
			{
			connection.Open();
			SqlCommand cmd = connection.CreateCommand();
			cmd.CommandText = sql;
			cmd.ExecuteNonQuery();
			connection.Close();
			}
		}

		/// <summary>
		/// 数据库连接方法
		/// </summary>
		/// <param name="sql">需要执行的SQL语句</param>
		/// <returns>执行的结果</returns>
		public static DataTable ExecuteQuery(string sql)
		{
			DataTable dt = null;
            try
            {
                // Only the first result set is returned; any failure is rethrown as an
                // ApplicationException whose message is the SQL text followed by the original
                // exception text.
                dt = SqlHelper.ExecuteDataset(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"],CommandType.Text, sql).Tables[0];						
            }
            catch(Exception e)
            {
                throw new ApplicationException(sql + e);
            }
            return dt;
		}

        /// <summary>
        /// 数据库连接方法
        /// </summary>
        /// <param name="sql">需要执行的SQL语句</param>
        /// <returns>执行的结果</returns>
        public static bool UpdateDataTable(DataTable dt)
        {
            // Selecting zero rows fetches only the schema of the table named by dt.TableName,
            // which SqlCommandBuilder uses to generate insert, update and delete commands.
            string strSQL = "select top 0 * from " + dt.TableName;

            using (SqlDataAdapter comm = new SqlDataAdapter(strSQL, System.Configuration.ConfigurationSettings.AppSettings["DBConstr"]))
            {
                SqlCommandBuilder bal = new SqlCommandBuilder(comm);
                try
                {
                    // dt must belong to a DataSet; AcceptChanges then clears pending changes on
                    // every table of that DataSet, not just this one. Failures come back as
                    // ApplicationException, otherwise true is returned.
                    comm.Update(dt.DataSet, dt.TableName);
                    dt.DataSet.AcceptChanges();
                }
                catch(Exception e)
                {
                    throw new ApplicationException(e + "");
                }

            }
            return true;

        }

		/// <summary>
		/// 执行SQL查询
		/// </summary>
		/// <param name="sql">SQL查询语句</param>
		/// <returns>查询到的记录数</returns>
		public static object ExecuteScalar(string sql)
		{
			object counts = null;
			try
			{
				// Returns the first column of the first row, or null when the query yields no
				// rows; errors, including a missing DBConStr setting, are wrapped with the SQL
				// text.
				counts = SqlHelper.ExecuteScalar(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"].ToString(), CommandType.Text, sql);
			}
            catch (Exception e)
            {
                throw new ApplicationException(sql + e);
            }
            return counts ;
		}

        /// <summary>
        /// 设置翻页
        /// </summary>
        /// <param name="form"></param>
        /// <param name="total"></param>
        /// <param name="pagesize"></param>
        /// <param name="pageno"></param>
        public static void SetPagerData(ActionForm form, int total, int pagesize, int pageno)
        {

            // Page numbers are zero-based. Example: total 25, pagesize 10 gives 25 % 10 = 5, so
            // pageCount = 2 + 1 = 3; with pageno 1 the context gets currentPageno 2, prePageno 0,
            // nextPageno 2, pageLast 2. A total of at most pagesize, including zero, gives one
            // page.
            int pageCount = 1;
            if (total > pagesize)
                pageCount = total % pagesize == 0 ? total / pagesize : total / pagesize + 1;

            form.Ctx.Put("currentPageno", pageno + 1);
            // prePageno is left out on the first page and nextPageno on the last.
            if (pageno > 0)
                form.Ctx.Put("prePageno", pageno - 1);
            if (pageno < pageCount - 1)
                form.Ctx.Put("nextPageno", pageno + 1);
            form.Ctx.Put("pageCount", pageCount);
            form.Ctx.Put("pageLast", pageCount - 1);
            form.Ctx.Put("pageno", pageno);
        }

        /// <summary>
        /// 逗号匹配函数
        /// </summary>
        /// <param name="strComma"></param>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public static string splitByComma(string strComma, string columnName)
        {
            // Builds an equality test for one value or an OR group for a comma list. Example:
            // "a,b" with column "c" gives "c='a' or c='b' or "; cutting the last three characters
            // drops "or " and yields "(c='a' or c='b' )". A null value throws at Contains.
            string retVal = columnName + "='" + EscapeSql(strComma) + "'";
            if (strComma.Contains(","))
            {
                retVal = "";
                string[] arrStrComma = strComma.Split(',');
                foreach (string str in arrStrComma)
                {
                    retVal += columnName + "='" + EscapeSql(str) + "' or ";
                }
                retVal = "(" + retVal.Substring(0, retVal.Length - 3) + ")";
            }

            return retVal;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        internal static string EscapeSql(string value)
        {
            // Doubles each single quote so the value fits inside a quoted SQL literal, e.g. a'b
            // becomes a''b; null stays null.
            return value == null ? null : value.Replace("'", "''");
        }

        #region 两码系统的DataSource函数
        /// <summary>
        /// 数据库连接方法(统一事务处理)
        /// </summary>
        /// <param name="sql">需要执行的SQL语句</param>
        /// <returns>执行的结果</returns>
        public static void ExecuteNonQueryLst(ref System.Collections.ArrayList arrSQLst)
        {
            String strSQL = "";
            // Runs every statement in list order on one connection and one transaction, using each
            // element's ToString as command text; commit happens only after all succeed.
            SqlConnection connection =
                new SqlConnection(
                manualConfig?ManualConnStr: System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]);            
            SqlTransaction tran = null;
            try
            {
                connection.Open(); 
                tran = connection.BeginTransaction();                
                for (int i = 0; i < arrSQLst.Count; i++)
                {
                    SqlCommand cmd = new SqlCommand(arrSQLst[i].ToString(), connection, tran);
                    cmd.ExecuteNonQuery();
                }
                tran.Commit();
            }
            catch (Exception e)
            {
                //做事务出现异常时回滚
                if (tran != null)
                {
                    // tran is null when Open or BeginTransaction failed, so there is nothing to
                    // roll back; the exception is rethrown either way and finally closes the
                    // connection.
                    tran.Rollback();
                }
                throw e;
            }
            finally
            {
                //当Connection是打开状态时，关闭
                if (connection.State == ConnectionState.Open) connection.Close();                
            }
        }
        #endregion 

        /// <summary>
        /// 取得一个表的字段名转化为一列表
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public DataTable GetTableColumnNames(DataTable dt)
        {
            // Returns a one-column table named Name with one row per column of dt, in column
            // order; only dt's schema is read.
            DataTable dtReturn = new DataTable();
            DataColumn dt0 = new DataColumn("Name");
            dt0.DataType = typeof(System.String);
            dtReturn.Columns.Add(dt0);
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                DataRow dr = dtReturn.NewRow();
                dr["Name"] = dt.Columns[i].ColumnName;
                dtReturn.Rows.Add(dr);
            }
            return dtReturn;
        }

        /// <summary>
        /// 验证是否需要进入统一身份认证界面，如果是则进入
        /// </summary>
        public bool IsHaveSSO_Config()
        {
            bool Retval = false;
            // True only when SSO_Authentification is exactly the lowercase text true; a missing
            // setting counts as empty and gives false.
            if ((System.Configuration.ConfigurationSettings.AppSettings["SSO_Authentification"] ?? "") == "true")
            {
                Retval = true;
            }
            return Retval;
        }

    }

}
