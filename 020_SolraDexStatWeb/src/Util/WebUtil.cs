/*
 * Reads a named request parameter and falls back to the form context value when the request value
 * is empty.
 */
using SolraDex.ezWeb.Context;
using System.Web;

namespace SolraDex.Stat.Web.Util
{
    public class WebUtil
    {
        public static string GetWebPara(HttpRequest request, SolraDex.ezWeb.Action.ActionForm form, string name)
        {
            string result = request[name].ValueOrEmpty();
            if (result == "")
                result = form.Ctx.Get(name).ValueOrEmpty();
            return result;

        }
    }

}
