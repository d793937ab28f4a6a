/*
 * Gatekeeps requests as an HTTP handler: a node must be chosen first, and then a user must be
 * logged in. A NodeID request value is saved to a cookie. Requests without the node cookie are
 * redirected to the node selection page, and requests without a User in session are redirected to
 * the logon page. Each redirect carries the lowercased path in ret. The selection page skips both
 * checks, and the logon pages and directories named in the DirNotCheckSecurity setting skip the
 * user check.
 */
using System;
using System.Web;
using SolraDex.ezWeb;
using System.Configuration;



namespace SolraDex.ezWeb.Util {
    public class LogonCheckHandler : IHttpHandler {

        private const String SelectNodePage = "/nodeselect.do";
        private const String cookie_nodeID = "cookie_nodeID";
        private static String LogonPage = "/logon.do";
        private static String LogonPage1 = "/logonkey.do";
        

        public void ProcessRequest(HttpContext context) {
            string requestPath = context.Request.Path.ToLower();
            string filePath = context.Request.FilePath.ToLower();
            HttpRequest request = context.Request;
            HttpResponse response = context.Response;
            // Runs before the node checks, so a request that carries NodeID passes the cookie
            // check in the same call.
            if (request["NodeID"] != null)
            {
                response.Cookies.Add(new HttpCookie(cookie_nodeID,request["NodeID"]));
            }

            if (filePath == SelectNodePage || filePath.EndsWith(SelectNodePage))
            {
                return;
            }
            else if (response.Cookies[cookie_nodeID] == null)
            {
                context.Response.Redirect(SelectNodePage + "?ret=" + requestPath);
                context.Response.End();
                return;
            }

            // Reached only after the node check, so the logon pages still need a node cookie.
            // LogonPage1 must match exactly, while the other two pages may also match as a suffix.
            if (filePath == LogonPage || filePath.EndsWith(LogonPage) || filePath == LogonPage1) {
                return;
            }
            
            //指定不检查权限的目录
            if (ConfigurationManager.AppSettings["DirNotCheckSecurity"]+string.Empty != string.Empty) {
                // Splitting /admin/x.do gives an empty first segment, so the loop starts at 1. The
                // file-name segment is compared too, and matching against the comma-separated list
                // ignores case.
                String[] uri = context.Request.FilePath.Split('/');
                String[] parentpath = ConfigurationManager.AppSettings["DirNotCheckSecurity"].Split(',');
                for (int i = 1; i < uri.Length; i++) {
                    for (int j = 0; j < parentpath.Length; j++) {
                        if (uri[i].ToLower() == parentpath[j].ToLower())
                            return;
                    }
                }
            }
            if (context.Session["User"] == null) {
                context.Response.Redirect(LogonPage + "?ret=" + requestPath);
                context.Response.End();
                return;
            }

        }

        /// <summary>
        /// Reused across requests; its fields are constants or static strings, so no per-request
        /// state is kept on the instance.
        /// </summary>
        private bool isReusable = true;
        public bool IsReusable {
            get { return isReusable; }
        }
    }
}
