/*
 * Reads a fixed set of appSettings values once and exposes them through one lazily created
 * instance as read-only string properties. Constant holds the appSettings key names that the
 * constructor looks up. The first call to Instance builds the object under a lock, and every later
 * call returns that same object, so settings changed after the first call are not seen. If reading
 * fails, the error is logged and shown in a message box, but the instance is still created: fields
 * read before the exception keep their values and the rest stay empty.
 */
using System;
using System.Configuration;

namespace DataExchange.App
{
    class Constant
    {
        public Constant() { }

        /// <summary>
        /// 系统名称配置项
        /// </summary>
        public static string SYSTEM_NAME_CONFIG = "SystemName";
        /// <summary>
        /// Key of the appSettings entry that names the Windows service frmMain looks up in the
        /// registry.
        /// </summary>
        public static string FUWUNAME_CONFIG = "fuwuName";
        /// <summary>
        /// Key of the MySQL connection string that the upgrade uses to run its scripts.
        /// </summary>
        public static string DBCONSTR_CONFIG = "DBConStr";
        /// <summary>
        /// Key of the text that frmMain shows in its notes label.
        /// </summary>
        public static string ZHUYI_CONFIG = "zhuyi";
        public static string SUCCESSSTR_CONFIG = "SuccessStr";
    }

    /// <summary>
    /// 应用程序配置信息
    /// </summary>
    class AppConfig
    {
        #region 变量
        /// 应用程序配置的单实例
        private static AppConfig m_acConfig = null;

        /// <summary>
        /// Lock object that makes the null check and the creation in Instance one step, so two
        /// threads calling at the same moment cannot each build an instance.
        /// </summary>
        private static Object m_objLock = new object();

        /// 基础路径
        private String m_strBaseDirecdtory = String.Empty;

        //系统名称
        private String m_strSystemName = String.Empty;

        private String m_strfuwu = String.Empty;
        //数据库连接字符串
        private String m_strDBConStr = String.Empty;
        //注意事项
        private String m_strzhuyi = String.Empty;
        //升级成功提示
        private String m_SuccessStr = String.Empty;

        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        private AppConfig()
        {
            try
            {
                m_strBaseDirecdtory = AppDomain.CurrentDomain.BaseDirectory;
                // Appending String.Empty turns a missing key, which AppSettings returns as null,
                // into an empty string, so no property ever returns null.
                m_strSystemName = ConfigurationManager.AppSettings[Constant.SYSTEM_NAME_CONFIG] + String.Empty;
                m_strfuwu = ConfigurationManager.AppSettings[Constant.FUWUNAME_CONFIG] + String.Empty;
                m_strDBConStr = ConfigurationManager.AppSettings[Constant.DBCONSTR_CONFIG] + String.Empty;
                m_strzhuyi = ConfigurationManager.AppSettings[Constant.ZHUYI_CONFIG] + String.Empty;
                m_SuccessStr = ConfigurationManager.AppSettings[Constant.SUCCESSSTR_CONFIG] + String.Empty;
            }
            catch (Exception ex)
            {
                // The constructor returns normally after this catch, so Instance caches the partly
                // filled object and does not try to read the settings again.
                SolraDex.Framework.Logging.Logger.Instance().Error("读取配置信息过程中发生异常,错误信息：" + Environment.NewLine + ex.ToString());

                //提示错误信息
                System.Windows.Forms.MessageBox.Show("读取配置信息过程中发生异常，具体信息请查看日志！", "系统提示",
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// 应用程序配置的单实例
        /// </summary>
        /// <returns></returns>
        public static AppConfig Instance()
        {
            //创建应用程序配置对象
            lock (m_objLock)
            {
                // The check runs inside the lock, so every call takes the lock, not only the
                // first.
                if (m_acConfig == null)
                {
                    m_acConfig = new AppConfig();
                }
            }

            return m_acConfig;
        }
        #endregion

        #region 属性
        public string SystemName
        {
            get
            {
                return m_strSystemName;
            }
        }
        public string fuwuName
        {
            get
            {
                return m_strfuwu;
            }
        }
        public string DBConStr
        {
            get
            {
                return m_strDBConStr;
            }
        }
        public string zhuyi
        {
            get
            {
                return m_strzhuyi;
            }
        }
        public string SuccessStr
        {
            get
            {
                return m_SuccessStr;
            }
        }
        #endregion
    }
}
