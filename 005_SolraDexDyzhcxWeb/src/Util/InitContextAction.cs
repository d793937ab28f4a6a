/*
 * Before delegating to the base action, puts an empty string under "logger" in the form context
 * when a form is present.
 */
using System;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Dyzhcx.Data;
using System.Web;

namespace SolraDex.Dyzhcx.Web.Util
{
    /// <summary>
    /// 初始化Context动作  将配置数据添加到Context中
    /// </summary>
    public class InitContextAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form,
                                              ActionMapping mapping)
        {
            if (form != null)
            {
                form.Ctx.Put("logger", "");
            }

            // Returns whatever forward the base action chooses.
            return base.Execute(request, response, form, mapping);
        }
        
    }
}
