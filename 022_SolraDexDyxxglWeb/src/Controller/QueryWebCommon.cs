/*
 * Static helpers read a named value from the HTTP request or from an ActionForm's context and
 * return "" rather than null. Each pair of overloads differs only in parameter order, which sets
 * priority: request-first or form-context-first. The _GUID variants apply the same lookup and then
 * return "" unless QueryCommon.IsGuid accepts the value.
 */
using System;
using NVelocity;
using NVelocity.Context;
using NVelocity.App;
using NVelocity.Exception;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Dyxxgl.Data;
using System.Web;
using System.Xml.XPath;
using System.Web.SessionState;

namespace SolraDex.Dyxxgl.Web.Controller
{
    public class QueryWebCommon
    {
        #region 从request里取值
        /// <summary>
        /// 从request里取值
        /// </summary>
        /// <param name="request"></param>
        /// <param name="KeyWord"></param>
        /// <returns></returns>
        public static string GetContextValue(HttpRequest request, ActionForm form, string KeyWord)
        {
            // Only the query string is tested, but request[KeyWord] is returned; the ASP.NET
            // indexer searches QueryString, Form, Cookies and ServerVariables in that order.
            if ((request.QueryString[KeyWord] == null ? "" : request.QueryString[KeyWord]) != "")
            {
                return request[KeyWord] == null ? "" : request[KeyWord];
            }
            else if ((request.Form[KeyWord] == null ? "" : request.Form[KeyWord]) != "")
            {
                return request[KeyWord] == null ? "" : request[KeyWord];
            }
            else if (Convert.ToString(form.Ctx.Get(KeyWord)) != "")
            {
                return Convert.ToString(form.Ctx.Get(KeyWord));
            }
            else
            {
                return "";
            }
        }
        #endregion

        #region 从form里取值
        /// <summary>
        /// 从form里取值
        /// </summary>
        /// <param name="form"></param>
        /// <param name="request"></param>
        /// <param name="KeyWord"></param>
        /// <returns></returns>
        public static string GetContextValue(ActionForm form, HttpRequest request, string KeyWord)
        {
            // Form context wins here; request sources are checked only when it has no value.
            if (Convert.ToString(form.Ctx.Get(KeyWord)) != "")
            {
                return Convert.ToString(form.Ctx.Get(KeyWord));
            }
            else if ((request.QueryString[KeyWord] == null ? "" : request.QueryString[KeyWord]) != "")
            {
                return request[KeyWord] == null ? "" : request[KeyWord];
            }
            else if ((request.Form[KeyWord] == null ? "" : request.Form[KeyWord]) != "")
            {
                return request[KeyWord] == null ? "" : request[KeyWord];
            }
            else
            {
                return "";
            }
        }
        #endregion

        #region 从request里取值(GUID)
        /// <summary>
        /// 从request里取值(GUID)
        /// </summary>
        /// <param name="request"></param>
        /// <param name="KeyWord"></param>
        /// <returns></returns>
        public static string GetContextValue_GUID(HttpRequest request, ActionForm form, string KeyWord)
        {
            string value = "";
            if ((request.QueryString[KeyWord] == null ? "" : request.QueryString[KeyWord]) != "")
            {
                value = request[KeyWord] == null ? "" : request[KeyWord];
            }
            else if ((request.Form[KeyWord] == null ? "" : request.Form[KeyWord]) != "")
            {
                value = request[KeyWord] == null ? "" : request[KeyWord];
            }
            else if (Convert.ToString(form.Ctx.Get(KeyWord)) != "")
            {
                value = Convert.ToString(form.Ctx.Get(KeyWord));
            }
            else
            {
                value = "";
            }
            // Any value that is not accepted as a GUID, including "", comes back as "".
            if (IsGuid(value))
            {
                return value;
            }
            else
            {
                return "";
            }
        }
        #endregion

        #region 从form里取值(GUID)
        /// <summary>
        /// 从form里取值(GUID)
        /// </summary>
        /// <param name="request"></param>
        /// <param name="KeyWord"></param>
        /// <returns></returns>
        public static string GetContextValue_GUID(ActionForm form, HttpRequest request, string KeyWord)
        {
            string value = "";
            if (Convert.ToString(form.Ctx.Get(KeyWord)) != "")
            {
                value = Convert.ToString(form.Ctx.Get(KeyWord));
            }
            else if ((request.QueryString[KeyWord] == null ? "" : request.QueryString[KeyWord]) != "")
            {
                value = request[KeyWord] == null ? "" : request[KeyWord];
            }
            else if ((request.Form[KeyWord] == null ? "" : request.Form[KeyWord]) != "")
            {
                value = request[KeyWord] == null ? "" : request[KeyWord];
            }
            else
            {
                value = "";
            }
            if (IsGuid(value))
            {
                return value;
            }
            else
            {
                return "";
            }
        }
        #endregion

        #region 判断是否是GUID
        /// <summary>
        /// 判断是否是GUID
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsGuid(string value)
        {
            return QueryCommon.IsGuid(value);
        }
        #endregion
    }
}
