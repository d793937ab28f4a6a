/*
 * Helpers shared by the query web controllers. They read a named value from the request or the
 * action context in a fixed order of precedence, optionally accept it only when it is a GUID, read
 * appSettings, and quote text for SQL string literals. All members are static, and the constructor
 * does nothing.
 */
using System;
using System.Configuration;

namespace SolraDex.Query.Web.Controller
{
    public class QueryWebCommon
    {
        public QueryWebCommon()
        {
        }
        /// <summary>
        /// Precedence is query string, then posted form, then form.Ctx; the first non-empty value
        /// wins, and "" is returned when none has one. In the first two cases the value comes from
        /// the request indexer, which itself searches the query string before the form.
        /// </summary>
        public static string GetContextValue(System.Web.HttpRequest request, SolraDex.ezWeb.Action.ActionForm form, string KeyWord)
        {

            if ((request.QueryString[KeyWord] + "") != "")
            {
                return request[KeyWord] + "";
            }
            else
                if ((request.Form[KeyWord] + "") != "")
                {
                    return request[KeyWord] + "";
                }
                else
                    if ((form.Ctx.Get(KeyWord) + "") != "")
                    {
                        return form.Ctx.Get(KeyWord) + "";
                    }
                    else
                    {
                        return "";
                    }
        }


        /// <summary>
        /// Same lookup with the parameters swapped to select the other precedence: form.Ctx first,
        /// then query string, then posted form.
        /// </summary>
        public static string GetContextValue(SolraDex.ezWeb.Action.ActionForm form, System.Web.HttpRequest request, string KeyWord)
        {

            if ((form.Ctx.Get(KeyWord) + "") != "")
            {
                return form.Ctx.Get(KeyWord) + "";
            }
            else
                if ((request.QueryString[KeyWord] + "") != "")
                {
                    return request[KeyWord] + "";
                }
                else
                    if ((request.Form[KeyWord] + "") != "")
                    {
                        return request[KeyWord] + "";
                    }
                    else
                    {
                        return "";
                    }
        }

        /// <summary>
        /// Uses the request-first order, then discards anything IsGuid rejects, so a value that is
        /// present but is not a GUID comes back as "".
        /// </summary>
        public static string GetContextValue_GUID(System.Web.HttpRequest request, SolraDex.ezWeb.Action.ActionForm form, string KeyWord)
        {
            string StrContextValue = "";
            if ((request.QueryString[KeyWord] + "") != "")
            {
                StrContextValue = request[KeyWord] + "";
            }
            else if ((request.Form[KeyWord] + "") != "")
            {
                StrContextValue = request[KeyWord] + "";
            }
            else if ((form.Ctx.Get(KeyWord) + "") != "")
            {
                StrContextValue = form.Ctx.Get(KeyWord) + "";
            }
            else
            {
                StrContextValue = "";
            }
            if (IsGuid(StrContextValue))
                return StrContextValue;
            else
                return "";

        }

        /// <summary>
        /// Context-first variant of the GUID lookup. A non-GUID value in the context is not
        /// replaced by a GUID from the request; the method returns "" instead.
        /// </summary>
        public static string GetContextValue_GUID(SolraDex.ezWeb.Action.ActionForm form, System.Web.HttpRequest request, string KeyWord)
        {
            string StrContextValue = "";
            if ((form.Ctx.Get(KeyWord) + "") != "")
            {
                StrContextValue = form.Ctx.Get(KeyWord) + "";
            }
            else if ((request.QueryString[KeyWord] + "") != "")
            {
                StrContextValue = request[KeyWord] + "";
            }
            else if ((request.Form[KeyWord] + "") != "")
            {
                StrContextValue = request[KeyWord] + "";
            }
            else
            {
                StrContextValue = "";
            }
            if (IsGuid(StrContextValue))
                return StrContextValue;
            else
                return "";
        }

        public static bool IsGuid(string value)
        {
            return SolraDex.Query.Data.QueryCommon.IsGuid(value);
        }

        /// <summary>
        /// An empty key returns "" without reading configuration, and a missing key also gives "",
        /// because null + "" is "".
        /// </summary>
        public static string GetConfigValue(string keyname)
        {
            string tmp = "";
            tmp = keyname == "" ? "" : ConfigurationSettings.AppSettings[keyname] + "";
            return tmp;
        }

        //转义SQL字符串常量中的单引号
        internal static string EscapeSql(string value)
        {
            // Doubles each single quote so the text stays inside a quoted SQL literal; for
            // example, it's becomes it''s, and null becomes "".
            return value == null ? "" : value.Replace("'", "''");
        }
    }
}
