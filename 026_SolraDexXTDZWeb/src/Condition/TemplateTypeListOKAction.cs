/*
 * Does no work of its own: Execute ignores the request and form and always forwards to the
 * "success" mapping.
 */
using System;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using NVelocity.Context;
using SolraDex.XTDZ.Data.OutPutDZ;


namespace SolraDex.XTDZ.Web.Condition
{
    public class TemplateTypeListOKAction: SolraDex.ezWeb.Controller.Action
    {
        public TemplateTypeListOKAction()
            : base()
        {

        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            return mapping.FindForward("success");

        }
    }
}
