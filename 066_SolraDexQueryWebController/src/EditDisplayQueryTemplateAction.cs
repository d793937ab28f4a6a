/*
 * Prepares the edit page for a display query template. When type is Modify, it loads the template
 * named by TemplateId and puts it into the context, or forwards to failure when no id is given.
 * Any other type goes straight to success with no template, for a new entry.
 */
using System;
using System.Web;
using NVelocity.Context;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.BAP.Util;
using SolraDex.Query.Data;

namespace SolraDex.Query.Web.Controller
{
    class EditDisplayQueryTemplateAction : SolraDex.ezWeb.Controller.Action
    {
        public EditDisplayQueryTemplateAction() { }
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string type = request["type"] ?? "";
            if (type == "Modify")
            {
                BAP_QUERY_DISPLAY_TEMPLATEDAO dao = new BAP_QUERY_DISPLAY_TEMPLATEDAO();

                // A null or empty TemplateId under Modify ends the request with the failure
                // forward before anything is loaded.
                if ((request["TemplateId"] ?? "") != "")
                {
                    BAP_QUERY_DISPLAY_TEMPLATE templatemodel = dao.GetBAP_QUERY_DISPLAY_TEMPLATE(request["TemplateId"].ToString());

                    form.Ctx.Put("template", templatemodel);


                }
                else
                {
                    return mapping.FindForward("failure");
                }
            }

            return mapping.FindForward("success");
        }
    }
}
