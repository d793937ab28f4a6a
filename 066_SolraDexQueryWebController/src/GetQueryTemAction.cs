/*
 * URL-decodes the temid, disid and urlIn context values and joins urlIn, temid and ".htm" into
 * urltemp for the view; the action always forwards to success.
 */
using System;
using System.Web;
using NVelocity.Context;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.BAP.Util;


namespace SolraDex.Query.Web.Controller
{
    class GetQueryTemAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            String temid = HttpUtility.UrlDecode(QueryWebCommon.GetContextValue(form, request, "temid"));//查询联动ID
            String disid = HttpUtility.UrlDecode(QueryWebCommon.GetContextValue(form, request, "disid"));//查询结果集ID
            string urlIn = HttpUtility.UrlDecode(QueryWebCommon.GetContextValue(form, request, "urlIn"));
            // The pieces are joined as they are, e.g. urlIn "/q/" and temid "abc" give
            // "/q/abc.htm"; urlIn needs its own trailing separator.
            String url = urlIn + temid + ".htm";//设置
            form.Ctx.Put("urltemp", url);
            return mapping.FindForward("success");
        }
    }
}
