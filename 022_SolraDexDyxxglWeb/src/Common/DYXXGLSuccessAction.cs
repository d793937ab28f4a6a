/*
 * Before forwarding to success, makes sure the session holds the isTopNode flag and puts a new
 * DataSource in the template context. checkTopNode is public and static, so it can also be called
 * on its own.
 */
using System;
using System.Web;
using System.Web.SessionState;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using NVelocity;
using SolraDex.Dyxxgl.Data;
using System.Data;

namespace SolraDex.Dyxxgl.Web.Common
{
    class DYXXGLSuccessAction : Action
    {
        #region IController 成员

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // The tree lookup runs once per session, and later requests reuse the stored flag.
            if( HttpContext.Current.Session["isTopNode"] == null )
                checkTopNode();

            form.Ctx.Put("dataSource", new DataSource());
            return mapping.FindForward("success");
        }

        public static void checkTopNode()
        {
            // An empty result makes Rows[0] throw. A parentid equal to the empty GUID stores 1;
            // any other value stores 0.
            DataTable dt = DataSource.ExecuteQuery("select parentid from z_nodetree where nodeid='" + HttpContext.Current.Session["Node_ID"] + "'");
            string parentid = dt.Rows[0].ItemArray[0].ToString();
            if (parentid == System.Guid.Empty.ToString())
            {
                HttpContext.Current.Session["isTopNode"] = 1;
            }
            else
            {
                HttpContext.Current.Session["isTopNode"] = 0;
            }
        }

        #endregion
    }
}
