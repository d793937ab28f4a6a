/*
 * Loads the display template list from BAP_QUERY_DISPLAY_TEMPLATEDAO and passes it to the view as
 * "viewList". The request is not read, and the forward is always "success".
 */
using System;
using System.Collections.Generic;

namespace SolraDex.Query.Web.Controller
{
    using System.Collections;
    using System.Web;
    using SolraDex.ezWeb.Action;
    using SolraDex.ezWeb.Controller;
    using SolraDex.Query.Data;
    using NVelocity;
    using log4net;

    internal class ListQueryDisplayTemplateAction : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            BAP_QUERY_DISPLAY_TEMPLATEDAO dao = new BAP_QUERY_DISPLAY_TEMPLATEDAO();
            IList bap_query_display_template_list = dao.GetBAP_QUERY_DISPLAY_TEMPLATE();

            form.Ctx.Put("viewList", bap_query_display_template_list);
            return mapping.FindForward("success");
        }

    }

 
}
