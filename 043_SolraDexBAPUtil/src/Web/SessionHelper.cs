/*
 * Declares SessionHelper, a class with no members, in the Web namespace.
 */
using System.Web;
using System.Web.SessionState;

namespace SolraDex.BAP.Util.Web
{
    public class SessionHelper
    {
       

    }
}
