/*
 * Searches nodes by name within the session's NODE_ID and puts the matches and the search text
 * into the context. With no Nodename, or an empty one, no query runs and the template receives
 * neither value, so the first visit shows no results.
 */
using System;
using System.Web.SessionState;
using System.Web;
using SolraDex.ezWeb.Util;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Util;
using NVelocity.Context;
using SolraDex.User.Data;
using System.Collections;


namespace SolraDex.User.Web.Controller
{
    public class NodeTreeAssignSearchDIV : Action
    {
        public NodeTreeAssignSearchDIV()
        {
        }
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            HttpSessionState session = HttpContext.Current.Session;
            Z_NodeTreeSSODAO_EXT dao = new Z_NodeTreeSSODAO_EXT();
            dao.IsSSO = false;
            string strNodename = "";
            if (request.Params["Nodename"] != null) strNodename = request.Params["Nodename"];
            if ((strNodename ?? "") != "") 
            {  
               IList objects=dao.GetNodeSearch(strNodename,session["NODE_ID"].ToString());
                form.Ctx.Put("objects", objects);
                form.Ctx.Put("strNodename",strNodename);
            }
            return mapping.FindForward("success");
        }

    }
}
