/*
 * Forwards straight to the "success" mapping without reading the request or filling the form
 * context, so the rendered page depends only on that mapping.
 */
using System;
using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.ezWeb.Controller;

namespace SolraDex.Stat.Web.MeldaLin
{
    /// <summary>
    /// ImportUnitAction 的摘要说明。
    /// </summary>
    class ImportUnitAction : SolraDex.ezWeb.Controller.Action
    {
        public ImportUnitAction()
        {
          
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            return mapping.FindForward("success");
        }
    }
}
