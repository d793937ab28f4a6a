/*
 * Creates the per-session DataSource under "ds" for code outside actions when it is missing, and
 * leaves an existing one in place.
 */
using System.Web;

namespace SolraDex.Dyxxgl.Web.Common
{
    /// <summary>
    /// 注意SessionSet的使用
    /// </summary>
    public class SessionSet
    {
        public static void InitSession()
        {
            if( HttpContext.Current.Session["ds"] == null )
                HttpContext.Current.Session["ds"] = new SolraDex.Dyxxgl.Data.DataSource();
        }
    }
}
