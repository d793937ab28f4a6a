using System.Data.SqlClient;
using DAL.SqlHelper;

namespace SolraDex.DXA.Adapter.Common
{
    /// <summary>
    /// This class has no members.
    /// </summary>
    public class BRUpdate
    {
    }
}
