/*
 * Stores the template id for the design page in the session and clears FldList, so a field list
 * left from an earlier design does not carry over.
 */
using System;
using System.Web;
using SolraDex.Query.Data;
using SolraDex.GBXXGL.Web;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

namespace SolraDex.Query.Web.Controller
{
    public class TemplateDesignAction : SolraDex.ezWeb.Controller.Action
    {
        public TemplateDesignAction() { }
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Concatenating "" turns a missing parameter into an empty string, which selects the
            // fixed default template.
            String templateId = request.QueryString["templateId"] + "";
            if (templateId == "")
                templateId = "A882BBF6-80FC-463C-9D63-1220FDF5EEA1";

            HttpContext.Current.Session["templateId"] = null;
            HttpContext.Current.Session["templateId"] = templateId;
            HttpContext.Current.Session["FldList"] = null;
            return mapping.FindForward("success");

        }

    }
}
