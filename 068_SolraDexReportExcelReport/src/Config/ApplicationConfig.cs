/*
 * Lazily builds one process-wide settings object that reads the template directory, image
 * directory and Aspose Cells license path from appSettings on first access. Instance guards
 * creation with a lock. The constructor logs and rethrows any read failure, which leaves the
 * instance unset, so a later call tries again. The properties are read-write, so a value set by
 * one caller is seen by every later caller of Instance.
 */
using System;
using SolraDex.Report.ExcelReport.Config;

namespace SolraDex.Report.ExcelReport.Config
{
    /// <summary>
    /// 应用程序配置类
    /// </summary>
    public class ApplicationConfig
    {
        /// <summary>
        /// 定义静态对象实现单件模式
        /// </summary>
        private static Object _obj = new Object();

        /// <summary>
        /// 应用程序配置类的唯一实例，首次获取时
        /// 读取应用程序的配置信息
        /// </summary>
        private static ApplicationConfig _config;

        /// <summary>
        /// Aspose Cells license 文件的路径
        /// </summary>
        private string _asposeCellLicensePath = "";

        /// <summary>
        /// 数据库连接字符串
        /// </summary>
        private string _connectionString = "";

        /// <summary>
        /// 存放模板文件的目录
        /// </summary>
        private string _templatePath = "";

        /// <summary>
        /// 存放图片的目录
        /// </summary>
        private string _imagePath = "";

        /// <summary>
        /// 私有化构造函数，确保只有静态方法可以创建对象
        /// </summary>
        private ApplicationConfig()
        {
            // Each key is copied only when it is present and non-empty; a missing or empty key
            // keeps the empty-string default. ConnectionString is not read here and stays empty
            // until it is assigned through its property.
            try
            {
                if (!string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["TemplatePath"]))
                {
                    _templatePath = System.Configuration.ConfigurationManager.AppSettings["TemplatePath"];
                }

                if (!string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["ImagePath"]))
                {
                    _imagePath = System.Configuration.ConfigurationManager.AppSettings["ImagePath"];
                }

                if (!string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["CellLicensePath"]))
                {
                    _asposeCellLicensePath = System.Configuration.ConfigurationManager.AppSettings["CellLicensePath"];
                }
            }
            catch (Exception ex)
            {
                // The error is logged before the rethrow, so a configuration failure reaches the
                // log even if the caller swallows the exception.
                Framework.Logging.Logger.Instance().Error("获取应用程序配置信息过程中发生错误！错误信息：" + System.Environment.NewLine + ex.ToString());
                throw ex;
            }
        }


        /// <summary>
        /// 实例化ApplicationConfig类，从而实现单件模式
        /// </summary>
        /// <returns>返回ApplicationConfig类</returns>
        public static ApplicationConfig Instance()
        {
            // 定义同步锁
            lock (_obj)
            {
                // The check sits inside the lock, so concurrent first calls construct only one
                // object.
                if (_config == null)
                {
                    _config = new ApplicationConfig();
                }
            }

            return _config;
        }

        #region Property

        /// <summary>
        /// 存放模板文件的目录
        /// </summary>
        public string TemplatePath
        {
            get { return _templatePath; }
            set { _templatePath = value; }
        }

        /// <summary>
        /// 存放图片的目录
        /// </summary>
        public string ImagePath
        {
            get { return _imagePath; }
            set { _imagePath = value; }
        }

        /// <summary>
        /// Aspose Cells license 文件的路径
        /// </summary>
        public string CellLicensePath
        {
            get { return _asposeCellLicensePath; }
            set { _asposeCellLicensePath = value; }
        }

        /// <summary>
        /// 数据库连接字符串
        /// </summary>
        public string ConnectionString
        {
            get { return _connectionString; }
            set { _connectionString = value; }
        }

        #endregion
    }
}
