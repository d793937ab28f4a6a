/*
 * Reads a named request value from the query string, the posted form or the form context. The two
 * overloads differ only in their order of precedence. A null value comes back as an empty string
 * because of the + "" concatenation.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;

namespace SolraDex.DataMoveObbevik.Web
{
    public class WebCommon
    {
        /// <summary>
        /// Query string first, then posted form, then context. The value returned is
        /// request[KeyWord], which looks in the query string before the form.
        /// </summary>
        public static string GetContextValue(HttpRequest request,ActionForm form, string KeyWord)
        {
            if (request.QueryString[KeyWord] + "" != "")
            {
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
                return "";
            }
        }
        /// <summary>
        /// Context first, then query string, then form. Any value containing "$" is returned as
        /// empty, which callers treat as missing.
        /// </summary>
        public static string GetContextValue(ActionForm form, HttpRequest request, string KeyWord)
        {
            if (form.Ctx.Get(KeyWord) + "" != "")
            {
                
                if (form.Ctx.Get(KeyWord).ToString().IndexOf("$") != -1)
                    return "";
                else
                    return form.Ctx.Get(KeyWord) + "";

            }
            else if (request.QueryString[KeyWord] + "" != "")
            {
                if (request[KeyWord].ToString().IndexOf("$") != -1)
                    return "";
                else
                    return request[KeyWord] + "";
            }
            else if (request.Form[KeyWord] + "" != "")
            {
                if (request[KeyWord].ToString().IndexOf("$") != -1)
                    return "";
                else
                    return request[KeyWord] + "";
            }
            else
            {
                return "";
            }
        }
    }
}
