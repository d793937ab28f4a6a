/*
 * Declares an empty internal class in this namespace, with no members or behavior.
 */
using System.Web;

namespace SolraDex.GBXXGL.Web.DataMoveObbevik
{
    class dealMessage
    {
    }
}
