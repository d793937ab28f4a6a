/*
 * Prepares the search page: takes the search text, search class and fd_IsHanzi flag from the
 * request, falling back to values kept in the context, and stores them along with the organisation
 * list and the available search templates.
 */
using System;

namespace SolraDex.Dyzhcx.Web.Common.Query
{
    class searchInfoAction:SolraDex.ezWeb.Controller.Action
    {
        public override SolraDex.ezWeb.Action.ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            // Each value prefers the request and reads the context only when the request value is
            // missing or empty.
            string SerachInfo = string.Concat(request["searchinfo"], "");
            if (SerachInfo == "")
            {
                SerachInfo = string.Concat(form.Ctx.Get("searchinfo"), "");
            }
            string searchclass = string.Concat(request["searchClass"], "");
            if (searchclass == "")
            {
                searchclass = string.Concat(form.Ctx.Get("searchClass"), "");
            }
            string is_hanzi = string.Concat(request["fd_IsHanzi"], "");
            if (is_hanzi == "")
            {
                is_hanzi = string.Concat(form.Ctx.Get("fd_IsHanzi"), "");
            } 
            // The same search text is stored under both field keys, so the conditions on both
            // fields receive it.
            form.Ctx.Put("fd_D01_jianchengorpinyin", SerachInfo);
            form.Ctx.Put("fd_A01_A0101", SerachInfo);
            form.Ctx.Put("fd_IsHanzi", is_hanzi);
            form.Ctx.Put("searchClass", searchclass);
            // the node's organisations to search in, and the search templates (type dyzhcx_search) with their display templates
            form.Ctx.Put("organs", InfoQueryAction.NodeOrgans());
            // The inner join on the relation table keeps only templates that have a default
            // display template; @CodeValue is bound as a parameter.
            form.Ctx.Put("templates", SolraDex.Dyxxgl.Data.DataSource.ExecuteQuery("select t.TemplateID, t.TemplateName, t.GroupId, t.WhereSQL, r.DisplayTemplateID from BAP_QUERY_TEMPLATE t inner join BAP_CT_QUERY_TEMPLATE_TYPE c on c.CodeID = t.TypeID inner join BAP_QUERY_TEMPLATE_RELATION r on r.TemplateID = t.TemplateID and r.IsDefault = 1 where c.CodeValue = @CodeValue order by t.PIndex",
                System.Data.CommandType.Text, new[] { new System.Data.SqlClient.SqlParameter("@CodeValue", "dyzhcx_search") }));
            return mapping.FindForward("success");
        }
    }
}
