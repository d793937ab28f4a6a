/*
 * Only shows the transfer-out page: every request goes straight to the success forward, with
 * nothing put in the context.
 */
using System;
using Aspose.Cells;
using SolraDex.DataMove.Data;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Util;
using SolraDex.Dyxxgl.Data;


namespace SolraDex.Dyxxgl.Web.TransferDataMove
{
    class TransferOutMainAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            return mapping.FindForward("success");
        }
    }
}
