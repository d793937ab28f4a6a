/*
 * Empty class with only a constructor; it holds no state.
 */
namespace SolraDex.ezWeb.Controller
{
    public class RequestContext
    {
        public RequestContext()
        { 
        }
    }
}
