/*
 * Looks up a named value across the query string, the posted form and the action context. Argument
 * order selects one of two orders of precedence, and the _GUID variants keep the value only if it
 * parses as a Guid. Each lookup appends "", so a missing (null) value counts the same as an empty
 * one and the result is never null.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

namespace SolraDex.OrgTree.Web
{ 
	/// <summary>
	/// QueryWebCommon 的摘要说明: 取得上下文的值 
	/// </summary>
	public class QueryWebCommon
	{

        /// <summary>
        /// 在request,form,context中取得值
        /// </summary>
        /// <param name="request"></param>
        /// <param name="KeyWord"></param>
        /// <returns></returns>
        public static string GetContextValue(HttpRequest request, ActionForm form, string KeyWord)
        {
            if ((request.QueryString[KeyWord] + "") != "")
            {
                // The return uses request[KeyWord] rather than QueryString. HttpRequest's indexer
                // checks the query string first, so here it yields the query-string value.
                return (request[KeyWord] + "");
            }
            else if ((request.Form[KeyWord] + "") != "")
            {
                return (request[KeyWord] + "");
            }
            else if ((form.Ctx.Get(KeyWord) + "") != "")
            {
                return (form.Ctx.Get(KeyWord) + "");
            }
            else
            {
                return "";
            }
        }
		/// <summary>
		/// Same sources in the opposite order, so a non-empty context value wins over the request.
		/// For example, context "5" and query "7" give "5", where the other overload gives "7".
		/// </summary>
		public static string GetContextValue(ActionForm form,HttpRequest request, string KeyWord)
		{
			if((form.Ctx.Get(KeyWord)+"")!="")
			{
				return (form.Ctx.Get(KeyWord) + "");
			}
			else if ((request.QueryString[KeyWord] + "") != "")
			{
				return (request[KeyWord] + "");
			}
			else if ((request.Form[KeyWord] + "") != "")
			{
				return (request[KeyWord] + "");
			}
			else
			{
				return "";
			}
		}

        public static string GetContextValue_GUID(HttpRequest request, ActionForm form, string KeyWord)
        {
            string strTemp = "";
            if ((request.QueryString[KeyWord] + "") != "")
            {
                strTemp = (request[KeyWord] + "");
            }
            else if ((request.Form[KeyWord] + "") != "")
            {
                strTemp = (request[KeyWord] + "");
            }
            else if ((form.Ctx.Get(KeyWord) + "") != "")
            {
                strTemp = (form.Ctx.Get(KeyWord) + "");
            }
            else
            {
                strTemp = "";
            }
            // A value that is not a Guid, including the empty string, becomes "", so callers only
            // need to test for "".
            if (IsGuid(strTemp))
            {
                return strTemp;
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// 想上下文中取GUID 类型数据
        /// </summary>
        /// <param name="form"></param>
        /// <param name="request"></param>
        /// <param name="KeyWord"></param>
        /// <returns></returns>
		public static string GetContextValue_GUID(ActionForm form,HttpRequest request, string KeyWord)
		{
			string strTemp = "";
			if((form.Ctx.Get(KeyWord)+"")!="")
			{
				strTemp = (form.Ctx.Get(KeyWord) + "");
			}
			else if ((request.QueryString[KeyWord] + "") != "")
			{
				strTemp = (request[KeyWord] + "");
			}
			else if ((request.Form[KeyWord] + "") != "")
			{
				strTemp = (request[KeyWord] + "");
			}
			else
			{
				strTemp = "";
			}
			
			if (IsGuid(strTemp))
			{
				return strTemp;
			}
			else
			{
				return "";
			}

			
		}

		/// <summary>
		/// 判断是否为GUID
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static bool IsGuid(string value)
		{
			// Returns true only when the Guid constructor accepts the text. Any exception, such as
			// for an empty, null or badly formed string, clears value and gives false.
			try
			{
				Guid guid=new Guid(value);
			}
			catch(Exception ex)
			{
				value="";
			}
			if(value=="")
				return false;
			else
				return true;
		}
		//取配置文件中的值
		public static string GetConfigValue(string keyname)
		{
			string value="";
			// An empty key name short-circuits to "". A missing setting also gives "", because
			// null plus "" is an empty string.
			if(keyname!="")
			{
				value=(System.Configuration.ConfigurationSettings.AppSettings [keyname]+"");
			}
			else
			{
				value="";
			}
			return value;
		}
	}
}
