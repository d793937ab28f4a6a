/*
 * Reads a named value from the request or the ActionForm context and returns an empty string
 * instead of null. The two overloads differ in argument order, lookup order and filtering. The
 * (request, form) overload checks the query string, then posted form fields, then the context. The
 * (form, request) overload checks the context first and returns "" for any value containing $.
 */
using System;
using System.Web;

using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;


using SolraDex.GBXXGL.Data.DataMoveObbevik;

using Newtonsoft.Json;

namespace SolraDex.GBXXGL.Web.DataMoveObbevik
{
   public class WebCommon
    {
        public static string GetContextValue(HttpRequest request, ActionForm form, string KeyWord)
        {
            if ((request.QueryString[KeyWord] ?? "") != "")
            {
                // The query string and the posted form are only tested for presence. The returned
                // value comes from request[KeyWord], whose combined lookup checks the query string
                // first.
                return request[KeyWord] ?? "";
            }
            else if ((request.Form[KeyWord] ?? "") != "")
            {
                return request[KeyWord] ?? "";
            }
            else if (((form.Ctx.Get(KeyWord)) + "") != "")
            {
                // Appending "" turns the context object into text, and a null into "".
                return (form.Ctx.Get(KeyWord)) + "";
            }
            else
            {
                return "";

            }
        }

        /// <summary>
        /// 通过form获取值(防止velocit变量替换)
        /// </summary>
        public static string GetContextValue(ActionForm form, HttpRequest request, string KeyWord)
        {
            // A context value wins even when the request also carries the key, and any $ in it
            // yields "".
            if (((form.Ctx.Get(KeyWord)) + "") != "")
            {

                if (((form.Ctx.Get(KeyWord)) + "").ToString().IndexOf("$") != -1)
                {
                    return "";
                }
                else
                {
                    return (form.Ctx.Get(KeyWord)) + "";
                }
            }
            else if ((request.QueryString[KeyWord] ?? "") != "")
            {
                // When the query string and the form both hold the key, request[KeyWord] returns
                // the query-string value, so that value is the one tested for $.
                if (request[KeyWord].ToString().IndexOf("$") != -1)
                {
                    return "";
                }
                else
                {
                    return request[KeyWord] ?? "";
                }
            }
            else if ((request.Form[KeyWord] ?? "") != "")
            {
                if (request[KeyWord].ToString().IndexOf("$") != -1)
                {
                    return "";
                }
                else
                {
                    return request[KeyWord] ?? "";
                }
            }
            else
            {
                return "";

            }
        }


    }
}
