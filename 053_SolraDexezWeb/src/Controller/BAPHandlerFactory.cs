/*
 * Handler factory that answers every request with a new BAPBasePage, whatever the request type or
 * URL, so each request reaches the front controller; release does nothing.
 */
using System.Web;

namespace SolraDex.ezWeb.Controller
{
    public class BAPHandlerFactory : IHttpHandlerFactory
    {
        public BAPHandlerFactory() {
        }

        public IHttpHandler GetHandler(
            HttpContext context,
            string requestType,
            string url,
            string pathTranslated)
        {
            return new BAPBasePage();
        }

        public void ReleaseHandler(IHttpHandler handler) { }
    }
}
