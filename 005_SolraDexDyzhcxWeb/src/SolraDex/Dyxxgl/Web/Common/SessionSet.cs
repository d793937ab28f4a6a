/*
 * Stores a DataSource in the session under "ds" only when that key is empty, so repeated calls
 * keep the first stored instance.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using SolraDex.Dyzhcx.Data;
using SolraDex.Dyzhcx.Data.Organ;
using SolraDex.Dyxxgl.Data;

namespace SolraDex.Dyxxgl.Web.Common
{
    public class SessionSet
    {
        public static void InitSession()
        {
            if (HttpContext.Current.Session["ds"] == null)
            {
                HttpContext.Current.Session["ds"] = new SolraDex.Dyxxgl.Data.DataSource();
            }
        }
    }
}
