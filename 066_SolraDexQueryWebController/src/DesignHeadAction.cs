/*
 * Loads the query template type list through BAP_CT_QUERY_TEMPLATE_TYPEDAO, puts it into the form
 * context under "types" for the view, then forwards to "success".
 */
using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.Query.Data;

namespace SolraDex.Query.Web.Controller
{
    class DesignHeadAction : Action
    {
        public override ActionForward Execute
            (HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // 获取查询模块表格名称      
            BAP_CT_QUERY_TEMPLATE_TYPEDAO bctType = new BAP_CT_QUERY_TEMPLATE_TYPEDAO();
            form.Ctx.Put("types", bctType.GetBAP_CT_QUERY_TEMPLATE_TYPE());

            return mapping.FindForward("success");
        }
    }
}
