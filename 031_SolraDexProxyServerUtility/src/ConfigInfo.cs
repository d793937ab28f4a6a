using log4net;

namespace SolraDex.ProxyServer.Utility
{
    /// <summary>
    /// Process-wide settings held in static fields, so every thread sees the same values; the
    /// instance constructor sets nothing, and fields without initializers stay null until assigned
    /// elsewhere.
    /// </summary>
    public class ConfigInfo
    {
        /// <summary>
        /// Creating an instance has no effect on the static settings.
        /// </summary>
        public ConfigInfo() {}

        #region public variable definition   全局变量静态图片路径

        /// <summary>
        /// 文书下附件路径
        /// </summary>
        public static string PhotoPath;
        /// <summary>
        /// Unassigned, this stays null, like the other path fields.
        /// </summary>
        public static string QYPhotoPath;

        /// <summary>
        /// Attachment folders are kept per database side, matching the QY and SG split of the
        /// connection strings.
        /// </summary>
        public static string SGAttachmentPATH;
        public static string QYAttachmentPATH;

        #endregion

        #region public variable definition   数据库连接字符串初始化
        /// <summary>
        /// 数据库连接串
        /// </summary>
        public static string strConn_DBConStrQY;
        /// <summary>
        /// The QY and SG connection strings are separate fields, so each database can be configured
        /// on its own.
        /// </summary>
        public static string strConn_DBConStrSG;  
        #endregion

        #region public variable definition   数据字典
        /// <summary>
        /// 第一次接入
        /// </summary>
        public static string Type1000;
        /// <summary>
        /// 重复接入
        /// </summary>
        public static string Type5000;
        /// <summary>
        /// 更新整出信息
        /// </summary>
        public static string UpdateZhengchu;
        #endregion  
        
        #region public variable definition   定义日志对象

        /// <summary>
        /// 日志对象
        /// </summary>
        public static ILog log;
        #endregion

        #region static variable definition   

        /// <summary>
        /// 表示日志信息
        /// </summary>
        public static string strLogInfo = "LogInfo";

        /// <summary>
        /// 分隔符
        /// </summary>
        public static string strNodeSpaceMark = ",";  
        #endregion

        #region 错误消息
        /// <summary>
        /// 表示初始化失败，具体原因可以在日志中找到
        /// </summary>
        public static string strInitializeError = "初始化失败，具体原因可以在日志中找到";

        /// <summary>
        /// 线程开启失败，请查看日志获取具体原因
        /// </summary>
        public static string strThreadStartError = "线程开启失败，请查看日志获取具体原因";

        /// <summary>
        /// 搜索不到该节点信息
        /// </summary>
        public static string strNodeInfoAbate = "搜索不到该节点信息";
        #endregion

        /// <summary>
        /// 线程休眠的时间
        /// </summary>
        public static int SleepLongTime = 600000;//默认10分钟

        /// <summary>
        /// 上次运行时间
        /// </summary>
        public static string StartTime;

        /// <summary>
        /// 默认取2万条
        /// </summary>
        public static int iViewCount= 20000;
    }
}
