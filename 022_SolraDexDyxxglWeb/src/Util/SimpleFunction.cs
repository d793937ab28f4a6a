// SimpleFunction.ifTableExists and CommUtil.getUser, which Organ/ModOrganCodeAddAction calls and which
// exist nowhere in the code: whether a table is in the database (sysobjects, type 'U'), and the name of
// the signed-in user (Session["USER_NAME"], set at logon) for the change-log rows.
using System.Configuration;
using System.Data.SqlClient;
using System.Web;

namespace SolraDex.Dyxxgl.Web
{
    internal static class SimpleFunction
    {
        public static bool ifTableExists(string name)
        {
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.AppSettings["DBConStr"]))
            using (SqlCommand cmd = new SqlCommand("select count(*) from sysobjects where name = @name and xtype = 'U'", conn))
            {
                cmd.Parameters.AddWithValue("@name", name);
                conn.Open();
                return System.Convert.ToInt32(cmd.ExecuteScalar()) > 0;
            }
        }
    }

    internal static class CommUtil
    {
        public static string getUser()
        {
            return HttpContext.Current.Session["USER_NAME"] as string;
        }
    }
}
