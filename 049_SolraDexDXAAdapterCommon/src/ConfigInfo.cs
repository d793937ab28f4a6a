using System.Data;
using System.Data.SqlClient;
namespace SolraDex.DXA.Adapter.Common
{
    /// <summary>
    /// 保存配置文件中的信息
    /// </summary>
    public class ConfigInfo
    {
        /// <summary>
        /// 解析消息的web服务的地址
        /// </summary>
        public static string UpdateWebServiceURL = "";
        /// <summary>
        /// DXA的WEBSERVICE地址
        /// </summary>
        public static string DXAWebServiceURL = "";
        /// <summary>
        /// 程序运行计算机的IP地址
        /// </summary>
        public static string ComputerIP = "";
        /// <summary>
        /// 中心节点的web服务的URL地址
        /// </summary>
        public static string DXSWebURL = "";
        /// <summary>
        /// 数据库连接字符串
        /// </summary>
        public static string strConn = "";
        /// <summary>
        /// 是否检查Web服务的连接
        /// </summary>
        public static string IfCheckLocalWebService = "";
        /// <summary>
        /// 程序的版本号
        /// </summary>
        public static string AssembleVersion = "";
        /// <summary>
        /// 发送的单包消息的大小
        /// </summary>
        public static int RecordCount = 1;
        /// <summary>
        /// 解析成功时的消息
        /// </summary>
        public static string UpdateInfoSuccess = "解析消息成功";
        /// <summary>
        ///解析失败时的消息
        /// </summary>
        public static string UpdateInfoFailed = "解析消息失败";
        /// <summary>
        /// 解析时出现异常的消息
        /// </summary>
        public static string UpdateInfoException = "解析消息时发生异常";
        /// <summary>
        /// 代理服务的版本号低于消息的版本号时的异常信息
        /// </summary>
        public static string AgentAssemblyErr = " 代理服务器的版本低于消息的版本，请升级代理服务器到最新版本";
        /// <summary>
        /// 消息的版本号格式错误时异常信息
        /// </summary>
        public static string AssemblyFomatErr = "消息或者代理服务器的版本号格式错误";
        /// <summary>
        /// 配置文件中没有配置解析消息的web服务时异常消息
        /// </summary>
        public static string NoUpdateWethodInMap = "配置文件中没有配置解析这条消息的web服务，请升级代理服务";
        /// <summary>
        /// 解析web服务产生网络异常时的消息
        /// </summary>
        public static string UpdateFaildedForNetErr = "网络异常，解析消息失败";
        /// <summary>
        /// 解析web服务中没有解析方法的信息
        /// </summary>
        public static string UpdateInfoNoMethod = "解析消息的服务中没有找到解析消息的方法，请升级数据库或解析消息的Web服务到最新版本";
        /// <summary>
        /// 解析消息的类型是未知类型时
        /// </summary>
        public static string UpdateMsgTypeUnKnow = "消息类型未知，消息无法解析";
        /// <summary>
        /// 解析消息是发生异常信息
        /// </summary>
        public static string UpdateException = "解析消息时发生异常，请检查原因";
        /// <summary>
        /// 没有消息需要解析的信息
        /// </summary>
        public static string UpdateNoMsg = "队列中没有消息需要解析";
        /// <summary>
        /// 解析消息的web服务连接不上的信息
        /// </summary>
        public static string UpdateNetErr = "解析消息的Web服务连接不上，请查看配置是否正确，网络是否有异常";
        /// <summary>
        /// 解析消息的web服务的数据库连接异常
        /// </summary>
        public static string UpdateConnErr = "解析消息的Web服务数据库连接错误，请修改配置文件等相关信息";
        /// <summary>
        /// 中心节点的WEB服务连接不上的信息
        /// </summary>
        public static string DXSNetErr = "网络异常，中心节点的Web服务连接不上";
        /// <summary>
        /// 中心节点Web服务的数据库连接异常信息
        /// </summary>
        public static string DXSConnErr = "中心节点的Web服务的数据库连接错误，请修改配置文件等相关信息";

        /// <summary>
        /// DXAWeb连接不上的异常信息
        /// </summary>
        public static string DXANetErr = "DXA Web服务连接不上，请查看配置是否正确，网络是否有异常";

        /// <summary>
        /// DXAweb服务数据库异常
        /// </summary>
        public static string DXAConnErr = "DXA Web服务数据库连接错误，请修改配置文件等相关信息";

        /// <summary>
        /// 消息解析发生配置文件错误
        /// </summary>
        public static string UpdateMapErr = "消息不能解析，请查看数据库中Z_MsgUpdateMapInfo表的配置信息是否正确";

        /// <summary>
        /// Bap的Web服务的地址
        /// </summary>
        public static string Bapportal = "";
    }
}
