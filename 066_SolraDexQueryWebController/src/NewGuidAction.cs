/*
 * Returns a freshly generated GUID as the plain response body, for callers that need a new
 * identifier.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Util;
using SolraDex.Query.Data;
using SolraDex.Query.Web.Model;
using Vf = NVelocity.VelocityContext;


namespace SolraDex.Query.Web.Controller
{
    class NewGuidAction : Action
    {

        public NewGuidAction()
        {
        }


        #region Execute

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            Guid guid = Guid.NewGuid();
            response.Write(guid.ToString());
            // Ending the response here ensures nothing else is written after the GUID text.
            response.End();
            return mapping.FindForward("success");
        }

        #endregion

    }
}
