/*
 * Two overloads look up a named value in the request and in the action form's context. They differ
 * only in which source wins, and the argument order (request first or form first) selects that
 * priority.
 */
using System.Web;
using SolraDex.ezWeb.Controller;
using NVelocity;
using SolraDex.ezWeb.Action;

namespace SolraDex.GBXXGL.Web.Controller
{
    public class WebCommon
    {
        //新版，两层查询
        public static string GetContextValue(HttpRequest request, ActionForm form, string KeyWord)
        {
            // request[KeyWord] then returns the query string value, since the indexer checks
            // QueryString before Form.
            if ((request.QueryString[KeyWord] ?? "") != "")
            {
                return request[KeyWord] ?? "";
            }
            else if ((request.Form[KeyWord] ?? "") != "")
            {
                return request[KeyWord] ?? "";
            }
            else if ((form.Ctx.Get(KeyWord) + "") != "")
            {
                return form.Ctx.Get(KeyWord) + "";
            }
            else
            {
                return "";
            }
        }

        //反序的编排方式
        public static string GetContextValue( ActionForm form, HttpRequest request, string KeyWord)
        {
            // Concatenating with "" turns a missing context entry into an empty string, so absent
            // and empty are treated alike.
            if ((form.Ctx.Get(KeyWord) + "") != "")
            {
                return form.Ctx.Get(KeyWord) + "";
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
    }
}
