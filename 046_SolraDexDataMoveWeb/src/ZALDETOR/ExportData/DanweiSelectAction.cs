/*
 * Action with no logic of its own; it only forwards to the page mapped as success, like its
 * namesake in the ExportData namespace.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.DataMove.Data;

namespace SolraDex.DataMove.Web.ZALDETOR.ExportData
{
    class DanweiSelectAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            return mapping.FindForward("success");
        }
    }
}
