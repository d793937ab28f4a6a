/*
 * Reads a comma-separated list of unit ids from the "uids" request value and saves each id's
 * position in that list as its Uorder in stat_rptunits, one update per id, then forwards to
 * "success".
 */
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

namespace SolraDex.Stat.Web.MeldaLin
{
    public class ChangePartyOrder:Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string uids = request["uids"].ToString();
            string sql = "";
            string[] uid = uids.Split(',');
           
            for (int i = 0; i < uid.Length; i++)
            {
                    string id = uid[i].Replace("'", "''");
                    // The loop index becomes the order, so "a,b,c" gives a the value 0, b 1 and c
                    // 2; quotes in an id are doubled before it goes into the SQL text.
                    sql = "update stat_rptunits set Uorder = " + i+ " where Uid='" + id + "'";
                    DataSource.ExecuteNonQuery(sql);
                
            }
            return mapping.FindForward("success");
        }
    }
}
