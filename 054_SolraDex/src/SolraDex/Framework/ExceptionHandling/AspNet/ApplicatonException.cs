using System;
using System.Web;
using SolraDex.Framework.Logging;

namespace SolraDex.Framework.ExceptionHandling.AspNet
{
    /// <summary>
    /// 应用程序异常
    /// </summary>
    public class ApplicatonException
    {

        /// <summary>
        /// 应用程序异常
        /// </summary>
        /// <param name="sender">Global.asax Application对象</param>
        /// <param name="e">Global.asax Application事件参数</param>
        /// <param name="application"> Global.asax Application对象,包含了ASP.NET MVC管道中运行的HttpApplication 实例</param>
        /// <param name="errorPageUrl">错误跳转页面</param>
        public static void ApplicationError(object sender, EventArgs e, HttpApplication application, string errorPageUrl)
        {

            // For use in Application_Error: GetLastError holds this request's unhandled exception.
            Exception ex = HttpContext.Current.Server.GetLastError();
            //记录日志
            Logger.Instance().Config(Logging.LogLevel.Error, LogAppender.FileAppender);
            // Formatting reads application.Request, so this has to run while a request is active.
            Logger.Instance().Error(ExceptionUtil.Fromat(ex, application));

            //跳转到指定页面
            if (errorPageUrl + string.Empty != string.Empty)
            {
                // Concatenating with string.Empty turns null into an empty string, so a null or
                // empty errorPageUrl skips the redirect.
                HttpContext.Current.Response.Redirect(errorPageUrl, false);
            }

            //清除异常记录：防止重复处理异常
            HttpContext.Current.Server.ClearError();



        }

    }
}
