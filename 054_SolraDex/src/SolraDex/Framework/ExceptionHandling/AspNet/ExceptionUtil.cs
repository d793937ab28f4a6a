/*
 * Formats an exception into a plain multi-line log entry with labelled lines for the local time,
 * the request URL taken from the HttpApplication, the message, the source and the stack trace,
 * followed by a blank line.
 */
using System;
using System.Text;
using System.Web;

namespace SolraDex.Framework.ExceptionHandling.AspNet
{
    /// <summary>
    /// 异常信息帮助类
    /// </summary>
    public class ExceptionUtil
    {

        /// <summary>
        /// 输出异常信息
        /// </summary>
        /// <param name="exception">异常对象</param>
        /// <param name="application"> Global.asax Application对象,包含了ASP.NET MVC管道中运行的HttpApplication 实例</param>
        /// <returns>返回格式化后的异常信息</returns>
        public static string Fromat(Exception exception, HttpApplication application)
        {
            //异常对象

            Exception ex = exception;
            System.Text.StringBuilder sb = new StringBuilder();
            string exMsg = string.Empty;
            string exSource = string.Empty;
            string exStackTrace = string.Empty;
            string InnermostType = string.Empty;
            string Methodname = string.Empty;


            sb.Append("发生时间:");
            sb.Append(DateTime.Now.ToString());
            sb.Append(Environment.NewLine);

            sb.Append("发生异常页: ");
            // application.Request is available only while a request is being processed; called
            // outside one, this line throws.
            sb.Append(application.Request.Url.ToString());
            sb.Append(Environment.NewLine);

            sb.Append("异常信息: ");
            sb.Append(ex.Message);
            sb.Append(Environment.NewLine);

            sb.Append("错误源:");
            sb.Append(ex.Source);
            sb.Append(Environment.NewLine);

            sb.Append("堆栈信息:");
            // Only the outer exception's stack trace is written; inner exceptions are not
            // followed.
            sb.Append(ex.StackTrace);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);

            return sb.ToString();
        }

    }
}
