/*
 * Fetches rows from Z_Node_ZENVEREX_RDAO.GetPage, called without arguments, and gives the list to
 * the view as objectsNode before forwarding to "success".
 */
using System;
using System.Collections.Generic;
using System.Collections;

using System.Web.SessionState;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.GBXXGL.Web.Model;
using SolraDex.GBXXGL.Data;

using NVelocity.Context;


namespace SolraDex.GBXXGL.Web.Controller
{
    public class ListZ_Node_ZENVEREX_RAction : SolraDex.ezWeb.Controller.Action
    {
        public ListZ_Node_ZENVEREX_RAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            Z_Node_ZENVEREX_RDAO doZ_Node_ZENVEREX_RDAO = new Z_Node_ZENVEREX_RDAO();
            IList objectsNode = null;

           objectsNode = doZ_Node_ZENVEREX_RDAO.GetPage();


            form.Ctx.Put("objectsNode", objectsNode);

            return mapping.FindForward("success");
        }
    }
}
