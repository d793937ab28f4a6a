// Stand-in for DAL.SqlHelper.SqlHelper, a static SQL Server helper with a settable connection string
// (not in the repo). Its callers in 007 (ShareUnitAction, SharePersonAction) set
// strConnection, then call ExecuteScalar(CommandType, text, parameters) for a stored procedure with
// output parameters and for plain queries. The work goes to 043's SqlHelper on that connection.
using System.Data;
using System.Data.SqlClient;

namespace DAL.SqlHelper
{
    public static class SqlHelper
    {
        public static string strConnection;

        public static object ExecuteScalar(CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            return SolraDex.BAP.Util.SqlHelper.ExecuteScalar(strConnection, commandType, commandText, commandParameters);
        }
    }
}
