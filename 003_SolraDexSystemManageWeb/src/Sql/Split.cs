/*
 * Empty class with only a parameterless constructor and no members.
 */
using System.Data.SqlClient;

namespace SolraDex.SystemManage.Web.Sql
{
    public class Split
    {
        public Split()
        {
        }
    }
}
