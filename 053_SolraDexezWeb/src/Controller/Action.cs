/*
 * Base class of every request handler: the controller calls Execute with the request, response,
 * parsed form and mapping, and uses the returned forward to decide what to show. UserName and
 * UserID read the current session.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using NVelocity;
using SolraDex.ezWeb.Config;
using log4net;
using SolraDex.ezWeb.Action;
using System.Web.UI;

namespace SolraDex.ezWeb.Controller
{
    /// <summary>
    /// 标识一个执行业务逻辑和用例任务的类。
    /// Action类是通过Controller传给它的。
    /// 通过request参数可以获取HTTP请求中的消息。
    /// 通过form参数可以获取请求的参数。
    /// </summary>
    public class Action
    {
        public Action()
        {

        }
        /// <summary>
        /// 执行真正的逻辑
        /// </summary>
        /// <param name="request">显示请求的对象。</param>
        /// <param name="response">显示相应的对象。 </param>
        /// <param name="form">相应的form对象。</param>
        /// <param name="mapping">相应的ActionMapping。</param>
        /// <returns></returns>
        public virtual ActionForward Execute(HttpRequest request, HttpResponse response,
            ActionForm form, ActionMapping mapping)
        {
            // The default returns no forward; subclasses override Execute, usually ending with a
            // FindForward call on the mapping.
            return null;
        }


        /// <summary>
        /// 当前用户的用户名
        /// </summary>
        public string UserName
        {
            get
            {
                // Appending an empty string turns a missing session value into "" instead of null,
                // so callers can compare without null checks.
                return System.Web.HttpContext.Current.Session["USER_NAME"] + String.Empty;
            }
        }
        /// <summary>
        /// 当前用户的userid
        /// </summary>
        public string UserID
        {
            get
            {
                return System.Web.HttpContext.Current.Session["USER_ID"] + string.Empty;
            }
        }
    }
}
