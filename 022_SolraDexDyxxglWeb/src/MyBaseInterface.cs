/*
 * Supplies shared web helpers for the module. An action seeds the view context with helper values,
 * and a module configuration records the view and module paths in static fields. Static helpers
 * read a named parameter from the query string, the posted form or the action context. The two
 * GetContextValue overloads differ only in argument order, and that order sets the lookup
 * priority; the _GUID variants run the same lookup and then blank any value IsGuid rejects.
 * IsIdList is the check run on comma-separated ID text before that text is built into SQL.
 */
using System;
using System.Collections;
using System.Web;
using SolraDex.Dyxxgl.Data;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

namespace SolraDex.Dyxxgl.Web
{
    class Paste : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            //设置基本参数
            form.Ctx.Put("newLine", Environment.NewLine);
            // Each call creates a fresh empty Hashtable and a new Guid, so these values are not
            // shared between requests.
            form.Ctx.Put("hash", new Hashtable());
            form.Ctx.Put("guid", System.Guid.NewGuid());
            // Putting the action itself into the context lets whatever renders that context call
            // TrimTableName.
            form.Ctx.Put("this", this);
            Hashtable init = new Hashtable();

            return mapping.FindForward("success");
        }

        
        public string TrimTableName(string input)
        {
            // Removes every run of word characters followed by a dot, so "dbo.Users" becomes
            // "Users" and "db.dbo.T" becomes "T"; a name with no dot comes back unchanged.
            string result = System.Text.RegularExpressions.Regex.Replace(input, @"\w+\.", "");
            return result;
        }
    }
    class ModuleConfig: IModuleConfig
    {
        /// <summary>
        /// Both fields are static, so one value is shared by all instances in the app domain; they
        /// stay empty until ConfigModule runs, and each later call overwrites them.
        /// </summary>
        public static string ViewPath="";
        public static string ModulePath = "";
        //设置视图路径和模块路径
        public void ConfigModule(string modulePath)
        {
            // For "D:\site\mod" this yields "D:\site\mod\view"; the suffix is appended as plain
            // text, with no separator handling.
            ViewPath = modulePath + @"\view";
            ModulePath = modulePath;
        }
        
    }
    public class WebCommon
    {
        /// <summary>
        /// 取出参数值：没有任何优先级。
        /// </summary>
        /// <param name="request"></param>
        /// <param name="form"></param>
        /// <param name="KeyWord"></param>
        /// <returns></returns>
        public static string GetContextValue(HttpRequest request, ActionForm form, string KeyWord)
        {
            // A key whose value is empty counts as absent and falls through to the next source;
            // the result is read through the request indexer, which in ASP.NET searches
            // QueryString before Form.
            if ((request.QueryString[KeyWord] ?? "") != "")
            {
                return request[KeyWord] ?? "";
            }
            else if ((request.Form[KeyWord] ?? "") != "")
            {
                return request[KeyWord] ?? "";
            }
            else if (("" + form.Ctx.Get(KeyWord)) != "")
            {
                // Concatenating with "" turns a null context entry into "" and any other object
                // into its ToString text.
                return "" + form.Ctx.Get(KeyWord);
            }
            else
            {
                return "";
            }
        }  

        /// <summary>
            ///  取出参数值：Form优先级最高
            /// </summary>
            /// <param name="form"></param>
            /// <param name="request"></param>
            /// <param name="KeyWord"></param>
            /// <returns></returns>
        public static string GetContextValue(ActionForm form, HttpRequest request, string KeyWord)
        {
            // The context is checked first, so an entry placed by an earlier action wins over a
            // request parameter with the same name.
            if (("" + form.Ctx.Get(KeyWord)) != "")
            {
                return "" + form.Ctx.Get(KeyWord);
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
        /// 判断参数是否为GUID类型：没有任何优先级。
        /// </summary>
        /// <param name="request"></param>
        /// <param name="form"></param>
        /// <param name="KeyWord"></param>
        /// <returns></returns>
        public static string GetContextValue_GUID(HttpRequest request, ActionForm form, string KeyWord)
        {
            string result = "";
            if ((request.QueryString[KeyWord] ?? "") != "")
            {
                result = request[KeyWord] ?? "";
            }
            else if ((request.Form[KeyWord] ?? "") != "")
            {
                result= request[KeyWord] ?? "";
            }
            else if (("" + form.Ctx.Get(KeyWord)) != "")
            {
                result= "" + form.Ctx.Get(KeyWord);
            }
            else
            {
                result = "";
            }
            // A non-empty value that fails IsGuid is replaced by "", so callers cannot tell a
            // malformed value from a missing one.
            if (IsGuid(result))
                return result;
            else
                return "";
        }
        /// <summary>
            ///  判断参数是否为GUID类型：Form优先级最高
            /// </summary>
            /// <param name="form"></param>
            /// <param name="request"></param>
            /// <param name="KeyWord"></param>
            /// <returns></returns>
        public static string GetContextValue_GUID(ActionForm form, HttpRequest request, string KeyWord)
        {
            string result = "";
            if (("" + form.Ctx.Get(KeyWord)) != "")
            {
                result= "" + form.Ctx.Get(KeyWord);
            }
            else if ((request.QueryString[KeyWord] ?? "") != "")
            {
                result=request[KeyWord] ?? "";
            }
            else if ((request.Form[KeyWord] ?? "") != "")
            {
                result= request[KeyWord] ?? "";
            }
            else
            {
                result = "";
            }
            if (IsGuid(result))
                return result;
            else
                return "";
        }
        public static bool IsGuid(string value)
        {
            return QueryCommon.IsGuid(value);
        }

        /// <summary>
        /// 判断参数是否为逗号分隔的ID列表
        /// </summary>
        internal static bool IsIdList(string value)
        {
            // Accepts one or more comma-separated tokens, each a run of word characters and
            // hyphens, optionally in single quotes, with spaces allowed around the commas; "1,
            // 'a-b',7" passes, while "" (which is also what null becomes), "1;2" or "a b" fail.
            return System.Text.RegularExpressions.Regex.IsMatch(value ?? "", @"^\s*('[\w-]+'|[\w-]+)\s*(,\s*('[\w-]+'|[\w-]+)\s*)*$");
        }
    }
}
