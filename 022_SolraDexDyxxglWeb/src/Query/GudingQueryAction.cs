/*
 * Prepares the fixed-query page. It loads the query template types through the DAO and hands them
 * to the template as all. defaultKey is passed through when present. Before forwarding to success,
 * it makes sure the session holds a DataSource under ds.
 */
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.FormDesign.Data;
using System.Collections;
using NVelocity;
using System;
using System.Collections.Generic;
using System.Web;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Web.Controller;

namespace SolraDex.Dyxxgl.Web.Query
{
    class GudingQueryAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            BAP_CT_QUERY_TEMPLATE_TYPEDAO dao = new BAP_CT_QUERY_TEMPLATE_TYPEDAO();
            IList all = dao.GetBAP_CT_QUERY_TEMPLATE_TYPEOfQuery();

            string defaultKey = QueryWebCommon.GetContextValue(form, request, "defaultKey");

            // An empty or missing defaultKey leaves the context key unset instead of putting an
            // empty value.
            if (!string.IsNullOrEmpty(defaultKey))
            {
                form.Ctx.Put("defaultKey", defaultKey);
            }

            //初始化Session中的查询条件
            if (HttpContext.Current.Session["ds"] == null)
            {
                // The object is created only when absent, so later requests in the same session
                // keep and reuse the stored query state.
                HttpContext.Current.Session["ds"] = new SolraDex.Dyxxgl.Data.DataSource();
            }
            form.Ctx.Put("all", all);
            return mapping.FindForward("success");
        }
    }
}
