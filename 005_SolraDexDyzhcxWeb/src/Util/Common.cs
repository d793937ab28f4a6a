/*
 * Looks up a named value in the action context and the HTTP request, through overloads that differ
 * only in which source wins. Parameter order decides precedence: the request-first overloads try
 * the query string, then the posted form, then the context, while the form-first overloads try the
 * context first. The _GUID variants do the same lookup and then blank out anything IsGuid rejects.
 */
using System.Data.SqlClient;
using NVelocity;
using System.Xml.Serialization;
using SolraDex.BAP.Util;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

using NVelocity.Context;
using NVelocity.App;


using System.Web;
using System.Web.Security;
using SolraDex.Dyxxgl.Data;

namespace SolraDex.Dyzhcx.Web.Util
{
	public class Common
	{
        public  static string GetContextValue(HttpRequest request, ActionForm form, string KeyWord)
        {

            // Appending "" turns null into an empty string, so an absent key and an empty value
            // are treated alike and fall through to the next source.
            if (request.QueryString[KeyWord] + "" != "")
            {
                // The request indexer searches the query string and then the form.
                return request[KeyWord] + "";
            }
            else if (request.Form[KeyWord] + "" != "")
            {
                return request[KeyWord] + "";
            }
            else if (form.Ctx.Get(KeyWord) + "" != "")
            {
                return form.Ctx.Get(KeyWord) + "";
            }
            else
            {
                // When no source has a value the result is an empty string, never null.
                return "";
            }
        }

        public static string GetContextValue(ActionForm form, HttpRequest request, string KeyWord)
        {
            // Here a non-empty context value overrides any value in the request.
            if (form.Ctx.Get(KeyWord) + "" != "")
            {
                return form.Ctx.Get(KeyWord) + "";
            }
            else if (request.QueryString[KeyWord] + "" != "")
            {
                return request[KeyWord] + "";
            }
            else if (request.Form[KeyWord] + "" != "")
            {
                return request[KeyWord] + "";
            }
            else
            {
                return "";
            }
        }
        public static string GetContextValue_GUID(HttpRequest request, ActionForm form, string KeyWord)
        {
            string returnValue="";
            if (request.QueryString[KeyWord] + "" != "")
            {
                returnValue= request[KeyWord] + "";
            }
            else if (request.Form[KeyWord] + "" != "")
            {
                returnValue= request[KeyWord] + "";
            }
            else if (form.Ctx.Get(KeyWord) + "" != "")
            {
                returnValue= form.Ctx.Get(KeyWord) + "";
            }
            else
            {
                returnValue= "";
            }
            // A value that fails the check, such as "abc", comes back as an empty string, so
            // callers get either a GUID or nothing.
            if (IsGuid(returnValue))
            {
                return returnValue;
            }
            else
            {
                return "";
            }
        }

        public static string GetContextValue_GUID(ActionForm form, HttpRequest request, string KeyWord)
        {
            string returnValue = "";
            if (form.Ctx.Get(KeyWord) + "" != "")
            {
                returnValue = form.Ctx.Get(KeyWord) + "";
            }
            else if (request.QueryString[KeyWord] + "" != "")
            {
                returnValue = request[KeyWord] + "";
            }
            else if (request.Form[KeyWord] + "" != "")
            {
                returnValue = request[KeyWord] + "";
            }
            else
            {
                returnValue = "";
            }
            if (IsGuid(returnValue))
            {
                return returnValue;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// 判断一个字符串是不是Guid格式的内容
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
		public static bool IsGuid(string value)
		{
			return QueryCommon.IsGuid(value);
		}
	}
}
