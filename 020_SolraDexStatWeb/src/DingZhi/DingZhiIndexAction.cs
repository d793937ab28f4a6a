/*
 * Serves the report customization page by forwarding straight to the success view without reading
 * the request.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

namespace SolraDex.Stat.Web.DingZhi
{
    /// <summary>
    /// 定制表页面
    /// </summary>
    class DingZhiIndexAction : Action
    {
        public DingZhiIndexAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            return mapping.FindForward( "success" );
        }
    }
}
