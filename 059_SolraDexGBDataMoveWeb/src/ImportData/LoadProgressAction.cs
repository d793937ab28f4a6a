/*
 * Handles the request by putting an isLoad flag set to true into the form context and forwarding
 * to the "success" mapping; nothing is read from the request.
 */
using System;
using System.Web;
using System.Web.SessionState;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;


namespace SolraDex.GBDataMove.Web.ImportData
{
    class LoadProgressAction : ezWeb.Controller.Action
    {

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string message = "success";
            form.Ctx.Put("isLoad", true);
            return mapping.FindForward(message);
        }
    }
}
