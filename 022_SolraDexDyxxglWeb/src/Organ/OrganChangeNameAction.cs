/*
 * Returns the "success" forward without reading the request or touching any data.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.Dyxxgl.Data;

namespace SolraDex.Dyxxgl.Web.Organ
{
    class OrganChangeNameAction : SolraDex.ezWeb.Controller.Action
    {

        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            return mapping.FindForward("success");        
        }

    }
}
