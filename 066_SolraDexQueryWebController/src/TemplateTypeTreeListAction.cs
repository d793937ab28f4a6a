/*
 * Puts the top-level template type records into the form context as "TemplateList" for the
 * template type tree.
 */
using System;
using System.Collections;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Query.Data;

namespace SolraDex.Query.Web.Controller
{
    /// <summary>
    /// 模板树结构
    /// </summary>
    public class TemplateTypeTreeListAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form,
                                              ActionMapping mapping)
        {
            //显示父节点.独立查询

            BAP_CT_QUERY_TEMPLATE_TYPEDAO templateTypedao = new BAP_CT_QUERY_TEMPLATE_TYPEDAO();

            // The list comes straight from the DAO and uses no request input.
            IList template = templateTypedao.GetBAP_CT_QUERY_TEMPLATE_TYPE_PARENT();

            form.Ctx.Put("TemplateList", template);

            return mapping.FindForward("success");
        }
    }
}
