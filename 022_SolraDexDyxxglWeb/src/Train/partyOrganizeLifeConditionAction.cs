using System;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

namespace SolraDex.Dyxxgl.Web.Train
{
    /// <summary>
    /// Shows the condition page; it only forwards to "success".
    /// </summary>
    class partyOrganizeLifeConditionAction: SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            return mapping.FindForward("success");
        }
    }
}
