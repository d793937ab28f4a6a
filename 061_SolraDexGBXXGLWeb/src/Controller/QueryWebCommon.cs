/*
 * Static helpers that look up a named value in the query string, the posted form, or the action's
 * view context, each with its own fixed order of precedence. The GUID variants accept a value only
 * when it passes IsGuid. All of them return an empty string rather than null when nothing usable
 * is found. GetConfigValue reads app settings with the same empty-string rule.
 */
namespace SolraDex.GBXXGL.Web.Controller
{
    using System;
    using System.CodeDom;
    using System.Web;
    using System.Web.UI.WebControls;
    using SolraDex.ezWeb.Action;
    using NVelocity.Context;
    using System.Data.SqlClient;
    using System.Configuration;
    using SolraDex.BAP.Util;
    using SolraDex.BAP.Util.Extentions;

    public class QueryWebCommon
    {

        public static string GetContextValue(System.Web.HttpRequest request, string KeyWord)
        {
            
            // The two branch tests only decide whether a non-empty value exists. Both branches
            // return request[KeyWord], which ASP.NET looks up in the query string, then the form,
            // then cookies and server variables.
            if ((request.QueryString[KeyWord] ?? "") != "")
            {
                return request[KeyWord] ?? "";
            }
            else if ((request.Form[KeyWord] ?? "") != "")
            {
                return request[KeyWord] ?? "";
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// A non-empty value already in form.Ctx wins over anything in the request. string.Concat
        /// turns a missing context entry into "".
        /// </summary>
        public static string GetContextValue(SolraDex.ezWeb.Action.ActionForm form, System.Web.HttpRequest request, string KeyWord)
        {
            if (string.Concat(form.Ctx.Get(KeyWord)) != "")
            {
                return string.Concat(form.Ctx.Get(KeyWord));
            }
            else if ((request.QueryString[KeyWord] ?? "") != "")
            {
                return request[KeyWord] ?? "";
            }
            else if ((request.Form[KeyWord] ?? "") != "")
            {
                return request[KeyWord] ?? "";
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// This overload checks the request first and the context last. The chosen value is
        /// returned only when IsGuid accepts it, otherwise "".
        /// </summary>
        public static string GetContextValue_GUID(System.Web.HttpRequest request, ActionForm form, string KeyWord)
        {
            string strtemp = "";
            if ((request.QueryString[KeyWord] ?? "") != "")
            {
                strtemp = request[KeyWord] ?? "";
            }
            else if ((request.Form[KeyWord] ?? "") != "")
            {
                strtemp = request[KeyWord] ?? "";
            }
            else if (string.Concat(form.Ctx.Get(KeyWord)) != "")
            {
                strtemp = string.Concat(form.Ctx.Get(KeyWord));
            }
            else
            {
                strtemp = "";
            }

            if (IsGuid(strtemp))
            {
                return strtemp;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// The argument order selects the context-first lookup, matching the second
        /// GetContextValue, before the same GUID check.
        /// </summary>
        public static string GetContextValue_GUID(ActionForm form, System.Web.HttpRequest request, string KeyWord)
        {
            string strtemp = "";
            if (string.Concat(form.Ctx.Get(KeyWord)) != "")
            {
                strtemp = string.Concat(form.Ctx.Get(KeyWord));
            }
            else if ((request.QueryString[KeyWord] ?? "") != "")
            {
                strtemp = request[KeyWord] ?? "";
            }
            else if ((request.Form[KeyWord] ?? "") != "")
            {
                strtemp = request[KeyWord] ?? "";
            }
            else
            {
                strtemp = "";
            }

            if (IsGuid(strtemp))
            {
                return strtemp;
            }
            else
            {
                return "";
            }
        }


        /// <summary>
        /// Delegates the format check to the IsGuid string extension.
        /// </summary>
        public static bool IsGuid(string value)
        {
            return value.IsGuid();
        }

        public static string GetConfigValue(string keyname)
        {
            string strReturn = "";

            // An empty key returns "" without reading settings. A key that is not configured also
            // returns "".
            strReturn = keyname != "" ? ConfigurationSettings.AppSettings[keyname] ?? "" : "";

            return strReturn;
        }

    }
}
