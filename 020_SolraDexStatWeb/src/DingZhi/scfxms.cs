/*
 * Adds a check condition and its description to a template's CheckScope '4' row in
 * Stat_RptCheckCdt. The template id and both texts come from the request, and each '@' becomes
 * '='. The row is filled when both stored texts are empty, otherwise the new text is appended
 * after a CRLF. Quotes are doubled before each value enters the SQL literals.
 */
namespace SolraDex.Stat.Web.DingZhi
{
    using SolraDex.ezWeb.Action;
    using SolraDex.ezWeb.Controller;
    using System;
    using System.Data;
    using System.Web;

    internal class scfxms : SolraDex.ezWeb.Controller.Action
    {
        public scfxms()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string anothertid = string.Empty;
            anothertid = request["anothertid"] ?? "";
            string newcheckcdt = string.Empty;
            string newcheckdsc = string.Empty;
            newcheckcdt = request["newcheckcdt"] ?? "";
            if (newcheckcdt.IndexOf("@") > -1)
            {
                newcheckcdt = newcheckcdt.Replace("@", "=");
            }
            newcheckdsc = request["newcheckdsc"] ?? "";
            if (newcheckdsc.IndexOf("@") > -1)
            {
                newcheckdsc = newcheckdsc.Replace("@", "=");
            }
            string sqlget = @"SELECT CheckCdt,CheckDsc from Stat_RptCheckCdt where Tid = '{0}' AND CheckScope = '4'";
            sqlget = string.Format(sqlget, anothertid.Replace("'", "''"));
            DataTable dtget = DataSource.ExecuteQuery(sqlget);
            // Needs an existing scope-4 row: with none, Rows[0] throws. NULL columns read as "",
            // so a NULL pair counts as empty.
            if (dtget.Rows[0][0].ToString() == "" && dtget.Rows[0][1].ToString() == "")
            {
                string sql = @"UPDATE Stat_RptCheckCdt SET CheckCdt='{0}',CheckDsc='{1}'where Tid = '{2}' AND CheckScope = '4'";
                sql = string.Format(sql, newcheckcdt.Replace("'", "''"), newcheckdsc.Replace("'", "''"), anothertid.Replace("'", "''"));
                DataSource.ExecuteNonQuery(sql);
            }     
            else
            {
                string sqlcheck = @"SELECT CheckCdt,CheckDsc from Stat_RptCheckCdt where Tid = '{0}' AND CheckScope = '4'";
                sqlcheck = string.Format(sqlcheck, anothertid.Replace("'", "''"));
                DataTable dtcheck = DataSource.ExecuteQuery(sqlcheck);
                string b = dtcheck.Rows[0][0].ToString();
                string c = dtcheck.Rows[0][1].ToString();
                string sql = @"UPDATE Stat_RptCheckCdt SET CheckCdt='{0}',CheckDsc='{1}' where Tid = '{2}' AND CheckScope = '4'";
                // Example: stored 'a>b' plus request 'c@d' becomes 'a>b', CRLF, 'c=d'; if only one
                // stored text is empty, that column gets a leading line break.
                sql = string.Format(sql, (b+"\r\n"+newcheckcdt).Replace("'", "''"), (c+"\r\n"+newcheckdsc).Replace("'", "''"), anothertid.Replace("'", "''"));
                DataSource.ExecuteNonQuery(sql);
            }
            return mapping.FindForward("success");       
            
        }
        
    }
}
