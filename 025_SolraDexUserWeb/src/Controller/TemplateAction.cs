/*
 * Handles the template-management request. It puts a new Input_Template into the context as "it"
 * for the view and always forwards to "success".
 */
using System;
using System.Security.Cryptography;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

using SolraDex.ezWeb.Log;
using SolraDex.ezWeb.Template;
using SolraDex.User.Data;

namespace SolraDex.User.Web.Controller
{
    /// <summary>
    /// 功能： 模板管理-取得电子公文模板。
    /// </summary>
    public class TemplateAction : SolraDex.ezWeb.Controller.Action
    {

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            string mark = "groupName";
            string groupName = (form.Ctx.Get(mark) + string.Empty);
            // A posted groupName replaces the value from the context; appending string.Empty turns
            // a null into "".
            if (request[mark] != null)
            {
                groupName = request[mark] + string.Empty;
            }
            form.Ctx.Put("it",new Input_Template());
            return mapping.FindForward("success");
        }
    }
}
