/*
 * Resolves which display template a browse home page should use and forwards to "success" or
 * "error". The query template id and display template id come from the form or the request. When
 * only the query template id is given, its linked display template id is looked up. The result
 * replaces any "displaytempid" already in the form context, so the next view reads the current
 * value.
 */
using System;
using System.Collections.Generic;
using System.Web;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Util;
using NVelocity.Context;
using SolraDex.Query.Data;

namespace SolraDex.Query.Web.Controller
{
    class QueryBrowseHomePageAction : Action
    {

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            #region 获取分页模版及首页模版
            string tempid = QueryWebCommon.GetContextValue_GUID(form, request, "tempid");
            string displaytempid = QueryWebCommon.GetContextValue_GUID(form, request, "displaytempid");
            if (tempid != "" && displaytempid == "")
            {
                BAP_QUERY_TEMPLATEDAO tdao = new BAP_QUERY_TEMPLATEDAO();
                displaytempid = tdao.GetBAP_QUERY_DISPLAY_TEMPLATEID(tempid);
            }
            #endregion

            #region 在cxt中设置变量
            if (string.Concat(form.Ctx.Get("displaytempid"))!="")
            {
                form.Ctx.Remove("displaytempid");
            }
            form.Ctx.Put("displaytempid", displaytempid);
            #endregion

            #region 设置forward值
            // "error" is chosen only when both ids are empty. A query template id on its own is
            // enough for "success", even if the lookup of its display template returned nothing.
            if (tempid.Equals(string.Empty) && displaytempid.Equals(string.Empty))
                return mapping.FindForward("error");
            else
                return mapping.FindForward("success");
            #endregion
        }
    }
        
}
