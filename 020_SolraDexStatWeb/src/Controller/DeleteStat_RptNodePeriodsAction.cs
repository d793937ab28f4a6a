/*
 * Deletes node periods named in "bap_sys_id". For every key, the rows in Stat_RptPeriodsCatalog_R
 * that reference that pid are removed first, then the DAO deletes the periods themselves. An empty
 * or absent value forwards to "error".
 */
using System;
using System.Web;
using SolraDex.Stat.Data;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;

namespace SolraDex.Stat.Web.Controller
{
    public class DeleteStat_RptNodePeriodsAction :  SolraDex.ezWeb.Controller.Action
	{        
		public DeleteStat_RptNodePeriodsAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            String keys = request["bap_sys_id"];
            if ((keys ?? "") == "") return mapping.FindForward("error");
            else
            {
                Stat_RptNodePeriodsDAO dao = new Stat_RptNodePeriodsDAO();
                if (keys.IndexOf(",") > 0)
                {
                    foreach (string k in keys.Split(','))
                        DataSource.ExecuteNonQuery("delete from Stat_RptPeriodsCatalog_R where pid='" + k.Trim().Trim('\'').Replace("'", "''") + "'");
                    dao.DeleteArray(keys);
                }
                else
                {
                    // Links go before dao.Delete, so the catalog link never refers to a removed
                    // pid.
                    string sql1 = "delete from Stat_RptPeriodsCatalog_R where pid='" + keys.Replace("'", "''") + "'";
                    DataSource.ExecuteNonQuery(sql1);
                    dao.Delete(keys);
                }
                return mapping.FindForward("success");
            }
        }
    }
}
