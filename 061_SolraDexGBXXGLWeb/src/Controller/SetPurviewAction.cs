/*
 * Adds no behavior of its own: Execute passes every argument straight to the base Action.Execute
 * and returns its forward.
 */
using System;
using System.Runtime;

using System.Data.OleDb;

using SolraDex.ezWeb.Action;

using SolraDex.DXA.Adapter.JalviRex;

namespace SolraDex.GBXXGL.Web.Controller
{
    public class SetPurviewAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            return base.Execute(request, response, form, mapping);
        }
    }
}
