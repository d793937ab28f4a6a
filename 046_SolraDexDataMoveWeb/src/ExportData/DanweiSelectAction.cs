/*
 * Action with no logic of its own; it only forwards to the page mapped as success.
 */
using System;
using SolraDex.ezWeb.Action;
using SolraDex.DataMove.Data;
using SolraDex.ezWeb.Controller;

namespace SolraDex.DataMove.Web.ExportData
{
    class DanweiSelectAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            return mapping.FindForward("success");
        }
    }
}
