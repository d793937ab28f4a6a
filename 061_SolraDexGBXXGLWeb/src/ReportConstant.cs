/*
 * Holds the report module's shared settings as static string fields: two relative folder paths for
 * temporary files and templates, a suffix for XML data files, a prefix for data-source keys, and
 * values read from the application's appSettings section. Each appSettings value is read once,
 * when the static fields are initialized on first use of the class.
 */
using System;
using System.Configuration;

namespace SolraDex.GBXXGL.Web
{
    /// <summary>
    /// Each config-backed field falls back to an empty string when its key is absent, so callers
    /// get "" rather than null. The picture width and length stay strings, and parsing an empty one
    /// as a number throws. Both folder paths end in a backslash, so a file name can be appended
    /// directly.
    /// </summary>
    class ReportConstant
    {
        /// <summary>
        /// 临时文件存放目录
        /// </summary>
        public static String TEMP_FILE_PATH = "modules\\report\\doc\\temp\\";

        /// <summary>
        /// 模板文件路径
        /// </summary>
        public static String TEMPLATE_PATH = "modules\\report\\doc\\zaldetor\\";

        /// <summary>
        /// XML数据文件后缀
        /// </summary>
        public static String DataBindExt = ".data.xml";

        /// <summary>
        /// 数据源配译置项前缀
        /// </summary>
        public static String DATASOURCE_PREFIX = "ds.";

        /// <summary>
        /// 数据库连接字符串
        /// </summary>
        public static String DATASOURCE_CONNECTION = ConfigurationSettings.AppSettings["DBConStr"]==null?"":ConfigurationSettings.AppSettings["DBConStr"];

        /// <summary>
        /// 照片路径
        /// </summary>
        public static String PICTURE = ConfigurationSettings.AppSettings["ZHAOPIAN_PATH"] == null ? "" : ConfigurationSettings.AppSettings["ZHAOPIAN_PATH"];

        //照片宽度
        public static String Picture_Width = ConfigurationSettings.AppSettings["Picture_Width"] == null ? "" : ConfigurationSettings.AppSettings["Picture_Width"];

        //照片长度
        public static String Picture_Length = ConfigurationSettings.AppSettings["Picture_Length"] == null ? "" : ConfigurationSettings.AppSettings["Picture_Length"];

        /// <summary>
        /// 备份路径
        /// </summary>
        public static String BACKUP_PATH = ConfigurationSettings.AppSettings["BACKUP_PATH"] == null ? "" : ConfigurationSettings.AppSettings["BACKUP_PATH"];

        /// <summary>
        /// 备份数据库
        /// </summary>
        public static String DATABASE_BACKUP = ConfigurationSettings.AppSettings["DATABASE_BACKUP"] == null ? "" : ConfigurationSettings.AppSettings["DATABASE_BACKUP"];


        /// <summary>
        /// 还原所用数据库跳转
        /// </summary>
        public static String RestoreDBConStr = ConfigurationSettings.AppSettings["RestoreDBConStr"] == null ? "" : ConfigurationSettings.AppSettings["RestoreDBConStr"];
    }
}
