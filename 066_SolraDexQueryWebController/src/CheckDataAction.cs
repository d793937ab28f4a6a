/*
 * Reads the persons value from the form or request through the GUID-specific context reader, puts
 * it back into the form context under the same key for the view, and always forwards to success.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;


namespace SolraDex.Query.Web.Controller
{
    /// <summary>
    /// 功能：记录查询人员信息（检查数据专用）
    /// </summary>
    class CheckDataAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string persons = QueryWebCommon.GetContextValue_GUID(form, request, "persons");
            form.Ctx.Put("persons", persons);
            return mapping.FindForward("success");
        }
    }
}
