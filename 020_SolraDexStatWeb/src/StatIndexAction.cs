// StatIndexAction: the module entry /stat/statIndex.do, which SuccessAction redirects to with
// SystemId=2015 and which the main-page menu opens. Every action of the module reads the statistics
// system from Session SYSTEM_ID (SysUtil.SystemID) and the current period from Session CurrentPid,
// which nothing else sets. The entry takes the system from SystemId (else the one in session, else
// 2015), takes the node's current period from Stat_RptNodeState (the row SelectCurrentPeriodsAction
// writes), puts both into the session and shows the module index.
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using SolraDex.BAP.Util;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

namespace SolraDex.Stat.Web
{
    public class StatIndexAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            System.Web.SessionState.HttpSessionState session = HttpContext.Current.Session;
            int systemId;
            if (!int.TryParse(request["SystemId"] ?? session["SYSTEM_ID"] + "", out systemId))
                systemId = 2015;
            session["SYSTEM_ID"] = systemId.ToString();
            string nodeId = session["NODE_ID"] + "";
            string conn = DataSource.GetConnStr();
            object pid = SqlHelper.ExecuteScalar(conn, CommandType.Text, "select Pid from Stat_RptNodeState where SystemID=@s and NodeId=@n", new SqlParameter("@s", systemId), new SqlParameter("@n", nodeId));
            session["CurrentPid"] = pid == null || pid == DBNull.Value ? "" : pid.ToString();
            form.Ctx.Put("SystemId", systemId);
            form.Ctx.Put("CurrentPid", session["CurrentPid"]);
            form.Ctx.Put("Period", SqlHelper.ExecuteScalar(conn, CommandType.Text, "select Description from Stat_RptNodePeriods where Pid=@p", new SqlParameter("@p", session["CurrentPid"])));
            return mapping.FindForward("success");
        }
    }
}
