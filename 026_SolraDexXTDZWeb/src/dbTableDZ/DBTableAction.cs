/*
 * Defines a web action that does no work and always forwards to its success mapping.
 */
using System;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Web;

namespace SolraDex.XTDZ.Web.dbTableDZ
{
    public class DBTableAction : SolraDex.ezWeb.Controller.Action
    {

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            return mapping.FindForward("success");
        }
    }
}
