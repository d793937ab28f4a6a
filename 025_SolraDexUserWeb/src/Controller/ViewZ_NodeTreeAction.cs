/*
 * Always forwards to the mapping's "success" target without reading the request, session or form
 * context.
 */
using System;
using System.Web;
using System.Xml.Serialization;
using System.Web.SessionState;

using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Log;
using NVelocity;
using NVelocity.Context;
using SolraDex.User.Data;
using SolraDex.Security;
using SolraDex.ezWeb.Config;

namespace SolraDex.User.Web.Controller
{
    public class ViewZ_NodeTreeAction : SolraDex.ezWeb.Controller.Action
    {
        

        public ViewZ_NodeTreeAction()
            : base()
        {

        }
        #region Execute
        /// <summary>
        /// Does no work of its own, so everything shown comes from the target that "success" maps
        /// to.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            return mapping.FindForward("success");
        }
        #endregion
    }
}
