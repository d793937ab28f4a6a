/*
 * Gives the user-data layer database access: a static NHibernate session factory and helpers that
 * run raw SQL text against SQL Server. Helpers connect with the DBConStr app setting unless
 * ManualConfig is true, then with ManualConnStr; ExecuteScalar instead uses ManualConnStr whenever
 * it is non-empty. A manual setup calls ConfigFactory and sets ManualConfig before the first
 * query; otherwise GetSessionFactory lazily builds the default factory once. ExecuteNonQuery,
 * ExecuteQuery and ExecuteScalar log failures with their SQL and rethrow inside
 * ApplicationException.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using System.Text;
using SolraDex.BAP.Util;
using log4net;
using NHibernate;
using NHibernate.Cfg;

namespace SolraDex.User
{
    public class DataSource
    {
        /// <summary>
        /// Shared default configuration that also serves as the lock object in GetSessionFactory,
        /// so it must stay the same instance for the lock to exclude concurrent builds.
        /// </summary>
        private static Configuration cfg = new Configuration();
        private static ISessionFactory factory = null;
        /// <summary>
        /// When true, GetSessionFactory never builds the default factory and returns whatever
        /// ConfigFactory left, null if it was never called.
        /// </summary>
        private static bool manualConfig = false;
        private static ILog logger = LogManager.GetLogger(typeof(DataSource));
        
        public static string ManualConnStr = "";

        public static bool ManualConfig
        {
            get { return manualConfig; }
            set { manualConfig = value; }
        }

        public static ISessionFactory GetSessionFactory()
        {
            // The outer check avoids taking the lock once a factory exists; the inner one stops a
            // second thread that also saw null from building another factory.
            if (factory == null && manualConfig == false)
            {
                lock (cfg)
                {
                    if (factory == null && manualConfig == false)
                    {
                        if (!cfg.Properties.ContainsKey("SolraDex.User.Data"))
                        {
                            cfg.AddAssembly("SolraDex.User.Data");
                        }
                        factory = cfg.BuildSessionFactory();
                    }
                }
            }
            return factory;
        }

        /// <summary>
        /// Starts from a new Configuration, so none of the default cfg settings carry over; the SQL
        /// Server 2000 dialect and SqlClient driver are fixed here.
        /// </summary>
        public static void ConfigFactory(string server, string user, string pwd, string db)
        {
            Configuration newCfg = new Configuration();
            newCfg = newCfg.SetProperty("hibernate.show_sql", "false");
            newCfg = newCfg.SetProperty("hibernate.connection.provider", "NHibernate.Connection.DriverConnectionProvider");
            newCfg = newCfg.SetProperty("hibernate.dialect", "NHibernate.Dialect.MsSql2000Dialect");
            newCfg = newCfg.SetProperty("hibernate.connection.driver_class", "NHibernate.Driver.SqlClientDriver");
            // Example: server "db1", user "u", pwd "p", db "users" gives "Persist Security
            // Info=False;User ID=u;password=p;database=users;server=db1".
            ManualConnStr = string.Format("Persist Security Info=False;User ID={0};password={1};database={2};server={3}", user, pwd, db, server);
            newCfg = newCfg.SetProperty("hibernate.connection.connection_string", ManualConnStr);
            newCfg = newCfg.AddAssembly("SolraDex.User.Data");
            // From here GetSessionFactory returns this factory, since its null check now fails,
            // whatever ManualConfig says.
            factory = newCfg.BuildSessionFactory();
        }
      
        public static void ExecuteNonQuery(string sql)
        {
            SqlConnection cnn = new SqlConnection(manualConfig ? ManualConnStr : System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]);
            // Open sits outside the try, so a connection failure propagates without being logged
            // or wrapped.
            cnn.Open();
            try
            {
                SqlCommand cmd = cnn.CreateCommand();
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                logger.Error(sql, ex);
                throw new ApplicationException(sql, ex);
            }
            finally
            {
                cnn.Close();
            }
        }

        /// <summary>
        /// Runs each element's ToString() as one statement in list order inside one transaction;
        /// the first failure rolls back every earlier statement and rethrows the original
        /// exception. An empty list commits an empty transaction.
        /// </summary>
        public static void ExecuteNonQueryLst(ref ArrayList arrSQLst)
        {
            //连接SQLSERVER    
            string tmp = "";
            SqlConnection myConnection = new SqlConnection(manualConfig ? ManualConnStr : System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]);
            // Stays null if Open or BeginTransaction throws, which is why the rollback is guarded.
            SqlTransaction myTrans = null;
            try
            {
                myConnection.Open();
                //启动事务
                myTrans = myConnection.BeginTransaction();
                for (int Id = 0; Id < arrSQLst.Count; Id++)
                {
                    //添加执行SQL
                    SqlCommand cmd = new SqlCommand(arrSQLst[Id].ToString(), myConnection, myTrans);
                    cmd.ExecuteNonQuery();
                }
                myTrans.Commit();
            }
            catch (Exception ex)
            {
                //回滚事务
                if (myTrans != null)
                    myTrans.Rollback();
                //输入错误信息
                throw ex;
            }
            finally
            {
                if (myConnection.State == ConnectionState.Open)
                    myConnection.Close();
            }
        }

        public static DataTable ExecuteQuery(string sql)
        {
            DataTable dt = null;
            try
            {
                DataSet ds = SqlHelper.ExecuteDataset(manualConfig ? ManualConnStr : System.Configuration.ConfigurationSettings.AppSettings["DBConStr"], CommandType.Text, sql);
                // Only the first table is returned; dt stays null when no dataset or table comes
                // back, and further result sets are dropped.
                if (ds != null && ds.Tables.Count > 0)
                    dt = ds.Tables[0];
            }
            catch (Exception e)
            {
                logger.Error(sql, e);
                throw new ApplicationException(sql, e);
            }
            return dt;
        }

        /// <summary>
        /// Joins column 0 of every row with commas: rows 3, 5, 8 give "3,5,8", no rows give "".
        /// TrimEnd removes all trailing commas, so rows "a", "", "" give "a".
        /// </summary>
        public static string ExecuteQueryRetCommaSeprate(string sql)
        {
            DataTable dt = ExecuteQuery(sql);
            StringBuilder sb = new StringBuilder();
            foreach (DataRow dr in dt.Rows)
            {
                sb.Append(dr[0] + ",");
            }
            string tf = sb.ToString();
            tf = tf.TrimEnd(new char[] { ',' });
            return tf;
        }

        public static object ExecuteScalar(string sql)
        {
            object ret = null;
            try
            {
                // Chooses by ManualConnStr being non-empty rather than by ManualConfig, so after
                // ConfigFactory this uses the manual database even with ManualConfig false.
                if ((ManualConnStr ?? "") != "")
                    ret = SqlHelper.ExecuteScalar(ManualConnStr, CommandType.Text, sql);
                else
                    ret = SqlHelper.ExecuteScalar(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"], CommandType.Text, sql);
            }
            catch (Exception e)
            {
                logger.Error(sql, e);
                // Here the cause is folded into the message as the SQL followed by the exception's
                // ToString(), with no inner exception.
                throw new ApplicationException(sql + e);
            }
            return ret;
        }

        /// <summary>
        /// 执行sql命令
        /// </summary>
        /// <param name="cmSQL"></param>
        /// <returns>成功返回TRUE</returns>
        public static bool ExecuteSQLCommand(string cmSQL)
        {
                // Opening happens outside the try, so connection failures throw; an error while
                // executing rolls back and returns false without logging it.
                SqlConnection conn = new SqlConnection(manualConfig ? ManualConnStr : System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]);

               using (conn)
               {
                   conn.Open();
               
                   SqlCommand cmd = conn.CreateCommand();
                   SqlTransaction trans = conn.BeginTransaction();
               
                   cmd.Transaction = trans;
                   cmd.Connection = conn;
                   try
                   {
                       cmd.CommandText = cmSQL;
                       cmd.ExecuteNonQuery();
                       trans.Commit();
                       return true;
                   }
                   catch
                   {
                       trans.Rollback();
                       return false;
                   }
               }
        }

        public static string GetGBCodeDesc(string tablename, string guid)
        {
            // Single quotes in guid are doubled, e.g. "ab'c" becomes 'ab''c', a null guid becomes
            // '', and the table name goes through QuoteTableName.
            return DataSource.ExecuteScalar("Select codeDesc From " + QuoteTableName(tablename) + " Where codeId = '" + (guid ?? "").Replace("'", "''") + "'").ToString();
        }

        /// <summary>
        /// Brackets each dot-separated part: "dbo.[My]]Table]" splits into "dbo" and "[My]]Table]";
        /// the second is unwrapped to "My]Table" and re-escaped, giving "[dbo].[My]]Table]". A null
        /// or empty name gives "[]".
        /// </summary>
        private static string QuoteTableName(string tablename)
        {
            string[] parts = (tablename ?? "").Trim().Split('.');
            for (int i = 0; i < parts.Length; i++)
            {
                string part = parts[i].Trim();
                if (part.Length >= 2 && part.StartsWith("[") && part.EndsWith("]"))
                    part = part.Substring(1, part.Length - 2).Replace("]]", "]");
                parts[i] = "[" + part.Replace("]", "]]") + "]";
            }
            return string.Join(".", parts);
        }

        public static IList ExecuteHqlQuery(string hql)
        {
            // A new session per call, closed right after Find, so the returned objects are no
            // longer attached to a session.
            ISession s = GetSessionFactory().OpenSession();
            IList l = s.Find(hql);
            s.Close();
            return l;
        }

        public static IList ParseDataTable2IList(DataTable dt, Type t)
        {
            // Creates one t per row through its public parameterless constructor and sets every
            // public property from the column of the same name; a missing column, a read-only
            // property or a value of the wrong type makes it throw. Zero rows give an empty list.
            IList result = new ArrayList(dt.Rows.Count);
            if (dt.Rows.Count > 0)
            {
                PropertyInfo[] pis = t.GetProperties();
                for (int rows = 0; rows < dt.Rows.Count; rows++)
                {
                    DataRow dr = dt.Rows[rows];
                    object target = Activator.CreateInstance(t);
                    for (int i = 0; i < pis.Length; i++)
                    {
                        PropertyInfo pi = pis[i];
                        pi.SetValue(target, dr[pi.Name], null);
                    }
                    result.Add(target);
                }
            }
            return result;
        }
    }
}
