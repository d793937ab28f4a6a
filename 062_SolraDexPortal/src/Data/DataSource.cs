/*
 * Gives the portal one shared NHibernate session factory, plus static helpers for raw SQL, list
 * paging and single sign-on lookups. The factory is built lazily from the static cfg on the first
 * GetSessionFactory call. When ManualConfig is true, Config or ConfigFactory must build it first.
 * Plain SQL runs through MySqlHelper, while ExcuteQuery uses SqlHelper with the ConnectionString
 * field, which Config overwrites. The SSO helpers read the SSOLOGON and LOCATION_ID session values
 * and call UserCenterService at the SSO_ServicePath setting, so they need a current HTTP request
 * with session state.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using SolraDex.BAP.Util;
using NHibernate;
using NHibernate.Cfg;
using SolraDex.BAP.Util.DB;
using SolraDex.Portal.Data.SSOWebService;
using SolraDex.ezWeb.Action;
using NVelocity.Context;
using System.Web;

namespace SolraDex.Portal.Data {
    public class DataSource {
        private static log4net.ILog log = log4net.LogManager.GetLogger("solraDex.protal.Data.DataSource");
        private static ISessionFactory factory;
        private static bool manualConfig = false;

        /// <summary>
        /// Falls back to MySqlDBConStr only when DBConStr is present but empty. A missing DBConStr
        /// key reads as null, compares unequal to "", and leaves this null.
        /// </summary>
        private static string ConnectionString =
        ConfigurationManager.AppSettings["DBConStr"] == "" ? ConfigurationManager.AppSettings["MySqlDBConStr"] : ConfigurationManager.AppSettings["DBConStr"];

        private static NHibernate.Cfg.Configuration cfg = new NHibernate.Cfg.Configuration(); // 修改为静态的，这样必须使用并发控制。

        /// <summary>
        /// 仅得到session工厂
        /// </summary>
        /// <returns></returns>
        public static ISessionFactory GetSessionFactory() {
            // Double-checked: the outer test skips the lock once a factory exists, and the inner
            // test stops a thread that waited on the lock from building a second one. With
            // ManualConfig true this returns the current factory untouched, which is null until
            // Config or ConfigFactory has run.
            if (factory == null && !manualConfig) {
                lock (cfg) {
                    if (factory == null && !manualConfig) {
                        if (!cfg.Properties.ContainsKey("SolraDex.Portal.Data")) {
                            cfg.AddAssembly("SolraDex.Portal.Data");
                        }
                        factory = cfg.BuildSessionFactory();

                    }
                }
            }
            return factory;
        }

        /// <summary>
        /// Loads settings from the XML file, maps the entity assembly and builds the factory. It
        /// then copies the configured connection string into ConnectionString, so ExcuteQuery
        /// targets the same database. No lock is taken, so it must run before other threads use the
        /// factory.
        /// </summary>
        public static void Config(string xmlfile) {
            cfg.Configure(xmlfile);
            cfg = cfg.AddAssembly("SolraDex.Portal.Data");
            factory = cfg.BuildSessionFactory();
            ConnectionString = cfg.GetProperty("connection.connection_string");
        }

        /// <summary>
        /// Configures SQL Server in code instead of from a file. For example, server s, user u,
        /// password p and database d give Persist Security Info=False;User
        /// ID=u;password=p;database=d;server=s. Unlike Config, it leaves ConnectionString as it
        /// was.
        /// </summary>
        public static void ConfigFactory(string server, string user, string pwd, string db) {
            cfg = cfg.SetProperty("hibernate.show_sql", "false");
            cfg = cfg.SetProperty("hibernate.connection.provider", "NHibernate.Connection.DriverConnectionProvider");
            cfg = cfg.SetProperty("hibernate.dialect", "NHibernate.Dialect.MsSql2000Dialect");
            cfg = cfg.SetProperty("hibernate.connection.driver_class", "NHibernate.Driver.SqlClientDriver");
            cfg = cfg.SetProperty("hibernate.connection.connection_string", string.Format("Persist Security Info=False;" + "User ID={0};" + "password={1};" + "database={2};" + "server={3}", user, pwd, db, server));
            cfg = cfg.AddAssembly("SolraDex.Portal.Data");
            factory = cfg.BuildSessionFactory();
        }

        /// <summary>
        /// 是否手动配置，为true时不自动创建session工厂
        /// </summary>
        public static bool ManualConfig {
            get { return manualConfig; }
            set { manualConfig = value; }
        }

        /// <summary>
        /// Logs the message with the SQL appended, then rethrows as an ApplicationException whose
        /// message is the SQL followed by the original exception text.
        /// </summary>
        public static void ExecuteNonQuery(string sql) {
            try {
                MySqlHelper.ExecuteNonQuery(sql);
            } catch (Exception err) {
                log.Error(err.Message + sql);
                throw new ApplicationException(sql + err);
            }
        }


        /// <summary>
        /// Runs the named stored procedure with one unnamed parameter of the given type and returns
        /// its first result table. Any failure, including a missing result table, is only logged,
        /// and the caller gets null.
        /// </summary>
        public static DataTable ExcuteQuery(string strPorcedureName, object objParamValue, SqlDbType sqlDbtype) {
            DataTable dt = null;
            try {

                SqlParameter paraSystemID = new SqlParameter();
                paraSystemID.Value = objParamValue;
                paraSystemID.SqlDbType = sqlDbtype;

                //调用函数
                dt = SqlHelper.ExecuteDataset(ConnectionString, strPorcedureName, paraSystemID).Tables[0];

                return dt;

            } catch (Exception err) {
                log.Error(err);
                return dt;
            }


        }
        /// <summary>
		/// 执行SQL语句
		/// </summary>
		/// <param name="sql"></param>
		/// <returns>返回生成的DataTable</returns>
		public static DataTable ExecuteQuery(string sql) {
			// Unlike ExcuteQuery, failures here surface as an ApplicationException carrying the
			// SQL, not as a null table.
			DataTable dtr = null;
			try {
				dtr = MySqlHelper.ExecuteDataset(sql).Tables[0];
			} catch (Exception err) {
				log.Error(err.Message);
				throw new ApplicationException(sql + err);

			}

			return dtr;


		}

        /// <summary>
        /// 执行SQL语句
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public static object ExecuteScalar(string sql) {
			object result = null;
			try
			{
				result = MySqlHelper.ExecuteScalar(sql);
			}
			catch (Exception err)
			{
				log.Error(err);
				throw new ApplicationException(sql + err);
			}

			return result;


        }


        /// <summary>
        /// pageno is zero-based while currentPageno is one-based for display. Example: total 25,
        /// pagesize 10, pageno 1 gives pageCount 3, currentPageno 2, prePageno 0, nextPageno 2 and
        /// pageLast 2.
        /// </summary>
        public static void SetPagerData(ActionForm form, int total, int pagesize, int pageno) {
            int pageCount = 1;
            // Ceiling division, used only when there is more than one page, so a total of zero
            // still yields one page. pagesize must be positive whenever total exceeds it.
            if (total > pagesize) pageCount = total % pagesize == 0 ? total / pagesize : total / pagesize + 1;

            form.Ctx.Put("currentPageno", pageno + 1);

            // The previous and next keys are only put when such a page exists, so templates detect
            // the first and last page by their absence.
            if (pageno > 0) form.Ctx.Put("prePageno", pageno - 1);
            if (pageno < (pageCount - 1)) form.Ctx.Put("nextPageno", pageno + 1);

            form.Ctx.Put("pageCount", pageCount);
            form.Ctx.Put("pageLast", pageCount - 1);

            form.Ctx.Put("pageno", pageno);
        }

        /// <summary>
        /// 取得用户节点/网站 SSO连接一览表
        /// </summary>
        /// <param name="UserID">用户ID</param>
        public static DataTable IsHaveSSO_Config(string UserID) {
            // Starts empty so callers outside SSO mode get zero rows rather than null.
            DataTable dt=new DataTable();
            if (CheckIsSSOMode()) {
                SSOWebService.UserCenterService webService = InitWebService(GetWebServiceUrl());
                dt = webService.GetSSO_UserNodeInfo(UserID).Tables[0];
            }
            return dt;
        }

        /// <summary>
        /// 取得操作中心URL
        /// </summary>
        /// <param name="UserID"></param>
        /// <param name="NodeID"></param>
        /// <returns></returns>
        public string GetLocationUrl(string UserID, string NodeID) {
            string locationURL = string.Empty;
            if (CheckIsSSOMode()) {
                // A missing LOCATION_ID session value becomes an empty string through the
                // concatenation.
                string locationid = HttpContext.Current.Session["LOCATION_ID"] + "";
                SSOWebService.UserCenterService webService = InitWebService(GetWebServiceUrl());
                locationURL = webService.GetLocationURL(UserID, NodeID, locationid);
			
            }
            return locationURL;
        }


        /// <summary>
        /// If creating the proxy throws, the error is logged and null is returned.
        /// </summary>
        private static SSOWebService.UserCenterService InitWebService(string url) {
            SSOWebService.UserCenterService webService = null;
            try {
                webService = new SolraDex.Portal.Data.SSOWebService.UserCenterService();
                webService.Url = url;
            } catch (Exception err) {

                log.Error(err.Message.ToString());
            }
            return webService;
        }

        private static SSOWebService.UserCenterService InitWebService() {
            SSOWebService.UserCenterService webService = null;
            try {
                webService = new SolraDex.Portal.Data.SSOWebService.UserCenterService();
                webService.Url = GetWebServiceUrl();
            } catch (Exception err) {

                log.Error(err.Message.ToString());
            }
            return webService;
        }



        /// <summary>
        /// 获取SSO系统列表表
        /// </summary>
        /// <param name="userid">用户ID</param>
        /// <returns></returns>
        public static DataTable GetSSO_SystemList(string userid) {

            return IsHaveSSO_Config(userid);

        }

        /// <summary>
        /// 是否处于SSO模式
        /// </summary>
        /// <returns></returns>
        public static bool CheckIsSSOMode() {
            // Only a SSOLOGON value equal to yes, ignoring case, counts as SSO mode. A missing
            // value counts as not SSO.
            string g_isSSOSystem = "";
            if (HttpContext.Current.Session["SSOLOGON"] != null) {
                g_isSSOSystem = HttpContext.Current.Session["SSOLOGON"] + "";
            }
            if (g_isSSOSystem.ToLower() == "yes") {
                return true;
            } else {
                return false;
            }

        }


        private static string GetWebServiceUrl() {
            // Appending string.Empty turns a missing setting into an empty string, so the trimmed
            // result is never null.
            string str = ConfigurationManager.AppSettings["SSO_ServicePath"] + string.Empty;
            return str.Trim();
        }
    }
}
