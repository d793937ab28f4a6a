/*
 * HTTP handler that passes each request first to an optional configured pre-processor and then to
 * its own ControllerProcessor, which dispatches the action and renders the result.
 */
using System;
using System.Web;
using SolraDex.BAP.Util;
using System.Runtime.Remoting.Contexts;
using System.Web.SessionState;

namespace SolraDex.ezWeb.Controller
{
    public class FrontController : IHttpHandler, IRequiresSessionState
    {
        private ControllerProcessor cp;
        /// <summary>
        /// Static, yet every construction reassigns it from Constant.PreProcessRequest. A
        /// configured type that yields no IHttpHandler makes the constructor throw.
        /// </summary>
        private static IHttpHandler preProcessRequest = null;
        public FrontController()
        {
            cp = new ControllerProcessor();
            if (Constant.PreProcessRequest != null && Constant.PreProcessRequest != "")
            {

                preProcessRequest = ReflectionUtil.GetInstance(Constant.PreProcessRequest, null, false) as IHttpHandler;
                if (preProcessRequest == null)
                {
                    throw new Exception("init preProcessRequest error:" + Constant.PreProcessRequest);

                }
            }
        }
        public void ProcessRequest(HttpContext ctx)
        {
            // The pre-processor runs on the same context before the action pipeline.
            if (preProcessRequest != null)
                preProcessRequest.ProcessRequest(ctx);
            cp.ProcessRequest(ctx);
        }

        public bool IsReusable
        {
            get
            {
        		return cp.IsReusable;
            }
        }
    }
}
