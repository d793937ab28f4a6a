/*
 * Saves the pid request value as the Pid of the Stat_RptNodeState row for the session's SYSTEM_ID
 * and NODE_ID. It selects that row first, updates Pid when one exists and inserts a new row
 * otherwise, so each system and node pair is written through one path. A missing pid forwards to
 * error.
 */
using System;
using System.Web;
using System.Data;
using NVelocity;
using NVelocity.App;
using NVelocity.Context;

using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Stat.Data;
using SolraDex.Stat.Web.Model;
namespace SolraDex.Stat.Web.Controller
{
	internal class UpdateStat_RptNodeStateAction : Action
	{ 

		public UpdateStat_RptNodeStateAction() : base()
		{
		}
		
		public override ActionForward Execute( HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping )
		{
			// 封装变量定义
		    string nodeid = HttpContext.Current.Session["NODE_ID"] + "";
            string systemid = HttpContext.Current.Session["SYSTEM_ID"] + "";
			string pid = request["pid"];
			if( ( pid + "" ) == "" )
				return mapping.FindForward( "error" );

            // Each value has its single quotes doubled, as in O'Hare becoming O''Hare, so it still
            // closes its quoted SQL literal correctly.
            string sqlNodeId = nodeid.Replace("'", "''");
            string sqlSystemId = systemid.Replace("'", "''");
            string sqlPid = pid.Replace("'", "''");

            string sql = "select * from Stat_RptNodeState  where [SystemId]='" + sqlSystemId + "' and [NodeId]='"+sqlNodeId+"'";
            DataTable dt = DataSource.ExecuteQuery(sql);
            // Any number of matching rows takes the update path, and the update then sets Pid on
            // all of them.
            if (dt.Rows.Count > 0)
            { 
                string sqlupdate = "update Stat_RptNodeState set [Pid]='" + sqlPid + "' where [SystemId]='" + sqlSystemId + "' and [NodeId]='" + sqlNodeId + "'";
                DataSource.ExecuteNonQuery(sqlupdate);
            }
            else
            {
                string sqlinsert = "insert into Stat_RptNodeState ([SystemId],[NodeId],[Pid]) values ('" + sqlSystemId + "','" + sqlNodeId + "','" + sqlPid + "')";
                DataSource.ExecuteNonQuery(sqlinsert);
            }                
			return mapping.FindForward( "success" );
		}	
	}
}
