/*
 * Opens the logic-expression design page for one query template, putting its id, name and
 * description into the form context.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Query.Data;

namespace SolraDex.Query.Web.Controller
{
    /// <summary>
    /// 模板逻辑表达式设计页面
    /// </summary>
    public class TemplateLogicDesignAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            //模板实体
            BAP_QUERY_TEMPLATE template = new BAP_QUERY_TEMPLATE();

            //模板DAO
            BAP_QUERY_TEMPLATEDAO templateDao = new BAP_QUERY_TEMPLATEDAO();
            
            //获取模板编码
            string templateId = request.QueryString["templateId"] ?? "";

            // Without "templateId" in the query string, nothing is loaded or put, and the page
            // still gets "success".
            if (templateId != "")
            {
                //根据编码获取模板记录
                template = templateDao.GetBAP_QUERY_TEMPLATE(templateId);
                // The id is passed on exactly as given in the query string; the name and
                // description come from the loaded record.
                form.Ctx.Put("templateId", templateId);
                form.Ctx.Put("templateName", template.TemplateName);
                form.Ctx.Put("templateDesc", template.Template_Desc);

            }
            return mapping.FindForward("success");
        }
    }
}
