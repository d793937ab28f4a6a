/*
 * Makes sure the session holds a single DataSource under "ds", creating one only when it is
 * missing, then forwards to success. SessionSet.InitSession does the same check outside an action.
 */
using System;
using System.Web;
using System.Web.SessionState;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using NVelocity;
using SolraDex.Dyxxgl.Data;

namespace SolraDex.Dyxxgl.Web.Common
{
    public class HeaderAction : Action
    {
        #region IController 成员

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            if (HttpContext.Current.Session["ds"] == null)
                HttpContext.Current.Session["ds"] = new DataSource();
            return mapping.FindForward("success");
        }

        #endregion
    }
}
