using System;

namespace SolraDex.Dyzhcx.Web.Common.Query
{
    class searchInfoAction:SolraDex.ezWeb.Controller.Action
    {
        public override SolraDex.ezWeb.Action.ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, SolraDex.ezWeb.Action.ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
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
            form.Ctx.Put("fd_D01_jianchengorpinyin", SerachInfo);
            form.Ctx.Put("fd_A01_A0101", SerachInfo);
            form.Ctx.Put("fd_IsHanzi", is_hanzi);
            form.Ctx.Put("searchClass", searchclass);
            return mapping.FindForward("success");
        }
    }
}
