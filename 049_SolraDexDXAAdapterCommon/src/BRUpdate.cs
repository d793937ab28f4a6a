/*
 * Declares an empty public class with no members in this namespace.
 */
using System.Data.SqlClient;

namespace SolraDex.DXA.Adapter.Common
{
    public class BRUpdate
    {
    }
}
