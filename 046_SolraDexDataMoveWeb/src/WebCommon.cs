/*
 * Lets actions read a named parameter from the query string, the posted form or the form's
 * Velocity context, always as a string and never null. The two overloads differ only in
 * precedence, chosen by argument order. Request-first checks the query string, then the form, then
 * the context. Form-first checks the context before the request.
 */
using SolraDex.ezWeb.Action;
using NVelocity.Context;

namespace SolraDex.DataMove.Web
{
    public class WebCommon
    {
        /// <summary>
        /// 由jsp传入且在action中接收的参数获取方式
        /// 会从request取值
        /// 也会从velocity context 取值 
        /// </summary>
        /// <param name="request"></param>
        /// <param name="form"></param>
        /// <param name="KeyWord"></param>
        /// <returns></returns>
        public static string GetContextValue(System.Web.HttpRequest request, ActionForm form, string KeyWord)
        {
            // An empty value counts as missing, so the lookup falls through to the next source.
            if ((request.QueryString[KeyWord] ?? "") != "")
            {
                return request[KeyWord] ?? "";
            }

            if ((request.Form[KeyWord] ?? "") != "")
            {
                return request[KeyWord] ?? "";
            }

            // Adding "" turns a missing context entry (null) into an empty string, so missing and
            // empty are treated alike.
            if (("" + form.Ctx.Get(KeyWord)) != "")
            {
                return "" + form.Ctx.Get(KeyWord);
            }

            return "";
        }

        /// <summary>
        /// 自己写的action中从request或velocity context 获取参数的方法。
        /// </summary>
        /// <param name="form"></param>
        /// <param name="request"></param>
        /// <param name="KeyWord"></param>
        /// <returns></returns>
        public static string GetContextValue(ActionForm form, System.Web.HttpRequest request, string KeyWord)
        {
            {
                // The context wins here, so a value an earlier step put in form.Ctx overrides the
                // same key in the request. Every action in this document calls this overload.
                if (("" + form.Ctx.Get(KeyWord)) != "")
                {
                    return "" + form.Ctx.Get(KeyWord);
                }
                else
                {
                    if ((request.QueryString[KeyWord] ?? "") != "")
                    {
                        return request[KeyWord] ?? "";
                    }
                    if ((request.Form[KeyWord] ?? "") != "")
                    {
                        return request[KeyWord] ?? "";
                    }
                    return "";
                }
            }
        }
    }
}
