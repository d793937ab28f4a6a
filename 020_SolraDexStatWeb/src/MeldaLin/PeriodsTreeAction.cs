/*
 * Prepares the period tree for the session's node and system. The DAO's page of periods goes to
 * the view as "Periods", together with the DAO itself. The node's current period from
 * Stat_RptNodeState is added as "curpid" only when such a row exists.
 */
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Stat.Data;
using System.Data;
using System;

namespace SolraDex.Stat.Web.MeldaLin
{
	/// <summary>
	/// PeriodsTreeAction 期间树形的action
	/// </summary>
	class PeriodsTreeAction : SolraDex.ezWeb.Controller.Action
	{
		public PeriodsTreeAction()
		{

		}

        public override ActionForward Execute(HttpRequest request, HttpResponse response,
            ActionForm form, ActionMapping mapping)
        {
            string sysid = System.Web.HttpContext.Current.Session["SYSTEM_ID"] + "";
            string nodeid = System.Web.HttpContext.Current.Session["NODE_ID"] + "";
            string pid = System.Web.HttpContext.Current.Session["CurrentPid"] + "";

            Stat_RptNodePeriodsDAO page1 = new Stat_RptNodePeriodsDAO();
            // int.Parse throws if SYSTEM_ID is missing from the session, because it then becomes
            // an empty string.
            string sql = "select pid from Stat_RptNodeState where NodeId='" + nodeid.Replace("'", "''") + "' and SystemID=" + int.Parse(sysid);
            DataTable dt2 = DataSource.ExecuteQuery(sql);
            if(dt2.Rows.Count>0){
                form.Ctx.Put("curpid", dt2.Rows[0][0].ToString());
            }
            form.Ctx.Put("Periods", page1.GetPage(nodeid, sysid));
            form.Ctx.Put("dao", page1);
            return mapping.FindForward("success");
        }
	}
}
