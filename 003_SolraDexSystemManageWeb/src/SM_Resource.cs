/*
 * Lists the scheme resource types from SM_ResourceData and passes the table to the view under
 * "Systems", forwarding to "success" without reading the request.
 */
using System;
using System.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

using SolraDex.SystemManage.Data;

namespace SolraDex.SystemManage.Web
{

    public class SM_Resource : Action
    {
        public override ActionForward Execute(
            System.Web.HttpRequest request,
            System.Web.HttpResponse response,
            ActionForm form,
            ActionMapping mapping)
        {
          
            // A new data object is created for each request, and nothing is kept between calls.
            SM_ResourceData list = new SM_ResourceData();
            DataTable VIEWRESOURCE = list.GetS_SCHEME_RESOURCE_TYPE();
            form.Ctx.Put("Systems",VIEWRESOURCE);
            return mapping.FindForward("success");
        }
    }
}
