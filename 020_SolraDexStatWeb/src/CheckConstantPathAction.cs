/*
 * Checks that the module configuration at ModuleConfig.ModulePath can be loaded. The outcome,
 * either the text success or the exception message, is put into the context as result, and the
 * success forward is always returned.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Config;
using SolraDex.ezWeb.Controller;

namespace SolraDex.Stat.Web
{
    class CheckConstantPathAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            String result = "success";

            ModuleConfig moduleConfig = new ModuleConfig();
            try
            {
                moduleConfig.ConfigModule(ModuleConfig.ModulePath);
            }
            catch (Exception ex)
            {
                result = ex.Message;
            }

            form.Ctx.Put("result", result);

            return mapping.FindForward("success");
        }
    }
}
