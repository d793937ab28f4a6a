/*
 * A ready-made action for mappings that only need to show a page: it returns the mapping's
 * "success" forward, or null if none is configured.
 */
using System;
using System.Web;

namespace SolraDex.ezWeb.Action
{
    public class SuccessAction : SolraDex.ezWeb.Controller.Action
    {

        public SuccessAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response,
         ActionForm form, ActionMapping mapping)

        {
            return mapping.FindForward("success");
        }
    }
}
